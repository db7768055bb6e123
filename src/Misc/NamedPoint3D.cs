/*
 * Pairs a name with 3D coordinates. XmlIgnore keeps Coords out of XML, so the coordinates are
 * written through the X, Y and Z properties instead. The parameterless constructor lets
 * XmlSerializer create instances before it sets those properties.
 */
using System;
using System.Xml.Serialization;

namespace Weltalor.Misc
{
    [Serializable]
    public class NamedPoint3D
    {

        [NonSerialized]
        [XmlIgnore]
        public Point3D Coords;

        public string Name;

        public NamedPoint3D(Point3D coords, string name)
        {
            // Builds a new Point3D from the components instead of storing the caller's object, and
            // Clone relies on this to give an independent point.
            this.Coords = new Point3D(coords.X, coords.Y, coords.Z);
            this.Name = name;
        }

        public NamedPoint3D(float x, float y, float z, string name)
        {
            this.Coords = new Point3D(x, y, z);
            this.Name = name;
        }

        /// <summary>
        /// Параметър по подразбиране за XmlSerializer
        /// </summary>
        public NamedPoint3D()
        {
            // Coords must exist before XmlSerializer calls the X, Y and Z setters, which write
            // into it.
            Coords = new Point3D();
            Name = String.Empty;
        }

        //default properties needed by XmlSerializer
        public float X
        {
            get { return Coords.X; }
            set { Coords.X = value; }
        }
        public float Y
        {
            get { return Coords.Y; }
            set { Coords.Y = value; }
        }
        public float Z
        {
            get { return Coords.Z; }
            set { Coords.Z = value; }
        }

        public override string  ToString()
        {
 	        // Example: name P at (1, 2, 3) gives "P" X = 1 Y = 2 Z = 3.
 	        return '"' + Name + "\" X = " + X + " Y = " + Y + " Z = " + Z;
        }

        public NamedPoint3D Clone()
        {
            return new NamedPoint3D( Coords, Name );
        }
    }
}
