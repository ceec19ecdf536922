/*
 * Simulates a multi-unit vehicle along a route and reports the result. Either GenerateSweptPath
 * overload rebuilds VehPos from scratch: it moves the vehicle from a start position, by target
 * points through Veh.MoveToPoint or by distance-and-angle steps through Veh.MoveByDist, then
 * computes every position's outline points with the SideOfPath it stores. Alternatively
 * InitialiseMoveByDistance seeds one position and each MoveByDistance call appends the next. Veh,
 * VehPos and SideOfPath are the state the methods share. The finished VehPos is written as a
 * fixed-width text report, a point list, or XML built by Draw.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Text;

namespace GARDANIA.VPathCore
{
    public class SweptPath
    {
        #region FIELDS

        // PROPERTIES
        public int SideOfPath { set; get; }   // 1=LFS, -1=RFS

        // Objects
        public Vehicle Veh;
        /// <summary>
        /// After a generate call this holds one entry per steering point, or per input; its entries
        /// are what Calc_VehiclePoints, the text writers and Draw read.
        /// </summary>
        public Collection<VehiclePosition> VehPos;

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// VehPos starts empty, so calling MoveByDistance before InitialiseMoveByDistance or a
        /// generate call fails at VehPos.Last().
        /// </summary>
        public SweptPath(int sideOfPath = 1)
        {
            SideOfPath = sideOfPath;
            // Every method takes the unit count from Veh.Units, so Veh should hold the intended
            // vehicle before a generate or initialise call; changing it afterwards leaves VehPos
            // entries sized for the old one.
            Veh = new Vehicle();
            VehPos = new Collection<VehiclePosition>();
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Works on a copy of the caller's collection with the last steering point repeated, so
        /// the caller's list is left as it was.
        /// </summary>
        public void GenerateSweptPath(Collection<SteeringPoint> steeringPoints, int sideOfPath, double mu = 0.3, double vehStartAngle = double.NaN)
        {
            // This subroutine uses the <Vehicle.MoveToPoint> method to calculate the VehiclePosition for a given
            // list of SteeringPoints.
            // If vehStartAngle is not defined, the initial tangent angle of the first steering point is used.
            // The result is effectively a list of VehiclePosition points.

            this.VehPos = new Collection<VehiclePosition>();
            // newVehPos is the position being moved from; previousVehPos receives the position
            // each move returns.
            VehiclePosition newVehPos = new VehiclePosition();
            VehiclePosition previousVehPos = new VehiclePosition();
            // An empty steeringPoints throws InvalidOperationException at Last() on the next line,
            // after VehPos has already been reset.
            steeringPoints = new Collection<SteeringPoint>(steeringPoints.ToList());
            // The repeated last point adds one extra move, so the final real position is also
            // passed by ref to MoveToPoint. The Remove after the loop drops that extra move's
            // result. With points A, B, C the list ends as the start at A and the positions
            // reached at B and C: three entries.
            steeringPoints.Add(steeringPoints.Last());
            int i1 = 0;
            bool beginning = true;

            // loop for each steering point
            foreach (SteeringPoint s in steeringPoints)
            {
                if (beginning == true)
                {
                    // first entry - initial position set by the given steering point
                    newVehPos.P = s.P;
                    newVehPos.p1 = s.P;
                    newVehPos.P_Tangent = s.P_Tangent;
                    newVehPos.SteeringAngle = 0.0;
                    i1 = 0;
                    // One UnitPosition per vehicle unit, all at the same start angle; Draw and the
                    // writers index these in step with Veh.Units.
                    while (i1 <= Veh.Units.Count() - 1)
                    {
                        UnitPosition unitPos = new UnitPosition();
                        // double.IsNaN is needed here because NaN never compares equal to itself.
                        if (double.IsNaN(vehStartAngle))
                        {
                            unitPos.UnitAngle = s.P_Tangent;
                        }
                        else
                        {
                            unitPos.UnitAngle = vehStartAngle;
                        }
                        newVehPos.UnitPos.Add(unitPos);
                        i1++;
                    }
                    this.VehPos.Add(newVehPos);
                    beginning = false;
                }
                else
                {
                    // move to this specified steering point
                    previousVehPos = Veh.MoveToPoint(ref newVehPos, s, sideOfPath, mu);
                    // The last list entry is the position just moved from. Replacing it with
                    // newVehPos stores whatever MoveToPoint left in that ref argument, and the
                    // move's result is then appended as the next start.
                    this.VehPos.Remove(this.VehPos.Last());
                    this.VehPos.Add(newVehPos);
                    this.VehPos.Add(previousVehPos);
                    // The next iteration removes previousVehPos from the list and stores this copy
                    // in its place, after the move has worked on it.
                    newVehPos = previousVehPos.CopyToNew();
                }
            }

            // Drops the result of the extra move to the repeated last point.
            this.VehPos.Remove(this.VehPos.Last());
            // SideOfPath must be set before Calc_VehiclePoints, which reads the property rather
            // than the argument.
            SideOfPath = sideOfPath;
            Calc_VehiclePoints();
        }

        /// <summary>
        /// An empty steeringInputs never enters the loop, and the Remove after it throws at Last().
        /// vehStartPoint defaults to (0, 0, 0) and vehStartAngle to 0, both applied to every unit.
        /// </summary>
        public void GenerateSweptPath(Collection<SteeringInput> steeringInputs, int sideOfPath, double mu = 0.3, Point vehStartPoint = default(Point), double vehStartAngle = 0.0)
        {
            // This subroutine uses the <Vehicle.MoveByDist> method to calculate the VehiclePosition for a given
            // list of SteeringInputs. The given localStart is used as the initial vehicle reference point coordinates.  The result
            // is effectively a list of VehiclePosition points.

            this.VehPos = new Collection<VehiclePosition>();
            VehiclePosition newVehPos = new VehiclePosition();
            VehiclePosition previousVehPos = new VehiclePosition();
            int i1 = 0;
            bool beginning = true;

            // loop for each steering input
            foreach (SteeringInput s in steeringInputs)
            {
                // The first input sets up the start and, with no else, falls through to the move
                // below, so it is also applied as a move.
                if (beginning == true)
                {
                    // first entry - initial position
                    newVehPos.P = vehStartPoint;
                    newVehPos.p1 = vehStartPoint;
                    newVehPos.SteeringAngle = 0.0;
                    i1 = 0;
                    // One UnitPosition per unit, all at vehStartAngle, as in the point overload.
                    while (i1 <= Veh.Units.Count() - 1)
                    {
                        UnitPosition unitPos = new UnitPosition();
                        unitPos.UnitAngle = vehStartAngle;
                        newVehPos.UnitPos.Add(unitPos);
                        i1++;
                    }
                    this.VehPos.Add(newVehPos);
                    beginning = false;
                }
                // move the given distance at the specified steering angle
                previousVehPos = Veh.MoveByDist(ref newVehPos, s, sideOfPath, mu);
                // This is the same replace-and-append step as the point overload: the last entry
                // becomes the ref-updated start, and the move's result is appended.
                this.VehPos.Remove(this.VehPos.Last());
                this.VehPos.Add(newVehPos);
                this.VehPos.Add(previousVehPos);
                newVehPos = previousVehPos.CopyToNew();
            }

            // With inputs s1 and s2 the list grows to start, after s1, after s2, and this Remove
            // leaves start and after s1. So n inputs keep n positions: the start and the outcomes
            // of the first n-1 moves.
            this.VehPos.Remove(this.VehPos.Last());
            SideOfPath = sideOfPath;
            Calc_VehiclePoints();
        }

        /// <summary>
        /// Sets up a single start position, with its outline points computed at once, as the entry
        /// MoveByDistance reads through VehPos.Last(). Calling it again discards any earlier
        /// simulation.
        /// </summary>
        public void InitialiseMoveByDistance(int sideOfPath, Point vehStartPoint = default(Point), double vehStartAngle = 0.0)
        {
            // Used for creating a SteerTurn object using repeated calls to the MoveByDistance subroutine.
            this.VehPos = new Collection<VehiclePosition>();
            VehiclePosition newVehPos = new VehiclePosition();
            newVehPos.P = vehStartPoint;
            newVehPos.p1 = vehStartPoint;
            newVehPos.SteeringAngle = 0.0;

            for (int i1 = 0; i1 <= Veh.Units.Count() - 1; i1++)
            {
                UnitPosition unitPos = new UnitPosition();
                unitPos.UnitAngle = vehStartAngle;
                newVehPos.UnitPos.Add(unitPos); 
            }

            // Unlike the generate methods, points are computed for each position as it is made, so
            // VehPos can be drawn or written after every step.
            newVehPos.Calc_VehiclePoints(sideOfPath, Veh);
            this.VehPos.Add(newVehPos);
        }

        /// <summary>
        /// The parameter SideOfPath hides the property of that name, so the property keeps its old
        /// value, and a later Calc_VehiclePoints() uses that value rather than this argument. Each
        /// call keeps its result: after the initialise call and two moves, VehPos holds three
        /// positions.
        /// </summary>
        public void MoveByDistance(double Distance, double SteeringAngle, int SideOfPath, double Coeff)
        {
            // Move the vehicle using the Vehicle.MoveByDist method.
            // Intended for the user to call this method repeatedly to create a simulation.

            // move the given distance at the specified steering angle
            VehiclePosition newVehPos = this.VehPos.Last().CopyToNew();
            VehiclePosition previousVehPos = new VehiclePosition();
            // Distance and angle are wrapped as a SteeringInput so that the same
            // Vehicle.MoveByDist path serves both this and the input overload; the angle is taken
            // in the unit SteeringInput holds.
            SteeringInput s = new SteeringInput();
            s.Distance = Distance;
            s.SteerAngle = SteeringAngle;
            previousVehPos = Veh.MoveByDist(ref newVehPos, s, SideOfPath, Coeff);
            // MoveByDist worked on a copy of the last entry, which now replaces that entry, so the
            // stored start reflects any change made through ref. Both it and the result get
            // outline points straight away.
            this.VehPos.Remove(this.VehPos.Last());
            newVehPos.Calc_VehiclePoints(SideOfPath, Veh);
            this.VehPos.Add(newVehPos);
            previousVehPos.Calc_VehiclePoints(SideOfPath, Veh);
            this.VehPos.Add(previousVehPos);
        }

        /// <summary>
        /// Uses the SideOfPath property, which the generate methods set to the side they ran on.
        /// </summary>
        public void Calc_VehiclePoints()
        {
            // Calculate all the vehicle points, ie the steerTurn path.
            foreach (VehiclePosition v in VehPos)
                v.Calc_VehiclePoints(SideOfPath, Veh);
       }

        /// <summary>
        /// Builds in memory the same report ToTextFile writes: a timestamp, a vehicle line with
        /// unit count and DKP and DT to three decimals, one line per unit, then one fixed-width row
        /// per unit at each position. It differs from ToTextFile in the timestamp, whose custom
        /// format copies its inner spaces literally, and in the DKP and DT formatting.
        /// </summary>
        public StringBuilder SLOutPutToText()
        {
            StringBuilder sb = new StringBuilder();

            string rowMarker = "";
            //                    1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7
            //           1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901
            sb.AppendLine(string.Format("VPath Output - {0:dd / MM / yyyy HH: mm: ss}", DateTime.Now));
            sb.AppendLine("==============================================================================");
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(string.Format("Veh  {0}  {1:0.000}  {2:0.000}", this.Veh.Units.Count(), this.Veh.DKP, this.Veh.DT));

            // The column header line is written once, before the first unit's line, from that
            // unit's ToText_Header.
            for (int i = 0; i <= this.Veh.Units.Count - 1; i++)
            {
                if (i == 0)
                {
                    // add the header information line
                    sb.AppendLine(string.Format("**             {0}", this.Veh.Units[i].ToText_Header()));
                }
                sb.AppendLine(string.Format("Unit_{0}  {1}", i, this.Veh.Units[i].ToText()));
            }

            sb.AppendLine();

            //                    1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7
            //           1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901
            sb.AppendLine("       Index                    Point                       P_Tangent    Unit            VehAngle            SteerAngle              LF           Radius             ResidualMoment       FailMaxI       SmallAng   Straight                    AL                                   AR                                  BL                                   BR                                   CL                                   CR                                    WL                                   WR                                   TP");

            // Rows follow VehPos order, so the Index column is the position's list index.
            for (int i = 0; i <= VehPos.Count() - 1; i++)
            {
                VehiclePosition v = VehPos[i];

                // '>' marks the first unit row of each position and '-' the later units, so a
                // position with three units prints '>', '-', '-'.
                rowMarker = ">";
                for (int i1 = 0; i1 <= v.UnitPos.Count() - 1; i1++)
                {
                    UnitPosition unitPos = v.UnitPos[i1];

                    sb.Append(string.Format("{0}      {1,3:0}", rowMarker, i)); //    Index
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", v.P.X, v.P.Y));   //    Point
                    // The tangent passes through AngleToBearing and the unit angle through
                    // Radians2Degrees, while the steering angle is printed as stored.
                    sb.Append(string.Format("      {0,15:0.000000}", Utility.AngleToBearing(v.P_Tangent)));               //    Tangent
                    sb.Append(string.Format("      {0,2:00}", i1));                                                //    Unit
                    sb.Append(string.Format("      {0,15:0.000000}", Utility.Radians2Degrees(unitPos.UnitAngle)));        //    VehAngle
                    sb.Append(string.Format("      {0,15:0.000000}", v.SteeringAngle));               //    SteerAngle
                    sb.Append(string.Format("      {0,15:0.000000}", unitPos.LF));                                 //    LF
                    // Radius is the straight distance from the unit's vct point to the position
                    // point P.
                    sb.Append(string.Format("      {0,15:0.000000}", Utility.Calc_Distance(unitPos.vct, v.P)));           //    Radius
                    // Residuals below 1e-6 in size print as 0. Sizes above 999999999999999 print
                    // that bound, positive and without width, so -2e15 also becomes
                    // 999999999999999. Others print with six decimals.
                    if (Math.Abs(unitPos.ResidualMomemt) < 0.000001)
                    {
                        sb.Append(string.Format("      {0,15:0}", 0)); //    ResidualMoment
                    }
                    else if (Math.Abs(unitPos.ResidualMomemt) > 999999999999999)
                    {
                        sb.Append(string.Format("      {0:0}", 999999999999999)); //    ResidualMoment
                    }
                    else
                    {
                        sb.Append(string.Format("      {0,15:0.000000}", unitPos.ResidualMomemt)); //    ResidualMoment
                    }
                    // 'Y' is printed when WithinMaxIterations is false, and the iteration count
                    // follows with no space, zero padded to four digits, so 37 iterations gives '
                    // Y(0037)'.
                    if (unitPos.WithinMaxIterations == false)
                    {
                        sb.Append(string.Format("      {0,5}", "Y")); //    FailMaxI
                    }
                    else
                    {
                        sb.Append(string.Format("      {0,5}", "-")); //    FailMaxI
                    }
                    sb.Append(string.Format("({0,4:0000})", unitPos.nIterations)); //    FailMaxI
                    if (unitPos.SmallAngleApprox)
                    {
                        sb.Append(string.Format("      {0,5}", "Y")); //    SmallAng
                    }
                    else
                    {
                        sb.Append(string.Format("      {0,5}", "-")); //    SmallAng
                    }
                    if (unitPos.MoveStraight)
                    {
                        sb.Append(string.Format("      {0,5}", "Y")); //    Straight
                    }
                    else
                    {
                        sb.Append(string.Format("      {0,5}", "-")); //    Straight
                    }
                    // Point pairs follow as X Y in the order AL, AR, BL, BR, CL, CR, WL, WR, TP,
                    // matching the header line.
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.AL.X, unitPos.AL.Y));     //    AL
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.AR.X, unitPos.AR.Y));     //    AR
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.BL.X, unitPos.BL.Y));     //    BL
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.BR.X, unitPos.BR.Y));     //    BR
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.CL.X, unitPos.CL.Y));     //    CL
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.CR.X, unitPos.CR.Y));     //    CR
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.WL.X, unitPos.WL.Y));     //    WL
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.WR.X, unitPos.WR.Y));     //    WR
                    sb.Append(string.Format("      {0,15:0.000000} {1,15:0.000000}", unitPos.TP.X, unitPos.TP.Y));     //    TP
                    sb.AppendLine();
                    rowMarker = "-";
                }
            }

            return sb;
        }

        /// <summary>
        /// Writes the report straight to outFile. The first line creates or overwrites the file,
        /// and each later line reopens it to append. DKP, DT and the timestamp use default ToString
        /// formatting rather than the fixed formats of SLOutPutToText.
        /// </summary>
        public void ToTextFile(string outFile, int sideOfPath)
        {
            string rowMarker = "";
            string line;
            //                    1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7
            //           1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901
            File.WriteAllText(outFile, "VPath Output - " + DateTime.Now.ToString() + Environment.NewLine);
            File.AppendAllText(outFile, "==============================================================================" + Environment.NewLine);
            File.AppendAllText(outFile, Environment.NewLine);
            File.AppendAllText(outFile, Environment.NewLine);
            line = "Veh  " + this.Veh.Units.Count().ToString() + "  " + this.Veh.DKP.ToString() + "  " + this.Veh.DT.ToString();
            File.AppendAllText(outFile, line + Environment.NewLine);
            
            for (int i = 0; i <= this.Veh.Units.Count - 1; i++)
            {
                if (i == 0)
                {
                    // add the header information line
                    line = "**             " + this.Veh.Units[i].ToText_Header();
                    File.AppendAllText(outFile, line + Environment.NewLine);
                }
                line = "Unit_" + i.ToString() + "  " + this.Veh.Units[i].ToText();
                File.AppendAllText(outFile, line + Environment.NewLine);
            }

            File.AppendAllText(outFile, Environment.NewLine);
            //                    1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7         8         9         0         1         2         3         4         5         6         7
            //           1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901
            line = "       Index                    Point                       P_Tangent    Unit            VehAngle            SteerAngle              LF           Radius             ResidualMoment       FailMaxI       SmallAng   Straight                    AL                                   AR                                  BL                                   BR                                   CL                                   CR                                    WL                                   WR                                   TP";
            File.AppendAllText(outFile, line + Environment.NewLine);

            for (int i = 0; i <= VehPos.Count() - 1; i++)
            {
                VehiclePosition v = VehPos[i];

                rowMarker = ">";
                for (int i1 = 0; i1 <= v.UnitPos.Count() - 1; i1++)
                {
                    UnitPosition unitPos = v.UnitPos[i1];

                    // Each row is built as one string and appended once; columns and markers
                    // follow the same rules as SLOutPutToText.
                    line = rowMarker + "      " + String.Format("{0,3:0}", i); //    Index
                    line = line + "      " + string.Format("{0,15:0.000000} {1,15:0.000000}", v.P.X, v.P.Y); //    Point
                    line = line + "      " + String.Format("{0,15:0.000000}", Utility.AngleToBearing(v.P_Tangent));   //    Tangent
                    line = line + "      " + String.Format("{0,2:00}", i1);  //    Unit
                    line = line + "      " + String.Format("{0,15:0.000000}", Utility.Radians2Degrees(unitPos.UnitAngle));    //    VehAngle
                    line = line + "      " + String.Format("{0,15:0.000000}", v.SteeringAngle);   //    SteerAngle
                    line = line + "      " + String.Format("{0,15:0.000000}", unitPos.LF);    //    LF
                    line = line + "      " + String.Format("{0,15:0.000000}", Utility.Calc_Distance(unitPos.vct, v.P));   //    Radius
                    if (Math.Abs(unitPos.ResidualMomemt) < 0.000001)
                    {
                        line = line + "      " + String.Format("{0,15:0}", 0); //    ResidualMoment
                    }
                    else if (Math.Abs(unitPos.ResidualMomemt) > 999999999999999)
                    {
                        line = line + "      " + String.Format("{0:0}", 999999999999999); //    ResidualMoment
                    }
                    else
                    {
                        line = line + "      " + String.Format("{0,15:0.000000}", unitPos.ResidualMomemt); //    ResidualMoment
                    }

                    if (unitPos.WithinMaxIterations == false)
                    {
                        // The empty format after the comma is the same as no format, so the flag
                        // is right-aligned in five characters.
                        line = line + "      " + String.Format("{0,5:}", "Y");    //    FailMaxI
                    }
                    else
                    {
                        line = line + "      " + String.Format("{0,5:}", "-"); //    FailMaxI
                    }
                    line = line + "(" + String.Format("{0,4:0000}", unitPos.nIterations) + ")"; //    FailMaxI
                    if (unitPos.SmallAngleApprox)
                    {
                        line = line + "      " + String.Format("{0,5:}", "Y");    //    SmallAng
                    }
                    else
                    {
                        line = line + "      " + String.Format("{0,5:}", "-"); //    SmallAng
                    }
                    if (unitPos.MoveStraight)
                    {
                        line = line + "      " + String.Format("{0,5:}", "Y");    //    Straight
                    }
                    else
                    {
                        line = line + "      " + String.Format("{0,5:}", "-"); //    Straight
                    }
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.AL.X, unitPos.AL.Y); //    AL
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.AR.X, unitPos.AR.Y); //    AR
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.BL.X, unitPos.BL.Y); //    BL
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.BR.X, unitPos.BR.Y); //    BR
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.CL.X, unitPos.CL.Y); //    CL
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.CR.X, unitPos.CR.Y); //    CR
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.WL.X, unitPos.WL.Y);  //    WL
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.WR.X, unitPos.WR.Y); //    WR
                    line = line + "      " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.TP.X, unitPos.TP.Y); //    TP
                    File.AppendAllText(outFile, line + Environment.NewLine);
                    rowMarker = "-";
                }
            }
        }

        /// <summary>
        /// Only the child elements of Draw's result go into the header wrapper, so Draw's root
        /// element name never reaches the file. The file is overwritten with the document's text,
        /// which XDocument.ToString gives without an XML declaration.
        /// </summary>
        public void ToXML(string filename, int sideOfPath)
        {
            XDocument doc = new XDocument();
            XMLData_12d p = new XMLData_12d();

            // header:
            XElement header = p.WrapHeader(Draw(sideOfPath).Elements());

            // add to doc:
            doc.Add(header);

            // save to disk:
            File.WriteAllText(filename, doc.ToString());
        }

        /// <summary>
        /// Returns three groups under one element: a red string through every position's P; each
        /// unit's outline at every position, plus per-unit strings joining each corner across
        /// positions; and three marker lines per position.
        /// </summary>
        private XElement Draw(int sideOfPath)
        {
            // output to a 12d data file:
            // +++++++++++++++++++++++++++++++++++++++++++++++++++++++
            // plots the following coordinates

            //        ** vertices: localStart = localEnd =  [n]
            //        *S=tp x=   0.000001 y=   0.100814
            //        *S=tp x=   50.046616 y=  99.999144
            //        *S=tp x=   100.000030 y=   0.303891
            //        ** end of vertices= [n]

            XElement ele = new XElement("XXXX");
            XMLData_12d xmlPoint = new XMLData_12d();
            Point p1 = new Point();
            Point p2 = new Point();
            Vertex_Properties verProp = new Vertex_Properties();
            Symbol_Properties symProp = new Symbol_Properties(true);
            XMLData_12d_SuperString tp = new XMLData_12d_SuperString();
            // There is one string per unit for each of eight outline points. The arrays are sized
            // by Veh.Units, so no position may have more UnitPos entries than the vehicle has
            // units.
            XMLData_12d_SuperString[] wl = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] wr = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] bl = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] br = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] al = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] ar = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] cl = new XMLData_12d_SuperString[Veh.Units.Count()];
            XMLData_12d_SuperString[] cr = new XMLData_12d_SuperString[Veh.Units.Count()];

            for (int i = 0; i <= Veh.Units.Count() - 1; i++)
            {
                wl[i] = new XMLData_12d_SuperString();
                wr[i] = new XMLData_12d_SuperString();
                bl[i] = new XMLData_12d_SuperString();
                br[i] = new XMLData_12d_SuperString();
                al[i] = new XMLData_12d_SuperString();
                ar[i] = new XMLData_12d_SuperString();
                cl[i] = new XMLData_12d_SuperString();
                cr[i] = new XMLData_12d_SuperString();
            }

            // Each position adds its own point, from the start position to the last; this
            // requires VehPos to be non-empty, or First() throws.
            p1 = VehPos.First().P;
            foreach (VehiclePosition v in VehPos)
            {
                p2 = v.P;
                // Vertices are added in VehPos order, giving one connected string through the
                // reference points of all positions.
                tp.Add(p2, "", "red", true, verProp, symProp);
                p1 = p2;
            }
            ele.Add(tp.ToXML());

            // Iterate through the VehiclePositions and draw each vehicle.

            int vPos_cnt = 0;  // swept path number
            // vPos_cnt labels each vertex with its position index, so a corner string's vertices
            // read 0, 1, 2 along the path.
            foreach (VehiclePosition v in VehPos)
            {
                int u_cnt = 0;  // unit number
                string colour = null;
                // superCnt2 counts units within this position, so the k-th unit's corners always
                // go into the k-th string of each array, collecting that unit's corner from every
                // position in path order.
                int superCnt2 = 0;

                foreach (UnitPosition UnitPos in v.UnitPos)
                {
                    // Units past index 5 fall back to white, the same as unit 0, so a seven-unit
                    // vehicle draws its first and last units alike.
                    if (u_cnt == 0)
                        colour = "white";
                    else if (u_cnt == 1)
                        colour = "yellow";
                    else if (u_cnt == 2)
                        colour = "blue";
                    else if (u_cnt == 3)
                        colour = "purple";
                    else if (u_cnt == 4)
                        colour = "magenta";
                    else if (u_cnt == 5)
                        colour = "red";
                    else
                        colour = "white";
                    // u_cnt advances after the colour is chosen. The rectangle below joins AL to
                    // AR, AR to BR, BR to BL and BL back to AL; CL, CR, WL and WR appear only in
                    // the corner strings.
                    u_cnt++;

                    // Draw vehicle unit rectangle
                    ele.Add(xmlPoint.ToXML_Line(UnitPos.AL.X, UnitPos.AL.Y, UnitPos.AR.X, UnitPos.AR.Y, colour));
                    ele.Add(xmlPoint.ToXML_Line(UnitPos.AR.X, UnitPos.AR.Y, UnitPos.BR.X, UnitPos.BR.Y, colour));
                    ele.Add(xmlPoint.ToXML_Line(UnitPos.BR.X, UnitPos.BR.Y, UnitPos.BL.X, UnitPos.BL.Y, colour));
                    ele.Add(xmlPoint.ToXML_Line(UnitPos.BL.X, UnitPos.BL.Y, UnitPos.AL.X, UnitPos.AL.Y, colour));

                    // Add rectangle vertices to their respective super string.
                    al[superCnt2].Add(UnitPos.AL, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    ar[superCnt2].Add(UnitPos.AR, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    bl[superCnt2].Add(UnitPos.BL, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    br[superCnt2].Add(UnitPos.BR, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    cl[superCnt2].Add(UnitPos.CL, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    cr[superCnt2].Add(UnitPos.CR, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    wl[superCnt2].Add(UnitPos.WL, vPos_cnt.ToString(), colour, true, verProp, symProp);
                    wr[superCnt2].Add(UnitPos.WR, vPos_cnt.ToString(), colour, true, verProp, symProp);

                    // iterate the super string index
                    superCnt2 += 1;
                }
                vPos_cnt++;
            }

            // Create super strings and add to document.
            for (int i = 0; i <= Veh.Units.Count() - 1; i++)
            {
                // Strings are emitted only after every position is processed, since each holds
                // vertices from all of them; the output groups the eight strings unit by unit.
                ele.Add(wl[i].ToXML());
                ele.Add(wr[i].ToXML());
                ele.Add(bl[i].ToXML());
                ele.Add(br[i].ToXML());
                ele.Add(cl[i].ToXML());
                ele.Add(cr[i].ToXML());
                ele.Add(al[i].ToXML());
                ele.Add(ar[i].ToXML());
            }

            // Now plot some debugging information.
            vPos_cnt = 0;
            // These marker lines read UnitPos[0], so each position needs at least one unit.
            for (int i = 0; i <= this.VehPos.Count - 1; i++)
            {
                int u_cnt = 0;
                p1 = this.VehPos[i].p1;
                p2 = this.VehPos[i].kp;
                // Old kingpin and vehicle reference point coordinates
                p1 = this.VehPos[i].kp;
                p2 = this.VehPos[i].UnitPos[u_cnt].vrp;
                // New vehicle reference point coordinates
                p1 = this.VehPos[i].kp;
                p2 = this.VehPos[i].UnitPos[u_cnt].vct;
                // Line from *new* reference point coordinates to centre of turn.
                p1 = this.VehPos[i].UnitPos[u_cnt].vrp;
                p2 = this.VehPos[i].UnitPos[u_cnt].vct;
                // Line from *old* reference point coordinates to centre of turn.
                p1 = this.VehPos[i].UnitPos[u_cnt].vct;
                p2 = Utility.LocatePoint(p1, 10, Utility.LineAngle(this.VehPos[i].UnitPos[u_cnt].vct, this.VehPos[i].UnitPos[u_cnt].vrp));
                p1 = this.VehPos[i].UnitPos[u_cnt].vct;
                p2 = Utility.LocatePoint(p1, 10, Utility.LineAngle(this.VehPos[i].UnitPos[u_cnt].vct, this.VehPos[i].UnitPos[u_cnt].vrp) + Math.PI);
                // New kingpin coordinates
                p1 = this.VehPos[i].p3;
                // Green: a 10-unit line from p3 at right angles to a3, that is, along a3 plus π/2.
                p2 = Utility.LocatePoint(p1, 10, this.VehPos[i].a3 + Math.PI / 2);
                ele.Add(xmlPoint.ToXML_Line(p1.X, p1.Y, p2.X, p2.Y, "green"));
                // Show axle angle
                p1 = this.VehPos[i].UnitPos[u_cnt].AR;
                // Blue: a 1-unit line from the first unit's AR corner along its UnitAngle.
                p2 = Utility.LocatePoint(p1, 1, this.VehPos[i].UnitPos[u_cnt].UnitAngle);
                ele.Add(xmlPoint.ToXML_Line(p1.X, p1.Y, p2.X, p2.Y, "blue"));
                // Show steering angle
                p2 = Utility.LocatePoint(p1, 1, this.VehPos[i].UnitPos[u_cnt].UnitAngle - this.VehPos[i].SteeringAngle);
                // Red: a line from the same AR corner, 1 unit along UnitAngle minus the position's
                // SteeringAngle.
                ele.Add(xmlPoint.ToXML_Line(p1.X, p1.Y, p2.X, p2.Y, "red"));
                vPos_cnt++;
            }

            return ele;
        }

        /// <summary>
        /// Writes the same header and unit table as ToTextFile, overwriting outFile, then two 'CI
        /// 0.01' lines per position with X and Y to six decimals.
        /// </summary>
        public void ToText_COGO(string outFile, int sideOfPath)
        {
            // Output Swept Path to a COGO text file.

            string line;

            File.WriteAllText(outFile, "VPath Output - " + DateTime.Now.ToString() + Environment.NewLine);
            File.AppendAllText(outFile, "==============================================================================" + Environment.NewLine);
            File.AppendAllText(outFile, Environment.NewLine);
            File.AppendAllText(outFile, Environment.NewLine);
            line = "Veh  " + this.Veh.Units.Count().ToString() + "  " + this.Veh.DKP.ToString() + "  " + this.Veh.DT.ToString();
            File.AppendAllText(outFile, line + Environment.NewLine);
            
            for (int i = 0; i <= this.Veh.Units.Count - 1; i++)
            {
                if (i == 0)
                {
                    // add the header information line
                    line = "**             " + this.Veh.Units[i].ToText_Header();
                    File.AppendAllText(outFile, line + Environment.NewLine);
                }
                line = "Unit_" + i.ToString() + "  " + this.Veh.Units[i].ToText();
                File.AppendAllText(outFile, line + Environment.NewLine);
            }

            File.AppendAllText(outFile, Environment.NewLine);
            // An empty VehPos leaves the file with just the header and unit table.
            foreach (VehiclePosition v in VehPos)
            {
                // Index 1 is the second unit, so a single-unit vehicle throws
                // ArgumentOutOfRangeException at the first position, after the header is already
                // written.
                UnitPosition unitPos = v.UnitPos[1];
                line = "CI 0.01 " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.BL.X, unitPos.BL.Y); //    Point
                File.AppendAllText(outFile, line + Environment.NewLine);
                line = "CI 0.01 " + String.Format("{0,15:0.000000} {1,15:0.000000}", unitPos.BR.X, unitPos.BR.Y); //    Point
                File.AppendAllText(outFile, line + Environment.NewLine);
            }
        }

        #endregion METHODS
    }
}
