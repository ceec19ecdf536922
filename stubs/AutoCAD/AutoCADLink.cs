// Stand-in for AutoCAD, a CAD host that cannot run here: the program's link to a running AutoCAD,
// played from files. The "open drawing" is the ASCII DXF file named by the environment variable
// VPATH_ACAD_DRAWING (AcadDrawing.cs reads and writes it; entities LWPOLYLINE, LINE, CIRCLE).
// Rules in place of the user's picks in AutoCAD (there is no AutoCAD window):
// - Connected: VPATH_ACAD_DRAWING names an existing file.
// - Pick one polyline: the first LWPOLYLINE whose handle is listed in VPATH_ACAD_PICK (handles,
//   separated by commas or spaces); with VPATH_ACAD_PICK unset, the first LWPOLYLINE in the file.
// - Pick several (background): every polyline listed in VPATH_ACAD_PICK, else the first one.
// - Region (background): polylines and lines with every vertex inside VPATH_ACAD_REGION
//   ("xmin,ymin,xmax,ymax"); with it unset, all polylines and lines (a window around everything).
//   Lines come back as two-vertex polylines.
// - Sending, updating and erasing objects write the DXF file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;

namespace GARDANIA.AutoCAD
{
    /// <summary>
    /// Checks for a running AutoCAD (stand-in: the drawing file exists).
    /// </summary>
    public static class ConnectToAutoCAD
    {
        /// <summary>
        /// True when AutoCAD is running with a drawing; msg tells which drawing or why not.
        /// </summary>
        public static bool CheckConnected(out string msg)
        {
            return AcadDrawing.Open(out msg) != null;
        }

        /// <summary>
        /// Releases the link after an exchange. The stand-in holds nothing open between calls (each
        /// call reads the drawing file afresh), so there is nothing to release.
        /// </summary>
        public static void Cleanup()
        {
        }
    }

    /// <summary>
    /// Objects the user picks in AutoCAD.
    /// </summary>
    public static class GetFromAutoCAD
    {
        private const string PickVariable = "VPATH_ACAD_PICK";
        private const string RegionVariable = "VPATH_ACAD_REGION";

        /// <summary>
        /// Lets the user pick one polyline; returns it (TMRACADPolyline) or null when nothing was picked.
        /// </summary>
        public static dynamic SelectPolylineDynamic(out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return null;
            TMRACADPolyline pl = PickedHandles().Count > 0
                ? PickedHandles().Select(h => d.Find(h)).OfType<TMRACADPolyline>().FirstOrDefault()
                : d.Polylines.FirstOrDefault();
            msg += pl == null ? "No polyline was selected." + Environment.NewLine
                              : "Polyline " + pl.Handle + " selected (" + pl.Points.Count + " vertices)." + Environment.NewLine;
            return pl;
        }

        /// <summary>
        /// The polyline with this handle as it is now in the drawing, or null when it is gone.
        /// </summary>
        public static dynamic GetPolylineByHandleDynamic(string handle, out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return null;
            var pl = d.Find(handle) as TMRACADPolyline;
            if (pl == null)
                msg += "Polyline " + handle + " is not in the drawing." + Environment.NewLine;
            return pl;
        }

        /// <summary>
        /// Lets the user pick polylines one by one (empty list when none).
        /// </summary>
        public static List<TMRACADPolyline> SelectPolylines(out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return new List<TMRACADPolyline>();
            List<TMRACADPolyline> list = PickedHandles().Count > 0
                ? PickedHandles().Select(h => d.Find(h)).OfType<TMRACADPolyline>().ToList()
                : d.Polylines.Take(1).ToList();
            msg += list.Count + " polyline(s) selected." + Environment.NewLine;
            return list;
        }

        /// <summary>
        /// Lets the user window a region; returns the polylines and lines inside it (lines as
        /// two-vertex polylines).
        /// </summary>
        public static List<TMRACADPolyline> SelectPolylinesInRegion(out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            var list = new List<TMRACADPolyline>();
            if (d == null)
                return list;
            double[] box = (Environment.GetEnvironmentVariable(RegionVariable) ?? "")
                .Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            foreach (TMRACADObject o in d.Objects)
            {
                TMRACADPolyline pl = o as TMRACADPolyline;
                if (o is TMRACADLine ln)
                    pl = new TMRACADPolyline(new List<Point2D> { ln.Start, ln.End }, new List<double> { 0.0, 0.0 },
                        ln.Layer, ln.Colour, ln.LineType, false) { Handle = ln.Handle };
                if (pl != null && (box.Length < 4 || pl.Points.All(p => p.X >= box[0] && p.Y >= box[1] && p.X <= box[2] && p.Y <= box[3])))
                    list.Add(pl);
            }
            msg += list.Count + " element(s) in the region." + Environment.NewLine;
            return list;
        }

        private static List<string> PickedHandles()
        {
            return (Environment.GetEnvironmentVariable(PickVariable) ?? "")
                .Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }

    /// <summary>
    /// Objects the program puts into, changes in or removes from the AutoCAD drawing.
    /// </summary>
    public static class SendToAutoCAD
    {
        /// <summary>
        /// Adds the objects to the drawing and sets each one's Handle; returns how many were added
        /// (0 when AutoCAD is not running).
        /// </summary>
        public static int SendObjects(IEnumerable<TMRACADObject> objects, out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return 0;
            int n = 0;
            foreach (TMRACADObject o in objects)
            {
                d.Add(o);
                n++;
            }
            d.Save();
            msg += n + " object(s) added to the drawing." + Environment.NewLine;
            return n;
        }

        /// <summary>
        /// Replaces the vertices and bulges of the polyline with this handle (layer, colour and line
        /// type stay); false when it is not in the drawing.
        /// </summary>
        public static bool UpdatePolyline(string handle, List<Point2D> points, List<double> bulges, bool closed, out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return false;
            var pl = d.Find(handle) as TMRACADPolyline;
            if (pl == null)
            {
                msg += "Polyline " + handle + " is not in the drawing." + Environment.NewLine;
                return false;
            }
            pl.Points = points;
            pl.Bulges = bulges;
            pl.Closed = closed;
            d.Replace(pl);
            d.Save();
            msg += "Polyline " + handle + " updated (" + points.Count + " vertices)." + Environment.NewLine;
            return true;
        }

        /// <summary>
        /// Erases every object on the named layers (case does not matter); returns how many.
        /// </summary>
        public static int EraseLayers(IEnumerable<string> layers, out string msg)
        {
            AcadDrawing d = AcadDrawing.Open(out msg);
            if (d == null)
                return 0;
            var set = new HashSet<string>(layers, StringComparer.OrdinalIgnoreCase);
            int n = d.RemoveAll(o => set.Contains(o.Layer ?? ""));
            if (n > 0)
                d.Save();
            msg += n + " object(s) erased from the drawing." + Environment.NewLine;
            return n;
        }
    }
}
