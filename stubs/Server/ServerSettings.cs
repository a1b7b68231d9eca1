// Stand-in of the Welvinex server: its settings file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Welvinex.Server.StandIn
{
    /// <summary>
    /// The settings of the stand-in: the address and port it listens on and the operators who may log in.
    /// </summary>
    public class ServerSettings
    {
        public string Address { get; set; } = "127.0.0.1";

        public int Port { get; set; } = 44967;

        public List<OperatorAccount> Operators { get; set; } = new List<OperatorAccount>();

        /// <summary>
        /// Gets or sets the folders that stand for the disks of the hosts, by host name.
        /// </summary>
        public List<HostDisk> HostDisks { get; set; } = new List<HostDisk>();

        /// <summary>
        /// Reads the settings from the JSON file.
        /// </summary>
        public static ServerSettings Load(string path)
        {
            return JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(path));
        }
    }

    /// <summary>
    /// An operator account: the user name and the password, kept plain in the settings file, and the permissions it
    /// holds, each "Resource:Operation".
    /// </summary>
    public class OperatorAccount
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public List<string> Permissions { get; set; } = new List<string>();
    }
}
