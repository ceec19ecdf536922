using System;

namespace GARDANIA.COGO
{
    /// <summary>
    /// Coordinate geometry commands. x is easting, y is northing; bearings are in radians,
    /// clockwise from north, and may be negative or above 2π.
    /// </summary>
    public static class Cmds
    {
        /// <summary>
        /// Turns (px, py) clockwise about (cx, cy) by rotation, so that local north ends at the
        /// bearing rotation. The flag is always false (radians, clockwise).
        /// </summary>
        public static void RotatePoint(double px, double py, double cx, double cy, double rotation, ref double x, ref double y, bool flag)
        {
            double dx = px - cx;
            double dy = py - cy;
            double cos = Math.Cos(rotation);
            double sin = Math.Sin(rotation);
            x = cx + dx * cos + dy * sin;
            y = cy - dx * sin + dy * cos;
        }

        /// <summary>
        /// Intersects two infinite lines, each given by a point and a bearing. d1 and d2 are the signed
        /// distances from the start points; fail is true only when the lines are parallel.
        /// </summary>
        public static void BearingIntersect(double x1, double y1, double b1, double x2, double y2, double b2, ref double x, ref double y, ref double d1, ref double d2, ref bool fail)
        {
            double det = Math.Sin(b2 - b1);
            if (Math.Abs(det) < 1e-10)
            {
                fail = true;
                return;
            }
            double dx = x2 - x1;
            double dy = y2 - y1;
            // p1 + d1 * (sin b1, cos b1) = p2 + d2 * (sin b2, cos b2)
            d1 = (dy * Math.Sin(b2) - dx * Math.Cos(b2)) / det;
            d2 = (dy * Math.Sin(b1) - dx * Math.Cos(b1)) / det;
            x = x1 + d1 * Math.Sin(b1);
            y = y1 + d1 * Math.Cos(b1);
            fail = false;
        }

        /// <summary>
        /// Bearing from point 1 to point 2 in [0, 2π); 0 for coincident points.
        /// </summary>
        public static double PointsBearingRadians(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            if (dx == 0 && dy == 0) return 0;
            double b = Math.Atan2(dx, dy);
            return b < 0 ? b + Math.PI * 2 : b;
        }

        public static void LocateBearing(double x, double y, double dist, double bearing, ref double ox, ref double oy)
        {
            ox = x + dist * Math.Sin(bearing);
            oy = y + dist * Math.Cos(bearing);
        }

        /// <summary>
        /// Positive when p3 is left of the line p1 to p2, negative when right, 0 on the line.
        /// </summary>
        public static double isLeft(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            return (x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1);
        }

        public static double PointsDistance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The point dist from p1 towards p2.
        /// </summary>
        public static void LocateLine(double x1, double y1, double x2, double y2, double dist, out double x, out double y)
        {
            double len = PointsDistance(x1, y1, x2, y2);
            if (len == 0)
            {
                x = x1;
                y = y1;
                return;
            }
            x = x1 + (x2 - x1) * dist / len;
            y = y1 + (y2 - y1) * dist / len;
        }

        /// <summary>
        /// Intersects the circle (cx, cy, r) with the line through p1 and p2. Measured along the line
        /// in the direction from p2 towards p1 and the reference point, furthest picks the solution
        /// that lies further on, closest the other. dist is the signed distance of the solution from
        /// p1 towards p2: negative once it lies beyond p1. Never throws; with no intersection x and y
        /// are the foot of the perpendicular and dist is NaN.
        /// </summary>
        public static void ArcLinePoints(double cx, double cy, double r, double x1, double y1, double x2, double y2, COGOConstants.AngularUnits u, double refX, double refY, COGOConstants.PickSolution pick, ref double x, ref double y, ref double dist)
        {
            double len = PointsDistance(x1, y1, x2, y2);
            if (len == 0)
            {
                x = x1;
                y = y1;
                dist = double.NaN;
                return;
            }
            double ux = (x2 - x1) / len;
            double uy = (y2 - y1) / len;
            // Foot of the perpendicular from the centre, as a distance along the line from p1.
            double t0 = (cx - x1) * ux + (cy - y1) * uy;
            double fx = x1 + t0 * ux;
            double fy = y1 + t0 * uy;
            double h2 = r * r - ((cx - fx) * (cx - fx) + (cy - fy) * (cy - fy));
            if (h2 < 0)
            {
                x = fx;
                y = fy;
                dist = double.NaN;
                return;
            }
            double h = Math.Sqrt(h2);
            double ta = t0 - h, tb = t0 + h;
            double xa = x1 + ta * ux, ya = y1 + ta * uy;
            double xb = x1 + tb * ux, yb = y1 + tb * uy;
            bool takeA = pick == COGOConstants.PickSolution.furthest;
            x = takeA ? xa : xb;
            y = takeA ? ya : yb;
            dist = takeA ? ta : tb;
        }
    }
}
