// Stand-in for MahApps.Metro.Controls.Flyout (MahApps.Metro): a headered panel of the window that is shown while open;
// Escape runs its close command (or closes it), and closing raises ClosingFinished.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets or sets the theme of the flyout; the stand-in draws every theme alike.
        /// </summary>
        public FlyoutTheme Theme { get; set; }

        /// <summary>
        /// Gets or sets the side the flyout comes from; the stand-in shows it where its container puts it.
        /// </summary>
        public Position Position { get; set; }

        public bool IsPinned { get; set; }

        public bool IsModal { get; set; }

        public Visibility TitleVisibility { get; set; }

        public Visibility CloseButtonVisibility { get; set; }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public ICommand CloseCommand { get; set; }

        public event RoutedEventHandler ClosingFinished;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key != Key.Escape)
                return;

            if (CloseCommand != null)
                CloseCommand.Execute(null);
            else
                IsOpen = false;
            e.Handled = true;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flyout = (Flyout)d;
            flyout.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            if (!(bool)e.NewValue)
                flyout.ClosingFinished?.Invoke(flyout, new RoutedEventArgs());
        }
    }

    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// The flyouts of a window, shown one over the other.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    public enum FlyoutTheme
    {
        Adapt,
        Inverse,
        Dark,
        Light,
        Accent
    }
}
