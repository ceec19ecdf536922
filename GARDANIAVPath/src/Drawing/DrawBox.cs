using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GARDANIA.VPath.Core;

namespace GARDANIA.Win.Drawing
{
    /// <summary>
    /// A drawing board in world coordinates (metres, y up) shown at <see cref="Scale"/> pixels per
    /// metre around <see cref="CenterPoint"/>. It draws shapes, dimensions and handles, pans
    /// (left drag on empty space or middle drag), zooms with the wheel, lets the user drag handles
    /// (with their constraint and the snap), select shapes and dimensions, type dimension values,
    /// pick points and print.
    /// </summary>
    public class DrawBox : UserControl, ISupportInitialize
    {
        #region Fields

        private const float DragThresholdPixels = 3f;

        private float scale = 10f;
        private PointF center = PointF.Empty;
        private int updateCount;
        private bool initializing;
        private int snapIndex;
        private DrawingDimension selectedDimension;
        private string pendingDimensionName;
        private string dimensionEditText;

        private Point mouseDownLocation;
        private Point lastMouseLocation;
        private bool mouseMoved;
        private bool panning;
        private bool suppressClick;
        private SelectionPoint dragPoint;

        private bool pickingPoints;
        private ContextMenuStrip pickingSavedMenu;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an empty board at 10 pixels per metre centred on the origin.
        /// </summary>
        public DrawBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Shapes = new ShapeCollection(this, true);
            SelectedShapes = new ShapeCollection(this, false);
            SelectionPoints = new SelectionPointCollection();
            DrawingDimensions = new DrawingDimensionCollection(this);
            Graticule = new Graticule();
            AvailableScales = new Collection<float>();
            AvailableSnaps = new Collection<float>();
            AllowDimensionEditing = true;
            AllowDimensionMoving = true;
            AllowDimensionSelection = true;
            AllowMoveUsingArrowKeys = true;
            AllowPanning = true;
            AllowShapeEditing = true;
            AllowShapeMoving = true;
            AllowShapeSelection = true;
            AllowZooming = true;
            ShowDimensionArrows = true;
            SelectedItemColor = Color.Red;
            MouseMode = MouseMode.None;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after the shapes and dimensions are drawn; the graphics are in world units.
        /// </summary>
        public event EventHandler<DrawEventArgs> DrawGraphics;

        /// <summary>
        /// Raised in place of the built-in handle drawing when <see cref="OwnerDrawSelectionPoints"/>
        /// is set; the graphics are in world units.
        /// </summary>
        public event EventHandler<DrawEventArgs> DrawSelectionPoints;

        /// <summary>
        /// Raised after each mouse move while a handle is dragged.
        /// </summary>
        public event EventHandler<SelectionPointEventArgs> SelectionPointUserMoving;

        /// <summary>
        /// Raised when the mouse button is released after a handle was dragged.
        /// </summary>
        public event EventHandler<SelectionPointEventArgs> SelectionPointUserMoved;

        /// <summary>
        /// Raised when the left button goes down on a handle.
        /// </summary>
        public event EventHandler<SelectionPointEventArgs> SelectionPointClicked;

        /// <summary>
        /// Raised when a click selected a shape (before the Click event).
        /// </summary>
        public event EventHandler<ShapeEventArgs> ShapeSelect;

        /// <summary>
        /// Raised for each point the user picks after <see cref="BeginUserPointSelect"/>.
        /// </summary>
        public event EventHandler<PointEventArgs> UserPointSelect;

        /// <summary>
        /// Raised when the user ends point picking with the right button or Enter.
        /// </summary>
        public event EventHandler<EventArgs> UserPointSelectCompleted;

        /// <summary>
        /// Raised when <see cref="SnapIndex"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> SnapChanged;

        /// <summary>
        /// Raised when <see cref="SelectedDimension"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> SelectedDimensionChange;

        #endregion

        #region Properties

        /// <summary>True if a selected dimension accepts a typed value.</summary>
        [DefaultValue(true)]
        public bool AllowDimensionEditing { get; set; }

        /// <summary>Kept for the designer; dimensions are not moved by the mouse.</summary>
        [DefaultValue(true)]
        public bool AllowDimensionMoving { get; set; }

        /// <summary>True if a click on a dimension selects it.</summary>
        [DefaultValue(true)]
        public bool AllowDimensionSelection { get; set; }

        /// <summary>Kept for the designer; arrow keys do not move anything.</summary>
        [DefaultValue(true)]
        public bool AllowMoveUsingArrowKeys { get; set; }

