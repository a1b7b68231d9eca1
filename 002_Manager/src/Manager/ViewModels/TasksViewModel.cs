/*
 * Manages the task list. TasksViewModel holds TaskBaseEditViewModelProxy rows, opens
 * TaskBaseEditDialogViewModel to add or edit them, and keeps four per-activation child lists
 * (startup, shutdown, login, logoff) whose items refer to those proxies. Removing a proxy also
 * strips it from every child list, and modification state spans the main list and all four
 * children. Each proxy flattens the fields of every task kind into one validating object. Its Type
 * chooses which fields keep validation errors and which TaskBase subclass ToSource builds, while
 * FromSource sets Type from the runtime class of the task it reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SharedLib;
using System.Linq;
using Manager.Views;
using SharedLib.Views;
using SharedLib.ViewModels;
using Manager.Services;
using SharedLib.Plugins;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Welvinex;
using Welvinex.DAL.Entities;
using System.Runtime.Serialization;
using CoreLib;

namespace Manager.ViewModels
{
    [Export]
    public class TasksViewModel : ItemsListViewModelBaseOfType<TaskBaseEditViewModelProxy, IView>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The kind of task a new dialog starts with in OnAddCommand. It starts as Process.
        /// </summary>
        private TaskType type;
        private ClientTaskEditViewModel startupTasks;
        private ClientTaskEditViewModel shutdownTasks;
        private ClientTaskEditViewModel loginTasks;
        private ClientTaskEditViewModel logoutTasks;
        private List<ClientTaskEditViewModel> clientTasks;

        [ImportingConstructor]
        public TasksViewModel(TasksView view)
            : base(view)
        {
            CurrentType = TaskType.Process;

            this.IsTrackingModifications = true;
        }

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        [IgnorePropertyModificationAttribute]
        public TaskType CurrentType
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        [IgnorePropertyModificationAttribute]
        public ClientTaskEditViewModel Startup
        {
            get
            {
                // Each child list is created on first access with this view model as its parent
                // and its activation type, and is reused after that.
                if(startupTasks == null)
                {
                    startupTasks = new ClientTaskEditViewModel(this, ClientTaskActivationType.Startup);
                }

                return startupTasks;
            }
        }

        [IgnorePropertyModificationAttribute]
        public ClientTaskEditViewModel Shutdown
        {
            get
            {
                if (shutdownTasks == null)
                {
                    shutdownTasks = new ClientTaskEditViewModel(this, ClientTaskActivationType.Shutdown);
                }

                return shutdownTasks;
            }
        }

        [IgnorePropertyModificationAttribute]
        public ClientTaskEditViewModel Login
        {
            get
            {
                if (loginTasks == null)
                {
                    loginTasks = new ClientTaskEditViewModel(this, ClientTaskActivationType.Login);
                }

                return loginTasks;
            }
        }

        [IgnorePropertyModificationAttribute]
        public ClientTaskEditViewModel Logout
        {
            get
            {
                if (logoutTasks == null)
                {
                    // The Logout list uses the Logoff activation type.
                    logoutTasks = new ClientTaskEditViewModel(this, ClientTaskActivationType.Logoff);
                }

                return logoutTasks;
            }
        }

        [IgnorePropertyModificationAttribute]
        public List<ClientTaskEditViewModel> ChildModels
        {
            get
            {
                // The list is built once, in the order startup, shutdown, login, logout. By the
                // last Add, clientTasks is already assigned, so that call through ChildModels
                // returns this same list instead of building it again.
                if(clientTasks == null)
                {
                    clientTasks = new List<ClientTaskEditViewModel>();
                    clientTasks.Add(Startup);
                    clientTasks.Add(Shutdown);
                    clientTasks.Add(Login);
                    ChildModels.Add(Logout);
                }

                return clientTasks;
            }
        }

        protected override void OnAddCommand(object parameter)
        {
            var dialog = ImportComposer.Container.GetExportedValue<TaskBaseEditDialogViewModel>();
            dialog.Type = CurrentType;
            // The dialog gets the current proxies and is validated before it is shown, so errors
            // are visible as soon as it opens.
            dialog.ValidateList = ItemsOfType<TaskBaseEditViewModelProxy>();
            dialog.Validate();

            // ShowDialog returns a nullable bool. GetValueOrDefault turns null into false, so only
            // an explicit true adds or applies anything.
            if (dialog.ShowDialog().GetValueOrDefault() == true)
            {
                var task = dialog.ToSource();

                // The proxy the dialog produced becomes the new row itself.
                this.Add(task);
            }
        }

        protected override void OnEditCommand(object parameter)
        {
            var selectedItem = this.SelectedItem;

            var dialog = ImportComposer.Container.GetExportedValue<TaskBaseEditDialogViewModel>();
            dialog.Proxy = selectedItem;
            dialog.ValidateList = ItemsOfType<TaskBaseEditViewModelProxy>();
            dialog.FromSource(selectedItem);
            dialog.Validate();

            if (dialog.ShowDialog().GetValueOrDefault() == true)
            {
                var task = dialog.ToSource();

                // The dialog result is turned into a TaskBase and read back into the existing
                // selected proxy. The same instance stays in the list, so child-list items that
                // point to it keep pointing to the edited task.
                selectedItem.FromSource(task.ToSource());
            }
        }

        protected override void OnRemoved(TaskBaseEditViewModelProxy item)
        {
            base.OnRemoved(item);

            //remove all proxies from child view models
            foreach(var childViewModel in ChildModels)
            {
                // Matching is by reference to the removed proxy. ToList takes a snapshot first,
                // because removing from Items while enumerating it would change the collection
                // during the loop.
                childViewModel.Items.Where(x => x.Proxy == item).ToList().ForEach(x => childViewModel.Remove(x));
            }
        }

        public override bool HasModifications
        {
            // True if the task list or any of the four activation lists has changes.
            get { return base.HasModifications || ChildModels.Any(x => x.HasModifications); }
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();

            // Each activation list is reset after the base state, so HasModifications reads false
            // only when all of them are clean.
            ChildModels.ForEach(x => x.ResetModifications());
        }

        public void OnImportsSatisfied()
        {
            // Runs here rather than in the constructor because LocalizationService is a property
            // import and is set only once imports are satisfied. Item types are keyed by TaskType
            // boxed as Enum, with the localized display text as value.
            ItemTypes = LocalizationService.TaskTypesDisplay.ToDictionary(x => (Enum)x.Value, y => y.DisplayValue);

            //sort items
            ItemsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
    }

    public class TaskBaseEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<TaskBase>
    {
        /// <summary>
        /// Per-kind lists of property names whose validation errors are kept. Name in baseValidate
        /// counts for every kind. A property in none of the lists, or one that belongs to another
        /// kind, has its errors dropped in AfterValidatePropery.
        /// </summary>
        private readonly static string[] baseValidate = new[] {
            nameof(Name) };
        private readonly static string[] processValidate = new[] {
            nameof(FileName),
            nameof(Arguments),
            nameof(WorkingDirectory),
            nameof(Username),
            nameof(Password)};
        private readonly static string[] junctionValidate = new[] {
            nameof(SourceDirectory),
            nameof(DestinationDirectory) };
        private readonly static string[] notificationValidate = new[] {
            nameof(NotificationTitle),
            nameof(Message) };
        private readonly static string[] scriptValidate = new[] {
            nameof(Data) };

        private int id;
        private string name;
        private string data;
        private ScriptTypes scriptType;
        private string fileName;
        private string workingDirectory;
        private string arguments;
        private string userName;
        private string password;
        private TaskProcessOptionType processTaskOptions;
        private string notificationTitle;
        private string message;
        private TaskNotificationOptionType notificationOptions;
        private string sourceDirectory;
        private string destinationDirectory;
        private TaskJunctionOptionType taskJunctionOptions;
        private Guid guid;
        
        public TaskBaseEditViewModelProxy()
        {
        }

        /// <summary>
        /// Copies the task into the new proxy through FromSource, which also sets Type.
        /// </summary>
        public TaskBaseEditViewModelProxy(TaskBase task) : this()
        {
            FromSource(task);
        }

        /// <summary>
        /// Plain auto-property with no change notification or validation. Setting it does not by
        /// itself re-run the error filter for properties that were validated earlier.
        /// </summary>
        public TaskType Type { get; set; }

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        [Required]
        [StringLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        [Required]
        public Guid Guid
        {
            get { return guid; }
            set { SetProperty(ref guid, value); }
        }

        [DataMember]
        public ScriptTypes ScriptType
        {
            get { return scriptType; }
            set { SetProperty(ref scriptType, value); }
        }

        public Dictionary<Enum, string> ScriptTypes
        {
            get
            {
                // Rebuilt on every get. Only ScriptTypes members marked with
                // CanUserAssignAttribute whose Assignable is true are listed, each keyed by the
                // boxed enum value with its description as the text.
                return typeof(ScriptTypes).GetEnumValues()
                    .OfType<Enum>()
                    .Where(e => (e.HasCustomAttribute<CanUserAssignAttribute>() == true) && (e.GetAttributeOfType<CanUserAssignAttribute>()).Assignable == true)
                    .ToDictionary(x => x, x => x.GetEnumDescription());
            }
        }

        [DataMember]
        [Required]
        [StringLength(65535)]
        public string Data
        {
            get { return data; }
            set { SetPropertyAndValidate(ref data, value); }
        }

        [DataMember]
        [Required]
        [StringLength(255)]
        public string FileName
        {
            get { return fileName; }
            set { SetPropertyAndValidate(ref fileName, value); }
        }

        [DataMember]
        [StringLength(255)]
        public string Arguments
        {
            get { return arguments; }
            set { SetPropertyAndValidate(ref arguments, value); }
        }

        [DataMember]
        [StringLength(255)]
        public string WorkingDirectory
        {
            get { return workingDirectory; }
            set { SetPropertyAndValidate(ref workingDirectory, value); }
        }

        [DataMember]
        [StringLength(45)]
        public string Username
        {
            get { return userName; }
            set { SetPropertyAndValidate(ref userName, value); }
        }

        [DataMember]
        [StringLength(45)]
        public string Password
        {
            get { return password; }
            set { SetPropertyAndValidate(ref password, value); }
        }

        [DataMember]
        public TaskProcessOptionType ProcessOptions
        {
            get { return processTaskOptions; }
            set { SetProperty(ref processTaskOptions, value); }
        }

        [DataMember]
        [Required]
        [StringLength(255)]
        public string NotificationTitle
        {
            get { return notificationTitle; }
            set { SetPropertyAndValidate(ref notificationTitle, value); }
        }

        [DataMember]
        [Required]
        [StringLength(65536)]
        public string Message
        {
            get { return message; }
            set { SetPropertyAndValidate(ref message, value); }
        }

        public TaskNotificationOptionType NotificationOptions
        {
            get { return notificationOptions; }
            set { SetProperty(ref notificationOptions, value); }
        }

        [DataMember]
        [Required]
        [StringLength(255)]
        public string SourceDirectory
        {
            get { return sourceDirectory; }
            set { SetPropertyAndValidate(ref sourceDirectory, value); }
        }

        [DataMember]
        [Required]
        [StringLength(255)]
        public string DestinationDirectory
        {
            get { return destinationDirectory; }
            set { SetPropertyAndValidate(ref destinationDirectory, value); }
        }

        [DataMember]
        public TaskJunctionOptionType JunctionOptions
        {
            get { return taskJunctionOptions; }
            set { SetProperty(ref taskJunctionOptions, value); }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            //validate if the given property should be evaluated to the current context
            //the common used properties are always taken in consideration if they are wrong or not
            var evaluate = baseValidate.Contains(propertyName);
            
            if(!evaluate)
            {
                switch(Type)
                {
                    case TaskType.Process:
                        evaluate = processValidate.Contains(propertyName);
                        break;
                    case TaskType.Junction:
                        evaluate = junctionValidate.Contains(propertyName);
                        break;
                    case TaskType.Notification:
                        evaluate = notificationValidate.Contains(propertyName);
                        break;
                    case TaskType.Script:
                        evaluate = scriptValidate.Contains(propertyName);
                        break;
                }
            }

            if (!evaluate)
            {
                //-> remove evaluation if not in context
                RemoveError(propertyName);
            }
        }

        public TaskBase ToSource()
        {
            // Builds a new entity of the subclass matching Type from only that kind's fields.
            // Fields of other kinds are ignored. A Type outside the four cases throws
            // ArgumentException.
            switch (Type)
            {
                case TaskType.Script:
                    TaskScript script = new TaskScript();
                    script.Id = this.Id;
                    script.Name = this.Name;
                    script.ScriptType = this.ScriptType;
                    script.Data = this.Data;
                    script.Guid = this.Guid;
                    // A script task also carries ProcessOptions.
                    script.ProcessOptions = this.ProcessOptions;
                    return script;
                case TaskType.Process:
                    TaskProcess process = new TaskProcess();
                    process.Id = this.Id;
                    process.Name = this.Name;
                    process.FileName = this.FileName;
                    process.Arguments = this.Arguments;
                    process.WorkingDirectory = this.WorkingDirectory;
                    process.Username = this.Username;
                    process.Password = this.Password;
                    process.ProcessOptions = this.ProcessOptions;
                    process.Guid = this.Guid;
                    return process;
                case TaskType.Notification:
                    TaskNotification notification = new TaskNotification();
                    notification.Id = this.Id;
                    notification.Name = this.Name;
                    notification.Message = this.Message;
                    // NotificationTitle maps to the entity's Title, and at junctions below,
                    // JunctionOptions maps to Options.
                    notification.Title = this.NotificationTitle;
                    notification.NotificationOptions = this.NotificationOptions;
                    notification.Guid = this.Guid;
                    return notification;
                case TaskType.Junction:
                    TaskJunction junction = new TaskJunction();
                    junction.Id = this.Id;
                    junction.Name = this.Name;
                    junction.SourceDirectory = this.SourceDirectory;
                    junction.DestinationDirectory = this.DestinationDirectory;
                    junction.Options = this.JunctionOptions;
                    junction.Guid = this.Guid;
                    return junction;
                default:
                    throw new ArgumentException();
            }
        }

        public void FromSource(TaskBase source)
        {
            // The shared fields are copied first. Name is in baseValidate, so its error is kept
            // whatever Type is at this moment.
            this.Id = source.Id;
            this.Name = source.Name;
            this.Guid = source.Guid;

            // Type is set before each kind's own fields, so their validation runs with the right
            // kind and AfterValidatePropery keeps their errors. Fields of other kinds are not
            // cleared, so a proxy reloaded from a different kind keeps their old values, which
            // ToSource then ignores. A source of none of the four classes leaves Type unchanged
            // and copies only the shared fields.
            if (source is TaskJunction)
            {
                this.Type = TaskType.Junction;

                var task = source as TaskJunction;

                this.SourceDirectory = task.SourceDirectory;

                this.DestinationDirectory = task.DestinationDirectory;

                this.JunctionOptions = task.Options;
            }
            else if(source is TaskProcess)
            {
                this.Type = TaskType.Process;

                var task = source as TaskProcess;

                this.FileName = task.FileName;

                this.Arguments = task.Arguments;

                this.WorkingDirectory = task.WorkingDirectory;

                this.Username = task.Username;

                this.Password = task.Password;

                this.ProcessOptions = task.ProcessOptions;
            }
            else if(source is TaskScript)
            {
                this.Type = TaskType.Script;

                var task = source as TaskScript;

                this.ScriptType = task.ScriptType;

                this.Data = task.Data;

                // The script kind reads ProcessOptions too, matching what ToSource writes for
                // scripts.
                this.ProcessOptions = task.ProcessOptions;
            }
            else if(source is TaskNotification)
            {
                this.Type = TaskType.Notification;

                var task = source as TaskNotification;

                this.NotificationTitle = task.Title;

                this.Message = task.Message;

                this.NotificationOptions = task.NotificationOptions;
            }
        }
    }
}
