/*
 * Reads physics body definitions from XML text assets into one static registry shared by all
 * callers. The class is also the XmlSerializer root: bodydef holds bodies, each with a name, an
 * anchor point and fixtures made of polygons of points. LoadFromResource parses a sheet from
 * Resources under Physics/ and appends its bodies. GetPhysicsBodyDef then finds a body by name, so
 * a lookup must come after the sheet holding it is loaded.
 */
using System.Collections.Generic;   
using System.IO;                    
using System.Xml;                   
using System.Xml.Serialization;     

using UnityEngine;   

namespace GarviRio.Physics {

    [XmlRoot("bodydef")]
    public class PhysicsLoader
    {
        [XmlArray("bodies"), XmlArrayItem("body")]
        public List<PhysicsBodyDef> bodies;

        public class PhysicsBodyDef
        {
            [XmlAttribute("name")]        
            public string name;

            public Vector2 anchorpoint;

            [XmlArray("fixtures"), XmlArrayItem("fixture")]
            public List<PhysicsFixtureDef> fixtures;
        }

        public class PhysicsFixtureDef
        {
            [XmlArray("polygons"), XmlArrayItem("polygon")]
            public List<PhysicsPolygonDef> polygons;
        }

        public class PhysicsPolygonDef
        {
            [XmlArray("points"), XmlArrayItem("point")]
            public List<Vector2> points;
        }

        static List<PhysicsBodyDef> _bodies = new List<PhysicsBodyDef>();

        // Used to avoid loading the same resource more than once
        static List<string> loadedSheets = new List<string>();

        public static PhysicsBodyDef GetPhysicsBodyDef(string bodyName) {
            // Returns the first body with that name, so a name repeated in a later sheet is
            // shadowed by the earlier one; null when none matches.
            return _bodies.Find(b => b.name == bodyName);
        }

        public static bool LoadFromResource(string name) {
            // A sheet is read once; later calls for it report success without reading.
            if (loadedSheets.Contains(name)) {
                return true;
            }
            string folder = "Physics/";
            Debug.Log("Loading physics resource at \"" + folder + name + "\"");
            try {
                TextAsset asset = Resources.Load(folder + name, typeof(TextAsset)) as TextAsset;
                if (asset == null) {
                    Debug.Log("resource not found");
                    return false;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(PhysicsLoader));
                Stream reader = new MemoryStream(asset.bytes);
                PhysicsLoader definitionSheet = serializer.Deserialize(reader) as PhysicsLoader;
                if (_bodies == null) {
                    _bodies = new List<PhysicsBodyDef>();
                }
                _bodies.AddRange(definitionSheet.bodies);
                reader.Close();
                // Only a sheet that loaded counts, so a failed one is tried again.
                loadedSheets.Add(name);
            } catch (System.Exception e) {
                // Any failure in reading or parsing is logged and reported as false; bodies are
                // appended only after the whole sheet parsed.
                Debug.Log(e);
                return false;
            }
            return true;
        }
    }
}
