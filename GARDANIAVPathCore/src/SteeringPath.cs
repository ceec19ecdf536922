/*
 * Holds a route in two forms: located points with tangent angles, and distance-and-angle steps,
 * matching the inputs of the two SweptPath.GenerateSweptPath overloads. The lists are filled from
 * space-separated text files, which append rather than replace, or rebuilt from an earlier
 * simulation's positions.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace GARDANIA.VPathCore
{
    public class SteeringPath
    {
        #region FIELDS

        public Collection<SteeringPoint> SteeringPoints;
        public Collection<SteeringInput> SteeringInputs;

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// NEW with no input parameters
        /// </summary>
        public SteeringPath()
        {
            this.SteeringPoints = new Collection<SteeringPoint>();
            this.SteeringInputs = new Collection<SteeringInput>();
        }

        /// <summary>
        /// NEW with previous vehicle simulation postitions
        /// </summary>
        public SteeringPath(Collection<VehiclePosition> vehPos)
        {
            this.SteeringPoints = new Collection<SteeringPoint>();
            this.SteeringInputs = new Collection<SteeringInput>();

            // n positions give n points and n-1 inputs: index 0 adds only a point, and each later
            // index adds both.
            for (int i = 0; i <= vehPos.Count() - 1; i++)
            {
                SteeringPoint newSteeringPoint = new SteeringPoint();
                newSteeringPoint.P = vehPos[i].p1;
                newSteeringPoint.P_Tangent = vehPos[i].P_Tangent;
                this.SteeringPoints.Add(newSteeringPoint);

                if (i > 0)
                {
                    SteeringInput newSteeringInput = new SteeringInput();
                    // The step length is measured between p1 and p2 of the previous position.
                    newSteeringInput.Distance = Utility.Calc_Distance(vehPos[i - 1].p1, vehPos[i - 1].p2);
                    // The stored steering angle is converted to degrees here, the unit
                    // Load_SteeringInputs also stores.
                    newSteeringInput.SteerAngle = Utility.Radians2Degrees(vehPos[i].SteeringAngle);
                    this.SteeringInputs.Add(newSteeringInput);
                }
            }
        }

        #endregion CONSTRUCTORS

        #region METHODS

        public void Load_SteeringPoints(string inFile)
        {
            char[] delimiterChars = { ' ' };
            Point p = new Point();

            // Blank lines and lines starting with '*' are skipped; double.Parse uses the current
            // culture, and a malformed or short line throws with the earlier lines already added.
            foreach (string s in File.ReadLines(inFile))
            {
                if (s.Trim() != "" && s.Trim().StartsWith("*") == false)
                {
                    SteeringPoint newSteeringPoint = new SteeringPoint();
                    string[] inBits = s.Trim().Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    p.X = double.Parse(inBits[0]);
                    p.Y = double.Parse(inBits[1]);
                    newSteeringPoint.P = new Point(p.X, p.Y, 0);
                    // Columns 1 and 2 give X and Y with Z set to 0; column 5 is a bearing in
                    // degrees, turned to radians and passed through BearingToAngle; columns 3 and
                    // 4 are not read.
                    newSteeringPoint.P_Tangent = Utility.BearingToAngle(Utility.Degrees2Radians(double.Parse(inBits[4])));
                    this.SteeringPoints.Add(newSteeringPoint);
                }
            }
        }

        public void Load_SteeringInputs(string inFile)
        {
            char[] delimiterChars = { ' ' };

            foreach (string s in File.ReadLines(inFile))
            {
                if (s.Trim() != "" && s.Trim().StartsWith("*") == false)
                {
                    SteeringInput newSteeringInput = new SteeringInput();
                    string[] inBits = s.Trim().Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    // Distance is the product of the first two columns, e.g. '4 2.5 -10' gives
                    // 10.0 at -10; the angle stays in degrees as read.
                    newSteeringInput.Distance = (double.Parse(inBits[0]) * double.Parse(inBits[1]));
                    newSteeringInput.SteerAngle = double.Parse(inBits[2]);
                    this.SteeringInputs.Add(newSteeringInput);
                }
            }
        }

        #endregion
    }
}