        /// <summary>True if dragging empty space (left or middle button) pans.</summary>
        [DefaultValue(true)]
        public bool AllowPanning { get; set; }

        /// <summary>True if the vertices of a selected spline or IP alignment can be dragged.</summary>
        [DefaultValue(true)]
        public bool AllowShapeEditing { get; set; }

        /// <summary>Kept for the designer; whole shapes are not moved by the mouse.</summary>
        [DefaultValue(true)]
        public bool AllowShapeMoving { get; set; }

        /// <summary>True if a click selects a shape.</summary>
        [DefaultValue(true)]
        public bool AllowShapeSelection { get; set; }

        /// <summary>True if the wheel zooms.</summary>
        [DefaultValue(true)]
        public bool AllowZooming { get; set; }

        /// <summary>Whether dimension lines are drawn.</summary>
        [DefaultValue(DimensionLineVisibility.Always)]
        public DimensionLineVisibility DimensionLineVisibility { get; set; }

        /// <summary>Format of the dimension text.</summary>
        [DefaultValue(DimensionFormat.Decimal)]
        public DimensionFormat DimensionFormat { get; set; }

        /// <summary>The grid behind the drawing.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Graticule Graticule { get; private set; }

        /// <summary>True to draw arrows at dimension ends (else ticks).</summary>
        [DefaultValue(true)]
        public bool ShowDimensionArrows { get; set; }

        /// <summary>True to print the graticule.</summary>
        [DefaultValue(false)]
        public bool IsGraticulePrinted { get; set; }

        /// <summary>True to leave the handle drawing to <see cref="DrawSelectionPoints"/>.</summary>
        [DefaultValue(false)]
        public bool OwnerDrawSelectionPoints { get; set; }

        /// <summary>Colour of the selected shapes and dimension.</summary>
        public Color SelectedItemColor { get; set; }

        /// <summary>
        /// Pixels per world unit.
        /// </summary>
        [DefaultValue(10f)]
        public new float Scale
        {
            get { return scale; }
            set
            {
                if (value > 0 && !float.IsInfinity(value))
                {
                    scale = value;
                    Redraw();
                }
            }
        }

        /// <summary>
        /// The world point shown at the centre of the box.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointF CenterPoint
        {
            get { return center; }
            set
            {
                center = value;
                Redraw();
            }
        }

        /// <summary>
        /// Zoom steps for the wheel and <see cref="ZoomExtents"/>; empty for free zoom.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Collection<float> AvailableScales { get; set; }

        /// <summary>
        /// Snap spacings in world units; index 0 is normally 0 (no snap).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Collection<float> AvailableSnaps { get; set; }

