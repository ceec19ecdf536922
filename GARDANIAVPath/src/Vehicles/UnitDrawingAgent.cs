/*
 * Draws one vehicle unit on a DrawBox as a dimensioned side elevation above a plan view, and turns
 * handle drags and dimension edits into changes of that unit's measurements. UpdateDisplay clears
 * the box and calls DrawAlt. DrawAlt lays out the axles through DrawAxle and GetTyreInfo, adds the
 * dimensions and the blue handles, then adds the body outline through DrawProfiles. Draw does the
 * same layout but uses fixed wheel sizes from WheelRadius and WheelWidth. The dimension and handle
 * properties keep whatever the latest draw created, and the event handlers work on those same
 * objects. During a drag the Moving handler only shifts drawn geometry; the Moved handler then
 * writes the rounded value into Unit, while a typed dimension edit writes its value at once.
 */
using System;
using System.Linq;
using GARDANIA.Win.Drawing;
using System.Drawing;
using System.Windows.Forms;
using GARDANIA.VPath.Core.ExternalMethods;

namespace GARDANIA.VPath.Vehicles
{    
    /// <summary>
    /// In the elevation the ground line is y = 0 and the unit's measurements run along x from the
    /// offset passed to the draw methods. The plan view is centred on PlanCenterY below the
    /// elevation and shares the same x axis, so an axle appears at the same x in both views.
    /// </summary>
    public class UnitDrawingAgent : DrawingAgent
    {
        #region Constructors
        /// <summary>
        /// The DrawBox handle events are subscribed once here. Later draws add new handles to the
        /// box without subscribing again. PropertyGrid may be null; the draw methods then skip
        /// refreshing it.
        /// </summary>
        public UnitDrawingAgent(DrawBox drawBox, PropertyGrid propertyGrid) : base(drawBox) 
        {
            PropertyGrid = propertyGrid;
            // Moving feeds the live drag update, Moved commits the rounded value into Unit when
            // the drag ends, and Clicked selects the dimension named by the handle's label.
            DrawBox.SelectionPointUserMoving +=new EventHandler<SelectionPointEventArgs>(DrawBox_SelectionPointUserMoving);

            DrawBox.SelectionPointUserMoved += new EventHandler<SelectionPointEventArgs>(DrawBox_SelectionPointUserMoved);

            DrawBox.SelectionPointClicked += new EventHandler<SelectionPointEventArgs>(DrawBox_SelectionPointClicked);
        }

        /// <summary>
        /// This constructor subscribes to no DrawBox events and leaves PropertyGrid null. Handles
        /// drawn through this instance therefore neither drag dimensions nor change the unit.
        /// </summary>
        public UnitDrawingAgent() { }
        #endregion
        /// <summary>
        /// Refreshed at the end of Draw and DrawAlt so that values written into Unit by the
        /// handlers show in the grid. A null value is allowed.
        /// </summary>
        protected PropertyGrid PropertyGrid { get; set; }

        #region Constants
        /// <summary>
        /// Radius used by Draw for every wheel and by the prime mover outline's front corner. A
        /// wheel circle is centred at y = WheelRadius, so it rests on the ground line y = 0.
        /// </summary>
        private const float WheelRadius = 0.6f;
        /// <summary>
        /// Width of each dual tyre in Draw's plan view. GetTyreInfo also returns it as the tyre
        /// width for an unknown axle number.
        /// </summary>
        private const float WheelWidth = 0.3f;
        /// <summary>
        /// Y of the plan view's centre line. Plan shapes sit at PlanCenterY plus or minus
        /// half-widths such as TR, W or DKP, which keeps the plan below the elevation, since the
        /// elevation is drawn from y = 0 upward.
        /// </summary>
        private const float PlanCenterY = -3.5f;
        /// <summary>
        /// Gap passed to most dimensions between the measured points and the dimension line. LA,
        /// the DA dimensions, TR and W pass their own values instead.
        /// </summary>
        private const float DimOffset = 0.4f;
        #endregion

        /// <summary>
        /// Setting a unit also sets ReadOnly: the unit is editable only when its Vehicle is a
        /// CustomVehicle. Setting null leaves ReadOnly as it was. Nothing is redrawn here, so
        /// UpdateDisplay has to be called after a new unit is assigned.
        /// </summary>
        public Unit Unit
        {
            get 
            {
                return this.unit;
            }
            set
            {
                unit = value;
                if (value != null)
                {
                    if (value.Vehicle is CustomVehicle)
                    {
                        this.ReadOnly = false;
                    }
                    else
                    {
                        this.ReadOnly = true;
                    }
                }
            }
        }

        #region Private Fields
        private Unit unit;
        #endregion

        /// <summary>
        /// UpdateDisplay uses this flag only for the box named drawBoxUnit; the drawBoxVehicle box
        /// is always drawn editable.
        /// </summary>
        public bool ReadOnly { get; private set; }

        /// <summary>
        /// Draggable handles named after the unit fields they change. An editable draw replaces
        /// each handle it draws. A read-only draw, or a unit without that feature, leaves the
        /// property as it was. The handlers identify the dragged handle by comparing it by
        /// reference against these properties.
        /// </summary>
        private SelectionPoint SelectionPointDKP { get; set; }
        private SelectionPoint SelectionPointDT { get; set; }
        private SelectionPoint SelectionPointFO { get; set; }
        private SelectionPoint SelectionPointLA { get; set; }
        private SelectionPoint SelectionPointLR { get; set; }
        private SelectionPoint SelectionPointDA1 { get; set; }
        private SelectionPoint SelectionPointDA2 { get; set; }
        private SelectionPoint SelectionPointDA3 { get; set; }
        private SelectionPoint SelectionPointTR { get; set; }
        private SelectionPoint SelectionPointW { get; set; }
        private SelectionPoint SelectionPointWB { get; set; }
        private SelectionPoint SelectionPointWBR { get; set; }
        private SelectionPoint SelectionPointWBT { get; set; }
        /// <summary>
        /// Dimensions for the same measurements. The handlers move their ends to follow the handles
        /// and read their Value back into Unit. DKP, DT, TR and W run vertically in the plan view;
        /// the rest run horizontally along the elevation.
        /// </summary>
        private DrawingVerticalDimension DimensionDKP { get; set; }
        private DrawingVerticalDimension DimensionDT { get; set; }
        private DrawingVerticalDimension DimensionTR { get; set; }
        private DrawingVerticalDimension DimensionW { get; set; }
        private DrawingHorizontalDimension DimensionFO { get; set; }
        private DrawingHorizontalDimension DimensionLA { get; set; }
        private DrawingHorizontalDimension DimensionDA1 { get; set; }
        private DrawingHorizontalDimension DimensionDA2 { get; set; }
        private DrawingHorizontalDimension DimensionDA3 { get; set; }
        private DrawingHorizontalDimension DimensionWB { get; set; }
        private DrawingHorizontalDimension DimensionWBR { get; set; }
        private DrawingHorizontalDimension DimensionWBT { get; set; }
        //this locates the axle on X direction
        private float AxleX { get; set; }
        /// <summary>
        /// The outlines most recently added by DrawProfiles: an elevation shape and a plan
        /// rectangle.
        /// </summary>
        private Shape ElevationProfile { get; set; }
        private Shape PlanProfile { get; set; }

        /// <summary>
        /// Rebuilds the box from scratch at offset 0, so an absolute x on the box equals the unit's
        /// own measurement. The drag handlers rely on this when they mix handle positions with Unit
        /// values. The box's Name chooses the mode; for any other name nothing is drawn and only
        /// ZoomExtents runs.
        /// </summary>
        public override void UpdateDisplay()
        {
            this.DrawBox.BeginUpdate();
            this.DrawBox.RemoveAllElements();

            // drawBoxVehicle is drawn editable whatever ReadOnly says, while drawBoxUnit follows
            // ReadOnly.
            if (this.DrawBox.Name == "drawBoxVehicle")
            {
                // The single unit is drawn alone at offset 0 and in black, since isCurrent is
                // false.
                this.DrawAlt(this.DrawBox, this.Unit, 0, false, false);
                this.DrawBox.EndUpdate();
            }
            else if (this.DrawBox.Name == "drawBoxUnit")
            {
                this.DrawAlt(this.DrawBox, this.Unit, 0, this.ReadOnly, false);
                this.DrawBox.EndUpdate();
            }

            // Fits the view to everything that was just added.
            this.DrawBox.ZoomExtents();
        }

