/*
 * Exported WPF user control whose constructor only loads its markup; the NonShared policy makes
 * MEF create a fresh instance for each import.
 */
namespace Manager.Views {
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel.Composition;
    using Manager.ViewModels;
    using SharedLib.Views;
    using SkinInterfaces;
    using SharedLib;

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RenameView : UserControl, IView {
        public RenameView() {
            InitializeComponent();
        }

    }
}