        /// <summary>
        /// Index into <see cref="AvailableSnaps"/> of the snap in use.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SnapIndex
        {
            get { return snapIndex; }
            set
            {
                if (value == snapIndex)
                    return;
                snapIndex = value;
                if (SnapChanged != null)
                    SnapChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The snap spacing in use, 0 for none.
        /// </summary>
        internal float SnapValue
        {
            get
            {
                return AvailableSnaps != null && snapIndex >= 0 && snapIndex < AvailableSnaps.Count ? AvailableSnaps[snapIndex] : 0f;
            }
        }

        /// <summary>The shapes drawn, first at the bottom.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ShapeCollection Shapes { get; private set; }

        /// <summary>The selected shapes.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ShapeCollection SelectedShapes { get; private set; }

        /// <summary>The handles.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionPointCollection SelectionPoints { get; private set; }

        /// <summary>The dimensions.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DrawingDimensionCollection DrawingDimensions { get; private set; }

        /// <summary>
        /// The selected dimension, or null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DrawingDimension SelectedDimension
        {
            get { return selectedDimension; }
            set
            {
                pendingDimensionName = null;
                if (value == selectedDimension)
                    return;
                selectedDimension = value;
                dimensionEditText = null;
                if (SelectedDimensionChange != null)
                    SelectedDimensionChange(this, EventArgs.Empty);
                Redraw();
            }
        }

        /// <summary>
        /// The image behind the drawing, or null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new BackgroundImage BackgroundImage { get; set; }

        /// <summary>
        /// What a left drag does.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MouseMode MouseMode { get; set; }

        /// <summary>
        /// World location of the mouse (set before MouseMove is raised).
        /// </summary>
        [Browsable(false)]
        public PointF MouseLocation { get; private set; }

        /// <summary>
        /// <see cref="MouseLocation"/> rounded to the snap.
        /// </summary>
        [Browsable(false)]
        public PointF SnappedMouseLocation { get; private set; }

        /// <summary>
        /// The on-screen view.
        /// </summary>
        internal ViewTransform View
        {
            get { return new ViewTransform(center, scale, new RectangleF(0, 0, ClientSize.Width, ClientSize.Height)); }
        }

        #endregion

        #region Coordinates and view

        /// <summary>
        /// Pixel location of a world point.
        /// </summary>
        public PointF WorldToScreen(PointF world)
        {
            return View.ToScreen(world);
        }

        /// <summary>
        /// World location of a pixel.
        /// </summary>
        public PointF ScreenToWorld(PointF screen)
        {
            return View.ToWorld(screen);
        }

        /// <summary>
        /// Rounds a world point to the snap spacing.
        /// </summary>
        public PointF Snap(PointF world)
        {
            float snap = SnapValue;
            if (snap <= 0)
                return world;
            return new PointF((float)(Math.Round(world.X / snap) * snap), (float)(Math.Round(world.Y / snap) * snap));
        }

        /// <summary>
        /// Fits all shapes, dimensions and handles in the box with a small margin. With
        /// <see cref="AvailableScales"/> the largest step that fits is used (the exact fit when
        /// none does).
        /// </summary>
        public void ZoomExtents()
        {
            RectangleF? bounds = null;
            foreach (var shape in Shapes)
            {
                if (shape.Grips.Count > 0)
                    bounds = Union(bounds, shape.GetBounds());
            }
            foreach (var dimension in DrawingDimensions)
                bounds = Union(bounds, dimension.GetBounds());
            foreach (var point in SelectionPoints)
                bounds = Union(bounds, new RectangleF(point.Location, SizeF.Empty));
            if (bounds == null)
                return;

            var b = bounds.Value;
            b.Inflate(b.Width * 0.05f, b.Height * 0.05f);
            float fit = FitScale(b);
            if (AvailableScales != null && AvailableScales.Count > 0 && fit > 0)
            {
                // The largest step that fits; below the smallest step the exact fit is kept.
                float step = AvailableScales.Where(s => s <= fit).DefaultIfEmpty(0f).Max();
                if (step > 0)
                    fit = step;
            }
            ZoomTo(b, fit);
        }

        /// <summary>
        /// Shows the world rectangle as large as the box allows.
        /// </summary>
        public void ZoomRectangle(RectangleF world)
        {
            ZoomTo(world, FitScale(world));
        }

        private float FitScale(RectangleF world)
        {
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0)
                return 0;
            float sx = world.Width > 0 ? ClientSize.Width / world.Width : float.MaxValue;
            float sy = world.Height > 0 ? ClientSize.Height / world.Height : float.MaxValue;
            float fit = Math.Min(sx, sy);
            return fit == float.MaxValue ? 0 : fit;
        }

        private void ZoomTo(RectangleF world, float newScale)
        {
            center = new PointF(world.X + world.Width / 2, world.Y + world.Height / 2);
            if (newScale > 0)
                scale = newScale;
            Redraw();
        }

        private static RectangleF? Union(RectangleF? a, RectangleF b)
        {
            return a.HasValue ? RectangleF.Union(a.Value, b) : b;
        }

        /// <summary>
        /// Zooms one step in or out keeping the world point under the pixel still.
        /// </summary>
        private void ZoomAt(Point pixel, bool zoomIn)
        {
            var world = ScreenToWorld(pixel);
            float newScale;
            if (AvailableScales != null && AvailableScales.Count > 0)
            {
                var steps = AvailableScales.OrderBy(s => s).ToList();
                newScale = zoomIn ? steps.FirstOrDefault(s => s > scale) : steps.LastOrDefault(s => s < scale);
                if (newScale <= 0)
                    return;
            }
            else
            {
                newScale = zoomIn ? scale * 1.25f : scale / 1.25f;
            }
            scale = newScale;
            // Keep the world point under the cursor.
            var moved = ScreenToWorld(pixel);
            center = new PointF(center.X + world.X - moved.X, center.Y + world.Y - moved.Y);
            Redraw();
        }

        #endregion

        #region Updates

        /// <summary>
        /// Stops redrawing until <see cref="EndUpdate"/>.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>
        /// Ends a <see cref="BeginUpdate"/> and redraws.
        /// </summary>
        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
            Redraw();
        }

