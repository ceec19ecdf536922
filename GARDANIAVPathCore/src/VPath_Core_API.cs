using System;
using System.Xml.Linq;
using System.IO;
using System.Collections.ObjectModel;
using GARDANIA.COGO;
using System.Linq;

namespace GARDANIA.VPathCore
{
    public class VehiclePosition
    {
        /// <summary>
        /// VPath vehicle position object
        /// </summary>
        public Collection<UnitPosition> UnitPos;

        /// <summary>
        /// Vehicle P point
        /// </summary>
        public Point P { get; set; }

        /// <summary>
        /// Vehicle P point - Tangent bearing
        /// </summary>
        public double P_Tangent { get; set; }

        /// <summary>
        /// Vehicle prime mover steering angle. 0 indicates straight ahead.
        /// </summary>
        public double SteeringAngle { get; set; }

        /// <summary>
        /// Vehicle BT or P point.
        /// </summary>
        public Point p1 { get; set; }

        /// <summary>
        /// Vehicle KP
        /// </summary>
        public Point p2 { get; set; }

        /// <summary>
        /// Vehicle T
        /// </summary>
        public Point p3 { get; set; }

        /// <summary>
        /// Angle T(BT)
        /// </summary>
        public double a3 { get; set; }

        /// <summary>
        /// Vehicle KP
        /// </summary>
        public Point kp { get; set; }

        public bool UseTrGreaterWrule { get; set; }

