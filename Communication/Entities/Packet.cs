/*
 * Maps the XML pdu element to an object. The type, uuid, return and reference values become
 * attributes, and each repeated param, setting and channel child becomes a list entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Communication.Entities
{
    [XmlRoot("pdu")]
    public class Packet
    {
        public Packet()
        {
            // Lists start empty, so callers can add entries, and an empty list serializes as no
            // child elements.
            Params = new List<Param>();
            Settings = new List<Setting>();
            Channels = new List<Channel>();
        }

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("uuid")]
        public string UUID { get; set; }

        [XmlAttribute("return")]
        public string Return { get; set; }

        [XmlElement("param")]
        public List<Param> Params { get; set; }

        [XmlElement("setting")]
        public List<Setting> Settings { get; set; }

        [XmlElement("channel")]
        public List<Channel> Channels { get; set; }

        [XmlAttribute("reference")]
        public string Reference { get; set; }

        public override string ToString()
        {
            // Params.ToString yields the list's type name, not its entries.
            return Type + UUID + Return + Params.ToString();
        }
    }
}
