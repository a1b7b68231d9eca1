// Stand-in for winscard's SCardGetStatusChange and its SCARD_READERSTATE as PCSC.Interop declares them (pcsc-sharp):
// the "\\?PnP?\Notification" reader reports a change once the reader count differs from the one in the high word of
// dwCurrentState; otherwise the call waits until its context is cancelled or the timeout ends.
using System;

namespace PCSC.Interop
{
    public struct SCARD_READERSTATE
    {
        public string szReader;
        public IntPtr pvUserData;
        public int dwCurrentState;
        public int dwEventState;
        public byte[] rgbAtr;
    }

    public static class Winscard
    {
        private const string PNP_NOTIFICATION = @"\\?PnP?\Notification";

        public static int SCardGetStatusChange(IntPtr hContext, uint dwTimeout, SCARD_READERSTATE[] rgReaderStates, int cReaders)
        {
            var context = SCardContext.Get(hContext);
            if (context == null)
                return (int)SCardError.InvalidHandle;
            for (var i = 0; i < cReaders; i++)
            {
                if (rgReaderStates[i].szReader != PNP_NOTIFICATION)
                    continue;
                var count = CardReaders.Readers.Count;
                if (rgReaderStates[i].dwCurrentState >> 16 != count)
                {
                    rgReaderStates[i].dwEventState = (count << 16) | (int)SCRState.Changed;
                    return (int)SCardError.Success;
                }
            }
            return (int)context.Wait(dwTimeout == uint.MaxValue ? -1 : dwTimeout);
        }
    }
}
