using System.ComponentModel.Composition;
using System.Windows.Controls;
using Manager.ViewModels;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Main view of the users module.
    /// </summary>
    public interface IUserModuleMainView
    {
    }

    /// <summary>
    /// The users list.
    /// </summary>
    [Export(typeof(IUserModuleMainView))]
    public partial class UsersView : UserControl, IUserModuleMainView, IView
    {
        public UsersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the selected users to the view model.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as UsersViewModel)?.OnSelectionChanged(sender, e);
        }
    }
}
