using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Win32API.Modules;
using Win32API.Headers;
using SharedLib;
using PCSC.Interop;
using PCSC.Iso7816;
using PCSC;

namespace Manager.Services
{
    /// <summary>
    /// A service for retrieving identification numbers from smart cards and registered RFID readers
    /// </summary>
    /// <remarks>
    /// This is a global singleton service
    /// </remarks>
    [Export]
    [Export(typeof(IManagerRFIDScannerService))]
    public class RFIDScannerService : IManagerRFIDScannerService, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The reader context factory instance
        /// </summary>
        private static readonly IContextFactory _contextFactory = ContextFactory.Instance;

        /// <summary>
        /// Initializer thread locking object
        /// </summary>
        private readonly object INIT_LOCK = new object();

        /// <summary>
        /// A SchardMonitor
        /// </summary>
        private SCardMonitor monitor = null;

        /// <summary>
        /// Blocks competing read requests
        /// </summary>
        private readonly SemaphoreSlim SCAN_LOCK = new SemaphoreSlim(1, 1);

        /// <summary>
        /// For sharing the current read request with other running requests
        /// </summary>
        private EventHandler<RFIDScanEventArgs> LOCKED_HANDLER = null;

        [ImportingConstructor]
        public RFIDScannerService()
        {
        }

        #region IRFIDScannerService

        public event EventHandler<RFIDScanEventArgs> Scan;

        /// <summary>
        /// Determines whether the service has been successfuly initialized
        /// </summary>
        public bool IsInitialized
        {
            get;
            protected set; 
        }
        
        /// <summary>
        /// The configuration Service
        /// </summary>
        [Import]
        private IManagerConfigurationService ConfigurationService
        {
            get;
            set;
        }

        /// <summary>
        /// Finds all available RFID readers installed on the system
        /// </summary>
        /// <returns>An array of readers</returns>
        public string[] GetReaderNames()
        {
            using (var context = _contextFactory.Establish(SCardScope.System))
            {
                return context.GetReaders();
            }
        }

