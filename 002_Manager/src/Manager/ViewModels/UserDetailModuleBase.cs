/*
 * Base classes for the modules that make up a user detail view; they share the imported message,
 * operator-locator and flyout services. UserDetailModuleBase holds the user, builds modal flyouts
 * at the top that remove themselves from the flyout service once closed, and routes error messages
 * to the detail message service. UserDetailSectionModuleBase adds a header, an icon, a view, and
 * active and selected state. Its InitializeAync stores a required user, while StartAsync and
 * StopAsync do nothing unless overridden.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using Manager.Modules;
using Manager.Services;

using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// MEF does not discover this class itself; only derived modules are composed.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class UserDetailModuleBase : ModuleBase
    {
        [Import] protected UserDetailMessageService DetailMessageService { get; set; }
        [Import] protected IViewModelLocator<IUserOperatorViewModel> UserOperatorLocator { get; set; }
        [Import] protected UserDetailFlyoutService DetailFlyoutService { get; set; }

        private IUserMemberViewModel user;
        public virtual IUserMemberViewModel User
        {
            get { return user; }
            protected set { SetProperty(ref user, value); }
        }


        /// <summary>
        /// Builds a pinned, modal flyout at the top with no title or close button. It hooks
        /// ClosingFinished so that a flyout added to DetailFlyoutService.Flyouts is removed from
        /// that list once closing finishes.
        /// </summary>
        protected virtual Flyout CreateFlyout()
        {
            Flyout flyout = new Flyout()
            {
                IsPinned = true,
                Position = Position.Top,
                IsModal = true,
                Theme = FlyoutTheme.Light,
                TitleVisibility = Visibility.Collapsed,
                CloseButtonVisibility = Visibility.Collapsed
            };
            flyout.ClosingFinished += OnFlyoutClosingFinished;
            return flyout;
        }

        void OnFlyoutClosingFinished(object sender, RoutedEventArgs e)
        {
            Flyout flyout = sender as Flyout;
            if (flyout != null)
                DetailFlyoutService.Flyouts.Remove(flyout);
        }

        /// <summary>
        /// Only the exception message is passed on, so the detail message service shows that text
        /// alone.
        /// </summary>
        protected override Task ShowErrorMessageAsync(Exception ex)
        {
            return DetailMessageService.ShowErrorMessageAsync(ex.Message);
        }
    }


    [PartNotDiscoverable]
    public abstract class UserDetailSectionModuleBase : UserDetailModuleBase, IUserDetailSectionModule
    {
        string header;
        public string Header
        {
            get { return header; }
            protected set { SetProperty(ref header, value); }
        }

        string iconResource;
        public string IconResource
        {
            get { return iconResource; }
            protected set { SetProperty(ref iconResource, value); }
        }

        object view;
        public virtual object View
        {
            get { return view; }
            protected set { SetProperty(ref view, value); }
        }

        bool isActive;
        public virtual bool IsActive
        {
            get { return isActive; }
            set { SetProperty(ref isActive, value); }
        }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        public virtual Task InitializeAync(IUserMemberViewModel user)
        {
            // A null user throws ArgumentNullException before anything is stored.
            User = user ?? throw new ArgumentNullException(nameof(user));
            return Task.CompletedTask;
        }
        public virtual Task StartAsync() { return Task.CompletedTask; }
        public virtual Task StopAsync() { return Task.CompletedTask; }
    }

    /// <summary>
    /// Base of a statistics section of the user detail; the detail leaves such sections out for operators without the
    /// user statistics claim.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class UserStatsModule : UserDetailSectionModuleBase
    {
    }
}
