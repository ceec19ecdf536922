/*
 * Steps a vehicle made of a lead unit and towed units along a path, and for each unit balances the
 * lateral tyre forces to place its effective rear axle. Each move method visits Units from index
 * 0. For each unit it finds a turn centre on the line square to the unit through its effective
 * axle, turns the unit about that centre, then steps back LT to the hitch to set the next unit's
 * chord. Within a unit, CalcForces and CheckForBalance run repeatedly while the axle distance is
 * adjusted, until the residual moment is small, the small angle formula applies, or the passes run
 * out. The new pose is returned, and diagnostics are written into fromPos, which is passed by ref.
 */
using System;
using System.Linq;
using GARDANIA.Geometry;

namespace GARDANIA.VPathCore
{
    public class Vehicle
    {
        #region "Properties"

        /// <summary>
        /// ToString returns this value, so it is null until it is set.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        //Preffered lateral offset from point 1 to where the vehicle kingpin is - positive when kingpin is on rhs
        public double DKP { get; set; }
        //DT is the preffered lateral distance from points 1 to the hitch connection point - positve when hitch position is on rhs
        public double DT { get; set; }
        //Maximum Steering angle in degrees
        public double MSA { get; set; }

        /// <summary>
        /// Ordered from the lead unit at index 0, with each later unit hitched LT behind the one
        /// before it. The move methods read fromPos.UnitPos[i] for the same index i, so a position
        /// needs one entry per unit. VehicleUnit members are assigned through this collection's
        /// indexer, so the force results stored on a unit stay there between moves and are read
        /// again by the unit ahead of it.
        /// </summary>
        public System.Collections.ObjectModel.Collection<VehicleUnit> Units;

        //if ResidualMoment is below this level - the legth is deemed to be OK 
        public double SMALL_ResidualMoment { get; set; }
        #endregion

        #region "Constructors"
        /// <summary>
        /// With MSA at 0, the steering clamp in MoveToPoint_TyreFixed (which needs MSA &gt; 0) and
        /// the MSA &lt; 0 branch in MoveToPoint_KingPinFixed are both skipped, so steering is not
        /// limited.
        /// </summary>
        public Vehicle()
        {
            DKP = 0;
            DT = 0;
            MSA = 0;
            Units = new System.Collections.ObjectModel.Collection<VehicleUnit>();

            SMALL_ResidualMoment = 0.000001;
        }

        /// <summary>
        /// Reads space separated fields; field 0 is skipped and fields 1 to 3 give DKP, DT and MSA
        /// in degrees, stored in degrees. Fewer than four fields throws. SMALL_ResidualMoment stays
        /// 0 here.
        /// </summary>
        public Vehicle(string str)
        {
            // The text is split on single spaces, so two spaces in a row give an empty field that
            // double.Parse rejects; numbers are parsed with the current culture's format.
            string[] strArray = str.Trim().Split(new char[] { ' ' });
            DKP = double.Parse(strArray[1]);
            DT = double.Parse(strArray[2]);
            MSA = double.Parse(strArray[3]);
            // Starts empty, so units must be added before any move method runs, because each move
            // method loops over Units and reads fromPos.UnitPos at the same index.
            Units = new System.Collections.ObjectModel.Collection<VehicleUnit>();
        }
        #endregion



        /// <summary>
        /// Parses the same line format as the string constructor and overwrites DKP, DT and MSA in
        /// place; Name, Description and SMALL_ResidualMoment keep their values.
        /// </summary>
        public void Add(string str)
        {
            string[] strArray = str.Trim().Split(new char[] { ' ' });
            DKP = double.Parse(strArray[1]);
            DT = double.Parse(strArray[2]);
            MSA = double.Parse(strArray[3]);
            // Units is replaced by a new empty collection, so any units already on the vehicle are
            // dropped by this call.
            Units = new System.Collections.ObjectModel.Collection<VehicleUnit>();
        }

        //Method for moving a Vehicle from one point to another
        //fromPos describes the Vehicle position at the starting point
        //toSP describes the target point and its angle
        //sideOfPath determines if we are moving a vehicle along the path from start to end (sideofpath = 0)
        //                                                      or along the edge of the lane (sideofpath = -1 or sideofpath=1)
        //mu is the co-efficient of friction - used to determin if there is enough cornering force to "balance" - prevent spin.
        public VehiclePosition MoveToPoint(ref VehiclePosition fromPos, SteeringPoint toSP, int sideOfPath, double mu)
        {
            // MoveToPoint always takes the tyre-fixed variant; MoveToPoint_KingPinFixed and
            // MoveToPoint_TyreFixed_old are separate public entry points.
            return MoveToPoint_TyreFixed(ref fromPos, toSP, sideOfPath, mu);
        }

