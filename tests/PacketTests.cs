/*
 * Pins the packet format exchanged with nodes: what PacketManager builds, how PacketParserManager
 * turns packets into XML bytes and back, and how ConversionManager maps a packet's params onto a
 * Node. The tests read the XML and fields directly, so renaming an element, an attribute or a
 * setting, or reordering settings, fails here.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Business.Entities;
using Business.Managers;
using Communication.Entities;
using Communication.Managers;
using Xunit;

namespace SolriRex.Tests
{
    public class PacketTests
    {
        [Fact]
        public void RebootPacketSerializesToTheNodesXml()
        {
            var packet = PacketManager.GetRebootPacket(3, 9);

            var root = XDocument.Parse(Encoding.UTF8.GetString(PacketParserManager.SerializePacket(packet))).Root;

            Assert.Equal("pdu", root.Name.LocalName);
            // The root must carry no namespace declarations.
            Assert.DoesNotContain(root.Attributes(), a => a.IsNamespaceDeclaration);
            Assert.Equal("command", (string)root.Attribute("type"));
            Assert.Equal(packet.UUID, (string)root.Attribute("uuid"));
            Assert.Equal("executed receive", (string)root.Attribute("return"));
            // The command travels as the text of a single channel with id 0, and tmin and tmax are
            // appended in that order.
            var channel = Assert.Single(root.Elements("channel"));
            Assert.Equal("0", (string)channel.Attribute("id"));
            Assert.Equal("exec /home/bin/pause_reboot.sh 3 9", channel.Value);
        }

        [Fact]
        public void NodeReplyParsesWithParamsSettingsAndChannels()
        {
            const string reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<pdu type=\"configure\" reference=\"abc\">"
                + "<param name=\"serialnumber\" value=\"S-1\" />"
                + "<setting name=\"gateway\" default=\"true\" />"
                + "<setting name=\"pin\" value=\"1234\" />"
                + "<channel id=\"1\">01 S 0 None:aa</channel>"
                + "</pdu>";

            // The input is UTF-8 bytes that begin with an XML declaration.
            Packet packet = PacketParserManager.DeserializePacket(Encoding.UTF8.GetBytes(reply));

            Assert.Equal("configure", packet.Type);
            Assert.Equal("abc", packet.Reference);
            var param = Assert.Single(packet.Params);
            Assert.Equal("serialnumber", param.Name);
            Assert.Equal("S-1", param.Value);
            Assert.Equal(2, packet.Settings.Count);
            // A setting with default="true" and no value has Default true. One with a value and no
            // default attribute has Default false.
            Assert.True(packet.Settings[0].Default);
            Assert.Equal("1234", packet.Settings[1].Value);
            Assert.False(packet.Settings[1].Default);
            var channel = Assert.Single(packet.Channels);
            // The id attribute "1" becomes the number 1, while the content keeps its text as is.
            Assert.Equal(1, channel.Id);
            Assert.Equal("01 S 0 None:aa", channel.Content);
        }

        [Fact]
        public void SavePacketSendsGatewayOnAsOneAndOffAsDefault()
        {
            var node = new Node { RadioNetworkName = "net", Pin = "pw", Gateway = true };

            var on = PacketManager.GetSavePacket(node);
            node.Gateway = false;
            var off = PacketManager.GetSavePacket(node);

            Assert.Equal("configure", on.Type);
            Assert.Equal(new[] { "networkid", "pin", "gateway" }, on.Settings.Select(s => s.Name));
            Assert.Equal(new[] { "net", "pw", "1" }, on.Settings.Select(s => s.Value));
            // A gateway that is on is sent as value "1". One that is off is sent as a default
            // setting with no value, not as "0".
            Assert.False(on.Settings[2].Default);
            Assert.True(off.Settings[2].Default);
            Assert.Null(off.Settings[2].Value);
            // Each call gets its own UUID, even for the same node.
            Assert.NotEqual(on.UUID, off.UUID);
        }

        [Fact]
        public void ConversionReadsParamsAndFillsUnknown()
        {
            var packet = new Packet();
            packet.Params.Add(new Param { Name = "macaddr", Value = "d0:ef:76:46:a7:b4" });
            packet.Params.Add(new Param { Name = "gatewaybit", Value = "1" });
            packet.Params.Add(new Param { Name = "serialnumber", Value = "S-7" });

            Node node = ConversionManager.GetNodeFromPacket(packet);

            // The MAC is upper-cased, and missing params such as ipaddr come out as "Unknown".
            Assert.Equal("D0:EF:76:46:A7:B4", node.MacAddress);
            Assert.True(node.Gateway);
            Assert.Equal("S-7", node.SerialNumber);
            Assert.Equal("Unknown", node.IpAddress);
            Assert.Equal("Unknown", node.BtAddress);
            Assert.Equal("Unknown", node.RadioNetworkName);
            // The node shares the packet's channel list by reference.
            Assert.Same(packet.Channels, node.Channels);
            packet.Params[1].Value = "true";
            // Only "1" sets the gateway, so "true" reads as false.
            Assert.False(ConversionManager.GetNodeFromPacket(packet).Gateway);
        }
    }
}
