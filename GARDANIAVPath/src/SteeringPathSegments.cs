using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// A steering path made of line and arc segments chained from an origin point and start
    /// bearing: each segment starts where the one before ends, on its end bearing. World
    /// coordinates; bearings in decimal degrees clockwise from north (StartBearing holds degrees).
    /// </summary>
    public class SteeringPathSegments : SteeringPathBase
    {
        private List<PathSegment> segments;

        [Description("The start point of the first segment (X, Y).")]
        [DisplayName("Steering path origin point:")]
        [Category("01: Input Settings")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TypeConverter(typeof(TypeConverterOriginPoint))]
        public CGpoint2D Origin
        {
            get { return OriginPoint; }
            set { OriginPoint = value; }
        }

        [Description("(decimal degrees) The bearing at the origin point, clockwise from north.")]
        [DisplayName("Steering path start bearing:")]
        [Category("01: Input Settings")]
        [DefaultValue(0.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double StartBearingDegrees
        {
            get { return this.StartBearing; }
            set { this.StartBearing = value; }
        }

        [Description("The line and arc segments of the steering path, in order.")]
        [DisplayName("Segments:")]
        [Category("01: Input Settings")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Editor(typeof(SegmentCollectionEditor), typeof(UITypeEditor))]
        public List<PathSegment> Segments
        {
            get { return segments; }
            set { segments = value; }
        }

        public SteeringPathSegments(string SteeringPathName, Session Session)
            : base(SteeringPathName, Session)
        {
            segments = new List<PathSegment>();
            base.EvenIntervalDistance = 1.0;
            this.ExportModelName = Clean12dName(SteeringPathName);
            this.Type = SteeringPathType.Segments;
        }

        /// <summary>
        /// Chains the segments from the origin and start bearing and resamples the line at the
        /// interval into PolyLinePoints. Segments that can't be drawn (no length, no radius) are
        /// skipped.
        /// </summary>
        public override void ProcessAlignmentGeometry()
        {
            List<CGpoint2D> points = new List<CGpoint2D> { new CGpoint2D(this.StartX, this.StartY) };
            double x = this.StartX;
            double y = this.StartY;
            double bearing = COGOConvert.DecimalDegrees2Radians(this.StartBearing);
            foreach (PathSegment segment in segments)
            {
                if (segment.Length <= 0.0) continue;
                ArcSegment arc = segment as ArcSegment;
                if (arc == null)
                {
                    SteeringPathTypeHelpers.AddLine(points, ref x, ref y, bearing, segment.Length);
                }
                else if (arc.Radius > 0.0)
                {
                    double deflection = (arc.Length / arc.Radius) * (arc.Turn == TurnDirection.Right ? 1.0 : -1.0);
                    SteeringPathTypeHelpers.AddArc(points, ref x, ref y, ref bearing, arc.Radius, deflection, SteeringPathTypeHelpers.ArcStep(this.EvenIntervalDistance));
                }
            }
            this.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(points, this.EvenIntervalDistance);
        }

        /// <summary>
        /// Can run VPath query: a vehicle, friction, side, at least one segment, every segment
        /// with a length and every arc with a radius greater than 0.
        /// </summary>
        /// <returns>"" when it can run, else the reason.</returns>
        public override string CanRunVPathCore()
        {
            string errors = SteeringPathTypeHelpers.CheckVehicleSettings(this);
            if (errors.Length > 0) return errors;
            if (segments.Count == 0) return "Add at least one segment.";
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i].Length <= 0.0) return string.Format("Segment {0}: length must be greater than 0.", i + 1);
                ArcSegment arc = segments[i] as ArcSegment;
                if (arc != null && arc.Radius <= 0.0) return string.Format("Segment {0}: radius must be greater than 0.", i + 1);
            }
            if (this.EvenIntervalDistance <= 0.0) return "Interval must be greater than 0.";
            return "";
        }

        internal override XElement PropertiesToXML()
        {
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "Arc line segments"),
                new XElement("EvenIntervalDistance", this.EvenIntervalDistance)
                );
            XElement segmentsXML = new XElement("Segments");
            foreach (PathSegment segment in segments)
            {
                ArcSegment arc = segment as ArcSegment;
                if (arc == null)
                    segmentsXML.Add(new XElement("Line", new XAttribute("Length", segment.Length)));
                else
                    segmentsXML.Add(new XElement("Arc", new XAttribute("Length", arc.Length), new XAttribute("Radius", arc.Radius), new XAttribute("Turn", arc.Turn.ToString())));
            }
            vpXML.Add(segmentsXML);
            return vpXML;
        }

        internal override void PropertiesFromXML(XElement el)
        {
            base.PropertiesFromXML(el);
            this.segments = new List<PathSegment>();
            XElement segmentsXML = el.Element("Segments");
            if (segmentsXML != null)
            {
                foreach (XElement s in segmentsXML.Elements())
                {
                    if (s.Name == "Arc")
                        segments.Add(new ArcSegment((double)s.Attribute("Length"), (double)s.Attribute("Radius"), (TurnDirection)Enum.Parse(typeof(TurnDirection), (string)s.Attribute("Turn"))));
                    else if (s.Name == "Line")
                        segments.Add(new LineSegment((double)s.Attribute("Length")));
                }
            }
            ProcessAlignmentGeometry();
        }

        public override void Export12d(string ExportFileSpec)
        {
            // World coordinates are written as they are.
            Export12dascii(ExportFileSpec, 0.0, 0.0);
        }
    }

    /// <summary>The way an arc segment turns, seen in the direction of travel.</summary>
    public enum TurnDirection
    {
        Left,
        Right
    }

    /// <summary>One segment of a SteeringPathSegments path.</summary>
    public abstract class PathSegment
    {
        [Description("The length of the segment along the path.")]
        [DisplayName("Length:")]
        [DefaultValue(10.0)]
        public double Length { get; set; }

        protected PathSegment(double length)
        {
            Length = length;
        }
    }

    /// <summary>A straight segment.</summary>
    public class LineSegment : PathSegment
    {
        public LineSegment() : this(10.0) { }

        public LineSegment(double length) : base(length) { }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "Line {0:0.###}m", Length);
        }
    }

    /// <summary>An arc segment of the given radius and arc length, turning left or right.</summary>
    public class ArcSegment : PathSegment
    {
        [Description("The radius of the arc.")]
        [DisplayName("Radius:")]
        [DefaultValue(15.0)]
        public double Radius { get; set; }

        [Description("The way the arc turns, seen in the direction of travel.")]
        [DisplayName("Turn:")]
        [DefaultValue(TurnDirection.Right)]
        public TurnDirection Turn { get; set; }

        public ArcSegment() : this(10.0, 15.0, TurnDirection.Right) { }

        public ArcSegment(double length, double radius, TurnDirection turn) : base(length)
        {
            Radius = radius;
            Turn = turn;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "Arc {0:0.###}m R{1:0.###} {2}", Length, Radius, Turn);
        }
    }

    /// <summary>
    /// The property grid's editor for the segments: adds line or arc segments, and raises
    /// SegmentFormClosed when its form closes so the path can be run again.
    /// </summary>
    public class SegmentCollectionEditor : CollectionEditor
    {
        /// <summary>Raised when any segment editor form closes.</summary>
        public static event FormClosedEventHandler SegmentFormClosed;

        public SegmentCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(PathSegment);
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(LineSegment), typeof(ArcSegment) };
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();
            form.Text = "Arc line segments";
            form.FormClosed += (s, e) =>
            {
                if (SegmentFormClosed != null) SegmentFormClosed(s, e);
            };
            return form;
        }
    }
}
