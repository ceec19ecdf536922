/*
 * Tests Session's run of a 12d steering path and the results of that run. These are vehicle
 * positions on the chosen side, point texts, outline stepping, the 12da export, chainage and
 * radius, and the envelope and its offset. Other tests cover path naming, bad session and vehicle
 * files, and property visibility in the grid. NewPath builds a DESIGN-SEMI path on the default
 * Turn() points, or on given points, and adds it to the session. The PathTypeTests reuse NewPath
 * and Flat.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using GARDANIA.Win.Drawing;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// Session, the swept path run of a steering path, its texts and exports, and session files.
    /// </summary>
    public class SessionTests
    {
        static string Temp(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>
        /// A session on the shipped standard vehicles and a new (empty) custom file.
        /// </summary>
        static Session NewSession()
        {
            return new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"), Temp(".xml"));
        }

        /// <summary>
        /// 20 m north, a right quarter turn of radius 25, 20 m east.
        /// </summary>
        static List<CGpoint2D> Turn()
        {
            // The arc is centred at (25, 20): a = 0 gives (0, 20) and a = 90 gives (25, 45). The
            // points step every 5 degrees before the straight to (45, 45).
            var pts = new List<CGpoint2D> { new CGpoint2D(0, 0) };
            for (int a = 0; a <= 90; a += 5)
                pts.Add(new CGpoint2D(25 - 25 * Math.Cos(a * Math.PI / 180), 20 + 25 * Math.Sin(a * Math.PI / 180)));
            pts.Add(new CGpoint2D(45, 45));
            return pts;
        }

        internal static SteeringPath12D NewPath(Session s, string name, EnumVehLocationOnSteeringPath side, List<CGpoint2D> points = null)
        {
            var sp = new SteeringPath12D(name, s) { VehicleName = "DESIGN-SEMI", SideOfPath = side };
            // Without given points the path gets the Turn() geometry.
            sp.SteeringPathPoints12D = points ?? Turn();
            s.SessionSteeringPaths.Add(sp);
            return sp;
        }

        static double Area(List<CGpoint2D> p)
        {
            // Shoelace area, taken as absolute, so clockwise and counter-clockwise polygons give
            // the same value.
            return Math.Abs(p.Select((a, i) => a.X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * a.Y).Sum() / 2);
        }

        /// <summary>
        /// Each leaf element as name=value (an unset string is written as an empty element).
        /// </summary>
        internal static string[] Flat(XElement xml)
        {
            // Leaves only, in document order, so two lists are equal only when values and order
            // match.
            return xml.Descendants().Where(e => !e.HasElements).Select(e => e.Name + "=" + e.Value).ToArray();
        }

        [Fact]
        public void RunVPathCore_RunsTheVehicleOnTheChosenSide()
        {
            // Right: the default side is Left.
            EnumVehLocationOnSteeringPath side = EnumVehLocationOnSteeringPath.Right;
            Session s = NewSession();
            SteeringPath12D sp = NewPath(s, "Turn", side);

            Assert.Equal("", s.RunVPathCore(sp));
            Assert.True(sp.VPathHasBeenRun);
            // One vehicle position for each steering path point.
            Assert.Equal(sp.SteeringPathPoints.Count, sp.vpCoreSweptPath.VehPos.Count);
            Assert.Equal(2, sp.vpCoreSweptPath.VehPos[0].UnitPos.Count);
            // Heading north at the start, the vehicle lies on the chosen side of the path.
            var start = sp.vpCoreSweptPath.VehPos[0].UnitPos[0];
            // The assertion needs the side's integer value to equal the sign of AL.X + AR.X. For
            // the right side, heading north, that sum lies on +X.
            Assert.Equal((int)side, Math.Sign(start.AL.X + start.AR.X));
            // Each position adds exactly one point labelled AL1.
            Assert.Equal(sp.VPstringPoints.Count(p => p.label == "AL1"), sp.vpCoreSweptPath.VehPos.Count);
            Assert.NotEmpty(sp.EnvelopeUnionPolygons);
            // The offset envelope must enclose more area than the envelope itself.
            Assert.True(Area(sp.EnvelopeUnionOffsetPolygons[0]) > Area(sp.EnvelopeUnionPolygons[0]));
        }

        [Fact]
        public void RunVPathCore_ReportsWhyItCannotRun()
        {
            Session s = NewSession();
            var empty = new SteeringPath12D("Empty", s) { VehicleName = "DESIGN-SEMI" };
            // Each refusal returns its exact message and leaves the run flag false.
            Assert.Equal("No steering path points, pick a 12d string.", s.RunVPathCore(empty));
            Assert.False(empty.VPathHasBeenRun);

            SteeringPath12D sp = NewPath(s, "Unknown", EnumVehLocationOnSteeringPath.Left);
            sp.VehicleName = "NO-SUCH";
            Assert.Equal("Can't find NO-SUCH in loaded Vehicle Definition files.", s.RunVPathCore(sp));
            Assert.False(sp.VPathHasBeenRun);
        }

        [Fact]
        public void RunPath_GivesStatusPointsAndVehicleTextAndStepsTheOutline()
        {
            Session s = NewSession();
            SteeringPath12D sp = NewPath(s, "Turn", EnumVehLocationOnSteeringPath.Right);
            s.RunVPathCore(sp);

            Assert.Contains("DESIGN-SEMI", sp.GetCurrentVehiclePositionInfo());
            Assert.Contains("Vehicle on the Right", sp.GetCurrentVehiclePositionInfo());
            string[] lines = Regex.Split(sp.GetSteeringPathPointsText().ToString(), "\r?\n");
            Assert.StartsWith("Type:", lines[0]);
            int last = sp.SteeringPathPoints.Count - 1;
            Assert.StartsWith("5 ", lines[12 + 5].TrimStart());
            Assert.StartsWith(last + " ", lines[12 + last].TrimStart());
            Assert.Contains("DESIGN-SEMI", sp.VehicleToText().ToString());
            Assert.DoesNotContain("Vehicle not found", sp.VehicleToText().ToString());

            // -1 from index 0 wraps to the last position, and +1 from the last wraps to 0. From 0,
            // an argument of 2 lands on the last position and 0 returns to the first.
            sp.MoveCurrentVehicleOutlinePosition(-1);
            Assert.Equal(last, sp.CurrentVehicleOutlineIndex);
            sp.MoveCurrentVehicleOutlinePosition(1);
            Assert.Equal(0, sp.CurrentVehicleOutlineIndex);
            sp.MoveCurrentVehicleOutlinePosition(2);
            Assert.Equal(last, sp.CurrentVehicleOutlineIndex);
            sp.MoveCurrentVehicleOutlinePosition(0);
            Assert.Equal(0, sp.CurrentVehicleOutlineIndex);
            // The board keeps Shift+arrow from moving the focus, so each press reaches FormMain_KeyDown.
            MethodInfo isInputKey = typeof(DrawBox).GetMethod("IsInputKey", BindingFlags.NonPublic | BindingFlags.Instance);
            // IsInputKey is protected, so it is invoked by reflection with Shift+Up.
            Assert.True((bool)isInputKey.Invoke(new DrawBox(), new object[] { Keys.Shift | Keys.Up }));
        }

        [Fact]
        public void Export12d_WritesA12daFileOfTheRun()
        {
            Session s = NewSession();
            SteeringPath12D sp = NewPath(s, "Turn", EnumVehLocationOnSteeringPath.Left);
            s.RunVPathCore(sp);
            string file = Temp(".12da");
            sp.Export12d(file);

            string text = File.ReadAllText(file);
            Assert.Contains("\"VPT Envelope\"", text);
            Assert.Contains("\"VPT Envelope Offset\"", text);
            Assert.Contains("\"VPT AL1\"", text);
            Assert.Contains("VEHICLE PATH", text);
            // One Chainage attribute is written for each steering path point.
            Assert.Equal(sp.SteeringPathPoints.Count, Regex.Matches(text, "\"Chainage\"").Count);

            // The same file where the decimal separator is a comma.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                sp.Export12d(file);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // The export date line differs between the two writes, so it is stripped before the
            // files are compared.
            Assert.Equal(Regex.Replace(text, "Export date.*", ""), Regex.Replace(File.ReadAllText(file), "Export date.*", ""));
        }

        [Fact]
        public void PolyLineGeometry_GivesChainageAndSignedRadius()
        {
            Session s = NewSession();
            // Points every 3 degrees on circles of radius 20, kept as given (interval 999999).
            Func<int, List<CGpoint2D>> arc = sign => Enumerable.Range(0, 11)
                .Select(k => new CGpoint2D(sign * (20 - 20 * Math.Cos(k * 3 * Math.PI / 180)), 20 * Math.Sin(k * 3 * Math.PI / 180))).ToList();
            var right = new SteeringPath12D("Right", s) { EvenIntervalDistance = 999999 };
            right.SteeringPathPoints12D = arc(1);
            var left = new SteeringPath12D("Left", s) { EvenIntervalDistance = 999999 };
            left.SteeringPathPoints12D = arc(-1);
            var straight = new SteeringPath12D("Straight", s);
            straight.SteeringPathPoints12D = new List<CGpoint2D> { new CGpoint2D(0, 0), new CGpoint2D(0, 10) };

            // Right arcs have a positive radius and left arcs a negative one.
            Assert.All(right.SteeringPathPoints, p => Assert.Equal(20.0, p.Radius, 6));
            Assert.All(left.SteeringPathPoints, p => Assert.Equal(-20.0, p.Radius, 6));
            // Chainage runs along the chords: each is 2·20·sin 1.5°, so ten give about 10.467, a
            // little under the arc length of 10.472.
            Assert.Equal(10 * 40 * Math.Sin(1.5 * Math.PI / 180), right.SteeringPathPoints.Last().Chainage, 6);
            // A 10 m line gives 11 points, so it is resampled every 1 m. Its radius is positive
            // infinity throughout.
            Assert.Equal(11, straight.SteeringPathPoints.Count);
            Assert.Equal(10.0, straight.SteeringPathPoints.Last().Chainage, 6);
            Assert.All(straight.SteeringPathPoints, p => Assert.True(double.IsPositiveInfinity(p.Radius)));
        }

        [Fact]
        public void Envelope_IsTheUnionOfTheOutlinesAndItsRoundOffset()
        {
            Session s = NewSession();
            SteeringPath12D sp = NewPath(s, "Straight", EnumVehLocationOnSteeringPath.Centre,
                new List<CGpoint2D> { new CGpoint2D(0, 0), new CGpoint2D(0, 40) });
            sp.EnvelopeOffset = 0.5;
            s.RunVPathCore(sp);

            // Driving straight the outlines merge into one rectangle; the offset adds the
            // perimeter times the offset and a circle of the offset.
            List<CGpoint2D> env = sp.EnvelopeUnionPolygons.Single();
            double w = env.Max(p => p.X) - env.Min(p => p.X), h = env.Max(p => p.Y) - env.Min(p => p.Y);
            Assert.Equal(w * h, Area(env), 2);
            // Offsetting a rectangle by d with round corners adds the perimeter times d and a
            // circle of radius d. For d = 0.5 that is 2(w + h)·0.5 + π·0.25.
            double expected = w * h + 2 * (w + h) * 0.5 + Math.PI * 0.25;
            Assert.Equal(expected, Area(sp.EnvelopeUnionOffsetPolygons.Single()), 1);

            sp.EnvelopeOffset = 0;
            // Rebuilding with offset 0 clears the offset polygons and keeps the single envelope.
            sp.CreateEnvelopeUnionOffset();
            Assert.Empty(sp.EnvelopeUnionOffsetPolygons);
            Assert.Single(sp.EnvelopeUnionPolygons);
        }

        [Fact]
        public void GetSteeringPathName_IsUniqueAndClean()
        {
            Session s = NewSession();
            Assert.Equal("Turn angle", s.GetSteeringPathName("Turn angle"));
            s.SessionSteeringPaths.Add(new SteeringPath12D("Turn angle", s));
            s.SessionSteeringPaths.Add(new SteeringPath12D("turn ANGLE 2", s));
            // Names are compared without regard to case, so "Turn angle" and "turn ANGLE 2" both
            // count and the next free number is 3.
            Assert.Equal("Turn angle 3", s.GetSteeringPathName("Turn angle"));
            // Brackets and the slash become spaces, and the result is trimmed and single-spaced.
            Assert.Equal("IP From 12d a b", s.GetSteeringPathName(" IP From (12d) a/b "));
            // When nothing usable remains, the default name is used.
            Assert.Equal("Steering path", s.GetSteeringPathName("()"));
            Assert.Same(s.SessionSteeringPaths[1], s.GetSteeringPathByName("turn ANGLE 2"));
            Assert.Null(s.GetSteeringPathByName("Turn angle 3"));
        }

        [Fact]
        public void BadFiles_GiveAMessageNotACrash()
        {
            Session s = NewSession();
            SteeringPath12D sp = NewPath(s, "Kept", EnumVehLocationOnSteeringPath.Left);
            string message;
            string notXml = Temp(".vpsession");
            File.WriteAllText(notXml, "not a session");
            // Text that is not XML fails with a message naming the file. XML with another root
            // fails, and so does a file that does not exist.
            Assert.False(s.LoadSessionFile(notXml, out message));
            Assert.Contains(notXml, message);
            string otherXml = Temp(".vpsession");
            new XDocument(new XElement("VehiclesFile")).Save(otherXml);
            Assert.False(s.LoadSessionFile(otherXml, out message));
            Assert.False(s.LoadSessionFile(Temp(".vpsession"), out message));
            // A failed load leaves the session's existing path in place.
            Assert.Same(sp, s.SessionSteeringPaths.Single());

            // Missing vehicle files leave empty collections.
            // The custom file's folder would sit under a plain file, so it cannot be made.
            Session none = new Session(Temp(".xml"), Path.Combine(notXml, "Vehicles_custom.xml"));
            Assert.Empty(none.StandardVehicles);
            Assert.Empty(none.VehicleNames);
        }

        [Fact]
        public void PropertyVisibility_ChangesOnThisRuntime()
        {
            var sp = new SteeringPath12D("Grid", NewSession());
            // Browsable and description are changed on the live instance, and TypeDescriptor
            // reports the new values straight away.
            sp.Set3DenvelopePropertiesVisible(false);
            Assert.False(TypeDescriptor.GetProperties(sp)["TinForDrape"].IsBrowsable);
            sp.Set3DenvelopePropertiesVisible(true);
            Assert.True(TypeDescriptor.GetProperties(sp)["TinForDrape"].IsBrowsable);
            sp.SetPropertyDescription("UserNote", "Changed note.");
            Assert.Equal("Changed note.", TypeDescriptor.GetProperties(sp)["UserNote"].Description);
        }
    }
}
