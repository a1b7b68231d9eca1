using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Manager.Controls;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// Dialog that adds a user: its user name and group.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserEditViewModel : DialogViewModelBase<BaseDialog>
    {
        private UserMember source;
        private string userName;
        private int groupId;
        private Dictionary<int, string> groups;
        private bool isUserInfoRequested;
        private bool hasEditUserGroupClaim;

        [ImportingConstructor]
        public UserEditViewModel(BaseDialog dialog, UserEditView view) : base(dialog)
        {
            dialog.Content = view;
        }

        [Required]
        [FileInvalidCharactersValidation]
        [MaxLength(30)]
        public string UserName
        {
            get => userName;
            set => SetPropertyAndValidate(ref userName, value);
        }

        public int GroupId
        {
            get => groupId;
            set => SetProperty(ref groupId, value);
        }

        /// <summary>
        /// Gets or sets the names of the groups the user can be put in, by id.
        /// </summary>
        public Dictionary<int, string> Groups
        {
            get => groups;
            set => SetProperty(ref groups, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is asked for the personal info.
        /// </summary>
        public bool IsUserInfoRequested
        {
            get => isUserInfoRequested;
            set => SetProperty(ref isUserInfoRequested, value);
        }

        public bool HasEditUserGroupClaim
        {
            get => hasEditUserGroupClaim;
            set => SetProperty(ref hasEditUserGroupClaim, value);
        }

        public void FromSource(UserMember entity)
        {
            source = entity ?? throw new ArgumentNullException(nameof(entity));
            UserName = entity.Username;
            GroupId = entity.UserGroupId;
        }

        public UserMember ToSource()
        {
            source.Username = UserName;
            source.UserGroupId = GroupId;
            return source;
        }
    }

    /// <summary>
    /// Dialog that disables a user, until a date or for good.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDisableViewModel : ViewModel
    {
        private DateTime? enableDate;

        [ImportingConstructor]
        public UserDisableViewModel([Import(RequiredCreationPolicy = CreationPolicy.NonShared)] ManagerDialog dialog, UserDisableView view)
        {
            ViewCore = dialog;
            dialog.Content = view;
            dialog.DataContext = this;
            AcceptCommand = new SimpleCommand<object, object>(x => true, x => tcs.TrySetResult(true));
            CancelCommand = dialog.CloseCommand = new SimpleCommand<object, object>(x => true, x => tcs.TrySetResult(false));
        }

        /// <summary>
        /// Completes with true when the operator accepts.
        /// </summary>
        public readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        public ManagerDialog ViewCore { get; }

        public IExecutionChangedAwareCommand AcceptCommand { get; }

        public IExecutionChangedAwareCommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets the date the user is enabled again, null for never.
        /// </summary>
        public DateTime? EnableDate
        {
            get => enableDate;
            set => SetProperty(ref enableDate, value);
        }
    }
}
