/*
 * Wires the profile view model into the user detail screen as one section. After imports it sets
 * the section's icon and header and gives the view model its UpdateCommand. StartAsync copies the
 * selected user into the view model and derives the edit flags from the caller's claims. Running
 * the command sends the rebuilt entity to the server.
 */
using Welvinex.DAL.Entities;
using Manager.Modules;
using ServerService;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Manager.ViewModels
{
    [Export(typeof(IUserDetailSectionModule))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDetailProfileSectionModule : UserDetailSectionModuleBase
    {
        #region properties

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        private UserDetailProfileSectionViewModel ViewModel { get; set; }

        [Import(typeof(IViewModelLocator<UserGroupViewModel>))]
        public IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        #endregion properties

        #region ModuleBase implementation

        public override object View => ViewModel.View;

        #endregion ModuleBase implementation

        #region Import

        public override void OnImportsSatisfied()
        {
            IconResource = "appbar_people_profile";
            Header = LocalizationService.LocUpper("PROFILE");
            ViewModel.UpdateCommand = new SimpleCommand<object, object>(OnCanUpdateCommand, OnUpdateCommand);
        }

        #endregion Import

        #region UpdateCommand

        /// <summary>
        /// Disabled for a deleted user whatever the validation state; otherwise it follows the view
        /// model's IsValid.
        /// </summary>
        private bool OnCanUpdateCommand(object param)
        {
            if (ViewModel.IsDeleted)
                return false;

            return ViewModel.IsValid;
        }

        /// <summary>
        /// This is an async void handler, so a failure from the update is caught here and shown
        /// through DetailMessageService instead of escaping.
        /// </summary>
        private async void OnUpdateCommand(object param)
        {
            UserMember entity = ViewModel.ToSource();

            if (entity is UserGuest)
            {
                return;
            }

            try
            {
                await CurrentService.UserUpdateAsync(entity);
            }
            catch (Exception e)
            {
                await DetailMessageService.ShowExceptionMessageAsync(e);
            }
        }

        #endregion UpdateCommand

        #region ISectionModule implementation

        public override Task StartAsync()
        {
            UserMemberViewModel user = User as UserMemberViewModel;
            // Seeds GroupId from the first default group, or 0 when no group is marked default;
            // FromSource on the next line then sets it to the user's own UserGroupId.
            ViewModel.GroupId = UserGroupLocator
                .EnumerableSource
                .Where(x => x.IsDefault)
                .Select(x => x.Id)
                .FirstOrDefault();
            ViewModel.FromSource(user.ToSource());
            // Each flag needs both the claim and a user that is not deleted, so a deleted user
            // gets all three flags as false.
            ViewModel.HasChangeUsernameClaim = HasClaim(WelvinexClaimTypes.ChangeUsername) && !User.IsDeleted;
            ViewModel.HasEditUserGroupClaim = HasClaim(WelvinexClaimTypes.ChangeUsergroup) && !User.IsDeleted;
            ViewModel.HasEditUserClaim = HasClaim(WelvinexClaimTypes.EditUser) && !User.IsDeleted;

            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        #endregion ISectionModule implementation
    }
}
