using System;
using Manager.Services;
using SharedLib.Configuration;
using Welvinex.Server.StandIn;

namespace Welvinex.Tests.Service
{
    /// <summary>
    /// Starts the server stand-in on a free port with an operator account and connects a service to it, logged in as that
    /// operator. On dispose the service logs out and the server stops.
    /// </summary>
    public abstract class StandInTestsBase : IDisposable
    {
        protected const int WAIT = 10000;

        protected readonly ServerHost _server;
        protected readonly WelvinexService _service;

        /// <param name="configure">Changes the server's settings before it starts.</param>
        protected StandInTestsBase(Action<ServerSettings> configure = null)
        {
            var settings = new ServerSettings { Address = "127.0.0.1", Port = 0 };
            settings.Operators.Add(new OperatorAccount { Username = "admin", Password = "s3cret" });
            configure?.Invoke(settings);
            _server = new ServerHost(settings);
            _server.Start();

            var config = new ServiceConnectionConfig();
            config.SetDefaults();
            config.Port = _server.EndPoint.Port;
            _service = new WelvinexService(config);
            _service.Connect();
            _service.Authenticate("admin", "s3cret");
        }

        public virtual void Dispose()
        {
            _service.Logout();
            _server.Dispose();
        }
    }
}
