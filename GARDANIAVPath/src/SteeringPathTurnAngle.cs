/*
 * Builds a steering path from an origin, a start bearing, one arc and an exit straight, and keeps
 * those parameters for the property grid and the session XML. ProcessAlignmentGeometry walks the
 * arc and then the straight from the origin, carrying the position and bearing between the two
 * steps by reference. It then resamples the result at the even interval into PolyLinePoints.
 * CanRunVPathCore checks the same parameters before a run, and PropertiesFromXML reads them back
 * and then rebuilds the points so they match what was loaded.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// A steering path that leaves an origin point on a start bearing, turns through an angle on
    /// one radius and runs out along an exit tangent. World coordinates; bearings in decimal
    /// degrees clockwise from north (StartBearing holds degrees).
    /// </summary>
    public class SteeringPathTurnAngle : SteeringPathBase
    {
        /// <summary>
        /// Only the radius, angle and tangent are held here; the origin, start bearing and interval
        /// are inherited members reached through this.
        /// </summary>
        private double radius;
        private double angleOfTurn;
        private double exitTangentLength;

        [Description("The start point of the turn (X, Y).")]
        [DisplayName("Origin point:")]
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
        [DisplayName("Start Bearing:")]
        [Category("01: Input Settings")]
        [DefaultValue(0.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double StartBearingDegrees
        {
            get { return this.StartBearing; }
            set { this.StartBearing = value; }
        }

        [Description("The radius of the turn.")]
        [DisplayName("Radius:")]
        [Category("01: Input Settings")]
        [DefaultValue(15.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// The angle is stored in degrees and converted to radians only when the geometry is built
        /// or checked.
        /// </summary>
        [Description("(decimal degrees) The angle turned: positive turns right (clockwise), negative turns left.")]
        [DisplayName("Angle of turn:")]
        [Category("01: Input Settings")]
        [DefaultValue(90.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double AngleOfTurn
        {
            get { return angleOfTurn; }
            set { angleOfTurn = value; }
        }

        [Description("The length of the straight after the turn.")]
        [DisplayName("Length of exit tangent:")]
        [Category("01: Input Settings")]
        [DefaultValue(20.0)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double ExitTangentLength
        {
            get { return exitTangentLength; }
            set { exitTangentLength = value; }
        }

        public SteeringPathTurnAngle(string SteeringPathName, Session Session)
            : base(SteeringPathName, Session)
        {
            // With no session settings the radius falls back to 15, the same value as its
            // DefaultValue; the angle and tangent always start at 90 and 20.
            radius = Session.SessionSettings != null ? Session.SessionSettings.DefaultIPcurveRadius : 15.0;
            angleOfTurn = 90.0;
            exitTangentLength = 20.0;
            base.EvenIntervalDistance = 1.0;
            this.ExportModelName = Clean12dName(SteeringPathName);
            this.Type = SteeringPathType.TurnAngle;
        }

        /// <summary>
        /// Origin, arc through the angle of turn, exit tangent, resampled at the interval into
        /// PolyLinePoints.
        /// </summary>
        public override void ProcessAlignmentGeometry()
        {
            List<CGpoint2D> points = new List<CGpoint2D> { new CGpoint2D(this.StartX, this.StartY) };
            double x = this.StartX;
            double y = this.StartY;
            double bearing = COGOConvert.DecimalDegrees2Radians(this.StartBearing);
            // AddArc moves x, y and bearing to the arc's end, so the exit straight starts there on
            // the turned bearing: from bearing 0 with an angle of 90, the straight leaves on
            // bearing 90 degrees. The angle's sign goes through unchanged as the deflection, as
            // the segments path does with positive deflections for right turns.
            SteeringPathTypeHelpers.AddArc(points, ref x, ref y, ref bearing, radius, COGOConvert.DecimalDegrees2Radians(angleOfTurn), SteeringPathTypeHelpers.ArcStep(this.EvenIntervalDistance));
            // With a zero tangent no straight is added, so the path ends at the end of the arc.
            if (exitTangentLength > 0.0)
                SteeringPathTypeHelpers.AddLine(points, ref x, ref y, bearing, exitTangentLength);
            // Resampling evens out the spacing of the arc steps and the straight: radius 15, angle
            // 90 and tangent 20 give a path of about 23.56 + 20 = 43.56, sampled about every 1.0
            // at the default interval.
            this.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(points, this.EvenIntervalDistance);
        }

        /// <summary>
        /// Can run VPath query: a vehicle, friction, side, a radius greater than 0, an angle under
        /// a full circle, no negative exit tangent and a path longer than the interval.
        /// </summary>
        /// <returns>"" when it can run, else the reason.</returns>
        public override string CanRunVPathCore()
        {
            string errors = SteeringPathTypeHelpers.CheckVehicleSettings(this);
            // Vehicle problems are reported first, before any check of the geometry.
            if (errors.Length > 0) return errors;
            if (radius <= 0.0) return "Radius must be greater than 0.";
            // A turn of 360 degrees or more either way is refused, so an arc that would close or
            // lap itself can't be run.
            if (Math.Abs(angleOfTurn) >= 360.0) return "Angle of turn must be less than 360 degrees.";
            if (exitTangentLength < 0.0) return "Length of exit tangent can't be negative.";
            if (this.EvenIntervalDistance <= 0.0) return "Interval must be greater than 0.";
            // The path length is the arc length r × |angle in radians| plus the tangent: radius 2,
            // angle 10 degrees and tangent 0 give about 0.35, which fails at an interval of 1.0.
            if (radius * COGOConvert.DecimalDegrees2Radians(Math.Abs(angleOfTurn)) + exitTangentLength < this.EvenIntervalDistance)
                return "The path is shorter than its interval.";
            return "";
        }

        internal override XElement PropertiesToXML()
        {
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "Turn angle"),
                new XElement("EvenIntervalDistance", this.EvenIntervalDistance),
                new XElement("Radius", this.radius),
                new XElement("AngleOfTurn", this.angleOfTurn),
                new XElement("ExitTangentLength", this.exitTangentLength)
                );
            return vpXML;
        }

        internal override void PropertiesFromXML(XElement el)
        {
            base.PropertiesFromXML(el);
            // Each read is handed the value already held, and ProcessAlignmentGeometry runs only
            // after all three are read, so the points come from the loaded values.
            this.radius = Session.ReadDouble(el, "Radius", this.radius);
            this.angleOfTurn = Session.ReadDouble(el, "AngleOfTurn", this.angleOfTurn);
            this.exitTangentLength = Session.ReadDouble(el, "ExitTangentLength", this.exitTangentLength);
            ProcessAlignmentGeometry();
        }

        public override void Export12d(string ExportFileSpec)
        {
            // World coordinates are written as they are.
            Export12dascii(ExportFileSpec, 0.0, 0.0);
        }
    }
}
