// Stand-in for AutoCAD, a CAD host that cannot run here. AutoCAD's open drawing is played by the
// ASCII DXF file named by the environment variable VPATH_ACAD_DRAWING. This class reads that file
// as group code/value pairs, knows the LWPOLYLINE, LINE and CIRCLE entities of its ENTITIES section
// (everything else is kept as it was), and writes the file back after objects are added, changed or
// erased. Entities without a handle (group 5) get one, numbered on from the highest handle in the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;

namespace GARDANIA.AutoCAD
{
    /// <summary>
    /// The stand-in's drawing: the DXF file named by VPATH_ACAD_DRAWING.
    /// </summary>
    internal sealed class AcadDrawing
    {
        private const string DrawingVariable = "VPATH_ACAD_DRAWING";

        private sealed class Entity
        {
            public List<KeyValuePair<int, string>> Pairs;
            public TMRACADObject Object;
        }

        private readonly string fileSpec;
        private readonly List<KeyValuePair<int, string>> head = new List<KeyValuePair<int, string>>();
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<KeyValuePair<int, string>> tail = new List<KeyValuePair<int, string>>();
        private long nextHandle = 1;

        /// <summary>The drawing file named by VPATH_ACAD_DRAWING, or null.</summary>
        private static string FileSpec
        {
            get
            {
                string f = Environment.GetEnvironmentVariable(DrawingVariable);
                return string.IsNullOrWhiteSpace(f) ? null : f;
            }
        }

        private AcadDrawing(string file)
        {
            fileSpec = file;
        }

        /// <summary>
        /// Reads the drawing; null (and a message) when VPATH_ACAD_DRAWING is unset, the file is
        /// missing or it cannot be read.
        /// </summary>
        internal static AcadDrawing Open(out string msg)
        {
            string file = FileSpec;
            if (file == null || !File.Exists(file))
            {
                msg = "AutoCAD is not running (no drawing: set " + DrawingVariable + " to an existing DXF file)." + Environment.NewLine;
                return null;
            }
            try
            {
                var d = new AcadDrawing(file);
                d.Parse(File.ReadAllLines(file));
                msg = "AutoCAD drawing: " + file + Environment.NewLine;
                return d;
            }
            catch (Exception ex)
            {
                msg = "AutoCAD drawing " + file + " could not be read: " + ex.Message + Environment.NewLine;
                return null;
            }
        }

        private void Parse(string[] lines)
        {
            var pairs = new List<KeyValuePair<int, string>>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));

            int start = pairs.FindIndex(p => p.Key == 2 && p.Value == "ENTITIES");
            if (start < 0)
            {
                // No ENTITIES section: one is made in front of EOF.
                int eof = pairs.FindIndex(p => p.Key == 0 && p.Value == "EOF");
                head.AddRange(eof < 0 ? pairs : pairs.Take(eof));
                head.Add(new KeyValuePair<int, string>(0, "SECTION"));
                head.Add(new KeyValuePair<int, string>(2, "ENTITIES"));
                tail.Add(new KeyValuePair<int, string>(0, "ENDSEC"));
                tail.Add(new KeyValuePair<int, string>(0, "EOF"));
            }
            else
            {
                head.AddRange(pairs.Take(start + 1));
                int i = start + 1;
                while (i < pairs.Count && !(pairs[i].Key == 0 && pairs[i].Value == "ENDSEC"))
                {
                    var e = new Entity { Pairs = new List<KeyValuePair<int, string>> { pairs[i++] } };
                    while (i < pairs.Count && pairs[i].Key != 0)
                        e.Pairs.Add(pairs[i++]);
                    entities.Add(e);
                }
                tail.AddRange(pairs.Skip(i));
            }

