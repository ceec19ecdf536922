/*
 * Tests each steering path type the program offers (spline, IP curves, turn angle, line and arc
 * segments, steering inputs, picked 12d points) against a real Session. They run, draw and save
 * the paths, edit them through the property grid, refuse bad input and recognise dropped files.
 * Each test builds its own session on the shipped standard vehicle file. The helpers build each
 * path type with fixed geometry and register it with Add, which puts the path in the session and
 * processes its alignment before anything runs it. Temp files and custom vehicle paths get fresh
 * GUID names, so tests do not share files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using GARDANIA.Geometry;
using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The steering path types FormMain creates (spline, IP curves, turn angle, arc line segments,
    /// steering inputs), run through Session as the program joins them, and the files a user drops.
    /// </summary>
    public class PathTypeTests
    {
        /// <summary>
        /// The custom vehicle file path sits under a folder name that is new on each call, so no
        /// test sees another test's custom vehicles.
        /// </summary>
        static Session NewSession()
        {
            return new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"),
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Vehicles_custom.xml"));
        }

        /// <summary>
        /// Writes the text to a uniquely named temp file and returns its path. The extension
        /// matters where a caller depends on it, such as ".vpsession" for a session file.
        /// </summary>
        static string Temp(string text, string ext = ".txt")
        {
            string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            File.WriteAllText(f, text);
            return f;
        }

        /// <summary>
        /// Adds the path to the session first and then processes its alignment geometry, so
        /// PolyLinePoints are ready when the helper returns. The generic return keeps the caller's
        /// concrete type.
        /// </summary>
        static T Add<T>(Session s, T sp) where T : SteeringPathBase
        {
            s.SessionSteeringPaths.Add(sp);
            sp.ProcessAlignmentGeometry();
            return sp;
        }

        static List<PointF> Pts(params float[] xy)
        {
            // Pairs consecutive values into points, so Pts(0, 0, 0, 20) gives (0,0) and (0,20). An
            // odd trailing value is dropped by the integer division.
            return Enumerable.Range(0, xy.Length / 2).Select(i => new PointF(xy[2 * i], xy[2 * i + 1])).ToList();
        }

        static SteeringPathHCUSP Spline(Session s)
        {
            // Four grips run north from the origin and bend east: (0,0), (0,20), (10,35), (30,40).
            return Add(s, new SteeringPathHCUSP("Spline", s) { Grips = Pts(0, 0, 0, 20, 10, 35, 30, 40) });
        }

        /// <summary>IPs (0,0), (0,50), (50,50): a right turn of radius 20 at the middle IP.</summary>
        static SteeringPathIPcurves IP(Session s)
        {
            // The end IPs carry radius 0. The 90 degree corner at (0,50) carries radius 20.
            return Add(s, new SteeringPathIPcurves("IP", 1.0, s) { IPPoints = Pts(0, 0, 0, 50, 50, 50), IPRadii = new DoubleCollection { 0, 20, 0 } });
        }

        static SteeringPathTurnAngle Turn(Session s)
        {
            // With the default start, the grid-edit test expects this path to end at (35, 15): a
            // quarter circle of radius 15 to (15, 15), then 20 east.
            return Add(s, new SteeringPathTurnAngle("Turn", s) { Radius = 15, AngleOfTurn = 90, ExitTangentLength = 20 });
        }

        /// <summary>North 10, a quarter turn right of radius 10, east 10: ends at (20, 20).</summary>
        static SteeringPathSegments Segments(Session s)
        {
            var sp = new SteeringPathSegments("Segments", s);
            sp.Segments.Add(new LineSegment(10));
            // An arc of length 5π on radius 10 turns through 5π / 10 = π/2 radians, a quarter
            // turn.
            sp.Segments.Add(new ArcSegment(Math.PI * 5, 10, TurnDirection.Right));
            sp.Segments.Add(new LineSegment(10));
            return Add(s, sp);
        }

        static SteeringPathInputs Inputs(Session s)
        {
            var sp = new SteeringPathInputs("Inputs", s);
            // Ten inputs of 2 each: five straight (steer 0), then five at steer 15, 20 in all.
            for (int i = 0; i < 10; i++) sp.vpCoreSteeringPath.SteeringInputs.Add(new SteeringInput(2, i < 5 ? 0 : 15));
            return Add(s, sp);
        }

        static CGpoint2D End(SteeringPathBase sp)
        {
            return sp.PolyLinePoints.Last();
        }

        static double Bearing(CGpoint2D a, CGpoint2D b)
        {
            // Bearings are normalised to the range 0 to 360 degrees: -90 becomes 270 and 450
            // becomes 90.
            return (Angles.Rad2Deg(GARDANIA.COGO.Cmds.PointsBearingRadians(a.X, a.Y, b.X, b.Y)) + 360) % 360;
        }

        static double MinDistance(IEnumerable<CGpoint2D> points, double x, double y)
        {
            // Shortest straight-line distance from (x, y) to any of the points. LINQ's Min throws
            // on an empty sequence.
            return points.Min(p => Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y)));
        }

        static void AssertPoint(double x, double y, CGpoint2D p, double tol = 1e-3)
        {
            // The tolerance applies to each axis on its own, not to the distance. The message
            // shows both points when the check fails.
            Assert.True(Math.Abs(p.X - x) < tol && Math.Abs(p.Y - y) < tol, string.Format("expected ({0}, {1}), got ({2}, {3})", x, y, p.X, p.Y));
        }

        [Fact]
        public void EachTypeRunsDrawsGivesItsPointsTextAndSurvivesASessionSaveAndLoad()
        {
            Session s = NewSession();
            // A 12d path with the vehicle on the right. A non-zero envelope offset also produces
            // offset polygons to save and compare.
            SteeringPath12D sp12d = SessionTests.NewPath(s, "12d", EnumVehLocationOnSteeringPath.Right);
            sp12d.EnvelopeOffset = 1.0;
            var paths = new SteeringPathBase[] { Spline(s), IP(s), Turn(s), Segments(s), Inputs(s), sp12d };
            foreach (SteeringPathBase sp in paths)
            {
                // RunVPathCore returns an empty string on success and a reason otherwise.
                Assert.Equal("", s.RunVPathCore(sp));
                Assert.True(sp.VPathHasBeenRun, sp.SteeringPathName);
                Assert.True(sp.vpCoreSweptPath.VehPos.Count > 10, sp.SteeringPathName);
                Assert.NotEmpty(sp.EnvelopeUnionPolygons);
                string[] lines = sp.GetSteeringPathPointsText().ToString().Split('\n');
                Assert.StartsWith("Type: " + sp.GetType().Name, lines[0]);
                // Point i of the steering path is on line 12 + i (FormMain's outline stepping).
                Assert.StartsWith("0 ", lines[12].Trim());
            }
            // paths[4] is the inputs path: ten inputs give eleven positions, the start plus one
            // after each input.
            Assert.Equal(11, paths[4].vpCoreSweptPath.VehPos.Count);

            var box = new DrawBox();
            // DrawDetails places the shapes of the spline and IP paths on the box.
            s.DrawDetails(box, paths);
            Assert.Contains(((SteeringPathHCUSP)paths[0]).Shape, box.Shapes);
            Assert.Contains(((SteeringPathIPcurves)paths[1]).Shape, box.Shapes);

            // Settings, a background string and a background image get values other than the
            // defaults, some fractional, so the save and load has something to carry.
            s.SessionSettings.DefaultCoeffFriction = 0.5;
            s.SessionSettings.TranslateDistanceX = 1000.5;
            var background = new InputString("Kerb");
            background.Points.Add(new CGpoint2D(1.25, 2.5));
            background.Points.Add(new CGpoint2D(10, 20));
            s.BackGroundStrings.Add(background);
            s.SessionBackgroundImage = new SessionBackgroundImage { ImageFileSpec = "plan.jpg", Origin = new CGpoint2D(5, 6), ImageScale = 0.05 };
            // An empty file with the session extension serves as the save target.
            string file = Temp("", ".vpsession");
            s.SaveSessionFile(file);
            // A fresh session on the same vehicle files loads the saved file.
            Session loaded = NewSession();
            string message;
            Assert.True(loaded.LoadSessionFile(file, out message), message);
            Assert.Equal("", message);
            // Flat compares leaf elements in document order, so order and values must both match.
            Assert.Equal(SessionTests.Flat(s.SessionSettings.ToXML()), SessionTests.Flat(loaded.SessionSettings.ToXML()));
            Assert.Equal(paths.Length, loaded.SessionSteeringPaths.Count);
            foreach (SteeringPathBase sp in paths)
            {
                // Each path is found again by name and must keep its type and properties. It must
                // also come back as run, with the same number of positions and an end point within
                // 1e-3.
                SteeringPathBase back = loaded.GetSteeringPathByName(sp.SteeringPathName);
                Assert.IsType(sp.GetType(), back);
                Assert.Equal(SessionTests.Flat(sp.PropertiesToXML()), SessionTests.Flat(back.PropertiesToXML()));
                Assert.True(back.VPathHasBeenRun, sp.SteeringPathName);
                Assert.Equal(sp.vpCoreSweptPath.VehPos.Count, back.vpCoreSweptPath.VehPos.Count);
                AssertPoint(End(sp).X, End(sp).Y, End(back), 1e-3);
            }
            Assert.Equal(2.5, loaded.BackGroundStrings.Single().Points[0].Y);
            Assert.Equal(0.05, loaded.SessionBackgroundImage.ImageScale);
            Assert.Equal(6, loaded.SessionBackgroundImage.Origin.Y);

            // The picked 12d points read back the same where the decimal separator is a comma.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes a comma as the decimal separator. Points written and read under it
                // must still match to 9 decimals.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var back12d = new SteeringPath12D("12d", s);
                back12d.PropertiesFromXML(sp12d.PropertiesToXML());
                Assert.Equal(sp12d.SteeringPathPoints12D[3].X, back12d.SteeringPathPoints12D[3].X, 9);
            }
            finally
            {
                // The thread's culture is restored in finally so later tests on the same thread
                // see the original.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EditingAGridPropertyAndRunningAgainGivesTheNewPath()
        {
            Session s = NewSession();
            SteeringPathTurnAngle turn = Turn(s);
            // Default geometry ends at (35, 15), the end traced at the Turn helper.
            AssertPoint(35, 15, End(turn));
            turn.Radius = 25;
            PropertyDescriptor origin = TypeDescriptor.GetProperties(turn)["Origin"];
            // The Origin is set through its PropertyDescriptor and its TypeConverter, parsing "10,
            // 5", the way the grid applies a typed value.
            origin.SetValue(turn, origin.Converter.ConvertFromInvariantString("10, 5"));
            // Edits take effect only after the geometry is processed again. From (10,5) a quarter
            // circle of radius 25 reaches (35,30), and 20 east gives (55,30).
            turn.ProcessAlignmentGeometry();
            Assert.Equal("", s.RunVPathCore(turn));
            AssertPoint(55, 30, End(turn));
            AssertPoint(10, 5, turn.PolyLinePoints[0]);

            SteeringPathSegments segments = Segments(s);
            // The first line grows to 20: north to (0,20), the quarter turn to (10,30), then 10
            // east to (20,30).
            segments.Segments[0].Length = 20;
            segments.ProcessAlignmentGeometry();
            Assert.Equal("", s.RunVPathCore(segments));
            AssertPoint(20, 30, End(segments));

            // One IP radius, edited as the grid's "IP Radius 2" item under "Radii:".
            SteeringPathIPcurves ip = IP(s);
            PropertyDescriptor radii = TypeDescriptor.GetProperties(ip)["IPRadii"];
            // The radii converter exposes each radius as a named sub-property. "IP Radius 2" is
            // index 1, the middle IP, now set to 10.
            radii.Converter.GetProperties(ip.IPRadii)["IP Radius 2"].SetValue(ip.IPRadii, 10.0);
            ip.ProcessAlignmentGeometry();
            Assert.Equal("", s.RunVPathCore(ip));
            // A 90 degree corner rounded on radius r passes r(√2 − 1) from its IP, 4.142 for r =
            // 10. The extra 0.1 allows for the polyline's chords.
            Assert.InRange(MinDistance(ip.PolyLinePoints, 0, 50), 10 * (Math.Sqrt(2) - 1), 10 * (Math.Sqrt(2) - 1) + 0.1);

            // A grip moved on the board comes back through UpdateSteeringPathHCUSP.
            SteeringPathHCUSP spline = Spline(s);
            var grips = new List<PointF>(spline.Grips);
            // The third grip moves from (10,35) to (15,30).
            grips[2] = new PointF(15, 30);
            var shape = new CubicSplineShape("moved", Color.Red);
            foreach (PointF g in grips) shape.Grips.Add(new ShapeGrip(g.X, g.Y));
            // The shape built from the moved grips supplies the new curve points. A successful
            // update of an existing path returns its name.
            Assert.Equal("Spline", s.UpdateSteeringPathHCUSP("Spline", grips, shape.Points, 1.0, 1.0));
            Assert.Equal("", s.RunVPathCore(spline));
            // The rerun curve passes within 0.6 of the moved grip and stays more than 2 from its
            // old place.
            Assert.True(MinDistance(spline.PolyLinePoints, 15, 30) < 0.6);
            Assert.True(MinDistance(spline.PolyLinePoints, 10, 35) > 2);
        }

        [Fact]
        public void TurnAngleEndsOnItsBearingAndSegmentsChain()
        {
            Session s = NewSession();
            // From (100,200) on 45 degrees, 90 degrees left on radius 15, then 20 m on 315 degrees.
            var turn = Add(s, new SteeringPathTurnAngle("Left", s) { Origin = new CGpoint2D(100, 200), StartBearingDegrees = 45, Radius = 15, AngleOfTurn = -90, ExitTangentLength = 20 });
            List<CGpoint2D> pts = turn.PolyLinePoints;
            Assert.Equal(315, Bearing(pts[pts.Count - 2], pts.Last()), 3);
            AssertPoint(100 - 20 / Math.Sqrt(2), 200 + 15 * Math.Sqrt(2) + 20 / Math.Sqrt(2), pts.Last());

            SteeringPathSegments segments = Segments(s);
            pts = segments.PolyLinePoints;
            AssertPoint(20, 20, pts.Last());
            Assert.Equal(90, Bearing(pts[pts.Count - 2], pts.Last()), 3);
            // The segments path turns about the tangent corner at (0,20), so its closest point is
            // 10(√2 − 1) from it, as at the IP corner above.
            Assert.InRange(MinDistance(pts, 0, 20), 10 * Math.Sqrt(2) - 10, 10 * Math.Sqrt(2) - 10 + 0.1);
        }

        [Fact]
        public void BadInputIsRefusedWithItsReason()
        {
            Session s = NewSession();
            var spline = new SteeringPathHCUSP("One grip", s) { Grips = Pts(1, 1) };
            // A spline needs at least two grips to run.
            Assert.Contains("two grips", spline.CanRunVPathCore());
            // An update that cannot run returns an empty string and adds no path by that name.
            Assert.Equal("", s.UpdateSteeringPathHCUSP("One grip", spline.Grips, spline.Grips, 1, 1));
            Assert.Null(s.GetSteeringPathByName("One grip"));

            SteeringPathIPcurves ip = IP(s);
            ip.IPRadii[1] = 0;
            // Radii are named from 1 in messages, so a zero at index 1 is reported as IP Radius 2.
            Assert.Contains("IP Radius 2", ip.CanRunVPathCore());
            ip.IPRadii[1] = 60;
            // On radius 60 the tangent length at a 90 degree corner is 60·tan 45° = 60, more than
            // the 50 m legs on either side.
            Assert.Contains("overlap", ip.CanRunVPathCore());
            // A name already used by another type is not taken over.
            Turn(s);
            // "Turn" already belongs to a turn angle path, so an IP update under that name returns
            // an empty string.
            Assert.Equal("", s.UpdateSteeringPathIPcurves("Turn", ip.IPPoints, ip.IPRadii, ip.Shape.Points, 1.0));

            Assert.Contains("Radius", new SteeringPathTurnAngle("Zero", s) { Radius = 0 }.CanRunVPathCore());
            var segments = new SteeringPathSegments("Segs", s);
            Assert.Contains("segment", segments.CanRunVPathCore());
            segments.Segments.Add(new ArcSegment(10, 0, TurnDirection.Left));
            // One arc with radius 0 is enough to refuse the segments path.
            Assert.Contains("radius", segments.CanRunVPathCore());
            var inputs = new SteeringPathInputs("Unknown vehicle", s) { VehicleName = "NO-SUCH-VEHICLE" };
            // An unknown vehicle is reported by name from the run itself.
            Assert.Contains("NO-SUCH-VEHICLE", s.RunVPathCore(inputs));

            // A run file with a single point yields no path name.
            Assert.Equal("", s.LoadVPathRunFile(Temp("* one point\n5 5 0 0 0\n")));
        }

        [Fact]
        public void DroppedFilesAreRecognisedAndASteeringPointsFileBecomesARunningPath()
        {
            Session s = NewSession();
            // World coordinates: the unset translation is taken from the first point, in whole units.
            string points = Temp("* X Y - - bearing\n1000.5 2000.5 0 0 0\n1000.5 2010.5 0 0 0\n1003.5 2020 0 0 20\n1010.5 2026.5 0 0 60\n1020.5 2028.5 0 0 90\n");
            // LoadDroppedFile returns a tag naming the recognised file kind.
            Assert.Equal("VPATH", s.LoadDroppedFile(points));
            // LoadVPathRunFile adds a spline path and returns its name.
            string name = s.LoadVPathRunFile(points);
            SteeringPathBase sp = s.GetSteeringPathByName(name);
            Assert.IsType<SteeringPathHCUSP>(sp);
            Assert.Equal("", sp.CanRunVPathCore());
            Assert.Equal("", s.RunVPathCore(sp));
            Assert.Equal(1000, s.SessionSettings.TranslateDistanceX);
            AssertPoint(20.5, 28.5, sp.PolyLinePoints.Last());

            // Lines of three numbers read as steering inputs, and a GENIO keyword marks a GENIO
            // file. Plain text is reported as UNKNOWN.
            Assert.Equal("STEERINGINPUTS", s.LoadDroppedFile(Temp("5 2.0 0\n10 1.0 20\n")));
            Assert.Equal("GENIO", s.LoadDroppedFile(Temp("*** made by hand\nGENIO\n080,A,1\n1 2 3\n999\nFINISH\n")));
            string session = Temp("", ".vpsession");
            s.SaveSessionFile(session);
            Assert.Equal("VPSESSION", s.LoadDroppedFile(session));
            Assert.Equal("UNKNOWN", s.LoadDroppedFile(Temp("hello world\n")));
        }

        [Fact]
        public void DroppedSteeringInputsStepAnInputsPathAsTheyWouldBeReplayed()
        {
            Session s = NewSession();
            // Starts at (5,5) heading east (bearing 90).
            var sp = new SteeringPathInputs("Inputs", s) { Origin = new CGpoint2D(5, 5), StartBearingDegrees = 90 };
            s.SessionSteeringPaths.Add(sp);
            var file = new SteeringPath();
            // Each line is N STEP STEER. The first becomes one input of 5 × 2.0 = 10 m, as the
            // first stepped point (15, 5) shows.
            file.Load_SteeringInputs(Temp("* N STEP STEER\n5 2.0 0\n10 1.0 20\n5 1.0 -10\n"));
            // As FormMain's drop does: step, record the input, build the strings.
            foreach (SteeringInput si in file.SteeringInputs)
            {
                // Order as in the drop: move the vehicle, record the input, then rebuild the
                // strings.
                sp.MoveByDistanceAndSteeringInput(si.Distance, si.SteerAngle);
                sp.vpCoreSteeringPath.SteeringInputs.Add(new SteeringInput(si.Distance, si.SteerAngle));
                Assert.Equal("", sp.CreateVPStrings());
            }
            // Three inputs give four positions: the start plus one per input.
            Assert.Equal(4, sp.vpCoreSweptPath.VehPos.Count);
            AssertPoint(15, 5, sp.PolyLinePoints[1]);
            CGpoint2D stepped = End(sp);
            // A positive steer turns right, so heading east the vehicle ends south of its start
            // line.
            Assert.True(stepped.Y < 4.5, "a right steer heads south of east: y = " + stepped.Y);

            // Regenerating from the recorded inputs alone must land on the same end within 1e-6
            // and leave the outline at the last position, index 3.
            Assert.Equal("", sp.GenerateVPStringsFromSteeringInputs());
            AssertPoint(stepped.X, stepped.Y, End(sp), 1e-6);
            Assert.Equal(3, sp.CurrentVehicleOutlineIndex);
        }

        [Fact]
        public void OriginEditedInTheGridReadsBackAsTheValueSet()
        {
            Session s = NewSession();
            foreach (SteeringPathBase sp in new SteeringPathBase[] { Turn(s), Segments(s), Inputs(s) })
            {
                // Mono's PropertyGrid raises PropertyValueChanged only when the value read back
                // equals the one it set.
                PropertyDescriptor origin = TypeDescriptor.GetProperties(sp)["Origin"];
                // The value comes from the converter under the invariant culture, as the grid
                // parses "40, 10".
                object value = origin.Converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, "40, 10");
                origin.SetValue(sp, value);
                // The value read back must equal the value set, and StartX must follow the new
                // origin.
                Assert.Equal(value, origin.GetValue(sp));
                Assert.Equal(40.0, sp.StartX);
            }
        }

        [Fact]
        public void GenioFileFillsTheBackgroundStrings()
        {
            Session s = NewSession();
            // A KERB string of three-column rows, whose all-zero row ends it: the 99 row after it
            // is not taken, as the X values show. Then an MC10 string with two points on one row,
            // using a D exponent.
            string genio = Temp(
                "*** background strings\n" +
                "GENIO\n" +
                "   a comment line\n" +
                "001FORMAT(3F12.3)\n" +
                "003,ORDR,4=3,1,2,3\n" +
                "080,KERB,1,\n" +
                "      10.000      20.000       1.000\n" +
                "      30.000      40.000       2.000\n" +
                "       0.000       0.000       0.000\n" +
                "      99.000      99.000       9.000\n" +
                "080MC10\n" +
                " 50.0 60.0 0.0 70.0 80.0 0.5D+00\n" +
                "999\n" +
                "FINISH\n");
            Assert.Equal("GENIO", s.LoadDroppedFile(genio));
            // The message mentions background strings when any were read. A file with none gives a
            // message without that word.
            Assert.Contains("background", s.LoadVPathGenio(genio));
            Assert.Equal(new[] { "KERB", "MC10" }, s.BackGroundStrings.Select(b => b.Name));
            Assert.Equal(new[] { 10.0, 30.0 }, s.BackGroundStrings[0].Points.Select(p => p.X));
            Assert.Equal(new[] { 60.0, 80.0 }, s.BackGroundStrings[1].Points.Select(p => p.Y));
            Assert.DoesNotContain("background", s.LoadVPathGenio(Temp("GENIO\n999\nFINISH\n")));
        }
    }
}
