/*
 * A list of assistance request types, with add and edit going through a modal dialog, and
 * reporting of unsaved changes. Add builds a new item through the composition service, validates
 * it and hands it to the dialog context. The item joins the list only when the dialog is
 * confirmed. Edit works on a separate copy filled from the selected item, and copies it back only
 * when the dialog is confirmed and the copy actually changed. HasModifications combines list-level
 * tracking with each item's own flag, and OnResetModifications clears both levels.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    [Export]
    public class AssistanceRequestTypesViewModel : ItemsListViewModelBaseOfType<AssistanceRequestTypeViewModel, IView>
    {
        [ImportingConstructor]
        public AssistanceRequestTypesViewModel(AssistanceRequestTypesView view) : base(view)
        {
            // Turns on the UpdateOrderIfReqired call that OnAddCommand makes after adding an item.
            IsUpdatingItemOrder = true;
            IsTrackingModifications = true;
        }

        [Import] Services.CompositionService CompositionService { get; set; }

        protected override AssistanceRequestTypeViewModel OnCreateNew()
        {
            return CompositionService.GetExportedValue<AssistanceRequestTypeViewModel>();
        }

        protected override async void OnAddCommand(object parameter)
        {
            var viewModel = CompositionService.GetExportedValue<AssistanceRequestTypeEditContext>();            
            var editContext = OnCreateNew();
            OnInitializeNew(editContext);
            // Validating before the dialog opens puts errors on the blank new item from the start.
            editContext.Validate();
            viewModel.EditContext = editContext;
            
            // A null dialog result counts as cancel through GetValueOrDefault, so the new item is
            // then discarded.
            if ((await viewModel.ShowDialogAsync()).GetValueOrDefault())
            {
                Add(editContext);

                if(IsUpdatingItemOrder)
                    UpdateOrderIfReqired(editContext);
            }
        }

        protected override async void OnEditCommand(object parameter)
        {
            var viewModel = CompositionService.GetExportedValue<AssistanceRequestTypeEditContext>();
            var editContext = CompositionService.GetExportedValue<AssistanceRequestTypeViewModel>();
            editContext.FromSource(SelectedItem);
            // Clearing the copy's flags after loading it means HasModifications later reflects
            // only changes made inside the dialog.
            editContext.ResetModifications();
            viewModel.EditContext = editContext;            
            // A confirmed dialog with no changes leaves SelectedItem untouched.
            if ((await viewModel.ShowDialogAsync()).GetValueOrDefault() && editContext.HasModifications)
            {
                SelectedItem.FromSource(editContext);
                // Flags the list entry itself, so the list-level HasModifications picks up this
                // edit through the Items check below.
                SelectedItem.HasModifications = true;
            }          
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
                if (ModifiedProperties.Count > 0 || ModifiedItems.Count > 0 || AddedItems.Count > 0 ||
                    RemovedItems.Count > 0)
                    return true;
                // Item edits copied in by OnEditCommand show up only through this per-item check.
                return Items.Any(a => a.HasModifications);
            }
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            // ToList takes a snapshot, so the reset loop does not enumerate Items directly.
            Items.ToList().ForEach(a => a.ResetModifications());
        }
    }
}
