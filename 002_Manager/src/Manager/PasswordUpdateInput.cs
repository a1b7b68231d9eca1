/*
 * Exported WPF user control whose constructor only loads its markup; no creation policy is set, so
 * sharing follows MEF's default.
 */
namespace Manager.Views {
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel.Composition;
    using Manager.ViewModels;
    using SharedLib.Views;
    using SkinInterfaces;
    using SharedLib;

    [Export]
    public partial class PasswordUpdateInput : UserControl, IView {
        public PasswordUpdateInput() {
            InitializeComponent();
        }

    }
}
