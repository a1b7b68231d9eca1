using System;

namespace NetLib
{
    /// <summary>
    /// Progress of a message being sent or received.
    /// </summary>
    public class SendReceiveArgs : EventArgs
    {
        public SendReceiveArgs(byte[] buffer, int offset, int transferred, int total, int left, DataFlags flags)
        {
            Buffer = buffer;
            Offset = offset;
            Transferred = transferred;
            Total = total;
            Left = left;
            Flags = flags;
        }

        /// <summary>
        /// Gets the buffer of the message. It is only valid while the event is handled.
        /// </summary>
        public byte[] Buffer { get; }

        /// <summary>
        /// Gets the offset in <see cref="Buffer"/> of the bytes transferred by the last operation.
        /// </summary>
        public int Offset { get; }

        /// <summary>
        /// Gets the count of bytes of the message transferred so far.
        /// </summary>
        public int Transferred { get; }

        /// <summary>
        /// Gets the size of the message.
        /// </summary>
        public int Total { get; }

        /// <summary>
        /// Gets the count of bytes of the message still to transfer.
        /// </summary>
        public int Left { get; }

        /// <summary>
        /// Gets the kind of the data.
        /// </summary>
        public DataFlags Flags { get; }
    }
}
