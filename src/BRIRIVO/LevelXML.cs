/*
 * Reads a level's star positions from an XML file whose root element is StarPositions, using
 * XmlSerializer to fill a list of Vector2.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace BRIRIVO
{
    [XmlRoot("StarPositions")]
    public class LevelXML
    {
        public List<Vector2> starPositions;

        public static LevelXML Load(string path)
        {
            using Stream stream = File.OpenRead(path);
            XmlSerializer serializer = new XmlSerializer(typeof(LevelXML));
            LevelXML level = (LevelXML)serializer.Deserialize(stream);
            stream.Close();
            return level;
        }
    }
}
