using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// A steering path driven by steering inputs (distance, steering angle in degrees) from an
    /// origin point and start bearing, stepped by the core (SweptPath.InitialiseMoveByDistance and
    /// MoveByDistance) rather than along steering points. The inputs are kept in
    /// vpCoreSteeringPath.SteeringInputs. World coordinates; bearings in decimal degrees clockwise
    /// from north (StartBearing holds degrees).
    /// </summary>
    public class SteeringPathInputs : SteeringPathBase
    {
        [Description("The start point of the vehicle (X, Y).")]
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

        [Description("(decimal degrees) The bearing of the vehicle at the origin point, clockwise from north.")]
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

        public SteeringPathInputs(string SteeringPathName, Session Session)
            : base(SteeringPathName, Session)
        {
            this.vpCoreSteeringPath = new SteeringPath();
            base.EvenIntervalDistance = 1.0;
            this.ExportModelName = Clean12dName(SteeringPathName);
            this.Type = SteeringPathType.Inputs;
        }

        /// <summary>
        /// Puts the vehicle at the origin point on the start bearing (plus the vehicle angle): the
        /// core swept path then holds that one position, ready for MoveByDistance. Without the
        /// vehicle there is no swept path.
        /// </summary>
        public void SetSartPoint()
        {
            if (SetCoreVehicle().Length > 0)
            {
                this.vpCoreSweptPath = null;
                this.VPathHasBeenRun = false;
                return;
            }
            this.vpCoreSweptPath = new SweptPath((int)this.SideOfPath) { Veh = this.vpCoreVeh };
            double startAngle = COGOConvert.BearingToAngle(COGOConvert.DecimalDegrees2Radians(this.StartBearing)) + COGOConvert.DecimalDegrees2Radians(this.VehicleAngle);
            this.vpCoreSweptPath.InitialiseMoveByDistance((int)this.SideOfPath, new GARDANIA.VPathCore.Point(this.StartX, this.StartY, 0.0), startAngle);
            this.CurrentVehicleOutlineIndex = 0;
            UpdatePathFromPositions();
        }

        /// <summary>
        /// Moves the vehicle on from its last position by the distance at the steering angle
        /// (degrees). The input itself is not recorded: the caller adds it to
        /// vpCoreSteeringPath.SteeringInputs. Starts at the origin when nothing was stepped yet.
        /// </summary>
        public void MoveByDistanceAndSteeringInput(double distance, double steer)
        {
            if (this.vpCoreSweptPath == null || this.vpCoreSweptPath.VehPos.Count == 0)
                SetSartPoint();
            if (this.vpCoreSweptPath == null) return;
            this.vpCoreSweptPath.MoveByDistance(distance, steer, (int)this.SideOfPath, this.CoeffFriction);
            UpdatePathFromPositions();
            this.VPathHasBeenRun = true;
        }

        /// <summary>
        /// Steps the vehicle from the origin through every steering input again, then builds the
        /// swept path strings and the envelope.
        /// </summary>
        /// <returns>"" when the strings were built or there are no inputs, else the reason.</returns>
        public string GenerateVPStringsFromSteeringInputs()
        {
            SetSartPoint();
            if (this.vpCoreSweptPath == null) return string.Format("Can't find {0} in loaded Vehicle Definition files.", this.VehicleName);
            foreach (SteeringInput input in this.vpCoreSteeringPath.SteeringInputs)
                this.vpCoreSweptPath.MoveByDistance(input.Distance, input.SteerAngle, (int)this.SideOfPath, this.CoeffFriction);
            UpdatePathFromPositions();
            string msg = CreateVPStrings();
            if (msg.Length == 0)
            {
                CreateEnvelopeUnionOffset();
                this.VPathHasBeenRun = true;
            }
            this.CurrentVehicleOutlineIndex = this.vpCoreSweptPath.VehPos.Count - 1;
            // With no inputs yet there are no strings to build, and nothing to report.
            return this.vpCoreSteeringPath.SteeringInputs.Count == 0 ? "" : msg;
        }

        /// <summary>
        /// The steering path is the trace of the vehicle's steering point, one point per position,
        /// so its points line up with the vehicle positions.
        /// </summary>
        private void UpdatePathFromPositions()
        {
            List<CGpoint2D> trace = new List<CGpoint2D>();
            if (this.vpCoreSweptPath.VehPos.Count > 1)
            {
                foreach (VehiclePosition position in this.vpCoreSweptPath.VehPos)
                    trace.Add(new CGpoint2D(position.p1.X, position.p1.Y));
            }
            this.PolyLinePoints = trace;
        }

        /// <summary>
        /// The steering path is made by stepping (SetSartPoint, MoveByDistanceAndSteeringInput,
        /// GenerateVPStringsFromSteeringInputs), not from geometry: this only takes the trace of
        /// the positions stepped so far.
        /// </summary>
        public override void ProcessAlignmentGeometry()
        {
            if (this.vpCoreSweptPath != null) UpdatePathFromPositions();
        }

        /// <summary>Can run (step) the inputs: a vehicle, friction and side.</summary>
        /// <returns>"" when it can run, else the reason.</returns>
        public override string CanRunVPathCore()
        {
            return SteeringPathTypeHelpers.CheckVehicleSettings(this);
        }

        internal override XElement PropertiesToXML()
        {
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "Steering inputs")
                );
            XElement inputsXML = new XElement("SteeringInputs");
            foreach (SteeringInput input in this.vpCoreSteeringPath.SteeringInputs)
                inputsXML.Add(new XElement("Input", new XAttribute("Distance", input.Distance), new XAttribute("SteerAngle", input.SteerAngle)));
            vpXML.Add(inputsXML);
            return vpXML;
        }

        internal override void PropertiesFromXML(XElement el)
        {
            base.PropertiesFromXML(el);
            this.vpCoreSteeringPath = new SteeringPath();
            XElement inputsXML = el.Element("SteeringInputs");
            if (inputsXML != null)
            {
                foreach (XElement input in inputsXML.Elements("Input"))
                    this.vpCoreSteeringPath.SteeringInputs.Add(new SteeringInput((double)input.Attribute("Distance"), (double)input.Attribute("SteerAngle")));
            }
        }

        public override void Export12d(string ExportFileSpec)
        {
            // World coordinates are written as they are.
            Export12dascii(ExportFileSpec, 0.0, 0.0);
        }
    }
}
