using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Manager
{
    /// <summary>
    /// Lays a visual out on a page of the printer chosen in a print dialog.
    /// </summary>
    public static class VisualPrinter
    {
        public static FixedDocument GetFixedDocument(PrintDialog dialog, FrameworkElement visual)
        {
            var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            var page = new FixedPage { Width = size.Width, Height = size.Height };
            visual.Width = size.Width;
            visual.Height = size.Height;
            page.Children.Add(visual);
            page.Measure(size);
            page.Arrange(new Rect(size));

            var content = new PageContent();
            ((IAddChild)content).AddChild(page);
            var document = new FixedDocument();
            document.Pages.Add(content);
            return document;
        }
    }

    /// <summary>
    /// Shows documents before they print.
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// Shows the document in a viewer window, from which it prints.
        /// </summary>
        public static void ShowPrintPreview(FixedDocument document)
        {
            new Window { Content = new DocumentViewer { Document = document }, Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