        /// <summary>
        /// Vehicle centre of front axle
        /// </summary>
        public Point frontAxleCentre { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public VehiclePosition()
        {
            P = new Point(0.0, 0.0, 0);
            P_Tangent = 0;
            SteeringAngle = 0;
            UnitPos = new Collection<UnitPosition>();
            UseTrGreaterWrule = true;
        }

        /// <summary>
        /// Calculate the vehicle unit points
        /// </summary>
        /// <param name="sideOfPath">1 used for right turns, -1 for left turns or 0 if straight ahead</param>
        /// <param name="v">Vehicle object</param>
        public void Calc_VehiclePoints(int sideOfPath, Vehicle v)
        {
            // RefP stays at the unshifted p1, so the first unit is rotated about p1 even when P1
            // has been moved off it below.
            Point RefP = p1;
            Point P1 = p1;
            // Only 1 and -1 shift the start point. Any other value leaves P1 at p1, the same as
            // straight ahead.
            if (sideOfPath == 0) { P1 = p1; }
            else if (sideOfPath == 1) { P1 = Utility.LocatePoint(P1, v.DT, -SteeringAngle); P1 = Utility.LocatePoint(P1, v.DKP, 0); }
            else if (sideOfPath == -1) { P1 = Utility.LocatePoint(P1, v.DT, Math.PI - SteeringAngle); P1 = Utility.LocatePoint(P1, v.DKP, Math.PI); }
            double angle;
            //For each unit...
            for (int i = 0; i <= UnitPos.Count() - 1; i++)
            {
                //Angle that the unit is skewed about its axle centre.  Angle positive clockwise.
                angle = UnitPos[i].UnitAngle;

                //Points A, B, C, W, TP
                //If Tr is greater than w/2 then use A(BL), B(BR), W(WL, WR), C(CL, CR), TP
                Point A = new Point(); Point B = new Point(); Point C = new Point(); Point D = new Point(); Point TP2 = new Point(); Point TP3 = new Point(); Point WL = new Point(); Point WR = new Point(); Point TP1 = new Point();
                // With the rule on, the front corners use W and the rear corners use the larger of
                // Tr and W. With it off, all four corners use W, giving a plain rectangle.
                if (UseTrGreaterWrule) {
                    A.X = P1.X - v.Units[i].W; A.Y = P1.Y + v.Units[i].FO;
                    B.X = P1.X + v.Units[i].W; B.Y = P1.Y + v.Units[i].FO; ;
                    // When Tr is larger than W, the rear corners are pushed out to Tr so the body
                    // outline covers the wheels. For example, W = 1.25 and Tr = 1.30 put D at P1.X
                    // + 1.30 and C at P1.X - 1.30.
                    D.X = P1.X + (v.Units[i].Tr > v.Units[i].W ? v.Units[i].Tr : v.Units[i].W); D.Y = P1.Y - v.Units[i].LR;
                    C.X = P1.X - (v.Units[i].Tr > v.Units[i].W ? v.Units[i].Tr : v.Units[i].W); C.Y = P1.Y - v.Units[i].LR;
                } else {
                    A.X = P1.X - v.Units[i].W; A.Y = P1.Y + v.Units[i].FO;
                    D.X = P1.X + v.Units[i].W; D.Y = P1.Y - v.Units[i].LR;
                    B = new Point(D.X, A.Y, 0);
                    C = new Point(A.X, D.Y, 0);
                }

                // The wheel points sit at half-width W, LF behind the start point. LF comes from
                // this unit's position, not from the vehicle definition.
                WL.X = P1.X - v.Units[i].W; WL.Y = P1.Y - UnitPos[i].LF;
                WR.X = P1.X + v.Units[i].W; WR.Y = P1.Y - UnitPos[i].LF;
                // Two points lie Tr either side of the centre line, LEF behind, and one lies on
                // the centre line, LT behind.
                TP1.X = P1.X - v.Units[i].Tr; TP1.Y = P1.Y - v.Units[i].LEF;
                TP2.X = P1.X + v.Units[i].Tr; TP2.Y = P1.Y - v.Units[i].LEF;
                TP3.X = P1.X; TP3.Y = P1.Y - v.Units[i].LT;

                //Rotate points
                UnitPos[i].AL = Utility.RotatePoint(RefP, A, angle);
                UnitPos[i].AR = Utility.RotatePoint(RefP, B, angle);
                UnitPos[i].BL = Utility.RotatePoint(RefP, C, angle);
                UnitPos[i].BR = Utility.RotatePoint(RefP, D, angle);
                UnitPos[i].CL = Utility.RotatePoint(RefP, WL, angle);
                UnitPos[i].CR = Utility.RotatePoint(RefP, WR, angle);
                UnitPos[i].WL = Utility.RotatePoint(RefP, TP1, angle);
                UnitPos[i].WR = Utility.RotatePoint(RefP, TP2, angle);
                UnitPos[i].TP = Utility.RotatePoint(RefP, TP3, angle);

                //For the next unit, the C or P point is at the prime movers B or T point
                P1.Y = P1.Y - v.Units[i].LT;
                // The joint point is rotated by this unit's angle only. The next unit's points are
                // then built square to the Y axis from it and rotated by that unit's own angle, so
                // each UnitAngle is applied on its own rather than added to the earlier units'
                // angles.
                P1 = Utility.RotatePoint(RefP, P1, angle);
                // The next unit pivots about this joint, not about p1.
                RefP = P1;
            }
        }

        /// <summary>
        /// The new object gets its own UnitPos collection, so adding or removing units on one does
        /// not change the other.
        /// </summary>
        public VehiclePosition CopyToNew()
        {
            VehiclePosition vp = new VehiclePosition();
            vp.CopyFrom(this);
            return vp;
        }
        /// <summary>
        /// Copy the parameter passed.
        /// </summary>
        private void CopyFrom(VehiclePosition vp)
        {
            this.P = vp.P;
            this.P_Tangent = vp.P_Tangent;
            this.SteeringAngle = vp.SteeringAngle;
            // The collection is rebuilt, and each unit is copied through its own CopyToNew.
            this.UnitPos = new Collection<UnitPosition>();
            foreach (UnitPosition up in vp.UnitPos) this.UnitPos.Add(up.CopyToNew());
            this.p1 = vp.p1;
            this.p2 = vp.p2;
            this.p3 = vp.p3;
            this.a3 = vp.a3;
            this.kp = vp.kp;
            this.frontAxleCentre = vp.frontAxleCentre;
        }
    }

    /// <summary>
    /// This holds one unit's computed outline, wheel and tow points along with its solver state.
    /// Calc_VehiclePoints refills the outline points on each call.
    /// </summary>
    public class UnitPosition
    {
        /// <summary>
        /// Angle of the unit
        /// </summary>
        public double UnitAngle { get; set; }

        /// <summary>
        /// U1 of the unit.
        /// </summary>
        public Point AL { get; set; }

        /// <summary>
        /// U2 of the unit.
        /// </summary>
        public Point AR { get; set; }

        /// <summary>
        /// U3 of the unit.
        /// </summary>
        public Point BL { get; set; }

        /// <summary>
        /// U4 of the unit.
        /// </summary>
        public Point BR { get; set; }

