using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using GARDANIA.AutoCAD.ObjectClasses;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// FormMain's AutoCAD commands and DXF export, against the AutoCAD stand-in, whose drawing is
    /// the DXF file named by VPATH_ACAD_DRAWING; the tests read that file as text.
    /// </summary>
    public class AutoCADTests : IDisposable
    {
        /// <summary>
        /// A drawing as a user would make it: polyline 2A east 60 m, a 20 m radius left turn
        /// (bulge tan(22.5°)), then north 60 m; 2B a lone vertex; 2C closed, a half circle right
        /// (bulge -1) from (0,0) to (2,0) and straight back.
        /// </summary>
        const string UserDrawing =
            "0\nSECTION\n2\nENTITIES\n0\nLWPOLYLINE\n5\n2A\n8\nALIGN\n90\n4\n70\n0\n" +
            "10\n1000\n20\n2000\n10\n1060\n20\n2000\n42\n0.414213562373095\n10\n1080\n20\n2020\n10\n1080\n20\n2080\n" +
            "0\nLWPOLYLINE\n5\n2B\n8\nALIGN\n90\n1\n70\n0\n10\n5\n20\n5\n" +
            "0\nLWPOLYLINE\n5\n2C\n8\nLOT\n90\n2\n70\n1\n10\n0\n20\n0\n42\n-1\n10\n2\n20\n0\n" +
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
            Environment.SetEnvironmentVariable("VPATH_ACAD_PICK", null);
            File.Delete(drawing);
        }

        /// <summary>
        /// The main form shown as when started with a session file (the AutoCAD commands hide and
        /// show it; a start without one would offer the example session).
        /// </summary>
        static FormMain ShownForm()
        {
            Session s = BoardTests.NewSession();
            s.FileSpecToLoadOnStart = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vpsession");
            BoardTests.NewSession().SaveSessionFile(s.FileSpecToLoadOnStart);
            FormMain form = new FormMain { VPsession = s };
            form.Show();
            return form;
        }

        /// <summary>A shown form with New > Direction of polyline done: 2A as a run IP path, selected.</summary>
        static FormMain FormWithPathFromPolyline()
        {
            FormMain form = ShownForm();
            BoardTests.Call(form, "directionOfPolylineToolStripMenuItem_Click", form, EventArgs.Empty);
            return form;
        }

        /// <summary>The path's IPs in world coordinates (board coordinates plus the session translation).</summary>
        static void AssertIPs(Session s, SteeringPathIPcurves sp, params double[] xy)
        {
            Assert.Equal(xy.Length / 2, sp.IPPoints.Count);
            for (int i = 0; i < sp.IPPoints.Count; i++)
            {
                Assert.Equal(xy[2 * i], sp.IPPoints[i].X + s.SessionSettings.TranslateDistanceX, 3);
                Assert.Equal(xy[2 * i + 1], sp.IPPoints[i].Y + s.SessionSettings.TranslateDistanceY, 3);
            }
        }

        /// <summary>
        /// The entities of a DXF file, each as its "code=value" pairs; numbers (not handles) are
        /// rounded to 6 places.
        /// </summary>
        static List<List<string>> Entities(string file)
        {
            string[] lines = File.ReadAllLines(file);
            List<List<string>> entities = new List<List<string>>();
            for (int i = Array.IndexOf(lines, "ENTITIES") + 1; lines[i + 1] != "ENDSEC"; i += 2)
            {
                if (lines[i] == "0")
                    entities.Add(new List<string>());
                double d;
                string value = lines[i] != "5" && double.TryParse(lines[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    ? Math.Round(d, 6).ToString(CultureInfo.InvariantCulture) : lines[i + 1];
                entities.Last().Add(lines[i] + "=" + value);
            }
            return entities;
        }

        static List<string> Handles(string file)
        {
            return Entities(file).Select(e => e.Single(p => p.StartsWith("5=")).Substring(2)).ToList();
        }

        [Fact]
        public void NewFromPolylineGivesARunIPPathEitherWayAndRefusesALoneVertex()
        {
            FormMain form = FormWithPathFromPolyline();
            BoardTests.Call(form, "reverseOfPolylineToolStripMenuItem_Click", form, EventArgs.Empty);
            Environment.SetEnvironmentVariable("VPATH_ACAD_PICK", "2B");
            BoardTests.Call(form, "directionOfPolylineToolStripMenuItem_Click", form, EventArgs.Empty);

            List<SteeringPathIPcurves> paths = form.VPsession.SessionSteeringPaths.Cast<SteeringPathIPcurves>().ToList();
            Assert.Equal(2, paths.Count);
            AssertIPs(form.VPsession, paths[0], 1000, 2000, 1080, 2000, 1080, 2080);
            AssertIPs(form.VPsession, paths[1], 1080, 2080, 1080, 2000, 1000, 2000);
            foreach (SteeringPathIPcurves sp in paths)
            {
                Assert.Equal("2A", sp.AutoCADHandle);
                Assert.Equal(20.0, sp.IPRadii[1], 6);
                Assert.True(sp.VPathHasBeenRun);
            }
            form.Dispose();
        }

        [Fact]
        public void UpdateWritesTheEditedPathOverThePolylineAndRefetchReadsItBack()
        {
            FormMain form = FormWithPathFromPolyline();
            SteeringPathIPcurves sp = (SteeringPathIPcurves)form.VPsession.SessionSteeringPaths.Single();
            PointF end = sp.IPPoints[2];
            sp.IPPoints[2] = new PointF(end.X, end.Y + 20);
            sp.IPRadii[1] = 35.0;
            BoardTests.Call(form, "updateAutoCADPolylineFromPathToolStripMenuItem_Click", form, EventArgs.Empty);

            sp.IPPoints[2] = end;
            sp.IPRadii[1] = 20.0;
            BoardTests.Call(form, "refetchACADPolylineToolStripMenuItem_Click", form, EventArgs.Empty);
            AssertIPs(form.VPsession, sp, 1000, 2000, 1080, 2000, 1080, 2100);
            Assert.Equal(35.0, sp.IPRadii[1], 4);
            Assert.Equal(new[] { "2A", "2B", "2C" }, Handles(drawing));
            form.Dispose();
        }

        [Fact]
        public void ExportAndTheDxfFileHoldThePathObjectsAndEraseRemovesOnlyThem()
        {
            FormMain form = FormWithPathFromPolyline();
            SteeringPathBase sp = form.VPsession.SessionSteeringPaths.Single();
            BoardTests.Call(form, "exportPathToAutoCADToolStripMenuItem_Click", form, EventArgs.Empty);
            // The toolbar button exports again: the earlier export is erased first.
            BoardTests.Call(form, "toolStripButtonACAD_Click", form, EventArgs.Empty);
            List<List<string>> sent = Entities(drawing).Skip(3).ToList();
            Assert.Contains(sent, e => e[0] == "0=CIRCLE");
            Assert.Equal(sent.Count + 3, Handles(drawing).Distinct().Count());

            // As the DXF button does once its file is named.
            string dxf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dxf");
            DxfWriter.Write(dxf, (List<TMRACADObject>)BoardTests.Call(form, "GetACADObjects", sp));
            Func<List<string>, string> withoutHandle = e => string.Join(" ", e.Where(p => !p.StartsWith("5=")));
            Assert.Equal(sent.Select(withoutHandle), Entities(dxf).Select(withoutHandle));
            File.Delete(dxf);

            BoardTests.Call(form, "eraseInAutoCADToolStripMenuItem_Click", form, EventArgs.Empty);
            Assert.Equal(new[] { "2A", "2B", "2C" }, Handles(drawing));
            // With all point strings, the back right corner and the tow point have traces of their own.
            sp.SweptPathStringsToOutput = EnumSweptPathStringsToOutput.AllPoints;
            sp.SingleLayerOutput = false;
            List<string> layers = sp.GetDXFObjects(0, 0).Select(o => o.Layer).ToList();
            Assert.Contains(layers, l => l.EndsWith("Back Right Corner Unit 1 (BR)"));
            Assert.Contains(layers, l => l.Contains("Towing Point Unit 1"));
            form.Dispose();
        }

        [Fact]
        public void BackgroundFromARegionFollowsTheArcsAndClosesClosedPolylines()
        {
            FormMain form = ShownForm();
            BoardTests.Call(form, "elementsFromAutoCADRegionToolStripMenuItem_Click", form, EventArgs.Empty);

            List<InputString> strings = form.VPsession.BackGroundStrings;
            Assert.Equal(new[] { "ALIGN 2A", "ALIGN 2B", "LOT 2C" }, strings.Select(s => s.Name));
            // 90° in 5° chords: 17 points inside the arc.
            Assert.Equal(4 + 17, strings[0].Points.Count);
            Assert.All(strings[0].Points.Skip(1).Take(19), p => Assert.Equal(20.0, Math.Sqrt(Math.Pow(p.X - 1060, 2) + Math.Pow(p.Y - 2020, 2)), 6));
            // A negative bulge turns right: the half circle from (0,0) to (2,0) passes (1,1).
            Assert.Contains(strings[2].Points, p => Math.Abs(p.X - 1) < 1e-9 && Math.Abs(p.Y - 1) < 1e-9);
            Assert.Equal(0.0, strings[2].Points.Last().X, 9);
            form.Dispose();
        }
    }
}
