using System;

namespace Weltalor.Misc
{
    /// <summary>
    /// A point or a vector in space.
    /// </summary>
    [Serializable]
    public class Point3D
    {
        public float X, Y, Z;

        public Point3D() { }

        public Point3D(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        /// <summary>
        /// The vector from b to a: a − b componentwise.
        /// </summary>
        public static Point3D Difference(Point3D a, Point3D b)
        {
            return new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
    }
}
