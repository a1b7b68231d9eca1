using CoreLib;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using Welvinex;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    using Serialization = System.Runtime.Serialization;

    /// <summary>
    /// Represents the view model class for task base edit dialog.
    /// </summary>
    [Export(), PartCreationPolicy(CreationPolicy.NonShared)]
    public class TaskBaseEditDialogViewModel : DialogViewModelBase<IClosableView>, ISourceConverter<TaskBaseEditViewModelProxy>
    {
        /// <summary>
        /// Creates a new instance of <see cref="TaskBaseEditDialogViewModel"/> class.
        /// </summary>
        /// <param name="view">Dialog in which this content is hosted</param>
        /// <param name="content">Content in which this data context is assigned to</param>
        [ImportingConstructor]
        public TaskBaseEditDialogViewModel(BaseDialog view, TaskEditView content) : base(view)
        {
            // The dialog shows the task edit view as its content; both come from the container.
            view.Content = content;
            // Every new dialog gets a fresh Guid. FromSource replaces it when an existing task is
            // edited, so only new tasks keep this one.
            Guid = Guid.NewGuid();
        }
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
        private TaskNotificationOptionType notificationOptions;
        private string notificationTitle;
        private string message;
        private string sourceDirectory;
        private string destinationDirectory;
        private TaskJunctionOptionType taskJunctionOptions;
        private Guid guid;

        /// <summary>
        /// Properties whose validation errors are kept: Name for every task type, plus the group
        /// matching Type. Errors on any other property are discarded in AfterValidatePropery.
        /// </summary>
        private static readonly string[] baseValidate = new string[] { nameof(Name) };
        private static readonly string[] processValidate = new string[] { nameof(FileName), nameof(Arguments), nameof(WorkingDirectory), nameof(Username), nameof(Password) };
        private static readonly string[] junctionValidate = new string[] { nameof(SourceDirectory), nameof(DestinationDirectory) };
        private static readonly string[] notificationValidate = new string[] { nameof(NotificationTitle), nameof(Message) };
        private static readonly string[] scriptValidate = new string[] { nameof(Data) };

        /// <summary>
        /// Gets or sets type of task.
        /// </summary>
        public TaskType Type { get; set; }
        
        /// <summary>
        /// Gets or sets list of <see cref="TaskBaseEditViewModelProxy"/> for verification checking.
        /// </summary>
        public IEnumerable<TaskBaseEditViewModelProxy> ValidateList { get; set; }
        
        /// <summary>
        /// Gets or sets instance of <see cref="TaskBaseEditViewModelProxy"/>.
        /// </summary>
        public TaskBaseEditViewModelProxy Proxy { get; set; }
        
        /// <summary>
        /// Gets or sets identifier of task.
        /// </summary>
        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }
        /// <summary>
        /// Gets or sets name of task.
        /// </summary>
        [StringLength(45), System.ComponentModel.DataAnnotations.Required()]
        public string Name
        {
            get => name;
            set => SetPropertyAndValidate(ref name, value);
        }
        /// <summary>
        /// Gets or sets unique identifier of task.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required()]
        public Guid Guid
        {
            get => guid;
            set => SetProperty(ref guid, value);
        }
        /// <summary>
        /// Gets a <see cref="Dictionary"/> containing available script types.
        /// </summary>
        public Dictionary<Enum, string> ScriptTypes
        {
            // Rebuilt on each read and limited to members marked with CanUserAssignAttribute whose
            // Assignable is true, so members without the attribute are never offered. Keys are the
            // enum values and texts are their descriptions.
            get => Enum.GetValues(typeof(ScriptTypes)).OfType<Enum>().Where(e => e.HasCustomAttribute<CanUserAssignAttribute>() && e.GetAttributeOfType<CanUserAssignAttribute>().Assignable).ToDictionary(x => x, x => x.GetEnumDescription());
        }
        /// <summary>
        /// Gets or sets type of script.
        /// </summary>
        [DataMember()]
        public ScriptTypes ScriptType
        {
            get => scriptType;
            set => SetProperty(ref scriptType, value);
        }
        /// <summary>
        /// Gets or sets script data.
        /// </summary>
        [DataMember(), StringLength(65535), System.ComponentModel.DataAnnotations.Required()]
        public string Data
        {
            get => data;
            set => SetPropertyAndValidate(ref data, value);
        }
        /// <summary>
        /// Gets or sets path of executable file.
        /// </summary>
        [DataMember(), StringLength(255), System.ComponentModel.DataAnnotations.Required()]
        public string FileName
        {
            get => fileName;
            set => SetPropertyAndValidate(ref fileName, value);
        }
        /// <summary>
        /// Gets or sets arguments performed during process execution.
        /// </summary>
        [DataMember(), StringLength(255)]
        public string Arguments
        {
            get => arguments;
            set => SetPropertyAndValidate(ref arguments, value);
        }
        /// <summary>
        /// Gets or sets directory in which task is started.
        /// </summary>
        [DataMember(), StringLength(255)]
        public string WorkingDirectory
        {
            get => workingDirectory;
            set => SetPropertyAndValidate(ref workingDirectory, value);
        }
        /// <summary>
        /// Gets or sets username used during process execution.
        /// </summary>
        [DataMember(), StringLength(45)]
        public string Username
        {
            get => userName;
            set => SetPropertyAndValidate(ref userName, value);
        }
        /// <summary>
        /// Gets or sets password used during process execution.
        /// </summary>
        [DataMember(), StringLength(45)]
        public string Password
        {
            get => password;
            set => SetPropertyAndValidate(ref password, value);
        }
        /// <summary>
        /// Gets or sets process options for task.
        /// </summary>
        [DataMember()]
        public TaskProcessOptionType ProcessOptions
        {
            get => processTaskOptions;
            set => SetProperty(ref processTaskOptions, value);
        }
        /// <summary>
        /// Gets or sets title of notification.
        /// </summary>
        [DataMember(), StringLength(255), System.ComponentModel.DataAnnotations.Required()]
        public string NotificationTitle
        {
            get => notificationTitle;
            set => SetPropertyAndValidate(ref notificationTitle, value);
        }
        /// <summary>
        /// Gets or sets message to be displayed in notification.
        /// </summary>
        [DataMember(), StringLength(65536), System.ComponentModel.DataAnnotations.Required()]
        public string Message
        {
            get => message;
            set => SetPropertyAndValidate(ref message, value);
        }
        /// <summary>
        /// Gets or sets notification options.
        /// </summary>
        public TaskNotificationOptionType NotificationOptions
        {
            get => notificationOptions;
            set => SetProperty(ref notificationOptions, value);
        }
        /// <summary>
        /// Gets or sets directory to join to.
        /// </summary>
        [DataMember(), System.ComponentModel.DataAnnotations.Required(), StringLength(255)]
        public string SourceDirectory
        {
            get => sourceDirectory;
            set => SetPropertyAndValidate(ref sourceDirectory, value);
        }
        /// <summary>
        /// Gets or sets directory to be joined.
        /// </summary>
        [DataMember(), System.ComponentModel.DataAnnotations.Required(), StringLength(255)]
        public string DestinationDirectory
        {
            get => destinationDirectory;
            set => SetPropertyAndValidate(ref destinationDirectory, value);
        }
        /// <summary>
        /// Gets <see cref="TaskJunctionOptionType"/> for task.
        /// </summary>
        [DataMember()]
        public TaskJunctionOptionType JunctionOptions
        {
            get => taskJunctionOptions;
            set => SetProperty(ref taskJunctionOptions, value);
        }

        /// <summary>
        /// Converts the current instance to <see cref="TaskBaseEditViewModelProxy"/>.
        /// </summary>
        /// <returns>Returns new <see cref="TaskBaseEditViewModelProxy"/>.</returns>
        public TaskBaseEditViewModelProxy ToSource() => new TaskBaseEditViewModelProxy()
        {
            Type = Type,
            Id = Id,
            Name = Name,
            Guid = Guid,
            ScriptType = ScriptType,
            Data = Data,
            FileName = FileName,
            Arguments = Arguments,
            WorkingDirectory = WorkingDirectory,
            Username = Username,
            Password = Password,
            ProcessOptions = ProcessOptions,
            NotificationTitle = NotificationTitle,
            Message = Message,
            NotificationOptions = NotificationOptions,
            SourceDirectory = SourceDirectory,
            DestinationDirectory = DestinationDirectory,
            JunctionOptions = JunctionOptions
        };
        /// <summary>
        /// Sets the current instance's properties from the object.
        /// </summary>
        /// <param name="source"><see cref="TaskBaseEditViewModelProxy"/> with properties to set.</param>
        /// <exception cref="ArgumentNullException">Proxy cannot be null</exception>
        public void FromSource(TaskBaseEditViewModelProxy source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // Type is set first because every following setter validates, and AfterValidatePropery
            // uses Type to decide which errors to keep. Proxy and ValidateList must also be in
            // place beforehand, or the task's own entry counts as a name clash.
            Type = source.Type;
            Id = source.Id;
            Name = source.Name;
            // Replaces the Guid generated in the constructor.
            Guid = source.Guid;
            ScriptType = source.ScriptType;
            Data = source.Data;
            FileName = source.FileName;
            Arguments = source.Arguments;
            WorkingDirectory = source.WorkingDirectory;
            Username = source.Username;
            Password = source.Password;
            ProcessOptions = source.ProcessOptions;
            NotificationTitle = source.NotificationTitle;
            Message = source.Message;
            NotificationOptions = source.NotificationOptions;
            SourceDirectory = source.SourceDirectory;
            DestinationDirectory = source.DestinationDirectory;
            JunctionOptions = source.JunctionOptions;
        }

        /// <summary>
        /// Here modified means the property belongs to the current task type. Required fields of
        /// other types, such as FileName on a notification task, would otherwise keep errors for
        /// fields that do not apply.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            bool modified = baseValidate.Contains(propertyName);
            if(!modified)
            {
                // Types not listed keep errors only for Name.
                switch(Type)
                {
                    case TaskType.RunProcess:
                        modified = processValidate.Contains(propertyName);
                        break;
                    case TaskType.Junction:
                        modified = junctionValidate.Contains(propertyName);
                        break;
                    case TaskType.NotifyUser:
                        modified = notificationValidate.Contains(propertyName);
                        break;
                    case TaskType.Script:
                        modified = scriptValidate.Contains(propertyName);
                        break;
                }
            }
            // Names must be unique, ignoring case, within ValidateList. The entry being edited is
            // skipped by reference, so Proxy must be that same instance. Without a ValidateList
            // the uniqueness check is skipped.
            if (modified && propertyName == nameof(Name) && ValidateList != null && ValidateList.Any(x => Proxy != x && String.Compare(x.Name, Name, true) == 0))
            {
                // Resolved from the global container because this class has no localization
                // import.
                string message = ImportComposer.Container.GetExportedValue<LocalizationService>().Loc("VE_NAME_USED");
                AddError(propertyName, message);
            }
            // Drops any error on a property that does not apply to the current Type.
            if (!modified)
                RemoveError(propertyName);
        }
    }
}
