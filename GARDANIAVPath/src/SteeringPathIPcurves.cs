using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// A steering path through intersection points (IPs) joined by tangents, with an arc of each
    /// interior IP's radius (tangent length T = R·tan(Δ/2)). The IPs are board coordinates (no
    /// session translation); the tangent/arc line is resampled at the path's interval for the run.
    /// </summary>
    public class SteeringPathIPcurves : SteeringPathBase
    {
        private List<PointF> ipPoints;
        private DoubleCollection ipRadii;
        private bool applyTPBuffer;
        private double normaliseAngleTolerance;

        /// <summary>The IPs (the board's grips), in board coordinates.</summary>
        [Browsable(false)]
        public List<PointF> IPPoints
        {
            get { return ipPoints; }
            set { ipPoints = value; }
        }

        [Description("The radius at each IP (one per IP; the first and last IP have none). Expand to edit one IP Radius.")]
        [DisplayName("Radii:")]
        [Category("01: Input Settings")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TypeConverter(typeof(TypeConverterIPRadii))]
        public DoubleCollection IPRadii
        {
            get { return ipRadii; }
            set { ipRadii = value; }
        }

        [Description("The nominal even interval distance for the steering path points.")]
        [DisplayName("Interval:")]
        [Category("01: Input Settings")]
        [DefaultValue(1.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double Interval
        {
            get { return this.EvenIntervalDistance; }
            set { this.EvenIntervalDistance = value; }
        }

        [Description("True: the last tangent is extended beyond the last IP by the length of the vehicle, so the whole vehicle leaves the last curve.")]
        [DisplayName("Apply TP buffer:")]
        [Category("01: Input Settings")]
        [DefaultValue(false)]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool ApplyTPBuffer
        {
            get { return applyTPBuffer; }
            set { applyTPBuffer = value; }
        }

        [Description("(decimal degrees) An interior IP whose deflection angle is smaller than this is treated as lying on a straight: its arc is left out of the steering path.")]
        [DisplayName("Normalise Angle Tolerance:")]
        [Category("01: Input Settings")]
        [DefaultValue(0.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double NormaliseAngleTolerance
        {
            get { return normaliseAngleTolerance; }
            set { normaliseAngleTolerance = value; }
        }

        [Description("The handle of the AutoCAD polyline this path was read from.")]
        [DisplayName("AutoCAD handle:")]
        [Category("03: Information")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string AutoCADHandle
        {
            get;
            set;
        }

        /// <summary>The IP alignment shape shown on the drawing board, built from the IPs and radii when missing.</summary>
        [Browsable(false)]
        public IPAlignmentExShape Shape
        {
            get;
            set;
        }

        public SteeringPathIPcurves(string SteeringPathName, double Interval, Session Session)
            : base(SteeringPathName, Session)
        {
            ipPoints = new List<PointF>();
            ipRadii = new DoubleCollection();
            applyTPBuffer = false;
            normaliseAngleTolerance = 0.0;
            AutoCADHandle = "";
            base.EvenIntervalDistance = Interval;
            this.ExportModelName = Clean12dName(SteeringPathName);
            this.Type = SteeringPathType.IPcurves;
        }

        /// <summary>
        /// Keeps one radius per IP: missing interior radii get the default IP curve radius, extra
        /// ones are dropped.
        /// </summary>
        private void MatchRadiiToIPs()
        {
            while (ipRadii.Count > ipPoints.Count) ipRadii.RemoveAt(ipRadii.Count - 1);
            while (ipRadii.Count < ipPoints.Count) ipRadii.Add(IPAlignmentExShape.DefaultRadius);
        }

        /// <summary>
        /// Puts the IPs and radii into the shape (created when missing) and recomputes its points.
        /// </summary>
        internal void UpdateShape()
        {
            MatchRadiiToIPs();
            if (this.Shape == null)
            {
                this.Shape = new IPAlignmentExShape(this.SteeringPathName, this.Session.SessionSettings.VPoptions.Element.SteeringPathColor);
            }
            this.Shape.Name = this.SteeringPathName;
            this.Shape.Tag = this;
            this.Shape.NominalInterval = SteeringPathTypeHelpers.ArcStep(this.EvenIntervalDistance);
            this.Shape.Grips.Clear();
            foreach (PointF p in ipPoints)
                this.Shape.Grips.Add(new ShapeGrip(p.X, p.Y));
            this.Shape.ipRadii.Clear();
            foreach (double r in ipRadii)
                this.Shape.ipRadii.Add(r);
            this.Shape.UpdatePoints();
        }

        /// <summary>Deflection angle at interior IP i in radians (+ right, - left).</summary>
        private double Deflection(int i)
        {
            double b1 = GARDANIA.COGO.Cmds.PointsBearingRadians(ipPoints[i - 1].X, ipPoints[i - 1].Y, ipPoints[i].X, ipPoints[i].Y);
            double b2 = GARDANIA.COGO.Cmds.PointsBearingRadians(ipPoints[i].X, ipPoints[i].Y, ipPoints[i + 1].X, ipPoints[i + 1].Y);
            double d = b2 - b1;
            while (d > Math.PI) d -= 2.0 * Math.PI;
            while (d <= -Math.PI) d += 2.0 * Math.PI;
            return d;
        }

        /// <summary>
        /// Builds the tangent/arc line through the IPs, leaves out IPs under the angle tolerance,
        /// adds the TP buffer when asked, and resamples it at the interval into PolyLinePoints.
        /// Fewer than two IPs leave the points unchanged.
        /// </summary>
        public override void ProcessAlignmentGeometry()
        {
            if (ipPoints.Count < 2) return;
            UpdateShape();
            List<PointF> line = this.Shape.Points;

            // IPs with a deflection below the tolerance: the line is computed without them.
            List<int> kept = new List<int> { 0 };
            for (int i = 1; i < ipPoints.Count - 1; i++)
            {
                if (Math.Abs(Deflection(i)) >= COGOConvert.DecimalDegrees2Radians(normaliseAngleTolerance)) kept.Add(i);
            }
            kept.Add(ipPoints.Count - 1);
            if (kept.Count < ipPoints.Count)
            {
                IPAlignmentExShape filtered = new IPAlignmentExShape(this.SteeringPathName, this.Shape.LineColor);
                filtered.NominalInterval = this.Shape.NominalInterval;
                foreach (int i in kept)
                    filtered.Grips.Add(new ShapeGrip(ipPoints[i].X, ipPoints[i].Y));
                filtered.ipRadii.Clear();
                foreach (int i in kept)
                    filtered.ipRadii.Add(ipRadii[i]);
                filtered.UpdatePoints();
                line = filtered.Points;
            }

            line = new List<PointF>(line);
            if (applyTPBuffer && line.Count > 1)
            {
                double length = VehicleLength();
                PointF a = line[line.Count - 2];
                PointF b = line[line.Count - 1];
                double d = GARDANIA.COGO.Cmds.PointsDistance(a.X, a.Y, b.X, b.Y);
                if (length > 0.0 && d > 0.0)
                    line.Add(new PointF((float)(b.X + (b.X - a.X) / d * length), (float)(b.Y + (b.Y - a.Y) / d * length)));
            }
            this.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(line, this.EvenIntervalDistance);
        }

        /// <summary>Overall length of the path's vehicle from the session's vehicles, 0 if not found.</summary>
        private double VehicleLength()
        {
            Vehicles.Vehicle vehicle = this.session.StandardVehicles.Find(this.VehicleName);
            if (vehicle == null) vehicle = this.session.CustomVehicles.Find(this.VehicleName);
            return vehicle == null ? 0.0 : Convert.ToDouble(vehicle.GetVehicleLength());
        }

        /// <summary>
        /// Can run VPath query: a vehicle, friction, side, at least two IPs, a radius greater than
        /// 0 at each interior IP, and tangents that fit between the IPs.
        /// </summary>
        /// <returns>"" when it can run, else the reason.</returns>
        public override string CanRunVPathCore()
        {
            string errors = SteeringPathTypeHelpers.CheckVehicleSettings(this);
            if (errors.Length > 0) return errors;
            if (ipPoints.Count < 2) return "An IP curves path needs at least two IPs.";
            if (this.EvenIntervalDistance <= 0.0) return "Interval must be greater than 0.";
            double[] tangents = new double[ipPoints.Count];
            for (int i = 1; i < ipPoints.Count - 1; i++)
            {
                double radius = i < ipRadii.Count ? ipRadii[i] : IPAlignmentExShape.DefaultRadius;
                if (radius <= 0.0) return string.Format("IP Radius {0} must be greater than 0.", i + 1);
                double deflection = Math.Abs(Deflection(i));
                if (deflection > Math.PI - 0.001) return string.Format("IP {0} turns back on itself.", i + 1);
                tangents[i] = radius * Math.Tan(deflection / 2.0);
            }
            for (int i = 0; i < ipPoints.Count - 1; i++)
            {
                double leg = GARDANIA.COGO.Cmds.PointsDistance(ipPoints[i].X, ipPoints[i].Y, ipPoints[i + 1].X, ipPoints[i + 1].Y);
                if (tangents[i] + tangents[i + 1] > leg + 0.001)
                    return string.Format("The curves at IP {0} and IP {1} overlap ({2:0.00}m of tangents on {3:0.00}m): reduce the radii.", i + 1, i + 2, tangents[i] + tangents[i + 1], leg);
            }
            return "";
        }

        /// <summary>
        /// Replaces the IPs and radii with those of an AutoCAD polyline (world coordinates, made
        /// board coordinates by the session translation): its straight segments are tangents, each arc segment (bulge = tan(arc angle/4), + anticlockwise) gives an IP
        /// where the tangents at its ends meet, with radius chord / (2·sin(angle/2)). A corner
        /// between two straights becomes an IP with the default radius.
        /// </summary>
        /// <param name="pl">The polyline: Points (Point2D), Bulges (one per vertex), Handle.</param>
        /// <param name="msgs">What was changed or why it failed.</param>
        /// <param name="Reverse">True: take the vertices from the last to the first.</param>
        /// <returns>True when the path now holds the polyline's IPs.</returns>
        public bool FromAutoCADPolyline(dynamic pl, out string msgs, bool Reverse = false)
        {
            StringBuilder messages = new StringBuilder();
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            List<double> bulges = new List<double>();
            try
            {
                foreach (dynamic p in pl.Points)
                {
                    xs.Add((double)p.X);
                    ys.Add((double)p.Y);
                }
                foreach (dynamic b in pl.Bulges)
                    bulges.Add((double)b);
            }
            catch (Exception x)
            {
                msgs = "The polyline could not be read: " + x.Message + Environment.NewLine;
                return false;
            }
            string handle = "";
            try
            {
                handle = (string)pl.Handle;
            }
            catch (Exception)
            {
            }
            while (bulges.Count < xs.Count) bulges.Add(0.0);

            // Repeated vertices carry a segment of no length: drop them.
            for (int i = xs.Count - 1; i > 0; i--)
            {
                if (GARDANIA.COGO.Cmds.PointsDistance(xs[i - 1], ys[i - 1], xs[i], ys[i]) < 1e-6)
                {
                    bulges[i - 1] = bulges[i];
                    xs.RemoveAt(i);
                    ys.RemoveAt(i);
                    bulges.RemoveAt(i);
                }
            }
            if (xs.Count < 2)
            {
                msgs = "The polyline needs at least two vertices." + Environment.NewLine;
                return false;
            }

            if (Reverse)
            {
                // Segment k of the reversed line is segment n-2-k run backwards: its bulge changes sign.
                int n = xs.Count;
                List<double> reversedBulges = new List<double>();
                for (int k = 0; k < n - 1; k++) reversedBulges.Add(-bulges[n - 2 - k]);
                reversedBulges.Add(0.0);
                xs.Reverse();
                ys.Reverse();
                bulges = reversedBulges;
            }

            // The polyline is in world coordinates, the IPs in board coordinates.
            this.session.SetTranslationIfUnset(xs[0], ys[0]);
            double tx = this.session.SessionSettings.TranslateDistanceX;
            double ty = this.session.SessionSettings.TranslateDistanceY;
            for (int i = 0; i < xs.Count; i++)
            {
                xs[i] -= tx;
                ys[i] -= ty;
            }

            List<PointF> newIPs = new List<PointF> { new PointF((float)xs[0], (float)ys[0]) };
            DoubleCollection newRadii = new DoubleCollection { 0.0 };
            int last = xs.Count - 1;
            for (int i = 0; i < last; i++)
            {
                double bulge = bulges[i];
                if (Math.Abs(bulge) < 1e-9)
                {
                    // A straight followed by a straight: their shared vertex is an IP when the line turns there.
                    if (i + 1 < last && Math.Abs(bulges[i + 1]) < 1e-9)
                    {
                        double b1 = GARDANIA.COGO.Cmds.PointsBearingRadians(xs[i], ys[i], xs[i + 1], ys[i + 1]);
                        double b2 = GARDANIA.COGO.Cmds.PointsBearingRadians(xs[i + 1], ys[i + 1], xs[i + 2], ys[i + 2]);
                        if (Math.Abs(Math.Sin(b2 - b1)) > 1e-9 || Math.Cos(b2 - b1) < 0.0)
                        {
                            newIPs.Add(new PointF((float)xs[i + 1], (float)ys[i + 1]));
                            newRadii.Add(IPAlignmentExShape.DefaultRadius);
                            messages.AppendLine(string.Format("Vertex {0} has no arc: the default radius {1} is used.", i + 2, IPAlignmentExShape.DefaultRadius));
                        }
                    }
                    continue;
                }
                double theta = 4.0 * Math.Atan(bulge);
                if (Math.Abs(theta) >= Math.PI - 1e-6)
                {
                    msgs = messages.ToString() + string.Format("The arc after vertex {0} turns 180 degrees or more: it has no IP.", i + 1) + Environment.NewLine;
                    return false;
                }
                double chord = GARDANIA.COGO.Cmds.PointsDistance(xs[i], ys[i], xs[i + 1], ys[i + 1]);
                double radius = chord / (2.0 * Math.Sin(Math.Abs(theta) / 2.0));
                double tangent = radius * Math.Tan(Math.Abs(theta) / 2.0);
                // Maths angles (anticlockwise from east): the arc leaves at the chord's angle less half the arc angle.
                double startAngle = Math.Atan2(ys[i + 1] - ys[i], xs[i + 1] - xs[i]) - theta / 2.0;
                newIPs.Add(new PointF((float)(xs[i] + tangent * Math.Cos(startAngle)), (float)(ys[i] + tangent * Math.Sin(startAngle))));
                newRadii.Add(radius);
            }
            newIPs.Add(new PointF((float)xs[last], (float)ys[last]));
            newRadii.Add(0.0);

            this.ipPoints = newIPs;
            this.ipRadii = newRadii;
            this.AutoCADHandle = handle ?? "";
            ProcessAlignmentGeometry();
            messages.AppendLine(string.Format("{0} IPs read from the polyline{1}.", newIPs.Count, Reverse ? " (reversed)" : ""));
            msgs = messages.ToString();
            return true;
        }

        internal override XElement PropertiesToXML()
        {
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "IP curves"),
                new XElement("EvenIntervalDistance", this.EvenIntervalDistance),
                new XElement("ApplyTPBuffer", this.applyTPBuffer),
                new XElement("NormaliseAngleTolerance", this.normaliseAngleTolerance),
                new XElement("AutoCADHandle", this.AutoCADHandle ?? "")
                );
            vpXML.Add(SteeringPathTypeHelpers.PointsToXML("IPPoints", this.ipPoints));
            XElement radiiXML = new XElement("IPRadii");
            foreach (double r in this.ipRadii)
                radiiXML.Add(new XElement("Radius", r));
            vpXML.Add(radiiXML);
            return vpXML;
        }

        internal override void PropertiesFromXML(XElement el)
        {
            base.PropertiesFromXML(el);
            this.applyTPBuffer = Session.ReadBool(el, "ApplyTPBuffer", this.applyTPBuffer);
            this.normaliseAngleTolerance = Session.ReadDouble(el, "NormaliseAngleTolerance", this.normaliseAngleTolerance);
            this.AutoCADHandle = (string)el.Element("AutoCADHandle") ?? "";
            this.ipPoints = SteeringPathTypeHelpers.PointsFromXML(el, "IPPoints");
            this.ipRadii = new DoubleCollection();
            XElement radiiXML = el.Element("IPRadii");
            if (radiiXML != null)
            {
                foreach (XElement r in radiiXML.Elements("Radius"))
                    this.ipRadii.Add((double)r);
            }
            ProcessAlignmentGeometry();
        }

        public override void DrawDetails(DrawBox DrawBox)
        {
            // Board coordinates: nothing is translated.
            base.DrawPathShapes(DrawBox, 0.0, 0.0);
            // The IP alignment itself, on top, so it can be selected and its grips edited.
            if (this.Shape == null && ipPoints.Count > 1) UpdateShape();
            if (this.Shape != null)
            {
                this.Shape.Name = this.SteeringPathName;
                DrawBox.Shapes.Add(this.Shape);
            }
        }

        public override void Export12d(string ExportFileSpec)
        {
            // Board coordinates go back to the world by the session translation.
            Export12dascii(ExportFileSpec, this.session.SessionSettings.TranslateDistanceX, this.session.SessionSettings.TranslateDistanceY);
        }
    }

    /// <summary>
    /// Shows the IP radii as one line ("Radii:") that expands to an "IP Radius n" item for each
    /// interior IP, so a single radius edit reports a label starting "IP Radius".
    /// </summary>
    public class TypeConverterIPRadii : TypeConverterText
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            List<PropertyDescriptor> items = new List<PropertyDescriptor>();
            DoubleCollection radii = value as DoubleCollection;
            if (radii != null)
            {
                for (int i = 1; i < radii.Count - 1; i++)
                    items.Add(new IPRadiusPropertyDescriptor(i));
            }
            return new PropertyDescriptorCollection(items.ToArray());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                culture = culture ?? CultureInfo.CurrentCulture;
                DoubleCollection radii = new DoubleCollection();
                foreach (string part in text.Split(new string[] { culture.TextInfo.ListSeparator, " ", ";" }, StringSplitOptions.RemoveEmptyEntries))
                    radii.Add(double.Parse(part, NumberStyles.Float, culture));
                return radii;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            DoubleCollection radii = value as DoubleCollection;
            if (destinationType == typeof(string) && radii != null)
            {
                culture = culture ?? CultureInfo.CurrentCulture;
                return string.Join(culture.TextInfo.ListSeparator + " ", radii.Select(r => r.ToString("0.###", culture)));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>One IP's radius inside the radii collection, labelled "IP Radius n" (n from 1).</summary>
    public class IPRadiusPropertyDescriptor : PropertyDescriptor
    {
        private readonly int index;

        public IPRadiusPropertyDescriptor(int index)
            : base("IP Radius " + (index + 1).ToString(), new Attribute[] { new DescriptionAttribute("The radius of the arc at this IP.") })
        {
            this.index = index;
        }

        public override Type ComponentType { get { return typeof(DoubleCollection); } }
        public override bool IsReadOnly { get { return false; } }
        public override Type PropertyType { get { return typeof(double); } }
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return false; }

        public override object GetValue(object component)
        {
            return ((DoubleCollection)component)[index];
        }

        public override void SetValue(object component, object value)
        {
            ((DoubleCollection)component)[index] = Convert.ToDouble(value);
            OnValueChanged(component, EventArgs.Empty);
        }
    }
}
