/*
 * Converts Packet objects to and from XML bytes with XmlSerializer. Connection calls
 * SerializePacket before sending and DeserializePacket after receiving.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Communication.Entities;

namespace Communication.Managers
{
    public class PacketParserManager
    {
        public static byte[] SerializePacket(Packet packet)
        {
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from writing
            // xsi and xsd declarations on the pdu root.
            namespaces.Add(string.Empty, string.Empty);
            var writer = new Utf8StringWriter();

            XmlSerializer serializer = new XmlSerializer(typeof(Packet));

            serializer.Serialize(writer, packet, namespaces);

            return Encoding.UTF8.GetBytes(writer.ToString());
        }

        public static Packet DeserializePacket(byte[] bytes)
        {
            var receivedPacket = Encoding.ASCII.GetString(bytes);

            StringReader reader = new StringReader(receivedPacket);
            XmlSerializer deserializer = new XmlSerializer(typeof(Packet));
            // DTDs are skipped and no resolver is set, so external entities in received text are
            // not fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                var packet = (Packet)deserializer.Deserialize(xmlReader);
                return packet;
            }
        }
    }
}
