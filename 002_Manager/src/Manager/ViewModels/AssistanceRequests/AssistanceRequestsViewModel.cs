/*
 * Supplies the view models behind the assistance request list: a composed list view model whose
 * items come from a locator, and a view model for each request. The list model receives its view
 * through the constructor. It binds its item source in OnImportsSatisfied, once the composition
 * container has set its imported locator. Each entry stores only raw ids and resolves its host,
 * user and request type through imported locators every time those properties are read, so the
 * values come from whatever the locators hold at that moment.
 */
namespace Manager.ViewModels
{
    using System.ComponentModel.Composition;

    using Welvinex.DAL.Entities;
    using Manager.Views;
    using SharedLib.ViewModels;

    /// <summary>
    /// Exposes a view model for the assistance requests list.
    /// </summary>
    [Export]
    public class AssistanceRequestsViewModel : SelectViewModelBase<AssistanceRequestEntryViewModel, AssistanceRequestsView>, IPartImportsSatisfiedNotification
    {
        #region Constructors

        [ImportingConstructor]
        public AssistanceRequestsViewModel(AssistanceRequestsView view)
            : base(view)
        {
            // The base class's tracking of item property changes and of modifications is switched
            // off here, before any item source is bound.
            this.IsItemsPropertyChangeTracking = false;
            this.IsTrackingModifications = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by property import after the constructor has run, so it is null inside the
        /// constructor and first usable in OnImportsSatisfied.
        /// </summary>
        [Import]
        private IViewModelLocatorList<AssistanceRequestEntryViewModel> OpenAssistanceRequestLocator { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The composition container calls this once all imports are set; it binds the list's items
        /// to the locator's ListSource.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.SetItemSource(this.OpenAssistanceRequestLocator.ListSource);
        }

        #endregion
    }


    /// <summary>
    /// Exposes a view model for an assistance request.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssistanceRequestEntryViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// NonShared creation gives each import its own entry. These fields hold raw keys, and the
        /// navigation properties below look up the related objects from them.
        /// </summary>
        private int id;
        private System.DateTime time;
        private int hostId;
        private int? userId;
        private int assistanceRequestTypeId;
        private string note;

        #endregion

        #region Properties

        public int Id
        {
            get { return this.id; }
            set { base.SetProperty(ref this.id, value); }
        }

        public System.DateTime Time
        {
            get { return this.time; }
            set { base.SetProperty(ref this.time, value); }
        }

        public int HostId
        {
            get { return this.hostId; }
            set { base.SetProperty(ref this.hostId, value); }
        }

        public int? UserId
        {
            get { return this.userId; }
            set { base.SetProperty(ref this.userId, value); }
        }

        public int AssistanceRequestTypeId
        {
            get { return this.assistanceRequestTypeId; }
            set { base.SetProperty(ref this.assistanceRequestTypeId, value); }
        }

        public string Note
        {
            get { return this.note; }
            set { base.SetProperty(ref this.note, value); }
        }

        #endregion

        #region Locators

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }

        [Import]
        private IViewModelLocator<IUserMemberViewModel> UserLocator { get; set; }

        [Import]
        private IViewModelLocatorList<AssistanceRequestTypeViewModel> AssistanceRequestTypeLocator { get; set; }

        #endregion

        #region Navigation Properties

        public IHostViewModel Host
        {
            get
            {
                // Looked up on every read with no caching; the result comes straight from the host
                // locator for the stored hostId.
                return this.HostLocator.TryGetViewModel(this.hostId);
            }
        }

        public IUserMemberViewModel User
        {
            get
            {
                // A request without a user leaves userId null; then no lookup is made and User is
                // null.
                if (this.userId.HasValue)
                {
                    return this.UserLocator.TryGetViewModel(this.userId.Value);
                }

                return null;
            }
        }

        public AssistanceRequestTypeViewModel Type
        {
            get
            {
                return this.AssistanceRequestTypeLocator.TryGetViewModel(this.assistanceRequestTypeId);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Both commands are assigned from outside this class and may stay null.
        /// </summary>
        public SkinInterfaces.IExecutionChangedAwareCommand AcceptCommand { get; set; }

        public SkinInterfaces.IExecutionChangedAwareCommand RejectCommand { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// After the base reset, asks both commands to re-query CanExecute. The null-conditional
        /// calls skip a command that was never assigned.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            this.AcceptCommand?.RaiseCanExecuteChanged();
            this.RejectCommand?.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
