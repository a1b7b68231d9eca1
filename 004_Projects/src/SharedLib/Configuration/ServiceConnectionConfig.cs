using System;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Connection to a service as the Manager keeps it in its configuration.
    /// </summary>
    [Serializable]
    public class ServiceConnectionConfig : IComparable<ServiceConnectionConfig>
    {
        /// <summary>
        /// Gets or sets the connection type: 0 TCP, 1 WS (Web Socket), 2 WSS (Secure Web Socket).
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Gets or sets the host name or IP address of the service.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the port of the service.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the compression level, 0 (none) to 9 (high).
        /// </summary>
        public int CompressionLevel { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the connection; it identifies the connection.
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// Gets or sets whether keep alive is used.
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Gets or sets the keep alive interval in milliseconds.
        /// </summary>
        public int KeepAliveInterval { get; set; }

        /// <summary>
        /// Gets or sets the keep alive timeout in milliseconds.
        /// </summary>
        public int KeepAliveTimeout { get; set; }

        /// <summary>
        /// Sets the default values: TCP to the local service on the Manager port.
        /// </summary>
        public void SetDefaults()
        {
            Type = 0;
            HostName = "127.0.0.1";
            Port = 44967;
            CompressionLevel = 0;
            KeepAlive = true;
            KeepAliveInterval = 1000;
            KeepAliveTimeout = 1000;
        }

        /// <summary>
        /// Compares the connections by their friendly name.
        /// </summary>
        public int CompareTo(ServiceConnectionConfig other)
        {
            return string.CompareOrdinal(FriendlyName, other?.FriendlyName);
        }
    }
}
