/*
 * Maps the MultiLayeredGraph root element: a gmlVersion element, a site child created up front,
 * and schemaLocation and version attributes that carry their defaults unless changed.
 */
using System.Xml;
using System.Xml.Serialization;

//MultiLayeredGraph 관련 소스

[XmlRoot("MultiLayeredGraph")]
public class MultiLayeredGraph
{
    [XmlElement("gmlVersion")]
    public int gmlVersion;
    [XmlElement("site")] public site m_site = new site();
    [XmlAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
    public string schemaLocation = "http://www.tu-berlin.de/indoorGML/0.2.0 ../IndoorGML/IndoorGML.xsd";
    [XmlAttribute("version")]
    public string version = "3.5";
}
