// Stand-in for MahApps.Metro.Controls.Dialogs.BaseMetroDialog and CustomDialog (MahApps.Metro): content shown as a
// dialog of a window, with its title and the settings it was made with.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public abstract class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(null));

        protected BaseMetroDialog() : this(null, null)
        {
        }

        protected BaseMetroDialog(MetroWindow owningWindow, MetroDialogSettings settings)
        {
            OwningWindow = owningWindow;
            DialogSettings = settings ?? new MetroDialogSettings();
        }

        public MetroDialogSettings DialogSettings { get; private set; }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        internal MetroWindow OwningWindow { get; set; }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }
}
