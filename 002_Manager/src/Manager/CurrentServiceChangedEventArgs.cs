using System;
using Manager.Services;

namespace Manager
{
    /// <summary>
    /// The current service and the one it replaced.
    /// </summary>
    public class CurrentServiceChangedEventArgs : EventArgs
    {
        public CurrentServiceChangedEventArgs(IRemoteWelvinexService current, IRemoteWelvinexService previous)
        {
            Current = current;
            Previous = previous;
        }

        public IRemoteWelvinexService Current { get; }

        public IRemoteWelvinexService Previous { get; }
    }
}
