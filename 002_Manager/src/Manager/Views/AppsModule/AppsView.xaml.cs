using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Manager.ViewModels;
using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    public partial class AppsView : UserControl, IView
    {
        public AppsView()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is AppsViewModel viewModel)
                viewModel.SelectedItem = e.NewValue;
        }
    }
}
