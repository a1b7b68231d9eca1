/*
 * Provides an abstract MEF base for manager modules that routes events from the currently selected
 * remote service into overridable handlers. Once MEF has set the imports, OnImportsSatisfied
 * attaches every handler to the current service and subscribes to configuration, service-switch
 * and RFID scan events. When the service manager switches services, the handlers are moved from
 * the previous service to the new one. Entity events that carry user permission changes also keep
 * the signed-in user's claims in step. Dispose removes the same subscriptions and marks the module
 * disposed, while helper methods cover tracing, localization, logging, permission tests and
 * composition lookups.
 */
namespace Manager.Modules
{
    using IntegrationLib;
    using ServerService;
    using SharedLib;
    using SharedLib.Dispatcher;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using CoreLib;

    [PartNotDiscoverable]
    public abstract class ModuleBase : PropertyChangedBase, IPartImportsSatisfiedNotification, IDisposable
    {
        private bool isDisposed;
        /// <summary>
        /// Lock shared with derived classes; PlugableInitEnumerator takes it with Monitor.TryEnter
        /// so that its enumerate and clear runs do not overlap.
        /// </summary>
        protected object DEFAULT_OP_LOCK = new object();

        public ModuleBase()
        {
        }

        /// <summary>
        /// The finalizer passes false, so the base OnDisposing does no unsubscribing here; handlers
        /// are only removed through Dispose.
        /// </summary>
        ~ModuleBase()
        {
            this.OnDisposing(false);
        }

        /// <summary>
        /// MEF fills these imports before OnImportsSatisfied runs; until then they are null, and
        /// members that use them cannot be called.
        /// </summary>
        [Import]
        protected virtual Services.ManagerMessageService MessageService { get; set; }
        [Import]
        protected Services.ConfigurationService ConfigurationService { get; private set; }
        [Import]
        protected Services.ServicesManagerService ServiceManagerService { get; private set; }
        [Import]
        protected virtual Services.LocalizationService LocalizationService { get; set; }
        [Import]
        protected Services.MenuService MenuService { get; private set; }
        [Import]
        protected Services.CompositionService CompositionService { get; private set; }
        [Import]
        protected Services.ManagerLogService LogService { get; set; }
        [Import]
        protected Services.RFIDScannerService RFIDScannerService { get; set; }
        [Import]
        protected MainModule MainModule { get; private set; }

        public bool IsCurrentServiceNull => this.ServiceManagerService.Current == null;
        public Services.WelvinexService CurrentService => this.ServiceManagerService.Current;
        /// <summary>
        /// The service whose events this module is subscribed to, recorded at the end of
        /// AttachService; DetachAttachedIfRequired reads it to unsubscribe before a new attach.
        /// </summary>
        private Services.IRemoteWelvinexService AttachedService { get; set; }
        /// <summary>
        /// The checks run left to right and stop early, so Dispatcher and IsAuthenticated are read
        /// only when a current service exists; all three must hold.
        /// </summary>
        protected bool CanCallCurrentService => !this.IsCurrentServiceNull && this.CurrentService.Dispatcher.IsValid && this.CurrentService.IsAuthenticated;

        /// <summary>
        /// Null when App.Principal is null.
        /// </summary>
        protected ClaimsIdentity UserIdentity => App.Principal?.UserIdentity;

        protected bool IsDisposed {
            get => this.isDisposed;
            set => this.SetProperty(ref this.isDisposed, value);
        }

        /// <summary>
        /// Runs when the service manager switches its current service. Handlers are attached to the
        /// new service, then removed from the previous one, and only then are derived classes told
        /// through OnCurrentServiceChanged. Either side may be null; for example, the first
        /// selection has no previous service.
        /// </summary>
        private void ServiceManagerCurrentChanged(object sender, CurrentServiceChangedEventArgs e)
        {
            if (e.Current != null)
                AttachService(e.Current);
            if (e.Previous != null)
                DetachService(e.Previous);

            OnCurrentServiceChanged(e.Current, e.Previous);
        }

        private void ServiceManagerServicesChanged(object sender, CollectionChangeEventArgs e)
        {
            switch (e.Action) {
            }
        }

        private void ConfigurationServiceConfigurationChanged(object sender, EventArgs e)
            => this.OnConfigurationChanged(sender, e);