        /// <summary>
        /// Adds one unit at x = offset: axles with fixed-size wheels, dimensions, handles when
        /// editable, and then the outline. It returns offset + LT, the x of this unit's LT point.
        /// It throws InvalidOperationException when LA is not positive; by then the front axle
        /// shapes of a prime mover are already in the box.
        /// </summary>
        public float Draw(DrawBox drawBox, Unit unit, float offset, bool readOnly, bool isCurrent)
        {
            // Dimension values can be typed in only when the drawing is editable.
            drawBox.AllowDimensionEditing = !readOnly;
            
            Shape shape;
            // This colour is used for wheels, tyres and the outline. Guides, handles and the red
            // LT marker keep their fixed colours.
            Color color = isCurrent ? Color.Magenta : Color.Black;                  

            #region Adjust offsets so all units don't overlap (readOnly mode only)
            //Move odd trailers down so they don't overlap with other trailers
            float dimOffset = 0;
            // In read-only mode an odd-indexed unit drops its upper dimension rows by 1.3; for
            // example WB moves from y 3.6 to y 2.3. The next test reads unit.PreviousUnit, so an
            // odd-indexed unit drawn read-only is expected to have a previous unit.
            if (readOnly && unit.Index % 2 == 1)
            {
                dimOffset = -1.3f;
            }
                        
            //Move down if the hitch point is below the deck
            float hitchOffset = 0;
            // The test LT < LR on the previous unit decides the drop. The 0.6 drop applies only to
            // the LA and DA row, which otherwise sits at y = 0.
            if (readOnly && unit.Index % 2 == 1 && unit.PreviousUnit.LT < unit.PreviousUnit.LR)
            {
                hitchOffset = -0.6f;
            }
            #endregion

            #region Draw Unit
            #region Draw Axles
            //Draw front axle with wheels and dimensions
            if (unit is PrimeMoverUnit)
            {
                // Gainsboro guide lines appear only in editable mode. This one marks the front
                // axle in the elevation, and the next one marks it across the plan.
                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset, -0.1f), new PointF(offset, 4f), Color.Gainsboro));

