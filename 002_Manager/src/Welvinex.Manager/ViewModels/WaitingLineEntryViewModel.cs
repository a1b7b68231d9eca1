/*
 * Holds one waiting-line entry for display, filled one way from a server WaitingEntryInfo by
 * FromSource. Plain values are stored with change notification. User, EstimatedHost, UserGroup and
 * HostGroup are looked up through imported locators on every read. CanLogin is derived from the
 * estimated host and wait time. Several instances exist at once, one per entry.
 */
using IntegrationLib;
using Manager.Properties;
using Manager.Services;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace Manager.ViewModels
{
    [Export]
    // This needs to be NonShared because we will have multiple instances of this.
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WaitingLineEntryViewModel : ViewModel, ISourceConverter<WaitingEntryInfo>
    {
        int entryId;
        int userId;
        int position;
        int hostGroupId;
        bool isManualPosition;
        double readyTime;

        int? estimatedHostId;
        double? estimatedWaitTime;

        double waitTime;

        /// <summary>
        /// Locators used only to resolve the id-based display properties below.
        /// </summary>
        [Import]
        IViewModelLocatorList<HostGroupDisplayViewModel> HostGroupLocator { get; set; }

        [Import]
        IUserViewModelLocator UserLocator { get; set; }

        [Import]
        IHostViewModelLocator HostLocator { get; set; }

        [Import]
        IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        [IgnorePropertyModification]
        public int EntryId
        {
            get { return entryId; }
            set { SetProperty(ref entryId, value); }
        }

        [IgnorePropertyModification]
        public int UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }

        [IgnorePropertyModification]
        public int Position
        {
            get { return position; }
            set { SetProperty(ref position, value); }
        }

        [IgnorePropertyModification]
        public double ReadyTime
        {
            get { return readyTime; }
            set { SetProperty(ref readyTime, value); }
        }

        [IgnorePropertyModification]
        public bool IsManualPosition
        {
            get { return isManualPosition; }
            set { SetProperty(ref isManualPosition, value); }
        }

        [IgnorePropertyModification]
        public int HostGroupId
        {
            get { return hostGroupId; }
            set { SetProperty(ref hostGroupId, value); }
        }

        [IgnorePropertyModification]
        public int? EstimatedHostId
        {
            get { return estimatedHostId; }
            // EstimatedHost and CanLogin are computed from this value, so bindings on them are
            // told to read again.
            set
            {
                SetProperty(ref estimatedHostId, value);
                RaisePropertyChanged(nameof(EstimatedHost));
                RaisePropertyChanged(nameof(CanLogin));
            }
        }

        [IgnorePropertyModification]
        public double? EstimatedWaitTime
        {
            get { return estimatedWaitTime; }
            set
            {
                // CanLogin depends on the wait time as well.
                SetProperty(ref estimatedWaitTime, value);
                RaisePropertyChanged(nameof(CanLogin));
            }
        }

        [IgnorePropertyModification]
        public IUserMemberViewModel User
        {
            // Looked up from the locator on each read; setting UserId raises no notice for this
            // property.
            get { return UserLocator.TryGetViewModel(UserId); }
        }

        [IgnorePropertyModification]
        public IHostViewModel EstimatedHost
        {
            get
            {
                if (EstimatedHostId == null)
                {
                    return null;
                }

                return HostLocator.TryGetViewModel(EstimatedHostId.Value);
            }
        }

        [IgnorePropertyModification]
        public UserGroupViewModel UserGroup
        {
            // Resolved through the user's GroupId, so it follows whatever User returns.
            get { return UserGroupLocator.TryGetViewModel(User.GroupId); }
        }

        [IgnorePropertyModification]
        public HostGroupDisplayViewModel HostGroup
        {
            get { return HostGroupLocator.TryGetViewModel(HostGroupId); }
        }

        DateTime createdTime;

        [IgnorePropertyModification]
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set { SetProperty(ref createdTime, value); }
        }

        [IgnorePropertyModification]
        public double WaitTime
        {
            get { return waitTime; }
            set { SetProperty(ref waitTime, value); }
        }

        /// <summary>
        /// True only with an estimated host and a wait time of exactly zero. Host 5 with wait 0
        /// gives true; wait 30 or a null wait gives false, since null compares unequal to 0.0; a
        /// null host gives false whatever the wait.
        /// </summary>
        [IgnorePropertyModification]
        public bool CanLogin
        {
            get
            {
                if (EstimatedHostId == null)
                {
                    return false;
                }

                if (EstimatedWaitTime != 0.0d)
                {
                    return false;
                }

                return true;
            }
        }

        public void FromSource(WaitingEntryInfo source)
        {
            // A null source throws ArgumentException whose message is the parameter name.
            if (source == null)
            {
                throw new ArgumentException(nameof(source));
            }

            this.Position = source.Position;
            this.ReadyTime = source.ReadyTime;
            this.HostGroupId = source.HostGroupId;
            this.EntryId = source.EntryId;
            this.UserId = source.UserId;
            // Both estimate setters raise CanLogin, so it is re-evaluated twice; after the second
            // call it reflects both new values.
            this.EstimatedHostId = source.EstimatedHostId;
            this.IsManualPosition = source.IsManualPosition;
            this.EstimatedWaitTime = source.EstimatedWaitTime;

            this.CreatedTime = source.CreatedTime;
            // Seconds elapsed since creation at the moment of conversion: an entry created 90 s
            // earlier gives 90. The value does not advance until FromSource runs again.
            this.WaitTime = InternalDate.Now.Subtract(source.CreatedTime).TotalSeconds;
        }

        /// <summary>
        /// Conversion is one-way; converting back to WaitingEntryInfo throws.
        /// </summary>
        public WaitingEntryInfo ToSource()
        {
            throw new NotSupportedException();
        }
    }
}
