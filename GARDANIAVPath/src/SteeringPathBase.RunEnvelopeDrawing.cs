using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;
using GARDANIA.VPath.Vehicles;
using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;
using C2 = Clipper2Lib;

namespace GARDANIA.VPath
{
    public abstract partial class SteeringPathBase
    {
        #region fields

        /// <summary>
        /// Name suffix of the steering path line on the drawing board.
        /// </summary>
        internal const string SteeringPathShapeSuffix = " - Steering path";

        /// <summary>
        /// Set by Session.DrawDetails before DrawDetails: draw this path's lines thicker.
        /// </summary>
        internal bool Highlighted;

        /// <summary>
        /// Decimal places Clipper2 keeps for the envelope (0.1 mm).
        /// </summary>
        private const int EnvelopePrecision = 4;

        /// <summary>
        /// Small growth (m) given to each unit outline before the union, so outlines that only
        /// touch merge; the union is shrunk back by it.
        /// </summary>
        private const double EnvelopeMergeGrowth = 0.001;

        /// <summary>
        /// The origin point last set or read, see OriginPoint.
        /// </summary>
        private CGpoint2D originPoint;

        #endregion

        #region properties

        /// <summary>
        /// StartX and StartY as one point for the path types' Origin. While they keep its values
        /// the same object is returned, since Mono's PropertyGrid raises PropertyValueChanged only
        /// when the value it reads back equals the one it set.
        /// </summary>
        protected CGpoint2D OriginPoint
        {
            get
            {
                if (originPoint == null || originPoint.X != StartX || originPoint.Y != StartY)
                {
                    originPoint = new CGpoint2D(StartX, StartY);
                }
                return originPoint;
            }
            set
            {
                originPoint = value;
                StartX = value.X;
                StartY = value.Y;
            }
        }

        #endregion

        #region abstract and virtual members

