using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Defines Network connection settings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ConnectionSettings : PropertyChangedNotificator
    {
        /// <summary>
        /// Initializes a new instance of the ConnectionSettings
        /// </summary>
        public ConnectionSettings()
        {
        }

        #region Members

        /// <summary>
        /// NonSerialized here plus IgnoreDataMember on the property keeps this out of both binary
        /// and data-contract output, so a loaded instance reads false.
        /// </summary>
        [NonSerialized]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mboolIsInitialized;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string hostname;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ipAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int port;
        /// <summary>
        /// This is not persisted by either formatter, so a loaded instance has Type 0.
        /// </summary>
        [NonSerialized] private int type;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the Hostname of thr selected connection.
        /// </summary>
        [DataMember]
        public string Hostname
        {
            get => hostname;
            set
            {
                hostname = value;
                RaisePropertyChanged("Hostname");
            }
        }

        /// <summary>
        /// Gets or sets the TCP port number for the selected connection.
        /// </summary>
        [DataMember]
        public int ServerPort
        {
            get => port;
            set
            {
                this.port = value;
                RaisePropertyChanged("ServerPort");
            }
        }

        /// <summary>
        /// Gets or sets the IP Address of the connection, if it's available.
        /// </summary>
        [DataMember]
        public string IpAddress
        {
            get => ipAddress;
            set
            {
                this.ipAddress = value;
                RaisePropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Gets/Sets the DB type for the selected connection.
        /// </summary>
        [IgnoreDataMember]
        public int Type
        {
            get => type;
            set
            {
                type = value;
                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets or sets whether this connection is initialized.
        /// </summary>
        [IgnoreDataMember]
        public bool IsInitialized
        {
            get => this.mboolIsInitialized;
            set
            {
                this.mboolIsInitialized = value;
                RaisePropertyChanged("IsInitialized");
            }
        }

        /// <summary>
        /// Gets the IP End Point of the specified name and port.
        /// </summary>
        [IgnoreDataMember]
        public IPEndPoint Endpoint
        {
            get
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(IpAddress)
                        && string.IsNullOrWhiteSpace(Hostname))
                        return null;

                    IPAddress addr;
                    // IpAddress must parse even when a Hostname is set. A null or unparsable
                    // IpAddress yields null, so a Hostname alone never produces an endpoint.
                    if (!IPAddress.TryParse(IpAddress, out addr))
                        return null;

                    if (addr.Equals(IPAddress.Any))
                    {
                        if (string.IsNullOrEmpty(Hostname))
                            return null;

                        var addrs = Dns.GetHostEntry(Hostname);
                        foreach (var address in addrs.AddressList)
                        {
                            if (address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                addr = address;
                                break;
                            }
                        }
                    }
                    // Ports outside 1..65535 give null; for example ServerPort 0 or 70000 never
                    // builds an endpoint.
                    if (addr != null && ServerPort > 0 && ServerPort <= UInt16.MaxValue)
                        return new IPEndPoint(addr, ServerPort);
                    return null;
                }
                catch
                {
                    // Any failure, including a DNS lookup that cannot resolve Hostname, is
                    // reported as null rather than thrown.
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets whether this configuration is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (ServerPort <= 0 || ServerPort > UInt16.MaxValue)
                    return false;

                if (string.IsNullOrWhiteSpace(Hostname)
                    && string.IsNullOrWhiteSpace(IpAddress))
                    return false;

                IPAddress addr;
                if (!IPAddress.TryParse(IpAddress, out addr))
                    return false;

                return true;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        /// <returns>Returns a string representation of the object.</returns>
        public override string ToString()
        {
            // A null Hostname prints as "Unset", e.g. "Unset:0" for a fresh instance.
            return string.Format("{0}:{1}", Hostname ?? "Unset", ServerPort);
        }
        #endregion
    }
}
