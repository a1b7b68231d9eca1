using System;
using System.Buffers;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace NetLib
{
    /// <summary>
    /// Implements <see cref="SocketConnection"/> using asynchronous <see cref="Socket"/> operations 
    /// as described in the event-based Asynchronous Programming (EAP).
    /// <para>The count of threads used for send/receive operations depends on the platform. Modern Windows versions will use IOCP and modern Linux versions epoll. But only if the source code of the library is compiled to a target framework that supports it.</para>
    /// </summary>
    public class AsyncSocketConnection : SocketConnection
    {
        public AsyncSocketConnection(Socket socket) : base(socket)
        {
            IsChunkingSupported = false;
        }

		#region Receive
		SocketAsyncEventArgs? ReceiveEventArg
        {
            get;
            set;
        }

        public override void Receive()
        {
            lock (_opLock)
            {
                if (IsReceiving)
                {
                    throw new ArgumentException("Receiving is already started on this connection.");
                }


                ReleaseReceiveArgs();

                ReceiveEventArg = new SocketAsyncEventArgs();
                ReceiveEventArg.Completed += IOCompleted;


                var data = Rent(CONTROL_MESSAGE_SIZE);
                ReceiveEventArg.SetBuffer(data, 0, CONTROL_MESSAGE_SIZE);
                ReceiveEventArg.UserToken = new AsyncSocketSendReceiveToken()
                {
                    Buffer = data
                };

                IsReceiving = true;

                if (!Socket.ReceiveAsync(ReceiveEventArg))
                {
                    ProcessReceive(ReceiveEventArg);
                }
            }
        }

        private void ReleaseReceiveArgs()
        {
            lock (_opLock)
            {
                if (ReceiveEventArg != null)
                {
                    var arr = ReceiveEventArg.Buffer;
                    if (arr != null)
                    {
                        Return(arr);
                    }

                    ReceiveEventArg.Dispose();
                    ReceiveEventArg.UserToken = null;
                    ReceiveEventArg.Completed -= IOCompleted;
                    ReceiveEventArg = null;
                }
            }
        }

        private void IOCompleted(object sender, SocketAsyncEventArgs e)
        {
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Receive:
                    ProcessReceive(e);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }


        private void ProcessReceive(SocketAsyncEventArgs eventArgs)
        {
            bool releaseReceiveArgs = false;
            bool completedSynchronously;

            do
            {
            completedSynchronously = false;
            try
            {
                if (eventArgs.SocketError == SocketError.Success)
                {
                    if (eventArgs.BytesTransferred > 0)
                    {
                        var token = eventArgs.UserToken as AsyncSocketSendReceiveToken;


                        if (!token.IsSizeReceived && token.TotalTransferred + eventArgs.BytesTransferred < CONTROL_MESSAGE_SIZE)
                        {
                            // only a part of the size arrived: receive the rest of it
                            token.TotalTransferred += eventArgs.BytesTransferred;
                            eventArgs.SetBuffer(token.TotalTransferred, CONTROL_MESSAGE_SIZE - token.TotalTransferred);
                        }
                        else if (!token.IsSizeReceived)
                        {
                            var buffer = token.Buffer;

                            var dataSize = BitConverter.ToInt32(buffer, 0);

                            ControlBytesReceived += (ulong)CONTROL_MESSAGE_SIZE;

                            RaiseDataReceivingEvent(Socket.RemoteEndPoint, buffer, 0, ConnectionBase.CONTROL_MESSAGE_SIZE, ConnectionBase.CONTROL_MESSAGE_SIZE, 0, DataFlags.Control);
                            RaiseDataReceivedEvent(Socket.RemoteEndPoint, buffer, 0, ConnectionBase.CONTROL_MESSAGE_SIZE, DataFlags.Control);

                            Return(buffer);


                            token.TotalMessageSize = dataSize;
                            token.TotalTransferred = 0;
                            token.IsSizeReceived = true;


                            var newDataArray = Rent(dataSize);
                            token.Buffer = newDataArray;

                            eventArgs.SetBuffer(newDataArray, 0, dataSize);
                        }
                        else
                        {
                            var bytesTransferred = eventArgs.BytesTransferred;
                            var totalMessageSize = token.TotalMessageSize;
                            var currentTransferred = token.TotalTransferred;
                            var totalTransferred = token.TotalTransferred = token.TotalTransferred + bytesTransferred;
                            var bytesLeft = token.DataLeft;
                            var buffer = token.Buffer;

                            RaiseDataReceivingEvent(Socket.RemoteEndPoint, buffer, currentTransferred, totalTransferred, totalMessageSize, bytesLeft, DataFlags.None);

                            if (bytesLeft == 0)
                            {
                                //completed

                                //https://www.codeproject.com/Articles/83102/C-SocketAsyncEventArgs-High-Performance-Socket-Cod
                                //"true" if the I/O operation is pending. The Completed event on the e parameter will be raised upon completion of the operation.
                                //"false" if the I/O operation completed synchronously. In this case, The Completed event on the e parameter will not be raised and the e object passed as a parameter may be examined immediately after the method call returns to retrieve the result of the operation.


                                //fire completed event
                                RaiseDataReceivedEvent(Socket.RemoteEndPoint, buffer, 0, totalMessageSize, DataFlags.None);

                                Return(buffer);//return, if completed

                                var newControlBuffer = Rent(CONTROL_MESSAGE_SIZE);
                                token.Buffer = newControlBuffer;
                                token.IsSizeReceived = false;
                                token.TotalMessageSize = 0;
                                token.TotalTransferred = 0;

                                eventArgs.SetBuffer(newControlBuffer, 0, CONTROL_MESSAGE_SIZE);
                            }
                            else
                            {
                                //transferring...
                                eventArgs.SetBuffer(totalTransferred, bytesLeft);
                            }
                        }

                        if (!Socket.ReceiveAsync(eventArgs))
                        {
                            completedSynchronously = true;
                        }
                    }
                    else
                    {
                        //no data received, FIN we can remove the resources now...       
                        releaseReceiveArgs = true;
                    }
                }
                else
                {
                    throw new SocketException((int)eventArgs.SocketError);
                }
            }
            catch (Exception ex)
            {
                releaseReceiveArgs = true;

                RaiseExceptionEvent(ex);
            }
            finally
            {
                if (releaseReceiveArgs)
                {
                    IsConnected = false;

                    IsReceiving = false;

                    ReleaseReceiveArgs();
                }
            }
            } while (completedSynchronously);
        }


		#endregion

        private class AsyncSocketSendReceiveToken
        {
            public int TotalTransferred { get; set; }

            public int TotalMessageSize { get; set; }

            public bool IsSizeReceived { get; set; }

            public int DataLeft => TotalMessageSize - TotalTransferred;

            public byte[] Buffer { get; set; }
        }
	}
}