        /// <summary>
        /// W1 of the unit.
        /// </summary>
        public Point CL { get; set; }

        /// <summary>
        /// W2 of the unit.
        /// </summary>
        public Point CR { get; set; }

        /// <summary>
        /// TP1 of the unit.
        /// </summary>
        public Point WL { get; set; }

        /// <summary>
        /// TP2 of the unit.
        /// </summary>
        public Point WR { get; set; }

        /// <summary>
        /// TP3 of the unit.
        /// </summary>
        public Point TP { get; set; }

        /// <summary>
        /// Distance to the centre of the back axle from centre of the front axle
        /// </summary>
        public double LF { get; set; }

        /// <summary>
        /// VRP of the unit.
        /// </summary>
        public Point vrp { get; set; }

        /// <summary>
        /// VCT of the unit.
        /// </summary>
        public Point vct { get; set; }

        /// <summary>
        /// Point the unit joins with the preceeding unit
        /// </summary>
        public Point M { get; set; }

        public double AB1 { get; set; }

        public double AB2 { get; set; }

        public double AB3 { get; set; }

        public double AB4 { get; set; }

        public double FY1 { get; set; }

        public double FY2 { get; set; }

        public double FY3 { get; set; }

        public double FY4 { get; set; }


        /// <summary>
        /// <para>Radius from the units centre of rotation to eh centre of its front axle</para>
        /// </summary>
        public double FTN { get; set; }

        /// <summary>
        /// <para>Distance between the units centre's of rotation</para>
        /// </summary>
        public double FTL { get; set; }

        /// <summary>
        /// <para>The distance from FTL to the Critical point. If its between FTL then the value is negative else positive</para>
        /// </summary>
        public double FTCTP { get; set; }

        public double ResidualMomemt { get; set; }

        public bool MoveStraight { get; set; }

        public bool SmallAngleApprox { get; set; }
        public bool WithinMaxIterations { get; set; }

        public int nIterations { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public UnitPosition()
        {
            UnitAngle = 0;
            AL = new Point(0, 0, 0);
            AR = new Point(0, 0, 0);
            BL = new Point(0, 0, 0);
            BR = new Point(0, 0, 0);
            CL = new Point(0, 0, 0);
            CR = new Point(0, 0, 0);
            WL = new Point(0, 0, 0);
            WR = new Point(0, 0, 0);
            TP = new Point(0, 0, 0);
            LF = 0;
            vrp = new Point(0, 0, 0);
            vct = new Point(0, 0, 0);
            M = new Point(0, 0, 0);
            AB1 = 0;
            AB2 = 0;
            AB3 = 0;
            AB4 = 0;
            FY1 = 0;
            FY2 = 0;
            FY3 = 0;
            FY4 = 0;
            FTN = 0;
            FTL = 0;
            FTCTP = 0;
            ResidualMomemt = 0;
            MoveStraight = false;
            SmallAngleApprox = false;
            WithinMaxIterations = false;
            // A value of -1 marks that no iteration count has been recorded yet.
            nIterations = -1;
        }

        public UnitPosition CopyToNew()
        {
            UnitPosition u = new UnitPosition();
            u.CopyFrom(this);
            return u;
        }

        private void CopyFrom(UnitPosition uPos)
        {
            this.UnitAngle = uPos.UnitAngle;
            this.AL = uPos.AL;
            this.AR = uPos.AR;
            this.BL = uPos.BL;
            this.BR = uPos.BR;
            this.CL = uPos.CL;
            this.CR = uPos.CR;
            this.WL = uPos.WL;
            this.WR = uPos.WR;
            this.TP = uPos.TP;
            this.LF = uPos.LF;
            this.vrp = uPos.vrp;
            this.vct = uPos.vct;
            this.M = uPos.M;
            this.AB1 = uPos.AB1;
            this.AB2 = uPos.AB2;
            this.AB3 = uPos.AB3;
            this.AB4 = uPos.AB4;
            this.FY1 = uPos.FY1;
            this.FY2 = uPos.FY2;
            this.FY3 = uPos.FY3;
            this.FY4 = uPos.FY4;
            this.FTN = uPos.FTN;
            this.FTL = uPos.FTL;
            this.FTCTP = uPos.FTCTP;
            this.ResidualMomemt = uPos.ResidualMomemt;
            this.MoveStraight = uPos.MoveStraight;
            this.SmallAngleApprox = uPos.SmallAngleApprox;
            this.WithinMaxIterations = uPos.WithinMaxIterations;
            this.nIterations = uPos.nIterations;
        }
    }