        /// <summary>Stops painting until <see cref="EndInit"/>.</summary>
        public void BeginInit()
        {
            initializing = true;
        }

        /// <summary>Ends a <see cref="BeginInit"/> and redraws.</summary>
        public void EndInit()
        {
            initializing = false;
            Redraw();
        }

        /// <summary>
        /// Removes all shapes, dimensions and handles. The selected dimension is remembered by name
        /// and selected again when a dimension of that name is added.
        /// </summary>
        public void RemoveAllElements()
        {
            string name = selectedDimension != null ? selectedDimension.Name : null;
            Shapes.Clear();
            SelectedShapes.Clear();
            DrawingDimensions.Clear();
            SelectionPoints.Clear();
            selectedDimension = null;
            dimensionEditText = null;
            pendingDimensionName = name;
            Redraw();
        }

        /// <summary>
        /// Called by <see cref="Shapes"/> when a shape (null: all) was removed.
        /// </summary>
        internal void OnShapeRemoved(Shape shape)
        {
            for (int i = SelectedShapes.Count - 1; i >= 0; i--)
            {
                if (shape == null || SelectedShapes[i] == shape)
                    SelectedShapes.RemoveAt(i);
            }
            SyncShapeSelectionPoints();
        }

        /// <summary>
        /// Called by <see cref="DrawingDimensions"/>; reselects a dimension remembered by
        /// <see cref="RemoveAllElements"/>.
        /// </summary>
        internal void OnDimensionAdded(DrawingDimension dimension)
        {
            if (pendingDimensionName != null && dimension != null && dimension.Name == pendingDimensionName)
            {
                selectedDimension = dimension;
                pendingDimensionName = null;
            }
        }

        private void Redraw()
        {
            if (updateCount == 0 && !initializing)
                Invalidate();
        }

        /// <summary>
        /// The single selected spline or IP alignment whose vertices can be dragged, or null.
        /// </summary>
        private CurveShape EditedShape
        {
            get
            {
                if (!AllowShapeEditing || SelectedShapes.Count != 1)
                    return null;
                var curve = SelectedShapes[0] as CurveShape;
                return curve != null && Shapes.Contains(curve) ? curve : null;
            }
        }

        /// <summary>
        /// Keeps one handle per vertex of the edited shape in <see cref="SelectionPoints"/>;
        /// other handles are left alone.
        /// </summary>
        private void SyncShapeSelectionPoints()
        {
            var shape = EditedShape;
            var linked = SelectionPoints.Where(p => p.LinkedGrip != null).ToList();
            bool inStep = shape != null && linked.Count == shape.Grips.Count &&
                          linked.Select(p => p.LinkedGrip).SequenceEqual(shape.Grips);
            if (inStep || (shape == null && linked.Count == 0))
                return;
            foreach (var point in linked)
                SelectionPoints.Remove(point);
            if (shape == null)
                return;
            foreach (var grip in shape.Grips)
                SelectionPoints.Add(CreateGripHandle(grip));
        }

        private static SelectionPoint CreateGripHandle(ShapeGrip grip)
        {
            return new SelectionPoint(grip.X, grip.Y, 10, Cursors.Hand, MovementConstraint.None, AnnotationMode.None, false) { LinkedGrip = grip };
        }

        #endregion

        #region Point picking

        /// <summary>
        /// Starts point picking: each left click raises <see cref="UserPointSelect"/> with the
        /// snapped world point until the right button or Enter ends it.
        /// </summary>
        public void BeginUserPointSelect()
        {
            if (pickingPoints)
                return;
            pickingPoints = true;
            // The right button ends picking, so the context menu stays away meanwhile.
            pickingSavedMenu = ContextMenuStrip;
            ContextMenuStrip = null;
            Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Stops point picking without raising <see cref="UserPointSelectCompleted"/>.
        /// </summary>
        public void ExitUserPointSelect()
        {
            if (!pickingPoints)
                return;
            pickingPoints = false;
            ContextMenuStrip = pickingSavedMenu;
            pickingSavedMenu = null;
            Cursor = Cursors.Default;
        }

        private void CompleteUserPointSelect()
        {
            ExitUserPointSelect();
            if (UserPointSelectCompleted != null)
                UserPointSelectCompleted(this, EventArgs.Empty);
        }

        #endregion

        #region Mouse and keyboard

        /// <summary>Starts a handle drag, a selection or a pan at the pressed point.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseDownLocation = lastMouseLocation = e.Location;
            mouseMoved = false;
            panning = false;
            dragPoint = null;
            suppressClick = pickingPoints || MouseMode != MouseMode.None;
            SetMouseLocation(e.Location);
            if (CanFocus)
                Focus();

            if (!pickingPoints && MouseMode == MouseMode.None)
            {
                if (e.Button == MouseButtons.Left)
                    LeftButtonDown(e.Location);
                else if (e.Button == MouseButtons.Middle)
                    panning = AllowPanning;
            }
            base.OnMouseDown(e);
        }

