using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// The user a payment is taken from or paid to, or the users of a payment made for several users.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentUserViewModel : ItemsListViewModelBase<UserMemberViewModel, PaymentUserView>, IPartImportsSatisfiedNotification
    {
        private int? currentUserId;
        private bool multipleUsers;
        private string usersTitle;
        private string groupTitle;

        [ImportingConstructor]
        public PaymentUserViewModel(PaymentUserView view) : base(view)
        {
        }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }

        [IgnorePropertyModification]
        public int? CurrentUserId
        {
            get => currentUserId;
            set => SetProperty(ref currentUserId, value);
        }

        [IgnorePropertyModification]
        public bool MultipleUsers
        {
            get => multipleUsers;
            set => SetProperty(ref multipleUsers, value);
        }

        [IgnorePropertyModification]
        public string UsersTitle
        {
            get => usersTitle;
            set => SetProperty(ref usersTitle, value);
        }

        [IgnorePropertyModification]
        public string GroupTitle
        {
            get => groupTitle;
            set => SetProperty(ref groupTitle, value);
        }

        protected override void OnSelectedItemChangedCompleted(UserMemberViewModel newItem, UserMemberViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
            CurrentUserId = newItem?.Id;
        }

        public void OnImportsSatisfied()
        {
            SetItemSource(UserLocator.ListSource);
        }
    }
}