    internal static class Utility
    {
        public static double StrToDbl(string str, double def = 0)
        {
            double value;
            // Parsing uses the current culture. Null, empty or unparsable text returns def.
            if (double.TryParse(str, out value)) { return value; }
            else { return def; }
        }

        public static int StrToInt(string str, int def = 0)
        {
            int value;
            // Null, empty, unparsable or out-of-range text returns def.
            if (int.TryParse(str, out value)) { return value; }
            else { return def; }
        }

        public static void ConvertStrToPoint(string CommaSeparatedXYZ, ref double x, ref double y, ref double z)
        {
            
            // Any failure, such as null text, fewer than three values or a bad number, sets all
            // three outputs to zero. Values already parsed on that call are not kept.
            try
            {
                char[] delimiters = new char[] { ',' };
                string[] vals = CommaSeparatedXYZ.Split(delimiters);
                // Double.Parse uses the current culture. Where the decimal separator is a comma,
                // values split here on commas will not parse as intended.
                x = Double.Parse(vals[0]);
                y = Double.Parse(vals[1]);
                z = Double.Parse(vals[2]);
            }
            catch
            {
                x = 0; y = 0; z = 0;
            }
        }

        /// <summary>
        /// Calc distance between points
        /// </summary>
        /// <param name="p1">First Point</param>
        /// <param name="p2">Second pointz</param>
        /// <returns>Distance in whatever units the co-ordinates are in</returns>
        public static double Calc_Distance(Point p1, Point p2)
        {
            // Z is included, so points at different heights give a 3D distance, not a plan
            // distance.
            return Math.Sqrt(Math.Pow(Math.Abs(p1.X - p2.X), 2) + Math.Pow(Math.Abs(p1.Y - p2.Y), 2) + Math.Pow(Math.Abs(p1.Z - p2.Z), 2));
        }

        /// <summary>
        /// Convert degrees into Radians
        /// </summary>
        /// <param name="d">Degrees</param>
        public static double Degrees2Radians(double d)
        {
            return COGOConvert.DecimalDegrees2Radians(d);
        }

        public static double Radians2Degrees(double a)
        {
            return COGOConvert.Radians2DecimalDegrees(a);
        }

        public static double AngleToBearing(double a)
        {
            return COGOConvert.AngleToBearing(a);
        }
        public static double BearingToAngle(double a)
        {
            return COGOConvert.BearingToAngle(a);
        }

        public static Point RotatePoint(Point c, Point p, double angle)
        {
            Point p1 = new Point();
            // The angle is turned into a bearing before the rotation command. Callers pass angles,
            // not bearings.
            double inBearing = COGOConvert.AngleToBearing(angle);
            GARDANIA.COGO.Cmds.RotatePoint(p.X, p.Y, c.X, c.Y, inBearing, ref p1.X, ref p1.Y, false);
            return p1;
        }

        /// <summary>
        /// This returns true when the lines could not be intersected, including when the command
        /// throws. In that case p is left at its default.
        /// </summary>
        public static bool LineIntersect(Point p1, double a1, Point p2, double a2, out Point p)
        {
            p = new Point();
            double b1 = COGOConvert.AngleToBearing(a1);
            double b2 = COGOConvert.AngleToBearing(a2);
            double d1 = 0; double d2 = 0; bool fail = false;
            try
            {
                GARDANIA.COGO.Cmds.BearingIntersect(p1.X, p1.Y, b1, p2.X, p2.Y, b2, ref p.X, ref p.Y, ref d1, ref d2, ref fail);
            }
            catch (Exception)
            {
                fail = true;
            }
            // True means failure.
            return fail;
        }

        public static double LineAngle(Point p1, Point p2)
        {
            // The result is an angle, not a bearing, kept within 0 to 2π.
            return Utility.NormaliseAngle(COGOConvert.BearingToAngle(Cmds.PointsBearingRadians(p1.X, p1.Y, p2.X, p2.Y)), 0, Math.PI * 2);
        }

