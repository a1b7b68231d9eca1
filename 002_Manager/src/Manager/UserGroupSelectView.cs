/*
 * Exported WPF user control whose constructor only loads its markup; NonShared makes MEF build a
 * new instance for every import.
 */
namespace Manager.Views {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserGroupSelectView : UserControl, IView {
        public UserGroupSelectView() {
            this.InitializeComponent();
        }
    }
}
