// Stand-in for MahApps.Metro.Controls.MetroWindow (MahApps.Metro): a plain WPF window whose overlay blocks input to its
// content while it is shown, and whose flyouts are laid over its content.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        private readonly Grid layer = new Grid();
        private FlyoutsControl flyouts;

        /// <summary>
        /// Gets or sets the flyouts shown over the window's content.
        /// </summary>
        public FlyoutsControl Flyouts
        {
            get => flyouts;
            set
            {
                if (flyouts != null)
                    layer.Children.Remove(flyouts);
                flyouts = value;
                if (value != null)
                    layer.Children.Add(value);
                Layer(Content);
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (oldContent == layer && layer.Children.Count > (flyouts == null ? 0 : 1))
                layer.Children.RemoveAt(0);
            Layer(newContent);
        }

        /// <summary>
        /// Shows the content in the layer under the flyouts.
        /// </summary>
        private void Layer(object content)
        {
            if (flyouts == null || content == null || content == layer)
                return;

            Content = layer;
            layer.Children.Insert(0, content as UIElement ?? new ContentPresenter { Content = content });
        }

        public Task ShowOverlayAsync()
        {
            IsEnabled = false;
            return Task.CompletedTask;
        }

        public Task HideOverlayAsync()
        {
            IsEnabled = true;
            return Task.CompletedTask;
        }
    }
}
