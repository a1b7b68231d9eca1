/*
 * Dispatcher for the manager's connection: it registers the parser that turns service-to-manager
 * commands into operations, clears compression level and protocol version on reset, and writes the
 * machine name and MAC address into the auth headers before authentication.
 */
using System;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using System.Collections.Generic;
using Manager.Operations;
using NetLib;

namespace Manager
{
    public class ManagerDispatcher : MessageDispatcherBase
    {
        #region ctor

        public ManagerDispatcher() : base(false, true)
        {
            Parsers.Add(new ManagerServiceOperationParser());
        }

        #endregion
        #region Overrided Methods

        protected override void OnReset(OperationState state)
        {
            base.OnReset(state);
            CompressionLevel = 0;
            ProtocolVersion = 0;
        }

        protected override void OnPreAuthenticate(Dictionary<string, object> authHeaders)
        {
            // An invalid dispatcher leaves the headers untouched.
            if (!IsValid)
            {
                return;
            }

            string computerName = Environment.MachineName;

            // An existing entry is overwritten, so a caller-supplied name never survives.
            if (authHeaders.ContainsKey("COMPUTER_NAME"))
            {
                authHeaders["COMPUTER_NAME"] = computerName;
            }
            else
            {
                authHeaders.Add("COMPUTER_NAME", computerName);
            }

            // The success flag is not checked, so the header gets whatever value the call leaves
            // in mac.
            NetTool.TryGetMacAddress(Connection, out string mac);

            if (authHeaders.ContainsKey("CONNECTION_MAC_ADDERESS"))
            {
                authHeaders["CONNECTION_MAC_ADDERESS"] = mac;
            }
            else
            {
                authHeaders.Add("CONNECTION_MAC_ADDERESS", mac);
            }
        }

        #endregion
    }
}
