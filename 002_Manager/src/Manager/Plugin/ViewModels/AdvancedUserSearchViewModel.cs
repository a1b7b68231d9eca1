/*
 * Drives the advanced user search popup. After imports, the list shows the users from UserLocator,
 * and every change on the imported SearchFilterViewModel defers a refresh in which each user is
 * kept or hidden by Filters.Match. The cancel command closes the popup, and the edit command opens
 * the shared user editor for the selected user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using ServerService;

namespace Manager.ViewModels
{
    [Export]
    public class AdvancedUserSearchViewModel : ItemsListViewModelBase<UserMemberViewModel, AdvancedUserSearchView>, IPartImportsSatisfiedNotification
    {
        private bool isOpen;

        [ImportingConstructor]
        public AdvancedUserSearchViewModel(AdvancedUserSearchView view)
            : base(view)
        {
            // Sets the base class's default refresh delay to half a second; filter changes request
            // their deferred refreshes through DeferrRefresh.
            base.DefaultRefreshDelay = TimeSpan.FromMilliseconds(500d);
        }

        [Import]
        public SearchFilterViewModel Filters { get; protected set; }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }

        [Import]
        private SharedFunctionsModule SharedFunctions { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set { SetProperty(ref isOpen, value); }
        }

        #region Event Handlers

        void OnFiltersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.DeferrRefresh();
        }
        #endregion

        protected override bool OnFilter(object obj)
        {
            // Match returns false for null, for guest users and when no search field holds a valid
            // value, so an empty filter shows no users.
            return this.Filters.Match(obj as UserMemberViewModel);
        }

        #region Clear Command

        protected override bool OnCanClearCommand(object param)
        {
            return true;
        }

        protected override void OnClearCommand(object param)
        {
            // The exact-match switch is reset to false and every other field to null.
            this.Filters.Items.ToList().ForEach(x =>
            {
                if (x is ExactMatchSearchField)
                {
                    x.Value = false;
                }
                else
                {
                    x.Value = null;
                }
            });
        }

        #endregion

        #region Cancel Command

        protected override bool OnCanCancelCommand(object parameter)
        {
            return true;
        }

        protected override void OnCancelCommand(object parameter)
        {
            this.IsOpen = false;
        }
        #endregion
        #region Edit Command

        protected override bool OnCanEditCommand(object parameter)
        {
            return base.OnCanEditCommand(parameter);
        }

        protected override async void OnEditCommand(object parameter)
        {
            // The popup closes only when the editor reports true; false or null keeps it open.
            bool? result = await this.SharedFunctions.UserEditAsync(base.SelectedItem.Id, false);
            if (result.GetValueOrDefault())
                IsOpen = false;
        }

        #endregion
        public void OnImportsSatisfied()
        {
            // Runs once the imports are set, which is when the item source and the filter
            // subscription can be wired.
            this.SetItemSource(UserLocator.ListSource);
            this.Filters.PropertyChanged += this.OnFiltersPropertyChanged;
        }
    }
}
