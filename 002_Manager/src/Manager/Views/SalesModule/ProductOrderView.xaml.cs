/*
 * Exports a product order view to MEF as a fresh instance per import and lets Escape clear the
 * filter text box that the handler is attached to.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for ProductOrderView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductOrderView : UserControl, IView
    {
        public ProductOrderView()
        {
            InitializeComponent();
        }

        private void OnProductFilterPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeats from a held key are skipped and left unhandled, so one press clears at
            // most once.
            if (e.Key == Key.Escape && !e.IsRepeat)
            {
                var textBox = sender as TextBox;

                if (!string.IsNullOrWhiteSpace(textBox.Text))
                {
                    textBox.Clear();
                    // Escape is handled only when text was cleared; empty or whitespace-only text
                    // lets it pass on to outer handlers.
                    e.Handled = true;
                }
            }
        }
    }
}
