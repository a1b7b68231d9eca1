using System;

namespace SharedLib.Configuration
{
    /// <summary>
    /// The whole configuration the service keeps: global, service and client settings.
    /// </summary>
    [Serializable]
    public class ConfigurationRoot
    {
        public GlobalConfiguration Global { get; set; }

        public ServiceConfig Service { get; set; }

        public ClientConfig Client { get; set; }
    }
}
