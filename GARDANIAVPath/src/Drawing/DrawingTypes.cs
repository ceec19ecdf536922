using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GARDANIA.Win.Drawing
{
    #region Enums

    /// <summary>
    /// Limits the direction in which a selection point can be dragged.
    /// </summary>
    public enum MovementConstraint
    {
        /// <summary>Free movement.</summary>
        None,
        /// <summary>Only the X coordinate changes.</summary>
        HorizontalOnly,
        /// <summary>Only the Y coordinate changes.</summary>
        VerticalOnly
    }

    /// <summary>
    /// When the annotation text of a selection point is shown.
    /// </summary>
    public enum AnnotationMode
    {
        /// <summary>Never shown.</summary>
        None,
        /// <summary>Always shown beside the point.</summary>
        Always
    }

    /// <summary>
    /// Whether the extension and dimension lines of the drawing dimensions are drawn.
    /// </summary>
    public enum DimensionLineVisibility
    {
        /// <summary>Lines are drawn.</summary>
        Always,
        /// <summary>Only the dimension text is drawn.</summary>
        None
    }

    /// <summary>
    /// The text format of dimension values.
    /// </summary>
    public enum DimensionFormat
    {
        /// <summary>Plain metres with three decimals.</summary>
        Decimal,
        /// <summary>Engineering prefixes (mm below one metre).</summary>
        Engineering
    }

    /// <summary>
    /// What a left-button drag does on the drawing box.
    /// </summary>
    public enum MouseMode
    {
        /// <summary>Normal selection, grip dragging and panning.</summary>
        None,
        /// <summary>The background image centre follows the mouse until the button is released.</summary>
        DragBackgroundImage
    }

    #endregion

    #region Event arguments

    /// <summary>
    /// Carries the graphics of a drawing pass, transformed to world units (y up).
    /// </summary>
    public class DrawEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the given graphics.
        /// </summary>
        public DrawEventArgs(Graphics graphics) { Graphics = graphics; }

        /// <summary>
        /// The graphics, in world coordinates.
        /// </summary>
        public Graphics Graphics { get; private set; }
    }

    /// <summary>
    /// Carries the selection point an event refers to.
    /// </summary>
    public class SelectionPointEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the given point.
        /// </summary>
        public SelectionPointEventArgs(SelectionPoint selectionPoint) { SelectionPoint = selectionPoint; }

        /// <summary>
        /// The selection point.
        /// </summary>
        public SelectionPoint SelectionPoint { get; private set; }
    }

    /// <summary>
    /// Carries the shape an event refers to.
    /// </summary>
    public class ShapeEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the given shape.
        /// </summary>
        public ShapeEventArgs(Shape shape) { Shape = shape; }

        /// <summary>
        /// The shape.
        /// </summary>
        public Shape Shape { get; private set; }
    }

    /// <summary>
    /// Carries a world point picked by the user.
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the given world point.
        /// </summary>
        public PointEventArgs(PointF point) { Point = point; }

        /// <summary>
        /// The world point.
        /// </summary>
        public PointF Point { get; private set; }
    }

    /// <summary>
    /// Raised after a typed value has moved the end of a dimension.
    /// </summary>
    public class UserValueChangedEventArgs : EventArgs
    {
    }

    #endregion

    #region Grips

    /// <summary>
    /// A point in world coordinates.
    /// </summary>
    public class Grip
    {
        private PointF location;

        /// <summary>
        /// Creates a grip at the origin.
        /// </summary>
        public Grip() { }

        /// <summary>
        /// Creates a grip at the given world coordinates.
        /// </summary>
        public Grip(float x, float y) { location = new PointF(x, y); }

        /// <summary>
        /// The world location.
        /// </summary>
        public PointF Location
        {
            get { return location; }
            set
            {
                location = value;
                OnLocationChanged();
            }
        }

        /// <summary>
        /// The world X coordinate.
        /// </summary>
        public float X
        {
            get { return location.X; }
            set { Location = new PointF(value, location.Y); }
        }

        /// <summary>
        /// The world Y coordinate.
        /// </summary>
        public float Y
        {
            get { return location.Y; }
            set { Location = new PointF(location.X, value); }
        }

        /// <summary>
        /// Called after the location changed.
        /// </summary>
        protected virtual void OnLocationChanged() { }
    }

    /// <summary>
    /// A vertex of a shape.
    /// </summary>
    public class ShapeGrip : Grip
    {
        /// <summary>
        /// Creates a vertex at the given world coordinates.
        /// </summary>
        public ShapeGrip(float x, float y) : base(x, y) { }

        /// <summary>
        /// The shape whose grip collection holds this vertex.
        /// </summary>
        internal Shape Owner { get; set; }

        /// <summary>
        /// Tells the owning shape that its geometry changed.
        /// </summary>
        protected override void OnLocationChanged()
        {
            if (Owner != null)
                Owner.OnGripsChanged();
        }
    }

    /// <summary>
    /// A handle the user can drag on the drawing box.
    /// </summary>
    public class SelectionPoint : Grip
    {
        /// <summary>
        /// Creates a handle.
        /// </summary>
        /// <param name="x">World X.</param>
        /// <param name="y">World Y.</param>
        /// <param name="size">Handle size in pixels.</param>
        /// <param name="cursor">Cursor shown over the handle.</param>
        /// <param name="movementConstraint">Direction limit for drags.</param>
        /// <param name="annotationMode">When the annotation text shows.</param>
        /// <param name="locked">True if the handle cannot be dragged.</param>
        public SelectionPoint(float x, float y, float size, Cursor cursor, MovementConstraint movementConstraint, AnnotationMode annotationMode, bool locked)
            : base(x, y)
        {
            Size = size;
            Cursor = cursor;
            MovementConstraint = movementConstraint;
            AnnotationMode = annotationMode;
            Locked = locked;
            AnnotationColor = Color.Blue;
        }

        /// <summary>
        /// Handle size in pixels.
        /// </summary>
        public float Size { get; set; }

        /// <summary>
        /// Cursor shown over the handle.
        /// </summary>
        public Cursor Cursor { get; set; }

        /// <summary>
        /// Direction limit for drags.
        /// </summary>
        public MovementConstraint MovementConstraint { get; set; }

        /// <summary>
        /// When the annotation text shows.
        /// </summary>
        public AnnotationMode AnnotationMode { get; set; }

        /// <summary>
        /// True if the handle cannot be dragged.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Text shown beside the handle.
        /// </summary>
        public string AnnotationText { get; set; }

        /// <summary>
        /// Colour of the handle and its text.
        /// </summary>
        public Color AnnotationColor { get; set; }

        /// <summary>
        /// The shape vertex this handle edits, for handles made from a selected shape.
        /// </summary>
        internal ShapeGrip LinkedGrip { get; set; }
    }

    #endregion

    #region Collections

    /// <summary>
    /// A list of doubles (the radii of an IP alignment).
    /// </summary>
    public class DoubleCollection : Collection<double>
    {
        /// <summary>
        /// Called after any change.
        /// </summary>
        internal Action Changed { get; set; }

        /// <summary>Inserts the value, then calls Changed.</summary>
        protected override void InsertItem(int index, double item)
        {
            base.InsertItem(index, item);
            if (Changed != null)
                Changed();
        }

        /// <summary>Replaces the value, then calls Changed.</summary>
        protected override void SetItem(int index, double item)
        {
            base.SetItem(index, item);
            if (Changed != null)
                Changed();
        }

        /// <summary>Removes the value, then calls Changed.</summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (Changed != null)
                Changed();
        }

        /// <summary>Removes all values, then calls Changed.</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            if (Changed != null)
                Changed();
        }
    }

    /// <summary>
    /// The vertices of a shape.
    /// </summary>
    public class ShapeGripCollection : Collection<ShapeGrip>
    {
        private readonly Shape owner;

        internal ShapeGripCollection(Shape owner) { this.owner = owner; }

        /// <summary>Inserts the grip, sets its owner and tells the shape.</summary>
        protected override void InsertItem(int index, ShapeGrip item)
        {
            base.InsertItem(index, item);
            item.Owner = owner;
            owner.OnGripsChanged();
        }

        /// <summary>Replaces the grip, sets its owner and tells the shape.</summary>
        protected override void SetItem(int index, ShapeGrip item)
        {
            base.SetItem(index, item);
            item.Owner = owner;
            owner.OnGripsChanged();
        }

        /// <summary>Removes the grip and tells the shape.</summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.OnGripsChanged();
        }

        /// <summary>Removes all grips and tells the shape.</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            owner.OnGripsChanged();
        }
    }

    /// <summary>
    /// The shapes of a drawing box (or its selection).
    /// </summary>
    public class ShapeCollection : Collection<Shape>
    {
        private readonly DrawBox owner;
        private readonly bool isBoard;

        internal ShapeCollection(DrawBox owner, bool isBoard)
        {
            this.owner = owner;
            this.isBoard = isBoard;
        }

        /// <summary>Inserts the shape; a board's shape gets the box as its owner.</summary>
        protected override void InsertItem(int index, Shape item)
        {
            base.InsertItem(index, item);
            if (isBoard && item != null)
                item.Owner = owner;
        }

        /// <summary>Removes the shape; a board's box also drops it from the selection.</summary>
        protected override void RemoveItem(int index)
        {
            var shape = this[index];
            base.RemoveItem(index);
            if (isBoard)
                owner.OnShapeRemoved(shape);
        }

        /// <summary>Removes all shapes; a board's box also clears its selection.</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            if (isBoard)
                owner.OnShapeRemoved(null);
        }
    }

    /// <summary>
    /// The handles of a drawing box.
    /// </summary>
    public class SelectionPointCollection : Collection<SelectionPoint>
    {
    }

    /// <summary>
    /// The dimensions of a drawing box, also looked up by name.
    /// </summary>
    public class DrawingDimensionCollection : Collection<DrawingDimension>
    {
        private readonly DrawBox owner;

        internal DrawingDimensionCollection(DrawBox owner) { this.owner = owner; }

        /// <summary>
        /// The first dimension with the given name, or null when there is none.
        /// </summary>
        public DrawingDimension this[string name]
        {
            get
            {
                if (name == null)
                    return null;
                foreach (var dimension in this)
                {
                    if (dimension.Name == name)
                        return dimension;
                }
                return null;
            }
        }

        /// <summary>Inserts the dimension and tells the box, which may reselect it.</summary>
        protected override void InsertItem(int index, DrawingDimension item)
        {
            base.InsertItem(index, item);
            owner.OnDimensionAdded(item);
        }
    }

    #endregion

    #region Drawing agent, graticule, background image

    /// <summary>
    /// Base of the classes that fill a drawing box.
    /// </summary>
    public abstract class DrawingAgent
    {
        /// <summary>
        /// Creates an agent without a drawing box.
        /// </summary>
        protected DrawingAgent() { }

        /// <summary>
        /// Creates an agent for the given drawing box.
        /// </summary>
        protected DrawingAgent(DrawBox drawBox) { DrawBox = drawBox; }

        /// <summary>
        /// The drawing box filled by this agent.
        /// </summary>
        public DrawBox DrawBox { get; private set; }

        /// <summary>
        /// Rebuilds the drawing.
        /// </summary>
        public abstract void UpdateDisplay();
    }

    /// <summary>
    /// The grid of lines behind the drawing.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Graticule
    {
        /// <summary>
        /// Creates a visible graticule with text.
        /// </summary>
        public Graticule()
        {
            Visible = true;
            ShowText = true;
            Opacity = 0.4;
            IntervalX = 1f;
            IntervalY = 1f;
            LineColor = Color.Gray;
            TextColor = Color.Gray;
        }

        /// <summary>
        /// Line opacity, 0 to 1.
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// Smallest world spacing of the vertical lines; widened by tens until lines are 20 px apart.
        /// </summary>
        public float IntervalX { get; set; }

        /// <summary>
        /// Smallest world spacing of the horizontal lines; widened by tens until lines are 20 px apart.
        /// </summary>
        public float IntervalY { get; set; }

        /// <summary>
        /// Line colour.
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Coordinate text colour.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// True to draw the graticule.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// True to label the lines with their coordinates.
        /// </summary>
        public bool ShowText { get; set; }
    }

    /// <summary>
    /// An image drawn behind the shapes, placed by its centre in world coordinates.
    /// </summary>
    public class BackgroundImage
    {
        /// <summary>
        /// Loads the image from a file (the file is not kept open).
        /// </summary>
        public BackgroundImage(string file)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(file)))
            using (var loaded = Image.FromStream(stream))
            {
                Image = new Bitmap(loaded);
            }
            RelativeScale = 1f;
            Visible = true;
        }

        /// <summary>
        /// The image.
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// The world location of the image centre.
        /// </summary>
        public PointF Location { get; set; }

        /// <summary>
        /// World metres per image pixel.
        /// </summary>
        public float RelativeScale { get; set; }

        /// <summary>
        /// True to draw the image.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// The world rectangle covered by the image.
        /// </summary>
        internal RectangleF WorldBounds
        {
            get
            {
                float w = Image.Width * RelativeScale, h = Image.Height * RelativeScale;
                return new RectangleF(Location.X - w / 2, Location.Y - h / 2, w, h);
            }
        }
    }

    /// <summary>
    /// Maps world coordinates (metres, y up) to a pixel rectangle.
    /// </summary>
    internal sealed class ViewTransform
    {
        public ViewTransform(PointF center, float scale, RectangleF bounds)
        {
            Center = center;
            Scale = scale;
            Bounds = bounds;
        }

        public PointF Center { get; private set; }
        public float Scale { get; private set; }
        public RectangleF Bounds { get; private set; }

        public PointF ToScreen(PointF world)
        {
            return new PointF(Bounds.X + Bounds.Width / 2 + (world.X - Center.X) * Scale,
                              Bounds.Y + Bounds.Height / 2 - (world.Y - Center.Y) * Scale);
        }

        public PointF ToWorld(PointF screen)
        {
            return new PointF(Center.X + (screen.X - Bounds.X - Bounds.Width / 2) / Scale,
                              Center.Y - (screen.Y - Bounds.Y - Bounds.Height / 2) / Scale);
        }

        public PointF[] ToScreen(System.Collections.Generic.IList<PointF> world)
        {
            var result = new PointF[world.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = ToScreen(world[i]);
            return result;
        }

        /// <summary>
        /// The world rectangle that the pixel bounds show.
        /// </summary>
        public RectangleF WorldBounds
        {
            get
            {
                float w = Bounds.Width / Scale, h = Bounds.Height / Scale;
                return new RectangleF(Center.X - w / 2, Center.Y - h / 2, w, h);
            }
        }

        /// <summary>
        /// The matrix from world to pixels, for handlers that draw in world units.
        /// </summary>
        public System.Drawing.Drawing2D.Matrix ToMatrix()
        {
            return new System.Drawing.Drawing2D.Matrix(Scale, 0, 0, -Scale,
                Bounds.X + Bounds.Width / 2 - Center.X * Scale,
                Bounds.Y + Bounds.Height / 2 + Center.Y * Scale);
        }
    }

    #endregion
}
