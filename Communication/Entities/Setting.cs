using System.Xml.Serialization;

namespace Communication.Entities
{
    /// <summary>
    /// Maps a "setting" element of the device's "pdu" XML. Default asks the node to restore the
    /// setting's default instead of taking a value.
    /// </summary>
    public class Setting
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("default")]
        public bool Default { get; set; }
    }
}
