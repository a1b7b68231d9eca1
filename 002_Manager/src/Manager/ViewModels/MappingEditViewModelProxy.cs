namespace Manager.ViewModels
{
    using CyClone;
    using Welvinex.DAL.Entities;
    using SharedLib;
    using SharedLib.ViewModels;
    using SharedLib.Views;

    /// <summary>Mapping view model proxy.</summary>
    /// <seealso cref="SharedLib.ViewModels.ValidateViewModelBase{SharedLib.Views.IView}" />
    /// <seealso cref="ISourceConverter{Mapping}" />
    public class MappingEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<Mapping>
    {
        private string mountPoint;
        /// <summary>
        /// Source starts as an empty string, while the other strings start as null.
        /// </summary>
        private string sourcePath = string.Empty;
        private string label;
        private string username;
        private string password;
        private int type;
        private MappingFlags options;
        private int size;

        /// <summary>Initializes a new instance of the <see cref="MappingEditViewModelProxy"/> class.</summary>
        /// <param name="source">The mapping.</param>
        public MappingEditViewModelProxy(Mapping source)
            : base((IView)null)
        {
            // There is no null check, so a null mapping throws on the first access.
            this.FromSource(source);
        }

        /// <summary>Initializes a new instance of the <see cref="MappingEditViewModelProxy"/> class.</summary>
        public MappingEditViewModelProxy()
            : base((IView)null)
        {
        }

        #region Public Properties
        /// <summary>
        /// The edit dialog compares this Id to skip the mapping itself when checking mount point
        /// uniqueness.
        /// </summary>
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

        /// <summary>Gets or sets the source.</summary>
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

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public int Type
        {
            // Kept as an int; MappingEditViewModel casts it to and from MountPointType.
            get
            {
                return this.type;
            }

            set
            {
                this.SetProperty(ref this.type, value);
            }
        }

        /// <summary>Gets or sets the Username for authentication.</summary>
        /// <value>The Username.</value>
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Username
        {
            // Unlike the edit dialog, the proxy checks only length on the credentials; they are
            // never required here.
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
            }
        }

        #endregion

        #region ISourceConverter Implementation

        /// <summary>Converts the view model to source.</summary>
        /// <returns>Mapping.</returns>
        public Mapping ToSource()
        {
            // All nine fields are copied to a new entity, the password included.
            return new Mapping
            {
                Id = this.Id,
                Label = this.Label,
                MountPoint = this.MountPoint,
                Password = this.Password,
                Username = this.Username,
                Type = this.Type,
                Source = this.Source,
                Size = this.Size,
                Options = this.Options
            };
        }

        /// <summary>Copies from source.</summary>
        /// <param name="source">The source.</param>
        public void FromSource(Mapping source)
        {
            // Each setter validates as it goes, so the errors reflect the loaded values once this
            // returns.
            this.Id = source.Id;
            this.Label = source.Label;
            this.Options = source.Options;
            this.Password = source.Password;
            this.Username = source.Username;
            this.Size = source.Size;
            this.Source = source.Source;
            this.Type = source.Type;
            this.MountPoint = source.MountPoint;
        }

        #endregion
    }
}
