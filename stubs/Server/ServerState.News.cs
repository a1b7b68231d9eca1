// Stand-in of the Welvinex server: its event log. News and feeds are kept by the generic store operations.
using System;
using System.Collections.Generic;
using ServerService;
using SharedLib;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Fields
        private readonly List<Log> log = new List<Log>();
        #endregion

        #region Functions

        /// <summary>
        /// Records an event of the stand-in in its log and pushes it to the Managers.
        /// </summary>
        private void Record(LogCategories category, EventTypes type, string message)
        {
            var entry = new Log { Id = log.Count + 1, Time = DateTime.Now, Category = category, MessageType = type, Message = message };
            log.Add(entry);
            server.Push(new LogChangeEventArgs { Log = entry });
        }

        #endregion
    }
}
