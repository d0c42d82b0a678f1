using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml2CSharpMap
{
    /// <summary>
    /// The parts of a Tiled map file (.tmx) that are read, for XmlSerializer: the tilesets and the
    /// object layers with their objects' tile ids and properties.
    /// </summary>
    [XmlRoot(ElementName = "map")]
    public class Map
    {
        [XmlElement(ElementName = "tileset")]
        public List<Tileset> Tileset;

        [XmlElement(ElementName = "objectgroup")]
        public List<Objectgroup> Objectgroup;
    }

    public class Tileset
    {
        [XmlAttribute(AttributeName = "firstgid")]
        public string Firstgid;

        [XmlAttribute(AttributeName = "source")]
        public string Source;
    }

    public class Objectgroup
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name;

        [XmlElement(ElementName = "object")]
        public List<Object> Object;
    }

    public class Object
    {
        [XmlAttribute(AttributeName = "gid")]
        public string Gid;

        [XmlElement(ElementName = "properties")]
        public Properties Properties;
    }

    public class Properties
    {
        [XmlElement(ElementName = "property")]
        public List<Property> Property;
    }

    public class Property
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name;

        [XmlAttribute(AttributeName = "value")]
        public string Value;
    }
}