        public static Point LocatePoint(Point p, double dist, double angle)
        {
            Point p1 = new Point();
            double inBearing = COGOConvert.AngleToBearing(angle);
            GARDANIA.COGO.Cmds.LocateBearing(p.X, p.Y, dist, inBearing, ref p1.X, ref p1.Y);
            return p1;
        }

        public static int SideOfLine(Point p1, Point p2, Point p3, double tolerance = 0.00000001)
        {
            //Left = -1, Inline = 0, Right = 1
            double d = Cmds.isLeft(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
            // A positive isLeft value means p3 is left of the line p1 to p2, which maps to -1;
            // within the tolerance of zero it is in line.
            if (d > tolerance) return -1;
            else if (d >= -tolerance) return 0;
            else return 1;
        }

        public static double NormaliseAngle(double angle, double minValue, double maxValue)
        {
            double my_Angle = angle;
            // If the two limits span less than a full turn by the sum of their absolute values,
            // the range falls back to 0 to 2π. So (-π, π) is kept, but (0, π) becomes (0, 2π).
            if ((Math.Abs(maxValue) + Math.Abs(minValue)) < (Math.PI * 2)) { minValue = 0; maxValue = (Math.PI * 2); }

            // For example, -0.5 with limits 0 to 2π becomes 5.783. A NaN angle passes through both
            // loops unchanged.
            while (my_Angle < minValue)
            {
                my_Angle += (Math.PI * 2);
            };
            while (my_Angle > maxValue)
            {
                my_Angle -= (Math.PI * 2);
            };
            return my_Angle;
        }

        public static double Sin(double a)
        {
            return Math.Sin(a);
        }

        public static double Cos(double a)
        {
            return Math.Cos(a);
        }
    }

    public class VehicleList
    {
        /// <summary>
        /// A collection of vehicles
        /// </summary>
        public Collection<Vehicle> Vehicles;

        /// <summary>
        /// Constructor
        /// </summary>
        public VehicleList()
        {
            Vehicles = new Collection<Vehicle>();
        }

        public VehicleList(string inFile)
        {
            Vehicles = new Collection<Vehicle>();
            Load(inFile);
        }

        /// <summary>
        /// Load vehicle file.
        /// </summary>
        public void Load(string inFile)
        {
            char[] charSeparators = new char[] { ' ' };
            string tempStr = "";

            // The file is read line by line without loading it all at once. Blank lines, lines
            // starting with * and END-OF-VEHICLES are skipped.
            foreach (string str in File.ReadLines(inFile))
            {
                string[] vals = str.Trim().Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

                // Any other line starts a new vehicle named by the trimmed text. The exception is
                // when a unit line is waiting for its continuation.
                if ((str.Trim() != "") && (!str.Trim().StartsWith("*")) && (str.Trim().ToUpper() != "END-OF-VEHICLES"))
                {
                    if (str.Trim().ToUpper().StartsWith("VEHICLE/IDENT"))
                    {
                        // This strips the 13-character VEHICLE/IDENT prefix. It relies on a
                        // vehicle name line coming first, since Last throws on an empty list.
                        Vehicles.Last().Description = str.Trim().Substring(13);
                    }
                    else if (str.Trim().ToUpper().StartsWith("VEHICLE/TYPE"))
                    {
                        // This strips the 12-character VEHICLE/TYPE prefix and hands the rest to
                        // the last vehicle.
                        Vehicles.Last().Add(str.Trim().Substring(12));
                    }
                    else if (str.Trim().ToUpper().StartsWith("VEHICLE/UNIT"))
                    {
                        // A unit line with fewer than 19 space-separated tokens is held back, and
                        // the next non-keyword line is treated as its continuation.
                        if (vals.Count() < 19) { tempStr = str; continue; }
                        else
                        {
                            Vehicles.Last().Units.Add(new VehicleUnit(str.Trim().Substring(12)));
                            tempStr = "";
                        }
                    }
                    else
                    {
                        if (tempStr == "")
                        {
                            Vehicles.Add(new Vehicle());
                            Vehicles.Last().Name = str.Trim();
                        }
                        else
                        {
                            // The continuation is joined to the held line with a space between.
                            tempStr = tempStr + " " + str;
                            // Both held and joined lines still begin with the 12-character
                            // VEHICLE/UNIT prefix, which is removed here.
                            Vehicles.Last().Units.Add(new VehicleUnit(tempStr.Trim().Substring(12)));
                            tempStr = "";
                        }
                    }
                }
            }
        }
    }
}
