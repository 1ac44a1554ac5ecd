using System.Xml.Serialization;

namespace Communication.Entities
{
    /// <summary>
    /// Maps a "channel" element of the device's "pdu" XML; its content is the element text.
    /// </summary>
    public class Channel
    {
        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlText]
        public string Content { get; set; }
    }
}
