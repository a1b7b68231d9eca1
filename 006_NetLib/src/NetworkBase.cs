/*
 * Base class for network components: it lazily creates a stream connection and an IPv4 UDP
 * datagram connection, keeps the initialized flag and traffic counters as change-notifying
 * properties, and forwards system network events to overridable hooks. Initialize and Deinitialize
 * call the subclass's OnInitialize and OnDeinitialize under NET_OP_LOCK and store the outcome in
 * IsNetworkInitialized. Creating or replacing a connection goes through RaiseConnectionChanged,
 * which calls the connection hook and then the ConnectionChanged event. Exceptions from the
 * network-change and connection-change hooks and from event subscribers are traced, not
 * propagated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using SharedLib;

namespace NetLib
{
    public class NetworkBase : PropertyChangedBase, INetwork
    {
        /// <summary>
        /// Serializes Initialize and Deinitialize; it is protected so subclasses can take the same
        /// lock.
        /// </summary>
        protected object NET_OP_LOCK = new object();

        private bool isNetworkInitialized;
        private IConnection streamConnection;
        private IConnection dataGramConnection;
        private Timer connectionTimer;

        private long datarx;
        private long datatx;

        public NetworkBase()
        {
            // The static NetworkChange events keep a reference to this instance, and their
            // handlers may run on a thread other than the one that built it.
            NetworkChange.NetworkAddressChanged += NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChanged;
        }

        public event EventHandler<ConnectionChangedArgs> ConnectionChanged;

        public virtual IConnection StreamConnection
        {
            get
            {
                // The first read creates a default SocketConnection and reports it as a change
                // from null.
                if (streamConnection == null)
                {
                    streamConnection = new SocketConnection();
                    RaiseConnectionChanged(null, streamConnection);
                }

                return streamConnection;
            }
            protected set
            {
                // The old value is captured first so the event can carry it;
                // RaiseConnectionChanged is called without checking what SetProperty returned.
                var oldConnection = streamConnection;
                SetProperty(ref streamConnection, value);
                RaiseConnectionChanged(oldConnection, value);
            }
        }

        public virtual IConnection DataGramConnection
        {
            get
            {
                if (dataGramConnection == null)
                {
                    dataGramConnection = new SocketConnection(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    RaiseConnectionChanged(null, dataGramConnection);
                }

                return dataGramConnection;
            }
            protected set
            {
                var oldConnection = dataGramConnection;
                SetProperty(ref dataGramConnection, value);
                RaiseConnectionChanged(oldConnection, value);
            }
        }

        public IEnumerable<NetworkInterface> NetworkInterfaces
        {
            get
            {
                // Builds a new list of Ethernet interfaces on each read, whatever their status.
                return NetworkInterface.GetAllNetworkInterfaces().Where(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet).ToList();
            }
        }

        public bool IsAvailable
        {
            get
            {                
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }

        public Timer ConnectionTimer
        {
            get
            {
                // Created on first access and kept; it is neither configured nor started here.
                if (connectionTimer == null)
                {
                    connectionTimer = new Timer();
                }

                return connectionTimer;
            }
        }

        public bool IsNetworkInitialized
        {
            get
            {
                return isNetworkInitialized;
            }
            protected set
            {
                SetProperty(ref isNetworkInitialized, value);
            }
        }

        public long DataTX
        {
            get
            {
                return datatx;
            }
            protected set
            {
                SetProperty(ref datatx, value);
            }
        }

        public long DataRX
        {
            get
            {
                return datarx;
            }
            protected set
            {
                SetProperty(ref datarx, value);
            }
        }

        /// <summary>
        /// Catches and traces hook exceptions so they do not escape back into the NetworkChange
        /// event source.
        /// </summary>
        private void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                OnNetworkAvailabilityChanged(sender, e);
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("NetworkBase:NetworkAvailabilityChanged {0}", x.ToString()));
            }
        }

        private void NetworkAddressChanged(object sender, EventArgs e)
        {
            try
            {
                OnNetworkAddressChanged(sender, e);
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("NetworkBase:NetworkAddressChanged {0}", x.ToString()));
            }
        }

        /// <summary>
        /// The OnInitialize result becomes the state; on failure Deinitialize runs to tear down
        /// whatever was set up.
        /// </summary>
        public void Initialize()
        {
            lock (NET_OP_LOCK)
            {
                IsNetworkInitialized = OnInitialize();

                if(IsNetworkInitialized == false)
                {
                    // Deinitialize takes NET_OP_LOCK again, which does not block because Monitor
                    // locks are re-entrant on the same thread. It sets the flag to the negation of
                    // OnDeinitialize, so with the base hooks (both false) the flag becomes true,
                    // and the next line forces it back to false.
                    Deinitialize();
                    IsNetworkInitialized = false;
                }                
            }
        }

        public void Deinitialize()
        {
            lock (NET_OP_LOCK)
            {
                // OnDeinitialize must return true on a successful teardown; returning false leaves
                // IsNetworkInitialized true.
                IsNetworkInitialized = OnDeinitialize() == false;
            }
        }

        protected virtual void OnNetworkConnectionChanged(IConnection oldConnection, IConnection newConnection)
        {
        }

        protected virtual void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
        }

        protected virtual void OnNetworkAddressChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The base hooks return false, so the base class never reports itself as initialized.
        /// </summary>
        protected virtual bool OnInitialize()
        {
            return false;
        }

        protected virtual bool OnDeinitialize()
        {
            return false;
        }

        /// <summary>
        /// The hook runs first and then the event; separate try blocks mean a throwing override
        /// does not stop subscribers from being called.
        /// </summary>
        protected void RaiseConnectionChanged(IConnection oldConnection, IConnection newConnection)
        {
            try
            {
                OnNetworkConnectionChanged(oldConnection, newConnection);
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("NetworkBase:OnNetworkConnectionChanged:{0}", x.ToString()));
            }

            // Copying the delegate first keeps a subscriber removed on another thread from leaving
            // it null between the check and Invoke.
            var temp = ConnectionChanged;
            if (temp != null)
            {
                try
                {
                    temp.Invoke(this, new ConnectionChangedArgs(oldConnection, newConnection));
                }
                catch (Exception x)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("NetworkBase:ConnectionChanged:{0}", x.ToString()));
                }                
            }
        }
    }
}
