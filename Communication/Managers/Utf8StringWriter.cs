using System.IO;
using System.Text;

namespace Communication.Managers
{
    /// <summary>
    /// A StringWriter that reports UTF-8, so the serializer declares encoding="utf-8" instead of
    /// the UTF-16 of a plain StringWriter.
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }
}
