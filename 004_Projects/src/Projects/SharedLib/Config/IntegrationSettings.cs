using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Repsonisble for preserving system integraiton settings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IntegrationSettings : PropertyChangedNotificator
    {
        /// <summary>
        /// This is computed from IsEnabled and never stored; XmlIgnore and the lack of DataMember
        /// keep it out of serialized output.
        /// </summary>
        [XmlIgnore]
        [Obsolete]
        public bool IsDisabled => !IsEnabled;

        /// <summary>
        /// DefaultValue attributes only describe defaults for serializers and designers. The fields
        /// still start at false, null and 0.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Gets or sets whether system integration is enabled.
        /// </summary>
        [DefaultValue(false), DataMember]
        public bool IsEnabled
        {
            get => this.isEnabled;
            set
            {
                this.isEnabled = value;
                RaisePropertyChanged("IsEnabled");
                // IsDisabled has no setter of its own, so its change notice is raised here to keep
                // bindings on it in step with IsEnabled.
                RaisePropertyChanged("IsDisabled");
            }
        }

        private string contractName;

        /// <summary>
        /// Gets or sets the contract name to use to communicate with the integration extension.
        /// </summary>
        [DefaultValue(null), DataMember]
        public string ContractName
        {
            get => contractName;
            set
            {
                contractName = value;
                RaisePropertyChanged("ContractName");
            }
        }

        private string serverIp;

        /// <summary>
        /// Gets or sets the ip address of the integration server.
        /// </summary>
        [DefaultValue(null), DataMember]
        public string ServerIp
        {
            get => serverIp;
            set
            {
                serverIp = value;
                RaisePropertyChanged("ServerIp");
            }
        }

        private int serverPort;

        /// <summary>
        /// Gets or sets the service port number of the integration server.
        /// </summary>
        [DefaultValue(0), DataMember]
        public int ServerPort
        {
            get => serverPort;
            set
            {
                serverPort = value;
                RaisePropertyChanged("ServerPort");
            }
        }

    }
}
