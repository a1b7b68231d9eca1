using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// An operation sent by a <see cref="MessageDispatcherBase"/>; the replies of the peer complete its waits.
    /// </summary>
    internal sealed class SyncOperation : ISyncOperation
    {
        #region Constants
        private const int DEFAULT_TIMEOUT = 60 * 1000;
        #endregion

        #region Fields
        private readonly MessageDispatcherBase dispatcher;
        private readonly DispatcherMessage request;
        private readonly TaskCompletionSource<bool> accepted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TaskCompletionSource<bool> completed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly ConcurrentQueue<DispatcherMessage> updates = new ConcurrentQueue<DispatcherMessage>();
        private readonly SemaphoreSlim updateSignal = new SemaphoreSlim(0);
        private DispatcherMessage result;
        #endregion

        #region Constructor
        public SyncOperation(MessageDispatcherBase dispatcher, DispatcherMessage request)
        {
            this.dispatcher = dispatcher;
            this.request = request;
        }
        #endregion

        #region Properties

        public int Id => request.Id;

        public object Data { get; private set; }

        public object DataObject { get; private set; }

        public bool IsStarted { get; private set; }

        public bool IsReleased { get; private set; }

        public int Timeout { get; set; } = DEFAULT_TIMEOUT;

        #endregion

        #region Start

        public void Start()
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("The operation is already started.");
            }

            IsStarted = true;
            dispatcher.Start(this, request);
        }

        public void StartEx()
        {
            Start();
            WaitAsync(accepted.Task, CancellationToken.None).GetAwaiter().GetResult();
        }

        public async Task StartAsync(CancellationToken cancellationToken = default)
        {
            await Task.Run(() => Start(), cancellationToken).ConfigureAwait(false);
            await WaitAsync(accepted.Task, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Wait

        public void WaitUpdateEx()
        {
            WaitUpdateAsync().GetAwaiter().GetResult();
        }

        public async Task WaitUpdateAsync(CancellationToken cancellationToken = default)
        {
            bool updated;
            using (var signalCancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var signal = updateSignal.WaitAsync(signalCancel.Token);
                try
                {
                    await WaitAsync(Task.WhenAny(signal, completed.Task), cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    signalCancel.Cancel();
                }

                try
                {
                    await signal.ConfigureAwait(false);
                    updated = true;
                }
                catch (OperationCanceledException)
                {
                    updated = false;
                }
            }

            if (updated && updates.TryDequeue(out var update))
            {
                SetData(update);
                return;
            }

            await completed.Task.ConfigureAwait(false);
            SetData(result);
        }

        public void WaitCompleteEx()
        {
            WaitCompleteAsync().GetAwaiter().GetResult();
        }

        public async Task WaitCompleteAsync(CancellationToken cancellationToken = default)
        {
            await WaitAsync(completed.Task, cancellationToken).ConfigureAwait(false);
            SetData(result);
        }

        /// <summary>
        /// Waits for the task within <see cref="Timeout"/> and rethrows its failure.
        /// </summary>
        private async Task WaitAsync(Task task, CancellationToken cancellationToken)
        {
            using (var delayCancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var done = await Task.WhenAny(task, Task.Delay(Timeout, delayCancel.Token)).ConfigureAwait(false);
                delayCancel.Cancel();
                cancellationToken.ThrowIfCancellationRequested();

                if (done != task)
                {
                    throw new TimeoutException($"The operation {request.Type} timed out after {Timeout} ms.");
                }
            }

            await task.ConfigureAwait(false);
        }

        private void SetData(DispatcherMessage reply)
        {
            Data = reply.Parameters;
            DataObject = (object)reply.Data ?? reply.Parameters;
        }

        #endregion

        #region Update / Release

        public void SendUpdate(params object[] parameters)
        {
            Send(new DispatcherMessage { Kind = MessageKind.Update, Id = Id, Parameters = parameters ?? new object[0] });
        }

        public void SendUpdate(byte[] buffer, int offset, int count)
        {
            var data = new byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);
            Send(new DispatcherMessage { Kind = MessageKind.Update, Id = Id, Data = data });
        }

        public Task SendUpdateAsync(params object[] parameters)
        {
            return Task.Run(() => SendUpdate(parameters));
        }

        private void Send(DispatcherMessage message)
        {
            if (!IsStarted || IsReleased)
            {
                throw new InvalidOperationException("The operation is not running.");
            }

            dispatcher.Send(message);
        }

        public void Release()
        {
            if (IsReleased)
            {
                return;
            }

            IsReleased = true;

            var error = new ObjectDisposedException(nameof(ISyncOperation), "The operation was released.");
            accepted.TrySetException(error);
            completed.TrySetException(error);

            if (dispatcher.Remove(this) && dispatcher.IsValid)
            {
                dispatcher.Send(new DispatcherMessage { Kind = MessageKind.Release, Id = Id });
            }
        }

        public Task ReleaseAsync()
        {
            return Task.Run(() => Release());
        }

        #endregion

        #region Replies

        /// <summary>
        /// Takes a reply of the peer, or the end of the connection.
        /// </summary>
        public void OnReply(DispatcherMessage reply)
        {
            switch (reply.State)
            {
                case OperationState.Started:
                    accepted.TrySetResult(true);
                    break;

                case OperationState.Updated:
                    updates.Enqueue(reply);
                    updateSignal.Release();
                    accepted.TrySetResult(true);
                    break;

                case OperationState.Completed:
                    result = reply;
                    accepted.TrySetResult(true);
                    completed.TrySetResult(true);
                    break;

                default:
                    var error = reply.State == OperationState.Aborted
                        ? new IOException("The connection was lost before the operation completed.")
                        : reply.Parameters?.OfType<Exception>().FirstOrDefault() ?? new InvalidOperationException($"The operation {request.Type} failed.");
                    accepted.TrySetException(error);
                    completed.TrySetException(error);
                    break;
            }
        }

        #endregion
    }
}
