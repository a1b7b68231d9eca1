/*
 * Manages the users assigned to a reservation. AssigmentList is a name-sorted view of all
 * non-deleted members to pick from. AssigmentItem is the current pick, which enables adding, and
 * each new item copies its Id, name and group from that pick. AddInternal refuses a second item
 * with an Id already in Items, so each user appears at most once. ReservationViewModel sets Items
 * to its own Users collection, so these edits change that reservation's user list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using Manager.Services;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservationUsersViewModel : ItemsListViewModelBaseOfType<UserItemViewModel, NullView>
    {
        private ObservableCollection<UserItemViewModel> _items;
        private UserItemViewModel assigmentItem;
        private ICollectionView assigmentView;

        [ImportingConstructor]
        public ReservationUsersViewModel()
        {
            IsTrackingModifications = true;
        }

        [Import]
        private CompositionService CompositionService { get; set; }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserMemberLocator { get; set; }

        public ICollectionView AssigmentList
        {
            get
            {
                // Built once on first read from a ToList snapshot, so members added to the locator
                // later do not show up in this view.
                if (assigmentView == null)
                {
                    _items =
                        new ObservableCollection<UserItemViewModel>(UserMemberLocator.EnumerableSource.Where(a => a.IsDeleted == false).Select(a => new UserItemViewModel{Id = a.Id,Name = a.UserName, UserGroupName = a.GroupName }).ToList());
                    assigmentView = new ListCollectionView(_items);
                    assigmentView.SortDescriptions.Add(new SortDescription(nameof(UserItemViewModel.Name), ListSortDirection.Ascending));
                    // The filter returns true for every item, so the view shows all non-deleted
                    // members.
                    assigmentView.Filter = OnAsigmentUserFilter;
                }
                return assigmentView;
            }
        }

        public UserItemViewModel AssigmentItem
        {
            get { return assigmentItem; }
            set
            {
                SetProperty(ref assigmentItem, value, nameof(AssigmentItem));
                // Resetting commands here lets the add command enable or disable as soon as the
                // pick changes.
                ResetCommands();
            }
        }

        protected override  bool OnCanAddCommand(object parameter)
        {
            return AssigmentItem != null;
        }

        protected override  UserItemViewModel OnCreateNew()
        {
            // UserItemViewModel is exported NonShared, so each add gets a fresh instance.
            return CompositionService.GetExportedValue<UserItemViewModel>();
        }

        protected override  void OnInitializeNew(UserItemViewModel item)
        {
            // Requires AssigmentItem to be non-null, which OnCanAddCommand checks when the add
            // goes through the command.
            item.Id = AssigmentItem.Id;
            item.Name = AssigmentItem.Name;
            item.UserGroupName = AssigmentItem.UserGroupName;
        }

        protected override  void OnAdded(UserItemViewModel item)
        {
            base.OnAdded(item);
        }

        protected override  void OnRemoved(UserItemViewModel item)
        {
            base.OnRemoved(item);
        }

        protected override  void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);

        }

        public bool OnAsigmentUserFilter(object item)
        {
           return true;
        }

        protected override void AddInternal(UserItemViewModel item, bool notifyDerived = true, bool countAsAdded = true, bool addToInternal = true, bool resetCommands = true)
        {
            // Example: adding user 5 when Items already holds Id 5 does nothing, with no error,
            // and nothing is counted as added.
            if (Items.Where(a => a.Id == item.Id).Count() == 0)
            {
                base.AddInternal(item, notifyDerived, countAsAdded, addToInternal, resetCommands);
            }
        }
    }
}