        private void LeftButtonDown(Point pixel)
        {
            SyncShapeSelectionPoints();
            var handle = HandleAt(pixel);
            if (handle != null)
            {
                dragPoint = handle;
                if (SelectionPointClicked != null)
                    SelectionPointClicked(this, new SelectionPointEventArgs(handle));
                return;
            }

            if (AllowDimensionSelection)
            {
                var dimension = DrawingDimensions.LastOrDefault(d => d.HitTest(pixel));
                if (dimension != null)
                {
                    SelectedDimension = dimension;
                    return;
                }
            }

            if (AllowShapeSelection)
            {
                var shape = ShapeAt(MouseLocation, Shape.GripTolerancePixels / scale);
                SelectedShapes.Clear();
                if (shape != null)
                    SelectedShapes.Add(shape);
                SyncShapeSelectionPoints();
                Redraw();
                if (shape != null)
                {
                    if (ShapeSelect != null)
                        ShapeSelect(this, new ShapeEventArgs(shape));
                    return;
                }
            }
            panning = AllowPanning;
        }

        /// <summary>
        /// The top unlocked handle under the pixel, or null.
        /// </summary>
        private SelectionPoint HandleAt(Point pixel)
        {
            for (int i = SelectionPoints.Count - 1; i >= 0; i--)
            {
                var point = SelectionPoints[i];
                var p = WorldToScreen(point.Location);
                float half = Math.Max(point.Size, 8) / 2 + 1;
                if (!point.Locked && Math.Abs(p.X - pixel.X) <= half && Math.Abs(p.Y - pixel.Y) <= half)
                    return point;
            }
            // A vertex of the edited shape is draggable even when its handle was removed by an
            // owner-draw handler.
            var shape = EditedShape;
            if (shape != null)
            {
                int index = shape.GripIndexAt(ScreenToWorld(pixel), Shape.GripTolerancePixels / scale);
                if (index >= 0)
                    return CreateGripHandle(shape.Grips[index]);
            }
            return null;
        }

        /// <summary>
        /// The top shape whose outline is near the world point, else the top filled shape that
        /// contains it, or null.
        /// </summary>
        internal Shape ShapeAt(PointF world, float tolerance)
        {
            for (int i = Shapes.Count - 1; i >= 0; i--)
            {
                if (Shapes[i].Grips.Count > 0 && Shapes[i].HitOutline(world, tolerance))
                    return Shapes[i];
            }
            for (int i = Shapes.Count - 1; i >= 0; i--)
            {
                if (Shapes[i].Grips.Count > 0 && Shapes[i].HitInterior(world))
                    return Shapes[i];
            }
            return null;
        }

        /// <summary>Drags the image, a handle or the view, or sets the handle cursor.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            SetMouseLocation(e.Location);
            if (!mouseMoved && e.Button != MouseButtons.None &&
                (Math.Abs(e.X - mouseDownLocation.X) > DragThresholdPixels || Math.Abs(e.Y - mouseDownLocation.Y) > DragThresholdPixels))
            {
                mouseMoved = true;
            }

            if (MouseMode == MouseMode.DragBackgroundImage && BackgroundImage != null)
            {
                BackgroundImage.Location = SnappedMouseLocation;
                Redraw();
            }
            else if (dragPoint != null && e.Button == MouseButtons.Left && mouseMoved)
            {
                suppressClick = true;
                MoveHandle(dragPoint, SnappedMouseLocation);
                if (SelectionPointUserMoving != null)
                    SelectionPointUserMoving(this, new SelectionPointEventArgs(dragPoint));
                Redraw();
            }
            else if (panning && mouseMoved)
            {
                suppressClick = true;
                center = new PointF(center.X - (e.X - lastMouseLocation.X) / scale, center.Y + (e.Y - lastMouseLocation.Y) / scale);
                Redraw();
            }
            else if (e.Button == MouseButtons.None && !pickingPoints)
            {
                var handle = HandleAt(e.Location);
                Cursor = handle != null && handle.Cursor != null ? handle.Cursor : Cursors.Default;
            }
            lastMouseLocation = e.Location;
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Moves a handle (and its vertex) to the world point within its constraint.
        /// </summary>
        internal void MoveHandle(SelectionPoint point, PointF world)
        {
            switch (point.MovementConstraint)
            {
                case MovementConstraint.HorizontalOnly:
                    world.Y = point.Y;
                    break;
                case MovementConstraint.VerticalOnly:
                    world.X = point.X;
                    break;
            }
            point.Location = world;
            if (point.LinkedGrip != null)
                point.LinkedGrip.Location = world;
        }

