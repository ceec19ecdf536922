/*
 * Tests the vehicle file reader, the swept-path core and the COGO geometry helpers directly, with
 * no form. Inputs are written as text to temp files and read back through the same loaders the
 * program uses. VehicleFile supplies a truck and a semi-trailer, and TurnPointsFile a straight,
 * quarter-circle, straight steering path. RunTurn joins the two: it loads the points, attaches a
 * vehicle and generates the swept path, so most checks compare vehicle positions along that run.
 * The remaining tests pin conversions and sign conventions by exact values.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GARDANIA.COGO;
using GARDANIA.VPathCore;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The geometry commands and the swept-path core, through their own classes.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Holds two vehicles. DESIGN-SEMI's first UNIT line breaks after 13 values and continues,
        /// indented, with the last 5. Each UNIT line thus carries 18 values, like the truck's
        /// single line.
        /// </summary>
        internal const string VehicleFile =
            "* test vehicles\n" +
            "SU-TRUCK\n" +
            "VEHICLE/IDENT Single unit truck 12.5m\n" +
            "VEHICLE/TYPE 1 0.9 0.3 38\n" +
            "VEHICLE/UNIT 1.5 1.25 1.25 9.7 0 6.4 1.3 0 0 4000 4000 0 0 8500 8500 0 0 0\n" +
            "DESIGN-SEMI\n" +
            "VEHICLE/IDENT Design semi-trailer 19m\n" +
            "VEHICLE/TYPE 2 0.9 0.3 40\n" +
            "VEHICLE/UNIT 1.4 1.25 1.25 5.2 3.9 3.4 1.3 0 0 4000 4000 0 0\n" +
            "             8000 8000 0 0 70\n" +
            "VEHICLE/UNIT 1 1.25 1.25 13.6 0 9 1.3 1.3 0 4000 4000 4000 0 6500 6500 6500 0 70\n" +
            "END-OF-VEHICLES\n";

        internal static string TempFile(string text)
        {
            // GetTempFileName creates a unique empty file, which is then overwritten with the
            // text.
            string f = Path.GetTempFileName();
            File.WriteAllText(f, text);
            return f;
        }

        internal static Vehicle LoadVehicle(string name)
        {
            // Each call parses a fresh list, so no two tests share a Vehicle; First throws if the
            // name is absent.
            return new VehicleList(TempFile(VehicleFile)).Vehicles.First(v => v.Name == name);
        }

        /// <summary>
        /// Steering points file: 20 m north, then a 90 degree turn of radius 15 (right when sign is 1,
        /// left when -1), then 20 m straight on.
        /// </summary>
        internal static string TurnPointsFile(int sign)
        {
            var sb = new System.Text.StringBuilder("* X Y - - bearing\n");
            // Writes 21 points, one per metre from y = 0 to 20, each with bearing 0.
            for (int i = 0; i <= 20; i++) sb.AppendLine(string.Format("0 {0} 0 0 0", i));
            for (int i = 1; i <= 24; i++)
            {
                // Each of the 24 arc steps turns 90 / 24 = 3.75 degrees about the centre (15 ×
                // sign, 20), about 0.98 m of arc. At i = 24 the point is (15 × sign, 35) with
                // bearing 90 × sign.
                double a = Math.PI / 2 * i / 24;
                sb.AppendLine(string.Format("{0:F4} {1:F4} 0 0 {2:F4}", sign * (15 - 15 * Math.Cos(a)), 20 + 15 * Math.Sin(a), sign * a * 180 / Math.PI));
            }
            // Adds 20 more points one metre apart along y = 35, making 21 + 24 + 20 = 65 in all.
            for (int i = 1; i <= 20; i++) sb.AppendLine(string.Format("{0} 35 0 0 {1}", sign * (15 + i), sign * 90));
            return TempFile(sb.ToString());
        }

        internal static SweptPath RunTurn(string vehicle, int sign, int side = 1)
        {
            var path = new SteeringPath();
            path.Load_SteeringPoints(TurnPointsFile(sign));
            // The side is passed both to the constructor and to the run.
            var sp = new SweptPath(side) { Veh = LoadVehicle(vehicle) };
            sp.GenerateSweptPath(path.SteeringPoints, side, 0.3);
            return sp;
        }

        [Fact]
        public void VehicleFileLoadsTruckAndSemiWithAContinuedUnitLine()
        {
            var list = new VehicleList(TempFile(VehicleFile));
            Assert.Equal(new[] { "SU-TRUCK", "DESIGN-SEMI" }, list.Vehicles.Select(v => v.Name));
            Vehicle semi = list.Vehicles[1];
            // The description keeps the space that follows the keyword.
            Assert.Equal(" Design semi-trailer 19m", semi.Description);
            Assert.Equal(2, semi.Units.Count);
            // DKP and MSA come from the second and fourth TYPE values, 0.9 and 40.
            Assert.Equal(0.9, semi.DKP);
            Assert.Equal(40, semi.MSA);
            // AL2 is the first value of the continuation line, so 8000 shows the two lines were
            // joined.
            Assert.Equal(8000, semi.Units[0].AL2);
            Assert.Equal(3, semi.Units[1].N_Axles);
            // A continuation line may also start at the margin.
            Vehicle joined = new VehicleList(TempFile(VehicleFile.Replace("\n             8000", "\n8000"))).Vehicles[1];
            // TS4 still reads 0 and AL2 still reads 8000, so the missing indent shifts no value.
            Assert.Equal(0, joined.Units[0].TS4);
            Assert.Equal(8000, joined.Units[0].AL2);
        }

        [Fact]
        public void SteeringPointsRunFollowsTheTurnWithTheTrailerInside()
        {
            SweptPath right = RunTurn("DESIGN-SEMI", 1);
            SweptPath left = RunTurn("DESIGN-SEMI", -1, -1);
            // There is one vehicle position per steering point, 65 in all.
            Assert.Equal(65, right.VehPos.Count);
            // Straight north at first: the outline's front is north of its back.
            UnitPosition first = right.VehPos[0].UnitPos[0];
            // AL and BL are the front and back of the first unit's outline on one side; while
            // heading north they share X.
            Assert.True(first.AL.Y > first.BL.Y && Math.Abs(first.AL.X - first.BL.X) < 1e-6);
            // After the turn the prime mover heads east, and it steered right (positive) in the turn.
            UnitPosition last = right.VehPos.Last().UnitPos[0];
            // Front minus back exceeding 4.5 in X means the unit now points east.
            Assert.True(last.AL.X - last.BL.X > 4.5);
            Assert.True(right.VehPos.Max(v => v.SteeringAngle) > 0.2);
            // The trailer tracks inside the turn: its rear comes closer to the turn centre (15, 20).
            double minFront = right.VehPos.Min(v => Dist(v.UnitPos[0].BR, 15, 20));
            double minTrailer = right.VehPos.Min(v => Dist(v.UnitPos[1].BR, 15, 20));
            Assert.True(minTrailer < minFront - 1);
            // Left and right mirror.
            for (int i = 0; i < right.VehPos.Count; i++)
            {
                // A left turn is the right turn mirrored in the y axis: at every step the
                // trailer's TP has X negated and the same Y, to three decimals.
                Assert.Equal(right.VehPos[i].UnitPos[1].TP.X, -left.VehPos[i].UnitPos[1].TP.X, 3);
                Assert.Equal(right.VehPos[i].UnitPos[1].TP.Y, left.VehPos[i].UnitPos[1].TP.Y, 3);
            }
            // The outline is for the side the run is made on, whatever side the swept path was made with.
            var points = new SteeringPath();
            points.Load_SteeringPoints(TurnPointsFile(-1));
            // This swept path is built with side 1 but run on side -1. At index 40 its trailer TP
            // matches the run made wholly on side -1.
            var leftRun = new SweptPath(1) { Veh = LoadVehicle("DESIGN-SEMI") };
            leftRun.GenerateSweptPath(points.SteeringPoints, -1, 0.3);
            Assert.Equal(left.VehPos[40].UnitPos[1].TP.X, leftRun.VehPos[40].UnitPos[1].TP.X, 6);
            // On the centre line the kingpin-fixed move turns the trailer as the tyre-fixed one does.
            SweptPath centre = RunTurn("DESIGN-SEMI", 1, 0);
            points = new SteeringPath();
            points.Load_SteeringPoints(TurnPointsFile(1));
            Vehicle semi = LoadVehicle("DESIGN-SEMI");
            // Starting from the centre run's first position, pos is stepped to each following
            // steering point. After each step the trailer's UnitAngle must match that run's to six
            // decimals.
            VehiclePosition pos = centre.VehPos[0].CopyToNew();
            for (int i = 1; i < centre.VehPos.Count; i++)
            {
                pos = semi.MoveToPoint_KingPinFixed(ref pos, points.SteeringPoints[i], 0, 0.3);
                Assert.Equal(centre.VehPos[i].UnitPos[1].UnitAngle, pos.UnitPos[1].UnitAngle, 6);
            }
        }

        [Fact]
        public void SteeringInputsRunStepsByDistanceAndDegrees()
        {
            var path = new SteeringPath();
            // The file has three rows: 5 steps of 2.0 m at 0 steer, 10 steps of 1.0 m at 20, and 1
            // step of 1.0 m at 0. Row 1 holds the 20.
            path.Load_SteeringInputs(TempFile("* N STEP STEER\n5 2.0 0\n10 1.0 20\n1 1.0 0\n"));
            Assert.Equal(20, path.SteeringInputs[1].SteerAngle);
            var sp = new SweptPath(0) { Veh = LoadVehicle("SU-TRUCK") };
            // The run starts at the origin with angle π/2, which BearingToAngle gives for bearing
            // 0, so it heads north.
            sp.GenerateSweptPath(path.SteeringInputs, 0, 0.3, new Point(0, 0, 0), Math.PI / 2);
            Assert.Equal(3, sp.VehPos.Count);
            // The first row moves 5 × 2.0 = 10 m, so position 1 is 10 m north.
            Assert.Equal(10, sp.VehPos[1].P.Y, 3);
            // The 20-degree row swings the truck off x = 0 toward positive X.
            Assert.True(sp.VehPos[2].P.X > 1, "x = " + sp.VehPos[2].P.X);

            // The start is set again at the origin heading north; the test expects the next
            // straight 10 m move to end at (0, 10).
            sp.InitialiseMoveByDistance(0, new Point(0, 0, 0), Math.PI / 2);
            sp.MoveByDistance(10, 0, 0, 0.3);
            Assert.Equal(10, sp.VehPos.Last().P.Y, 3);
            Assert.Equal(0, sp.VehPos.Last().P.X, 3);
            for (int i = 0; i < 10; i++) sp.MoveByDistance(2, 20, 0, 0.3);
            // A 20 degree steer turns a truck with a 6.4 m wheelbase well to the right.
            Point p = sp.VehPos.Last().P;
            Assert.True(p.X > 5, "x = " + p.X);
        }

        [Fact]
        public void OutputsWriteThePositions()
        {
            SweptPath sp = RunTurn("DESIGN-SEMI", 1);
            // The text report opens with a fixed title and carries the TYPE values 2, 0.9 and 0.3,
            // each decimal written to three places.
            string text = sp.SLOutPutToText().ToString();
            Assert.StartsWith("VPath Output - ", text);
            Assert.Contains("Veh  2  0.900  0.300", text);

            string cogo = Path.GetTempFileName();
            sp.ToText_COGO(cogo, 1);
            // The trailer's BL X at position 3, to three decimals, must appear on some line
            // starting with CI.
            string bl = sp.VehPos[3].UnitPos[1].BL.X.ToString("0.000");
            Assert.Contains(File.ReadAllLines(cogo), l => l.StartsWith("CI") && l.Contains(bl));

            string txt = Path.GetTempFileName();
            sp.ToTextFile(txt, 1);
            Assert.Contains("Veh", File.ReadAllText(txt));

            string xml = Path.GetTempFileName();
            sp.ToXML(xml, 1);
            XElement pathString = XDocument.Load(xml).Descendants("string_super").First();
            // Each child of data_2d is a space-separated row; empty pieces from repeated spaces
            // are dropped before parsing.
            var data = pathString.Element("data_2d").Elements().Select(e => e.Value.Split(' ').Where(s => s.Length > 0).Select(double.Parse).ToArray()).ToList();
            // There is one row per vehicle position, X first and then Y, matching P at the first
            // and last positions.
            Assert.Equal(sp.VehPos.Count, data.Count);
            Assert.Equal(sp.VehPos[0].P.Y, data[0][1], 3);
            Assert.Equal(sp.VehPos.Last().P.X, data.Last()[0], 3);
        }

        [Fact]
        public void DmsConversions()
        {
            // 334 + 14/60 + 2.247371/3600 = 334 + 0.2333333 + 0.0006243 = 334.2339576.
            Assert.Equal(334.233957603, COGOConvert.DMS2DecimalDegrees("334 14 2.247371"), 6);
            // The degree sign, prime and double-quote marks are accepted as separators.
            Assert.Equal(334.233957603, COGOConvert.DMS2DecimalDegrees("334º 14' 2.247371\""), 6);
            Assert.Equal(Math.PI / 2, COGOConvert.DMS2Radians("90 00 00"), 12);
            // A negative input wraps into 0 to 360, so -10 gives 350.
            Assert.Equal(350, COGOConvert.DMS2DecimalDegrees("-10 0 0"), 9);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE, whose decimal separator is a comma, the point in the seconds must
                // still parse. The finally block restores the thread's culture for later tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.Equal(334.233957603, COGOConvert.DMS2DecimalDegrees("334 14 2.247371"), 6);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // The reverse conversion keeps the sign instead of wrapping: -10.5 becomes -10 degrees
            // 30 minutes.
            Assert.Equal("-10 30 00.00000", COGOConvert.DecimalDegrees2DMS(-10.5));
            Assert.Equal("90 00 00.00", COGOConvert.Radians2DMS(Math.PI / 2, GARDANIA.COGOConstants.formatDMS.spaces, 2));
            // Angle π/2 maps to bearing 0, and angle 0 maps to bearing π/2, east.
            Assert.Equal(0, COGOConvert.AngleToBearing(Math.PI / 2), 12);
            Assert.Equal(Math.PI / 2, COGOConvert.BearingToAngle(0), 12);
            Assert.Equal(Math.PI / 2, COGOConvert.AngleToBearing(0), 12);
            // ToExactString prints the full decimal expansion of the stored double, so 0.1 shows
            // its binary rounding.
            Assert.StartsWith("0.1000000000000000055511151231257827", COGOConvert.ToExactString(0.1));
            // Four inputs are rejected: two fields, a non-number, fractional degrees followed by
            // minutes, and 61 minutes.
            Assert.Throws<ArgumentException>(() => COGOConvert.DMS2DecimalDegrees("10 20"));
            Assert.Throws<ArgumentException>(() => COGOConvert.DMS2DecimalDegrees("10 x 20"));
            Assert.Throws<ArgumentException>(() => COGOConvert.DMS2DecimalDegrees("10.5 20 0"));
            Assert.Throws<ArgumentException>(() => COGOConvert.DMS2DecimalDegrees("10 61 0"));
        }

        [Fact]
        public void CmdsSignConventions()
        {
            // RotatePoint turns clockwise: north turned by a quarter becomes east.
            Point r = Utility.RotatePoint(new Point(0, 0, 0), new Point(0, 1, 0), 0);
            Assert.Equal(1, r.X, 12);
            Assert.Equal(0, r.Y, 12);
            double x = 0, y = 0;
            // From (1, 1), a distance of 2 on bearing π/2, east, ends at (3, 1).
            Cmds.LocateBearing(1, 1, 2, Math.PI / 2, ref x, ref y);
            Assert.Equal(3, x, 12);
            Assert.Equal(1, y, 12);
            // Bearings run clockwise from north: due east is π/2, due west 3π/2, and coinciding
            // points give 0.
            Assert.Equal(Math.PI / 2, Cmds.PointsBearingRadians(0, 0, 5, 0), 12);
            Assert.Equal(Math.PI * 1.5, Cmds.PointsBearingRadians(0, 0, -5, 0), 12);
            Assert.Equal(0, Cmds.PointsBearingRadians(2, 2, 2, 2));
            // isLeft is positive for a point left of the directed line (0, 0) to (0, 1), while
            // SideOfLine gives 1 for a point right of it.
            Assert.True(Cmds.isLeft(0, 0, 0, 1, -1, 0.5) > 0);
            Assert.Equal(1, Utility.SideOfLine(new Point(0, 0, 0), new Point(0, 1, 0), new Point(1, 0.5, 0)));
            // A point on the line's extension beyond (0, 1) gives 0, so the line is treated as
            // unbounded.
            Assert.Equal(0, Cmds.isLeft(0, 0, 0, 1, 0, 7));
        }

        [Fact]
        public void CmdsIntersectsInfiniteLinesAndFailsOnlyWhenParallel()
        {
            Point p;
            // False means an intersection was found. Direction 0 gives a line parallel to the x
            // axis and π/2 one parallel to the y axis, so y = 0 and x = 5 meet at (5, 0).
            Assert.False(Utility.LineIntersect(new Point(0, 0, 0), 0, new Point(5, -5, 0), Math.PI / 2, out p));
            Assert.Equal(5, p.X, 9);
            Assert.Equal(0, p.Y, 9);
            // Behind both start points.
            Assert.False(Utility.LineIntersect(new Point(0, 0, 0), 0, new Point(-5, -5, 0), Math.PI / 2, out p));
            Assert.Equal(-5, p.X, 9);
            // Directions 0 and π give the parallel lines y = 0 and y = 3, so the result is true.
            Assert.True(Utility.LineIntersect(new Point(0, 0, 0), 0, new Point(0, 3, 0), Math.PI, out p));
            // A bearing above 2π is the same line.
            Assert.False(Utility.LineIntersect(new Point(0, 0, 0), 0, new Point(5, -5, 0), Math.PI / 2 + 4 * Math.PI, out p));
            Assert.Equal(5, p.X, 9);
        }

        [Fact]
        public void CmdsArcLinePointsGivesTheForwardPointAndNeverThrows()
        {
            // x, y and d are outputs by reference, overwritten on each call.
            double x = 0, y = 0, d = 0;
            // Last point (0, 2) on the segment (0, 0) to (0, 10), interval 3: the next point is (0, 5).
            Cmds.ArcLinePoints(0, 2, 3, 0, 10, 0, 0, GARDANIA.COGOConstants.AngularUnits.AU_DEGREES, 0, 10, GARDANIA.COGOConstants.PickSolution.PS_FURTHEST, ref x, ref y, ref d);
            Assert.Equal(5, y, 9);
            Assert.Equal(5, d, 9);
            // Beyond the segment end the distance turns negative.
            Cmds.ArcLinePoints(0, 9, 3, 0, 10, 0, 0, GARDANIA.COGOConstants.AngularUnits.AU_DEGREES, 0, 10, GARDANIA.COGOConstants.PickSolution.PS_FURTHEST, ref x, ref y, ref d);
            Assert.True(d < 0);
            // No intersection, and a zero-length line: no throw.
            Cmds.ArcLinePoints(50, 0, 3, 0, 10, 0, 0, GARDANIA.COGOConstants.AngularUnits.AU_DEGREES, 0, 10, GARDANIA.COGOConstants.PickSolution.PS_FURTHEST, ref x, ref y, ref d);
            // NaN in d is how failure is reported without an exception.
            Assert.True(double.IsNaN(d));
            Cmds.ArcLinePoints(0, 0, 3, 1, 1, 1, 1, GARDANIA.COGOConstants.AngularUnits.AU_DEGREES, 1, 1, GARDANIA.COGOConstants.PickSolution.PS_FURTHEST, ref x, ref y, ref d);
            Assert.True(double.IsNaN(d));
        }

        [Theory]
        [InlineData(0, 0, 0)]
        [InlineData(1.3, 0, 0)]
        [InlineData(1.3, 1.3, 0)]
        [InlineData(1.3, 1.3, 1.3)]
        public void ForceBalanceSolvesEachAxleGroup(double da1, double da2, double da3)
        {
            // da1 to da3 fill the seventh to ninth unit values. The asserts below treat them as
            // spacings beyond 6.4, bounding LF between 6.4 and 6.4 plus their sum.
            string unit = string.Format("VEHICLE/UNIT 1.5 1.25 1.25 11 0 6.4 {0} {1} {2} 4000 4000 4000 4000 8500 8500 8500 8500 0", da1, da2, da3);
            var veh = new Vehicle("2 0.9 0.3 38");
            // Substring(12) drops the 12-character VEHICLE/UNIT keyword, leaving only the values.
            veh.Units.Add(new VehicleUnit(unit.Substring(12)));
            var path = new SteeringPath();
            path.Load_SteeringPoints(TurnPointsFile(1));
            var sp = new SweptPath(0) { Veh = veh };
            sp.GenerateSweptPath(path.SteeringPoints, 0, 0.3);
            // In the turn the effective wheelbase lies within the rear axle group, nearer its middle
            // the more axles share the load.
            double lf = sp.VehPos[32].UnitPos[0].LF;
            Assert.InRange(lf, 6.4 - 1e-6, 6.4 + da1 + da2 + da3 + 1e-6);
            // With at least one spacing, LF must sit more than 0.05 inside both ends of the axle
            // group.
            if (da1 > 0) Assert.True(lf > 6.4 + 0.05 && lf < 6.4 + da1 + da2 + da3 - 0.05, "LF = " + lf);
            // A slip far past the tyre's limit, either way, gives at most the axle's full side force.
            veh.CalcForces(0, 0.1, 50, 1, 0);
            VehicleUnit u = veh.Units[0];
            // Each axle's side force must stay within plus or minus ZM1, with 1e-9 of slack.
            Assert.All(new[] { u.FY1, u.FY2, u.FY3, u.FY4 }, fy => Assert.InRange(fy, -u.ZM1 - 1e-9, u.ZM1 + 1e-9));
        }

        private static double Dist(Point p, double x, double y)
        {
            // Distance in plan only; Z is ignored.
            return Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y));
        }
    }
}
