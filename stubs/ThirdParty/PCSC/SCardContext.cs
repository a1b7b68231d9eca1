// Stand-in for PCSC.IContextFactory, ContextFactory, ISCardContext and SCardReaderState (pcsc-sharp): a context on the
// PC/SC service that lists its readers and waits for a reader state that differs from the one the caller knows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PCSC
{
    public interface IContextFactory
    {
        ISCardContext Establish(SCardScope scope);
    }

    public class ContextFactory : IContextFactory
    {
        public static IContextFactory Instance { get; } = new ContextFactory();

        public ISCardContext Establish(SCardScope scope)
        {
            if (CardReaders.Readers == null)
                throw new NoServiceException();
            return new SCardContext();
        }
    }

    public interface ISCardContext : IDisposable
    {
        IntPtr Handle { get; }

        IntPtr Infinite { get; }

        string[] GetReaders();

        bool IsValid();

        SCardError Cancel();

        SCardError GetStatusChange(IntPtr timeout, SCardReaderState[] readerStates);
    }

    public class SCardReaderState
    {
        public string ReaderName { get; set; }

        public SCRState CurrentState
        {
            get => (SCRState)CurrentStateValue.ToInt64();
            set => CurrentStateValue = new IntPtr((long)value);
        }

        public IntPtr CurrentStateValue { get; set; }

        public SCRState EventState
        {
            get => (SCRState)EventStateValue.ToInt64();
            set => EventStateValue = new IntPtr((long)value);
        }

        public IntPtr EventStateValue { get; set; }
    }

    internal class SCardContext : ISCardContext
    {
        private static readonly Dictionary<IntPtr, SCardContext> contexts = new Dictionary<IntPtr, SCardContext>();
        private static int lastHandle;

        private readonly ManualResetEventSlim cancelled = new ManualResetEventSlim(false);

        public SCardContext()
        {
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (contexts)
                contexts.Add(Handle, this);
        }

        public IntPtr Handle { get; private set; }

        public IntPtr Infinite => new IntPtr(-1);

        public static SCardContext Get(IntPtr handle)
        {
            lock (contexts)
                return contexts.TryGetValue(handle, out var context) ? context : null;
        }

        public string[] GetReaders() => CardReaders.Readers.Keys.ToArray();

        public bool IsValid() => Handle != IntPtr.Zero;

        public SCardError Cancel()
        {
            cancelled.Set();
            return SCardError.Success;
        }

        public SCardError GetStatusChange(IntPtr timeout, SCardReaderState[] readerStates)
        {
            if (!IsValid())
                return SCardError.InvalidHandle;
            var changed = false;
            foreach (var state in readerStates)
            {
                if (!CardReaders.Readers.TryGetValue(state.ReaderName, out var uid))
                    return SCardError.UnknownReader;
                var now = uid != null ? SCRState.Present : SCRState.Empty;
                if ((state.CurrentState & ~SCRState.Changed) != now)
                {
                    state.EventState = now | SCRState.Changed;
                    changed = true;
                }
                else
                {
                    state.EventState = now;
                }
            }
            return changed ? SCardError.Success : Wait(timeout.ToInt64());
        }

        /// <summary>
        /// Waits for a change that the static reader table never makes: until cancelled or timed out.
        /// </summary>
        internal SCardError Wait(long timeout)
        {
            var ms = timeout < 0 || timeout > int.MaxValue ? Timeout.Infinite : (int)timeout;
            return cancelled.Wait(ms) ? SCardError.Cancelled : SCardError.Timeout;
        }

        public void Dispose()
        {
            lock (contexts)
                contexts.Remove(Handle);
            cancelled.Set();
            Handle = IntPtr.Zero;
        }
    }
}
