/*
 * Keep-alive extension that checks the socket argument and then always throws
 * PlatformNotSupportedException, so the settings are never applied.
 */
using System;
using System.Net.Sockets;

namespace System.Net.Sockets
{
    public static class SocketExtensions
	{
        public static void SetKeepAlive(this Socket socket, bool keepAlive, int keepAliveTime, int keepAliveInterval, int keepAliveRetryCount)
        {
            if (socket == null)
            {
                throw new ArgumentNullException(nameof(socket));
            }

            throw new PlatformNotSupportedException();
        }
    }
}
