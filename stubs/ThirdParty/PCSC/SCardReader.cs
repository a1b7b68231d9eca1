// Stand-in for PCSC.SCardReader and SCardPCI (pcsc-sharp): a connection to a reader holding a card; it answers the
// GET DATA command for the card UID (FF CA 00 00) with the UID and 90 00, any other command with 6A 81.
using System;
using System.Linq;

namespace PCSC
{
    public class SCardPCI
    {
        public static IntPtr GetPci(SCardProtocol protocol) => new IntPtr((int)protocol);
    }

    public class SCardReader : IDisposable
    {
        private readonly ISCardContext context;
        private byte[] cardUid;
        private bool inTransaction;

        public SCardReader(ISCardContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public SCardProtocol ActiveProtocol { get; private set; }

        public SCardError Connect(string readerName, SCardShareMode mode, SCardProtocol preferredProtocol)
        {
            if (!context.IsValid())
                return SCardError.InvalidHandle;
            if (readerName == null || !CardReaders.Readers.TryGetValue(readerName, out var uid))
                return SCardError.UnknownReader;
            if (uid == null)
                return SCardError.NoSmartcard;
            cardUid = uid;
            ActiveProtocol = (preferredProtocol & SCardProtocol.T1) != 0 ? SCardProtocol.T1 : SCardProtocol.T0;
            return SCardError.Success;
        }

        public SCardError BeginTransaction()
        {
            if (cardUid == null)
                return SCardError.InvalidHandle;
            inTransaction = true;
            return SCardError.Success;
        }

        public SCardError Transmit(IntPtr sendPci, byte[] sendBuffer, SCardPCI receivePci, ref byte[] receiveBuffer)
        {
            if (cardUid == null)
                return SCardError.InvalidHandle;
            var isGetUid = sendBuffer != null && sendBuffer.Length >= 4 && sendBuffer[0] == 0xFF && sendBuffer[1] == 0xCA
                && sendBuffer[2] == 0x00 && sendBuffer[3] == 0x00;
            receiveBuffer = isGetUid ? cardUid.Concat(new byte[] { 0x90, 0x00 }).ToArray() : new byte[] { 0x6A, 0x81 };
            return SCardError.Success;
        }

        public SCardError EndTransaction(SCardReaderDisposition disposition)
        {
            if (!inTransaction)
                return SCardError.NotTransacted;
            inTransaction = false;
            return SCardError.Success;
        }

        public SCardError Disconnect(SCardReaderDisposition disposition)
        {
            if (cardUid == null)
                return SCardError.InvalidHandle;
            cardUid = null;
            return SCardError.Success;
        }

        public void Dispose()
        {
            cardUid = null;
        }
    }
}
