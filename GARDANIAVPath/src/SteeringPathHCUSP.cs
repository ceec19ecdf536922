using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// A steering path along a horizontal cubic spline through grips picked on the drawing board.
    /// The grips are board coordinates (no session translation); the spline is resampled at the
    /// path's interval for the run.
    /// </summary>
    public class SteeringPathHCUSP : SteeringPathBase
    {
        private List<PointF> grips;
        private double splineInterval;

        /// <summary>The spline's control points (the board's grips), in board coordinates.</summary>
        [Browsable(false)]
        public List<PointF> Grips
        {
            get { return grips; }
            set { grips = value; }
        }

        /// <summary>The spacing at which the spline shape computes its points.</summary>
        [Browsable(false)]
        public double SplineInterval
        {
            get { return splineInterval; }
            set { splineInterval = value; }
        }

        /// <summary>The spline shape shown on the drawing board, built from the grips when missing.</summary>
        [Browsable(false)]
        public CubicSplineShape Shape
        {
            get;
            set;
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

        public SteeringPathHCUSP(string SteeringPathName, Session Session)
            : base(SteeringPathName, Session)
        {
            grips = new List<PointF>();
            splineInterval = 1.0;
            base.EvenIntervalDistance = 1.0;
            this.ExportModelName = Clean12dName(SteeringPathName);
            this.Type = SteeringPathType.HCUSP;
        }

        /// <summary>
        /// Puts the grips into the shape (created when missing) and recomputes its points.
        /// </summary>
        internal void UpdateShape()
        {
            if (this.Shape == null)
            {
                this.Shape = new CubicSplineShape(this.SteeringPathName, this.Session.SessionSettings.VPoptions.Element.SteeringPathColor);
            }
            this.Shape.Name = this.SteeringPathName;
            this.Shape.Tag = this;
            this.Shape.NominalInterval = this.splineInterval;
            this.Shape.Grips.Clear();
            foreach (PointF p in grips)
                this.Shape.Grips.Add(new ShapeGrip(p.X, p.Y));
            this.Shape.UpdatePoints();
        }

        /// <summary>
        /// Computes the spline through the grips and resamples it at the interval into
        /// PolyLinePoints. Fewer than two grips leave the points unchanged.
        /// </summary>
        public override void ProcessAlignmentGeometry()
        {
            if (grips.Count < 2) return;
            UpdateShape();
            this.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(this.Shape.Points, this.EvenIntervalDistance);
        }

        /// <summary>Can run VPath query: a vehicle, friction, side and at least two grips.</summary>
        /// <returns>"" when it can run, else the reason.</returns>
        public override string CanRunVPathCore()
        {
            string errors = SteeringPathTypeHelpers.CheckVehicleSettings(this);
            if (errors.Length > 0) return errors;
            if (grips.Count < 2) return "A spline needs at least two grips.";
            if (this.EvenIntervalDistance <= 0.0) return "Interval must be greater than 0.";
            return "";
        }

        internal override XElement PropertiesToXML()
        {
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "HCUSP"),
                new XElement("EvenIntervalDistance", this.EvenIntervalDistance),
                new XElement("SplineInterval", this.splineInterval)
                );
            vpXML.Add(SteeringPathTypeHelpers.PointsToXML("Grips", this.grips));
            return vpXML;
        }

        internal override void PropertiesFromXML(XElement el)
        {
            base.PropertiesFromXML(el);
            this.splineInterval = Session.ReadDouble(el, "SplineInterval", this.splineInterval);
            this.grips = SteeringPathTypeHelpers.PointsFromXML(el, "Grips");
            ProcessAlignmentGeometry();
        }

        public override void DrawDetails(DrawBox DrawBox)
        {
            // Board coordinates: nothing is translated.
            base.DrawPathShapes(DrawBox, 0.0, 0.0);
            // The spline itself, on top, so it can be selected and its grips edited.
            if (this.Shape == null && grips.Count > 1) UpdateShape();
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
}
