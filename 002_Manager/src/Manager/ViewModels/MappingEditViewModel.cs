namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Controls;
    using CyClone;
    using Manager.Services;
    using Manager.Views;
    using SharedLib;
    using SharedLib.Plugins;
    using SharedLib.ViewModels;
    using SharedLib.Views;
    using Welvinex.DAL.Entities;

    /// <summary>FilesystemMapping view model.</summary>
    /// <seealso cref="DialogViewModelBase{SharedLib.Views.IClosableView}" />
    /// <seealso cref="ISourceConverter{MappingEditViewModelProxy}" />
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MappingEditViewModel : DialogViewModelBase<IClosableView>, ISourceConverter<MappingEditViewModelProxy>
    {
        #region Fields

        private string mountPoint;
        private string label;
        private string sourcePath;
        private bool isLocal;
        private bool isDrive;
        private bool isVirtualDrive;
        private bool isNetworkDrive;
        private string username;
        private string password;
        private MappingFlags options;
        private Dictionary<Enum, string> driveTypes;
        private int size;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public MappingEditViewModel(BaseDialog view)
            : base(view)
        {
            // The dialog body is resolved from ImportComposer.Container and placed inside the
            // injected BaseDialog.
            view.Content = ImportComposer.Container.GetExportedValue<MappingEditView>();
        }

        #endregion

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        public int Id { get; set; }

        /// <summary>Gets or sets the mount point.</summary>
        /// <value>The mount point.</value>
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        [System.ComponentModel.DataAnnotations.Required]
        public string MountPoint
        {
            get
            {
                return this.mountPoint;
            }

            set
            {
                this.SetPropertyAndValidate(ref this.mountPoint, value);
            }
        }

        /// <summary>Gets or sets the remote path.</summary>
        /// <value>The remote path.</value>
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Source
        {
            get
            {
                return this.sourcePath;
            }

            set
            {
                this.SetPropertyAndValidate(ref this.sourcePath, value);
            }
        }

        /// <summary>Gets or sets the label.</summary>
        /// <value>The label.</value>
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Label
        {
            get
            {
                return this.label;
            }

            set
            {
                this.SetPropertyAndValidate(ref this.label, value);
            }
        }

        /// <summary>
        /// The field initializer bypasses the Type setter. IsVirtualDrive and IsDrive therefore
        /// stay false until Type is assigned.
        /// </summary>
        private MountPointType type = MountPointType.VirtualDrive;

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public MountPointType Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.SetProperty(ref this.type, value);

                // All derived flags are recomputed on every set; IsDrive covers both virtual and
                // network drives.
                this.IsLocal = value == MountPointType.VirtualFolder;
                this.IsVirtualDrive = value == MountPointType.VirtualDrive;
                this.IsNetworkDrive = value == MountPointType.NetworkDrive;
                this.IsDrive = value == MountPointType.VirtualDrive || value == MountPointType.NetworkDrive;

                // Folders and virtual drives never keep AuthenticationRequired. Clearing it goes
                // through Options, which revalidates Username and Password and drops their errors.
                if (this.IsLocal || this.IsVirtualDrive)
                {
                    this.Options &= ~MappingFlags.AuthenticationRequired;
                }

                // A network drive never keeps DontUseWorker or MountSkipEcrypt.
                if (this.IsNetworkDrive)
                {
                    this.Options &= ~MappingFlags.DontUseWorker;
                    this.Options &= ~MappingFlags.MountSkipEcrypt;
                }

                if (this.IsDrive)
                {
                    // A drive needs a mount point from DriveLetters, compared ignoring case. A
                    // missing or non-letter value is replaced by the last free letter.
                    // DriveLetters must be set first: a null list throws, and an empty one makes
                    // Last throw.
                    if (this.MountPoint == null || (this.MountPoint != null && !this.DriveLetters.Contains(this.MountPoint, StringComparer.InvariantCultureIgnoreCase)))
                    {
                        this.MountPoint = this.DriveLetters.Last();
                        // The picked letter is returned as is, without being upper-cased.
                        return;
                    }

                    // A matching letter is normalized to upper case, e.g. "d:" becomes "D:".
                    this.MountPoint = this.MountPoint.ToUpper();
                }
            }
        }

        /// <summary>Gets or sets the mount point options.</summary>
        /// <value>The mount point flags.</value>
        public MappingFlags Options
        {
            get
            {
                return this.options;
            }

            set
            {
                this.SetProperty(ref this.options, value);

                // Whether Username and Password are required depends on Options, so both are
                // revalidated after every change.
                this.ValidateProperty(this.Username, nameof(this.Username));
                this.ValidateProperty(this.Password, nameof(this.Password));
            }
        }

        /// <summary>Gets or sets the Username for authentication.</summary>
        /// <value>The Username.</value>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Username
        {
            get
            {
                return this.username;
            }

            set
            {
                this.SetPropertyAndValidate(ref this.username, value);
            }
        }

        /// <summary>Gets or sets the Password for authentication.</summary>
        /// <value>The Password.</value>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.SetPropertyAndValidate(ref this.password, value);
            }
        }

        /// <summary>Gets or sets the size.</summary>
        /// <value>The size.</value>
        [System.ComponentModel.DataAnnotations.Range(0, 65536)]
        public int Size
        {
            get
            {
                return size;
            }

            set
            {
                SetPropertyAndValidate(ref size, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is local.</summary>
        /// <value><c>true</c> if this instance is local; otherwise, <c>false</c>.</value>
        public bool IsLocal
        {
            get
            {
                return this.isLocal;
            }

            protected set
            {
                this.SetProperty(ref this.isLocal, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is drive.</summary>
        /// <value><c>true</c> if this instance is drive; otherwise, <c>false</c>.</value>
        public bool IsDrive
        {
            get
            {
                return this.isDrive;
            }

            protected set
            {
                this.SetProperty(ref this.isDrive, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is virtual drive.</summary>
        /// <value><c>true</c> if this instance is virtual drive; otherwise, <c>false</c>.</value>
        public bool IsVirtualDrive
        {
            get
            {
                return this.isVirtualDrive;
            }

            protected set
            {
                this.SetProperty(ref this.isVirtualDrive, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is network drive.</summary>
        /// <value><c>true</c> if this instance is network drive; otherwise, <c>false</c>.</value>
        public bool IsNetworkDrive
        {
            get
            {
                return this.isNetworkDrive;
            }

            protected set
            {
                this.SetProperty(ref this.isNetworkDrive, value);
            }
        }

        /// <summary>Gets or sets the drive letters.</summary>
        /// <value>The drive letters.</value>
        public IEnumerable<string> DriveLetters { get; set; }

        /// <summary>Gets or sets the drive types.</summary>
        /// <value>The drive types.</value>
        public Dictionary<Enum, string> DriveTypes
        {
            get
            {
                return this.driveTypes;
            }

            set
            {
                this.SetProperty(ref this.driveTypes, value);
            }
        }

        /// <summary>Gets or sets the validation list.</summary>
        /// <value>The validation list.</value>
        public IEnumerable<MappingEditViewModelProxy> ValidationList { get; internal set; }

        #region Validation Implementation

        /// <summary>Afters the validate propery.</summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            // Without AuthenticationRequired, every error on Username and Password is removed,
            // including length errors.
            if (propertyName == nameof(this.Username) && !this.Options.HasFlag(MappingFlags.AuthenticationRequired))
            {
                this.RemoveError(propertyName);
            }

            if (propertyName == nameof(this.Password) && !this.Options.HasFlag(MappingFlags.AuthenticationRequired))
            {
                this.RemoveError(propertyName);
            }

            // Mount points must be unique among ValidationList, compared ignoring case. Entries
            // with this instance's Id are skipped, so the mapping being edited is not compared
            // with itself.
            if (propertyName == nameof(this.MountPoint) && this.ValidationList != null && this.ValidationList.Where(x => x.Id != this.Id && string.Compare(x.MountPoint, this.MountPoint, true) == 0).Count() > 0)
            {
                this.AddError(propertyName, this.LocalizationService.Loc("VE_NAME_USED"));
            }
        }
        #endregion

        #region ISourceConverter Implementation

        /// <summary>Converts the view model to source.</summary>
        /// <returns>Mapping.</returns>
        public MappingEditViewModelProxy ToSource()
        {
            // Type goes to the proxy as its integer value.
            return new MappingEditViewModelProxy
            {
                Id = this.Id,
                Label = this.Label,
                MountPoint = this.MountPoint,
                Password = this.Password,
                Username = this.Username,
                Type = (int)this.Type,
                Source = this.Source,
                Size = this.Size,
                Options = this.Options
            };
        }

        /// <summary>Copies from source.</summary>
        /// <param name="source">The source.</param>
        public void FromSource(MappingEditViewModelProxy source)
        {
            this.Id = source.Id;
            // Type must be set first. Its setter may replace MountPoint and clear option flags,
            // and the lines below then overwrite those with the stored values.
            this.Type = (MountPointType)source.Type;

            this.MountPoint = source.MountPoint;
            this.Username = source.Username;
            this.Password = source.Password;
            this.Size = source.Size;
            this.Source = source.Source;
            this.Label = source.Label;
            // Options is applied last, so Username and Password are revalidated against the loaded
            // flags.
            this.Options = source.Options;
        }

        #endregion
    }
}
