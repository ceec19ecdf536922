namespace GARDANIA.VPathCore
{
    /// <summary>
    /// One movement step; SteerAngle is in degrees, whether loaded from file or built from previous
    /// positions.
    /// </summary>
    public class SteeringInput
    {
        #region FIELDS

        public double Distance { get; set; }
        public double SteerAngle { get; set; }

        #endregion FIELDS

        #region CONSTRUCTORS

        public SteeringInput()
        {
            this.Distance = 0.0;
            this.SteerAngle = 0.0;
        }

        public SteeringInput(double Distance, double SteeringAngle)
        {
            this.Distance = Distance;
            this.SteerAngle = SteeringAngle;
        }

        #endregion CONSTRUCTORS
    }
}
