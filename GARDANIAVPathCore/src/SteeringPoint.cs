/*
 * Defines the plain data carried along a route: a location with its tangent angle, and the
 * three-coordinate value used for all positions.
 */
namespace GARDANIA.VPathCore
{
    public class SteeringPoint
    {
        #region FIELDS

        public Point P { set; get; }
        public double P_Tangent { set; get; }

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// NEW
        /// </summary>
        public SteeringPoint()
        {
            this.P = new Point(0.0, 0.0, 0.0);
            this.P_Tangent = 0.0;
        }

        #endregion CONSTRUCTORS
    }

    /// <summary>
    /// As a struct it is copied on assignment, so a Point read from P changes independently of the
    /// SteeringPoint.
    /// </summary>
    public struct Point
    {
        #region FIELDS

        public double X;
        public double Y;
        public double Z;

        #endregion FIELDS

        #region CONSTRUCTORS

        public Point(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        #endregion CONSTRUCTORS
    }
}