        /// <summary>
        /// Adds this path's shapes (steering path, envelope, swept path strings, vehicle outline)
        /// to the drawing board. By default the path is in world coordinates, drawn less the
        /// session translation.
        /// </summary>
        public virtual void DrawDetails(DrawBox DrawBox)
        {
            DrawPathShapes(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
        }

        /// <summary>
        /// The steering path points as text for the output window: "Type: " and the class name
        /// first, then the session translation, and point i on line 12 + i. The points are
        /// listed untranslated.
        /// </summary>
        public virtual StringBuilder GetSteeringPathPointsText()
        {
            StringBuilder textBuilder = new StringBuilder("Type: " + GetType().Name);
            textBuilder.AppendLine();
            textBuilder.AppendLine(String.Format("TranslateX: {0} - TranslateY: {1}", this.session.SessionSettings.TranslateDistanceX, this.session.SessionSettings.TranslateDistanceY));
            textBuilder.AppendLine(GetspPointsText(0.0, 0.0).ToString());
            return textBuilder;
        }

        /// <summary>
        /// A one-line description of where the path came from.
        /// </summary>
        public virtual string GetStringInfo()
        {
            return String.Format("{0} ({1} points)", SteeringPathName, steeringPathPoints.Count);
        }

        /// <summary>
        /// The properties every steering path has, as the session file element "SteeringPath".
        /// Subclasses add their Type element and their own properties.
        /// </summary>
        internal virtual XElement PropertiesToXML()
        {
            return new XElement("SteeringPath",
                new XElement("Name", SteeringPathName),
                new XElement("SteeringPathID", SteeringPathID),
                new XElement("VehicleName", vehicleName),
                new XElement("VehicleDescription", vehicleDescription),
                new XElement("VehicleDefinitionFile", vehicleDefinitionFile),
                new XElement("CoeffFriction", coeffFriction),
                new XElement("SideOfPath", sideOfPath.ToString()),
                new XElement("SingleLayerOutput", singleLayerOutput),
                new XElement("UserNote", userNote),
                new XElement("VehOutlineInterval", vehOutlineInterval),
                new XElement("SweptPathStringsToOutput", sweptPathStringsToOutput.ToString()),
                new XElement("OutputEnvelope", outputEnvelope),
                new XElement("EnvelopeOffset", envelopeOffset),
                new XElement("OpacityForEnvelope", opacityForEnvelope),
                new XElement("ShowInfoText", showInfoText),
                new XElement("ExportModelName", exportModelName),
                new XElement("OverwriteOrAdd", overwriteOrAdd.ToString()),
                new XElement("Create3Denvelope", create3Denvelope),
                new XElement("TinForDrape", tinForDrape),
                new XElement("VehicleHeight", vehicleHeight),
                new XElement("MappingFileSpec", mappingFileSpec),
                new XElement("MinimumRadiusCheckValue", minimumRadiusCheckValue),
                new XElement("SMALL_ResidualMoment", smallResidualMoment),
                new XElement("VehicleAngle", vehicleAngle),
                new XElement("StartX", StartX),
                new XElement("StartY", StartY),
                new XElement("StartBearing", StartBearing),
                new XElement("IsCheckedInTree", isCheckedInTree));
        }

        /// <summary>
        /// Reads back what PropertiesToXML writes, except the name, which the path was created
        /// with; a missing element leaves its value as it is. Subclasses call this first, then read
        /// their own properties and geometry.
        /// </summary>
        internal virtual void PropertiesFromXML(XElement el)
        {
            SteeringPathID = (string)el.Element("SteeringPathID") ?? SteeringPathID;
            vehicleName = (string)el.Element("VehicleName") ?? vehicleName;
            vehicleDescription = (string)el.Element("VehicleDescription") ?? vehicleDescription;
            vehicleDefinitionFile = (string)el.Element("VehicleDefinitionFile") ?? vehicleDefinitionFile;
            coeffFriction = Session.ReadDouble(el, "CoeffFriction", coeffFriction);
            sideOfPath = Session.ReadEnum(el, "SideOfPath", sideOfPath);
            singleLayerOutput = Session.ReadBool(el, "SingleLayerOutput", singleLayerOutput);
            evenIntervalDistance = Session.ReadDouble(el, "EvenIntervalDistance", evenIntervalDistance);
            userNote = (string)el.Element("UserNote") ?? userNote;
            vehOutlineInterval = Session.ReadDouble(el, "VehOutlineInterval", vehOutlineInterval);
            sweptPathStringsToOutput = Session.ReadEnum(el, "SweptPathStringsToOutput", sweptPathStringsToOutput);
            outputEnvelope = Session.ReadBool(el, "OutputEnvelope", outputEnvelope);
            envelopeOffset = Session.ReadDouble(el, "EnvelopeOffset", envelopeOffset);
            opacityForEnvelope = Session.ReadInt(el, "OpacityForEnvelope", opacityForEnvelope);
            showInfoText = Session.ReadBool(el, "ShowInfoText", showInfoText);
            exportModelName = (string)el.Element("ExportModelName") ?? exportModelName;
            overwriteOrAdd = Session.ReadEnum(el, "OverwriteOrAdd", overwriteOrAdd);
            create3Denvelope = Session.ReadBool(el, "Create3Denvelope", create3Denvelope);
            tinForDrape = (string)el.Element("TinForDrape") ?? tinForDrape;
            vehicleHeight = Session.ReadDouble(el, "VehicleHeight", vehicleHeight);
            mappingFileSpec = (string)el.Element("MappingFileSpec") ?? mappingFileSpec;
            minimumRadiusCheckValue = Session.ReadDouble(el, "MinimumRadiusCheckValue", minimumRadiusCheckValue);
            smallResidualMoment = Session.ReadDouble(el, "SMALL_ResidualMoment", smallResidualMoment);
            vehicleAngle = Session.ReadDouble(el, "VehicleAngle", vehicleAngle);
            StartX = Session.ReadDouble(el, "StartX", StartX);
            StartY = Session.ReadDouble(el, "StartY", StartY);
            StartBearing = Session.ReadDouble(el, "StartBearing", StartBearing);
            isCheckedInTree = Session.ReadBool(el, "IsCheckedInTree", isCheckedInTree);
        }

        #endregion

        #region run

        /// <summary>
        /// Finds the path's vehicle (GetVehicle: standard first, then custom) and keeps it in
        /// vehEdStd or vehEdCus. Returns "" or why it failed.
        /// </summary>
        private string SetEditorVehicle()
        {
            Vehicles.Vehicle vehicle = GetVehicle();
            if (vehicle == null)
            {
                return String.Format("Can't find {0} in loaded Vehicle Definition files.", VehicleName);
            }
            vehEdCus = vehicle as CustomVehicle;
            vehEdStd = vehEdCus == null ? vehicle : null;
            return vehicle.Units.Count == 0 ? String.Format("Vehicle {0} has no units.", VehicleName) : "";
        }

        /// <summary>
        /// Builds the core vehicle for a run from the editor vehicle: DKP, DT, MSA (degrees) and
        /// one VehicleUnit per unit from its parameter text. Returns "" or why it failed.
        /// </summary>
        internal string SetCoreVehicle()
        {
            string msg = SetEditorVehicle();
            if (msg.Length > 0) return msg;

            Vehicles.Vehicle vehicle = vehEdStd ?? vehEdCus;
            vpCoreVeh = new GARDANIA.VPathCore.Vehicle();
            vpCoreVeh.Name = vehicle.Name;
            vpCoreVeh.Description = vehicle.Description;
            vpCoreVeh.DKP = vehicle.DKP;
            vpCoreVeh.DT = vehicle.DT;
            vpCoreVeh.MSA = vehicle.MSA;
            vpCoreVeh.SMALL_ResidualMoment = SMALL_ResidualMoment;
            foreach (Unit unit in vehicle.Units)
            {
                vpCoreVeh.Units.Add(new VehicleUnit(unit.GetStackFormatText()));
            }
            return "";
        }

        /// <summary>
        /// Chainage from the first point, signed radius of the circle through each point and its
        /// neighbours (positive turning right, PositiveInfinity on a straight; the end points take
        /// their neighbour's) and the tangent bearing (the chord through the neighbours).
        /// </summary>
        void CalculatePolyLineGeometry()
        {
            int n = steeringPathPoints.Count;
            double chainage = 0.0;
            for (int i = 0; i < n; i++)
            {
                CGpoint2D p = steeringPathPoints[i].Pnt;
                if (i > 0)
                {
                    CGpoint2D prev = steeringPathPoints[i - 1].Pnt;
                    chainage += GARDANIA.COGO.Cmds.PointsDistance(prev.X, prev.Y, p.X, p.Y);
                }
                steeringPathPoints[i].Chainage = chainage;

                CGpoint2D a = steeringPathPoints[Math.Max(i - 1, 0)].Pnt;
                CGpoint2D b = steeringPathPoints[Math.Min(i + 1, n - 1)].Pnt;
                steeringPathPoints[i].Bearing = n > 1 ? GARDANIA.COGO.Cmds.PointsBearingRadians(a.X, a.Y, b.X, b.Y) : 0.0;
                steeringPathPoints[i].Radius = (i > 0 && i < n - 1) ? ThreePointRadius(a, p, b) : double.PositiveInfinity;
            }
            if (n > 2)
            {
                steeringPathPoints[0].Radius = steeringPathPoints[1].Radius;
                steeringPathPoints[n - 1].Radius = steeringPathPoints[n - 2].Radius;
            }
        }

        /// <summary>
        /// Radius of the circle through three points: negative when they turn left
        /// (anticlockwise), PositiveInfinity when they lie on a line.
        /// </summary>
        private static double ThreePointRadius(CGpoint2D a, CGpoint2D b, CGpoint2D c)
        {
            double ab = GARDANIA.COGO.Cmds.PointsDistance(a.X, a.Y, b.X, b.Y);
            double bc = GARDANIA.COGO.Cmds.PointsDistance(b.X, b.Y, c.X, c.Y);
            double ca = GARDANIA.COGO.Cmds.PointsDistance(c.X, c.Y, a.X, a.Y);
            // Twice the signed area; positive when c is left of a→b.
            double cross = GARDANIA.COGO.Cmds.isLeft(a.X, a.Y, b.X, b.Y, c.X, c.Y);
            if (Math.Abs(cross) <= 1e-9 * Math.Max(ab * bc, 1e-12))
            {
                return double.PositiveInfinity;
            }
            return -(ab * bc * ca) / (2.0 * cross);
        }

        #endregion

        #region envelope

        /// <summary>
        /// Builds the envelope of the run: EnvelopeUnionPolygons, the union of every unit outline
        /// (AL-AR-BR-BL) at every position (EnvelopeUnionPolygonsExpanded before the merge growth
        /// is taken off), and EnvelopeUnionOffsetPolygons, that union offset by EnvelopeOffset with
        /// round corners (none for a zero offset). All empty before a run.
        /// </summary>
        public void CreateEnvelopeUnionOffset()
        {
            EnvelopeUnionPolygons = new List<List<CGpoint2D>>();
            EnvelopeUnionPolygonsExpanded = new List<List<CGpoint2D>>();
            EnvelopeUnionOffsetPolygons = new List<List<CGpoint2D>>();
            if (vpCoreSweptPath == null || vpCoreSweptPath.VehPos.Count == 0) return;

            C2.PathsD outlines = new C2.PathsD();
            foreach (VehiclePosition vehPos in vpCoreSweptPath.VehPos)
            {
                foreach (UnitPosition unitPos in vehPos.UnitPos)
                {
                    outlines.Add(new C2.PathD
                    {
                        new C2.PointD(unitPos.AL.X, unitPos.AL.Y),
                        new C2.PointD(unitPos.AR.X, unitPos.AR.Y),
                        new C2.PointD(unitPos.BR.X, unitPos.BR.Y),
                        new C2.PointD(unitPos.BL.X, unitPos.BL.Y)
                    });
                }
            }

            C2.PathsD grown = C2.Clipper.InflatePaths(outlines, EnvelopeMergeGrowth, C2.JoinType.Miter, C2.EndType.Polygon, 2.0, EnvelopePrecision, 0.0);
            C2.PathsD expanded = C2.Clipper.Union(grown, null, C2.FillRule.NonZero, EnvelopePrecision);
            C2.PathsD union = C2.Clipper.InflatePaths(expanded, -EnvelopeMergeGrowth, C2.JoinType.Miter, C2.EndType.Polygon, 2.0, EnvelopePrecision, 0.0);

            EnvelopeUnionPolygonsExpanded = ToCGpointPolygons(expanded);
            EnvelopeUnionPolygons = ToCGpointPolygons(union);
            if (EnvelopeOffset > 0.0)
            {
                EnvelopeUnionOffsetPolygons = ToCGpointPolygons(C2.Clipper.InflatePaths(union, EnvelopeOffset, C2.JoinType.Round, C2.EndType.Polygon, 2.0, EnvelopePrecision, 0.01));
            }
        }

        private static List<List<CGpoint2D>> ToCGpointPolygons(C2.PathsD paths)
        {
            return paths.Select(path => path.Select(pt => new CGpoint2D(pt.x, pt.y)).ToList()).ToList();
        }

        #endregion

        #region drawing board

        /// <summary>
        /// Every shape of the path at (X − tx, Y − ty): the core's calculated path, the envelope,
        /// the steering path points, the swept path strings, the vehicle and the steering path
        /// line, in that order.
        /// </summary>
        protected void DrawPathShapes(DrawBox DrawBox, double tx, double ty)
        {
            DrawCoreCalculatedSteeringPath(DrawBox, tx, ty);
            DrawEnvelopePolygons(DrawBox, tx, ty);
            DrawSteeringPathPoints(DrawBox, tx, ty);
            DrawSweptPathStrings(DrawBox, tx, ty);
            DrawVehicleOutlineDrawBox(DrawBox, tx, ty);
            DrawSteeringPathPolyLine(DrawBox, tx, ty);
        }

        /// <summary>
        /// The core's calculated reference path (the CSP point of each vehicle position), dashed.
        /// </summary>
        protected void DrawCoreCalculatedSteeringPath(DrawBox DrawBox, double tx, double ty)
        {
            if (!VPathHasBeenRun || vpCoreSweptPath == null || vpCoreSweptPath.VehPos.Count < 2) return;
            PolylineShape shape = new PolylineShape(SteeringPathName + " - Calculated steering path", ElementColours.SteeringPathColor, Color.Transparent);
            foreach (VehiclePosition vehPos in vpCoreSweptPath.VehPos)
            {
                shape.AddGrip((float)(vehPos.p1.X - tx), (float)(vehPos.p1.Y - ty));
            }
            shape.LineDashStyle = DashStyle.Dash;
            AddShape(DrawBox, shape);
        }

        /// <summary>
        /// The envelope and its offset, filled at the path's opacity, when the envelope is output.
        /// </summary>
        protected void DrawEnvelopePolygons(DrawBox DrawBox, double tx, double ty)
        {
            if (!OutputEnvelope || !VPathHasBeenRun) return;
            int alpha = Math.Max(0, Math.Min(255, OpacityForEnvelope * 255 / 100));
            foreach (List<CGpoint2D> polygon in EnvelopeUnionOffsetPolygons)
            {
                PolygonShape shape = new PolygonShape(SteeringPathName + " - Envelope offset", ElementColours.EnvelopeOffsetColor,
                    Color.FromArgb(alpha, ElementColours.EnvelopeOffsetFillColor));
                AddGrips(shape, polygon, tx, ty);
                shape.LineDashStyle = ElementColours.EnvelopeOffsetLineStyle;
                AddShape(DrawBox, shape);
            }
            foreach (List<CGpoint2D> polygon in EnvelopeUnionPolygons)
            {
                PolygonShape shape = new PolygonShape(SteeringPathName + " - Envelope", ElementColours.EnvelopeColor,
                    Color.FromArgb(alpha, ElementColours.EnvelopeColor));
                AddGrips(shape, polygon, tx, ty);
                AddShape(DrawBox, shape);
            }
        }

        /// <summary>
        /// A small circle at each steering path point; red where the radius is under the check
        /// radius.
        /// </summary>
        protected void DrawSteeringPathPoints(DrawBox DrawBox, double tx, double ty)
        {
            for (int i = 0; i < steeringPathPoints.Count; i++)
            {
                PolyLineAlignmentPoint pnt = steeringPathPoints[i];
                Color colour = Math.Abs(pnt.Radius) < MinimumRadiusCheckValue ? Color.Red : ElementColours.SteeringPathColor;
                CircleShape shape = new CircleShape(i.ToString(CultureInfo.InvariantCulture),
                    new PointF((float)(pnt.Pnt.X - tx), (float)(pnt.Pnt.Y - ty)), 0.1f, colour, colour);
                AddShape(DrawBox, shape);
            }
        }

        /// <summary>
        /// The swept path point strings chosen by SweptPathStringsToOutput.
        /// </summary>
        protected void DrawSweptPathStrings(DrawBox DrawBox, double tx, double ty)
        {
            if (!VPathHasBeenRun || vpCoreSweptPath == null) return;
            foreach (string label in SweptPathStringLabels())
            {
                List<vpStringPoint> points = VPstringPoints.Where(p => p.label == label).ToList();
                if (points.Count < 2) continue;
                PolylineShape shape = new PolylineShape(SteeringPathName + " - " + label, ElementColours.SweptPathColor, Color.Transparent);
                foreach (vpStringPoint p in points)
                {
                    shape.AddGrip((float)(p.VPpoint.X - tx), (float)(p.VPpoint.Y - ty));
                }
                AddShape(DrawBox, shape);
            }
        }

        /// <summary>
        /// The vehicle at CurrentVehicleOutlineIndex: unit outlines, axles, tyres, tow points.
        /// </summary>
        protected void DrawVehicleOutlineDrawBox(DrawBox DrawBox, double tx, double ty)
        {
            if (!VPathHasBeenRun || vpCoreSweptPath == null || vpCoreSweptPath.VehPos.Count == 0) return;
            if (vehEdStd == null && vehEdCus == null && SetEditorVehicle().Length > 0) return;

            int index = Math.Max(0, Math.Min(CurrentVehicleOutlineIndex, vpCoreSweptPath.VehPos.Count - 1));
            Color colour = ElementColours.VehicleColor;
            for (int u = 0; u < vpCoreSweptPath.Veh.Units.Count; u++)
            {
                string name = SteeringPathName + " - Vehicle " + (u + 1).ToString(CultureInfo.InvariantCulture);
                List<TMRACADObject> objects = DXFUnit(u, index, -tx, -ty, name, 1);
                for (int i = 0; i < objects.Count; i++)
                {
                    Shape shape = null;
                    if (objects[i] is TMRACADPolyline)
                    {
                        TMRACADPolyline pl = (TMRACADPolyline)objects[i];
                        // The first polyline is the unit outline, the closed ones after it tyres.
                        shape = pl.Closed ? (Shape)new PolygonShape(name, colour, i == 0 ? Color.FromArgb(76, colour) : colour)
                                          : new PolylineShape(name, colour, Color.Transparent);
                        foreach (Point2D pt in pl.Points)
                        {
                            shape.AddGrip((float)pt.X, (float)pt.Y);
                        }
                    }
                    else if (objects[i] is TMRACADLine)
                    {
                        TMRACADLine line = (TMRACADLine)objects[i];
                        shape = new LineShape(name, new PointF((float)line.Start.X, (float)line.Start.Y), new PointF((float)line.End.X, (float)line.End.Y), colour);
                        shape.LineThickness = 0.075f;
                    }
                    else if (objects[i] is TMRACADCircle)
                    {
                        TMRACADCircle circle = (TMRACADCircle)objects[i];
                        shape = new CircleShape(name, new PointF((float)circle.Centre.X, (float)circle.Centre.Y), (float)circle.Radius, colour, colour);
                    }
                    if (shape != null)
                    {
                        shape.Tag = this;
                        DrawBox.Shapes.Add(shape);
                    }
                }
            }
        }

        /// <summary>
        /// The line through the steering path points.
        /// </summary>
        protected void DrawSteeringPathPolyLine(DrawBox DrawBox, double tx, double ty)
        {
            if (steeringPathPoints.Count < 2) return;
            PolylineShape shape = new PolylineShape(SteeringPathName + SteeringPathShapeSuffix, ElementColours.SteeringPathColor, Color.Transparent);
            AddGrips(shape, steeringPathPoints.Select(p => p.Pnt), tx, ty);
            AddShape(DrawBox, shape);
        }

        private ElementOptions ElementColours
        {
            get { return Session.SessionSettings.VPoptions.Element; }
        }

        private static void AddGrips(Shape shape, IEnumerable<CGpoint2D> points, double tx, double ty)
        {
            foreach (CGpoint2D pt in points)
            {
                shape.AddGrip((float)(pt.X - tx), (float)(pt.Y - ty));
            }
        }

        /// <summary>
        /// Tags the shape with this path, thickens it when the path is highlighted and adds it.
        /// </summary>
        private void AddShape(DrawBox drawBox, Shape shape)
        {
            shape.Tag = this;
            if (Highlighted && !(shape is CircleShape))
            {
                shape.LineThickness = 0.15f;
            }
            drawBox.Shapes.Add(shape);
        }

        /// <summary>
        /// The point string labels SweptPathStringsToOutput selects: the front corners of the first
        /// unit and the axle points of the last (Main), every label of every unit (AllPoints), or
        /// none.
        /// </summary>
        private IEnumerable<string> SweptPathStringLabels()
        {
            int units = vpCoreSweptPath.Veh.Units.Count;
            if (sweptPathStringsToOutput == EnumSweptPathStringsToOutput.Main)
            {
                return new[] { "AL1", "AR1", "CL" + units, "CR" + units };
            }
            if (sweptPathStringsToOutput == EnumSweptPathStringsToOutput.AllPoints)
            {
                return Enumerable.Range(1, units).SelectMany(u => new[] { "AL", "AR", "BL", "BR", "CL", "CR", "WL", "WR", "TP" }.Select(l => l + u));
            }
            return new string[0];
        }

        #endregion

        #region text

        /// <summary>
        /// Ten header lines, then one line per steering path point (so, after the two lines the
        /// subclass writes first, point i is on line 12 + i), at (X − tx, Y − ty). Radii under the
        /// check radius are marked *.
        /// </summary>
        protected StringBuilder GetspPointsText(double tx, double ty)
        {
            StringBuilder sb = new StringBuilder();
            double length = steeringPathPoints.Count > 0 ? steeringPathPoints.Last().Chainage : 0.0;
            sb.AppendLine("Steering path: " + SteeringPathName);
            sb.AppendLine("Vehicle: " + VehicleName + " - " + VehicleDescription);
            sb.AppendLine("Side of path: " + SideOfPath.ToString());
            sb.AppendLine(String.Format("Coefficient of friction: {0:0.00}", CoeffFriction));
            sb.AppendLine(String.Format("Interval: {0:0.000}", EvenIntervalDistance));
            sb.AppendLine(String.Format("Points: {0}  Length: {1:0.000}", steeringPathPoints.Count, length));
            sb.AppendLine(String.Format("Check radius: {0:0.0} (* = smaller radius)", MinimumRadiusCheckValue));
            sb.AppendLine("VPath run: " + (VPathHasBeenRun ? "Yes" : "No"));
            sb.AppendLine();
            sb.AppendLine(String.Format("{0,6} {1,16} {2,16} {3,12} {4,14} {5,12} {6,12}", "Point", "X", "Y", "Chainage", "Radius", "Bearing", "Steer(deg)"));
            for (int i = 0; i < steeringPathPoints.Count; i++)
            {
                PolyLineAlignmentPoint pnt = steeringPathPoints[i];
                string steer = VPathHasBeenRun && vpCoreSweptPath != null && i < vpCoreSweptPath.VehPos.Count
                    ? String.Format("{0,12:0.00}", Angles.Rad2Deg(vpCoreSweptPath.VehPos[i].SteeringAngle)) : String.Format("{0,12}", "-");
                sb.AppendLine(String.Format("{0,6} {1,16:0.000} {2,16:0.000} {3,12:0.000} {4,14:0.000} {5,12:0.0000} {6}{7}",
                    i, pnt.Pnt.X - tx, pnt.Pnt.Y - ty, pnt.Chainage, pnt.Radius, Angles.Rad2Deg(pnt.Bearing), steer,
                    Math.Abs(pnt.Radius) < MinimumRadiusCheckValue ? " *" : ""));
            }
            return sb;
        }

        #endregion

        #region DXF / AutoCAD

        /// <summary>
        /// Centre of the unit's front axle at a position: the middle of its front edge (AL-AR)
        /// moved FO back along the unit, plus (tx, ty). dir is the unit's heading (back to front).
        /// </summary>
        private Point2D GetFrontAxleCentre(int unit, int pos, out Vector3 dir, double tx, double ty)
        {
            UnitPosition unitPos = vpCoreSweptPath.VehPos[pos].UnitPos[unit];
            double ax = (unitPos.AL.X + unitPos.AR.X) / 2.0;
            double ay = (unitPos.AL.Y + unitPos.AR.Y) / 2.0;
            double bx = (unitPos.BL.X + unitPos.BR.X) / 2.0;
            double by = (unitPos.BL.Y + unitPos.BR.Y) / 2.0;
            double length = Math.Sqrt((ax - bx) * (ax - bx) + (ay - by) * (ay - by));
            dir = length > 0.0 ? new Vector3((ax - bx) / length, (ay - by) / length, 0.0) : new Vector3(0.0, 1.0, 0.0);
            double fo = vpCoreSweptPath.Veh.Units[unit].FO;
            return new Point2D(ax - dir.X * fo + tx, ay - dir.Y * fo + ty);
        }

        /// <summary>
        /// n zero bulges (straight segments).
        /// </summary>
        private List<double> Bulges(int n)
        {
            return Enumerable.Repeat(0.0, Math.Max(n, 0)).ToList();
        }

        /// <summary>
        /// The path as AutoCAD/DXF objects at (X + tx, Y + ty): the steering path and, after a
        /// run, the envelope and its offset (when output), the swept path point strings chosen by
        /// SweptPathStringsToOutput and the vehicle outlines. With SingleLayerOutput every object
        /// goes on one layer named after the path.
        /// </summary>
        public List<TMRACADObject> GetDXFObjects(double tx, double ty)
        {
            List<TMRACADObject> objects = new List<TMRACADObject>();
            if (steeringPathPoints.Count > 1)
            {
                objects.Add(TMRACADPolyFromVPPoly(tx, ty, steeringPathPoints.Select(p => p.Pnt).ToList(), SteeringPathName + "-Steering Path", 3));
            }

            if (VPathHasBeenRun && vpCoreSweptPath != null && vpCoreSweptPath.VehPos.Count > 0)
            {
                if (OutputEnvelope)
                {
                    foreach (List<CGpoint2D> polygon in EnvelopeUnionOffsetPolygons)
                        objects.Add(TMRACADPolyFromVPPoly(tx, ty, polygon, SteeringPathName + "-Envelope Offset", 6, "BYLAYER", true));
                    foreach (List<CGpoint2D> polygon in EnvelopeUnionPolygons)
                        objects.Add(TMRACADPolyFromVPPoly(tx, ty, polygon, SteeringPathName + "-Envelope", 3, "BYLAYER", true));
                }

                if (sweptPathStringsToOutput == EnumSweptPathStringsToOutput.AllPoints)
                    objects.AddRange(DXFVPAllPointsStrings(tx, ty));
                else if (sweptPathStringsToOutput == EnumSweptPathStringsToOutput.Main)
                    objects.AddRange(DXFVPMainPointsStrings(tx, ty));

                if (vehEdStd != null || vehEdCus != null || SetEditorVehicle().Length == 0)
                    objects.AddRange(DXFVehicleOutline(tx, ty));
            }

            if (SingleLayerOutput)
            {
                foreach (TMRACADObject o in objects)
                {
                    o.Layer = SteeringPathName;
                }
            }
            return objects;
        }

        #endregion
    }
}
