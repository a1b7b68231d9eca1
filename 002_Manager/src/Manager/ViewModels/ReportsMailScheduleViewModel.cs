/*
 * Holds the list of scheduled report mails and edits them through a dialog. Both add and edit work
 * on a separate ReportMailScheduleViewModel shown in ReportsScheduleEditContext, and changes reach
 * the list only when the dialog returns true. Modification state covers both the list and each
 * item, and resetting it also resets every item.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Manager.Services;

namespace Manager.ViewModels
{
	[Export]
	public class ReportsMailScheduleViewModel : ItemsListViewModelBase<ReportMailScheduleViewModel, NullView>
	{
        [ImportingConstructor]
        public ReportsMailScheduleViewModel()
        {
            IsTrackingModifications = true;
            IsItemsPropertyChangeTracking = true;
        }

        [Import]
        CompositionService CompositionService { get; set; }

        protected override ReportMailScheduleViewModel OnCreateNew()
        {
            return CompositionService.GetExportedValue<ReportMailScheduleViewModel>();
        }

        protected override void OnInitializeNew(ReportMailScheduleViewModel item)
        {
            // A new entry starts enabled and is scheduled for the current time of day.
            item.Name = "New report";
            item.IsEnabled = true;
            item.Time = DateTime.Now.TimeOfDay;
            base.OnInitializeNew(item);
        }

        protected override async void OnAddCommand(object parameter)
        {
            var context = CompositionService.GetExportedValue<ReportsScheduleEditContext>();
            var editContext = OnCreateNew();
            OnInitializeNew(editContext);
            context.EditContext = editContext;

            // A dialog that is cancelled or closed returns false or null, and the new item is then
            // dropped.
            if ((await context.ShowDialogAsync()).GetValueOrDefault())
                Add(editContext);
        }

        protected override async void OnEditCommand(object parameter)
        {
            var context = CompositionService.GetExportedValue<ReportsScheduleEditContext>();
            var editContext = CompositionService.GetExportedValue<ReportMailScheduleViewModel>();
            editContext.FromSource(SelectedItem);
            // The copy starts with no recorded modifications, so HasModifications afterwards
            // reflects only the edits made in the dialog.
            editContext.ResetModifications();
            context.EditContext = editContext;

            if ((await context.ShowDialogAsync()).GetValueOrDefault() && editContext.HasModifications)
            {
                SelectedItem.FromSource(editContext);
                // The edits are copied back into the selected item, which is then flagged as
                // modified explicitly.
                SelectedItem.HasModifications = true;
            }
        }

        [IgnorePropertyModification]
        public override bool HasModifications => ModifiedProperties.Count > 0 || ModifiedItems.Count > 0 || AddedItems.Count > 0 || RemovedItems.Count > 0 ||
          Items.Any(a => a.HasModifications);

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            Items.ToList().ForEach(a => a.ResetModifications());

        }
    }
}
