using System.Xml.Serialization;

namespace Communication.Entities
{
    /// <summary>
    /// Maps a "param" element of the device's "pdu" XML: a named value the node reports.
    /// </summary>
    public class Param
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