        /// <summary>
        /// Subscribes each handler of this module to the service's events. The service is also cast
        /// to WelvinexService for the events that only that class declares. Any earlier attached
        /// service is unsubscribed first, so its handlers are not left attached.
        /// </summary>
        private void AttachService(Services.IRemoteWelvinexService service) {
            if (service == null)
                throw new ArgumentNullException(nameof(service));

            this.DetachAttachedIfRequired();
            var welvinexService = service as Services.WelvinexService;
            service.ConnectionStateChange += this.OnServiceConnectionStateChanged;
            service.HostEvent += this.OnHostEvent;
            service.HostPropertiesChange += this.OnHostPropertiesChange;
            service.UserProfileChange += this.OnUserProfileChange;
            welvinexService.UserProfileChangeCompleted += this.OnUserProfileChangeCompleted;
            service.UserStateChange += this.OnUserStateChange;
            service.UserBalanceChange += this.OnUserBalanceChange;
            service.UserBalanceChangeCompleted += this.OnUserBalanceChangeCompleted;
            service.UserSessionChange += this.OnUserSessionChange;
            welvinexService.UsageSessionChanged += this.OnUsageSessionChange;
            welvinexService.WaitingLineChange += this.OnWaitingLineChange;
            welvinexService.OrderEvent += this.OnOrderEvent;
            welvinexService.UserSessionChangeCompleted += this.OnUserSessionChangeCompleted;
            service.UserBalanceClose += this.OnUserBalanceClose;
            service.UserStateChangeCompleted += this.OnUserStateChangeCompleted;
            service.Authenticated += this.OnCurrentServiceAuthenticated;
            service.EntityEvent += this.OnEntityEventInternal;
            service.ReservationChange += this.OnReservationChange;
            welvinexService.LicenseReservationChange += this.OnLicenseReservationChange;
            // Recorded only after all subscriptions have been made.
            this.AttachedService = service;
        }

        /// <summary>
        /// Mirror of AttachService: it removes the same set of handlers, including those for the
        /// WelvinexService-only events.
        /// </summary>
        private void DetachService(Services.IRemoteWelvinexService service) {
            if (service == null)
                throw new ArgumentNullException(nameof(service));

            var welvinexService = service as Services.WelvinexService;
            service.ConnectionStateChange -= this.OnServiceConnectionStateChanged;
            service.HostEvent -= this.OnHostEvent;
            service.HostPropertiesChange -= this.OnHostPropertiesChange;
            service.UserProfileChange -= this.OnUserProfileChange;
            welvinexService.UserProfileChangeCompleted -= this.OnUserProfileChangeCompleted;
            service.UserStateChange -= this.OnUserStateChange;
            service.UserStateChangeCompleted -= this.OnUserStateChangeCompleted;
            service.UserBalanceChange -= this.OnUserBalanceChange;
            service.UserBalanceChangeCompleted -= this.OnUserBalanceChangeCompleted;
            service.UserBalanceClose -= this.OnUserBalanceClose;
            service.UserSessionChange -= this.OnUserSessionChange;
            welvinexService.UsageSessionChanged -= this.OnUsageSessionChange;
            welvinexService.UserSessionChangeCompleted -= this.OnUserSessionChangeCompleted;
            welvinexService.WaitingLineChange -= this.OnWaitingLineChange;
            welvinexService.OrderEvent -= this.OnOrderEvent;
            service.Authenticated -= this.OnCurrentServiceAuthenticated;
            service.EntityEvent -= this.OnEntityEventInternal;
            service.ReservationChange -= this.OnReservationChange;
            welvinexService.LicenseReservationChange -= this.OnLicenseReservationChange;
        }

        /// <summary>
        /// Detaches from whichever service was last attached, then attaches to the manager's
        /// current service if there is one; with no current service the module is left without
        /// service subscriptions.
        /// </summary>
        protected void AttachCurrentService()
        {
            this.DetachAttachedIfRequired();
            var service = this.CurrentService;
            if (service != null)
                AttachService(service);
        }

        /// <summary>
        /// Uses the manager's current service, not AttachedService.
        /// </summary>
        protected void DetachCurrentService()
        {
            var service = this.CurrentService;
            if (service != null)
                DetachService(service);
        }

        private void DetachAttachedIfRequired()
        {
            var attachedService = this.AttachedService;
            if (attachedService != null)
                this.DetachService(attachedService);
        }