                // The front wheel's centre is WheelRadius above y = 0, so the wheel sits on the
                // ground line.
                drawBox.Shapes.Add(new CircleShape(new PointF(offset, WheelRadius), WheelRadius, color));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset, PlanCenterY - unit.W - 0.2f), new PointF(offset, PlanCenterY + unit.W + 0.2f), Color.Gainsboro));

                //Add tyre
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset, PlanCenterY + unit.Vehicle.DKP + (unit.Vehicle.DT / 2)), new SizeF(1.2f, unit.Vehicle.DT), color));
                // These rectangles are centred on their point, as the spacing bar of height 2 ×
                // DKP around PlanCenterY shows. A tyre centred at PlanCenterY ± (DKP + DT / 2)
                // with height DT spans DKP to DKP + DT from the centre line. With DKP 0.9 and DT
                // 0.3 the tyres centre at y -2.45 and -4.55.
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset, PlanCenterY - unit.Vehicle.DKP - (unit.Vehicle.DT / 2)), new SizeF(1.2f, unit.Vehicle.DT), color));
                //Add spacing
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset, PlanCenterY), new SizeF(0.1f, unit.Vehicle.DKP * 2), color));

                //Dimension to DKP
                DimensionDKP = new DrawingVerticalDimension("DKP", new PointF(offset + -1.5f, PlanCenterY), new PointF(offset + -1.5f, PlanCenterY - unit.Vehicle.DKP), DimOffset);
                // DKP is measured down from the plan centre line at x = offset - 1.5, left of the
                // axle. The DT dimension then continues from DKP's end across one tyre.
                drawBox.DrawingDimensions.Add(DimensionDKP);

                //Dimension to driven tyre tread
                DimensionDT = new DrawingVerticalDimension("DT", new PointF(offset + WheelRadius, PlanCenterY - unit.Vehicle.DKP), new PointF(offset + WheelRadius, PlanCenterY - unit.Vehicle.DKP - unit.Vehicle.DT), DimOffset);
                drawBox.DrawingDimensions.Add(DimensionDT);

                if (!readOnly)
                {
                    // Each handle's y equals its dimension's end, so a vertical drag moves that
                    // end. The DT handle is placed 1.6 right of the axle.
                    SelectionPointDKP = this.AddSelectionPoint(drawBox, new PointF(offset - 1.5f, PlanCenterY - unit.Vehicle.DKP), 10, "DKP", Color.Blue,
                        Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                    SelectionPointDT = this.AddSelectionPoint(drawBox, new PointF(offset + 1.6f, PlanCenterY - unit.Vehicle.DKP - unit.Vehicle.DT), 10, "DT", Color.Blue,
                        Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                }
            }

            //Draw LA axle with wheels and LA dimension
            if (unit.LA > 0)
            {
                // For now AxleX holds LA; the rear axle blocks below overwrite it with cumulative
                // sums.
                AxleX = unit.LA;

                drawBox.Shapes.Add(new CircleShape(new PointF(offset + AxleX, WheelRadius), WheelRadius, color));
                // In Draw this WB guide line at offset + WB is added even in read-only mode,
                // unlike the other guide lines.
                drawBox.Shapes.Add(new LineShape(new PointF(offset + unit.WB, 1.1f), new PointF(offset + unit.WB, 4f), Color.Gainsboro));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset + AxleX, PlanCenterY - unit.W - 0.2f), new PointF(offset + AxleX, PlanCenterY + unit.W + 0.2f), Color.Gainsboro));

                //Add tyres
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - 0.15f), new SizeF(1.2f, WheelWidth), color));
                // Each side gets a pair of tyres. With WheelWidth 0.3, the outer tyre centres 0.15
                // inside TR, so its outer edge lies exactly at TR. The inner tyre centres at TR -
                // 0.5, which leaves a 0.05 gap. For TR 1.25 the upper pair centre at y -2.4 and
                // -2.75.
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - WheelWidth - 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + WheelWidth + 0.2f), new SizeF(1.2f, WheelWidth), color));
                //Add spacing
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY), new SizeF(0.1f, (unit.TR - WheelRadius) * 2 - 0.1f), color));

                // LA runs from the unit's reference x at offset to the axle, on the row y =
                // hitchOffset. Its edit handler is attached only when the drawing is editable.
                DimensionLA = new DrawingHorizontalDimension("LA", new PointF(offset, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                drawBox.DrawingDimensions.Add(DimensionLA);
                if (!readOnly)
                    DimensionLA.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionLA_UserValueChanged);

                // WB is measured from offset on the row y = dimOffset + 3.6. Its edit handler is
                // attached in every mode.
                DimensionWB = new DrawingHorizontalDimension("WB", new PointF(offset, dimOffset + 3.6f), new PointF(offset + unit.WB, dimOffset + 3.6f), DimOffset);
                drawBox.DrawingDimensions.Add(DimensionWB);
                DimensionWB.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWB_UserValueChanged);

                if (!readOnly)
                {
                    // The LA handle sits on the wheel centre, so dragging it drags the axle
                    // itself.
                    SelectionPointLA = this.AddSelectionPoint(drawBox, new PointF(offset + AxleX, WheelRadius), 10, "LA", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);

                    // A WB handle is added only when DA1 is positive. Otherwise WB is shown as a
                    // dimension but has no handle.
                    if (unit.DA1 > 0)
                    {
                        SelectionPointWB = this.AddSelectionPoint(drawBox, new PointF(offset + unit.WB, dimOffset + 4.4f), 10, "WB", Color.Blue,
                                    Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }
            }
            else
            {
                // Draw treats a unit without a positive LA as invalid. DrawAlt instead skips the
                // LA axle and carries on.
                throw new InvalidOperationException("The LA parameter must be greater than zero.");
            }

            //Draw FO dimension
            if (unit.FO != 0)
            {
                // A positive FO ends at offset - FO, ahead of the reference x; a negative FO ends
                // behind it.
                float foAbs = unit.FO;

                DimensionFO = new DrawingHorizontalDimension("FO", new PointF(offset, dimOffset + 3), new PointF(offset - foAbs, dimOffset + 3), DimOffset);
                DimensionFO.IsDirectional = true;
                DimensionFO.IsReversed = true;
                drawBox.DrawingDimensions.Add(DimensionFO);
                
                DimensionFO.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionFO_UserValueChanged);

                if (!readOnly)
                {
                    // The handle uses y 3 rather than dimOffset + 3. Handles are only created when
                    // editable, and then dimOffset is always 0, so the two values agree.
                    SelectionPointFO = this.AddSelectionPoint(drawBox, new PointF(offset - foAbs, 3), 10, "FO", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }

            //Draw WBR dimension
            if (unit.WBR > 0)
            {
                // WBR is measured rearward from the WB point, so its absolute end is WB + WBR.
                // With WB 5 and WBR 2 the end is at offset + 7.
                float wbrAbs = unit.WB + unit.WBR;

                DimensionWBR = new DrawingHorizontalDimension("WBR", new PointF(offset + unit.WB, dimOffset + 3.6f), new PointF(offset + wbrAbs, dimOffset + 3.6f), DimOffset);
                drawBox.DrawingDimensions.Add(DimensionWBR);

                DimensionWBR.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWBR_UserValueChanged);

                if (!readOnly)
                {
                    // This handle sits at y 1.1 in the elevation rather than on the dimension row;
                    // only its x is tied to the dimension.
                    SelectionPointWBR = this.AddSelectionPoint(drawBox, new PointF(offset + wbrAbs, 1.1f), 10, "WBR", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }

            //Draw LT dimension
            if (unit.LT > 0)
            {
                float ltAbs = unit.LT;

                //This shape has no grips because it behaves like a hinge pin
                shape = new PolygonShape(Color.Red, Color.Red);
                // The LT point is drawn as a small red triangle spanning LT ± 0.05 at y 1.5 with
                // its apex at 1.6. A red dot marks the same point on the plan centre line.
                shape.AddGrip((offset + ltAbs -0.05f), 1.5f);
                shape.AddGrip(offset + ltAbs, 1.6f);
                shape.AddGrip((offset + ltAbs + 0.05f), 1.5f);
                drawBox.Shapes.Add(shape);

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset + ltAbs, -3.3f), new PointF(offset + ltAbs, -3.7f), Color.Gainsboro));

                drawBox.Shapes.Add(new CircleShape(new PointF(offset + ltAbs, PlanCenterY), 0.05f, Color.Red, Color.Red));

                // WBT is measured rearward from WB, not from LT, on the row y = dimOffset + 3. It
                // is flagged directional but, unlike FO, not reversed.
                DimensionWBT = new DrawingHorizontalDimension("WBT", new PointF(offset + unit.WB, dimOffset + 3f), new PointF(offset + unit.WB + unit.WBT, dimOffset + 3f), DimOffset);
                DimensionWBT.IsDirectional = true;
                drawBox.DrawingDimensions.Add(DimensionWBT);

                DimensionWBT.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWBT_UserValueChanged);

                if (!readOnly)
                {
                    SelectionPointWBT = this.AddSelectionPoint(drawBox, new PointF(offset + ltAbs, 3), 10, "WBT", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }
             
            //Draw rear axles with wheels and dimensions to rear axles
            if (unit.DA1 > 0)
            {
                // Rear axles are placed cumulatively. With LA 3, DA1 1.3 and DA2 1.3 they fall at
                // x 3, 4.3 and 5.6 past offset.
                AxleX = unit.LA + unit.DA1;

                drawBox.Shapes.Add(new CircleShape(new PointF(offset + AxleX, WheelRadius), WheelRadius, color));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset + AxleX, PlanCenterY - unit.W - 0.2f), new PointF(offset + AxleX, PlanCenterY + unit.W + 0.2f), Color.Gainsboro));

                // The tyres use the same dual layout as the LA axle.
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - WheelWidth - 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + WheelWidth + 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY), new SizeF(0.1f, (unit.TR - WheelRadius) * 2 - 0.1f), color));

                // The start point AxleX - DA1 is the previous axle's x, so LA and the DA
                // dimensions join end to end on one row.
                DimensionDA1 = new DrawingHorizontalDimension("DA1", new PointF(offset + AxleX - unit.DA1, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                drawBox.DrawingDimensions.Add(DimensionDA1);
                DimensionDA1.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA1_UserValueChanged);

                if (!readOnly)
                {
                    SelectionPointDA1 = this.AddSelectionPoint(drawBox, new PointF(offset + AxleX, WheelRadius), 10, "DA1", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }

            // DA1 is included in the sum even when it is zero; in that case this axle lands at LA
            // + DA2.
            if (unit.DA2 > 0)
            {
                AxleX = unit.LA + unit.DA1 + unit.DA2;
                
                drawBox.Shapes.Add(new CircleShape(new PointF(offset + AxleX, WheelRadius), WheelRadius, color));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset + AxleX, PlanCenterY - unit.W - 0.2f), new PointF(offset + AxleX, PlanCenterY + unit.W + 0.2f), Color.Gainsboro));

                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - WheelWidth - 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + WheelWidth + 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY), new SizeF(0.1f, (unit.TR - WheelRadius) * 2 - 0.1f), color));

                DimensionDA2 = new DrawingHorizontalDimension("DA2", new PointF(offset + AxleX - unit.DA2, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                drawBox.DrawingDimensions.Add(DimensionDA2);
                DimensionDA2.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA2_UserValueChanged);

                if (!readOnly)
                {
                    SelectionPointDA2 = this.AddSelectionPoint(drawBox, new PointF(offset + AxleX, WheelRadius), 10, "DA2", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }

            if (unit.DA3 > 0)
            {
                AxleX = unit.LA + unit.DA1 + unit.DA2 + unit.DA3;
                
                drawBox.Shapes.Add(new CircleShape(new PointF(offset + AxleX, WheelRadius), WheelRadius, color));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset + AxleX, PlanCenterY - unit.W - 0.2f), new PointF(offset + AxleX, PlanCenterY + unit.W + 0.2f), Color.Gainsboro));

                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY + unit.TR - WheelWidth - 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + 0.15f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY - unit.TR + WheelWidth + 0.2f), new SizeF(1.2f, WheelWidth), color));
                drawBox.Shapes.Add(new RectangleShape(new PointF(offset + AxleX, PlanCenterY), new SizeF(0.1f, (unit.TR - WheelRadius) * 2 - 0.1f), color));

                DimensionDA3 = new DrawingHorizontalDimension("DA3", new PointF(offset + AxleX - unit.DA3, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                drawBox.DrawingDimensions.Add(DimensionDA3);
                DimensionDA3.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA3_UserValueChanged);

                if (!readOnly)
                {
                    SelectionPointDA3 = this.AddSelectionPoint(drawBox, new PointF(offset + AxleX, WheelRadius), 10, "DA3", Color.Blue,
                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                }
            }
            #endregion

            #region Add Plan Dimensions
            // Both plan dimensions stand at x = offset + LR, the rear end. TR measures up from the
            // centre line to the outer tyre edge, and W measures down to the body edge. Line
            // offsets of 0.5 and 1 keep the two dimensions apart.
            DimensionTR = new DrawingVerticalDimension("TR", new PointF(offset + unit.LR, PlanCenterY), new PointF(offset + unit.LR, PlanCenterY + unit.TR), 0.5f);
            drawBox.DrawingDimensions.Add(DimensionTR);
            DimensionW = new DrawingVerticalDimension("W", new PointF(offset + unit.LR, PlanCenterY), new PointF(offset + unit.LR, PlanCenterY - unit.W), 1f);
            drawBox.DrawingDimensions.Add(DimensionW);
            if (!readOnly)
            {
                // The TR and W handles are set 1 and 1.5 right of the rear end so they do not sit
                // on top of each other.
                SelectionPointTR = this.AddSelectionPoint(drawBox, new PointF(offset + unit.LR + 1, PlanCenterY + unit.TR), 10, "TR", Color.Blue,
                    Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                SelectionPointW = this.AddSelectionPoint(drawBox, new PointF(offset + unit.LR + 1.5f, PlanCenterY - unit.W), 10, "W", Color.Blue,
                    Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);            
            }
            #endregion
            #endregion

            #region Add Side Profile
            // The outline is added after the axles and dimensions, so it comes last in the box's
            // shape list.
            DrawProfiles(drawBox, unit, offset, readOnly, isCurrent);
            #endregion

            if (this.PropertyGrid != null)
                this.PropertyGrid.Refresh();
            drawBox.Refresh();

            // The result is this unit's LT point; for example offset 0 and LT 8 return 8. When LT
            // is zero the result is offset itself.
            return offset + unit.LT;
        }

        /// <summary>
        /// Uses the same layout as Draw, but every axle, the front one included, goes through
        /// DrawAxle, which sizes the wheels and tyres from the unit's per-axle tyre data. When LA
        /// is not positive it does not throw. It leaves out the LA axle, the LA and WB dimensions
        /// and their handles. UpdateDisplay uses this method.
        /// </summary>
        public float DrawAlt(DrawBox TargetDrawBox, Unit unit, float offset, bool readOnly, bool isCurrent)
        {
            
            TargetDrawBox.AllowDimensionEditing = !readOnly;

            Shape shape;
            Color color = isCurrent ? Color.Magenta : Color.Black;

            #region Adjust offsets so all units don't overlap (readOnly mode only)
            //Move odd trailers down so they don't overlap with other trailers
            float dimOffset = 0;
            if (readOnly && unit.Index % 2 == 1)
            {
                dimOffset = -1.3f;
            }

            float hitchOffset = 0;
            if (readOnly && unit.Index % 2 == 1 && unit.PreviousUnit.LT < unit.PreviousUnit.LR)
            {
                hitchOffset = -0.6f;
            }

            // Each DrawAxle call sets this to that axle's tyre diameter. A handle placed
            // afterwards uses TyreDiam / 2, the wheel centre height of the axle just drawn.
            float TyreDiam;
            #endregion

            #region Draw Axles
            //Draw front axle with wheels and dimensions
            {
                if (unit is PrimeMoverUnit)
                {
                    // Tyre set 0 is the front set. DrawAxle places its plan tyres from the
                    // Vehicle's DKP and DT, like Draw does.
                    this.DrawAxle(TargetDrawBox, unit, offset, readOnly, color, 0, out TyreDiam);

                    DimensionDKP = new DrawingVerticalDimension("DKP", new PointF(offset + -1.5f, PlanCenterY), new PointF(offset + -1.5f, PlanCenterY - unit.Vehicle.DKP), DimOffset);
                    TargetDrawBox.DrawingDimensions.Add(DimensionDKP);
                    DimensionDT = new DrawingVerticalDimension("DT", new PointF(offset + WheelRadius, PlanCenterY - unit.Vehicle.DKP), new PointF(offset + WheelRadius, PlanCenterY - unit.Vehicle.DKP - unit.Vehicle.DT), DimOffset);
                    TargetDrawBox.DrawingDimensions.Add(DimensionDT);
                    if (!readOnly)
                    {
                        SelectionPointDKP = this.AddSelectionPoint(TargetDrawBox, new PointF(offset - 1.5f, PlanCenterY - unit.Vehicle.DKP), 10, "DKP", Color.Blue,
                    Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                        SelectionPointDT = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + 1.6f, PlanCenterY - unit.Vehicle.DKP - unit.Vehicle.DT), 10, "DT", Color.Blue,
                            Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                    
                    }
                }

                //Draw LA axle with wheels and LA dimension
                if (unit.LA > 0)
                {
                    AxleX = unit.LA;

                    // Tyre set 1 belongs to the axle at LA, and sets 2 to 4 belong to the DA1, DA2
                    // and DA3 axles, as GetTyreInfo maps them.
                    this.DrawAxle(TargetDrawBox, unit, offset + AxleX, readOnly, color, 1, out TyreDiam);

                    DimensionLA = new DrawingHorizontalDimension("LA", new PointF(offset, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                    TargetDrawBox.DrawingDimensions.Add(DimensionLA);
                    if (!readOnly)
                        DimensionLA.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionLA_UserValueChanged);

                    DimensionWB = new DrawingHorizontalDimension("WB", new PointF(offset, dimOffset + 3.6f), new PointF(offset + unit.WB, dimOffset + 3.6f), DimOffset);
                    TargetDrawBox.DrawingDimensions.Add(DimensionWB);
                    DimensionWB.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWB_UserValueChanged);

                    if (!readOnly)
                    {
                        // The handle follows this axle's wheel centre, whose height depends on its
                        // tyre diameter.
                        SelectionPointLA = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + AxleX, TyreDiam / 2), 10, "LA", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);

                        if (unit.DA1 > 0)
                        {
                            SelectionPointWB = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + unit.WB, dimOffset + 4.4f), 10, "WB", Color.Blue,
                                        Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                        }
                    }
                }

                //Draw FO dimension
                if (unit.FO != 0)
                {
                    // The FO, WBR and LT parts below match Draw: the same rows, the same flags and
                    // the same handles.
                    float foAbs = unit.FO;

                    DimensionFO = new DrawingHorizontalDimension("FO", new PointF(offset, dimOffset + 3), new PointF(offset - foAbs, dimOffset + 3), DimOffset);
                    DimensionFO.IsDirectional = true;
                    DimensionFO.IsReversed = true;
                    TargetDrawBox.DrawingDimensions.Add(DimensionFO);

                    DimensionFO.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionFO_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointFO = this.AddSelectionPoint(TargetDrawBox, new PointF(offset - foAbs, 3), 10, "FO", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }

                //Draw WBR dimension
                if (unit.WBR > 0)
                {
                    float wbrAbs = unit.WB + unit.WBR;

                    DimensionWBR = new DrawingHorizontalDimension("WBR", new PointF(offset + unit.WB, dimOffset + 3.6f), new PointF(offset + wbrAbs, dimOffset + 3.6f), DimOffset);
                    TargetDrawBox.DrawingDimensions.Add(DimensionWBR);

                    DimensionWBR.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWBR_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointWBR = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + wbrAbs, 1.1f), 10, "WBR", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }

                //Draw LT dimension
                if (unit.LT > 0)
                {
                    float ltAbs = unit.LT;

                    //This shape has no grips because it behaves like a hinge pin
                    shape = new PolygonShape(Color.Red, Color.Red);
                    shape.AddGrip((offset + ltAbs - 0.05f), 1.5f);
                    shape.AddGrip(offset + ltAbs, 1.6f);
                    shape.AddGrip((offset + ltAbs + 0.05f), 1.5f);
                    TargetDrawBox.Shapes.Add(shape);

                    if (!readOnly)
                        TargetDrawBox.Shapes.Add(new LineShape(new PointF(offset + ltAbs, -3.3f), new PointF(offset + ltAbs, -3.7f), Color.Gainsboro));

                    TargetDrawBox.Shapes.Add(new CircleShape(new PointF(offset + ltAbs, PlanCenterY), 0.05f, Color.Red, Color.Red));

                    DimensionWBT = new DrawingHorizontalDimension("WBT", new PointF(offset + unit.WB, dimOffset + 3), new PointF(offset + unit.WB + unit.WBT, dimOffset + 3), DimOffset);
                    DimensionWBT.IsDirectional = true;
                    TargetDrawBox.DrawingDimensions.Add(DimensionWBT);

                    DimensionWBT.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionWBT_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointWBT = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + ltAbs, 3), 10, "WBT", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }

                //Draw rear axles with wheels and dimensions to rear axles
                if (unit.DA1 > 0)
                {
                    // Each DA axle is drawn at its cumulative x with its own tyre set, and its
                    // dimension starts at the previous axle.
                    AxleX = unit.LA + unit.DA1;

                    this.DrawAxle(TargetDrawBox, unit, offset + AxleX, readOnly, color, 2, out TyreDiam);

                    DimensionDA1 = new DrawingHorizontalDimension("DA1", new PointF(offset + AxleX - unit.DA1, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                    TargetDrawBox.DrawingDimensions.Add(DimensionDA1);
                    DimensionDA1.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA1_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointDA1 = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + AxleX, TyreDiam / 2), 10, "DA1", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }

                if (unit.DA2 > 0)
                {
                    AxleX = unit.LA + unit.DA1 + unit.DA2;

                    this.DrawAxle(TargetDrawBox, unit, offset + AxleX, readOnly, color, 3, out TyreDiam);

                    DimensionDA2 = new DrawingHorizontalDimension("DA2", new PointF(offset + AxleX - unit.DA2, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                    TargetDrawBox.DrawingDimensions.Add(DimensionDA2);
                    DimensionDA2.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA2_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointDA2 = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + AxleX, TyreDiam / 2), 10, "DA2", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }

                if (unit.DA3 > 0)
                {
                    AxleX = unit.LA + unit.DA1 + unit.DA2 + unit.DA3;

                    this.DrawAxle(TargetDrawBox, unit, offset + AxleX, readOnly, color, 4, out TyreDiam);

                    DimensionDA3 = new DrawingHorizontalDimension("DA3", new PointF(offset + AxleX - unit.DA3, hitchOffset), new PointF(offset + AxleX, hitchOffset), -0.4f);
                    TargetDrawBox.DrawingDimensions.Add(DimensionDA3);
                    DimensionDA3.UserValueChanged += new EventHandler<UserValueChangedEventArgs>(DimensionDA3_UserValueChanged);

                    if (!readOnly)
                    {
                        SelectionPointDA3 = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + AxleX, TyreDiam / 2), 10, "DA3", Color.Blue,
                            Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false);
                    }
                }
            }
