// Stand-in for AutoCAD, a CAD host that cannot run here. These are the plain drawing objects that
// the program hands to AutoCAD and gets back from it (polyline, line, circle). The stand-in's
// drawing is a DXF file (see AcadDrawing.cs); these objects are what it reads and writes.
using System.Collections.Generic;
using GARDANIA.Geometry;

namespace GARDANIA.AutoCAD.ObjectClasses
{
    /// <summary>
    /// An AutoCAD drawing object: layer, colour index (256 = by layer), line type and handle.
    /// </summary>
    public abstract class TMRACADObject
    {
        /// <summary>Layer name.</summary>
        public string Layer { get; set; }

        /// <summary>AutoCAD colour index; 256 is BYLAYER.</summary>
        public int Colour { get; set; }

        /// <summary>Line type name, e.g. BYLAYER.</summary>
        public string LineType { get; set; }

        /// <summary>The object's handle in the drawing (hex); null until the object is in a drawing.</summary>
        public string Handle { get; set; }

        protected TMRACADObject(string layer, int colour, string ltype)
        {
            Layer = layer;
            Colour = colour;
            LineType = ltype;
        }
    }

    /// <summary>
    /// A lightweight polyline: vertices and one bulge per vertex (tan(arc angle / 4) of the segment
    /// that starts at that vertex, positive anticlockwise; missing entries count as 0).
    /// </summary>
    public class TMRACADPolyline : TMRACADObject
    {
        /// <summary>Vertices.</summary>
        public List<Point2D> Points { get; set; }

        /// <summary>Bulge of the segment starting at each vertex.</summary>
        public List<double> Bulges { get; set; }

        /// <summary>True when the last vertex joins the first.</summary>
        public bool Closed { get; set; }

        /// <summary>Line type generation continues over the vertices.</summary>
        public bool PltGen { get; set; }

        public TMRACADPolyline(List<Point2D> pts, List<double> bulges, string layer, int colour, string ltype,
            bool closed, bool pltGen = true)
            : base(layer, colour, ltype)
        {
            Points = pts;
            Bulges = bulges;
            Closed = closed;
            PltGen = pltGen;
        }
    }

    /// <summary>
    /// A line from Start to End.
    /// </summary>
    public class TMRACADLine : TMRACADObject
    {
        /// <summary>Start point.</summary>
        public Point2D Start { get; set; }

        /// <summary>End point.</summary>
        public Point2D End { get; set; }

        public TMRACADLine(Point2D start, Point2D end, string layer, int colour, string ltype)
            : base(layer, colour, ltype)
        {
            Start = start;
            End = end;
        }
    }

    /// <summary>
    /// A circle.
    /// </summary>
    public class TMRACADCircle : TMRACADObject
    {
        /// <summary>Centre point.</summary>
        public Point2D Centre { get; set; }

        /// <summary>Radius.</summary>
        public double Radius { get; set; }

        public TMRACADCircle(Point2D centre, double r, string layer, int colour, string ltype)
            : base(layer, colour, ltype)
        {
            Centre = centre;
            Radius = r;
        }
    }
}
