namespace GARDANIA.Geometry
{
    /// <summary>
    /// A point in the plane: x east, y north.
    /// </summary>
    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The point moved from start by the offset vector.
        /// </summary>
        public Point2D(Point2D start, Vector3 offset)
            : this(start.X + offset.X, start.Y + offset.Y)
        {
        }
    }
}
