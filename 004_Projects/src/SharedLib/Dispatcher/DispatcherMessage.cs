using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Kind of a message exchanged by two dispatchers.
    /// </summary>
    internal enum MessageKind
    {
        Start,
        Update,
        Release,
        Reply,
        Authenticate,
    }

    /// <summary>
    /// A message exchanged by two dispatchers. On the wire it is one byte of flags followed by the message serialized with the
    /// <see cref="BinaryFormatter"/>, deflated when the flags say so.
    /// </summary>
    [Serializable]
    internal sealed class DispatcherMessage
    {
        #region Constants
        private const byte COMPRESSED = 1;
        #endregion

        #region Properties

        public MessageKind Kind { get; set; }

        /// <summary>
        /// Gets or sets the id the caller gave the operation.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the dispatcher the operation is addressed to through the peer, 0 for the peer itself.
        /// </summary>
        public int DestinationId { get; set; }

        public CommandType Type { get; set; }

        /// <summary>
        /// Gets or sets the state a reply reports.
        /// </summary>
        public OperationState State { get; set; }

        public object[] Parameters { get; set; }

        /// <summary>
        /// Gets or sets the bytes of a message that carries bytes instead of parameters.
        /// </summary>
        public byte[] Data { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Serializes the message, deflated when the compression level is above zero.
        /// </summary>
        public byte[] ToFrame(int compressionLevel)
        {
            using (var stream = new MemoryStream())
            {
                if (compressionLevel > 0)
                {
                    stream.WriteByte(COMPRESSED);
                    using (var deflate = new DeflateStream(stream, compressionLevel > 5 ? CompressionLevel.Optimal : CompressionLevel.Fastest, true))
                    {
                        new BinaryFormatter().Serialize(deflate, this);
                    }
                }
                else
                {
                    stream.WriteByte(0);
                    new BinaryFormatter().Serialize(stream, this);
                }

                return stream.ToArray();
            }
        }

        public static DispatcherMessage FromFrame(byte[] frame)
        {
            using (var stream = new MemoryStream(frame, 1, frame.Length - 1))
            {
                if (frame[0] == COMPRESSED)
                {
                    using (var deflate = new DeflateStream(stream, CompressionMode.Decompress))
                    {
                        return (DispatcherMessage)new BinaryFormatter { Binder = new AllowedTypesBinder() }.Deserialize(deflate);
                    }
                }

                return (DispatcherMessage)new BinaryFormatter { Binder = new AllowedTypesBinder() }.Deserialize(stream);
            }
        }

        #endregion
    }
}
