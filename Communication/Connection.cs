/*
 * Sends and receives XML packets over a UDP socket aimed at one configured address and port. Send
 * serializes a Packet through PacketParserManager and transmits it as one datagram. Receive waits
 * for one datagram, patches a repeated ipaddr attribute through WorkAroundIp, then deserializes
 * it. Both paths log the payload, shortened by GetLogString. Dispose closes the shared socket, and
 * after that neither path works.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Communication.Constants;
using log4net;

namespace Communication
{
    public class Connection : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Socket socket;
        /// <summary>
        /// Maximum number of payload characters written to one log line before truncation.
        /// </summary>
        private static readonly int LogLength = 500;

        public Connection(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
            // Broadcast is enabled so IpAddress may be a broadcast address. The receive timeout
            // makes Receive give up instead of blocking forever.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.EnableBroadcast = true;
            socket.ReceiveTimeout = ConnectionConstants.ReceivePacketTimeout;
        }

        public string IpAddress { get; private set; }
        public int Port { get; private set; }

        public void Send(Entities.Packet packet)
        {
            var bytes = Managers.PacketParserManager.SerializePacket(packet);
            // IpAddress is parsed on every send, so an invalid string fails here rather than in
            // the constructor.
            EndPoint destination = new IPEndPoint(IPAddress.Parse(IpAddress), Port);
            var sentBytes = socket.SendTo(bytes, destination);
            var transmitedPacket = Encoding.UTF8.GetString(bytes, 0, sentBytes);

            string logMessage = GetLogString("Sent {0} bytes: {1}", transmitedPacket, sentBytes);
            log.Debug(logMessage);
        }

        public Entities.Packet Receive()
        {
            try
            {
                var data = new byte[ConnectionConstants.ReceiveBufferLength];
                EndPoint destination = new IPEndPoint(IPAddress.Any, Port);
                // ReceiveFrom overwrites destination with the sender's endpoint, which is not used
                // afterwards. A timeout surfaces as a SocketException, which is caught below.
                var receivedBytes = socket.ReceiveFrom(data, ref destination);
                var stringPacketData = Encoding.ASCII.GetString(data, 0, receivedBytes);

                stringPacketData = WorkAroundIp(stringPacketData);

                string logMessage = GetLogString("Received {0} bytes: {1}", stringPacketData, receivedBytes);
                log.Debug(logMessage);

                // Only SocketException is caught, so an XML parse error from DeserializePacket
                // reaches the caller.
                var packet = Managers.PacketParserManager.DeserializePacket(Encoding.UTF8.GetBytes(stringPacketData));
                return packet;
            }
            catch (SocketException ex)
            {
                log.Warn("Error receiving packet: " + ex.Message);
                // Null means no datagram arrived within the timeout or the socket failed.
                return null;
            }
        }

        private static string GetLogString(string message, string transmitedPacket, int sentBytes)
        {
            if (transmitedPacket.Length > LogLength)
            {
                // An 800-character payload is logged as its first 500 characters followed by
                // "...".
                transmitedPacket = transmitedPacket.Substring(0, LogLength) + "...";
            }

            string logMessage = string.Format(message, sentBytes, transmitedPacket);
            return logMessage;
        }

        private string WorkAroundIp(string stringPacketData)
        {
            string result = null;

            // Workaround for devices that fail to parse xml with repeated attribute
            if (stringPacketData.Contains("ipaddr:1"))
            {
               var substrings = Regex.Split(stringPacketData, "ipaddr:1");
               // For name="ipaddr:1" value="V" />, the text after the marker splits on quotes into
               // empty, value=, V and />, so element 2 is V.
               var ipAddress = substrings[1].Split(new char[] { '"' })[2];
               var subsubstrings = Regex.Split(stringPacketData, "\"ipaddr\"");
               if (subsubstrings.Length > 1)
               {
                   var subsubstring = subsubstrings[0];
                   // Everything after the plain "ipaddr" name up to its first "/>" is replaced in
                   // the rebuilt text by value= carrying the value taken from ipaddr:1.
                   var subsubsubstring = Regex.Split(subsubstrings[1],"/>")[0];
                   var subsubsubsubstring = Regex.Split(subsubstrings[1], subsubsubstring)[1];
                   result = subsubstring + "\"ipaddr\" value=\"" + ipAddress + "\"" + subsubsubsubstring;
               }
               else
               {
                   // With no plain ipaddr name present, the numbered name is just renamed to
                   // ipaddr.
                   result = subsubstrings[0].Replace("\"ipaddr:1\"", "\"ipaddr\"");
               }
            }
            else
            {
                result = stringPacketData;
            }

            return result;
        }

        /// <summary>
        /// Closes the socket; the connection cannot send or receive afterwards.
        /// </summary>
        public void Dispose()
        {
            socket.Close();
        }
    }
}