        /// <summary>Ends a drag or pan, or picks a point (left) or ends picking (right).</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A click that did not move keeps the point where it was pressed: Mono raises Click
            // before MouseUp, and a Click handler may resize the board under the pointer.
            if (mouseMoved)
                SetMouseLocation(e.Location);
            if (dragPoint != null)
            {
                var point = dragPoint;
                dragPoint = null;
                if (mouseMoved && SelectionPointUserMoved != null)
                    SelectionPointUserMoved(this, new SelectionPointEventArgs(point));
            }
            panning = false;

            if (MouseMode == MouseMode.DragBackgroundImage && e.Button == MouseButtons.Left)
            {
                MouseMode = MouseMode.None;
            }
            else if (pickingPoints)
            {
                if (e.Button == MouseButtons.Left && !mouseMoved)
                {
                    if (UserPointSelect != null)
                        UserPointSelect(this, new PointEventArgs(SnappedMouseLocation));
                }
                else if (e.Button == MouseButtons.Right)
                    CompleteUserPointSelect();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Click is not raised after a drag, while picking points or while dragging the image.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (!suppressClick)
                base.OnClick(e);
        }

        /// <summary>Zooms at the pointer when zooming is allowed.</summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (AllowZooming && e.Delta != 0)
                ZoomAt(e.Location, e.Delta > 0);
            base.OnMouseWheel(e);
        }

        private void SetMouseLocation(Point pixel)
        {
            MouseLocation = ScreenToWorld(pixel);
            SnappedMouseLocation = Snap(MouseLocation);
        }

        /// <summary>
        /// Takes Enter and Escape while picking points or typing a value, and Shift with an arrow
        /// key, which steps the vehicle outline, so that it does not move the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if ((keyData == Keys.Enter || keyData == Keys.Escape) && (pickingPoints || dimensionEditText != null))
                return true;
            if (keyData == (Keys.Shift | Keys.Up) || keyData == (Keys.Shift | Keys.Down) || keyData == (Keys.Shift | Keys.Left) || keyData == (Keys.Shift | Keys.Right))
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Enter ends point picking. With a selected, editable dimension, digits, '.', ',' and '-'
        /// type a value, Backspace deletes, Enter applies it and Escape drops it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (pickingPoints && e.KeyCode == Keys.Enter)
            {
                CompleteUserPointSelect();
                e.Handled = true;
            }
            else if (selectedDimension != null && AllowDimensionEditing)
            {
                if (e.KeyCode == Keys.Enter && dimensionEditText != null)
                {
                    float value;
                    string text = dimensionEditText.Replace(',', '.');
                    dimensionEditText = null;
                    if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        selectedDimension.ApplyUserValue(value);
                    e.Handled = true;
                    Redraw();
                }
                else if (e.KeyCode == Keys.Escape && dimensionEditText != null)
                {
                    dimensionEditText = null;
                    e.Handled = true;
                    Redraw();
                }
                else if (e.KeyCode == Keys.Back && !string.IsNullOrEmpty(dimensionEditText))
                {
                    dimensionEditText = dimensionEditText.Substring(0, dimensionEditText.Length - 1);
                    Redraw();
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>Digits, '.', ',' and '-' type a value for the selected dimension.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (selectedDimension != null && AllowDimensionEditing && (char.IsDigit(e.KeyChar) || e.KeyChar == '.' || e.KeyChar == ',' || e.KeyChar == '-'))
            {
                dimensionEditText = (dimensionEditText ?? string.Empty) + e.KeyChar;
                e.Handled = true;
                Redraw();
            }
            base.OnKeyPress(e);
        }

        #endregion

        #region Painting

        /// <summary>Paints the drawing unless an update or initialization is in progress.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (updateCount > 0 || initializing)
                return;
            SyncShapeSelectionPoints();
            var view = View;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Render(e.Graphics, view, true, true);
        }

