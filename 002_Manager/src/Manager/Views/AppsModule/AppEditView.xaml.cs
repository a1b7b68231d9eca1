using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Manager.ViewModels;
using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    public partial class AppEditView : UserControl, IView
    {
        public AppEditView()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is AppEditViewModel viewModel)
                viewModel.SelectedItem = e.NewValue;
        }
    }
}
