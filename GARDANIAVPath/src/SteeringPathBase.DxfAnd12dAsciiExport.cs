using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;
using GARDANIA.VPath.Utilities;
using GARDANIA.VPath.Vehicles;
using GARDANIA.VPathCore;

namespace GARDANIA.VPath
{
    public abstract partial class SteeringPathBase
    {
        // Private Methods
        private List<TMRACADPolyline> DXFVPAllPointsStrings(double TranslateX, double TranslateY)
        {
            List<TMRACADPolyline> retList = new List<TMRACADPolyline>();

            // Labels number units from 1, so the loop runs 1..Count. A two-unit vehicle gives AL1
            // … and AL2 ….
            for (int unit = 1; unit < vpCoreSweptPath.Veh.Units.Count + 1; unit++)
            {
                var strings = new Dictionary<string, string>
                {
                    {string.Format("AL{0}", unit), string.Format("Front Left Corner Unit {0} (AL)", unit)},
                    {string.Format("AR{0}", unit), string.Format("Front Right Corner Unit {0} (AR)", unit)},
                    {string.Format("BL{0}", unit), string.Format("Back Left Corner Unit {0} (BL)", unit)},
                    {string.Format("BR{0}", unit), string.Format("Back Right Corner Unit {0} (BR)", unit)},
                    {string.Format("WL{0}", unit), string.Format("Midpoint of Rear Axle Group Left Edge Unit {0} (BL)", unit)},
                    {string.Format("WR{0}", unit), string.Format("Midpoint of Rear Axle Group Rightt Edge Unit {0} (BR)", unit)},
                    {string.Format("CL{0}", unit), string.Format("Effective Axle Point Left Unit {0} (CL)", unit)},
                    {string.Format("CR{0}", unit), string.Format("Effective Axle Point Right Unit {0} (CR)", unit)},
                    {string.Format("TP{0}", unit), string.Format("Towing Point Unit {0} (BL)", unit)},
                };
                foreach (var key in strings.Keys)
                {
                    IEnumerable<vpStringPoint> pnts = VPstringPoints.Where(pnt => pnt.label == key);
                    // A polyline needs at least two vertices, so labels with zero or one point are
                    // skipped. Count() and the later Select each enumerate VPstringPoints.
                    if (pnts.Count() > 1)
                    {
                        string layername = $"{SteeringPathName}-Vehicle Points-{strings[key]}";
                        List<Point2D> pts = pnts.Select(p => new Point2D(p.VPpoint.X + TranslateX,
                            p.VPpoint.Y + TranslateY)).ToList();
                        // Bulges gets one entry per segment, which is pts.Count - 1. The trace is
                        // open, colour 2, line type MR_DSH.
                        retList.Add(new TMRACADPolyline(pts, Bulges(pts.Count - 1), layername, 2, "MR_DSH", false));
                    }
                }
            }
            return retList;
        }
        /// <summary>
        /// Traces only the lead unit's front corners and the last unit's axle points. The suffix
        /// comes from the unit count, so a three-unit vehicle gives CL3/CR3.
        /// </summary>
        private List<TMRACADPolyline> DXFVPMainPointsStrings(double TranslateX, double TranslateY)
        {
            // NOTE: This is a lazy solution to the problem. Future developer can make 
            // this dynamic. WE have given up trying to make this dynamic as there are only 2
            // lead in main points (for ease of calculation). Only the last unit's axel centre points
            // is output as it is effectivly where the rear axel middle is for the entire vehicle

            var strings = new Dictionary<string, string>
            {
                { "AL1", "Front Left Corner Unit 1 (AL)"},
                { "AR1", "Front Right Corner Unit 1 (AR)"},
                { "CL" + vpCoreSweptPath.Veh.Units.Count(), string.Format("Effective Axle Point Left Unit {0} (CL)", vpCoreSweptPath.Veh.Units.Count()) },
                { "CR" + vpCoreSweptPath.Veh.Units.Count(), string.Format("Effective Axle Point Right Unit {0} (CR)", vpCoreSweptPath.Veh.Units.Count()) }
            };

            List<TMRACADPolyline> retList = new List<TMRACADPolyline>();
            foreach (var label in strings.Keys)
            {
                IEnumerable<vpStringPoint> pnts = VPstringPoints.Where(pnt => pnt.label == label);
                if (pnts.Count() > 1)
                {
                    string layername = $"{SteeringPathName}-Vehicle Points-{strings[label]}";
                    List<Point2D> pts = pnts.Select(p => new Point2D(p.VPpoint.X + TranslateX,
                        p.VPpoint.Y + TranslateY)).ToList();
                    retList.Add(new TMRACADPolyline(pts, Bulges(pts.Count - 1), layername, 2, "MR_DSH", false));
                }
            }
            return retList;
        }
        /// <summary>
        /// Each unit is drawn at the first position, at every VehOutlineInterval position, and at
        /// the last position. The list is empty when vpCoreSweptPath is null.
        /// </summary>
        private List<TMRACADObject> DXFVehicleOutline(double TranslateX, double TranslateY)
        {
            var retList = new List<TMRACADObject>();
            if (vpCoreSweptPath != null)
            {
                string layername = $"{SteeringPathName}-Vehicle Outline";
                for (int u = 0; u < vpCoreSweptPath.Veh.Units.Count; u++)
                {
                    // Draw the starting position
                    retList.AddRange(DXFUnit(u, 0, TranslateX, TranslateY, layername, 1));

                    // output every x number of positions if we sepcify a value
                    if (this.VehOutlineInterval > 0)
                    {
                        // Positions inside the last intVehLen are left out of the interval loop.
                        // With 100 positions, interval 10 and length 12, this draws 10, 20 … 80,
                        // then the last position, 99.
                        int intVehLen = vehEdStd != null ? vehEdStd.GetRoundedLength() : vehEdCus.GetRoundedLength();
                        // Convert.ToInt32 rounds the interval to the nearest whole number of
                        // positions, with halves going to the even number.
                        int stepInt = Convert.ToInt32(this.VehOutlineInterval);
                        int maxVehPosition = vpCoreSweptPath.VehPos.Count;
                        // Intermediate outlines are skipped when the interval rounds to zero or
                        // is larger than the number of positions.
                        if (stepInt > 0 && maxVehPosition / stepInt > 0)
                        {
                            for (int i = stepInt; i < maxVehPosition - intVehLen; i = i + stepInt)
                            {
                                retList.AddRange(DXFUnit(u, i, TranslateX, TranslateY, layername, 1));
                            }
                        }
                    }
                    // Draw last position
                    retList.AddRange(DXFUnit(u, vpCoreSweptPath.VehPos.Count - 1, TranslateX, TranslateY, layername, 1));
                }
            }
            return retList;

        }
        /// <summary>
        /// Draws one unit at one position. This covers the outline, the front axle on the lead unit
        /// only, up to four rear axles, the tow point and the towbar. Both indices must be valid
        /// for VehPos and UnitPos.
        /// </summary>
        private List<TMRACADObject> DXFUnit(int UnitNumber, int PositionNumber, 
            double TranslateX, double TranslateY, string LayerName, int ColourIndex)
        {
            var retList = new List<TMRACADObject>();
            var plinePoints = new List<Point2D>();
            // The corner order AL, AR, BR, BL walks around the perimeter, so the closed outline
            // does not cross itself.
            plinePoints.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AL.X + TranslateX, 
                vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AL.Y + TranslateY));
            plinePoints.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AR.X + TranslateX,
                vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AR.Y + TranslateY));
            plinePoints.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BR.X + TranslateX,
                vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BR.Y + TranslateY));
            plinePoints.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BL.X + TranslateX,
                vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BL.Y + TranslateY));

            // create an outline object
            retList.Add(new TMRACADPolyline(plinePoints, Bulges(plinePoints.Count - 1),
                LayerName, ColourIndex, "BYLAYER", true));

            // Work from the outside towards the center of the unit

            // Get the centre of the front axle. This will be the start of the creation
            // of the rest of the unit information
            Vector3 frontAxleCentreDirection;
            // The out parameter returns the unit heading. Every axle and tyre below is placed from
            // this centre along this heading.
            var frontAxleCentre = GetFrontAxleCentre(UnitNumber, PositionNumber, out frontAxleCentreDirection, TranslateX, TranslateY);

            // If this is the leading unit output the front axle directly
            // from the axle centre.
            if (UnitNumber == 0)
            {
                retList.AddRange(DXFFirstUnitFrontAxle(PositionNumber, frontAxleCentre, frontAxleCentreDirection,
                    LayerName, ColourIndex));
            }

            // Create the rear axle group
            Point2D rearAxleCenter = new Point2D(frontAxleCentre, frontAxleCentreDirection *
                (vpCoreSweptPath.Veh.Units[UnitNumber].LA * -1));

            // The first rear axle is LA behind the front axle centre, because the heading is
            // negated.
            retList.AddRange(DXFRearAxle(UnitNumber, rearAxleCenter, frontAxleCentreDirection, 1,
                            LayerName, ColourIndex));

            // If there are multiple rear axles then create one at a time
            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA1 > 0)
            {
                // Each extra rear axle is offset from the previous axle centre, not the front
                // axle, so DA1, DA2 and DA3 add up. With LA 5 and DA1 1.2, axle 2 sits 6.2 behind
                // the front axle centre.
                rearAxleCenter = new Point2D(rearAxleCenter, 
                    frontAxleCentreDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA1 * -1));

                retList.AddRange(DXFRearAxle(UnitNumber, rearAxleCenter, frontAxleCentreDirection, 2,
                                LayerName, ColourIndex));
            }
            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA2 > 0)
            {
                rearAxleCenter = new Point2D(rearAxleCenter, 
                    frontAxleCentreDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA2 * -1));

                retList.AddRange(DXFRearAxle(UnitNumber, rearAxleCenter, frontAxleCentreDirection, 3, 
                    LayerName, ColourIndex));
            }
            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA3 > 0)
            {
                rearAxleCenter = new Point2D(rearAxleCenter, 
                    frontAxleCentreDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA3 * -1));

                retList.AddRange(DXFRearAxle(UnitNumber, rearAxleCenter, frontAxleCentreDirection, 4, 
                    LayerName, ColourIndex));
            }

            // Tow point

            var tp = new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].TP.X + TranslateX, 
                vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].TP.Y + TranslateY);
            // The tow point is marked by a circle of radius 0.1.
            retList.Add(new TMRACADCircle(tp, 0.1, LayerName, ColourIndex, "BYLAYER"));

            // Draw the towbar between units here
            if (UnitNumber != 0)
            {
                // Need to calculate the towbar length
                if (vpCoreSweptPath.Veh.Units[UnitNumber].FO < 0)
                {
                    // Midpoint of this unit's AL–AR edge. It is joined to the previous unit's tow
                    // point, and only when FO is negative.
                    var unitKingPin = new Point2D((plinePoints[0].X + plinePoints[1].X) / 2,
                                                                (plinePoints[0].Y + plinePoints[1].Y) / 2);
                    var previousUnitTowpoint = new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber - 1].TP.X + TranslateX,
                                                        vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber - 1].TP.Y + TranslateY);

                    retList.Add(new TMRACADLine(unitKingPin, previousUnitTowpoint,
                        LayerName, ColourIndex, "BYLAYER"));
                }
            }
            return retList;
        }
        /// <summary>
        /// The lead unit's front axle is a line between the pivot pins, with tyres turned by the
        /// position's steering angle.
        /// </summary>
        private List<TMRACADObject> DXFFirstUnitFrontAxle(int VehiclePosition, 
            Point2D FrontAxleCentrePoint, Vector3 UnitDirection,
            string LayerName, int ColourIndex)
        {
            var retList = new List<TMRACADObject>();

            // Get the width of this axle
            double axleWidth = vpCoreSweptPath.Veh.DKP;

            // we need to determine the points on either side of the axle
            // and the front of the central pivot pin
            var UnitDirectionLeft = Vector3.Yaw(UnitDirection, Angles.Deg2Rad(-90));
            // The side vector is the heading yawed by -90°, so the left pin uses the negated
            // vector. The pins sit DKP each side of the centre.
            var FAXleftpoint = new Point2D(FrontAxleCentrePoint, UnitDirectionLeft * (axleWidth * -1));
            var FAXrightpont = new Point2D(FrontAxleCentrePoint, UnitDirectionLeft * axleWidth);
            retList.Add(new TMRACADLine(FAXleftpoint, FAXrightpont, LayerName, ColourIndex, "BYLAYER"));

            // draw in the centre pivot pins
            retList.Add(new TMRACADCircle(FAXleftpoint, 0.075, LayerName, ColourIndex, "BYLAYER"));
            retList.Add(new TMRACADCircle(FAXrightpont, 0.075, LayerName, ColourIndex, "BYLAYER"));

            // Work out the angle for the point sets based on the vehicle steering angle
            // This will be the direction the point pair lies along.
            var steerAngleRad = vpCoreSweptPath.VehPos[VehiclePosition].SteeringAngle * -1;
            // The steering angle is negated before yawing the heading, which gives the steered
            // wheel direction.
            var directionPitch = Vector3.Yaw(UnitDirection, steerAngleRad);
            // Perpendicular to the steered wheels. The left tyres step along this vector, so the
            // duals stay on the steered line.
            var directionPitchAdjusted = Vector3.Yaw(directionPitch, Angles.Deg2Rad(-90));

            // Draw the +/-DT lines
            // These lines sit at right angles to the direction of the steered
            // wheels. They are at least DT lengths from the numberOne pin
            var steerPinWidth = vpCoreSweptPath.Veh.DT;
            // Steered wheels start DT outside the pivot pins.
            var FAWheelLeft = new Point2D(FAXleftpoint, directionPitchAdjusted * (steerPinWidth * -1));
            var FAWheelRight = new Point2D(FAXrightpont, Vector3.Yaw(UnitDirectionLeft, steerAngleRad) * steerPinWidth);

            // Assign real values or defaults to the front axle variables
            var FTC = vehEdStd != null ? vehEdStd.Units[0].FTC : vehEdCus.Units[0].FTC;
            double FTD = vehEdStd != null ? vehEdStd.Units[0].FTD : vehEdCus.Units[0].FTD;
            var FTW = vehEdStd != null ? vehEdStd.Units[0].FTW : vehEdCus.Units[0].FTW;
            var FTS = vehEdStd != null ? vehEdStd.Units[0].FTS : vehEdCus.Units[0].FTS;
            // A zero value means the field is unset. The defaults are 1 tyre, 0.5 diameter, 0.3
            // width and 0.1 spacing.
            FTC = FTC == 0 ? 1 : FTC;
            FTD = FTD == 0.0 ? 0.5 : FTD;
            FTW = FTW == 0.0 ? 0.3 : FTW;
            FTS = FTS == 0.0 ? 0.1 : FTS; // Spacing between axel and dual

            // from position FAWheelLeft draw a single tyre/set of dual tyres
            // and then draw each one until we reach the number of 
            retList.Add(DXFTyre(FAWheelLeft, directionPitch, Side.Left, FTD, FTW,
                LayerName, ColourIndex));

            // Reassign the tyres outside of the previous tyre. Will draw
            // for the number of tyre/dual counts
            for (int ftc = 1; ftc < FTC; ftc++)
            {
                // Each extra tyre moves inward by width plus spacing, which is 0.4 with the
                // defaults.
                FAWheelLeft = new Point2D(FAWheelLeft, directionPitchAdjusted * (FTW + FTS));
                retList.Add(DXFTyre(FAWheelLeft, directionPitch, Side.Left, FTD, FTW,
                    LayerName, ColourIndex));
            }

            // Right side is tricky as we have to go in the negtive
            retList.Add(DXFTyre(FAWheelRight, directionPitch, Side.Right, FTD, FTW,
                LayerName, ColourIndex));

            // Reassign the tyres outside of the previous tyre. Will draw
            // for the number of tyre/dual counts
            for (int ftc = 1; ftc < FTC; ftc++)
            {
                FAWheelRight = new Point2D(FAWheelRight, directionPitchAdjusted * ((FTW + FTS) * -1));
                retList.Add(DXFTyre(FAWheelRight, directionPitch, Side.Right, FTD, FTW,
                     LayerName, ColourIndex));
            }

            return retList;
        }
        private List<TMRACADObject> DXFRearAxle(int UnitIndex, Point2D AxleCentre, 
            Vector3 UnitDirection, int RearAxleNumber, string LayerName, int ColourIndex)
        {
            var retList = new List<TMRACADObject>();

            // we need to determine the points on either side of the axle
            // and the front of the central pivot pin
            var unitDirectionSide = Vector3.Yaw(UnitDirection, Angles.Deg2Rad(-90));
            var TrackWidth = vpCoreSweptPath.Veh.Units[UnitIndex].Tr;
            // The axle line reaches Tr to each side of the centre, so it is 2 × Tr long. With Tr
            // 1.25 and width 0.3, the outer left tyre covers 1.25 to 0.95 from the centre.
            var RAXleftpoint = new Point2D(AxleCentre, unitDirectionSide * (TrackWidth * -1));
            var RAXrightpoint = new Point2D(AxleCentre, unitDirectionSide * TrackWidth);
            retList.Add(new TMRACADLine(RAXleftpoint, RAXrightpoint, LayerName, ColourIndex, "BYLAYER"));

            // Using the rear axle number determine the dimensions of the tyres we are looking for
            // example RATC2 is the rear axel number 2 and the number of tyres in that axle
            // there will be RATD2 (tyre diamter), RATW2 (tyre width), RATS2 (tyre spacing with another axle width)
            var RATC = "ATC" + RearAxleNumber.ToString();
            var RATD = "ATD" + RearAxleNumber.ToString();
            var RATW = "ATW" + RearAxleNumber.ToString();
            var RATS = "ATS" + RearAxleNumber.ToString();

            // Property names come from the axle number, so axle 2 reads ATC2, ATD2, ATW2 and ATS2.
            // The casts need the count to hold an int and the rest to hold doubles.
            int tyreCount = vehEdStd != null ? (int)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], RATC) 
                                            : (int)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], RATC);
            double tyreDiameter = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], RATD)
                                                   : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], RATD);
            double tyreWidth = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], RATW)
                                                  : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], RATW);
            double SpacingBetweenTyres = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], RATS)
                                                        : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], RATS);

            // Zero values fall back to the same defaults as the front axle.
            tyreCount = tyreCount == 0 ? 1 : tyreCount;
            tyreDiameter = tyreDiameter == 0.0 ? 0.5 : tyreDiameter;
            tyreWidth = tyreWidth == 0.0 ? 0.3 : tyreWidth;
            SpacingBetweenTyres = SpacingBetweenTyres == 0.0 ? 0.1 : SpacingBetweenTyres; // Spacing between axel and dual


            // from position  draw a single tyre/set of dual tyres
            // and then draw each one until we reach the number of 
            retList.Add(DXFTyre(RAXleftpoint, UnitDirection, Side.Left, tyreDiameter, tyreWidth,
                LayerName, ColourIndex));
            for (int tc = 1; tc < tyreCount; tc++)
            {
                // Left duals step toward +side, which is inward from the left end of the axle.
                RAXleftpoint = new Point2D(RAXleftpoint, unitDirectionSide * (tyreWidth + SpacingBetweenTyres));
                retList.Add(DXFTyre(RAXleftpoint, UnitDirection, Side.Left, tyreDiameter, tyreWidth,
                    LayerName, ColourIndex));
            }

            // From position draw single tyre/set of duals to the left
            retList.Add(DXFTyre(RAXrightpoint, UnitDirection, Side.Right, tyreDiameter, tyreWidth,
                LayerName, ColourIndex));
            for (int tc = 1; tc < tyreCount; tc++)
            {
                // Right duals step toward -side, which is inward from the right end of the axle.
                RAXrightpoint = new Point2D(RAXrightpoint, unitDirectionSide * ((tyreWidth + SpacingBetweenTyres) * -1));
                retList.Add(DXFTyre(RAXrightpoint, UnitDirection, Side.Right, tyreDiameter, tyreWidth,
                     LayerName, ColourIndex));
            }
            return retList;
        }
        /// <summary>
        /// Draws one tyre as a closed rectangle. It starts half a diameter ahead of OutsidePoint,
        /// goes across by Width, back by the full diameter, then returns across. Left tyres go
        /// toward +side and right tyres toward -side, and the axle end points sit at -side and
        /// +side, so every tyre extends inward from OutsidePoint.
        /// </summary>
        private TMRACADPolyline DXFTyre(Point2D OutsidePoint, Vector3 TyreDirection, Side SideOfVehicle, 
            double Diameter, double Width, string LayerName, int ColourIndex)
        {
            Vector3 unitDirectionSide = Vector3.Yaw(TyreDirection, Angles.Deg2Rad(-90));

            var tyre_points = new List<Point2D>();

            // for tyres that are on the left side of the vehicle the placemat of the width
            // (3rd parameter) will be bias to the right hand side (unitDirectionSide)
            // for tyres that are the right side of the v ehicle the placement of the ywith
            // (3rd parameter) will be biased to the left hand side (negative unitDirectionSise)
            if (SideOfVehicle == Side.Left)
            {
                tyre_points.Add(new Point2D(OutsidePoint, TyreDirection * (Diameter / 2)));
                tyre_points.Add(new Point2D(tyre_points.Last(), unitDirectionSide * Width));
                tyre_points.Add(new Point2D(tyre_points.Last(), TyreDirection * (Diameter * -1)));
                tyre_points.Add(new Point2D(tyre_points.Last(), unitDirectionSide * ((Width) * -1)));
            }
            else
            {
                tyre_points.Add(new Point2D(OutsidePoint, TyreDirection * (Diameter / 2)));
                tyre_points.Add(new Point2D(tyre_points.Last(), unitDirectionSide * ((Width) * -1)));
                tyre_points.Add(new Point2D(tyre_points.Last(), TyreDirection * (Diameter * -1)));
                tyre_points.Add(new Point2D(tyre_points.Last(), unitDirectionSide * Width));
            }
            return new TMRACADPolyline(tyre_points, Bulges(tyre_points.Count - 1),
                LayerName, ColourIndex, "BYLAYER",true);
        }
        private TMRACADPolyline TMRACADPolyFromVPPoly(double TranslateX, double TranslateY, List<CGpoint2D> VPPoly,
            string LayerName, int Colour = 256, string LineType = "BYLAYER", bool Closed = false, bool PLTGen = true)
        {
            // Translation shifts every vertex by the same offset, so the shape is unchanged.
            List<Point2D> pts = VPPoly.Select(p => new Point2D(p.X + TranslateX,
                p.Y + TranslateY)).ToList();
            return new TMRACADPolyline(pts, Bulges(pts.Count - 1), LayerName, Colour, LineType, Closed, PLTGen);
        }

        // Public and Protected Methods
        public virtual void Export12d(string ExportFileSpec)
        {
            // Implement Exporting of vehicle dependent data.
        }
        /// <summary>
        /// Sections are written in a fixed order: header, model, envelopes, point strings, vehicle
        /// outline, steering path. An existing file at ExportFileSpec is overwritten.
        /// </summary>
        public void Export12dascii(string ExportFileSpec, double translateX = 0, double translateY = 0)
        {
            // The 12d ASCII file takes "." decimals whatever the user's culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (StreamWriter SW = new StreamWriter(ExportFileSpec))
                {
                    // Output File Header
                    WriteFileHeader12da(SW);

                    // Output Model Name
                    WriteModelname12da(SW);

                    if (outputEnvelope)
                    {
                        // Output VP Envelope as Green 12d strings
                        WriteVPEnvelopeOffset12da(SW, translateX, translateY);
                        // Offset envelopes are written before the envelope itself.
                        WriteVPEnvelope12da(SW, translateX, translateY);
                    }

                    // Output Cloud Strings as Yellow 12d Strings
                    switch (sweptPathStringsToOutput)
                    {
                        case EnumSweptPathStringsToOutput.AllPoints:
                            {
                                WriteVPAllpointStrings12da(SW, translateX, translateY);
                                break;
                            }
                        case EnumSweptPathStringsToOutput.Main:
                            {
                                WriteVPMainPointStrings12da(SW, translateX, translateY);
                                break;
                            }
                        // Any other option writes no point strings.
                        default:
                            break;
                    }

                    // Output VP Vehicle Outline as Blue 12d Strings
                    WriteVPVehicleOutLine12da(SW, translateX, translateY);

                    // Output Steering string as Magenta 12d string
                    WriteSteeringPathString12da(SW, translateX, translateY);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
        private void WriteFileHeader12da(StreamWriter sw)
        {
            sw.WriteLine("// -----------------------------------------------------------");
            sw.WriteLine("// Export from VPath");
            // The date uses the current culture's default format.
            sw.WriteLine("// Export date: " + DateTime.Now.ToString());
            sw.WriteLine("// Example Highways Agency");
            sw.WriteLine("// Application name: " + Assembly.GetExecutingAssembly().GetName().Name);
            sw.WriteLine("// Application version: " + Assembly.GetExecutingAssembly().GetName().Version);
            sw.WriteLine("// -----------------------------------------------------------");
            sw.WriteLine();
            sw.WriteLine("null -999");
            sw.WriteLine();
        }
        private void WriteModelname12da(StreamWriter sw)
        {
            sw.WriteLine("model  {");
            sw.WriteLine("  name \"" + this.exportModelName + "\"");
            sw.WriteLine("}");
        }
        private void WriteVPEnvelopeOffset12da(StreamWriter sw, double translateX = 0, double translateY = 0)
        {
            foreach (var offsetPolygon in EnvelopeUnionOffsetPolygons)
            {
                WriteSuperStringHeader12d(sw, "magenta", "VPT Envelope Offset", true);
                foreach (var coords in offsetPolygon)
                    sw.WriteLine("    " + (coords.X + translateX).ToString("F8") + " " + (coords.Y + translateY).ToString("F8"));
                sw.WriteLine("  }");
                WriteSuperStringFill12d(sw, "grey", 0.2);
            }
        }
        private void WriteVPEnvelope12da(StreamWriter sw, double translateX = 0, double translateY = 0)
        {
            foreach (var envelopePolygon in EnvelopeUnionPolygons)
            {
                WriteSuperStringHeader12d(sw, "dark_green", "VPT Envelope", true);
                foreach (var coords in envelopePolygon)
                    sw.WriteLine("    " + (coords.X + translateX).ToString("F8") + " " + (coords.Y + translateY).ToString("F8"));
                sw.WriteLine("  }");
                WriteSuperStringFill12d(sw, "dark_green", 0.2);
            }
        }
        /// <summary>
        /// Opens a string block and its data_2d block. The caller writes coordinates, closes
        /// data_2d with "  }", then either writes a fill or closes with "}".
        /// </summary>
        private void WriteSuperStringHeader12d(StreamWriter sw, string stringColour12d, string stringName12d, 
            bool closed)
        {
            string printClosed;
            if (closed)
                printClosed = "1";
            else
                printClosed = "0";

            sw.WriteLine("string super {");
            sw.WriteLine("  name      \"" + stringName12d + "\"");
            sw.WriteLine("  chainage  0");
            sw.WriteLine("  breakline line");
            sw.WriteLine("  colour    \"" + stringColour12d + "\"");
            sw.WriteLine("  style     \"1\"");
            sw.WriteLine();
            sw.WriteLine("  closed " + printClosed);
            sw.WriteLine("  data_2d {");
        }
        /// <summary>
        /// Closes the solid_fill block and also the string opened by the header. Blend is written
        /// with one decimal, so 0.2 becomes "0.2".
        /// </summary>
        private void WriteSuperStringFill12d(StreamWriter sw, string fillColour12d, double blend)
        {
            sw.WriteLine("  solid_fill {");
            sw.WriteLine("    colour    \"" + fillColour12d + "\"");
            sw.WriteLine("    blend     " + string.Format("{0:0.0}", blend));
            sw.WriteLine("  }");
            sw.WriteLine("}");
        }
        /// <summary>
        /// Writes one open string per label and unit when that label has at least two points.
        /// </summary>
        private void WriteVPAllpointStrings12da(StreamWriter sw, double translateX = 0, double translateY = 0)
        {
            var stringColour12d = "Yellow";
            for (int i = 1; i < vpCoreSweptPath.Veh.Units.Count + 1; i++)
            {

                // pos runs 1..9, covering exactly the nine cases, so lab is never left empty.
                for (int pos = 1; pos < 10; pos++)
                {
                    string lab = "";
                    switch (pos)
                    {
                        case 1: lab = "AL" + i.ToString(); break;
                        case 2: lab = "AR" + i.ToString(); break;
                        case 3: lab = "BL" + i.ToString(); break;
                        case 4: lab = "BR" + i.ToString(); break;
                        case 5: lab = "WL" + i.ToString(); break;
                        case 6: lab = "WR" + i.ToString(); break;
                        case 7: lab = "CL" + i.ToString(); break;
                        case 8: lab = "CR" + i.ToString(); break;
                        case 9: lab = "TP" + i.ToString(); break;
                        default: break;
                    }
                    if (lab.Length > 0)
                    {
                        var FilterdPnts = VPstringPoints.Where(pnt => pnt.label == lab);
                        if (FilterdPnts.Count() > 1)
                        {
                            WriteSuperStringHeader12d(sw, stringColour12d, "VPT " + lab, false);
                            foreach (var pnt12d in FilterdPnts)
                            {
                                sw.WriteLine("    " + (pnt12d.VPpoint.X + translateX).ToString("F8") + " " +
                                    (pnt12d.VPpoint.Y + translateY).ToString("F8"));
                            }
                            // Closes data_2d, then the string, with no fill.
                            sw.WriteLine("  }");
                            sw.WriteLine("}");
                        }
                    }
                }
            }
        }
    }
}
