/*
 * Lists waiting-line entries sorted by Position, exposing commands and menu binders assigned from
 * outside plus an imported host group selector. Whenever the items collection view is replaced,
 * the new view gets an ascending Position sort. Where the view supports it, live sorting is also
 * turned on, so entries reorder as their positions change.
 */
using Manager.Services;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class WaitingLineViewModel : SelectViewModelBaseOfType<Manager.ViewModels.WaitingLineEntryViewModel, NullView>
    {
        /// <summary>
        /// Menu items shown for the list, assigned from outside.
        /// </summary>
        IEnumerable<IMenuItemViewModel> binders;

        [Import]
        public HostGroupSelectViewModel HostGroups { get; protected set; }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AddUserCommand { get; set; }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand LoginCommand { get; set; }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand EditUserCommand { get; set; }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand RemoveCommand { get; set; }

        public IEnumerable<IMenuItemViewModel> Binders
        {
            get { return binders; }
            set { SetProperty(ref binders, value); }
        }

        /// <summary>
        /// Tells bound controls to query every command again; any of them may still be unassigned,
        /// hence the null checks.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            EditUserCommand?.RaiseCanExecuteChanged();
            LoginCommand?.RaiseCanExecuteChanged();
            AddUserCommand?.RaiseCanExecuteChanged();
            RemoveCommand?.RaiseCanExecuteChanged();
        }

        protected override void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
            base.OnItemsCollectionViewChanged(previousView, newView);

            if (newView != null)
            {
                // DeferRefresh batches the sort and live-sorting changes into one refresh when the
                // block ends.
                using (newView.DeferRefresh())
                {
                    newView.SortDescriptions.Add(new SortDescription(nameof(WaitingLineEntryViewModel.Position), ListSortDirection.Ascending));

                    // Views without live shaping keep the sort but reorder only on a refresh.
                    var liveView = newView as ICollectionViewLiveShaping;

                    if (liveView != null)
                    {
                        liveView.LiveSortingProperties.Add(nameof(WaitingLineEntryViewModel.Position));
                        liveView.IsLiveSorting = true;
                    }
                }
            }
        }
    }
}
