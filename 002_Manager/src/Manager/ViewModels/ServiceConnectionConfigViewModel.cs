/*
 * Wraps a ServiceConnectionConfig for editing with DataAnnotations validation on each property.
 * FromSource copies a config into the properties, and ToSource builds a new config from them.
 * Changing Type resets Port to that type's default in OnPropertyChanged. Compressions and
 * ConnectionTypes map the stored numbers to display labels.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// Provides view model for <see cref="ServiceConnectionConfig"/>.
    /// </summary>
    public class ServiceConnectionConfigViewModel : ValidateViewModelBase<IView>, ISourceConverter<ServiceConnectionConfig>
    {
        /// <summary>
        /// Keyed by compression level. Only 0, 3, 6 and 9 have labels, although Compression accepts
        /// any value from -1 to 9.
        /// </summary>
        private readonly Dictionary<int, string> compressions = new Dictionary<int, string>();
        private readonly Dictionary<int, string> connectionTypes = new Dictionary<int, string>();
        /// <summary>
        /// Fills both lookup tables with a null view. The public constructor chains to this one, so
        /// the tables exist before FromSource runs.
        /// </summary>
        private ServiceConnectionConfigViewModel() : base((IView)null)
        {
            this.Compressions.Add(0, "None");
            this.Compressions.Add(3, "Low");
            this.Compressions.Add(6, "Medium");
            this.Compressions.Add(9, "High");

            connectionTypes.Add(0, "TCP");
            connectionTypes.Add(1, "WS (Web Socket)");
            connectionTypes.Add(2, "WSS (Secure Web Socket)");
        }

        /// <summary>
        /// Create new instance of <see cref="ServiceConnectionConfigViewModel"/> from source.
        /// </summary>
        /// <param name="config">Source.</param>
        public ServiceConnectionConfigViewModel(ServiceConnectionConfig config) : this()
        {
            FromSource(config);
        }

        private string hostName;
        /// <summary>
        /// Gets or sets connection type.
        /// </summary>
        [Range(0, 2)]
        public int Type
        {
            get => type;
            set
            {
                // IsTCP is derived from Type, so its change is raised by hand for bindings to
                // refresh.
                SetPropertyAndValidate(ref type, value);
                RaisePropertyChanged(nameof(IsTCP));
            }
        }

        /// <summary>
        /// Gets or sets host name or IP address.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(255)]
        public string HostName
        {
            get => hostName;
            set => SetPropertyAndValidate(ref hostName, value);
        }

        private int port;
        /// <summary>
        /// Gets or sets port.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Range(1, 65536)]
        public int Port
        {
            get => port;
            set => SetPropertyAndValidate(ref port, value);
        }

        private int compression;
        /// <summary>
        /// Gets or sets compression.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Range(-1, 9)]
        public int Compression
        {
            get => compression;
            set => SetPropertyAndValidate(ref compression, value);
        }

        private string friendlyName;
        /// <summary>
        /// Gets or sets friendly name.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string FriendlyName
        {
            get => friendlyName;
            set => SetPropertyAndValidate(ref friendlyName, value);
        }

        private bool keepAlive;
        /// <summary>
        /// Gets or sets keep alive state.
        /// </summary>
        public bool KeepAlive
        {
            get => keepAlive;
            set => SetProperty(ref keepAlive, value);
        }

        private int keepAliveTimeout;
        /// <summary>
        /// Gets or sets KeepAliveTimeout.
        /// </summary>
        [Range(100, int.MaxValue)]
        public int KeepAliveTimeout
        {
            get => keepAliveTimeout;
            set => SetPropertyAndValidate(ref keepAliveTimeout, value);
        }

        private int keepAliveInterval;
        /// <summary>
        /// Gets or sets KeepAliveInterval.
        /// </summary>
        [Range(100, int.MaxValue)]
        public int KeepAliveInterval
        {
            get => keepAliveInterval;
            set => SetPropertyAndValidate(ref keepAliveInterval, value);
        }

        /// <summary>
        /// Gets original friendly name.
        /// </summary>
        public string StartName
        {
            // FromSource fills this from the source's friendly name, and the FriendlyName setter
            // does not touch it, so it keeps the name as loaded. ToSource does not include it.
            get;
            set;
        }

        /// <summary>
        /// Gets is host uses TCP.
        /// </summary>
        public bool IsTCP
        {
            // True only for type 0, which ConnectionTypes labels as TCP.
            get => Type == 0;
        }

        private int type;

        /// <summary>
        /// Gets possible compression levels.
        /// </summary>
        public Dictionary<int, string> Compressions
        {
            get => compressions;
        }

        /// <summary>
        /// Gets possible connection types.
        /// </summary>
        public Dictionary<int,string> ConnectionTypes
        {
            get => connectionTypes;
        }

        /// <summary>
        /// Performs shallow clone.
        /// </summary>
        public ServiceConnectionConfigViewModel Clone()
        {
            // MemberwiseClone copies field values into a new object. The compressions and
            // connectionTypes dictionaries are shared by the original and the clone, not copied.
            return (ServiceConnectionConfigViewModel)this.MemberwiseClone();
        }

        /// <summary>
        /// Converts this instance to <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        public ServiceConnectionConfig ToSource() => new ServiceConnectionConfig()
        {
            CompressionLevel = Compression,
            FriendlyName = FriendlyName,
            HostName = HostName,
            Port = Port,
            KeepAlive = KeepAlive,
            KeepAliveInterval = KeepAliveInterval,
            KeepAliveTimeout = KeepAliveTimeout,
            Type = Type
        };

        /// <summary>
        /// Converts <see cref="ServiceConnectionConfig"/> to this instance.
        /// </summary>
        public void FromSource(ServiceConnectionConfig source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // Type is set before Port on purpose. When the Type change is raised,
            // OnPropertyChanged overwrites Port with the type's default, and the next line
            // restores the stored port. For example, a source with Type 2 and Port 8443 briefly
            // gets Port 443, then 8443.
            Type = source.Type;
            Port = source.Port;
            HostName = source.HostName;
            Compression = source.CompressionLevel;
            FriendlyName = source.FriendlyName;
            // Captures the name as loaded, separately from the editable FriendlyName.
            StartName = source.FriendlyName;

            KeepAlive = source.KeepAlive;
            KeepAliveInterval = source.KeepAliveInterval;
            KeepAliveTimeout = source.KeepAliveTimeout;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // Only a Type change resets the port: 0 gives 44967, 1 gives 80 and 2 gives 443. Any
            // other value leaves Port as it is.
            if (args.PropertyName == nameof(Type))
            {
                switch (Type)
                {
                    case 0:
                        Port = 44967;
                        break;
                    case 1:
                        Port = 80;
                        break;
                    case 2:
                        Port = 443;
                        break;
                }
            }
        }
    }
}
