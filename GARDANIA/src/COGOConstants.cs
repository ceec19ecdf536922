/*
 * Gathers shared constants: the numeric tolerance, option enums for solutions and angle units, and
 * the degree, minute and second marks used when formatting and parsing bearings.
 */
using System;

namespace GARDANIA
{
    public class COGOConstants
    {
        public const double Tolerance = 1E-13;
        public enum TangentSolution
        {
            clockwise = 1, antiClockwise = -1
        }
        public enum PickSolution
        {
            /// <summary>
            /// The paired names share values, so closest and PS_CLOSEST are the same value and
            /// compare equal.
            /// </summary>
            closest = 1, furthest = 2, PS_CLOSEST = 1, PS_FURTHEST = 2
        }

        public enum AngularUnits
        {
            DecimalDegrees = 1, Radians = 2, AU_DEGREES = 1, AU_RADIANS = 2
        }

        public enum PolygonOffsetJoinType
        {
            square = 1, round=2, mitre = 3
        }

        public static string symDegrees()
        {
            // Each mark but the seconds mark ends in a space, and DMS2DecimalDegrees replaces the
            // whole string, so a degree or minute mark matches there only when a space follows it.
            return System.Convert.ToChar(186).ToString() + " ";
        }

        public static string symMinutes()
        {
            return System.Convert.ToChar(39).ToString() + " ";
        }

        public static string symSeconds()
        {
            return System.Convert.ToChar(34).ToString();
        }

        public enum formatDMS
        {
            symbols = 1, spaces = 2
        }

    }
}
