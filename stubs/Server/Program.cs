// Stand-in of the Welvinex server: the console program that starts it.
using System;
using System.IO;
using System.Threading;

namespace Welvinex.Server.StandIn
{
    public static class Program
    {
        /// <summary>
        /// Starts the stand-in with the settings file given as the first argument, else server.json beside the program,
        /// and runs it until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.json");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (var server = new ServerHost(ServerSettings.Load(path)))
            {
                server.Start();
                Console.WriteLine($"Welvinex server stand-in listening on {server.EndPoint}; Ctrl+C stops it.");
                stop.Wait();
            }

            return 0;
        }
    }
}
