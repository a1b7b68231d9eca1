using System;
using System.Buffers;

namespace NetLib
{
    /// <summary>
    /// Arguments of the events raised when data has been sent or received.
    /// </summary>
    public class SentReceivedEventArgs : EventArgs
    {
        public SentReceivedEventArgs(byte[] buffer, int offset, int size, DataFlags flags)
            : this(new ReadOnlySequence<byte>(buffer), offset, size, flags)
        {
        }

        public SentReceivedEventArgs(ReadOnlySequence<byte> buffer, int offset, int size, DataFlags flags)
        {
            Data = buffer.Slice(offset, size);
            Flags = flags;
        }

        /// <summary>
        /// Gets the data. The connection reuses its buffers, so the data is only valid while the event is handled.
        /// </summary>
        public ReadOnlySequence<byte> Data { get; }

        /// <summary>
        /// Gets the kind of the data.
        /// </summary>
        public DataFlags Flags { get; }
    }
}