            foreach (var p in pairs.Where(p => p.Key == 5 || p.Key == 105))
            {
                long h;
                if (long.TryParse(p.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) && h >= nextHandle)
                    nextHandle = h + 1;
            }
            foreach (var e in entities)
            {
                if (!e.Pairs.Any(p => p.Key == 5))
                    e.Pairs.Insert(1, new KeyValuePair<int, string>(5, (nextHandle++).ToString("X")));
                e.Object = ToObject(e.Pairs);
            }
        }

        /// <summary>The LWPOLYLINE, LINE and CIRCLE entities, in file order.</summary>
        internal IEnumerable<TMRACADObject> Objects
        {
            get { return entities.Where(e => e.Object != null).Select(e => e.Object); }
        }

        /// <summary>The polylines, in file order.</summary>
        internal IEnumerable<TMRACADPolyline> Polylines
        {
            get { return Objects.OfType<TMRACADPolyline>(); }
        }

        /// <summary>The object with this handle (case does not matter), or null.</summary>
        internal TMRACADObject Find(string handle)
        {
            string wanted = handle == null ? null : handle.Trim();
            return Objects.FirstOrDefault(o => string.Equals(o.Handle, wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Appends an object with a new handle, which is also set on the object.</summary>
        internal void Add(TMRACADObject obj)
        {
            obj.Handle = (nextHandle++).ToString("X");
            entities.Add(new Entity { Pairs = ToPairs(obj), Object = obj });
        }

        /// <summary>Writes the object's current values over its entity (same handle).</summary>
        internal bool Replace(TMRACADObject obj)
        {
            Entity e = entities.FirstOrDefault(x => x.Object == obj);
            if (e == null)
                return false;
            // Replace rebuilds the entity only from the object's values, so any group it does not
            // write is dropped from the file, such as widths, thickness, extended data or the
            // owner reference; AutoCAD keeps an entity's other properties when its vertices are
            // changed.
            e.Pairs = ToPairs(obj);
            return true;
        }

        /// <summary>Removes every known entity the predicate matches; returns how many.</summary>
        internal int RemoveAll(Func<TMRACADObject, bool> match)
        {
            return entities.RemoveAll(e => e.Object != null && match(e.Object));
        }

        /// <summary>Writes the drawing back to its file (with $HANDSEED moved on when present).</summary>
        internal void Save()
        {
            int seed = head.FindIndex(p => p.Key == 9 && p.Value == "$HANDSEED");
            if (seed >= 0 && seed + 1 < head.Count)
                head[seed + 1] = new KeyValuePair<int, string>(head[seed + 1].Key, nextHandle.ToString("X"));

            using (var w = new StreamWriter(fileSpec))
            {
                foreach (var p in head.Concat(entities.SelectMany(e => e.Pairs)).Concat(tail))
                {
                    w.WriteLine(p.Key.ToString(CultureInfo.InvariantCulture));
                    w.WriteLine(p.Value);
                }
            }
        }

        private static TMRACADObject ToObject(List<KeyValuePair<int, string>> pairs)
        {
            string type = pairs[0].Value;
            string layer = "0", ltype = "BYLAYER", handle = null;
            int colour = 256, flags = 0;
            double? x = null, y = null, x1 = null, y1 = null, r = null;
            var pts = new List<Point2D>();
            var bulges = new List<double>();
            foreach (var p in pairs.Skip(1))
            {
                switch (p.Key)
                {
                    case 5:
                        handle = p.Value;
                        break;
                    case 8:
                        layer = p.Value;
                        break;
                    case 6:
                        ltype = p.Value;
                        break;
                    case 62:
                        colour = int.Parse(p.Value, CultureInfo.InvariantCulture);
                        break;
                    case 70:
                        flags = int.Parse(p.Value, CultureInfo.InvariantCulture);
                        break;
                    case 10:
                        x = Num(p.Value);
                        break;
                    case 20:
                        y = Num(p.Value);
                        if (type == "LWPOLYLINE")
                        {
                            pts.Add(new Point2D(x.Value, y.Value));
                            bulges.Add(0.0);
                        }
                        break;
                    case 42:
                        if (bulges.Count > 0) bulges[bulges.Count - 1] = Num(p.Value);
                        break;
                    case 11:
                        x1 = Num(p.Value);
                        break;
                    case 21:
                        y1 = Num(p.Value);
                        break;
                    case 40:
                        r = Num(p.Value);
                        break;
                }
            }
            TMRACADObject o = null;
            if (type == "LWPOLYLINE")
                o = new TMRACADPolyline(pts, bulges, layer, colour, ltype, (flags & 1) != 0, (flags & 128) != 0);
            else if (type == "LINE" && x.HasValue && y.HasValue && x1.HasValue && y1.HasValue)
                o = new TMRACADLine(new Point2D(x.Value, y.Value), new Point2D(x1.Value, y1.Value), layer, colour, ltype);
            else if (type == "CIRCLE" && x.HasValue && y.HasValue && r.HasValue)
                o = new TMRACADCircle(new Point2D(x.Value, y.Value), r.Value, layer, colour, ltype);
            if (o != null)
                o.Handle = handle;
            return o;
        }

        private static List<KeyValuePair<int, string>> ToPairs(TMRACADObject o)
        {
            var l = new List<KeyValuePair<int, string>>();
            Action<int, string> add = (c, v) => l.Add(new KeyValuePair<int, string>(c, v));
            string sub = o is TMRACADPolyline ? "AcDbPolyline" : o is TMRACADLine ? "AcDbLine" : "AcDbCircle";
            add(0, o is TMRACADPolyline ? "LWPOLYLINE" : o is TMRACADLine ? "LINE" : "CIRCLE");
            add(5, o.Handle);
            add(100, "AcDbEntity");
            add(8, string.IsNullOrEmpty(o.Layer) ? "0" : o.Layer);
            if (!string.IsNullOrEmpty(o.LineType) && !o.LineType.Equals("BYLAYER", StringComparison.OrdinalIgnoreCase))
                add(6, o.LineType);
            if (o.Colour != 256)
                add(62, o.Colour.ToString(CultureInfo.InvariantCulture));
            add(100, sub);
            if (o is TMRACADPolyline pl)
            {
                add(90, pl.Points.Count.ToString(CultureInfo.InvariantCulture));
                add(70, ((pl.Closed ? 1 : 0) | (pl.PltGen ? 128 : 0)).ToString(CultureInfo.InvariantCulture));
                for (int i = 0; i < pl.Points.Count; i++)
                {
                    add(10, Text(pl.Points[i].X));
                    add(20, Text(pl.Points[i].Y));
                    if (pl.Bulges != null && i < pl.Bulges.Count && pl.Bulges[i] != 0.0)
                        add(42, Text(pl.Bulges[i]));
                }
            }
            else if (o is TMRACADLine ln)
            {
                add(10, Text(ln.Start.X));
                add(20, Text(ln.Start.Y));
                // Z is always written as 0 and group 30 is never read, so a line or circle with an
                // elevation comes back flat after a save; AutoCAD keeps the 3D coordinates.
                add(30, "0");
                add(11, Text(ln.End.X));
                add(21, Text(ln.End.Y));
                add(31, "0");
            }
            else if (o is TMRACADCircle c)
            {
                add(10, Text(c.Centre.X));
                add(20, Text(c.Centre.Y));
                add(30, "0");
                add(40, Text(c.Radius));
            }
            return l;
        }

        private static double Num(string s)
        {
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Text(double d)
        {
            // Values are written with at most ten decimals, so coordinates and bulges are rounded
            // on every save, while an AutoCAD drawing holds the full double.
            return d.ToString("0.0#########", CultureInfo.InvariantCulture);
        }
    }
}
