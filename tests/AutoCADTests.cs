using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARDANIA.AutoCAD;
using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// Paths from and to AutoCAD polylines (through the AutoCAD stand-in, whose drawing is the DXF
    /// file named by VPATH_ACAD_DRAWING), and the DXF export.
    /// </summary>
    public class AutoCADTests : IDisposable
    {
        /// <summary>
        /// A drawing as a user would make it: one polyline (handle 2A) east 60 m, a 20 m radius
        /// left turn (bulge tan(22.5°)), then north 60 m.
        /// </summary>
        const string UserDrawing =
            "0\nSECTION\n2\nENTITIES\n0\nLWPOLYLINE\n5\n2A\n8\nALIGN\n90\n4\n70\n0\n" +
            "10\n1000\n20\n2000\n10\n1060\n20\n2000\n42\n0.414213562373095\n10\n1080\n20\n2020\n10\n1080\n20\n2080\n" +
            "0\nENDSEC\n0\nEOF\n";

        readonly string drawing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dxf");

        public AutoCADTests()
        {
            File.WriteAllText(drawing, UserDrawing);
            Environment.SetEnvironmentVariable("VPATH_ACAD_DRAWING", drawing);
            Environment.SetEnvironmentVariable("VPATH_ACAD_PICK", null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VPATH_ACAD_DRAWING", null);
            File.Delete(drawing);
        }

        static Session NewSession()
        {
            return new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"),
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml"));
        }

        /// <summary>As New > Direction/Reverse of polyline: pick, build the IP path, run it.</summary>
        static SteeringPathIPcurves RunPathFromPick(Session s, bool reverse)
        {
            string msg;
            Assert.True(ConnectToAutoCAD.CheckConnected(out msg), msg);
            dynamic pl = GetFromAutoCAD.SelectPolylineDynamic(out msg);
            var sp = new SteeringPathIPcurves(s.GetSteeringPathName("IP From AutoCAD Polyline"), 1.0, s);
            string messages;
            Assert.True(sp.FromAutoCADPolyline(pl, out messages, Reverse: reverse), messages);
            s.SessionSteeringPaths.Add(sp);
            Assert.Equal("", sp.CanRunVPathCore());
            s.RunVPathCore(sp);
            Assert.True(sp.VPathHasBeenRun);
            return sp;
        }

        /// <summary>The path's IPs in world coordinates (board coordinates plus the session translation).</summary>
        static List<Point2D> WorldIPs(Session s, SteeringPathIPcurves sp)
        {
            return sp.IPPoints.Select(p => new Point2D(p.X + s.SessionSettings.TranslateDistanceX, p.Y + s.SessionSettings.TranslateDistanceY)).ToList();
        }

        static void AssertIPs(Session s, SteeringPathIPcurves sp, params double[] xy)
        {
            List<Point2D> ips = WorldIPs(s, sp);
            Assert.Equal(xy.Length / 2, ips.Count);
            for (int i = 0; i < ips.Count; i++)
            {
                Assert.Equal(xy[2 * i], ips[i].X, 3);
                Assert.Equal(xy[2 * i + 1], ips[i].Y, 3);
            }
        }

        static List<TMRACADObject> DrawingObjects()
        {
            string msg;
            return AcadDrawing.Open(out msg).Objects.ToList();
        }

        [Fact]
        public void PolylineFromTheDrawingBecomesAnIPPathThatRuns()
        {
            Session s = NewSession();
            SteeringPathIPcurves sp = RunPathFromPick(s, false);

            Assert.Equal("2A", sp.AutoCADHandle);
            AssertIPs(s, sp, 1000, 2000, 1080, 2000, 1080, 2080);
            Assert.Equal(20.0, sp.IPRadii[1], 6);
        }

        [Fact]
        public void ReverseOfPolylineStartsAtItsLastVertex()
        {
            Session s = NewSession();
            SteeringPathIPcurves sp = RunPathFromPick(s, true);

            AssertIPs(s, sp, 1080, 2080, 1080, 2000, 1000, 2000);
            Assert.Equal(20.0, sp.IPRadii[1], 6);
        }

        [Fact]
        public void UpdateWritesTheEditedPathOverThePolylineAndRefetchReadsItBack()
        {
            Session s = NewSession();
            SteeringPathIPcurves sp = RunPathFromPick(s, false);
            sp.IPPoints[2] = new System.Drawing.PointF(sp.IPPoints[2].X, sp.IPPoints[2].Y + 20);
            sp.IPRadii[1] = 35.0;

            List<Point2D> pts;
            List<double> bulges;
            FormMain.PolylineFromIPs(WorldIPs(s, sp), sp.IPRadii.ToList(), out pts, out bulges);
            string msg;
            Assert.True(SendToAutoCAD.UpdatePolyline(sp.AutoCADHandle, pts, bulges, false, out msg), msg);

            var again = new SteeringPathIPcurves("again", 1.0, s);
            string messages;
            Assert.True(again.FromAutoCADPolyline(GetFromAutoCAD.GetPolylineByHandleDynamic("2A", out msg), out messages), messages);
            AssertIPs(s, again, 1000, 2000, 1080, 2000, 1080, 2100);
            Assert.Equal(35.0, again.IPRadii[1], 4);
            Assert.Single(DrawingObjects());
        }

        [Fact]
        public void ExportAddsThePathObjectsAndEraseRemovesOnlyThem()
        {
            SteeringPathIPcurves sp = RunPathFromPick(NewSession(), false);
            List<TMRACADObject> objects = sp.GetDXFObjects(0, 0);
            Assert.Contains(objects, o => o is TMRACADCircle);
            string msg;

            Assert.Equal(objects.Count, SendToAutoCAD.SendObjects(objects, out msg));
            Assert.Equal(objects.Count + 1, DrawingObjects().Count);
            Assert.Equal(objects.Count, objects.Select(o => o.Handle).Distinct().Count());

            Assert.Equal(objects.Count, SendToAutoCAD.EraseLayers(objects.Select(o => o.Layer).Distinct(), out msg));
            Assert.Equal("2A", DrawingObjects().Single().Handle);
        }

        [Fact]
        public void DxfWriterFileReadsBackWithTheSameEntities()
        {
            List<TMRACADObject> objects = RunPathFromPick(NewSession(), false).GetDXFObjects(500, -300);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dxf");
            DxfWriter.Write(file, objects);
            Environment.SetEnvironmentVariable("VPATH_ACAD_DRAWING", file);

            List<TMRACADObject> back = DrawingObjects();
            File.Delete(file);

            Assert.Equal(objects.Select(o => o.GetType().Name + o.Layer + o.Colour + o.LineType.ToUpper()),
                         back.Select(o => o.GetType().Name + o.Layer + o.Colour + o.LineType.ToUpper()));
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i] is TMRACADPolyline p)
                {
                    var q = (TMRACADPolyline)back[i];
                    Assert.Equal(p.Closed, q.Closed);
                    Assert.Equal(p.Points.Select(v => Math.Round(v.X, 6) + "," + Math.Round(v.Y, 6)), q.Points.Select(v => Math.Round(v.X, 6) + "," + Math.Round(v.Y, 6)));
                    Assert.Equal(p.Bulges.Concat(Enumerable.Repeat(0.0, p.Points.Count - p.Bulges.Count)), q.Bulges);
                }
                else if (objects[i] is TMRACADCircle c)
                {
                    var d = (TMRACADCircle)back[i];
                    Assert.Equal(c.Centre.X, d.Centre.X, 6);
                    Assert.Equal(c.Radius, d.Radius, 6);
                }
                else
                {
                    var a = (TMRACADLine)objects[i];
                    var b = (TMRACADLine)back[i];
                    Assert.Equal(a.End.Y, b.End.Y, 6);
                }
            }
        }

        [Fact]
        public void BackgroundStringsFollowTheArcsAndCloseClosedPolylines()
        {
            var arc = FormMain.PolylineToPoints(
                new List<Point2D> { new Point2D(1000, 2000), new Point2D(1060, 2000), new Point2D(1080, 2020), new Point2D(1080, 2080) },
                new List<double> { 0, Math.Tan(Math.PI / 8), 0, 0 }, false);
            // 90° in 5° chords: 17 points inside the arc.
            Assert.Equal(4 + 17, arc.Count);
            Assert.All(arc.Skip(1).Take(19), p => Assert.Equal(20.0, Math.Sqrt(Math.Pow(p.X - 1060, 2) + Math.Pow(p.Y - 2020, 2)), 6));

            // A negative bulge turns right: the half circle from (0,0) to (2,0) passes (1,1).
            var half = FormMain.PolylineToPoints(new List<Point2D> { new Point2D(0, 0), new Point2D(2, 0) }, new List<double> { -1.0 }, true);
            Assert.Contains(half, p => Math.Abs(p.X - 1) < 1e-9 && Math.Abs(p.Y - 1) < 1e-9);
            Assert.Equal(0.0, half.Last().X, 9);
        }
    }
}
