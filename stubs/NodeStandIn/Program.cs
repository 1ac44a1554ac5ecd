// Stand-in for the radio nodes, which are devices that this machine lacks. It simulates a few
// nodes on UDP and answers SolriRex's discovery, configure and reboot packets. It reads and
// writes the pdu XML with its own code (System.Xml.Linq), not with Communication's classes, so
// that a fault there cannot hide itself.
//
// Start: dotnet run --project stubs/NodeStandIn -- [port] [count]   (port 40000, count 3)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace NodeStandIn
{
    /// <summary>
    /// One simulated node; the first is the root of the radio network, the others hang below it.
    /// </summary>
    internal class SimulatedNode
    {
        public string Id;
        public string SerialNumber;
        public string MacAddress;
        public string BtAddress;
        public string IpAddress;
        public string NetworkName;
        public string Pin;
        public bool Gateway;
        public string MasterId;
        public int Hops;

        /// <summary>
        /// The topology line of channel 1: "&lt;id&gt; S &lt;hops&gt; &lt;master id or None&gt;:&lt;mac&gt;".
        /// </summary>
        public string TopologyLine
        {
            get { return string.Format("{0} S {1} {2}:{3}", Id, Hops, MasterId ?? "None", MacAddress); }
        }
    }

    internal static class Program
    {
        private static List<SimulatedNode> nodes;
        private static Socket socket;

        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 40000;
            int count = args.Length > 1 ? int.Parse(args[1]) : 3;

            nodes = Enumerable.Range(1, count).Select(n => new SimulatedNode
            {
                Id = string.Format("1C_00_{0:X2}", n),
                SerialNumber = string.Format("SRX-{0:D4}", n),
                MacAddress = string.Format("d0:ef:76:00:00:{0:x2}", n),
                BtAddress = string.Format("00:1a:7d:00:00:{0:x2}", n),
                IpAddress = "127.0.0." + n,
                NetworkName = "Lakeside",
                Pin = "",
                Gateway = n == 1,
                MasterId = n == 1 ? null : "1C_00_01",
                Hops = n == 1 ? 0 : 1
            }).ToList();

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // The destination address of each datagram tells which node a configure is meant for.
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
            socket.Bind(new IPEndPoint(IPAddress.Any, port));
            Console.WriteLine("listening on 0.0.0.0:{0} with {1} nodes", port, count);

            var buffer = new byte[65536];
            while (true)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                SocketFlags flags = SocketFlags.None;
                IPPacketInformation packetInformation;
                int length = socket.ReceiveMessageFrom(buffer, 0, buffer.Length, ref flags, ref sender, out packetInformation);
                string text = Encoding.UTF8.GetString(buffer, 0, length);
                // One line a request, however the sender indented its XML.
                Console.WriteLine("request from {0} to {1}: {2}", sender, packetInformation.Address, text.Replace("\r", "").Replace("\n", " "));
                Handle(text, sender, packetInformation.Address.ToString());
            }
        }

        private static void Handle(string text, EndPoint sender, string destination)
        {
            XElement pdu;
            try
            {
                pdu = XDocument.Parse(text).Root;
            }
            catch (XmlException exception)
            {
                Console.WriteLine("not a pdu: {0}", exception.Message);
                return;
            }

            string type = (string)pdu.Attribute("type");
            string uuid = (string)pdu.Attribute("uuid");
            switch (type)
            {
                case "discovery":
                    foreach (var node in nodes)
                    {
                        Answer(sender, new XElement("pdu",
                            new XAttribute("type", type),
                            new XAttribute("reference", uuid ?? ""),
                            Param("serialnumber", node.SerialNumber),
                            Param("macaddr", node.MacAddress),
                            Param("bdaddr", node.BtAddress),
                            Param("ipaddr", node.IpAddress),
                            Param("networkid", node.NetworkName),
                            Param("gatewaybit", node.Gateway ? "1" : "0"),
                            new XElement("channel", new XAttribute("id", 1), node.TopologyLine)));
                    }
                    break;
                case "configure":
                    var target = nodes.FirstOrDefault(n => n.IpAddress == destination);
                    if (target == null)
                    {
                        Console.WriteLine("no node at {0}", destination);
                        return;
                    }
                    var answer = new XElement("pdu", new XAttribute("type", type), new XAttribute("reference", uuid ?? ""));
                    foreach (var setting in pdu.Elements("setting"))
                    {
                        string name = (string)setting.Attribute("name");
                        string value = (string)setting.Attribute("value");
                        bool isDefault = (string)setting.Attribute("default") == "true";
                        switch (name)
                        {
                            case "networkid":
                                target.NetworkName = value;
                                break;
                            case "pin":
                                target.Pin = value;
                                break;
                            case "gateway":
                                if (isDefault)
                                {
                                    target.Gateway = false;
                                }
                                else if (value == "1")
                                {
                                    target.Gateway = true;
                                }
                                break;
                        }
                        answer.Add(new XElement("setting", new XAttribute("name", name ?? "")));
                    }
                    Answer(sender, answer);
                    break;
                case "command":
                    var channel = pdu.Elements("channel").FirstOrDefault(c => (string)c.Attribute("id") == "0");
                    Console.WriteLine("command: {0}", channel == null ? "(no channel 0)" : channel.Value);
                    break;
                default:
                    Console.WriteLine("unknown type {0}", type);
                    break;
            }
        }

        private static XElement Param(string name, string value)
        {
            return new XElement("param", new XAttribute("name", name), new XAttribute("value", value ?? ""));
        }

        private static void Answer(EndPoint receiver, XElement pdu)
        {
            string text = pdu.ToString(SaveOptions.DisableFormatting);
            socket.SendTo(Encoding.UTF8.GetBytes(text), receiver);
            Console.WriteLine("answer to {0}: {1}", receiver, text);
        }
    }
}
