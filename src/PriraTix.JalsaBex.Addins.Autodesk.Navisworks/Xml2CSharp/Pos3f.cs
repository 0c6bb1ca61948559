/*
 * XML-serializer mapping for a pos3f element, whose x, y and z attributes are kept as raw strings,
 * not parsed numbers.
 */
using System.Xml.Serialization;

namespace Xml2CSharp
{
    [XmlRoot(ElementName = "pos3f")]
    public class Pos3f
    {
        [XmlAttribute(AttributeName = "x")]
        public string X { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public string Y { get; set; }

        [XmlAttribute(AttributeName = "z")]
        public string Z { get; set; }
    }
}