        /// <summary>
        /// Reads the current card connected to any of the available readers
        /// </summary>
        /// <param name="ct">A cancellation token</param>
        /// <returns>Task<byte[]> awaitable task</returns>
        public Task<byte[]> ReadCurrentCardUIDAsync(CancellationToken ct)
        {
            // This runs on a pool thread. The result is null when no reader is installed, the wait
            // fails or is cancelled, or the card gives no UID.
            return Task.Run<byte[]>(() =>
            {
                var readers = GetReaderNames();

                if (readers.Length == 0)
                    return null;

                var states = new SCardReaderState[readers.Length];
                for (var i = 0; i < readers.Length; i++)
                {
                    states[i] = new SCardReaderState
                    {
                        ReaderName = readers[i],
                        CurrentState = SCRState.Unaware
                    };
                }

                using (var context = _contextFactory.Establish(SCardScope.System))
                {
                    // Cancelling the context wakes the blocking GetStatusChange below with a
                    // non-success result, which ends the loop with null.
                    ct.Register(() =>
                    {
                        if (context.IsValid())
                        {
                            context.Cancel();                            
                        }                        
                    });
                    // A zero timeout only takes a snapshot of every reader. The loop below then
                    // waits for changes from this point, not for states already in place.
                    context.GetStatusChange(IntPtr.Zero, states);

                    // Each current state must be moved up to the reported state, or the next call
                    // returns at once with the same change.
                    for (int i = 0; i < readers.Length; i++)
                    {
                        states[i].CurrentStateValue = states[i].EventStateValue;
                    }

                    var lockTaken = false;
                    try
                    {
                        //wait for each read request within the application to complete
                        SCAN_LOCK.Wait(ct);
                        // This is set only after Wait returns, so a cancelled Wait does not
                        // release a slot it never took.
                        lockTaken = true;

                        while (true)
                        {
                            ct.ThrowIfCancellationRequested();

                            var ret = context.GetStatusChange(context.Infinite, states);

                            if (ret != SCardError.Success)
                                return null;

                            for (int i = 0; i < readers.Length; i++)
                            {
                                states[i].CurrentStateValue = states[i].EventStateValue;
                            }

                            // Any change wakes the wait, and then the first reader reporting a
                            // card is read. That reader may be one whose card was already present.
                            var state = states.FirstOrDefault(s => s.EventState.HasFlag(SCRState.Present));
                            if (state != null)
                            {                                
                                return ReadUID(state.ReaderName, context);
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        //the read request was cancelled
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        //release the 'lock' so other requests waiting on changes can proceed
                        if (lockTaken)
                            SCAN_LOCK.Release();
                    }
                }

                // This is reached only after a cancellation.
                return null;
            }); 
        }

        /// <summary>
        /// Locks all new read requests to the specified event handler
        /// </summary>
        /// <param name="handler">The event handler to be locked</param>
        /// <exception cref="ArgumentNullException">handler is Null</exception>
        public void LockHandler(EventHandler<RFIDScanEventArgs> handler)
        {
            // Only one handler can be locked; a new call replaces the previous one.
            LOCKED_HANDLER = handler ?? throw new ArgumentNullException("handler");
        }

        /// <summary>
        /// Removes the the currently locked event handler if there is one
        /// </summary>
        public void UnlockHandler()
        {
            LOCKED_HANDLER = null;
        }

        #endregion IRFIDScannerService

        /// <summary>
        /// Raises when a new card is connected to a reader
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void OnCardInserted(object sender, CardStatusEventArgs e)
        {            
            // With a zero timeout, this insertion is dropped rather than queued if a read request
            // or another insertion holds SCAN_LOCK.
            if (SCAN_LOCK.Wait(TimeSpan.Zero))
            {
                try
                {
                    using (var context = _contextFactory.Establish(SCardScope.System))
                    {
                        var uid = ReadUID(e.ReaderName, context);
                        if (uid != null)
                        {
                            var arg = new RFIDScanEventArgs(e.ReaderName, uid);
                            // A locked handler receives the scan exclusively; Scan subscribers see
                            // nothing while it is set.
                            if (LOCKED_HANDLER != null)
                                LOCKED_HANDLER(this, arg);
                            else
                                Scan?.Invoke(this, arg);
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    SCAN_LOCK.Release();
                }
            }
        }

        /// <summary>
        /// Connects to the specified reader and reads the card UID
        /// </summary>
        /// <param name="readerName">The name of the reader</param>
        /// <param name="context">The <see cref="SCardContext"/> reader context</param>
        /// <exception cref="ArgumentNullException">readerName is null -or- context is null</exception>
        /// <returns>byte[] UID</returns>
        private byte[] ReadUID(string readerName, ISCardContext context)
        {
            if (string.IsNullOrWhiteSpace(readerName))
                throw new ArgumentNullException("readerName");

            if (context == null)
                throw new ArgumentNullException("context");

            using (var reader = new SCardReader(context))
            {             
                // Shared mode lets other applications keep using the reader while the UID is read.
                var error = reader.Connect(readerName, SCardShareMode.Shared, SCardProtocol.Any);            
                if (error != SCardError.Success)
                    return null;
                
                // CLA 0xFF addresses the reader rather than the card; Get Data with P1 0x00 asks
                // it for the card UID.
                var idCmd = new CommandApdu(IsoCase.Case1, reader.ActiveProtocol)
                {
                    CLA = 0xFF,
                    Instruction = InstructionCode.GetData,
                    P1 = 0x00,
                    P2 = 0x00,
                    Le = 0
                };

                error = reader.BeginTransaction();
                if (error != SCardError.Success)
                    return null;

                var pci = new SCardPCI();
                var ioReq = SCardPCI.GetPci(reader.ActiveProtocol);
                var recv = new byte[256];
                var sendBuff = idCmd.ToArray();

                error = reader.Transmit(ioReq, sendBuff, pci, ref recv);
                byte[] uidBytes = null;

                if (error == SCardError.Success)
                {
                    var apdu = new ResponseApdu(recv, IsoCase.Case1, reader.ActiveProtocol);
                    // A response carrying only the status word gives null, not an empty array.
                    uidBytes = apdu.HasData ? apdu.GetData() : null;
                }

                // Leave keeps the card powered and unreset, so the next read of it sees the same
                // state.
                reader.EndTransaction(SCardReaderDisposition.Leave);
                reader.Disconnect(SCardReaderDisposition.Leave);

                return uidBytes;
            }
        }

        /// <summary>
        /// Attepts to intialize the current reader(s)
        /// </summary>
        private void Reinitialize()
        {
            // INIT_LOCK serializes rebuilds from OnImportsSatisfied and from the watcher thread.
            lock (INIT_LOCK)
            {
                IsInitialized = false;
                if (monitor != null)
                {
                    // The old monitor is stopped and unhooked before it is replaced, so one
                    // insertion never reaches two handlers.
                    monitor.Cancel();
                    monitor.CardInserted -= OnCardInserted;
                    monitor = null;
                }

                var readerNames = GetReaderNames();
                // With no readers, no monitor is created and IsInitialized stays false until the
                // watcher sees a reader change.
                if (readerNames.Count() > 0)
                {
                    monitor = new SCardMonitor(_contextFactory, SCardScope.System);
                    monitor.CardInserted += OnCardInserted;
                    monitor.Start(readerNames);
                    IsInitialized = true;
                }
            }
        }

        /// <summary>
        /// Waits for notifications from the OS of any scanner events (granularity level = reader service)
        /// </summary>
        public void WaitForScanner()
        {
            while (true)
            {
                using (var context = _contextFactory.Establish(SCardScope.System))
                {
                    var count = context.GetReaders().Count();
                    var readerState = new SCARD_READERSTATE[]
                    {
                    new SCARD_READERSTATE()
                    {
                        // The PnP notification pseudo-reader reports readers being added or
                        // removed. The known reader count sits in the upper 16 bits of the current
                        // state, e.g. 2 readers gives 0x20000, so a change in count wakes the
                        // wait.
                        szReader = @"\\?PnP?\Notification",
                        pvUserData = IntPtr.Zero,
                        rgbAtr = null,
                        dwCurrentState = count << 16, 
                        dwEventState = 4,
                    }
                    };

                    // uint.MaxValue waits with no time limit. Each successful return rebuilds the
                    // monitor, and the next pass counts readers again with a fresh context.
                    if (Winscard.SCardGetStatusChange(context.Handle, uint.MaxValue, readerState, 1) == 0)
                    {
                        Reinitialize();
                    }
                }
            }
        }
        #region IPartImportsSatisfiedNotification

        /// <summary>
        /// Raised by MEF when all imports are exported
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {
                // If the smart card service is missing or PC/SC fails here, the service stays
                // uninitialized and the watcher is never started.
                Reinitialize();
                // The watcher loop has no exit, so it runs for the life of the process; a fault
                // ends it and is not rethrown.
                Task.Run(() =>
                {
                    WaitForScanner();
                }).ContinueWith(task => { }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (NoServiceException)
            {
            }
            catch (PCSCException)
            {
            }
        }

        #endregion
    }
}
