/*
 * Offers host groups as selectable items for the waiting line, each carrying its own filtered view
 * over the shared waiting-line entry list. Selecting an item publishes its id through
 * SelectedHostGroupId. An item's ItemsView shows only entries of its group, or all entries when
 * its id is null.
 */
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    //we need this to work with CollectionView, which references the same instance
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostGroupSelectViewModel : SelectViewModelBaseOfType<WaitingLineHostGroupDisplayViewModel, NullView>
    {
        int? selectedHostGroupId;
        [IgnorePropertyModification]
        public int? SelectedHostGroupId
        {
            get => selectedHostGroupId;
            private set => SetProperty(ref selectedHostGroupId, value);
        }

        protected override void OnSelectedItemChangedCompleted(WaitingLineHostGroupDisplayViewModel newItem, WaitingLineHostGroupDisplayViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
            // A cleared selection yields null.
            SelectedHostGroupId = newItem?.Value;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WaitingLineHostGroupDisplayViewModel : SelectDisplayViewModel<int?, string>
    {
        //This is needed because we need a collection view dependent on the locator, for the corresponding group
        System.ComponentModel.ICollectionView itemsView;

        [Import]
        IViewModelLocatorList<WaitingLineEntryViewModel> Locator { get; set; }

        public System.ComponentModel.ICollectionView ItemsView
        {
            get
            {
                // Created on first read and reused afterwards, so the filter is attached once per
                // item.
                if (itemsView == null)
                {
                    itemsView = new System.Windows.Data.ListCollectionView(Locator.ListSource as System.Collections.IList)
                    {
                        Filter = OnFilter
                    };
                }

                return itemsView;
            }
        }

        /// <summary>
        /// Null Value shows every entry, otherwise only entries whose HostGroupId equals it;
        /// objects of any other type are hidden.
        /// </summary>
        bool OnFilter(object obj)
        {
            if (obj is WaitingLineEntryViewModel viewModel)
            {
                return (Value == null) ||
                    (viewModel.HostGroupId == Value);
            }

            return false;
        }
    }
}
