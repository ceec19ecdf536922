/*
 * Writes a vehicle path as 12d ascii "string super" blocks to a StreamWriter: the steering path
 * polyline, traces of selected vehicle tracking points, and unit outlines with axles and tyres at
 * chosen path positions. WriteVPVehicleOutLine12da picks positions for each unit and hands them to
 * WriteVPUnitTo12da, which writes the outline and then calls WriteFirstUnitFrontAxle12d (first
 * unit only) and WriteRearAxleTo12d; both draw tyre rectangles through WriteTyreTo12d. The writers
 * share vpCoreSweptPath for geometry and read tyre settings from vehEdStd or, when that is null,
 * vehEdCus. Every written coordinate has translateX and translateY added. The remaining public
 * members build vehicle text and drawing labels, sum the vehicle length, and change property grid
 * visibility and descriptions at run time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;

using GARDANIA.VPath.Classes;
using GARDANIA.VPath.Utilities;
using GARDANIA.VPath.Vehicles;
using GARDANIA.VPathCore;
using GARDANIA.Geometry;

namespace GARDANIA.VPath
{
    public abstract partial class SteeringPathBase
    {
        #region 12d Display Code OLD VPath2

        /// <summary>
        /// Writes one trace for each of four labels: AL1, AR1, and CL and CR suffixed with the unit
        /// count, so a 3-unit vehicle uses AL1, AR1, CL3 and CR3.
        /// </summary>
        private void WriteVPMainPointStrings12da(StreamWriter sw, double translateX = 0.0, double translateY = 0.0)
        {
            var colour12d = "Yellow";
            var VehLabelsToDisplay = new string[]{"AL1",
                                                  "AR1",
                                                  "CL" + vpCoreSweptPath.Veh.Units.Count().ToString(),
                                                  "CR" + vpCoreSweptPath.Veh.Units.Count().ToString() };

            foreach (var label in VehLabelsToDisplay)
            {
                // Where is deferred, so Count() and the foreach below each filter VPstringPoints
                // again.
                var vehPoints = VPstringPoints.Where(pnt => pnt.label == label);
                // A label with only one point is skipped, because a single vertex cannot form a
                // line.
                if (vehPoints.Count() > 1)
                {
                    WriteSuperStringHeader12d(sw,colour12d, "VPT " + label,false);

                    foreach (var pnt in vehPoints)
                    {
                        // Each vertex is written with eight decimals after the translation offset
                        // is added.
                        sw.WriteLine("    " + (pnt.VPpoint.X + translateX).ToString("F8") + " " + (pnt.VPpoint.Y + translateY).ToString("F8"));
                    }

                    // Unlike the outline strings, this block closes both its super_line and its
                    // string itself.
                    sw.WriteLine("  }");  //super_line
                    sw.WriteLine("}");      //string
                }


            }
        }

        /// <summary>
        /// Does nothing when vpCoreSweptPath is null. Otherwise, for each unit it writes the
        /// outline at the first path position, at every VehOutlineInterval positions in between,
        /// and at the last position.
        /// </summary>
        private void WriteVPVehicleOutLine12da(StreamWriter sw, double translateX = 0.0, double translateY = 0.0)
        {
            if (vpCoreSweptPath != null)
            {
                for (int unitindex = 0; unitindex < vpCoreSweptPath.Veh.Units.Count; unitindex++)
                {
                    WriteVPUnitTo12da(unitindex, 0, sw, translateX, translateY); //Write out first position of Path.


                    if (VehOutlineInterval > 0.0)
                    {
                        int veh_roundedLength;

                        // vehEdStd takes priority; vehEdCus is used only when vehEdStd is null.
                        if (vehEdStd != null)
                            veh_roundedLength = vehEdStd.GetRoundedLength();
                        else
                            veh_roundedLength = vehEdCus.GetRoundedLength();

                        // Convert.ToInt32 rounds to the nearest integer, ties to even, so an
                        // interval of 0.4 becomes 0 and no intermediate outlines are written.
                        int vpInterval = Convert.ToInt32(VehOutlineInterval);
                        int pathLength = vpCoreSweptPath.VehPos.Count;

                        // The && stops the integer division from running when vpInterval is 0, and
                        // pathLength / vpInterval > 0 holds only when pathLength is at least
                        // vpInterval.
                        if (vpInterval > 0 && pathLength / vpInterval > 0) //if length>interval write intermediate vehicles.
                        {
                            // Intermediate outlines stop veh_roundedLength positions short of the
                            // end. For example, 100 positions, interval 10 and rounded length 12
                            // give steps 10, 20 ... 80, because 90 is not below 88.
                            for (int step = vpInterval; step < pathLength - veh_roundedLength; step += vpInterval)
                            {
                                WriteVPUnitTo12da(unitindex, step, sw, translateX, translateY);
                            }
                        }
                    }

                    // With a single path position this index is 0, so the first outline is written
                    // a second time.
                    WriteVPUnitTo12da(unitindex, vpCoreSweptPath.VehPos.Count - 1, sw, translateX, translateY); //Write out last position of Path.
                }
            }
        }

        /// <summary>
        /// Draws one unit at one path position: its four corners as a filled outline, its axles and
        /// tyres, its turning point, and, for trailing units, a tow line to the unit ahead.
        /// </summary>
        private void WriteVPUnitTo12da(int UnitNumber, int PositionNumber, StreamWriter sw, double translateX = 0.0, double translateY = 0.0)
        {
            System.Collections.Generic.List<Point2D> pnts = new System.Collections.Generic.List<Point2D>();

            // The corners are listed as AL, AR, BR, BL so that consecutive vertices go around the
            // unit instead of across it.
            pnts.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AL.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AL.Y + translateY));
            pnts.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AR.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].AR.Y + translateY));
            pnts.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BR.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BR.Y + translateY));
            pnts.Add(new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BL.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].BL.Y + translateY));

            WriteSuperStringHeader12d(sw, "red", "VPT UNit Outline",true);
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", pnts[0].X, pnts[0].Y));
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", pnts[1].X, pnts[1].Y));
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", pnts[2].X, pnts[2].Y));
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", pnts[3].X, pnts[3].Y));
            sw.WriteLine("  }");  //super_line

            WriteSuperStringFill12d(sw, "red", 0.3);

            Vector3 UnitDirection;
            // translateX and translateY are passed into GetFrontAxleCentre and are not added again
            // to the axle points derived from this centre.
            Point2D frontAxleCentre = GetFrontAxleCentre(UnitNumber, PositionNumber, out UnitDirection, translateX, translateY);

            //if First Unit, write front axle
            if (UnitNumber == 0)
            {
                // Only the first unit gets a front axle with tyres.
                WriteFirstUnitFrontAxle12d(PositionNumber, frontAxleCentre, UnitDirection, sw);
            }

            //write rear axle of UnitA
            Point2D pointrearAxleCentreA = new Point2D(frontAxleCentre, UnitDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].LA * -1));
            // The last argument is the axle number, which WriteRearAxleTo12d uses to pick the tyre
            // properties.
            WriteRearAxleTo12d(sw, UnitNumber, pointrearAxleCentreA, UnitDirection, 1);

            // Each further axle is measured from the previous one. With LA 5 and DA1 1.2, axle 2
            // lies 6.2 behind the front axle. A zero spacing skips that axle only, so later axles
            // keep their own numbers.
            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA1 > 0)
            {
                pointrearAxleCentreA = new Point2D(pointrearAxleCentreA, UnitDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA1 * -1));
                WriteRearAxleTo12d(sw, UnitNumber, pointrearAxleCentreA, UnitDirection, 2);
            }

            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA2 > 0)
            {
                pointrearAxleCentreA = new Point2D(pointrearAxleCentreA, UnitDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA2 * -1));
                WriteRearAxleTo12d(sw, UnitNumber, pointrearAxleCentreA, UnitDirection, 3);
            }

            if (vpCoreSweptPath.Veh.Units[UnitNumber].DA3 > 0)
            {
                pointrearAxleCentreA = new Point2D(pointrearAxleCentreA, UnitDirection * (vpCoreSweptPath.Veh.Units[UnitNumber].DA3 * -1));
                WriteRearAxleTo12d(sw, UnitNumber, pointrearAxleCentreA, UnitDirection, 4);
            }

            //write turning point.
            var turningpoint = new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].TP.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber].TP.Y + translateY);
            // The turning point is written as a one-vertex string marked with a symbol; its
            // coordinates use default formatting, not F8.
            WriteSuperStringHeader12d(sw, "red", "VPT Pivot Point",false);
            sw.WriteLine(string.Format("    {0} {1}", turningpoint.X, turningpoint.Y));
            sw.WriteLine("  }");  //super_line

            sw.WriteLine("  symbol_data {");
            sw.Write(WriteSymbolDataProperties12d("Circle Double", "red", 0.1));
            sw.WriteLine("  }");  //symbol_data

            sw.WriteLine("}");   //string

            // A tow line is written only for trailing units with a negative FO. It runs from the
            // midpoint of the first two corners (AL and AR) to the previous unit's turning point,
            // and both ends already include the translation.
            if (UnitNumber != 0 && vpCoreSweptPath.Veh.Units[UnitNumber].FO < 0)
            {
                //write tow connection
                Point2D towpoint1 = new Point2D((pnts[0].X + pnts[1].X) / 2, (pnts[0].Y + pnts[1].Y) / 2);

                Point2D towpoint2 = new Point2D(vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber - 1].TP.X + translateX, vpCoreSweptPath.VehPos[PositionNumber].UnitPos[UnitNumber - 1].TP.Y + translateY);
                WriteSuperStringHeader12d(sw, "red", "VPT Tow Connection",false);
                sw.WriteLine(string.Format("    {0} {1}", towpoint1.X, towpoint1.Y));
                sw.WriteLine(string.Format("    {0} {1}", towpoint2.X, towpoint2.Y));
                sw.WriteLine("  }");  //super_line
                sw.WriteLine("}");   //string

            }


        }

        /// <summary>
        /// Draws the first unit's front axle as a line DKP either side of the centre, with a symbol
        /// at each end, then draws its steered tyres.
        /// </summary>
        private void WriteFirstUnitFrontAxle12d(int VehiclePosition, Point2D FrontAxleCentrePoint, Vector3 UnitDirection, StreamWriter sw)
        {
            // Write out the front axle lollypop!
            double VehFrontOverhang = vpCoreSweptPath.Veh.DKP;
            // This is the unit direction turned a quarter turn, so it runs
            // across the unit. Axle ends and tyre offsets are measured along it.
            Vector3 acrossDirection = Vector3.Yaw(UnitDirection, Angles.Deg2Rad(-90.0));
            Point2D frontAxleRight = new Point2D(FrontAxleCentrePoint, acrossDirection * (VehFrontOverhang * -1));
            Point2D frontAxleLeft = new Point2D(FrontAxleCentrePoint, acrossDirection * VehFrontOverhang);

            WriteSuperStringHeader12d(sw, "red", "VPT FrontAxle",false);
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", frontAxleRight.X, frontAxleRight.Y));
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", frontAxleLeft.X, frontAxleLeft.Y));
            sw.WriteLine("  }");  //super_line

            sw.WriteLine("  symbol_data {");
            sw.Write(WriteSymbolDataProperties12d("Circle Double", "red", 0.15));
            // The symbol properties are written twice, one block for each of the two axle
            // vertices.
            sw.Write(WriteSymbolDataProperties12d("Circle Double", "red", 0.15));
            sw.WriteLine("  }");  //symbol_data

            sw.WriteLine("}");   //string

            // Write out tyres

            double steerAngleInRad = vpCoreSweptPath.VehPos[VehiclePosition].SteeringAngle * -1.0;
            // The stored steering angle is negated before the yaw, and the tyres are then turned
            // by it relative to the unit direction.
            Vector3 steeredUnitDirection = Vector3.Yaw(UnitDirection, steerAngleInRad);
            Vector3 steeredDirection = Vector3.Yaw(steeredUnitDirection, Angles.Deg2Rad(-90.0));

            double halfTrack = vpCoreSweptPath.Veh.DT;

            // Each tyre group starts DT beyond the end of the axle line, measured along the
            // steered cross direction.
            Point2D lefttyre = new Point2D(frontAxleRight, steeredDirection * (-halfTrack));
            Point2D rightTyre = new Point2D(frontAxleLeft, Vector3.Yaw(acrossDirection,steerAngleInRad) * halfTrack);


            int VehTyreCount;
            double VehTyreDia;
            double VehTyreWidth;
            double VehTyreSpread;

            // Tyre settings always come from the editor vehicle's first unit, whichever path unit
            // is being drawn.
            if (vehEdStd != null)
            {
                VehTyreCount = vehEdStd.Units[0].FTC;
                VehTyreDia = vehEdStd.Units[0].FTD;
                VehTyreWidth = vehEdStd.Units[0].FTW;
                VehTyreSpread = vehEdStd.Units[0].FTS;
            }
            else
            {
                VehTyreCount = vehEdCus.Units[0].FTC;
                VehTyreDia = vehEdCus.Units[0].FTD;
                VehTyreWidth = vehEdCus.Units[0].FTW;
                VehTyreSpread = vehEdCus.Units[0].FTS;
            }

            // Zero settings fall back to one tyre, 0.5 diameter, 0.3 width and 0.1 spread, so that
            // a tyre is always drawn.
            VehTyreCount = VehTyreCount == 0 ? 1 : VehTyreCount;
            VehTyreDia = VehTyreDia == 0 ? 0.5 : VehTyreDia;
            VehTyreWidth = VehTyreWidth == 0 ? 0.3 : VehTyreWidth;
            VehTyreSpread = VehTyreSpread == 0 ? 0.1 : VehTyreSpread;

            WriteSuperStringHeader12d(sw, "red", "VPT Left Tyre",true);
            sw.Write(WriteTyreTo12d(lefttyre, steeredUnitDirection, Side.left, VehTyreDia, VehTyreWidth));
            sw.WriteLine("  }");  //super_line
            WriteSuperStringFill12d(sw, "red", 1.0);


            // Each extra tyre is stepped width plus spread from the previous one, back toward the
            // axle centre. With width 0.3 and spread 0.1, the second tyre starts 0.4 further in.
            for (int i = 1; i < VehTyreCount; i++)
            {
                lefttyre = new Point2D(lefttyre, steeredDirection * (VehTyreWidth + VehTyreSpread));
                WriteSuperStringHeader12d(sw, "red", "VPT Left Tyre",true);
                sw.Write(WriteTyreTo12d(lefttyre, steeredUnitDirection, Side.left, VehTyreDia, VehTyreWidth));
                sw.WriteLine("  }");  //super_line
                WriteSuperStringFill12d(sw, "red", 1.0);
            }


            WriteSuperStringHeader12d(sw, "red", "VPT Right Tyre",true);
            sw.Write(WriteTyreTo12d(rightTyre, steeredUnitDirection, Side.right, VehTyreDia, VehTyreWidth));
            sw.WriteLine("  }");  //super_line
            WriteSuperStringFill12d(sw, "red", 1.0);

            for (int i = 1; i < VehTyreCount; i++)
            {
                // Right tyres step the opposite way to left tyres, so both groups move toward the
                // axle centre.
                rightTyre = new Point2D(rightTyre, steeredDirection * ((VehTyreWidth + VehTyreSpread) * -1));
                WriteSuperStringHeader12d(sw, "red", "VPT Right Tyre",true);
                sw.Write(WriteTyreTo12d(rightTyre, steeredUnitDirection, Side.right, VehTyreDia, VehTyreWidth));
                sw.WriteLine("  }");  //super_line
                WriteSuperStringFill12d(sw, "red", 1.0);
            }
        }

        /// <summary>
        /// Draws one rear axle as a line Tr either side of AxleCentre across the unit, then its
        /// tyres, which are not steered and follow UnitDirection.
        /// </summary>
        private void WriteRearAxleTo12d(StreamWriter sw, int UnitIndex, Point2D AxleCentre, Vector3 UnitDirection, int RearAxleNumber)
        {
            // Write out the rear axle!
            //Index is the Unit number.
            //AxleNumber is 1-4 for 4 rear axles.

            Vector3 acrossDirection = Vector3.Yaw(UnitDirection, Angles.Deg2Rad(-90.0));

            double Track = vpCoreSweptPath.Veh.Units[UnitIndex].Tr;

            Point2D rightmostPointofAxle = new Point2D(AxleCentre, acrossDirection * (Track * -1));
            Point2D leftmostPointofAxle = new Point2D(AxleCentre, acrossDirection * Track);

            WriteSuperStringHeader12d(sw, "red", "VPT Rear Axle",false);
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", rightmostPointofAxle.X, rightmostPointofAxle.Y));
            sw.WriteLine(string.Format("    {0:F8} {1:F8}", leftmostPointofAxle.X, leftmostPointofAxle.Y));
            sw.WriteLine("  }");   //super_line
            sw.WriteLine("}");   //string

            // The property names are built from the axle number, so axle 2 reads ATC2, ATD2, ATW2
            // and ATS2 from the editor unit at the same index.
            string AxleTyreCountPropertyName = "ATC" + RearAxleNumber.ToString();
            string AxleTyreDiaPropertyName = "ATD" + RearAxleNumber.ToString();
            string AxleTyreWidthPropertyName = "ATW" + RearAxleNumber.ToString();
            string AxleTyreSpreadPropertyName = "ATS" + RearAxleNumber.ToString();

            int VehTyreCount = vehEdStd != null ? (int)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], AxleTyreCountPropertyName) : (int)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], AxleTyreCountPropertyName);
            double VehTyreDia = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], AxleTyreDiaPropertyName) : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], AxleTyreDiaPropertyName);
            double VehTyreWidth = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], AxleTyreWidthPropertyName) : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], AxleTyreWidthPropertyName);
            double VehTyreSpread = vehEdStd != null ? (double)Reflection.GetNamedProperty(vehEdStd.Units[UnitIndex], AxleTyreSpreadPropertyName) : (double)Reflection.GetNamedProperty(vehEdCus.Units[UnitIndex], AxleTyreSpreadPropertyName);

            //Test if values are 0
            VehTyreCount = VehTyreCount == 0 ? 1 : VehTyreCount;
            // The same zero fallbacks as the front axle apply here, so each axle side always gets
            // at least one tyre.
            VehTyreDia = VehTyreDia == 0 ? 0.5 : VehTyreDia;
            VehTyreWidth = VehTyreWidth == 0 ? 0.3 : VehTyreWidth;
            VehTyreSpread = VehTyreSpread == 0 ? 0.1 : VehTyreSpread;


            WriteSuperStringHeader12d(sw, "red", "VPT Left Tyre",true);
            sw.Write(WriteTyreTo12d(rightmostPointofAxle, UnitDirection, Side.left, VehTyreDia, VehTyreWidth));
            sw.WriteLine("  }");  //super_line
            WriteSuperStringFill12d(sw, "red", 1.0);


            for (int i = 1; i < VehTyreCount; i++)
            {
                // Extra left tyres step from the rightmost end toward the centre by width plus
                // spread.
                rightmostPointofAxle = new Point2D(rightmostPointofAxle, acrossDirection * (VehTyreWidth + VehTyreSpread));
                WriteSuperStringHeader12d(sw, "red", "VPT Left Tyre",true);
                sw.Write(WriteTyreTo12d(rightmostPointofAxle, UnitDirection, Side.left, VehTyreDia, VehTyreWidth));
                sw.WriteLine("  }");  //super_line
                WriteSuperStringFill12d(sw, "red", 1.0);
            }


            WriteSuperStringHeader12d(sw, "red", "VPT Right Tyre",true);
            sw.Write(WriteTyreTo12d(leftmostPointofAxle, UnitDirection, Side.right, VehTyreDia, VehTyreWidth));
            sw.WriteLine("  }");  //super_line
            WriteSuperStringFill12d(sw, "red", 1.0);

            for (int i = 1; i < VehTyreCount; i++)
            {
                // Extra right tyres step from the leftmost end toward the centre by the same
                // amount.
                leftmostPointofAxle = new Point2D(leftmostPointofAxle, acrossDirection * ((VehTyreWidth + VehTyreSpread) * -1));
                WriteSuperStringHeader12d(sw, "red", "VPT Right Tyre",true);
                sw.Write(WriteTyreTo12d(leftmostPointofAxle, UnitDirection, Side.right, VehTyreDia, VehTyreWidth));
                sw.WriteLine("  }");  //super_line
                WriteSuperStringFill12d(sw, "red", 1.0);
            }
        }

        /// <summary>
        /// Returns the four corners of a tyre rectangle as vertex text: Diameter long along
        /// TyreDirection, centred lengthwise on OutsidePoint, and Width wide.
        /// </summary>
        private string WriteTyreTo12d(Point2D OutsidePoint, Vector3 TyreDirection, Side SideOfVehicle, double Diameter, double Width)
        {
            StringBuilder sbtext = new StringBuilder();
            Vector3 acrossDirection = Vector3.Yaw(TyreDirection, Angles.Deg2Rad(-90.0));

            System.Collections.Generic.List<Point2D> pnts = new System.Collections.Generic.List<Point2D>();

            //Going clockwise around tyre.
            if (SideOfVehicle==Side.left)
            {
                // The first corner is half a diameter ahead of OutsidePoint; the walk then goes
                // across, back one full diameter, and across again.
                pnts.Add(new Point2D(OutsidePoint, TyreDirection * (Diameter / 2)));
                pnts.Add(new Point2D(pnts.Last(), acrossDirection * Width));
                pnts.Add(new Point2D(pnts.Last(), TyreDirection * (Diameter * -1)));
                pnts.Add(new Point2D(pnts.Last(), acrossDirection * (Width * -1)));
            }
            else
            {
                // Right tyres cross the opposite way, so for both sides the rectangle extends from
                // OutsidePoint toward the inside of the axle.
                pnts.Add(new Point2D(OutsidePoint, TyreDirection * (Diameter / 2)));
                pnts.Add(new Point2D(pnts.Last(), acrossDirection * (Width * -1)));
                pnts.Add(new Point2D(pnts.Last(), TyreDirection * (Diameter * -1)));
                pnts.Add(new Point2D(pnts.Last(), acrossDirection * Width));
            }

            foreach (Point2D p in pnts)
            {
                // The first corner is not repeated at the end; the closing edge depends on how the
                // caller's header marks the string.
                sbtext.AppendFormat("    {0:F8} {1:F8}{2}", p.X, p.Y, Environment.NewLine);
            }

            return sbtext.ToString();
        }

        /// <summary>
        /// Returns one symbol properties block as text. The numbers use default formatting, so with
        /// the defaults the size is written as 0.15.
        /// </summary>
        private string WriteSymbolDataProperties12d(string Style = "Circle Double", string Colour12d = "red", double size = 0.15, double rotation = 0, double offset = 0, double raise = 0.0)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("   properties {");
            sb.AppendFormat("      style     \"{0}\"{1}", Style, Environment.NewLine);
            sb.AppendFormat("      colour    {0}{1}", Colour12d, Environment.NewLine);
            sb.AppendFormat("      size      {0}{1}", size, Environment.NewLine);
            sb.AppendFormat("      rotation  {0}{1}", rotation, Environment.NewLine);
            sb.AppendFormat("      offset    {0}{1}", offset, Environment.NewLine);
            sb.AppendFormat("      raise    {0}{1}", raise, Environment.NewLine);
            sb.AppendLine("    }");

            return sb.ToString();
        }

        /// <summary>
        /// Writes the steering path as a single super string: vehicle attributes, one vertex per
        /// steering path point, and then per-vertex text, colour, annotation, symbol and attribute
        /// sections, each holding one entry for every point.
        /// </summary>
        private void WriteSteeringPathString12da(StreamWriter sw, double translateX = 0.0, double translateY = 0.0)
        {
            var linecolour12d = "green";
            var minimumRadiusColour12d = "red";
            var aboveMinimumRadiusColour12d = "green";
            int ptCounter = 0;

            string side12do = "";

            // side12do stays empty if SideOfPath is not Left, Centre or Right.
            if (SideOfPath == EnumVehLocationOnSteeringPath.Left)
            {
                side12do = "L";
            }
            else
            {
                {
                    if (SideOfPath == EnumVehLocationOnSteeringPath.Centre)
                    {
                        side12do = "C";
                    }
                    else if (SideOfPath == EnumVehLocationOnSteeringPath.Right)
                    {
                        side12do = "R";
                    }
                }
            }

            sw.WriteLine("string super {");
            sw.WriteLine("  name      \"VPT " + "Steering Path" + "\"");
            sw.WriteLine("  chainage  0");
            sw.WriteLine("  breakline line");
            sw.WriteLine("  colour    " + linecolour12d);
            sw.WriteLine("  style     \"1\"");
            sw.WriteLine("  attributes {");
            sw.WriteLine("    group {");
            sw.WriteLine("      name \"VEHICLE PATH\"");
            sw.WriteLine("      attributes {");
            sw.WriteLine("        text    \"Vehicle\"   \"" + VehicleName + "\"");
            sw.WriteLine("        text    \"Description\"   \"" + VehicleDescription + "\"");
            sw.WriteLine("        text    \"Coeff\"   \"" + CoeffFriction.ToString() + "\"");
            sw.WriteLine("        text    \"Side\"   \"" + side12do + "\"");
            sw.WriteLine("        text    \"Vehicle Height\"   \"" + VehicleHeight.ToString() + "\"");
            sw.WriteLine("        text    \"Vehicle Angle\"   \"" + VehicleAngle.ToString() + "\"");
            // Windows line breaks in the note are replaced by a literal backslash-n, so the note
            // stays inside one quoted value.
            sw.WriteLine("        text    \"Note\"   \"" + Regex.Replace(userNote, "\r\n", "\\n") + "\"");
            sw.WriteLine("        text    \"Envelope Offset\"   \"" + EnvelopeOffset.ToString() + "\"");
            sw.WriteLine("        text    \"Steering path Type\"   \"" + Type.ToString() + "\"");
            sw.WriteLine("        text    \"Steering path Name\"   \"" + SteeringPathName + "\"");
            sw.WriteLine("        text    \"Steering path ID\"   \"" + SteeringPathID + "\"");
            sw.WriteLine("        text    \"Steering path Created\"   \"" + DateTime.Now.ToString() + "\"");
            sw.WriteLine("        text    \"VPath Version\"   \"" + System.Windows.Forms.Application.ProductVersion + "\"");
            sw.WriteLine("      }");
            sw.WriteLine("    }");
            sw.WriteLine("  }");
            sw.WriteLine("  closed 0");
            sw.WriteLine("  data_2d {");

            foreach (PolyLineAlignmentPoint pnt in steeringPathPoints)
            {
                sw.WriteLine("    " + (pnt.Pnt.X + translateX).ToString("F8") + " " + (pnt.Pnt.Y + translateY).ToString("F8"));
                // ptCounter ends equal to the number of steering path points and sizes the
                // sections below.
                ptCounter += 1;
            }

            sw.WriteLine("  }");  //data_2d
            sw.WriteLine("  segment_text_data {");
            // Only the first segment carries the label of vehicle name, side and coefficient;
            // every later segment gets an empty string. With no points, this single entry is still
            // written.
            sw.WriteLine("    \"" + vehicleName + " " + side12do + " " + CoeffFriction.ToString() + "\"");



            for (int i = 1; i < ptCounter; i++)
            {
                sw.WriteLine("    \"\"");
            }

            sw.WriteLine("  }");  //segment_text_data
            sw.WriteLine("  colour_data {");

            // Writes one no_colour token per point, fifteen to a line. For 20 points the first
            // line gets tokens 1 to 15, and the second gets 16 to 20, ending with a line break at
            // the last token. With zero points nothing is written.
            var linecounter = 0;
            for (int i = 0; i < ptCounter; i++)
            {
                while (linecounter < ptCounter)
                {
                    for (int j = 1; j < 16; j++)
                    {
                        if (j == 1) sw.Write("    ");
                        linecounter += 1;

                        if (linecounter < ptCounter)
                            sw.Write("\"no_colour\" ");
                        else
                        {
                            sw.WriteLine("\"no_colour\" ");
                            break;
                        }
                    }
                    if (linecounter < ptCounter) sw.WriteLine();
                }
            }
            sw.WriteLine("  }");  // colour_data
            sw.WriteLine("  segment_annotate_data {");

            //This writes some more text properties for drawing the annotation with the collection of points.
            for (int i = 0; i < ptCounter; i++)
            {
                // Every point gets an identical annotation properties block.
                sw.WriteLine("   properties {");
                sw.WriteLine("      worldsize   1");
                sw.WriteLine("      textstyle   \"MR ROMANS\"");
                sw.WriteLine("      angle       0");
                sw.WriteLine("      x_factor    0.8");
                sw.WriteLine("      slant       0");
                sw.WriteLine("      offset      0");
                sw.WriteLine("      raise       -2");
                sw.WriteLine("      text_colour yellow");
                sw.WriteLine("      justify     \"top-centre\"");
                sw.WriteLine("    }");  //properties
            }

            sw.WriteLine("  }");  //segment_annotate_data


            sw.WriteLine("  symbol_data {");

            string colour12d = "";

            //This writes a symbol for each point.
            for (int i = 0; i < steeringPathPoints.Count; i++)
            {
                var pnt = steeringPathPoints[i];

                // Points whose absolute radius is below minimumRadiusCheckValue get a red symbol,
                // and all others green. With a check value of 12.5, a radius of -10 is red and a
                // radius of exactly 12.5 is green.
                if (Math.Abs(pnt.Radius) < minimumRadiusCheckValue)
                {
                    colour12d = minimumRadiusColour12d;
                }
                else
                {
                    colour12d = aboveMinimumRadiusColour12d;
                }

                sw.WriteLine("   properties {");
                sw.WriteLine("      style     \"Circle Double\"");
                sw.WriteLine("      colour    " + colour12d);
                sw.WriteLine("      size      0.15");
                sw.WriteLine("      rotation  0");
                sw.WriteLine("      offset    0");
                sw.WriteLine("      raise     0");
                sw.WriteLine("    }");  //properties
            }
            sw.WriteLine("  }");  //symbol_data
            sw.WriteLine("  vertex_attribute_data {");

            for (int i = 0; i < steeringPathPoints.Count; i++)
            {
                var pnt = steeringPathPoints[i];

                sw.WriteLine("    attributes {");
                // Radius and chainage are written with one decimal as per-vertex attributes.
                sw.WriteLine("text    \"Radius\"   \"" + string.Format("{0:F1}", pnt.Radius) + "\"");
                sw.WriteLine("text    \"Chainage\"   \"" + string.Format("{0:F1}", pnt.Chainage) + "\"");

                sw.WriteLine("    }");  //attributes

            }

            sw.WriteLine("  }");  //vertex_attribute_data

            sw.WriteLine("  segment_attribute_data {");

            // Each point gets an empty attributes block so the segment section has one entry per
            // point.
            for (int i = 0; i < steeringPathPoints.Count; i++)
            {
                sw.WriteLine("    attributes {");
                sw.WriteLine("    }");  //attributes

            }

            sw.WriteLine("  }");  //segment_attribute_data

            sw.WriteLine("}"); //string
        }

        #endregion

        /// <summary>
        /// Looks up the name among standard vehicles first, so a name present in both lists is
        /// described from the standard list. If neither list has it, the text is "Vehicle not
        /// found".
        /// </summary>
        public StringBuilder VehicleToText()
        {
            var sb = new StringBuilder("Vehicle not found");

            if (session.StandardVehicles.Find(VehicleName) != null)
            {
                sb = session.StandardVehicles.VehicleToText(VehicleName);
            }
            else if (session.CustomVehicles.Find(VehicleName) != null)
            {
                sb = session.CustomVehicles.CustomVehicleToText(VehicleName);
            }

            return sb;
        }

        /// <summary>
        /// Sets the Browsable flag on every property named in PropertiesToHide12d; the two methods
        /// below do the same for their own lists.
        /// </summary>
        public void Set12dPropertiesVisible(bool IsBrowsable)
        {
            foreach (string prop in PropertiesToHide12d)
            {
                SetBrowsableProperty(prop, IsBrowsable);
            }
        }

        public void Set3DenvelopePropertiesVisible(bool IsBrowsable)
        {
            foreach (string prop in PropertiesToHide3Denvelope)
            {
                SetBrowsableProperty(prop, IsBrowsable);
            }
        }

        public void SetFunctionNamePropertiesVisible(bool IsBrowsable)
        {
            foreach (string prop in PropertiesToHideFunctionName)
            {
                SetBrowsableProperty(prop, IsBrowsable);
            }
        }

        /// <summary>
        /// Sums the first unit's FO with the length of each unit, using LT when it is positive and
        /// LR otherwise. For example, FO 1.5, unit 0 with LT 0 and LR 8, and unit 1 with LT 10 give
        /// 19.5. Returns 0 when there is no swept path or it has no units.
        /// </summary>
        public double GetVehicleOverallLength()
        {
            double _VehicleLength = 0;

            if (vpCoreSweptPath != null && vpCoreSweptPath.Veh.Units.Count() > 0)
            {
                _VehicleLength = vpCoreSweptPath.Veh.Units[0].FO + (vpCoreSweptPath.Veh.Units[0].LT > 0 ? vpCoreSweptPath.Veh.Units[0].LT : vpCoreSweptPath.Veh.Units[0].LR);

                for (int i = 1; i < vpCoreSweptPath.Veh.Units.Count(); i++)
                {
                    _VehicleLength += vpCoreSweptPath.Veh.Units[i].LT > 0 ? vpCoreSweptPath.Veh.Units[i].LT : vpCoreSweptPath.Veh.Units[i].LR;
                }
            }

            return _VehicleLength;
        }

        public string GetTextInfoForDrawing()
        {
            // Known steering path classes are mapped to short labels; any other type keeps its
            // full type name.
            string type = GetType().ToString();

            if (type == "GARDANIA.VPath.SteeringPathHCUSP")
                type = "HCUSP";
            else if (type == "GARDANIA.VPath.SteeringPath12D")
                type = "12d element";
            else if (type == "GARDANIA.VPath.SteeringPathIPcurves")
                type = "IP curves";
            else if (type == "GARDANIA.VPath.SteeringPathTurnAngle")
                type = "Turn angle";
            else if (type == "GARDANIA.VPath.SteeringPathSegments")
                type = "Arc line segments";


            StringBuilder str = new StringBuilder();
            str.AppendLine(VehicleName);
            str.AppendLine(string.Format("Coeff: {0:0.00}", CoeffFriction));
            // The envelope offset line appears only when outputEnvelope is set.
            if (outputEnvelope == true)
                str.AppendLine(string.Format("Envelope offset: {0:0.0}", EnvelopeOffset));

            str.AppendLine("Steering path type: " + type);

            return str.ToString();
        }

        /// <summary>
        /// Changes the Browsable value of a property's attribute through reflection. The descriptor
        /// is looked up by type, not by instance. A name that matches no property is ignored.
        /// </summary>
        private void SetBrowsableProperty(string PropertyName, bool IsBrowsable = true)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(GetType())[PropertyName];
            if (descriptor != null)
            {
                BrowsableAttribute attribute = (BrowsableAttribute)descriptor.Attributes[typeof(BrowsableAttribute)];
                // The flag is held either in a field named Browsable, matched ignoring case, or in
                // an auto-property backing field, depending on the framework's attribute class, so
                // both names are tried.
                FieldInfo fieldToChange = attribute.GetType().GetField("Browsable", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase) ?? attribute.GetType().GetField("<Browsable>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
                fieldToChange.SetValue(attribute, IsBrowsable);
            }
        }

        /// <summary>
        /// Replaces a property's description text in the same way, trying a field named description
        /// and then the DescriptionValue backing field. Unknown property names are ignored.
        /// </summary>
        public void SetPropertyDescription(string PropertyName, string PropertyDescription)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(GetType())[PropertyName];
            if (descriptor != null)
            {
                DescriptionAttribute attribute = descriptor.Attributes[typeof(DescriptionAttribute)] as DescriptionAttribute;
                FieldInfo fieldToChange = attribute.GetType().GetField("description", BindingFlags.NonPublic | BindingFlags.Instance) ?? attribute.GetType().GetField("<DescriptionValue>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
                fieldToChange.SetValue(attribute, PropertyDescription);
            }
        }

        /// <summary>
        /// Searches the standard vehicles before the custom ones and returns null if the name is in
        /// neither list.
        /// </summary>
        private Vehicles.Vehicle GetVehicle()
        {
            Vehicles.Vehicle vehicle = session.StandardVehicles.Find(this.VehicleName);
            if (vehicle == null)
                vehicle = session.CustomVehicles.Find(this.VehicleName);
            return vehicle;
        }
    }
}