        /// <summary>
        /// Draws everything through the view: image, graticule, shapes, dimensions, owner drawing
        /// and, on screen, the handles.
        /// </summary>
        private void Render(Graphics g, ViewTransform view, bool graticule, bool onScreen)
        {
            if (BackgroundImage != null && BackgroundImage.Visible && BackgroundImage.Image != null)
            {
                var world = BackgroundImage.WorldBounds;
                var topLeft = view.ToScreen(new PointF(world.Left, world.Bottom));
                g.DrawImage(BackgroundImage.Image, topLeft.X, topLeft.Y, world.Width * view.Scale, world.Height * view.Scale);
            }
            if (graticule && Graticule.Visible)
                DrawGraticule(g, view);

            var selected = new HashSet<Shape>(SelectedShapes);
            foreach (var shape in Shapes)
            {
                if (shape.Grips.Count > 0 && !selected.Contains(shape))
                    shape.Draw(g, view, false, SelectedItemColor);
            }
            // Selected shapes are drawn last so they stay visible.
            foreach (var shape in Shapes)
            {
                if (shape.Grips.Count > 0 && selected.Contains(shape))
                    shape.Draw(g, view, true, SelectedItemColor);
            }

            foreach (var dimension in DrawingDimensions)
            {
                bool isSelected = dimension == selectedDimension;
                string text = isSelected && dimensionEditText != null ? dimensionEditText + "_" : FormatDimension(dimension.Value);
                dimension.Draw(g, view, Font, isSelected ? SelectedItemColor : ForeColor,
                               DimensionLineVisibility != DimensionLineVisibility.None, ShowDimensionArrows, text);
            }

            RaiseWorldEvent(g, view, DrawGraphics);

            if (onScreen)
            {
                if (OwnerDrawSelectionPoints)
                    RaiseWorldEvent(g, view, DrawSelectionPoints);
                else
                    DrawHandles(g, view);
            }
        }

        private void RaiseWorldEvent(Graphics g, ViewTransform view, EventHandler<DrawEventArgs> handler)
        {
            if (handler == null)
                return;
            var state = g.Save();
            using (var matrix = view.ToMatrix())
            {
                g.MultiplyTransform(matrix);
                handler(this, new DrawEventArgs(g));
            }
            g.Restore(state);
        }

        private void DrawHandles(Graphics g, ViewTransform view)
        {
            foreach (var point in SelectionPoints.ToList())
            {
                var p = view.ToScreen(point.Location);
                float half = point.Size / 2;
                using (var fill = new SolidBrush(BackColor))
                using (var pen = new Pen(point.Locked ? Color.Gray : point.AnnotationColor, 1f))
                {
                    g.FillRectangle(fill, p.X - half, p.Y - half, point.Size, point.Size);
                    g.DrawRectangle(pen, p.X - half, p.Y - half, point.Size, point.Size);
                }
                if (point.AnnotationMode == AnnotationMode.Always && !string.IsNullOrEmpty(point.AnnotationText))
                {
                    using (var brush = new SolidBrush(point.AnnotationColor))
                        g.DrawString(point.AnnotationText, Font, brush, p.X + half + 2, p.Y - half - Font.Height);
                }
            }
        }

        private void DrawGraticule(Graphics g, ViewTransform view)
        {
            var world = view.WorldBounds;
            float stepX = GraticuleStep(Graticule.IntervalX, view.Scale);
            float stepY = GraticuleStep(Graticule.IntervalY, view.Scale);
            int alpha = (int)(Math.Max(0, Math.Min(1, Graticule.Opacity)) * 255);
            using (var pen = new Pen(Color.FromArgb(alpha, Graticule.LineColor), 1f))
            using (var brush = new SolidBrush(Graticule.TextColor))
            {
                for (double x = Math.Ceiling(world.Left / stepX) * stepX; x <= world.Right; x += stepX)
                {
                    float sx = view.ToScreen(new PointF((float)x, 0)).X;
                    g.DrawLine(pen, sx, view.Bounds.Top, sx, view.Bounds.Bottom);
                    if (Graticule.ShowText)
                        g.DrawString(FormatCoordinate(x, stepX), Font, brush, sx + 2, view.Bounds.Bottom - Font.Height - 2);
                }
                for (double y = Math.Ceiling(world.Top / stepY) * stepY; y <= world.Bottom; y += stepY)
                {
                    float sy = view.ToScreen(new PointF(0, (float)y)).Y;
                    g.DrawLine(pen, view.Bounds.Left, sy, view.Bounds.Right, sy);
                    if (Graticule.ShowText)
                        g.DrawString(FormatCoordinate(y, stepY), Font, brush, view.Bounds.Left + 2, sy - Font.Height);
                }
            }
        }

