using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GARDANIA.Win.Drawing
{
    /// <summary>
    /// A dimension measured from <see cref="Start"/> to <see cref="End"/> along one axis and drawn
    /// on a line <see cref="Offset"/> away from the start (the sign picks the side).
    /// </summary>
    public abstract class DrawingDimension
    {
        private PointF lineStart, lineEnd;

        /// <summary>
        /// Creates a dimension.
        /// </summary>
        protected DrawingDimension(string name, PointF start, PointF end, float offset)
        {
            Name = name;
            Start = start;
            End = end;
            Offset = offset;
        }

        /// <summary>
        /// Name, used to look the dimension up.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// World start point.
        /// </summary>
        public PointF Start { get; set; }

        /// <summary>
        /// World end point.
        /// </summary>
        public PointF End { get; set; }

        /// <summary>
        /// Distance from the start to the dimension line, in world units.
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// X of the start point.
        /// </summary>
        public float StartX
        {
            get { return Start.X; }
            set { Start = new PointF(value, Start.Y); }
        }

        /// <summary>
        /// X of the end point.
        /// </summary>
        public float EndX
        {
            get { return End.X; }
            set { End = new PointF(value, End.Y); }
        }

        /// <summary>
        /// Y of the end point.
        /// </summary>
        public float EndY
        {
            get { return End.Y; }
            set { End = new PointF(End.X, value); }
        }

        /// <summary>
        /// True if the value keeps the sign of End minus Start.
        /// </summary>
        public bool IsDirectional { get; set; }

        /// <summary>
        /// True if the value is negated (a dimension measured toward smaller coordinates).
        /// </summary>
        public bool IsReversed { get; set; }

        /// <summary>
        /// |End − Start| along the axis, signed if directional, negated if reversed.
        /// </summary>
        public float Value
        {
            get
            {
                float delta = Measure();
                float value = IsDirectional ? delta : Math.Abs(delta);
                return IsReversed ? -value : value;
            }
        }

        /// <summary>
        /// Raised after a typed value moved <see cref="End"/>.
        /// </summary>
        public event EventHandler<UserValueChangedEventArgs> UserValueChanged;

        /// <summary>
        /// End minus start along the measured axis.
        /// </summary>
        protected abstract float Measure();

        /// <summary>
        /// Moves the end so that End minus Start along the axis is the delta.
        /// </summary>
        protected abstract void MoveEnd(float delta);

        /// <summary>
        /// The point on the dimension line square to the given point.
        /// </summary>
        protected abstract PointF OnLine(PointF point);

        /// <summary>
        /// Moves the end so that <see cref="Value"/> becomes the typed value, then raises
        /// <see cref="UserValueChanged"/>.
        /// </summary>
        internal void ApplyUserValue(float value)
        {
            if (IsReversed)
                value = -value;
            float current = Measure();
            float delta = IsDirectional ? value : (current < 0 ? -1 : 1) * Math.Abs(value);
            MoveEnd(delta);
            if (UserValueChanged != null)
                UserValueChanged(this, new UserValueChangedEventArgs());
        }

        /// <summary>
        /// Screen rectangle of the text when last drawn.
        /// </summary>
        internal RectangleF TextBounds { get; private set; }

        /// <summary>
        /// World bounds of the points and the dimension line.
        /// </summary>
        internal RectangleF GetBounds()
        {
            return Geometry2D.Bounds(new[] { Start, End, OnLine(Start), OnLine(End) });
        }

        /// <summary>
        /// True if the screen point is on the text or the dimension line.
        /// </summary>
        internal bool HitTest(PointF screen)
        {
            var text = TextBounds;
            text.Inflate(2, 2);
            return text.Contains(screen) || Geometry2D.DistanceToSegment(screen, lineStart, lineEnd) <= 4;
        }

        /// <summary>
        /// Draws extension lines, the dimension line with arrows or ticks, and the text.
        /// </summary>
        internal void Draw(Graphics g, ViewTransform view, Font font, Color color, bool showLines, bool showArrows, string text)
        {
            var a = view.ToScreen(Start);
            var b = view.ToScreen(End);
            lineStart = view.ToScreen(OnLine(Start));
            lineEnd = view.ToScreen(OnLine(End));
            using (var pen = new Pen(color, 1f))
            {
                if (showLines)
                {
                    g.DrawLine(pen, a, lineStart);
                    g.DrawLine(pen, b, lineEnd);
                    g.DrawLine(pen, lineStart, lineEnd);
                    DrawEnd(g, pen, lineStart, lineEnd, showArrows);
                    DrawEnd(g, pen, lineEnd, lineStart, showArrows);
                }
            }
            var size = g.MeasureString(text, font);
            var middle = new PointF((lineStart.X + lineEnd.X) / 2, (lineStart.Y + lineEnd.Y) / 2);
            // The text sits beside the line on the side away from the measured points.
            var away = new PointF(middle.X - (a.X + b.X) / 2, middle.Y - (a.Y + b.Y) / 2);
            float x = middle.X - size.Width / 2, y = middle.Y - size.Height / 2;
            if (Math.Abs(away.Y) >= Math.Abs(away.X))
                y = away.Y <= 0 ? middle.Y - size.Height - 1 : middle.Y + 2;
            else
                x = away.X >= 0 ? middle.X + 2 : middle.X - size.Width - 2;
            TextBounds = new RectangleF(x, y, size.Width, size.Height);
            using (var brush = new SolidBrush(color))
                g.DrawString(text, font, brush, x, y);
        }

        private static void DrawEnd(Graphics g, Pen pen, PointF tip, PointF other, bool arrow)
        {
            double dx = other.X - tip.X, dy = other.Y - tip.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length < 1)
                return;
            dx /= length;
            dy /= length;
            if (arrow)
            {
                var p1 = new PointF((float)(tip.X + 8 * dx - 3 * dy), (float)(tip.Y + 8 * dy + 3 * dx));
                var p2 = new PointF((float)(tip.X + 8 * dx + 3 * dy), (float)(tip.Y + 8 * dy - 3 * dx));
                using (var brush = new SolidBrush(pen.Color))
                    g.FillPolygon(brush, new[] { tip, p1, p2 });
            }
            else
            {
                // An oblique tick across the line.
                g.DrawLine(pen, (float)(tip.X - 4 * (dx + dy)), (float)(tip.Y - 4 * (dy - dx)),
                                (float)(tip.X + 4 * (dx + dy)), (float)(tip.Y + 4 * (dy - dx)));
            }
        }
    }

    /// <summary>
    /// A dimension measured along X, drawn on a horizontal line at Start.Y + offset.
    /// </summary>
    public class DrawingHorizontalDimension : DrawingDimension
    {
        /// <summary>
        /// Creates a horizontal dimension.
        /// </summary>
        public DrawingHorizontalDimension(string name, PointF start, PointF end, float offset) : base(name, start, end, offset) { }

        /// <summary>End.X minus Start.X.</summary>
        protected override float Measure() { return End.X - Start.X; }

        /// <summary>Moves End along X to Start.X plus the delta.</summary>
        protected override void MoveEnd(float delta) { End = new PointF(Start.X + delta, End.Y); }

        /// <summary>The point on the horizontal dimension line at the given point's X.</summary>
        protected override PointF OnLine(PointF point) { return new PointF(point.X, Start.Y + Offset); }
    }

    /// <summary>
    /// A dimension measured along Y, drawn on a vertical line at Start.X + offset.
    /// </summary>
    public class DrawingVerticalDimension : DrawingDimension
    {
        /// <summary>
        /// Creates a vertical dimension.
        /// </summary>
        public DrawingVerticalDimension(string name, PointF start, PointF end, float offset) : base(name, start, end, offset) { }

        /// <summary>End.Y minus Start.Y.</summary>
        protected override float Measure() { return End.Y - Start.Y; }

        /// <summary>Moves End along Y to Start.Y plus the delta.</summary>
        protected override void MoveEnd(float delta) { End = new PointF(End.X, Start.Y + delta); }

        /// <summary>The point on the vertical dimension line at the given point's Y.</summary>
        protected override PointF OnLine(PointF point) { return new PointF(Start.X + Offset, point.Y); }
    }
}
