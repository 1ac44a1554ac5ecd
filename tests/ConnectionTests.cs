/*
 * Plays a node with a bare UDP socket on loopback. It shows that Connection.Receive still returns
 * a packet when a reply carries the name attribute twice, which is not well-formed XML.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Business.Managers;
using Communication;
using Xunit;

namespace SolriRex.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ReceiveRepairsAReplyThatRepeatsTheIpaddrName()
        {
            using (var device = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                device.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                // The timeout makes the test fail instead of hanging if no discovery packet
                // arrives.
                device.ReceiveTimeout = 5000;
                using var connection = new Connection("127.0.0.1", ((IPEndPoint)device.LocalEndPoint).Port);
                connection.Send(PacketManager.GetDiscoveryPacket());
                EndPoint program = new IPEndPoint(IPAddress.Any, 0);
                // ReceiveFrom stores the sender's endpoint in program, and the reply is sent back
                // to it.
                device.ReceiveFrom(new byte[10240], ref program);

                const string reply = "<pdu type=\"discovery\"><param name=\"serialnumber\" value=\"S-1\" />"
                    + "<param name=\"ipaddr\" name=\"ipaddr:1\" value=\"127.0.0.5\" /><param name=\"gatewaybit\" value=\"1\" /></pdu>";
                device.SendTo(Encoding.ASCII.GetBytes(reply), program);
                var packet = connection.Receive();

                Assert.Equal(3, packet.Params.Count);
                // The first name attribute is kept, so "ipaddr" wins over "ipaddr:1". The value
                // and the params after it still come through.
                Assert.Equal("ipaddr", packet.Params[1].Name);
                Assert.Equal("127.0.0.5", packet.Params[1].Value);
                Assert.Equal("1", packet.Params[2].Value);
            }
        }
    }
}
