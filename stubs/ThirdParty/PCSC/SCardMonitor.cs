// Stand-in for PCSC.SCardMonitor and CardStatusEventArgs (pcsc-sharp): watches readers and raises CardInserted, on a
// thread of its own, for each watched reader that holds a card.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PCSC
{
    public class CardStatusEventArgs : EventArgs
    {
        public CardStatusEventArgs(string readerName)
        {
            ReaderName = readerName;
        }

        public string ReaderName { get; }
    }

    public class SCardMonitor : IDisposable
    {
        private readonly IContextFactory contextFactory;
        private readonly SCardScope scope;
        private ISCardContext context;

        public SCardMonitor(IContextFactory contextFactory, SCardScope scope)
        {
            this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
            this.scope = scope;
        }

        public event EventHandler<CardStatusEventArgs> CardInserted;

        public void Start(string[] readerNames)
        {
            if (readerNames == null || readerNames.Length == 0)
                throw new ArgumentNullException(nameof(readerNames));
            Cancel();
            var ctx = context = contextFactory.Establish(scope);
            var states = readerNames.Select(name => new SCardReaderState { ReaderName = name, CurrentState = SCRState.Unaware }).ToArray();
            Task.Run(() =>
            {
                while (ctx.GetStatusChange(ctx.Infinite, states) == SCardError.Success)
                {
                    foreach (var state in states)
                    {
                        if ((state.EventState & SCRState.Present) != 0 && (state.CurrentState & SCRState.Present) == 0)
                            CardInserted?.Invoke(this, new CardStatusEventArgs(state.ReaderName));
                        state.CurrentState = state.EventState & ~SCRState.Changed;
                    }
                }
            });
        }

        public void Cancel()
        {
            context?.Cancel();
            context?.Dispose();
            context = null;
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
