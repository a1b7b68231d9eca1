/*
 * Lists the open orders for selection, bound to the locator's list source once MEF imports are
 * satisfied. Item change and modification tracking are turned off. Each new collection view is
 * sorted on IsAccepted ascending, so orders not yet accepted (false) come before accepted ones.
 * When the selection changes, the newly selected order's commands are reset.
 */
using System.ComponentModel;
using SharedLib.ViewModels;
using Manager.Views;
using System.ComponentModel.Composition;
using SharedLib;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    public class OpenOrdersViewModel : SelectViewModelBase<OpenOrderInfoViewModel, OpenOrdersView>,
                                       IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public OpenOrdersViewModel(OpenOrdersView view)
            : base(view)
        {
            IsItemsPropertyChangeTracking = false;
            IsTrackingModifications = false;
        }

        #region Imports

        [Import]
        private IViewModelLocatorList<OpenOrderInfoViewModel> OpenOrderLocator { get; set; }

        #endregion Imports

        protected override void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
            base.OnItemsCollectionViewChanged(previousView, newView);
            if (newView != null)
            {
                // Sort by accepted state
                newView.SortDescriptions.Add(new SortDescription("IsAccepted", ListSortDirection.Ascending));
            }
        }

        protected override void OnSelectedItemChangedCompleted(OpenOrderInfoViewModel newItem, OpenOrderInfoViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
            // Refreshes the new selection's command states and its lines; a cleared selection
            // passes null and is skipped.
            newItem?.ResetCommands();
        }

        public void OnImportsSatisfied()
        {
            // Needs the imported locator, so it runs here rather than in the constructor.
            SetItemSource(OpenOrderLocator.ListSource);
        }
    }
}
