using System.ComponentModel.Composition;
using System.Windows.Controls;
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
    }
}
