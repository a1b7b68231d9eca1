/*
 * Wraps the asset check-out view model in a dialog, handing it the dialog's accept and cancel
 * commands and showing its view as the dialog content; each import gets a new instance.
 */
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetCheckOutDialogViewModel : DialogViewModelBase<Views.BaseDialog>
    {
        [ImportingConstructor]
        public AssetCheckOutDialogViewModel(Views.BaseDialog dialog, AssetCheckOutViewModel viewModel) : base(dialog)
        {
            viewModel.AcceptCommand = this.AcceptCommand;
            viewModel.CancelCommand = this.CancelCommand;

            this.Model = viewModel;
            this.Dialog.Content = viewModel.View;
        }

        public AssetCheckOutViewModel Model { get; protected set; }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            // Accept is enabled only once at least one asset has been added.
            return (Model.AddedAssets.Count > 0);
        }
    }
}