#endregion

            #region Add Plan Dimensions
            // The plan dimensions and handles are the same as in Draw: at the rear end, with TR
            // measured up and W measured down.
            DimensionTR = new DrawingVerticalDimension("TR", new PointF(offset + unit.LR, PlanCenterY), new PointF(offset + unit.LR, PlanCenterY + unit.TR), 0.5f);
            TargetDrawBox.DrawingDimensions.Add(DimensionTR);
            DimensionW = new DrawingVerticalDimension("W", new PointF(offset + unit.LR, PlanCenterY), new PointF(offset + unit.LR, PlanCenterY - unit.W), 1f);
            TargetDrawBox.DrawingDimensions.Add(DimensionW);
            if (!readOnly)
            {
                SelectionPointTR = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + unit.LR + 1, PlanCenterY + unit.TR), 10, "TR", Color.Blue,
                    Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
                SelectionPointW = this.AddSelectionPoint(TargetDrawBox, new PointF(offset + unit.LR + 1.5f, PlanCenterY - unit.W), 10, "W", Color.Blue,
                    Cursors.SizeNS, MovementConstraint.VerticalOnly, AnnotationMode.Always, false);
            }
            #endregion

            #region Add Side Profile
            DrawProfiles(TargetDrawBox, unit, offset, readOnly, isCurrent);
            #endregion

            if (this.PropertyGrid != null)
                this.PropertyGrid.Refresh();
            // The box is refreshed here, and UpdateDisplay also calls EndUpdate after this method
            // returns.
            TargetDrawBox.Refresh();

            return offset + unit.LT;
        }

        #region AddDrawingDimension

        /// <summary>
        /// Creates a handle at Location, labels it, adds it to the box's SelectionPoints and
        /// returns it so the caller can keep it in a property. The label is also the key that
        /// DrawBox_SelectionPointClicked uses to find the dimension of the same name, so each label
        /// matches a dimension name such as "LA" or "DA1".
        /// </summary>
        private SelectionPoint AddSelectionPoint(DrawBox TargetDrawBox, PointF Location, float Size, string Label, Color Colour,
            Cursor CursorType, MovementConstraint MoveContraint, AnnotationMode AnnoMode, bool Locked)
        {
            // Every caller in this class passes a size of 10.
            SelectionPoint TargetSelectionPoint = new SelectionPoint(Location.X, Location.Y, Size, CursorType, MoveContraint, AnnoMode, false);
            TargetSelectionPoint.AnnotationText = Label;
            TargetSelectionPoint.AnnotationColor = Colour;
            TargetDrawBox.SelectionPoints.Add(TargetSelectionPoint);
            return TargetSelectionPoint;
        }
        

        #endregion

        /// <summary>
        /// Draws one axle at the absolute x AxleX: the elevation wheel, the plan tyres on both
        /// sides, and the bar between the innermost tyres. RearAxleNumber chooses the tyre set
        /// through GetTyreInfo, with 0 meaning the front axle. TyreDiam is returned so the caller
        /// can place its handle at the wheel centre.
        /// </summary>
        private void DrawAxle(DrawBox TargetDrawBox, Unit SourceUnit, float AxleX, bool readOnly, Color AxleColour, int RearAxleNumber, out float TyreDiam)
        {
            int TyreCount;
            float TyreWidth;
            float TyreSpacing;            
            this.GetTyreInfo(SourceUnit, RearAxleNumber, out TyreCount, out TyreDiam, out TyreWidth, out TyreSpacing);

            if (!readOnly)
                TargetDrawBox.Shapes.Add(new LineShape(new PointF(AxleX, -0.1f), new PointF(AxleX, 4f), Color.Gainsboro));

            // The circle has diameter TyreDiam and is centred at TyreDiam / 2, so it rests on y =
            // 0; a diameter of 1.0 puts the centre at 0.5.
            TargetDrawBox.Shapes.Add(new CircleShape(new PointF(AxleX, TyreDiam / 2), TyreDiam / 2, AxleColour));

            PointF CentrePoint, TyreCentre2;
            // The first tyre on each side is the outermost one. For a rear axle its outer edge
            // lies TR from the centre line. For the front axle its centre lies DKP + DT / 2 out,
            // as in Draw.
            if (RearAxleNumber == 0) // front axle
            {
                CentrePoint = new PointF(AxleX, PlanCenterY - SourceUnit.Vehicle.DKP - (SourceUnit.Vehicle.DT / 2));
                TyreCentre2 = new PointF(AxleX, PlanCenterY + SourceUnit.Vehicle.DKP + (SourceUnit.Vehicle.DT / 2));
            }
            else
            {
                CentrePoint = new PointF(AxleX, PlanCenterY - SourceUnit.TR + TyreWidth / 2);
                TyreCentre2 = new PointF(AxleX, PlanCenterY + SourceUnit.TR - TyreWidth / 2);
            }

            if (!readOnly)
                TargetDrawBox.Shapes.Add(new LineShape(new PointF(AxleX, PlanCenterY - SourceUnit.W - 0.2f), new PointF(AxleX, PlanCenterY + SourceUnit.W + 0.2f), Color.Gainsboro));

            //Add first tyre to each side
            DrawTyre(TargetDrawBox, CentrePoint, TyreDiam, TyreWidth, AxleColour);
            DrawTyre(TargetDrawBox, TyreCentre2, TyreDiam, TyreWidth, AxleColour);

            // Each further tyre steps inward toward the centre line by TyreWidth + TyreSpacing;
            // one side moves up and the other down. At least one tyre per side is drawn even when
            // TyreCount is zero.
            for (int i = 1; i < TyreCount; i++)
            {
                CentrePoint.Y += TyreWidth + TyreSpacing;
                TyreCentre2.Y -= TyreWidth + TyreSpacing;

                DrawTyre(TargetDrawBox, CentrePoint, TyreDiam, TyreWidth, AxleColour);
                DrawTyre(TargetDrawBox, TyreCentre2, TyreDiam, TyreWidth, AxleColour);
            }

            //Add spacing
            float AxleSpacingLength;
            // The bar fills the gap between the innermost tyres: twice the half-width minus the
            // room the tyres take. With TR 1.25, two tyres 0.3 wide and spacing 0.05, each side
            // uses 0.65, so the bar is (1.25 - 0.65) × 2 = 1.2 long and reaches the inner tyre
            // edges at ±0.6.
            if (RearAxleNumber == 0)
            {
                //Front Spacing along vehicle Y
                AxleSpacingLength = (((SourceUnit.Vehicle.DKP + SourceUnit.Vehicle.DT) - ((TyreWidth * TyreCount) + (TyreSpacing * (TyreCount - 1)))) * 2);
            }
            else
            {
                AxleSpacingLength = ((SourceUnit.TR - ((TyreWidth * TyreCount) + (TyreSpacing * (TyreCount - 1)))) * 2);
            }

            // The bar is centred on the plan centre line and is 0.1 wide along x.
            TargetDrawBox.Shapes.Add(new RectangleShape(new PointF(AxleX, PlanCenterY), new SizeF(0.1f, AxleSpacingLength), AxleColour));

        }

        /// <summary>
        /// Maps the axle number to the unit's tyre fields: 0 to the front set, and 1 to 4 to the
        /// four rear sets in the order DrawAlt draws its axles. Any other number falls back to one
        /// tyre of diameter 1, width WheelWidth and spacing 0.1. The casts turn the unit's values
        /// into floats for drawing.
        /// </summary>
        private void GetTyreInfo(Unit SourceUnit, int RearAxleNumber, out int TyreCount, out float TyreDiameter, out float TyreWidth, out float TyreSpacing)
        {
            switch (RearAxleNumber)
            {
                case 0:
                    TyreCount = SourceUnit.FTC;
                    TyreDiameter = ((float)SourceUnit.FTD);
                    TyreWidth = ((float)SourceUnit.FTW);
                    TyreSpacing = ((float)SourceUnit.FTS);
                    break;

                case 1:
                    TyreCount = SourceUnit.ATC1;
                    TyreDiameter = ((float)SourceUnit.ATD1);
                    TyreWidth = ((float)SourceUnit.ATW1);
                    TyreSpacing = ((float)SourceUnit.ATS1);
                    break;

                case 2:
                    TyreCount = SourceUnit.ATC2;
                    TyreDiameter = ((float)SourceUnit.ATD2);
                    TyreWidth = ((float)SourceUnit.ATW2);
                    TyreSpacing = ((float)SourceUnit.ATS2);
                    break;

                case 3:
                    TyreCount = SourceUnit.ATC3;
                    TyreDiameter = ((float)SourceUnit.ATD3);
                    TyreWidth = ((float)SourceUnit.ATW3);
                    TyreSpacing = ((float)SourceUnit.ATS3);
                    break;

                case 4:
                    TyreCount = SourceUnit.ATC4;
                    TyreDiameter = ((float)SourceUnit.ATD4);
                    TyreWidth = ((float)SourceUnit.ATW4);
                    TyreSpacing = ((float)SourceUnit.ATS4);
                    break;
                default:
                    TyreCount = 1;
                    TyreDiameter = 1;
                    TyreWidth = WheelWidth;
                    TyreSpacing = 0.1f;
                    break;
            }                                   
        }

        /// <summary>
        /// Draws a tyre in plan as a rectangle centred on CentrePoint, WheelDiameter long along x
        /// and Wheel_Width wide along y.
        /// </summary>
        private void DrawTyre(DrawBox TargetDrawBox, PointF CentrePoint, float WheelDiameter, float Wheel_Width, Color WheelColour)
        {
            TargetDrawBox.Shapes.Add(new RectangleShape(CentrePoint, new SizeF(WheelDiameter, Wheel_Width), WheelColour));
        }


        /// <summary>
        /// Adds the unit's body outline: an elevation shape above y = 0 and a plan rectangle around
        /// PlanCenterY, kept in ElevationProfile and PlanProfile. A prime mover gets its own
        /// stepped open outline. Any other unit gets a closed deck polygon whose ends are trimmed
        /// against its neighbouring units.
        /// </summary>
        private void DrawProfiles(DrawBox drawBox, Unit unit, float offset, bool readOnly, bool isCurrent)
        {
            Color color = isCurrent ? Color.Magenta : Color.Black;

            float deckStartX;
            // With a negative FO the body starts -FO behind offset; for example FO -1 starts it at
            // x 1. A bar drawn further down fills the gap.
            if (unit.FO < 0)
            {
                deckStartX = -unit.FO;
            }
            else
            {
                deckStartX = 0.5f;
                if (unit.PreviousUnit != null)
                {
                    // Otherwise the deck starts at least 0.5 behind offset. It starts further back
                    // when the previous unit's rear end reaches over this unit, since that end
                    // lies LR - LT past the previous unit's LT point; with a previous LR of 6 and
                    // LT of 5 the deck starts at 1.5. This reading holds when this unit's offset
                    // is the previous unit's LT point, as Draw's result gives.
                    deckStartX = Math.Max(deckStartX, unit.PreviousUnit.LR - unit.PreviousUnit.LT + 0.5f);
                }
            }

            // This is the gap left before the LT point on the top line: 0.5, or the next unit's FO
            // + 0.5 if that is larger. A next FO of 1.2 gives 1.7.
            float LT_Offset = 0; 

            if (unit.LT > 0)
            {
                LT_Offset = 0.5f;
                if (unit.NextUnit != null)
                {
                    LT_Offset = Math.Max(LT_Offset, unit.NextUnit.FO + 0.5f);
                }
            }

            // Draw Profile
            if (unit is PrimeMoverUnit)
            {
                // The prime mover outline is an open, unfilled polyline that starts at the front,
                // at -FO. It rises, steps back 0.2, slopes up to the top at y 3, drops at x 1 to y
                // 1.5 and runs back to LR.
                this.ElevationProfile = new PolylineShape(color, Color.Transparent);
                this.ElevationProfile.AddGrip(offset - unit.FO, WheelRadius);
                this.ElevationProfile.AddGrip(offset - unit.FO, 0.8f);
                this.ElevationProfile.AddGrip(offset + 0.2f - unit.FO, 0.8f);
                this.ElevationProfile.AddGrip(offset + 0.2f - unit.FO, 1.8f);
                this.ElevationProfile.AddGrip(offset + 0.8f - unit.FO, 3f);
                this.ElevationProfile.AddGrip(offset + 1f, 3f);
                this.ElevationProfile.AddGrip(offset + 1f, 1.5f);
                this.ElevationProfile.AddGrip(offset + unit.LR, 1.5f);
                this.ElevationProfile.AddGrip(offset + unit.LR, 1.3f);
                drawBox.Shapes.Add(this.ElevationProfile);

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset - unit.FO - 0.2f, PlanCenterY), new PointF(offset + unit.LR + 0.2f, PlanCenterY), Color.Gainsboro));

                // The rectangle is centred at offset + (LR - FO) / 2, with length FO + LR and
                // height 2W, so it spans from offset - FO to offset + LR. With FO 1.5 and LR 7 the
                // centre is at 2.75.
                this.PlanProfile = new RectangleShape(new PointF(offset + ((unit.FO + unit.LR) / 2 - unit.FO), PlanCenterY), new SizeF(unit.FO + unit.LR, unit.W * 2), color);
                drawBox.Shapes.Add(this.PlanProfile);
            }
            else
            {
                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset, -0.2f), new PointF(offset, 3.2f), Color.Gainsboro));

                // Other units get a closed polygon. The top line at y 1.8 runs back from -FO, the
                // underside at y 1.3 runs forward to deckStartX, and the shape then rises to 1.6
                // and closes at the start.
                this.ElevationProfile = new PolygonShape(color, Color.Transparent);
                this.ElevationProfile.AddGrip(offset - unit.FO, 1.6f);
                this.ElevationProfile.AddGrip(offset - unit.FO, 1.8f);
                // When LT lies within LR, the top drops to 1.5 at LT - LT_Offset and stays there
                // to LR. When LT lies beyond LR, or there is no LT, the top stays at 1.8 all the
                // way to LR.
                if (unit.LT >0)
                {
                    if (unit.LT <= (unit.LR))
                    {
                        this.ElevationProfile.AddGrip(offset + unit.LT - LT_Offset, 1.8f);
                        this.ElevationProfile.AddGrip(offset + unit.LT - LT_Offset, 1.5f);
                    }
                    else
                    {
                        this.ElevationProfile.AddGrip(offset + unit.LR, 1.8f);
                    }
                    this.ElevationProfile.AddGrip(offset + unit.LR, 1.5f);
                }
                else
                {
                    this.ElevationProfile.AddGrip(offset + unit.LR, 1.8f);
                }
                
                this.ElevationProfile.AddGrip(offset + unit.LR, 1.3f);
                this.ElevationProfile.AddGrip(offset + deckStartX, 1.3f);
                this.ElevationProfile.AddGrip(offset + deckStartX, 1.6f);                
                drawBox.Shapes.Add(this.ElevationProfile);    

                if (unit.FO < 0)
                {
                    // The bar is 0.2 high, centred at offset - FO / 2 and -FO long; FO -1 gives a
                    // bar from offset to offset + 1.
                    drawBox.Shapes.Add(new RectangleShape(new PointF(offset - unit.FO / 2, 1.7f), new SizeF(-unit.FO, 0.2f), color));
                }

                // These two short blue lines between y 1.5 and 1.6 mark this unit's coupling point
                // at x = offset.
                drawBox.Shapes.Add(new LineShape(new PointF(offset - 0.07f, 1.5f), new PointF(offset - 0.02f, 1.6f), Color.Blue));
                drawBox.Shapes.Add(new LineShape(new PointF(offset + 0.07f, 1.5f), new PointF(offset + 0.02f, 1.6f), Color.Blue));

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset - unit.FO - 0.2f, PlanCenterY), new PointF(offset + unit.LR + 0.2f, PlanCenterY), Color.Gainsboro));

                //Add plan
                if (unit.W>0)
                {
                    this.PlanProfile = new RectangleShape(new PointF(offset + ((unit.FO + unit.LR) / 2 - unit.FO), PlanCenterY), new SizeF(unit.FO + unit.LR, unit.W * 2), color);
                }
                else
                {
                    this.PlanProfile = new RectangleShape(new PointF(offset + ((unit.FO + unit.LR) / 2 - unit.FO), PlanCenterY), new SizeF(unit.FO + unit.LR, 0.2f), color);
                }
                drawBox.Shapes.Add(this.PlanProfile);

                if (unit.FO < 0)
                {
                    // The same bar as in the elevation, repeated on the plan centre line.
                    drawBox.Shapes.Add(new RectangleShape(new PointF(offset - unit.FO / 2, PlanCenterY), new SizeF(-unit.FO, 0.2f), color));
                }

                if (!readOnly)
                    drawBox.Shapes.Add(new LineShape(new PointF(offset, -3.3f), new PointF(offset, -3.7f), Color.Gainsboro));

                // A hollow blue circle marks the coupling point in the plan.
                drawBox.Shapes.Add(new CircleShape(new PointF(offset, PlanCenterY), 0.08f, Color.Blue, Color.Transparent));
            }
        }

        #region Dimension Events

        /// <summary>
        /// Runs when the FO value is typed into its dimension. It moves the FO handle's x to the
        /// dimension's new end and stores the value unrounded; the drag path rounds to three
        /// decimals instead.
        /// </summary>
        void DimensionFO_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointFO.X = this.DimensionFO.End.X;
            this.Unit.FO = this.DimensionFO.Value;
        }

        /// <summary>
        /// Same as FO, for WBR. Only the handle's x changes.
        /// </summary>
        void DimensionWBR_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointWBR.X = this.DimensionWBR.End.X;
            this.Unit.WBR = this.DimensionWBR.Value;
        }

        /// <summary>
        /// Same as FO, for WBT.
        /// </summary>
        void DimensionWBT_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointWBT.X = this.DimensionWBT.End.X;
            this.Unit.WBT = this.DimensionWBT.Value;
        }
        
        /// <summary>
        /// An edited LA moves only the LA handle. Unlike an LA drag, the DA handles and dimensions
        /// behind it are not shifted here.
        /// </summary>
        private void DimensionLA_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointLA.X = this.DimensionLA.End.X;
            this.Unit.LA = this.DimensionLA.Value;
        }

        /// <summary>
        /// An edited WB is stored as it is; the axle positions are not worked out again from it
        /// here.
        /// </summary>
        void DimensionWB_UserValueChanged(object sender, EventArgs e)
        {
            // The WB handle is only drawn when the unit has a DA1 axle.
            if (this.SelectionPointWB != null)
                this.SelectionPointWB.X = this.DimensionWB.End.X;
            this.Unit.WB = this.DimensionWB.Value;
        }

        /// <summary>
        /// Only this spacing is stored; the handles of later axles keep their x here. DA2 and DA3
        /// below follow the same pattern.
        /// </summary>
        void DimensionDA1_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointDA1.X = this.DimensionDA1.End.X;
            this.Unit.DA1 = this.DimensionDA1.Value;
        }

        void DimensionDA2_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointDA2.X = this.DimensionDA2.End.X;
            this.Unit.DA2 = this.DimensionDA2.Value;
        }

        void DimensionDA3_UserValueChanged(object sender, EventArgs e)
        {
            this.SelectionPointDA3.X = this.DimensionDA3.End.X;
            this.Unit.DA3 = this.DimensionDA3.Value;
        }

        #endregion

        #region DrawBox Events
        /// <summary>
        /// Runs while a handle is being dragged and reads the handle's current position. It only
        /// moves dimension ends and dependent handles so the drawing follows the drag, and leaves
        /// Unit unchanged until the Moved event. A handle is recognised only if it is one of the
        /// handles stored by the latest draw.
        /// </summary>
        private void DrawBox_SelectionPointUserMoving(object sender, SelectionPointEventArgs e)
        {
            #region FO
            if (e.SelectionPoint == this.SelectionPointFO)
            {
                // The FO, WBR and WBT handles move only their own dimension's end.
                this.DimensionFO.EndX = this.SelectionPointFO.X;
            }
            #endregion

            #region WBR
            else if (e.SelectionPoint == this.SelectionPointWBR)
            {
                this.DimensionWBR.EndX=this.SelectionPointWBR.X;
            }
            #endregion

            #region WBT
            else if (e.SelectionPoint == this.SelectionPointWBT)
            {
                this.DimensionWBT.EndX = this.SelectionPointWBT.X;
            }
            #endregion

            #region LA
            else if (e.SelectionPoint == this.SelectionPointLA)
            {
                // Dragging LA shifts the whole rear group with it. Each DA handle keeps its stored
                // spacing from the one before, and each DA dimension starts again at the previous
                // end.
                this.DimensionLA.EndX = this.SelectionPointLA.X;
                if (this.Unit.DA1 > 0)
                {
                    this.SelectionPointDA1.X = this.SelectionPointLA.X + this.Unit.DA1;
                    this.DimensionDA1.StartX = this.DimensionLA.EndX;
                    this.DimensionDA1.EndX = this.SelectionPointDA1.X;
                }
                if (this.Unit.DA2 > 0)
                {
                    this.SelectionPointDA2.X = this.SelectionPointDA1.X + this.Unit.DA2;
                    this.DimensionDA2.StartX = this.DimensionDA1.EndX;
                    this.DimensionDA2.EndX = this.SelectionPointDA2.X;
                }
                if (this.Unit.DA3 > 0)
                {
                    this.SelectionPointDA3.X = this.SelectionPointDA2.X + this.Unit.DA3;
                    this.DimensionDA3.StartX = this.DimensionDA2.EndX;
                    this.DimensionDA3.EndX = this.SelectionPointDA3.X;
                }
                // The WB handle sits at the middle of the rear axle group: LA plus half the sum of
                // the DA spacings. With the LA handle at 3, DA1 = 1.3 and DA2 = 1.3, WB lands at 3
                // + 2.6 / 2 = 4.3. The WBT and WBR dimensions are measured from WB, so their start
                // points follow. The WB handle exists only with a DA1 axle, WBT only with a hitch
                // and WBR only with a rear overhang.
                this.DimensionWB.EndX = this.SelectionPointLA.X + ((this.Unit.DA1 + this.Unit.DA2 + this.Unit.DA3) / 2);
                if (this.SelectionPointWB != null)
                    this.SelectionPointWB.X = this.DimensionWB.EndX;
                if (this.DimensionWBT != null)
                    this.DimensionWBT.StartX = this.DimensionWB.EndX;
                if (this.DimensionWBR != null)
                    this.DimensionWBR.StartX = this.DimensionWB.EndX;
            }
            #endregion

            #region WB
            else if (e.SelectionPoint == this.SelectionPointWB)
            {
                // Dragging WB moves the whole axle set as one. WBT and WBR keep their stored
                // lengths from WB, and LA is put half the sum of the DA spacings ahead of WB; WB
                // at 5 with DA1 1.3 and DA2 1.3 puts LA at 3.7.
                this.DimensionWB.EndX = this.SelectionPointWB.X;
                // The WBT handle is drawn only for a unit with a hitch, WBR only with a rear overhang.
                if (this.SelectionPointWBT != null)
                {
                    this.SelectionPointWBT.X = this.SelectionPointWB.X + this.Unit.WBT;
                    this.DimensionWBT.StartX = this.SelectionPointWB.X;
                    this.DimensionWBT.EndX = this.SelectionPointWB.X + this.Unit.WBT;
                }
                if (this.SelectionPointWBR != null)
                {
                    this.SelectionPointWBR.X = this.SelectionPointWB.X + this.Unit.WBR;
                    this.DimensionWBR.StartX = this.SelectionPointWB.X;
                    this.DimensionWBR.EndX = this.SelectionPointWB.X + this.Unit.WBR;
                }
                // The DA handles then follow LA at their stored spacings, as in the LA branch.
                this.SelectionPointLA.X = this.SelectionPointWB.X - ((this.Unit.DA1 + this.Unit.DA2 + this.Unit.DA3) / 2);
                this.DimensionLA.EndX = this.SelectionPointLA.X;
                if (this.Unit.DA1 > 0)
                {
                    this.SelectionPointDA1.X = this.SelectionPointLA.X + this.Unit.DA1;
                    this.DimensionDA1.StartX = this.DimensionLA.EndX;
                    this.DimensionDA1.EndX = this.SelectionPointDA1.X;
                }
                if (this.Unit.DA2 > 0)
                {
                    this.SelectionPointDA2.X = this.SelectionPointDA1.X + this.Unit.DA2;
                    this.DimensionDA2.StartX = this.DimensionDA1.EndX;
                    this.DimensionDA2.EndX = this.SelectionPointDA2.X;
                }
                if (this.Unit.DA3 > 0)
                {
                    this.SelectionPointDA3.X = this.SelectionPointDA2.X + this.Unit.DA3;
                    this.DimensionDA3.StartX = this.DimensionDA2.EndX;
                    this.DimensionDA3.EndX = this.SelectionPointDA3.X;
                }
            }
            #endregion

            #region DA1
            else if (e.SelectionPoint == this.SelectionPointDA1)
            {
                // Dragging DA1 changes only that spacing. The DA2 and DA3 axles keep their
                // spacings behind it, and WB is placed again at the middle of the rear group.
                this.DimensionDA1.EndX = this.SelectionPointDA1.X;
                if (this.Unit.DA2 > 0)
                {
                    this.SelectionPointDA2.X = this.SelectionPointDA1.X + this.Unit.DA2;
                    this.DimensionDA2.StartX = this.DimensionDA1.EndX;
                    this.DimensionDA2.EndX = this.SelectionPointDA2.X;
                }
                if (this.Unit.DA3 > 0)
                {
                    this.SelectionPointDA3.X = this.SelectionPointDA2.X + this.Unit.DA3;
                    this.DimensionDA3.StartX = this.DimensionDA2.EndX;
                    this.DimensionDA3.EndX = this.SelectionPointDA3.X;
                }
                // SelectionPointDA1.X - Unit.LA is the new DA1 because the box is drawn at offset
                // 0. With the LA handle at 3, the DA1 handle dragged to 4.5, DA2 1.3 and DA3 0, WB
                // = 3 + (1.5 + 1.3) / 2 = 4.4.
                this.SelectionPointWB.X = this.SelectionPointLA.X + ((this.SelectionPointDA1.X - this.Unit.LA + this.Unit.DA2 + this.Unit.DA3) / 2);
                this.DimensionWB.EndX = this.SelectionPointWB.X;
                if (this.DimensionWBT != null)
                    this.DimensionWBT.StartX = this.SelectionPointWB.X;
                if (this.DimensionWBR != null)
                    this.DimensionWBR.StartX = this.SelectionPointWB.X;
            }
            #endregion

            #region DA2
            else if (e.SelectionPoint == this.SelectionPointDA2)
            {
                this.DimensionDA2.EndX = this.SelectionPointDA2.X;
                if (this.Unit.DA3 > 0)
                {
                    this.SelectionPointDA3.X = this.SelectionPointDA2.X + this.Unit.DA3;
                    this.DimensionDA3.StartX = this.DimensionDA2.EndX;
                    this.DimensionDA3.EndX = this.SelectionPointDA3.X;
                }
                // Here Unit.LA serves as an absolute x, which holds at offset 0. With LA 3 and DA1
                // 1.3, the DA2 handle at 5.8 and DA3 0, WB = 3 + 2.8 / 2 = 4.4.
                this.SelectionPointWB.X = this.Unit.LA + ((this.SelectionPointDA2.X - this.Unit.LA + this.Unit.DA3) / 2);
                this.DimensionWB.EndX = this.SelectionPointWB.X;
                if (this.DimensionWBT != null)
                    this.DimensionWBT.StartX = this.SelectionPointWB.X;
                if (this.DimensionWBR != null)
                    this.DimensionWBR.StartX = this.SelectionPointWB.X;
            }
            #endregion

            #region DA3
            else if (e.SelectionPoint == this.SelectionPointDA3)
            {
                this.DimensionDA3.EndX = this.SelectionPointDA3.X;
                // With the DA3 handle at 6.9 and LA 3, WB lands at 3 + 3.9 / 2 = 4.95.
                this.SelectionPointWB.X = this.Unit.LA + ((this.SelectionPointDA3.X - this.Unit.LA) / 2);
                this.DimensionWB.EndX = this.SelectionPointWB.X;
                if (this.DimensionWBT != null)
                    this.DimensionWBT.StartX = this.SelectionPointWB.X;
                if (this.DimensionWBR != null)
                    this.DimensionWBR.StartX = this.SelectionPointWB.X;
            }
            #endregion

            #region DKP
            else if (e.SelectionPoint == this.SelectionPointDKP)
            {
                // The plan handles move only along y and set the end of their vertical dimension.
                this.DimensionDKP.EndY = this.SelectionPointDKP.Y;
            }
            #endregion

            #region DT
            else if (e.SelectionPoint == this.SelectionPointDT)
            {
                this.DimensionDT.EndY = this.SelectionPointDT.Y;

            }
            #endregion

            #region TR
            else if (e.SelectionPoint == this.SelectionPointTR)
            {
                this.DimensionTR.EndY = this.SelectionPointTR.Y;
            }
            #endregion

            #region W
            else if (e.SelectionPoint == this.SelectionPointW)
            {
                this.DimensionW.EndY = this.SelectionPointW.Y;
            }
            #endregion
        }

        /// <summary>
        /// Runs once when a drag ends. It stores the dragged dimension's value, rounded to three
        /// decimals by Utils.Round, into the matching Unit field. Only that one value is stored;
        /// handles and dimensions that moved along during the drag, such as WB after an LA drag,
        /// are not written to Unit here.
        /// </summary>
        private void DrawBox_SelectionPointUserMoved(object sender, SelectionPointEventArgs e)
        {
            #region FO
            if (e.SelectionPoint == this.SelectionPointFO)
            {
                // The value comes from the dimension, whose end the Moving handler kept on the
                // handle.
                this.Unit.FO = Utils.Round(this.DimensionFO.Value, 3);
            }
            #endregion

            #region WBR
            else if (e.SelectionPoint == this.SelectionPointWBR)
            {
                this.Unit.WBR = Utils.Round(this.DimensionWBR.Value, 3);
            }
            #endregion

            #region WBT
            else if (e.SelectionPoint == this.SelectionPointWBT)
            {
                this.Unit.WBT = Utils.Round(this.DimensionWBT.Value, 3);
            }
            #endregion

            #region LA
            else if (e.SelectionPoint == this.SelectionPointLA)
            {
                this.Unit.LA = Utils.Round(this.DimensionLA.Value, 3);
            }
            #endregion

            #region WB
            else if (e.SelectionPoint == this.SelectionPointWB)
            {
                // Only WB is stored, although the drag also moved LA and the DA axles on the
                // drawing.
                this.Unit.WB = Utils.Round(this.DimensionWB.Value, 3);
            }
            #endregion

            #region DA1
            else if (e.SelectionPoint == this.SelectionPointDA1)
            {
                this.Unit.DA1 = Utils.Round(this.DimensionDA1.Value, 3);
            }
            #endregion

            #region DA2
            else if (e.SelectionPoint == this.SelectionPointDA2)
            {
                this.Unit.DA2 = Utils.Round(this.DimensionDA2.Value, 3);
            }
            #endregion

            #region DA3
            else if (e.SelectionPoint == this.SelectionPointDA3)
            {
                this.Unit.DA3 = Utils.Round(this.DimensionDA3.Value, 3);
            }
            #endregion

            #region DKP
            else if (e.SelectionPoint == this.SelectionPointDKP)
            {
                (this.Unit as PrimeMoverUnit).DKP = Utils.Round(this.DimensionDKP.Value, 3);
            }
            #endregion

            #region DT
            else if (e.SelectionPoint == this.SelectionPointDT)
            {
                (this.Unit as PrimeMoverUnit).DT = Utils.Round(this.DimensionDT.Value, 3);
            }
            #endregion

            #region TR
            else if (e.SelectionPoint == this.SelectionPointTR)
            {
                // TR and W come from the vertical plan dimensions, whose ends followed the
                // handles' y.
                this.Unit.TR = Utils.Round(this.DimensionTR.Value, 3);
            }
            #endregion

            #region W
            else if (e.SelectionPoint == this.SelectionPointW)
            {
                this.Unit.W = Utils.Round(this.DimensionW.Value, 3);
            }
            #endregion
        }

        /// <summary>
        /// Selects the dimension whose name equals the clicked handle's label, as set in
        /// AddSelectionPoint. When the lookup gives null, the current selection is left unchanged.
        /// </summary>
        private void DrawBox_SelectionPointClicked(object sender, SelectionPointEventArgs e)
        {
            DrawingDimension dim = this.DrawBox.DrawingDimensions[e.SelectionPoint.AnnotationText];
            if (dim != null)
            {
                this.DrawBox.SelectedDimension = dim;
            }
        }
        #endregion
    }
}