        /// <summary>
        /// Derived classes see every entity event first through OnEntityEvent, which sits outside
        /// the try block, so exceptions from an override propagate. For UserPermission events, the
        /// current ClaimsUserIdentity is synced. Added permissions for this user become claims
        /// unless an equal type/value claim already exists, and removed permissions drop the
        /// matching claim. OnPermissionChange fires only if at least one claim was added or
        /// removed.
        /// </summary>
        private void OnEntityEventInternal(object sender, Welvinex.DAL.IEntityEventArgs e)
        {
            this.OnEntityEvent(sender, e);
            try {
                if (e is Welvinex.DAL.EntityEventArgs<Welvinex.DAL.Entities.UserPermission> permissionArgs) {
                    // Without a ClaimsUserIdentity there is no user id to match, so the event is
                    // ignored.
                    if (!(this.UserIdentity is ClaimsUserIdentity identity))
                        return;
                    var permissionChanged = false;
                    foreach (var permission in permissionArgs.AddedItems.Where(permission => permission.UserId == identity.UserId)) {
                        if (identity.HasClaim(permission.Type, permission.Value))
                            continue;
                        identity.AddClaim(new Claim(permission.Type, permission.Value));
                        permissionChanged = true;
                    }

                    foreach (var permission in permissionArgs.RemovedItems.Where(permission => permission.UserId == identity.UserId)) {
                        // SingleOrDefault throws when two claims share the same type and value;
                        // the catch below traces that exception, and the remaining permissions are
                        // not processed.
                        var claim = identity.Claims
                            .Where(x => x.Type == permission.Type && x.Value == permission.Value)
                            .SingleOrDefault();
                        if (claim == null)
                            continue;
                        identity.RemoveClaim(claim);
                        permissionChanged = true;
                    }

                    if (permissionChanged)
                        this.OnPermissionChange(this, new PermissionChangeEventArgs());
                }
            } catch (Exception ex) { this.TraceException(ex); }
        }


        /// <summary>
        /// Overridable hooks with empty base bodies. Most are wired directly as handlers in
        /// AttachService or OnImportsSatisfied. OnConfigurationChanged, OnCurrentServiceChanged,
        /// OnEntityEvent and OnPermissionChange are called from the private handlers above.
        /// </summary>
        protected virtual void OnConfigurationChanged(object sender, EventArgs e) {
            
        }
        protected virtual void OnCurrentServiceChanged(Services.IRemoteWelvinexService current, Services.IRemoteWelvinexService previous) {
            
        }
        protected virtual void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e) {
            
        }
        protected virtual void OnHostPropertiesChange(object sender, HostPropertiesChangedEventArgs e) {
            
        }
        protected virtual void OnUserBalanceChange(object sender, UserBalanceEventArgs e) {
            
        }
        protected virtual void OnUserBalanceChangeCompleted(object sender, UserBalanceEventArgs e) {
            
        }
        protected virtual void OnUserBalanceClose(object sender, UserBalanceCloseEventArgs e) {
            
        }
        protected virtual void OnUserSessionChange(object sender, UserSessionChangedEventArgs e) {
            
        }
        protected virtual void OnUserSessionChangeCompleted(object sender, UserSessionChangedEventArgs e)
        {
            
        }
        protected virtual void OnHostEvent(object sender, HostIdEventArgs e) {
            
        }
        protected virtual void OnUserStateChange(object sender, UserStateChangeEventArgs e) {
            
        }
        protected virtual void OnUserStateChangeCompleted(object sender, UserStateChangeEventArgs e) {
            
        }
        protected virtual void OnUserProfileChange(object sender, UserProfileChangeEventArgs e) {
            
        }
        protected virtual void OnUserProfileChangeCompleted(object sender, UserProfileChangeEventArgs e) {
            
        }
        protected virtual void OnCurrentServiceAuthenticated(object sender, AuthEventArgs e) {
            
        }
        protected virtual void OnEntityEvent(object sender, Welvinex.DAL.IEntityEventArgs e) {
            
        }
        /// <summary>
        /// Subscribed to RFIDScannerService.Scan in OnImportsSatisfied rather than to the remote
        /// service, so switching the current service does not affect it.
        /// </summary>
        protected virtual void OnRFIDScannerServiceScan(object sender, RFIDScanEventArgs e) {
            
        }
        protected virtual void OnPermissionChange(object sender, PermissionChangeEventArgs e) {
            
        }
        protected virtual void OnLicenseReservationChange(object sender, LicenseReservationEventArgs e) {
            
        }
        protected virtual void OnUsageSessionChange(object sender, UsageSessionChangedEventArgs e) {
            
        }
        protected virtual void OnWaitingLineChange(object sender, WaitingLineEventArgs e) {
            
        }
        protected virtual void OnOrderEvent(object sender, OrderEventArgsBase e) {
            
        }
        protected virtual void OnReservationChange(object sender, ReservationEventArgs e) {
            
        }

