/*
 * Exposes the app tree view's commands and text filter as notifying properties that other code
 * assigns and binds to; none of them is created here. The constructor orders the items view so
 * newly added entries come first and the rest sort by name.
 */
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class AppsViewModel : SelectViewModelBase<AppsView>
    {
        private SkinInterfaces.IExecutionChangedAwareCommand addCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand appEditCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand deleteCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand clearFilterCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand appCategoryRenameCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand editCommand;
        private SkinInterfaces.IExecutionChangedAwareCommand duplicateCommand;
        private string filter;

        [ImportingConstructor]
        public AppsViewModel(AppsView view)
            : base(view)
        {
            IsSelectingContained = false;
            // Sort keys apply in order. IsAddedAsNew descending places true ahead of false, so a
            // just-created item shows at the top while it is flagged, and Name ascending breaks
            // ties.
            ItemsView.SortDescriptions.Add(new SortDescription(nameof(AppTreeItemViewModel.IsAddedAsNew), ListSortDirection.Descending));
            ItemsView.SortDescriptions.Add(new SortDescription(nameof(AppTreeItemViewModel.Name), ListSortDirection.Ascending));
        }

        /// <summary>
        /// Field and property names differ here (addCommand backs AddCategoryCommand,
        /// appCategoryRenameCommand backs RenameCommand); bindings see only the property names.
        /// </summary>
        public SkinInterfaces.IExecutionChangedAwareCommand AddCategoryCommand
        {
            get { return addCommand; }
            set { SetProperty(ref addCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand DeleteCommand
        {
            get { return deleteCommand; }
            set { SetProperty(ref deleteCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand DuplicateCommand
        {
            get { return duplicateCommand; }
            set { SetProperty(ref duplicateCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand EditCommand
        {
            get { return editCommand; }
            set { SetProperty(ref editCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand ClearFilterCommand
        {
            get { return clearFilterCommand; }
            set { SetProperty(ref clearFilterCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand AppEditCommand
        {
            get { return appEditCommand; }
            set { SetProperty(ref appEditCommand, value); }
        }

        public SkinInterfaces.IExecutionChangedAwareCommand RenameCommand
        {
            get { return appCategoryRenameCommand; }
            set { SetProperty(ref appCategoryRenameCommand, value); }
        }

        public string Filter
        {
            get { return filter; }
            // Storing the text only raises change notification. Nothing here refreshes ItemsView,
            // so whatever applies the filter reacts to that notification.
            set { SetProperty(ref filter, value); }
        }
    }
}
