using System;

namespace GARDANIA.Geometry
{
    public static class Angles
    {
        public static double Deg2Rad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double Rad2Deg(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }

    /// <summary>
    /// Side of a vehicle; the lower-case names are the same values.
    /// </summary>
    public enum Side
    {
        Left, Right, left = Left, right = Right
    }
}