        /// <summary>
        /// The interval widened by tens until the lines are at least 20 pixels apart.
        /// </summary>
        private static float GraticuleStep(float interval, float pixelsPerUnit)
        {
            double step = interval > 0 ? interval : 1;
            while (step * pixelsPerUnit < 20)
                step *= 10;
            return (float)step;
        }

        private static string FormatCoordinate(double value, float step)
        {
            return step >= 1 ? Math.Round(value).ToString(CultureInfo.CurrentCulture) : value.ToString("0.###", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Dimension text in the <see cref="DimensionFormat"/>.
        /// </summary>
        internal string FormatDimension(float value)
        {
            return DimensionFormat == DimensionFormat.Engineering ? value.ToEngineeringString(3, "m") : value.ToString("0.000", CultureInfo.CurrentCulture);
        }

        #endregion

        #region Printing

        /// <summary>
        /// Shows the print dialog and prints the current view fitted to the page. Failures (such
        /// as no printer installed) are shown in a message box.
        /// </summary>
        public void Print(PrintDialog printDialog)
        {
            try
            {
                using (var document = CreatePrintDocument())
                {
                    printDialog.Document = document;
                    printDialog.UseEXDialog = true;
                    if (printDialog.ShowDialog(FindForm()) == DialogResult.OK)
                        document.Print();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Printing failed: " + ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Shows the current view fitted to the page in a print preview dialog. Without an
        /// installed printer the page is drawn on an A4 image at 100 dpi and shown instead.
        /// </summary>
        public void PrintPreview()
        {
            try
            {
                if (PrinterSettings.InstalledPrinters.Count > 0)
                {
                    using (var document = CreatePrintDocument())
                    using (var dialog = new PrintPreviewDialog { Document = document, Width = 800, Height = 600 })
                    {
                        dialog.ShowDialog(FindForm());
                    }
                    return;
                }
                using (var page = CreatePageImage())
                using (var form = new Form { Text = "Print preview", Width = 800, Height = 600, StartPosition = FormStartPosition.CenterParent })
                {
                    form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = page, SizeMode = PictureBoxSizeMode.Zoom, BackColor = SystemColors.AppWorkspace });
                    form.ShowDialog(FindForm());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Print preview failed: " + ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// A document with one page: the current view scaled to the page margins.
        /// </summary>
        internal PrintDocument CreatePrintDocument()
        {
            var document = new PrintDocument { DocumentName = string.IsNullOrEmpty(Name) ? "Drawing" : Name };
            document.PrintPage += (sender, e) =>
            {
                RenderPage(e.Graphics, e.MarginBounds);
                e.HasMorePages = false;
            };
            return document;
        }

        /// <summary>
        /// A white A4 page at 100 dpi (landscape for a wide box) with the view drawn within
        /// half-inch margins.
        /// </summary>
        internal Bitmap CreatePageImage()
        {
            bool landscape = ClientSize.Width > ClientSize.Height;
            var page = new Bitmap(landscape ? 1169 : 827, landscape ? 827 : 1169);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                RenderPage(g, new RectangleF(50, 50, page.Width - 100, page.Height - 100));
            }
            return page;
        }

        /// <summary>
        /// Draws the current view scaled to fit the margins, on the board's background colour;
        /// the graticule only if <see cref="IsGraticulePrinted"/>.
        /// </summary>
        private void RenderPage(Graphics g, RectangleF margins)
        {
            var screen = View;
            float fit = Math.Min(margins.Width / Math.Max(1, screen.Bounds.Width), margins.Height / Math.Max(1, screen.Bounds.Height));
            var page = new ViewTransform(center, scale * fit,
                new RectangleF(margins.X + (margins.Width - screen.Bounds.Width * fit) / 2, margins.Y + (margins.Height - screen.Bounds.Height * fit) / 2,
                               screen.Bounds.Width * fit, screen.Bounds.Height * fit));
            g.SetClip(page.Bounds);
            using (var back = new SolidBrush(BackColor))
                g.FillRectangle(back, page.Bounds);
            Render(g, page, IsGraticulePrinted, false);
            g.ResetClip();
        }

        #endregion
    }
}