        /// <summary>
        /// Writes five lines to System.Diagnostics.Trace: the message, then the caller member, file
        /// and line, and the module's runtime type. The compiler fills the caller values through
        /// the Caller attributes when those arguments are omitted.
        /// </summary>
        public void TraceMessage(string message,
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
            [CallerMemberName] string memberName = "",
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            System.Diagnostics.Trace.WriteLine($"message: {message}");
            System.Diagnostics.Trace.WriteLine($"member name: {memberName}");
            System.Diagnostics.Trace.WriteLine($"source file path: {sourceFilePath}");
            System.Diagnostics.Trace.WriteLine($"source line number: {sourceLineNumber}");
            System.Diagnostics.Trace.WriteLine($"type: {this.GetType().FullName}");
        }

        /// <summary>
        /// Forwards ex.ToString(), which includes the stack trace, together with caller info
        /// captured at this method's call site rather than inside TraceMessage.
        /// </summary>
        public void TraceException(Exception ex,
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
            [CallerMemberName] string memberName = "",
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) => this.TraceMessage(ex.ToString(), memberName, sourceFilePath, sourceLineNumber);

        public string GetLocalizedString(string key) => this.LocalizationService.Loc(key);

        public string Loc(string key) => this.LocalizationService.Loc(key);

        public string LocUpper(string key) => this.LocalizationService.LocUpper(key);

        /// <summary>
        /// MEF calls this once all imports are set. The current service is attached first, then the
        /// module-wide events are subscribed, and OnDisposing removes the same subscriptions. An
        /// override that skips the base call leaves the module with no service events.
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
            this.AttachCurrentService();
            this.ConfigurationService.ConfigurationChanged += this.ConfigurationServiceConfigurationChanged;
            this.ServiceManagerService.CurrentChanged += this.ServiceManagerCurrentChanged;
            this.ServiceManagerService.Changed += this.ServiceManagerServicesChanged;
            this.RFIDScannerService.Scan += this.OnRFIDScannerServiceScan;
        }

        protected virtual Task ShowErrorMessageAsync(Exception ex) => this.MessageService.ShowExceptionMessageAsync(ex);

        protected void AddMessage(string message, string endpointName = "", EventTypes type = EventTypes.Information, Exception error = null) => this.LogService.AddMessage(message, endpointName, type, error);

        /// <summary>
        /// Resolves an export through CompositionService at call time, for parts not imported as
        /// properties.
        /// </summary>
        public T GetExportedValue<T>() => this.CompositionService.GetExportedValue<T>();

        public void Dispose()
        {
            this.OnDisposing(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs only on the Dispose path and only once. IsDisposed is set in finally, so if
        /// an unsubscription throws, the exception still escapes and any later Dispose call does
        /// nothing.
        /// </summary>
        protected virtual void OnDisposing(bool isDisposing)
        {
            if (isDisposing && !this.IsDisposed) {
                try {
                    this.DetachCurrentService();
                    this.ConfigurationService.ConfigurationChanged -= this.ConfigurationServiceConfigurationChanged;
                    this.ServiceManagerService.CurrentChanged -= this.ServiceManagerCurrentChanged;
                    this.ServiceManagerService.Changed -= this.ServiceManagerServicesChanged;
                    this.RFIDScannerService.Scan -= this.OnRFIDScannerServiceScan;
                } catch {
                    throw;
                } finally {
                    this.IsDisposed = true;
                }
            }
        }

        /// <summary>
        /// Checks Thread.CurrentPrincipal, not the App.Principal used by UserIdentity, for a claim
        /// whose type is the resource and whose value is the operation. It returns false when the
        /// thread principal is not a ClaimsPrincipal.
        /// </summary>
        public bool TestPermission(string resource, string operation) {
            if (resource == null)
                throw new ArgumentException(nameof(resource));
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            var result = false;
            if (System.Threading.Thread.CurrentPrincipal is ClaimsPrincipal cp)
                result = cp.HasClaim(resource, operation);

            return result;
        }

        /// <summary>
        /// Maps the enum value to a resource and an operation through its
        /// ClaimDescriptionAttribute; a value without that attribute yields false rather than an
        /// exception.
        /// </summary>
        public bool HasClaim(WelvinexClaimTypes type) {
            var attr = type.GetAttributeOfType<ClaimDescriptionAttribute>();
            return attr != null && this.TestPermission(attr.Resource, attr.Operation);
        }
    }
}
