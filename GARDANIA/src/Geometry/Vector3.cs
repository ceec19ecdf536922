using System;

namespace GARDANIA.Geometry
{
    /// <summary>
    /// A direction or offset in space.
    /// </summary>
    public class Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator *(Vector3 v, double factor)
        {
            return new Vector3(v.X * factor, v.Y * factor, v.Z * factor);
        }

        /// <summary>
        /// Turns the vector about the z axis by angle radians, anticlockwise positive.
        /// </summary>
        public static Vector3 Yaw(Vector3 v, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new Vector3(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos, v.Z);
        }
    }
}
