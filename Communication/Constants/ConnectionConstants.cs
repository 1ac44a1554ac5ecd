/*
 * Buffer size and receive timeout in milliseconds used by Connection sockets.
 */
namespace Communication.Constants
{
    public static class ConnectionConstants
    {
        public const int ReceiveBufferLength = 10240;
        public static int ReceivePacketTimeout = 10000;
    }
}
