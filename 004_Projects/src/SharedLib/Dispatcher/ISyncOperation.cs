using System.Threading;
using System.Threading.Tasks;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// An operation sent to the peer and the replies it gets.
    /// <para>Waits end with the reply, or throw the failure the peer reported, <see cref="System.TimeoutException"/> after
    /// <see cref="Timeout"/>, or <see cref="System.IO.IOException"/> when the connection is lost.</para>
    /// </summary>
    public interface ISyncOperation
    {
        /// <summary>
        /// Gets the parameters of the last reply waited for.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// Gets the bytes of the last reply waited for when it was sent as bytes, else its parameters.
        /// </summary>
        object DataObject { get; }

        /// <summary>
        /// Gets a value that indicates whether the operation was sent.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Gets a value that indicates whether the operation was released.
        /// </summary>
        bool IsReleased { get; }

        /// <summary>
        /// Gets or sets the time in milliseconds a wait lasts at most.
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// Sends the operation.
        /// </summary>
        void Start();

        /// <summary>
        /// Sends the operation and waits until the peer accepts it.
        /// </summary>
        void StartEx();

        /// <summary>
        /// Sends the operation and waits until the peer accepts it.
        /// </summary>
        Task StartAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Waits for the next update, or for the end of the operation.
        /// </summary>
        void WaitUpdateEx();

        /// <summary>
        /// Waits for the next update, or for the end of the operation.
        /// </summary>
        Task WaitUpdateAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Waits for the end of the operation.
        /// </summary>
        void WaitCompleteEx();

        /// <summary>
        /// Waits for the end of the operation.
        /// </summary>
        Task WaitCompleteAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends parameters to the running operation.
        /// </summary>
        void SendUpdate(params object[] parameters);

        /// <summary>
        /// Sends bytes to the running operation.
        /// </summary>
        void SendUpdate(byte[] buffer, int offset, int count);

        /// <summary>
        /// Sends parameters to the running operation.
        /// </summary>
        Task SendUpdateAsync(params object[] parameters);

        /// <summary>
        /// Ends the operation on both sides.
        /// </summary>
        void Release();

        /// <summary>
        /// Ends the operation on both sides.
        /// </summary>
        Task ReleaseAsync();
    }
}
