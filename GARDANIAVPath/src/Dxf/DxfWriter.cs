/*
 * Builds a DXF file in one pass: it gathers distinct layer and line type names from the objects,
 * then writes the HEADER, the LTYPE and LAYER tables and one entity per object. Every group is
 * written as a code line followed by a value line. A single handle counter, starting at 0x20,
 * numbers the table headers, the table records and the entities in that order, so $HANDSEED can be
 * worked out before any handle is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GARDANIA.AutoCAD.ObjectClasses;

namespace GARDANIA.VPath
{
    /// <summary>
    /// Writes drawing objects (polylines with bulges, lines, circles) to a plain ASCII DXF file
    /// (AutoCAD 2000 form: HEADER, LTYPE and LAYER tables, ENTITIES), without AutoCAD.
    /// </summary>
    public static class DxfWriter
    {
        /// <summary>
        /// Writes the objects to fileSpec, overwriting it. Every layer and line type the objects
        /// name gets a table entry; line types other than CONTINUOUS are written as a plain dash.
        /// </summary>
        public static void Write(string fileSpec, IEnumerable<TMRACADObject> objects)
        {
            List<TMRACADObject> objs = objects.ToList();
            // Layer "0" always comes first, and objects with a null or empty layer fall back to
            // it. Names are deduplicated case-insensitively and the first spelling is kept, so
            // "Road" and "ROAD" give one entry, "Road".
            List<string> layers = new[] { "0" }.Concat(objs.Select(o => string.IsNullOrEmpty(o.Layer) ? "0" : o.Layer))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // BYLAYER, BYBLOCK and empty names are left out because they are not line type table
            // records; CONTINUOUS is always listed.
            List<string> ltypes = new[] { "CONTINUOUS" }.Concat(objs.Select(o => o.LineType)
                .Where(t => !string.IsNullOrEmpty(t) && !IsByLayer(t)))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            int handle = 0x20;

            using (StreamWriter w = new StreamWriter(fileSpec))
            {
                // Doubles get at least one decimal and at most ten, in invariant culture, so 2 is
                // written as "2.0" and the decimal point is always '.'.
                Action<int, object> g = (code, value) =>
                {
                    w.WriteLine(code.ToString(CultureInfo.InvariantCulture));
                    w.WriteLine(value is double d ? d.ToString("0.0#########", CultureInfo.InvariantCulture)
                                                  : Convert.ToString(value, CultureInfo.InvariantCulture));
                };

                g(0, "SECTION");
                g(2, "HEADER");
                g(9, "$ACADVER");
                g(1, "AC1015");
                g(9, "$INSUNITS");
                g(70, 6);
                g(9, "$HANDSEED");
                // The seed must be the next free handle: two table handles plus one per line type,
                // layer and entity. For 1 line type, 1 layer and 3 objects this gives 0x20+2+1+1+3
                // = 0x27, because handles 0x20 to 0x26 are used below.
                g(5, (handle + 2 + ltypes.Count + layers.Count + objs.Count).ToString("X"));
                g(0, "ENDSEC");

                g(0, "SECTION");
                g(2, "TABLES");
                g(0, "TABLE");
                g(2, "LTYPE");
                // Each handle++ below must match a term in the $HANDSEED sum; adding a record
                // without counting it would let the seed collide with a used handle.
                g(5, (handle++).ToString("X"));
                g(100, "AcDbSymbolTable");
                g(70, ltypes.Count);
                foreach (string lt in ltypes)
                {
                    bool dashed = !lt.Equals("CONTINUOUS", StringComparison.OrdinalIgnoreCase);
                    g(0, "LTYPE");
                    g(5, (handle++).ToString("X"));
                    g(100, "AcDbSymbolTableRecord");
                    g(100, "AcDbLinetypeTableRecord");
                    g(2, lt);
                    g(70, 0);
                    g(3, dashed ? "Dashed __ __ __" : "Solid line");
                    g(72, 65);
                    // Code 73 is the number of dash elements and code 40 is the total pattern
                    // length: a 1.0 dash plus a 0.5 gap (written as -0.5) gives 1.5.
                    g(73, dashed ? 2 : 0);
                    g(40, dashed ? 1.5 : 0.0);
                    if (dashed)
                    {
                        g(49, 1.0);
                        g(74, 0);
                        g(49, -0.5);
                        g(74, 0);
                    }
                }
                g(0, "ENDTAB");
                g(0, "TABLE");
                g(2, "LAYER");
                g(5, (handle++).ToString("X"));
                g(100, "AcDbSymbolTable");
                g(70, layers.Count);
                foreach (string layer in layers)
                {
                    g(0, "LAYER");
                    g(5, (handle++).ToString("X"));
                    g(100, "AcDbSymbolTableRecord");
                    g(100, "AcDbLayerTableRecord");
                    g(2, layer);
                    g(70, 0);
                    // Every layer gets colour 7 and CONTINUOUS, whatever line types its objects
                    // use.
                    g(62, 7);
                    g(6, "CONTINUOUS");
                }
                g(0, "ENDTAB");
                g(0, "ENDSEC");

                g(0, "SECTION");
                g(2, "ENTITIES");
                foreach (TMRACADObject o in objs)
                {
                    g(0, o is TMRACADPolyline ? "LWPOLYLINE" : o is TMRACADLine ? "LINE" : "CIRCLE");
                    g(5, (handle++).ToString("X"));
                    g(100, "AcDbEntity");
                    g(8, string.IsNullOrEmpty(o.Layer) ? "0" : o.Layer);
                    // An entity gets code 6 only for an explicit line type; without it, the entity
                    // follows its layer's line type.
                    if (!string.IsNullOrEmpty(o.LineType) && !IsByLayer(o.LineType))
                        g(6, o.LineType);
                    // Colour 256 is ByLayer in DXF, so it is left out and the layer colour
                    // applies.
                    if (o.Colour != 256)
                        g(62, o.Colour);
                    if (o is TMRACADPolyline pl)
                    {
                        g(100, "AcDbPolyline");
                        g(90, pl.Points.Count);
                        // Flag 1 marks a closed polyline and flag 128 turns on line type
                        // generation; a closed path with PltGen gives 129.
                        g(70, (pl.Closed ? 1 : 0) | (pl.PltGen ? 128 : 0));
                        for (int i = 0; i < pl.Points.Count; i++)
                        {
                            g(10, pl.Points[i].X);
                            g(20, pl.Points[i].Y);
                            // One bulge per segment start; a missing entry is a straight segment.
                            if (pl.Bulges != null && i < pl.Bulges.Count && pl.Bulges[i] != 0.0)
                                g(42, pl.Bulges[i]);
                        }
                    }
                    else if (o is TMRACADLine ln)
                    {
                        g(100, "AcDbLine");
                        g(10, ln.Start.X);
                        g(20, ln.Start.Y);
                        // Z is written as zero because the objects only carry X and Y.
                        g(30, 0.0);
                        g(11, ln.End.X);
                        g(21, ln.End.Y);
                        g(31, 0.0);
                    }
                    else if (o is TMRACADCircle c)
                    {
                        g(100, "AcDbCircle");
                        g(10, c.Centre.X);
                        g(20, c.Centre.Y);
                        g(30, 0.0);
                        g(40, c.Radius);
                    }
                }
                g(0, "ENDSEC");
                g(0, "EOF");
            }
        }

        private static bool IsByLayer(string lineType)
        {
            return lineType.Equals("BYLAYER", StringComparison.OrdinalIgnoreCase)
                || lineType.Equals("BYBLOCK", StringComparison.OrdinalIgnoreCase);
        }
    }
}
