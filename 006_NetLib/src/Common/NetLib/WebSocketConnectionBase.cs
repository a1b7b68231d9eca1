/*
 * Adapts a WebSocket to ConnectionBase. SendAsync sends each buffer as one binary message, with
 * one send at a time. Receiving runs two tasks over a Pipe: FillTask copies WebSocket frames into
 * the pipe and flushes at each message end, and ReadTask raises Received for what the pipe holds.
 * Both tasks run until a close, an error or cancellation. Setting IsConnected raises the connected
 * or disconnected events only on an actual change of state.
 */
using System;
using System.Buffers;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace NetLib
{
    //https://www.apollographql.com/blog/building-net-websocket-applications
    public abstract class WebSocketConnectionBase : ConnectionBase, IDisposable
    {
        protected readonly WebSocket _webSocket;
        private const int MIN_PIPE_RECEIVE_BUFFER_SIZE = 16384; //16K min
        protected readonly SemaphoreSlim _sendLock = new(1, 1);
        /// <summary>
        /// With inline schedulers the continuations of pipe reads and flushes run on the thread
        /// that completes them, with no extra thread-pool hop.
        /// </summary>
        private readonly Pipe _input = new(new PipeOptions(readerScheduler: PipeScheduler.Inline, writerScheduler: PipeScheduler.Inline, useSynchronizationContext: false));

        protected readonly ArrayPool<byte> _pool = ArrayPool<byte>.Shared;
        private readonly IPEndPoint _emptyEndpoint = new(IPAddress.Any, 0);

        public WebSocketConnectionBase(WebSocket webSocket)
        {
            if (webSocket == null)
            {
                throw new ArgumentNullException("webSocket");
            }
            IsChunkingSupported = false;
            IsControlBytesEnabled = false;
            _webSocket = webSocket;
        }

        public override bool IsConnected
        {
            get => _isConnected;
            protected set
            {
                var before = _isConnected;
                SetProperty(ref _isConnected, value);

                // Matches only a change from true to false. For example, before = true and value =
                // false gives !before == value, which is false == false.
                if (!value && !before == value)
                {
                    RaiseDisconnectedEvent();
                    try
                    {
                        // Releases the pooled buffers once the connection is gone.
                        BufferManager.Clear();
                    }
                    catch (Exception ex)
                    {
                        RaiseExceptionEvent(ex);
                    }
                }
                else if (value && !before == value)
                {
                    RaiseConnectedEvent(new IPEndPoint(IPAddress.Any, 0));
                }
            }
        }
        public override void Close()
        {
            ShutDown();
        }

        /// <summary>
        /// Does nothing unless the socket is Open. The close handshake runs in the background, and
        /// IsConnected is cleared after it whether or not it failed.
        /// </summary>
        public override void ShutDown()
        {
            if (_webSocket.State == WebSocketState.Open)
            {

                Task.Run(async () =>
                {
                    await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure,
                            statusDescription: null,
                            CancellationToken.None).ConfigureAwait(false);
                })
                    .ContinueWith((task) =>
                    {
                        if (task.IsFaulted)
                        {
                            RaiseExceptionEvent(task.Exception.GetBaseException());
                        }
                        IsConnected = false;
                    });
            }
        }

        /// <summary>
        /// Blocks on SendAsync run on the thread pool.
        /// </summary>
        public override int Send(byte[] buffer, int offset, int size)
        {
            return Task.Run(async () =>
            {
                return await SendAsync(buffer, offset, size, CancellationToken.None).ConfigureAwait(false);
            }).GetAwaiter().GetResult();
        }

        public override async Task<int> SendAsync(byte[] buffer, int offset, int size, CancellationToken cancellationToken)
        {
            // Allows one send at a time, whether it comes from the synchronous or the asynchronous
            // path.
            await _sendLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var segment = new ArraySegment<byte>(buffer, offset, size);

                await _webSocket.SendAsync(segment, WebSocketMessageType.Binary, endOfMessage: true, cancellationToken: cancellationToken).ConfigureAwait(false);

                BytesSent += (uint)size;

                RaiseDataSentEvent(_emptyEndpoint, buffer, offset, size);

                return size;
            }
            catch
            {
                // Any send failure marks the connection as lost, which raises the disconnected
                // event if it was connected, and is then rethrown to the caller.
                IsConnected = false;
                throw;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Starts ReceiveAsync in the background without awaiting it. Its failures are reported
        /// only through the Exception event.
        /// </summary>
        public override void Receive()
        {
            if (IsReceiving)
            {
                throw new ArgumentException();
            }
            Task.Run(async () =>
            {
                try
                {
                    await ReceiveAsync(CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    RaiseExceptionEvent(ex);
                }

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Both tasks share _input. Reading ends once FillTask completes the writer.
        /// </summary>
        public async Task ReceiveAsync(CancellationToken cancellationToken)
        {
            var writing = FillTask(_input.Writer, cancellationToken);
            var reading = ReadTask(_input.Reader,  cancellationToken);

            await Task.WhenAll(writing, reading);
        }

        /// <summary>
        /// Fills the Pipe with data from the WebSocket.
        /// </summary>
        protected async Task FillTask(PipeWriter pipeWriter, CancellationToken cancellationToken = default)
        {
            try
            {
                IsReceiving = true;
                while (_webSocket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
                {
                    // Gets at least 16 KB of pipe memory as an array segment, so the WebSocket
                    // writes straight into the pipe.
                    MemoryMarshal.TryGetArray(pipeWriter.GetMemory(MIN_PIPE_RECEIVE_BUFFER_SIZE), out ArraySegment<byte> segment);
                    WebSocketReceiveResult receiveResult;

                    receiveResult = await _webSocket.ReceiveAsync(segment, cancellationToken).ConfigureAwait(false);


                    // A close frame or an empty final frame ends filling.
                    if (
                        receiveResult.MessageType == WebSocketMessageType.Close
                        || receiveResult.Count == 0 && receiveResult.EndOfMessage)
                    {
                        break;
                    }


                    if (receiveResult.Count > 0)
                    {
                        BytesReceived += (uint)receiveResult.Count;

                        // Commits the received bytes. They stay hidden from the reader until the
                        // next flush.
                        pipeWriter.Advance(receiveResult.Count);
                    }

                    if (receiveResult.EndOfMessage)
                    {
                        // Flushes only at a message end, so the reader never sees part of a
                        // message on its own.
                        FlushResult result = await pipeWriter.FlushAsync(cancellationToken).ConfigureAwait(false);

                        if (result.IsCompleted || result.IsCanceled)
                        {
                            break;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                RaiseExceptionEvent(ex);
            }
            finally
            {
                try
                {
                    // Finishes the close handshake when the peer started it or the loop stopped
                    // while the socket was still open.
                    if (_webSocket.State == WebSocketState.Open || _webSocket.State == WebSocketState.CloseReceived)
                    {
                        await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, statusDescription: null, cancellationToken).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Completing the writer lets ReadTask see IsCompleted and stop. Clearing
                    // IsConnected afterwards raises the disconnected event.
                    await pipeWriter.CompleteAsync(null).ConfigureAwait(false);
                    IsConnected = false ;
                    IsReceiving = false;
                }
            }
        }

        protected async Task ReadTask(PipeReader pipeReader, CancellationToken cancellationToken=default)
        {
            
            while (!cancellationToken.IsCancellationRequested)
            {
                ReadResult readResult = await pipeReader.ReadAsync(cancellationToken).ConfigureAwait(false);
                var l = (int)readResult.Buffer.Length;
                if (l > 0)
                {
                    // Received is raised over the pipe's memory. After AdvanceTo that memory can
                    // be reused, so handlers have to copy any data they need before they return.
                    RaiseDataReceivedEvent(_emptyEndpoint, readResult.Buffer, 0, l);

                    pipeReader.AdvanceTo(readResult.Buffer.End);
                }


                if (readResult.IsCompleted)
                {
                    break;
                }
            }

            await pipeReader.CompleteAsync(null).ConfigureAwait(false);
        }

        /// <summary>
        /// Disposes only the WebSocket, without closing it first.
        /// </summary>
        public virtual void Dispose()
        {
            _webSocket?.Dispose();
        }
    }
}
