/*
 * Draws a vehicle as a plan view in a DrawBox. UpdateDisplay clears the box, adds a "LENGTH"
 * dimension spanning the length from GetVehicleOverallLength, then has one UnitDrawingAgent draw
 * each unit in order, passing an x position from unit to unit, and zooms to fit. Nothing is drawn
 * unless both DrawBox and Vehicle are set.
 */
using System;
using GARDANIA.Win.Drawing;
using System.Drawing;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// Draws the vehicle in the 2D plan graphic.
    /// </summary>
    public class VehicleDrawingAgent : DrawingAgent
    {
        private const float WheelRadius = 0.6f;
        /// <summary>
        /// Y the length dimension is placed relative to.
        /// </summary>
        private const float PlanCenterY = -3.5f;
        private const float WheelWidth = 0.3f;

        #region Constructor

        /// <summary>
        /// Constructor,
        /// </summary>
        public VehicleDrawingAgent(DrawBox drawBox) : base(drawBox)
        {
            // One unit agent is created here and reused for every unit on every redraw.
            UnitDrawingAgent = new UnitDrawingAgent();
        }


        #endregion

        #region Properties

        /// <summary>
        /// The vehicle to draw.
        /// </summary>
        public Vehicle Vehicle
        {
            get;
            set;
        }

        /// <summary>
        /// Each unit is compared to this one, and only a match gets true as DrawAlt's last
        /// argument.
        /// </summary>
        public Unit CurrentUnit
        {
            get;
            set;
        }

        private UnitDrawingAgent UnitDrawingAgent
        {
            get;set;
        }

        #endregion
        #region Public methods

        public override void UpdateDisplay()
        {
            if (DrawBox != null && Vehicle != null)
            {
                float x = 0.0f;
                // Removal and re-adding happen between BeginUpdate and EndUpdate as one batch.
                DrawBox.BeginUpdate();
                DrawBox.RemoveAllElements();

                if (Vehicle.Units.Count > 0)
                {
                    float totalLength = GetVehicleOverallLength();
                    float firstUnitHalfWidth = Vehicle.Units[0].W;
                    float frontOverhangLength = Vehicle.Units[0].FO;
                    float y = PlanCenterY;

                    // Runs from x minus the first unit's FO over the total length, offset by its W
                    // from PlanCenterY; with FO 1 and length 10 it spans -1 to 9.
                    DrawingHorizontalDimension totalLengthDim = new DrawingHorizontalDimension("LENGTH",
                        new PointF(x - frontOverhangLength, y - firstUnitHalfWidth),
                        new PointF(x - frontOverhangLength + totalLength, y - firstUnitHalfWidth), -1);
                    DrawBox.DrawingDimensions.Add(totalLengthDim);
                }

               
                Unit unit;
                for (int index = 0; index < Vehicle.Units.Count; index++)
                {
                    unit = Vehicle.Units[index];
                    // DrawAlt returns the next x, so units are placed one after another starting
                    // at 0.
                    x = UnitDrawingAgent.DrawAlt(DrawBox, unit, x, true, unit == CurrentUnit);
                }

                DrawBox.EndUpdate();
                // Zooming after EndUpdate fits the view to the newly added elements.
                DrawBox.ZoomExtents();
            }
        }

        public float GetVehicleOverallLength()
        {
            double overallLength = 0.0;

            // With no units the result is 0.
            if (Vehicle.Units.Count > 0)
            {
                // For example, a first unit with FO 1, LT 0, LR 5 and a last unit with LT 3, LR 4
                // give 1 + 5 + 4 = 10.
                overallLength = Vehicle.Units[0].FO + (Vehicle.Units[0].LT > 0 ? Vehicle.Units[0].LT : Vehicle.Units[0].LR);
                for (int index = 1; index < Vehicle.Units.Count; index++)
                {
                    if (index != Vehicle.Units.Count - 1)
                        overallLength += Vehicle.Units[index].LT > 0 ? Vehicle.Units[index].LT : Vehicle.Units[index].LR;
                    else
                    {
                        // Only the last unit takes the larger of LT and LR.
                        overallLength += Vehicle.Units[index].LT > Vehicle.Units[index].LR ? Vehicle.Units[index].LT : Vehicle.Units[index].LR;
                    }

                }
            }

            return Convert.ToSingle(overallLength);
        }

        #endregion

    }
}