        /// <summary>
        /// Follows the same unit-by-unit scheme as MoveToPoint_TyreFixed, with these differences.
        /// The chord starts at fromPos.P instead of fromPos.p1, and the kingpin point is stored in
        /// fromPos.kp and used for the steering angle. The turn centre is found from p3 rather than
        /// p4, and the new heading is wrapped to 0..2π. After an MSA redo, the pose from MoveByDist
        /// is returned as it stands.
        /// </summary>
        public VehiclePosition MoveToPoint_TyreFixed_old(ref VehiclePosition fromPos, SteeringPoint toSP, int sideOfPath, double mu)
        {
            VehiclePosition newvehiclePos = new VehiclePosition();
            Point fp1 = new Point();
            Point tp1 = new Point();
            Point fp2 = new Point();
            Point tp2 = new Point();
            Point p1 = new Point();
            Point kingPin = new Point();
            Point p3 = new Point();
            Point p4 = new Point();
            Point gdp = new Point();
            double fromHead = 0;
            double tarHead = 0;
            double pp2Dist = 0;
            double newPP1Head = 0;
            double testSteerAngle = 0;
            double fromSteerAngle = 0;
            double uAngle = 0;
            //indexes for iteration loop
            int nInterations = 1000;
            int j = 0;
            bool moveStraight = false;
            bool smallAngleApprox = false;
            // A unit's passes stop once the magnitude of the residual moment is at or below this
            // value.
            double SMALL_ResidualMomemt = 0.000001;
            // When every ABn of the unit is below 0.15 in magnitude, the balance search stops and
            // SmallAngleApproximation supplies the axle distance.
            double SMALL_AB = 0.15;


            double local_LF;
            //starting steering angle and position
            fp1 = fromPos.P;
            tp1 = toSP.P;
            tarHead = fromPos.P_Tangent;
            fromSteerAngle = fromPos.SteeringAngle;
            // This is the lead unit's heading, which places the kingpin and DT offsets before the
            // unit loop reloads uAngle for each unit.
            uAngle = fromPos.UnitPos[0].UnitAngle;

            tp2 = toSP.P;
            fromHead = toSP.P_Tangent;
            // Heading and length of the chord from the start point to the target. Every point on
            // the line through its midpoint p1 at tarHead - π/2 is equally far from both ends, so
            // a turn centre taken on that line gives a circle through both.
            tarHead = Utility.LineAngle(fp1, tp2);
            pp2Dist = Utility.Calc_Distance(fp1, tp2);

            //p1 and p2 are two points defining the target line
            p1 = Utility.LocatePoint(fp1, pp2Dist / 2, tarHead);

            //the following deals with different vehicle movement options regarding what side the tracking point is
            //sideOfPath=0 means move in a direction along the track centreline
            //sideOfPath=? means move in a direction along DT away from centreline

            if (sideOfPath == 0)
            {
                //grap the preffered position of KingPin - move DPK away from 
                kingPin = Utility.LocatePoint(fp1, DKP, uAngle - (Math.PI / 2));
                // On the centreline, the tracking point itself is the reference whose swept angle
                // about the turn centre gives the new heading.
                fp2 = fp1;
            }
            else
            {
                //move DT along unit head - negative or +ve to place this point
                kingPin = Utility.LocatePoint(fp1, DT, uAngle - fromSteerAngle - sideOfPath * Math.PI / 2);
                // Off the centreline, the reference becomes the DT offset point, turned by the
                // current steering angle toward the side given by sideOfPath.
                fp2 = kingPin;
            }
            tp2 = toSP.P;


            // Units are solved front to back; fp2, tp2, p1, tarHead and pp2Dist carry the hitch
            // chord from each unit to the next.
            for (int i = 0; i <= Units.Count() - 1; i++)
            {
                uAngle = fromPos.UnitPos[i].UnitAngle;
                local_LF = Units[i].LEF;
                // This is the step added to local_LF on each pass; when the residual gets worse,
                // the last step is undone and the step is halved and reversed. Example from LEF
                // 5.0 with residual sizes 8, 5, 6: LF goes to 5.1, then 5.2, then back to 5.1 with
                // the step now -0.05.
                double deltaSteer_InRads = 0.1;
                double deltaB;
                double deltaBeta;
                j = 0;
                moveStraight = false;
                smallAngleApprox = false;
                // Starting at MaxValue makes the first pass always count as an improvement, and
                // keeps the loop condition true until a real residual exists.
                double residualMomemt = double.MaxValue;
                double lastResidualMoment = double.MaxValue;
                do
                {
                    // Effective axle point, local_LF behind the reference along the unit's
                    // heading; every change to local_LF moves it and so moves the turn centre
                    // found below.
                    p3 = Utility.LocatePoint(fp2, local_LF, uAngle + Math.PI);
                    if (i == 0)
                    {
                        if (sideOfPath == 0)
                        {
                            p4 = Utility.LocatePoint(fp1, local_LF, uAngle + Math.PI);
                        }
                        else
                        {
                            // Off the centreline, the lead unit's axle point is shifted sideways
                            // by DKP toward the side given by sideOfPath.
                            p4 = Utility.LocatePoint(p3, DKP, uAngle - sideOfPath * Math.PI / 2);
                        }
                    }
                    else
                    {
                        // Towed units carry no offset, so their axle point is p3 itself.
                        p4 = p3;
                    }

                    // A false return gives the turn centre gdp and runs the force balance; a true
                    // return is handled as straight running in the else branch.
                    if (!Utility.LineIntersect(p1, tarHead - Math.PI / 2, p3, uAngle - Math.PI / 2, out gdp))
                    {
                        // The unit turns by the angle the reference sweeps about gdp, from fp2 to
                        // tp2. Example: with a heading of 0 and bearings from gdp of 1.6 to fp2
                        // and 1.5 to tp2, the new heading is -0.1.
                        newPP1Head = uAngle - (Utility.LineAngle(gdp, fp2) - Utility.LineAngle(gdp, tp2));
                        if (i == 0)
                        {
                            // Finds which side of the unit's heading line the centre lies on; the
                            // point 10 ahead only fixes the line's direction, so any positive
                            // distance gives the same sign.
                            double side = Utility.SideOfLine(p4, Utility.LocatePoint(p4, 10, uAngle), gdp);
                            if (side >= 0)
                            {
                                // The steering angle is the unit heading minus the direction
                                // square to the kingpin-to-centre line; the choice of +π/2 or -π/2
                                // follows the side of the turn.
                                testSteerAngle = uAngle - (Utility.LineAngle(kingPin, gdp) + (Math.PI / 2));
                            }
                            else
                            {
                                testSteerAngle = uAngle - (Utility.LineAngle(kingPin, gdp) - (Math.PI / 2));
                            }

                            testSteerAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);
                        }



                        // Distance from the turn centre to the axle point, passed to CalcForces as
                        // R2, which is the divisor in every slip term.
                        deltaB = Utility.Calc_Distance(gdp, p4);


                        if (i < Units.Count() - 1)
                        {
                            // Articulation angle between this unit and the one it tows; the last
                            // unit tows nothing, so it gets 0.
                            deltaBeta = (fromPos.UnitPos[i + 1].UnitAngle - uAngle);
                        }
                        else
                        {
                            deltaBeta = 0;
                        }

                        // By position, the distance lands in CalcForces' R2 parameter and
                        // deltaBeta lands in its deltaB parameter.
                        CalcForces(i, mu, local_LF, deltaB, deltaBeta);

                        lastResidualMoment = residualMomemt;
                        // Both tyre and towing moments are included; the sign and size of the
                        // result drive the LF search below.
                        residualMomemt = CheckForBalance(i, deltaBeta, true, true);
                        //break from the iteration loop is there is already a small angle approx happening
                        if (smallAngleApprox)
                        {
                            // The small angle value was set on the previous pass, and this pass
                            // only recomputed the forces with it; the loop leaves here without
                            // incrementing j.
                            break;
                        }

                        //if small angle approx conditions are already meet - need to recompute new LEF and break the iteration loop
                        if (Math.Abs(Units[i].AB1) < SMALL_AB && Math.Abs(Units[i].AB2) < SMALL_AB && Math.Abs(Units[i].AB3) < SMALL_AB && Math.Abs(Units[i].AB4) < SMALL_AB)
                        {
                            // Once all slip terms are small, local_LF is replaced by the closed
                            // form. The next pass recomputes the forces with it and exits through
                            // the break above, unless the residual already meets the limit at the
                            // loop condition.
                            local_LF = SmallAngleApproximation(Units[i], i, Math.Tan(fromSteerAngle));
                            smallAngleApprox = true;
                        }
                        else
                        {
                            // All four sign combinations of the current and last residual apply
                            // the same rule: keep stepping while the residual's size does not
                            // grow, otherwise undo the step and reverse at half size.
                            if (Math.Abs(residualMomemt) > SMALL_ResidualMomemt)
                            {
                                //need to iterate the process to get a changed LF which gives acceptable balanced with residual momemt / or small angle approx
                                if (residualMomemt > 0)
                                {
                                    if (lastResidualMoment > 0)
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }

                                    }
                                    else
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }
                                    }

                                }
                                else if (lastResidualMoment > 0)
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }

                                }
                                else
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }
                                }



                            }


                        }




                    }
                    else
                    {
                        // Straight running: the heading is unchanged, steering is zero, and the
                        // search for this unit ends at once with j not incremented.
                        newPP1Head = uAngle;
                        testSteerAngle = 0;
                        moveStraight = true;
                        break;
                    }


                } while (j++ <= nInterations && Math.Abs(residualMomemt) > SMALL_ResidualMomemt);

                //assignment code

                if (i == 0)
                {

                    //need to make sure the position you target is centre on back axle if semi like behaviour

                    newvehiclePos.P = tp2;
                    // The heading at the target comes from the steering point itself, wrapped to
                    // 0..2π.
                    newvehiclePos.P_Tangent = Utility.NormaliseAngle(fromHead, 0, 2 * Math.PI);
                    newvehiclePos.SteeringAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);

                    // fromPos records the chord start and the target used for this move.
                    fromPos.p1 = fp1;
                    fromPos.p2 = tp2;

                    // The kingpin point is kept in fromPos.kp; MoveByDist reuses it when
                    // sideOfPath is not 0, and rebuilds it from DT while it is at the origin.
                    fromPos.kp = kingPin;
                    if (sideOfPath == 0)
                    {
                        fp2 = fp1;
                        tp2 = tp1;
                    }
                    else
                    {
                        // Off the centreline, the chord for the next unit is rebuilt from the
                        // offsets rather than taken from the tracking points.
                        fp2 = Utility.LocatePoint(fromPos.kp, DKP, uAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp2, DT, newPP1Head - testSteerAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp2, DKP, newPP1Head - sideOfPath * Math.PI / 2);
                    }
                }
                UnitPosition newUnitPos = new UnitPosition();
                newUnitPos.UnitAngle = Utility.NormaliseAngle(newPP1Head, 0, 2 * Math.PI);
                //store the results of the calc
                newvehiclePos.UnitPos.Add(newUnitPos);
                // Per-unit diagnostics go into the starting position: turn centre, axle point,
                // final LF, slip terms, forces and the search state.
                fromPos.UnitPos[i].vct = gdp;
                fromPos.UnitPos[i].vrp = p3;
                fromPos.UnitPos[i].LF = local_LF;

                fromPos.UnitPos[i].AB1 = Units[i].AB1;
                fromPos.UnitPos[i].AB2 = Units[i].AB2;
                fromPos.UnitPos[i].AB3 = Units[i].AB3;
                fromPos.UnitPos[i].AB4 = Units[i].AB4;
                fromPos.UnitPos[i].FY1 = Units[i].FY1;
                fromPos.UnitPos[i].FY2 = Units[i].FY2;
                fromPos.UnitPos[i].FY3 = Units[i].FY3;
                fromPos.UnitPos[i].FY4 = Units[i].FY4;
                fromPos.UnitPos[i].FTN = Units[i].FTN;
                fromPos.UnitPos[i].FTL = Units[i].FTL;
                fromPos.UnitPos[i].FTCTP = Units[i].FTCTP;
                fromPos.UnitPos[i].ResidualMomemt = residualMomemt;
                fromPos.UnitPos[i].MoveStraight = moveStraight;
                fromPos.UnitPos[i].SmallAngleApprox = smallAngleApprox;
                // j equals the number of passes run when the residual limit ends the loop, one
                // less after a break, and 1002 when the pass limit ends it.
                fromPos.UnitPos[i].nIterations = j;

                // This is false after the pass limit, and also false when balance is first met at
                // the check that moves j from 1000 to 1001.
                if (j <= nInterations)
                {
                    fromPos.UnitPos[i].WithinMaxIterations = true;
                }
                else
                {
                    fromPos.UnitPos[i].WithinMaxIterations = false;
                }


                // Hitch point LT behind the reference on the old heading; tp2 becomes the same
                // point on the new heading, and the pair forms the next unit's chord.
                fp2 = Utility.LocatePoint(fp2, Units[i].LT, uAngle + Math.PI);


                if (moveStraight)
                {
                    // When the unit moves straight, the hitch moves forward by the previous chord
                    // length along the unchanged heading.
                    tp2 = Utility.LocatePoint(fp2, pp2Dist, uAngle);
                }
                else
                {
                    tp2 = Utility.LocatePoint(tp2, Units[i].LT, newPP1Head + Math.PI);
                }



                // Chord heading, length and midpoint for the next unit, built the same way as for
                // the lead unit.
                tarHead = Utility.LineAngle(fp2, tp2);
                pp2Dist = Utility.Calc_Distance(fp2, tp2);
                p1 = Utility.LocatePoint(fp2, pp2Dist / 2, tarHead);

            }//end of units loop
            //Next we want to test the MSA requirement satisfied
            if (MSA > 0)
            {
                // MSA is in degrees and the steering angle is in radians. Example: MSA 30 is 0.524
                // rad, so a steering angle of -0.6 rad triggers a redo at -30 degrees.
                if (Math.Abs(newvehiclePos.SteeringAngle) > Math.Abs(Utility.Degrees2Radians(MSA)))
                {
                    SteeringInput newSI = new SteeringInput();
                    fp1 = fromPos.P;
                    tp1 = toSP.P;
                    // The redo covers the straight-line distance from fromPos.P to the target.
                    newSI.Distance = Utility.Calc_Distance(fp1, tp1);

                    if (newvehiclePos.SteeringAngle >= 0)
                    {
                        newSI.SteerAngle = MSA;
                    }
                    else
                    {
                        newSI.SteerAngle = -MSA;
                    }
                    //call the move by distance with the new steer angle
                    newvehiclePos = MoveByDist(ref fromPos, newSI, sideOfPath, mu);
                }

            }


            return newvehiclePos;
        }


        /// <summary>
        /// This is the variant MoveToPoint uses. The lead unit's chord runs from fromPos.p1, the
        /// point the previous move stored as the new pose's p1, to toSP.P. When units exist, the
        /// returned pose carries P and P_Tangent from toSP, and this also holds after an MSA redo.
        /// </summary>
        public VehiclePosition MoveToPoint_TyreFixed(ref VehiclePosition fromPos, SteeringPoint toSP, int sideOfPath, double mu)
        {
            VehiclePosition newvehiclePos = new VehiclePosition();
            Point fp1 = new Point();
            Point tp1 = new Point();
            Point fp2 = new Point();
            Point tp2 = new Point();
            Point p1 = new Point();
            Point kingPin = new Point();
            Point p3 = new Point();
            Point p4 = new Point();
            Point gdp = new Point();
            double fromSteerAngle = 0;
            double tarHead = 0;
            double pp2Dist = 0;
            double newPP1Head = 0;
            double testSteerAngle = 0;
            double uAngle = 0;

            //indexes for iteration loop
            int nInterations = 1000;
            int j = 0;
            bool moveStraight = false;
            bool smallAngleApprox = false;
            double SMALL_ResidualMomemt = 0.000001;
            double SMALL_AB = 0.15;



            //starting steering angle and position
            fp1 = fromPos.p1;
            // The steering angle is stored in fromSteerAngle, and its tangent feeds the small angle
            // form.
            fromSteerAngle = fromPos.SteeringAngle;
            // Lead unit heading; it places the offsets below before the loop reloads uAngle for
            // each unit.
            uAngle = fromPos.UnitPos[0].UnitAngle;


            tp1 = toSP.P;
            // Example: from (0,0) to (4,0), the chord heading is 0, the length is 4, and p1 is
            // (2,0); the centre line runs through p1 square to the chord, so any centre on it is
            // the same distance from both ends.
            tarHead = Utility.LineAngle(fp1, tp1);
            pp2Dist = Utility.Calc_Distance(fp1, tp1);
            double local_LF;

            //p1 and p2 are two points defining the target line
            p1 = Utility.LocatePoint(fp1, pp2Dist / 2, tarHead);

            //the following deals with different vehicle movement options regarding what side the tracking point is
            //sideOfPath=0 means move in a direction along the track centreline
            //sideOfPath=? means move in a direction along DT away from centreline

            if (sideOfPath == 0)
            {
                //grap the preffered position of KingPin - move DPK away from 
                kingPin = Utility.LocatePoint(fp1, DKP, uAngle - (Math.PI / 2));
                // On the centreline, kingPin is only used later for the offset rebuild; fp2 is the
                // tracking point itself.
                fp2 = fp1;
            }
            else
            {
                //move DT along unit head - negative or +ve to place this point
                kingPin = Utility.LocatePoint(fp1, DT, uAngle - fromSteerAngle - sideOfPath * Math.PI / 2);
                // Off the centreline, the DT point becomes the reference that is swept about the
                // turn centre.
                fp2 = kingPin;
            }
            tp2 = toSP.P;


            // Each unit starts from its own stored heading and its LEF, with the step, the
            // counters and both residuals reset.
            for (int i = 0; i <= Units.Count() - 1; i++)
            {
                uAngle = fromPos.UnitPos[i].UnitAngle;
                local_LF = Units[i].LEF;
                double deltaSteer_InRads = 0.1;
                double deltaB;
                double deltaBeta;
                j = 0;
                moveStraight = false;
                smallAngleApprox = false;
                double residualMomemt = double.MaxValue;
                double lastResidualMoment = double.MaxValue;
                do
                {
                    // Axle point local_LF behind the reference; it is recomputed every pass
                    // because local_LF changes.
                    p3 = Utility.LocatePoint(fp2, local_LF, uAngle + Math.PI);
                    if (i == 0)
                    {
                        if (sideOfPath == 0)
                        {
                            // On the centreline fp2 equals fp1 for the lead unit, so p4 lands on
                            // the same point as p3.
                            p4 = Utility.LocatePoint(fp1, local_LF, uAngle + Math.PI);
                        }
                        else
                        {
                            // Off the centreline, the lead unit's axle point is shifted sideways
                            // by DKP toward the sideOfPath side.
                            p4 = Utility.LocatePoint(p3, DKP, uAngle - sideOfPath * Math.PI / 2);
                        }
                    }
                    else
                    {
                        p4 = p3;
                    }

                    // The unit's lateral line runs through p4, the axle point after any offset;
                    // its meeting point with the chord's centre line is the turn centre gdp.
                    if (!Utility.LineIntersect(p1, tarHead - Math.PI / 2, p4, uAngle - Math.PI / 2, out gdp))
                    {
                        // The new heading is the old one minus the angle swept about gdp from the
                        // reference fp2 to the target tp2.
                        newPP1Head = uAngle - (Utility.LineAngle(gdp, fp2) - Utility.LineAngle(gdp, tp2));
                        if (i == 0)
                        {
                            // Finds which side of the heading line through p4 the centre lies on,
                            // which decides the sign of the quarter turn below.
                            double side = Utility.SideOfLine(p4, Utility.LocatePoint(p4, 10, uAngle), gdp);
                            if (side >= 0)
                            {
                                // The steering angle is measured from fp2 to the centre against
                                // the unit heading; the result is wrapped to -π..π next.
                                testSteerAngle = uAngle - (Utility.LineAngle(fp2, gdp) + (Math.PI / 2));
                            }
                            else
                            {
                                testSteerAngle = uAngle - (Utility.LineAngle(fp2, gdp) - (Math.PI / 2));
                            }

                            testSteerAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);
                        }



                        // Turn radius at the axle point; CalcForces divides each axle's offset
                        // from LF by it to get slip angles.
                        deltaB = Utility.Calc_Distance(gdp, p4);



                        if (i < Units.Count() - 1)
                        {
                            // Articulation angle between this unit and the next, used to turn the
                            // next unit's forces into this unit's frame.
                            deltaBeta = (fromPos.UnitPos[i + 1].UnitAngle - uAngle);
                        }
                        else
                        {
                            deltaBeta = 0;
                        }

                        // Forces are stored on Units[i]; the next unit's FTN and FTL read here are
                        // the values it held after its own last balance.
                        CalcForces(i, mu, local_LF, deltaB, deltaBeta);

                        lastResidualMoment = residualMomemt;
                        // The residual is signed, so the search can tell an overshoot from an
                        // undershoot only by comparing sizes between passes.
                        residualMomemt = CheckForBalance(i, deltaBeta, true, true);
                        //break from the iteration loop is there is already a small angle approx happening
                        if (smallAngleApprox)
                        {
                            // The forces have now been recomputed with the small angle LF, so the
                            // unit is finished.
                            break;
                        }

                        //if small angle approx conditions are already meet - need to recompute new LEF and break the iteration loop
                        if (Math.Abs(Units[i].AB1) < SMALL_AB && Math.Abs(Units[i].AB2) < SMALL_AB && Math.Abs(Units[i].AB3) < SMALL_AB && Math.Abs(Units[i].AB4) < SMALL_AB)
                        {
                            // SmallAngleApproximation uses CLS, CL, FTCTP and LT of the unit;
                            // FTCTP was set by the CalcForces call just above.
                            local_LF = SmallAngleApproximation(Units[i], i, Math.Tan(fromSteerAngle));
                            smallAngleApprox = true;
                        }
                        else
                        {
                            // Only a residual above the limit moves local_LF; a residual within it
                            // ends the loop at the loop condition.
                            if (Math.Abs(residualMomemt) > SMALL_ResidualMomemt)
                            {
                                //need to iterate the process to get a changed LF which gives acceptable balanced with residual momemt / or small angle approx
                                if (residualMomemt > 0)
                                {
                                    if (lastResidualMoment > 0)
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }

                                    }
                                    else
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }
                                    }

                                }
                                else if (lastResidualMoment > 0)
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }

                                }
                                else
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }
                                }



                            }


                        }




                    }
                    else
                    {
                        // Straight running: heading kept, zero steering; gdp keeps whatever value
                        // it last held.
                        newPP1Head = uAngle;
                        testSteerAngle = 0;
                        moveStraight = true;
                        break;
                    }


                } while (j++ <= nInterations && Math.Abs(residualMomemt) > SMALL_ResidualMomemt);

                if (i == 0)
                {
                    //need to make sure the position you target is centre on back axle if semi like behaviour
                    newvehiclePos.P = toSP.P;
                    // The pose takes the target's heading as given, without wrapping it.
                    newvehiclePos.P_Tangent = toSP.P_Tangent;
                    // p1 of the new pose is the target point, which the next call reads as
                    // fromPos.p1 to start its chord.
                    newvehiclePos.p1 = tp2;
                    newvehiclePos.SteeringAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);

                    // fromPos records the chord start and the target used for this move.
                    fromPos.p1 = fp1;
                    fromPos.p2 = tp2;
                    if (sideOfPath == 0)
                    {
                        fp2 = fp1;
                        tp2 = tp1;
                    }
                    else
                    {
                        // Off the centreline, fp2 comes back across by DKP from the kingpin, and
                        // tp2 is moved from the target by DT along the steered direction and then
                        // by DKP along the new heading.
                        fp2 = Utility.LocatePoint(kingPin, DKP, uAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp2, DT, newPP1Head - testSteerAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp2, DKP, newPP1Head - sideOfPath * Math.PI / 2);
                    }
                }
                UnitPosition newUnitPos = new UnitPosition();
                newUnitPos.UnitAngle = Utility.NormaliseAngle(newPP1Head, 0, 2 * Math.PI);
                //store the results of the calc
                newvehiclePos.UnitPos.Add(newUnitPos);
                // Stores the turn centre, the axle point and the final LF in the starting position
                // for this unit.
                fromPos.UnitPos[i].vct = gdp;
                fromPos.UnitPos[i].vrp = p3;
                fromPos.UnitPos[i].LF = local_LF;

                fromPos.UnitPos[i].AB1 = Units[i].AB1;
                fromPos.UnitPos[i].AB2 = Units[i].AB2;
                fromPos.UnitPos[i].AB3 = Units[i].AB3;
                fromPos.UnitPos[i].AB4 = Units[i].AB4;
                fromPos.UnitPos[i].FY1 = Units[i].FY1;
                fromPos.UnitPos[i].FY2 = Units[i].FY2;
                fromPos.UnitPos[i].FY3 = Units[i].FY3;
                fromPos.UnitPos[i].FY4 = Units[i].FY4;
                fromPos.UnitPos[i].FTN = Units[i].FTN;
                fromPos.UnitPos[i].FTL = Units[i].FTL;
                fromPos.UnitPos[i].FTCTP = Units[i].FTCTP;
                fromPos.UnitPos[i].ResidualMomemt = residualMomemt;
                fromPos.UnitPos[i].MoveStraight = moveStraight;
                fromPos.UnitPos[i].SmallAngleApprox = smallAngleApprox;
                // j equals the passes run when the residual limit ends the loop, one less after a
                // break, and 1002 at the pass limit.
                fromPos.UnitPos[i].nIterations = j;

                // False after the pass limit, and also false when balance is first met at the
                // check that moves j past 1000.
                if (j <= nInterations)
                {
                    fromPos.UnitPos[i].WithinMaxIterations = true;
                }
                else
                {
                    fromPos.UnitPos[i].WithinMaxIterations = false;
                }


                // The hitch is LT behind on the old heading; tp2 below is the same point on the
                // new heading.
                fp2 = Utility.LocatePoint(fp2, Units[i].LT, uAngle + Math.PI);


                if (moveStraight)
                {
                    //p3 is already at the position on the drawbar - don't need to keep moving into back of drawbar
                    tp2 = Utility.LocatePoint(fp2, pp2Dist, uAngle);
                }
                else
                {
                    // The target hitch is taken LT back from tp2 along the unit's new heading.
                    tp2 = Utility.LocatePoint(tp2, Units[i].LT, newPP1Head + Math.PI);
                }



                tarHead = Utility.LineAngle(fp2, tp2);
                pp2Dist = Utility.Calc_Distance(fp2, tp2);
                // Midpoint of the next unit's chord; the next unit's turn centre lies on the line
                // through it square to the chord.
                p1 = Utility.LocatePoint(fp2, pp2Dist / 2, tarHead);

            }//end of units loop
            //Next we want to test the MSA requirement satisfied
            if (MSA > 0)
            {
                // MSA is in degrees here, as the string constructors and the program store it, so
                // it is converted on this line.
                if (Math.Abs(newvehiclePos.SteeringAngle) > Math.Abs(Utility.Degrees2Radians(MSA)))

                {
                    // The steering angle exceeded MSA, so this move is redone as a fixed-angle
                    // move at full lock, signed like the solved angle.
                    SteeringInput newSI = new SteeringInput();
                    fp1 = fromPos.P;
                    tp1 = toSP.P;

                    // The distance for the redo is from fromPos.P to the target, while the chord
                    // above started at fromPos.p1.
                    newSI.Distance = Utility.Calc_Distance(fp1, tp1);

                    if (newvehiclePos.SteeringAngle >= 0)
                    {
                        newSI.SteerAngle = MSA;
                    }
                    else
                    {
                        newSI.SteerAngle = -MSA;
                    }
                    //call the move by distance with the new steer angle
                    newvehiclePos = MoveByDist(ref fromPos, newSI, sideOfPath, mu);
                    // MoveByDist sets P to its own end point and rewrites fromPos diagnostics; P
                    // and P_Tangent are reset to the target, while unit headings and steering come
                    // from the clamped move.
                    newvehiclePos.P = toSP.P;
                    newvehiclePos.P_Tangent = toSP.P_Tangent;
                }

            }


            return newvehiclePos;
        }

        /// <summary>
        /// Keeps the point stored as frontAxleCentre from move to move as gdp. The turn centre p4
        /// is where the chord's centre line meets the line square to the unit through the point
        /// local_LF behind gdp. Each unit and its gdp are then turned about p4 by Alpha, computed
        /// from the chord and radius, rather than by the bearing difference the other methods use.
        /// </summary>
        public VehiclePosition MoveToPoint_KingPinFixed(ref VehiclePosition fromPos, SteeringPoint toSP, int sideOfPath, double mu)
        {
            VehiclePosition newvehiclePos = new VehiclePosition();
            Point fp1 = new Point();
            Point tp1 = new Point();
            Point fp2 = new Point();
            Point tp2 = new Point();
            Point p1 = new Point();
            Point p3 = new Point();
            Point p4 = new Point();
            Point gdp = new Point();
            double fromHead = 0;
            double tarHead = 0;
            double pp2Dist = 0;
            double newPP1Head = 0;
            double testSteerAngle = 0;
            double fromSteerAngle = 0;
            double uAngle = 0;
            double Alpha = 0;
            //indexes for iteration loop
            int nInterations = 1000;
            int j = 0;
            bool moveStraight = false;
            bool smallAngleApprox = false;
            double SMALL_ResidualMomemt = 0.000001;
            double SMALL_AB = 0.15;

            //starting steering angle and position
            fp1 = fromPos.P;
            tarHead = fromPos.P_Tangent;
            fromSteerAngle = fromPos.SteeringAngle;
            uAngle = fromPos.UnitPos[0].UnitAngle;
            //main direction is from first given pair of points on path
            tp2 = toSP.P;
            fromHead = toSP.P_Tangent;
            tarHead = Utility.LineAngle(fp1, tp2);
            pp2Dist = Utility.Calc_Distance(fp1, tp2);

            //p1 and p2 are two points defining the target line
            p1 = Utility.LocatePoint(fp1, pp2Dist / 2, tarHead);

            //the following deals with different vehicle movement options regarding what side the tracking point is
            //sideOfPath=0 means move in a direction along the track centreline
            //sideOfPath=? means move in a direction along DT away from centreline

            if (sideOfPath == 0)
            {
                //grap the preffered position of KingPin directly behind the start point
                gdp = fp1;
                // On the centreline, gdp is the start point and fp2 sits DKP to its side; fp2 only
                // feeds the steering angle.
                fp2 = Utility.LocatePoint(gdp, DKP, uAngle - (Math.PI / 2));

            }
            else
            {
                // An all-zero frontAxleCentre is taken as nothing stored yet, so gdp is built from
                // the DT and DKP offsets; otherwise the point stored by the last move is used.
                if (fromPos.frontAxleCentre.X == 0 && fromPos.frontAxleCentre.Y == 0 && fromPos.frontAxleCentre.Z == 0)
                {
                    //move DT along unit head - negative or +ve to place this point
                    fp2 = Utility.LocatePoint(fp1, DT, uAngle - fromSteerAngle - sideOfPath * Math.PI / 2);
                    // DKP is applied toward the opposite quarter turn from DT.
                    gdp = Utility.LocatePoint(fp2, DKP, uAngle + sideOfPath * Math.PI / 2);
                }
                else
                {
                    gdp = fromPos.frontAxleCentre;
                    fp2 = Utility.LocatePoint(gdp, DKP, uAngle - sideOfPath * Math.PI / 2);
                }
            }


            for (int i = 0; i <= Units.Count() - 1; i++)
            {
                uAngle = fromPos.UnitPos[i].UnitAngle;
                double local_LF = Units[i].LEF;
                double deltaSteer_InRads = 0.1;
                double deltaB;
                double deltaBeta;
                j = 0;
                moveStraight = false;
                smallAngleApprox = false;
                double residualMomemt = double.MaxValue;
                double lastResidualMoment = double.MaxValue;
                do
                {
                    // Axle point local_LF behind gdp; in this method p3 is the axle point and p4
                    // receives the turn centre.
                    p3 = Utility.LocatePoint(gdp, local_LF, uAngle + Math.PI);

                    if (!Utility.LineIntersect(p1, tarHead - Math.PI / 2, p3, uAngle - Math.PI / 2, out p4))
                    {
                        // Turn angle from chord length and the distance from the turn centre to
                        // the unit's start point (fp1 for the lead unit, its kingpin gdp for the
                        // others): 2·asin(d / 2r). With d = 4, r = 10, Alpha is about 0.40 rad.
                        Alpha = 2 * Math.Asin(Math.Abs(pp2Dist) / (Utility.Calc_Distance(p4, i == 0 ? fp1 : gdp) * 2));
                        // Alpha takes the sign of pp2Dist. A chord longer than twice the radius
                        // pushes the asin argument above 1, and Alpha becomes NaN.
                        if (pp2Dist < 0)
                        {
                            Alpha = (-1)*Alpha;
                        }
                        // Finds which side of the heading line through p3 the turn centre lies on.
                        double side = Utility.SideOfLine(p3, Utility.LocatePoint(p3, 10, uAngle), p4);
                        if (side >= 0)
                        {

                            // On this side the heading drops by Alpha, and tp1 is gdp turned by
                            // -Alpha about p4; the else branch turns the opposite way.
                            newPP1Head = uAngle - Alpha;
                            tp1 = Utility.LocatePoint(p4, Utility.Calc_Distance(p4, gdp), Utility.LineAngle(p4, gdp) - Alpha);
                            if (i == 0)
                            {
                                // The lead unit's steering angle is measured from fp2 to the turn
                                // centre against the heading.
                                testSteerAngle = uAngle - (Utility.LineAngle(fp2, p4) + (Math.PI / 2));
                                testSteerAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);
                            }
                        }
                        else
                        {
                            newPP1Head = uAngle + Alpha;
                            tp1 = Utility.LocatePoint(p4, Utility.Calc_Distance(p4, gdp), Utility.LineAngle(p4, gdp) + Alpha);
                            if (i == 0)
                            {

                                testSteerAngle = uAngle - (Utility.LineAngle(fp2, p4) - (Math.PI / 2));
                                testSteerAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);
                            }
                        }



                        // Turn radius at the axle point, passed to CalcForces as R2.
                        deltaB = Utility.Calc_Distance(p4, p3);


                        if (i < Units.Count() - 1)
                        {
                            // Articulation angle between this unit and the one it tows.
                            deltaBeta = (fromPos.UnitPos[i + 1].UnitAngle - uAngle);
                        }
                        else
                        {
                            deltaBeta = 0;
                        }

                        // The forces are written to Units[i] and read back by CheckForBalance on
                        // the next line.
                        CalcForces(i, mu, local_LF, deltaB, deltaBeta);

                        lastResidualMoment = residualMomemt;
                        residualMomemt = CheckForBalance(i, deltaBeta, true, true);
                        //break from the iteration loop is there is already a small angle approx happening
                        if (smallAngleApprox)
                        {
                            break;
                        }

                        //if small angle approx conditions are already meet - need to recompute new LEF and break the iteration loop
                        if (Math.Abs(Units[i].AB1) < SMALL_AB && Math.Abs(Units[i].AB2) < SMALL_AB && Math.Abs(Units[i].AB3) < SMALL_AB && Math.Abs(Units[i].AB4) < SMALL_AB)
                        {
                            local_LF = SmallAngleApproximation(Units[i], i, Math.Tan(fromSteerAngle));
                            smallAngleApprox = true;
                        }
                        else
                        {
                            if (Math.Abs(residualMomemt) > SMALL_ResidualMomemt)
                            {
                                //need to iterate the process to get a changed LF which gives acceptable balanced with residual momemt / or small angle approx
                                if (residualMomemt > 0)
                                {
                                    if (lastResidualMoment > 0)
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }

                                    }
                                    else
                                    {
                                        if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                        {
                                            local_LF = local_LF + deltaSteer_InRads;
                                        }
                                        else
                                        {
                                            local_LF = local_LF - deltaSteer_InRads;
                                            deltaSteer_InRads = -deltaSteer_InRads / 2;

                                        }
                                    }

                                }
                                else if (lastResidualMoment > 0)
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }

                                }
                                else
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }
                                }



                            }


                        }




                    }
                    else
                    {
                        newPP1Head = uAngle;
                        testSteerAngle = 0;
                        // Straight running: tp1 is gdp moved ahead along the heading by the chord
                        // length.
                        tp1 = Utility.LocatePoint(gdp, pp2Dist, uAngle);
                        Alpha = 0;
                        moveStraight = true;
                        break;
                    }


                } while (j++ <= nInterations && Math.Abs(residualMomemt) > SMALL_ResidualMomemt);

                // This branch is entered only for the lead unit and only when MSA is negative.
                if (i == 0 && MSA < 0)
                {
                    //test to see if max steer angle has been exceeded - if this is the case - unit BEHAVES like a semi with no control on steer angle between bogies
                    double testMSA;
                    // testMSA keeps MSA's sign, so it is negative whenever this branch runs.
                    testMSA = Utility.Degrees2Radians(MSA);
                    double kaS;
                    double kiS;

                    if (sideOfPath >= 0)
                    {
                        Point op2;
                        // op2 lies 2·DKP across from gdp; one steering angle is a bearing from op2
                        // to the turn centre and the other is testSteerAngle, and sideOfPath
                        // decides which is kiS and which is kaS.
                        op2 = Utility.LocatePoint(gdp, 2 * DKP, uAngle + (Math.PI / 2));
                        kiS = Utility.NormaliseAngle(Utility.LineAngle(op2, p4), -Math.PI, Math.PI);
                        kaS = testSteerAngle;
                    }
                    else
                    {

                        Point op2;
                        op2 = Utility.LocatePoint(gdp, 2 * DKP, uAngle - (Math.PI / 2));
                        kiS = testSteerAngle;
                        kaS = Utility.NormaliseAngle(Utility.LineAngle(op2, p4), -Math.PI, Math.PI);
                    }





                    if (Math.Abs(kiS) > testMSA || Math.Abs(kaS) > testMSA)

                    {
                        // The redo runs on a copy, so MoveByDist's writes land on myVp and not on
                        // fromPos; its lead-unit results are copied into the locals and into
                        // Units[i] so the shared code below stores them.
                        VehiclePosition myVp = fromPos.CopyToNew();
                        VehiclePosition mynewvehiclePos = new VehiclePosition();
                        SteeringInput mySi = new SteeringInput();
                        mySi.Distance = pp2Dist;
                        if (kiS >= 0)
                        {
                            // The sign of the full-lock angle follows kiS.
                            mySi.SteerAngle = MSA;
                        }
                        else
                        {
                            mySi.SteerAngle = -MSA;
                        }
                        mynewvehiclePos = MoveByDist(ref myVp, mySi, sideOfPath, mu);
                        tp2 = mynewvehiclePos.P;
                        tp1 = tp2;
                        fromHead = mynewvehiclePos.P_Tangent;
                        testSteerAngle = mynewvehiclePos.SteeringAngle;
                        newPP1Head = mynewvehiclePos.UnitPos[i].UnitAngle;
                        fp2 = myVp.kp;

                        // p4 becomes the value MoveByDist stored as vct, its turn centre, so the
                        // diagnostics below report it.
                        p4 = myVp.UnitPos[i].vct;
                        local_LF = myVp.UnitPos[i].LF;
                        Units[i].AB1 = myVp.UnitPos[i].AB1;
                        Units[i].AB2 = myVp.UnitPos[i].AB2;
                        Units[i].AB3 = myVp.UnitPos[i].AB3;
                        Units[i].AB4 = myVp.UnitPos[i].AB4;
                        Units[i].FY1 = myVp.UnitPos[i].FY1;
                        Units[i].FY2 = myVp.UnitPos[i].FY2;
                        Units[i].FY3 = myVp.UnitPos[i].FY3;
                        Units[i].FY4 = myVp.UnitPos[i].FY4;
                        Units[i].FTN = myVp.UnitPos[i].FTN;
                        Units[i].FTL = myVp.UnitPos[i].FTL;
                        Units[i].FTCTP = myVp.UnitPos[i].FTCTP;
                        residualMomemt = myVp.UnitPos[i].ResidualMomemt;
                        moveStraight = myVp.UnitPos[i].MoveStraight;
                        smallAngleApprox = myVp.UnitPos[i].SmallAngleApprox;
                        j = myVp.UnitPos[i].nIterations;
                    }
                }
                //assignment code

                if (i == 0)
                {
                    //need to make sure the position you target is centre on back axle if semi like behaviour-which it is!
                    newvehiclePos.P = tp2;
                    newvehiclePos.P_Tangent = Utility.NormaliseAngle(fromHead, 0, 2 * Math.PI);
                    newvehiclePos.SteeringAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);
                    // frontAxleCentre carries the turned gdp to the next move, where a non-zero
                    // sideOfPath picks it up as gdp.
                    newvehiclePos.frontAxleCentre = tp1;

                    // fromPos records the chord start and the end point used for this move.
                    fromPos.p1 = fp1;
                    fromPos.p2 = tp2;
                }
                UnitPosition newUnitPos = new UnitPosition();
                newUnitPos.UnitAngle = Utility.NormaliseAngle(newPP1Head, 0, 2 * Math.PI);
                //store the results of the calc
                newvehiclePos.UnitPos.Add(newUnitPos);
                // In this method vct holds p4, the turn centre; vrp is not written.
                fromPos.UnitPos[i].vct = p4;
                fromPos.UnitPos[i].LF = local_LF;

                fromPos.UnitPos[i].AB1 = Units[i].AB1;
                fromPos.UnitPos[i].AB2 = Units[i].AB2;
                fromPos.UnitPos[i].AB3 = Units[i].AB3;
                fromPos.UnitPos[i].AB4 = Units[i].AB4;
                fromPos.UnitPos[i].FY1 = Units[i].FY1;
                fromPos.UnitPos[i].FY2 = Units[i].FY2;
                fromPos.UnitPos[i].FY3 = Units[i].FY3;
                fromPos.UnitPos[i].FY4 = Units[i].FY4;
                fromPos.UnitPos[i].FTN = Units[i].FTN;
                fromPos.UnitPos[i].FTL = Units[i].FTL;
                fromPos.UnitPos[i].FTCTP = Units[i].FTCTP;
                fromPos.UnitPos[i].ResidualMomemt = residualMomemt;
                fromPos.UnitPos[i].MoveStraight = moveStraight;
                fromPos.UnitPos[i].SmallAngleApprox = smallAngleApprox;
                fromPos.UnitPos[i].nIterations = j;

                if (j <= nInterations)
                {
                    fromPos.UnitPos[i].WithinMaxIterations = true;
                }
                else
                {
                    fromPos.UnitPos[i].WithinMaxIterations = false;
                }


                // gdp and tp1 step back LT along the old and new headings to the next unit's
                // hitch, before and after the move.
                gdp = Utility.LocatePoint(gdp, Units[i].LT, uAngle + Math.PI);
                tp1 = Utility.LocatePoint(tp1, Units[i].LT, newPP1Head + Math.PI);



                tarHead = Utility.LineAngle(gdp, tp1);
                pp2Dist = Utility.Calc_Distance(gdp, tp1);
                // Midpoint of the next unit's chord between its old and new hitch points.
                p1 = Utility.LocatePoint(gdp, pp2Dist / 2, tarHead);

            }//end of units loop


            return newvehiclePos;
        }

        /// <summary>
        /// Moves by a distance at a steering angle given in degrees, instead of moving to a target
        /// point. The lead unit's turn centre is where the steered axle line through the kingpin
        /// point p2 meets the line square to the unit through its axle point, and the unit turns
        /// through the angle whose chord is the distance. Towed units then follow their hitch chord
        /// the way they do in MoveToPoint_TyreFixed. P_Tangent of the returned pose is not set
        /// here.
        /// </summary>
        public VehiclePosition MoveByDist(ref VehiclePosition fromPos, SteeringInput toSI, int sideOfPath, double mu)
        {
            VehiclePosition newvehiclePos = new VehiclePosition();
            Point fp1 = new Point();
            Point tp1 = new Point();
            Point fp2 = new Point();
            Point tp2 = new Point();
            Point p1 = new Point();
            Point p2 = new Point();
            Point p3 = new Point();
            Point p4 = new Point();
            Point gdp = new Point();
            double fromSteerAngle = 0;
            double tarHead = 0;
            double newPP1Head = 0;
            double testSteerAngle = 0;
            double uAngle = 0;
            bool small_AngleApprox = false;
            bool moveStraight = false;

            //indexes for iteration loop
            int nInterations = 1000;
            int j = 0;

            double SMALL_ResidualMomemt = 0.000001;
            double SMALL_AB = 0.15;

            fp1 = fromPos.p1;
            fromSteerAngle = fromPos.SteeringAngle;
            // The input angle is converted to radians once and applied to the lead unit.
            testSteerAngle = Utility.Degrees2Radians(toSI.SteerAngle);
            // c starts as the requested distance and is then reused as each towed unit's chord
            // length.
            double c = toSI.Distance;
            for (int i = 0; i <= Units.Count() - 1; i++)
            {

                uAngle = fromPos.UnitPos[i].UnitAngle;
                // The search starts from LA here, while the MoveToPoint methods start from LEF.
                double local_LF = Units[i].LA;
                double deltaSteer_InRads = 0.1;
                double deltaB;
                double deltaBeta;
                j = 0;
                small_AngleApprox = false;
                moveStraight = false;
                double residualMomemt = double.MaxValue;
                double lastResidualMoment = double.MaxValue;

                do
                {
                    if (i == 0)
                    {
                        if (sideOfPath == 0)
                        {
                            //move do(KP, uAngle-pi/2)
                            p2 = Utility.LocatePoint(fp1, DKP, uAngle - (Math.PI / 2));

                            // On the centreline, p3 and p4 coincide local_LF behind the tracking
                            // point, and fp2 is the tracking point.
                            p3 = Utility.LocatePoint(fp1, local_LF, uAngle + Math.PI);
                            p4 = p3;
                            fp2 = fp1;
                        }
                        else
                        {
                            // A kp at the origin is taken as not yet stored, and the kingpin point
                            // is rebuilt from DT and the current steering angle.
                            if (fromPos.kp.X == 0 && fromPos.kp.Y == 0 && fromPos.kp.Z == 0)
                            {
                                //move DT along unit head - negative or +ve to place this point
                                p2 = Utility.LocatePoint(fp1, DT, uAngle - fromSteerAngle - sideOfPath * Math.PI / 2);
                                p3 = Utility.LocatePoint(p2, local_LF, uAngle + Math.PI);
                                p4 = Utility.LocatePoint(p3, DKP, uAngle - sideOfPath * Math.PI / 2);
                                fp2 = p2;
                            }
                            else
                            {
                                // Otherwise the kingpin point kept in fromPos.kp is reused, and
                                // the axle point is shifted DKP sideways from local_LF behind it.
                                p2 = fromPos.kp;
                                p3 = Utility.LocatePoint(p2, local_LF, uAngle + Math.PI);
                                p4 = Utility.LocatePoint(p3, DKP, uAngle - sideOfPath * Math.PI / 2);
                                fp2 = p2;
                            }
                        }
                        // The steered axle line runs through p2 a quarter turn from the wheel
                        // direction uAngle minus the steering angle. Where it meets the unit's
                        // axle line is the turn centre; a true return is handled as straight
                        // running.
                        if (!Utility.LineIntersect(p2, uAngle - testSteerAngle - (Math.PI / 2), p4, uAngle - (Math.PI / 2), out gdp))
                        {
                            double alpha;
                            // Example: a chord c of 6 at radius 5 from fp1 gives alpha =
                            // 2·asin(0.6) ≈ 1.29 rad; a chord above twice the radius makes the
                            // asin argument exceed 1, and alpha becomes NaN.
                            alpha = 2 * Math.Asin(Math.Abs(c) / (Utility.Calc_Distance(gdp, fp1) * 2));
                            if (c < 0)
                            {
                                alpha = (-1) * alpha;
                            }
                            double side = Utility.SideOfLine(p4, Utility.LocatePoint(p4, 10, uAngle), gdp);
                            if (side >= 0)
                            {
                                // The tracking point and the reference fp2 are both turned about
                                // gdp by the same alpha, so each keeps its distance from the
                                // centre.
                                newPP1Head = uAngle - alpha;
                                tp1 = Utility.LocatePoint(gdp, Utility.Calc_Distance(gdp, fp1), Utility.LineAngle(gdp, fp1) - alpha);
                                tp2 = Utility.LocatePoint(gdp, Utility.Calc_Distance(gdp, fp2), Utility.LineAngle(gdp, fp2) - alpha);
                            }
                            else
                            {
                                newPP1Head = uAngle + alpha;
                                tp1 = Utility.LocatePoint(gdp, Utility.Calc_Distance(gdp, fp1), Utility.LineAngle(gdp, fp1) + alpha);
                                tp2 = Utility.LocatePoint(gdp, Utility.Calc_Distance(gdp, fp2), Utility.LineAngle(gdp, fp2) + alpha);
                            }
                        }
                        else
                        {
                            // no rotation angle is zero
                            newPP1Head = uAngle;
                            // Straight running: both points move c along the unchanged heading and
                            // the search for this unit ends.
                            tp2 = Utility.LocatePoint(fp2, c, uAngle);
                            tp1 = Utility.LocatePoint(fp1, c, uAngle);
                            moveStraight = true;
                            break;
                        }

                    }
                    else
                    {
                        // A towed unit's axle point is local_LF behind its hitch; its turn centre
                        // lies on the centre line of the hitch chord.
                        p3 = Utility.LocatePoint(fp2, local_LF, uAngle + Math.PI);
                        p4 = p3;
                        if (!Utility.LineIntersect(p1, tarHead - (Math.PI / 2), p4, uAngle - (Math.PI / 2), out gdp))
                        {
                            // The heading changes by the angle the hitch sweeps about gdp from fp2
                            // to tp2.
                            newPP1Head = uAngle - (Utility.LineAngle(gdp, fp2) - Utility.LineAngle(gdp, tp2));
                        }
                        else
                        {
                            // no rotation angle is zero
                            newPP1Head = uAngle;
                            tp2 = Utility.LocatePoint(fp2, c, uAngle);
                            tp1 = Utility.LocatePoint(fp1, c, uAngle);
                            moveStraight = true;
                            break;
                        }

                    }



                    // Turn radius at the axle point, passed to CalcForces as R2.
                    deltaB = Utility.Calc_Distance(gdp, p4);


                    if (i < Units.Count() - 1)
                    {
                        // Articulation angle between this unit and the one it tows.
                        deltaBeta = (fromPos.UnitPos[i + 1].UnitAngle - uAngle);
                    }
                    else
                    {
                        deltaBeta = 0;
                    }

                    CalcForces(i, mu, local_LF, deltaB, deltaBeta);

                    lastResidualMoment = residualMomemt;
                    // This is the same two-flag balance the MoveToPoint methods use, with both
                    // tyre and towing moments included.
                    residualMomemt = CheckForBalance(i, deltaBeta, true, true);
                    //break from the iteration loop is there is already a small angle approx happening
                    if (small_AngleApprox)
                    {
                        break;
                    }




                    //if small angle approx conditions are already meet - need to recompute new LEF and break the iteration loop
                    if (Math.Abs(Units[i].AB1) < SMALL_AB && Math.Abs(Units[i].AB2) < SMALL_AB && Math.Abs(Units[i].AB3) < SMALL_AB && Math.Abs(Units[i].AB4) < SMALL_AB)
                    {
                        // Once all slip terms are below 0.15, the closed-form LF replaces the
                        // search, and the next pass ends at the break above.
                        local_LF = SmallAngleApproximation(Units[i], i, Math.Tan(fromSteerAngle));
                        small_AngleApprox = true;
                    }
                    else
                    {
                        // The same step, undo and halve rule as in the MoveToPoint methods moves
                        // local_LF toward a smaller residual.
                        if (Math.Abs(residualMomemt) > SMALL_ResidualMomemt)
                        {
                            //need to iterate the process to get a changed LF which gives acceptable balanced with residual momemt / or small angle approx
                            if (residualMomemt > 0)
                            {
                                if (lastResidualMoment > 0)
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }

                                }
                                else
                                {
                                    if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                    {
                                        local_LF = local_LF + deltaSteer_InRads;
                                    }
                                    else
                                    {
                                        local_LF = local_LF - deltaSteer_InRads;
                                        deltaSteer_InRads = -deltaSteer_InRads / 2;

                                    }
                                }

                            }
                            else if (lastResidualMoment > 0)
                            {
                                if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                {
                                    local_LF = local_LF + deltaSteer_InRads;
                                }
                                else
                                {
                                    local_LF = local_LF - deltaSteer_InRads;
                                    deltaSteer_InRads = -deltaSteer_InRads / 2;

                                }

                            }
                            else
                            {
                                if (Math.Abs(residualMomemt) <= Math.Abs(lastResidualMoment))
                                {
                                    local_LF = local_LF + deltaSteer_InRads;
                                }
                                else
                                {
                                    local_LF = local_LF - deltaSteer_InRads;
                                    deltaSteer_InRads = -deltaSteer_InRads / 2;

                                }
                            }



                        }


                    }







                } while (j++ <= nInterations && Math.Abs(residualMomemt) > SMALL_ResidualMomemt);

                if (i == 0)
                {
                    //need to make sure the position you target is centre on back axle if semi like behaviour

                    newvehiclePos.P = tp1;
                    newvehiclePos.p1 = tp1;
                    newvehiclePos.SteeringAngle = Utility.NormaliseAngle(testSteerAngle, -Math.PI, Math.PI);

                    // fromPos records the start point and the end point of this move.
                    fromPos.p1 = fp1;
                    fromPos.p2 = tp1;
                    if (sideOfPath == 0)
                    {
                        fp2 = fp1;
                        tp2 = tp1;
                    }
                    else
                    {
                        // Off the centreline, the next unit's chord is rebuilt from DKP and DT
                        // offsets around the kingpin and the turned tracking point.
                        fp2 = Utility.LocatePoint(p2, DKP, uAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp1, DT, newPP1Head - testSteerAngle - sideOfPath * Math.PI / 2);
                        tp2 = Utility.LocatePoint(tp2, DKP, newPP1Head - sideOfPath * Math.PI / 2);
                    }
                }

                UnitPosition newUnitPos = new UnitPosition();
                newUnitPos.UnitAngle = Utility.NormaliseAngle(newPP1Head, 0, 2 * Math.PI);
                //store the results of the calc
                newvehiclePos.UnitPos.Add(newUnitPos);
                // Besides the turn centre and p3, M also records the axle point p4 for this unit.
                fromPos.UnitPos[i].vct = gdp;
                fromPos.UnitPos[i].vrp = p3;
                fromPos.UnitPos[i].M = p4;
                fromPos.UnitPos[i].LF = local_LF;

                fromPos.UnitPos[i].AB1 = Units[i].AB1;
                fromPos.UnitPos[i].AB2 = Units[i].AB2;
                fromPos.UnitPos[i].AB3 = Units[i].AB3;
                fromPos.UnitPos[i].AB4 = Units[i].AB4;
                fromPos.UnitPos[i].FY1 = Units[i].FY1;
                fromPos.UnitPos[i].FY2 = Units[i].FY2;
                fromPos.UnitPos[i].FY3 = Units[i].FY3;
                fromPos.UnitPos[i].FY4 = Units[i].FY4;
                fromPos.UnitPos[i].FTN = Units[i].FTN;
                fromPos.UnitPos[i].FTL = Units[i].FTL;
                fromPos.UnitPos[i].FTCTP = Units[i].FTCTP;
                fromPos.UnitPos[i].ResidualMomemt = residualMomemt;
                fromPos.UnitPos[i].MoveStraight = moveStraight;
                fromPos.UnitPos[i].SmallAngleApprox = small_AngleApprox;
                // j equals the passes run when the residual limit ends the loop, one less after a
                // break, and 1002 at the pass limit.
                fromPos.UnitPos[i].nIterations = j;

                if (j <= nInterations)
                {
                    fromPos.UnitPos[i].WithinMaxIterations = true;
                }
                else
                {
                    fromPos.UnitPos[i].WithinMaxIterations = false;
                }

                //need to set up for the next vehicle unit
                fp2 = Utility.LocatePoint(fp2, Units[i].LT, uAngle + Math.PI);
                // The new hitch is LT behind on the turned heading; together with fp2 on the old
                // heading it gives the next unit's chord c and midpoint p1.
                tp2 = Utility.LocatePoint(tp2, Units[i].LT, newPP1Head + Math.PI);
                tarHead = Utility.LineAngle(fp2, tp2);
                c = Utility.Calc_Distance(fp2, tp2);
                p1 = Utility.LocatePoint(fp2, c / 2, tarHead);

            }//end of units loop

            return newvehiclePos;



        }

        /// <summary>
        /// Returns the unit's LEF, the axle distance the MoveToPoint searches start from; an index
        /// outside Units throws ArgumentOutOfRangeException from the collection.
        /// </summary>
        public double GetDist_EffectiveRearAxl(int unitNo)
        {
            return Units[unitNo].LEF;


        }

        //Method for performing force balance calcs for a passed in vehicle unit
        //The forces are based on the following
        //FbarTyre which is derived from Slip angels
        //FbarTyre*deltaB is related to prime mover unit Fz
        //if unitNo is bot the 1st vehicle unit then there are also sideway loads from the hitch
        //unitNo indicated which vehicle unit (Prime mover or trailer) is being analysed
        public void CalcForces(int unitNo, double mu, double LF, double R2, double deltaB)
        {
            // localUnit refers to the stored unit, so every field set below stays on it for
            // CheckForBalance and for the unit ahead.
            VehicleUnit localUnit = Units[unitNo];
            int localAxles = localUnit.N_Axles;
            double alpha = 0;
            // For the last unit, the towing terms are read from a newly made VehicleUnit, because
            // no unit follows it.
            VehicleUnit nextUnit = new VehicleUnit();
            if (unitNo < Units.Count() - 1)
            {
                // The trailer's FTN and FTL are the values left by its own last CalcForces call,
                // which was the previous move, since units are solved front to back.
                nextUnit = Units[unitNo + 1];
            }

            //below are based on an assumption around the Fbar tyre curves in the HSM model
            localUnit.MU = mu;

            //consider the number of axles for each vehicle unit - using the Heavy Steering Model to determin the tyre forces that can be "balanced"
            if (localAxles == 1)
            {
                // Single axle: the slip is atan((LA - LF) / R2). An R2 of 0 gives ±π/2, or NaN
                // when LA equals LF.
                alpha = Math.Atan((localUnit.LA - LF) / R2);
                // AB is the slip angle scaled by the unit's cornering coefficient, and FY is FBAR
                // of that value times ZM.
                localUnit.AB1 = alpha * localUnit.CMZ1;
                localUnit.FY1 = FBAR(alpha * localUnit.CMZ1) * localUnit.ZM1;
                // FTN is the trailer's normal force turned by deltaB into this unit's frame, with
                // this unit's tyre force taken off; FTL turns the trailer's longitudinal force the
                // same way; FTCTP is the turned normal force times LT.
                localUnit.FTN = nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB) - localUnit.FY1;
                localUnit.FTL = nextUnit.FTL * Utility.Cos(deltaB) + nextUnit.FTN * Utility.Sin(deltaB);
                localUnit.FTCTP = (nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT;
            }
            else if (localAxles == 2)
            {
                // Axles sit at LA, LA+DA1, LA+DA1+DA2 and so on from the reference. Axles treated
                // as leading use LF - x and add their FY to FTN, while trailing axles use x - LF
                // and subtract it. Example: LA 3, DA1 1.3, LF 3.65 and R2 10 give both slips
                // atan(0.065) ≈ 0.065.
                alpha = Math.Atan((LF - localUnit.LA) / R2);
                localUnit.AB1 = alpha * localUnit.CMZ1;
                localUnit.FY1 = FBAR(alpha * localUnit.CMZ1) * localUnit.ZM1;

                alpha = Math.Atan((localUnit.LA + localUnit.DA1 - LF) / R2);
                localUnit.AB2 = alpha * localUnit.CMZ2;
                localUnit.FY2 = FBAR(alpha * localUnit.CMZ2) * localUnit.ZM2;

                localUnit.FTN = nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB) + localUnit.FY1 - localUnit.FY2;
                localUnit.FTL = nextUnit.FTL * Utility.Cos(deltaB) + nextUnit.FTN * Utility.Sin(deltaB);
                localUnit.FTCTP = (nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT;
            }
            else if (localAxles == 3)
            {
                // Three axles: the first two count as leading and the third as trailing in both
                // the slip signs and FTN.
                alpha = Math.Atan((LF - localUnit.LA) / R2);
                localUnit.AB1 = alpha * localUnit.CMZ1;
                localUnit.FY1 = FBAR(alpha * localUnit.CMZ1) * localUnit.ZM1;

                alpha = Math.Atan((LF - (localUnit.LA + localUnit.DA1)) / R2);
                localUnit.AB2 = alpha * localUnit.CMZ2;
                localUnit.FY2 = FBAR(alpha * localUnit.CMZ2) * localUnit.ZM2;

                alpha = Math.Atan((localUnit.LA + localUnit.DA1 + localUnit.DA2 - LF) / R2);
                localUnit.AB3 = alpha * localUnit.CMZ3;
                localUnit.FY3 = FBAR(alpha * localUnit.CMZ3) * localUnit.ZM3;

                localUnit.FTN = nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB) + localUnit.FY1 + localUnit.FY2 - localUnit.FY3;
                localUnit.FTL = nextUnit.FTL * Utility.Cos(deltaB) + nextUnit.FTN * Utility.Sin(deltaB);
                localUnit.FTCTP = (nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT;
            }
            else if (localAxles == 4)
            {
                // Four axles: the first two count as leading and the last two as trailing.
                alpha = Math.Atan((LF - localUnit.LA) / R2);
                localUnit.AB1 = alpha * localUnit.CMZ1;
                localUnit.FY1 = FBAR(alpha * localUnit.CMZ1) * localUnit.ZM1;

                alpha = Math.Atan((LF - (localUnit.LA + localUnit.DA1)) / R2);
                localUnit.AB2 = alpha * localUnit.CMZ2;
                localUnit.FY2 = FBAR(alpha * localUnit.CMZ2) * localUnit.ZM2;

                alpha = Math.Atan((localUnit.LA + localUnit.DA1 + localUnit.DA2 - LF) / R2);
                localUnit.AB3 = alpha * localUnit.CMZ3;
                localUnit.FY3 = FBAR(alpha * localUnit.CMZ3) * localUnit.ZM3;

                alpha = Math.Atan((localUnit.LA + localUnit.DA1 + localUnit.DA2 + localUnit.DA3 - LF) / R2);
                localUnit.AB4 = alpha * localUnit.CMZ4;
                localUnit.FY4 = FBAR(alpha * localUnit.CMZ4) * localUnit.ZM4;

                // The towing terms match those of the other axle counts; only the tyre sum
                // differs.
                localUnit.FTN = nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB) + localUnit.FY1 + localUnit.FY2 - localUnit.FY3 - localUnit.FY4;
                localUnit.FTL = nextUnit.FTL * Utility.Cos(deltaB) + nextUnit.FTN * Utility.Sin(deltaB);
                localUnit.FTCTP = (nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT;
            }
        }

        //based on the vehicle unit tyre forces and the towing forces from the next trailer or prime mover - calculated the residal moment
        public double CheckForBalance(int unitNo, double deltaB, bool includeTyreForces, bool includeTowingForces)
        {
            // For the last unit, the towing moment uses a newly made VehicleUnit, because no
            // trailer follows.
            VehicleUnit nextUnit = new VehicleUnit();
            VehicleUnit localUnit = Units[unitNo];
            int localAxles = localUnit.N_Axles;
            double Mfy1 = 0;
            double Mfy2 = 0;
            double Mfy3 = 0;
            double Mfy4 = 0;
            double Mftc = 0;
            double ResiualMoment = 0;

            if (unitNo < Units.Count() - 1)
            {
                nextUnit = Units[unitNo + 1];
            }

            // Each axle's moment is its side force times its distance from the reference. Leading
            // axles count positive and trailing ones negative, matching the signs in CalcForces.
            if (localAxles == 1)
            {
                Mfy1 = localUnit.FY1 * localUnit.LA;
                // For one axle the towing moment is negated, while the other axle counts add it as
                // it is.
                Mftc = -((nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT);
                ResiualMoment = 0;
                if (includeTyreForces)
                {
                    ResiualMoment = Mfy1;

                }
                // Either flag can drop its part; with both false the result is 0.
                if (includeTowingForces)
                {
                    ResiualMoment = ResiualMoment + Mftc;
                }
            }
            else if (localAxles == 2)
            {
                Mfy1 = localUnit.FY1 * localUnit.LA;
                Mfy2 = -(localUnit.FY2 * (localUnit.LA + localUnit.DA1));
                // The towing moment is the trailer's normal force turned by deltaB into this
                // frame, times the hitch distance LT.
                Mftc = ((nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT);

                ResiualMoment = 0;
                if (includeTyreForces)
                {
                    ResiualMoment = Mfy1 + Mfy2;

                }
                if (includeTowingForces)
                {
                    ResiualMoment = ResiualMoment + Mftc;
                }
            }
            else if (localAxles == 3)
            {
                Mfy1 = localUnit.FY1 * localUnit.LA;
                Mfy2 = localUnit.FY2 * (localUnit.LA + localUnit.DA1);
                Mfy3 = -(localUnit.FY3 * (localUnit.LA + localUnit.DA1 + localUnit.DA2));
                Mftc = ((nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT);

                ResiualMoment = 0;
                if (includeTyreForces)
                {
                    ResiualMoment = Mfy1 + Mfy2 + Mfy3;

                }
                if (includeTowingForces)
                {
                    ResiualMoment = ResiualMoment + Mftc;
                }
            }
            else if (localAxles == 4)
            {
                Mfy1 = localUnit.FY1 * localUnit.LA;
                Mfy2 = localUnit.FY2 * (localUnit.LA + localUnit.DA1);
                Mfy3 = -(localUnit.FY3 * (localUnit.LA + localUnit.DA1 + localUnit.DA2));
                Mfy4 = -(localUnit.FY4 * (localUnit.LA + localUnit.DA1 + localUnit.DA2 + localUnit.DA3));
                Mftc = ((nextUnit.FTN * Utility.Cos(deltaB) - nextUnit.FTL * Utility.Sin(deltaB)) * localUnit.LT);

                ResiualMoment = 0;
                if (includeTyreForces)
                {
                    ResiualMoment = Mfy1 + Mfy2 + Mfy3 + Mfy4;

                }
                if (includeTowingForces)
                {
                    ResiualMoment = ResiualMoment + Mftc;
                }
            }
            // Axle counts other than 1 to 4 return 0, which already meets the 1e-6 limit, so the
            // calling search stops after that pass.
            return ResiualMoment;
            
        }

        public double SmallAngleApproximation(VehicleUnit vu, int unitNo, double TA)
        {
            // Example: CLS 20, CL 4 and FTCTP 0 give 5; with FTCTP 2 and LT 1 the result is (20 +
            // 2) / (4 + 2) ≈ 3.67. A zero denominator gives infinity or NaN instead of throwing.
            return (vu.CLS + (vu.FTCTP * vu.LT * vu.LT)) / (vu.CL + (vu.FTCTP * vu.LT));
        }
        //Method that has been provided in papers describing the "Heavy Segering Model" for work out the lateral tyre forces
        private double FBAR(double a)
        {
            // Clamps the normalised tyre force at 1 (or -1) once the argument reaches 3 (or -3);
            // between them it follows a - a|a|/3 + a³/27, which is also ±1 at ±3, so the curve
            // joins the flat parts without a jump. Example: a = 1.5 gives 1.5 - 0.75 + 0.125 =
            // 0.875.
            double fBar = a < 0 ? -1 : 1;
            // At a = 0 the starting value of 1 is replaced by 0, so zero slip gives zero force.
            if (Math.Abs(a) < 3)
            {
                fBar = a - a * Math.Abs(a) / 3 + a * a * a / 27;
            }
            return fBar;
        }

        public override string ToString()
        {
            // Lists and bindings that call ToString show the vehicle by Name, which is null until
            // set.
            return Name;
        }
    }

}
