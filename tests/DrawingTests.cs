/*
 * Drives the drawing board through a subclass that feeds it synthetic mouse and key events at
 * world coordinates. Each test sets a scale, centre and snap, then presses, drags or types, and
 * checks the resulting shapes, handles, dimensions and raised events. Further tests build splines
 * and IP alignments from grips and check the computed points. Others check how Options copies,
 * clamps and round-trips through XML, and drive the options form's private handlers by reflection
 * on a single-threaded apartment thread. The menu test writes a temporary menu file with an
 * include, edits it through the form, and deletes the folder afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using GARDANIA.VPath.Vehicles;
using GARDANIA.Win.Drawing;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The drawing board, its shapes and dimensions, the options and the options dialog.
    /// </summary>
    public class DrawingTests
    {
        /// <summary>
        /// A board that lets the test press, move and release the mouse.
        /// </summary>
        class TestBox : DrawBox
        {
            /// <summary>
            /// A fixed 400 by 300 pixel client size gives WorldToScreen a known middle at (200,
            /// 150), which the expected screen positions and scales below are worked from.
            /// </summary>
            public TestBox() { Size = new Size(400, 300); }
            /// <summary>
            /// Each helper converts a world point to the screen and calls the protected handler
            /// directly, so no window or message loop is needed; the button defaults to Left.
            /// </summary>
            public void Down(PointF w, MouseButtons b = MouseButtons.Left) { OnMouseDown(Args(w, b)); }
            public void Move(PointF w, MouseButtons b = MouseButtons.Left) { OnMouseMove(Args(w, b)); }
            public void Up(PointF w, MouseButtons b = MouseButtons.Left) { OnMouseUp(Args(w, b)); }
            /// <summary>
            /// Type sends one character as a key press and Enter sends an Enter key down; together
            /// they enter a typed value into the selected dimension.
            /// </summary>
            public void Type(char c) { OnKeyPress(new KeyPressEventArgs(c)); }
            public void Enter() { OnKeyDown(new KeyEventArgs(Keys.Enter)); }
            MouseEventArgs Args(PointF w, MouseButtons b)
            {
                // Screen coordinates are rounded to whole pixels because MouseEventArgs takes
                // integers, so a world point is only reached to within half a pixel; at scale 20
                // that is 0.025 world units.
                var p = WorldToScreen(w);
                return new MouseEventArgs(b, 1, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0);
            }
        }

        /// <summary>
        /// Runs the action on a new single-threaded apartment thread, which Windows Forms controls
        /// expect, and blocks until it ends.
        /// </summary>
        static void RunSta(Action action)
        {
            // An exception on the worker thread would not reach the test runner, so it is captured
            // here and rethrown on the calling thread after Join, with the original kept as the
            // inner exception.
            Exception error = null;
            var t = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Calls a non-public instance method by name, looked up on the target's runtime type; an
        /// unknown name makes GetMethod return null and the call then throws
        /// NullReferenceException.
        /// </summary>
        static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Reads a non-public instance field, such as the form's tree view, in the same way.
        /// </summary>
        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Each axis is compared separately, so the accepted region is a square of side twice the
        /// tolerance, not a circle; the default 0.001 absorbs float rounding.
        /// </summary>
        static bool Near(PointF a, PointF b, double tolerance = 1e-3)
        {
            return Math.Abs(a.X - b.X) <= tolerance && Math.Abs(a.Y - b.Y) <= tolerance;
        }

        [Fact]
        public void WorldAndScreenTransformRoundTripWithYUp()
        {
            // Scale is pixels per world unit, and the centre point (10, 5) maps to the middle of
            // the 400 by 300 box.
            var box = new TestBox { Scale = 20, CenterPoint = new PointF(10, 5) };
            Assert.Equal(new PointF(200, 150), box.WorldToScreen(new PointF(10, 5)));
            // One unit east and one unit north: x grows by 20 to 220, but y falls by 20 to 130,
            // because world Y points up while screen Y points down.
            Assert.Equal(new PointF(220, 130), box.WorldToScreen(new PointF(11, 6)));
            var world = new PointF(-3.25f, 12.5f);
            // The round trip goes through float arithmetic, so it is checked with Near rather than
            // exact equality.
            Assert.True(Near(world, box.ScreenToWorld(box.WorldToScreen(world))));
        }

        [Fact]
        public void ZoomExtentsFitsEverythingAndKeepsToTheAvailableScales()
        {
            var box = new TestBox();
            var polygon = new PolygonShape("P", Color.Red, Color.Transparent);
            // Three grips give extents 0 to 100 in X and 0 to 50 in Y, so the fitted centre is
            // their midpoint (50, 25).
            polygon.AddGrip(0, 0);
            polygon.AddGrip(100, 0);
            polygon.AddGrip(100, 50);
            box.Shapes.Add(polygon);
            box.ZoomExtents();
            Assert.Equal(new PointF(50, 25), box.CenterPoint);
            // The expected scale is the 400 pixel width over 110 units, about 3.636; the 300 pixel
            // height over 55 units would allow about 5.45, so the width decides. The last argument
            // is the number of decimal places compared.
            Assert.Equal(400.0 / 110.0, box.Scale, 3);

            // Once scales are listed, the fit keeps to them: 5 is above 3.636 and would not fit,
            // so the expected result is 2.
            box.AvailableScales.Add(5);
            box.AvailableScales.Add(2);
            box.ZoomExtents();
            Assert.Equal(2.0, box.Scale, 6);
        }

        [Fact]
        public void SnapRoundsToTheSelectedSpacingAndReportsChanges()
        {
            var box = new TestBox();
            // Index 0 is a spacing of 0, which leaves points unsnapped; index 1 rounds to
            // multiples of 0.5.
            box.AvailableSnaps.Add(0f);
            box.AvailableSnaps.Add(0.5f);
            int changes = 0;
            box.SnapChanged += (s, e) => changes++;
            box.SnapIndex = 1;
            // Setting the same index a second time must not raise SnapChanged, so two assignments
            // give one change.
            box.SnapIndex = 1;
            Assert.Equal(1, changes);
            // Traced: 1.26 / 0.5 = 2.52 rounds to 3, giving 1.5; -0.74 / 0.5 = -1.48 rounds to -1,
            // giving -0.5.
            Assert.Equal(new PointF(1.5f, -0.5f), box.Snap(new PointF(1.26f, -0.74f)));
            box.SnapIndex = 0;
            Assert.Equal(new PointF(1.26f, -0.74f), box.Snap(new PointF(1.26f, -0.74f)));
        }

        [Fact]
        public void DraggingAHandleKeepsItsConstraintAndSnapsAndRaisesItsEvents()
        {
            // At scale 20, every world value used below falls exactly on a pixel (3.3 is 66
            // pixels), so TestBox's rounding does not disturb the expected numbers.
            var box = new TestBox { Scale = 20, CenterPoint = PointF.Empty };
            box.AvailableSnaps.Add(0f);
            box.AvailableSnaps.Add(0.5f);
            box.SnapIndex = 1;
            // A handle at (1, 1) whose MovementConstraint allows only horizontal motion.
            var handle = new SelectionPoint(1, 1, 10, Cursors.SizeWE, MovementConstraint.HorizontalOnly, AnnotationMode.Always, false) { AnnotationText = "LA" };
            box.SelectionPoints.Add(handle);
            int clicked = 0, moving = 0, moved = 0;
            box.SelectionPointClicked += (s, e) => clicked++;
            box.SelectionPointUserMoving += (s, e) => moving++;
            // The moved event must carry the same handle object that was dragged.
            box.SelectionPointUserMoved += (s, e) => { moved++; Assert.Same(handle, e.SelectionPoint); };

            // The press lands on the handle and grabs it. The move to (3.3, 4) keeps y at 1
            // because of the constraint, and snaps x to 3.5 (3.3 / 0.5 = 6.6 rounds to 7). Press,
            // move and release each raise one event.
            box.Down(new PointF(1, 1));
            box.Move(new PointF(3.3f, 4));
            box.Up(new PointF(3.3f, 4));
            Assert.Equal(new PointF(3.5f, 1), handle.Location);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { clicked, moving, moved });

            // A locked handle does not move; the press pans instead.
            handle.Locked = true;
            // The press starts on the handle's new location, so only the lock explains why it
            // stays put.
            box.Down(new PointF(3.5f, 1));
            box.Move(new PointF(6, 1));
            box.Up(new PointF(6, 1));
            Assert.Equal(new PointF(3.5f, 1), handle.Location);
            Assert.Equal(1, moved);

            // The unit editor's LA handle and typed WB on a unit with one rear axle and no hitch
            // (no WB handle, no WBT dimension), and the WB handle of a unit without a hitch.
            var unitBox = new TestBox { Name = "drawBoxUnit" };
            // The agent draws the parsed unit's handles and dimensions on the board. UpdateDisplay
            // is called before any press, and again after the unit is replaced, so the board shows
            // that unit.
            var agent = new UnitDrawingAgent(unitBox, null) { Unit = CustomVehicle.Parse("V\nVEHICLE/TYPE 1 0.9 0.3 38\nVEHICLE/UNIT 1.5 1.25 1.25 9.7 0 6.4 0 0 0 4000 0 0 0 8500 0 0 0 0\n").Units[0] };
            agent.UpdateDisplay();
            // A 0.6 drag along x. LA is compared to one decimal place because the mouse positions
            // are rounded to whole pixels on this board.
            unitBox.Down(new PointF(6.4f, 0.5f));
            unitBox.Move(new PointF(7, 0.5f));
            unitBox.Up(new PointF(7, 0.5f));
            Assert.Equal(7, agent.Unit.LA, 1);
            // Selecting WB, typing 8 and pressing Enter sets LA to 8, and LT stays 0.
            unitBox.SelectedDimension = unitBox.DrawingDimensions["WB"];
            unitBox.Type('8');
            unitBox.Enter();
            Assert.Equal(8, agent.Unit.LA, 3);
            Assert.Equal(0, agent.Unit.LT);
            // A second unit replaces the first. Dragging the handle at (7.05, 4.4) by 0.5 is
            // expected to give LA 6.9 and again leave LT at 0.
            agent.Unit = CustomVehicle.Parse("V\nVEHICLE/TYPE 1 0.9 0.3 38\nVEHICLE/UNIT 1.5 1.25 1.25 11 0 6.4 1.3 0 0 4000 4000 0 0 8500 8500 0 0 0\n").Units[0];
            agent.UpdateDisplay();
            unitBox.Down(new PointF(7.05f, 4.4f));
            unitBox.Move(new PointF(7.55f, 4.4f));
            unitBox.Up(new PointF(7.55f, 4.4f));
            Assert.Equal(6.9, agent.Unit.LA, 1);
            Assert.Equal(0, agent.Unit.LT);
            // A further 0.5 drag from (8.2, 0.5) is expected to set DA1 to 1.8, to one decimal
            // place.
            unitBox.Down(new PointF(8.2f, 0.5f));
            unitBox.Move(new PointF(8.7f, 0.5f));
            unitBox.Up(new PointF(8.7f, 0.5f));
            Assert.Equal(1.8, agent.Unit.DA1, 1);
        }

        [Fact]
        public void SelectingASplineLetsItsVerticesBeDraggedAndRecomputesThePoints()
        {
            // At scale 10 centred on (10, 0), the middle grip (10, 5) is 50 pixels above the
            // middle of the board, well inside it.
            var box = new TestBox { Scale = 10, CenterPoint = new PointF(10, 0) };
            var spline = new CubicSplineShape("S", Color.Yellow);
            spline.AddGrip(0, 0);
            spline.AddGrip(10, 5);
            spline.AddGrip(20, 0);
            box.Shapes.Add(spline);
            Shape selected = null;
            box.ShapeSelect += (s, e) => selected = e.Shape;

            // A click on the middle grip, which lies on the curve, raises ShapeSelect for the
            // spline and gives it one handle per grip, three in all.
            box.Down(new PointF(10, 5));
            box.Up(new PointF(10, 5));
            Assert.Same(spline, selected);
            Assert.Equal(3, box.SelectionPoints.Count);

            // The second press on the same spot grabs the middle handle. Dropping it at (10, 8)
            // moves grip 1, and the curve points are recomputed so that one of them lies on the
            // new grip.
            box.Down(new PointF(10, 5));
            box.Move(new PointF(10, 8));
            box.Up(new PointF(10, 8));
            Assert.Equal(new PointF(10, 8), spline.Grips[1].Location);
            Assert.Contains(spline.Points, p => Near(p, new PointF(10, 8)));

            // Removing the shape from the board drops the selection and its handles.
            box.Shapes.Clear();
            Assert.Empty(box.SelectedShapes);
            Assert.Empty(box.SelectionPoints);
        }

        [Fact]
        public void PickingPointsRaisesSnappedPointsUntilTheRightButton()
        {
            // With a snap spacing of 1, the left click at (2.2, 3.1) is reported as (2, 3).
            var box = new TestBox { Scale = 10 };
            box.AvailableSnaps.Add(0f);
            box.AvailableSnaps.Add(1f);
            box.SnapIndex = 1;
            var picked = new System.Collections.Generic.List<PointF>();
            int completed = 0;
            box.UserPointSelect += (s, e) => picked.Add(e.Point);
            box.UserPointSelectCompleted += (s, e) => completed++;

            // Only the first left click counts. The right click ends the selection and raises
            // UserPointSelectCompleted once without adding its point, so the later click at (1, 1)
            // is ignored.
            box.BeginUserPointSelect();
            box.Down(new PointF(2.2f, 3.1f));
            box.Up(new PointF(2.2f, 3.1f));
            box.Down(new PointF(-4.9f, 0), MouseButtons.Right);
            box.Up(new PointF(-4.9f, 0), MouseButtons.Right);
            box.Down(new PointF(1, 1));
            box.Up(new PointF(1, 1));
            Assert.Equal(new[] { new PointF(2, 3) }, picked);
            Assert.Equal(1, completed);

            // Leaving the mode with ExitUserPointSelect does not raise the completed event, so the
            // count stays at 1.
            box.BeginUserPointSelect();
            box.ExitUserPointSelect();
            Assert.Equal(1, completed);
        }

        [Fact]
        public void SplinePassesThroughEveryGripAtAboutTheNominalInterval()
        {
            // The grips are at least 10 units apart, so at a nominal interval of 0.5 each span
            // holds many points.
            var spline = new CubicSplineShape("S", Color.Yellow) { NominalInterval = 0.5 };
            var grips = new[] { new PointF(0, 0), new PointF(10, 5), new PointF(20, 0), new PointF(30, 8) };
            foreach (var g in grips)
                spline.AddGrip(g.X, g.Y);
            var points = spline.Points;
            // Every grip must appear among the points within Near's tolerance, and the first and
            // last points must equal the end grips exactly.
            Assert.All(grips, g => Assert.Contains(points, p => Near(p, g)));
            Assert.Equal(grips[0], points[0]);
            Assert.Equal(grips[3], points[points.Count - 1]);
            // Each step between consecutive points must fall between 0.05 and 0.75, a band around
            // the nominal 0.5 rather than an exact spacing.
            for (int i = 1; i < points.Count; i++)
                Assert.InRange(Distance(points[i - 1], points[i]), 0.05, 0.75);
        }

        /// <summary>
        /// Euclidean distance; the squares are summed in float and the root is taken in double.
        /// </summary>
        static double Distance(PointF a, PointF b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        [Fact]
        public void IPAlignmentArcTouchesBothTangentsAtTheRadiusFromItsCentre()
        {
            // Three grips make a right-angle turn at (100, 0): east along the X axis, then north.
            var ip = new IPAlignmentExShape("IP", Color.Yellow);
            ip.AddGrip(0, 0);
            ip.AddGrip(100, 0);
            ip.AddGrip(100, 100);
            // One radius per grip; only the middle one is non-zero, so the turn there is rounded.
            foreach (var r in new[] { 0.0, 20.0, 0.0 })
                ip.ipRadii.Add(r);
            // For a 90 degree turn the tangent length is R·tan(45°) = 20. The arc therefore starts
            // 20 before the corner at (80, 0) and ends 20 after it at (100, 20), with its centre
            // at (80, 20).
            var points = ip.Points;
            int start = points.FindIndex(p => Near(p, new PointF(80, 0)));
            int end = points.FindIndex(p => Near(p, new PointF(100, 20)));
            // start > 0 means a straight run comes before the arc, and end > start + 1 means at
            // least one point lies strictly inside it. Each point from start to end must be 20
            // from the centre, to three decimals.
            Assert.True(start > 0 && end > start + 1);
            for (int i = start; i <= end; i++)
                Assert.Equal(20, Distance(points[i], new PointF(80, 20)), 3);

            // A radius of 0 is a sharp corner.
            ip.ipRadii[1] = 0;
            // No arc is inserted, so the points reduce to the three grips.
            Assert.Equal(3, ip.Points.Count);
        }

        [Fact]
        public void DimensionValuesFollowDirectionAndATypedValueMovesTheEnd()
        {
            var box = new TestBox();
            // FO runs from x 0 to x -1.4 and is directional and reversed; its value reads as +1.4.
            // W runs from y -3.5 down to -4.75, a length of 1.25. The last constructor argument
            // does not enter the values checked here.
            var fo = new DrawingHorizontalDimension("FO", new PointF(0, 3), new PointF(-1.4f, 3), 0.4f) { IsDirectional = true, IsReversed = true };
            var w = new DrawingVerticalDimension("W", new PointF(5, -3.5f), new PointF(5, -4.75f), 1f);
            box.DrawingDimensions.Add(fo);
            box.DrawingDimensions.Add(w);
            Assert.Equal(1.4, fo.Value, 4);
            Assert.Equal(1.25, w.Value, 4);
            // The collection indexer looks dimensions up by name and returns null for a name it
            // does not hold.
            Assert.Same(w, box.DrawingDimensions["W"]);
            Assert.Null(box.DrawingDimensions["DKP"]);

            int changed = 0;
            fo.UserValueChanged += (s, e) => changed++;
            // Typing 2 and pressing Enter with FO selected keeps the start and moves the end to x
            // -2, on the same side as before. It raises UserValueChanged once.
            box.SelectedDimension = fo;
            box.Type('2');
            box.Enter();
            Assert.Equal(-2.0, fo.EndX, 4);
            Assert.Equal(2.0, fo.Value, 4);
            Assert.Equal(1, changed);

            // A redraw keeps the selection of a dimension with the same name.
            box.RemoveAllElements();
            // This is a new object with the same name, so the selection follows the name, not the
            // instance.
            var again = new DrawingHorizontalDimension("FO", new PointF(0, 3), new PointF(-2, 3), 0.4f);
            box.DrawingDimensions.Add(again);
            Assert.Same(again, box.SelectedDimension);
        }

        [Fact]
        public void OptionsCloneIsDeepCopyToIsInPlaceAndXmlKeepsTheColours()
        {
            // A fresh Options has a white vehicle colour and a visible graticule. Edits to the
            // clone must not reach these, so Element and Display are copied, not shared.
            var options = new Options();
            var clone = options.Clone();
            clone.Element.VehicleColor = Color.FromArgb(10, 20, 30, 40);
            clone.Display.GraticuleVisible = false;
            Assert.Equal(Color.White, options.Element.VehicleColor);
            Assert.True(options.Display.GraticuleVisible);

            // CopyTo writes values into the target's existing sub-objects: the Display instance
            // held before is still the same one afterwards, while its values change.
            var display = options.Display;
            clone.CopyTo(options);
            Assert.Same(display, options.Display);
            Assert.Equal(clone.Element.VehicleColor, options.Element.VehicleColor);
            Assert.False(options.Display.GraticuleVisible);

            // EnvelopeOpacity is clamped: 1.7 reads back as 1.0.
            options.Element.EnvelopeOpacity = 1.7;
            Assert.Equal(1.0, options.Element.EnvelopeOpacity);

            // Colours are compared by ToArgb because Color equality also compares a colour's name
            // and kind, which an XML round trip need not keep. The alpha of 10 is part of the ARGB
            // value.
            var serializer = new XmlSerializer(typeof(Options));
            var text = new StringWriter();
            serializer.Serialize(text, options);
            var read = (Options)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(options.Element.VehicleColor.ToArgb(), read.Element.VehicleColor.ToArgb());
            Assert.Equal(Color.Black, read.Display.BackColor);
            Assert.Equal(1.0, read.Element.EnvelopeOpacity);
        }

        [Fact]
        public void OptionsDialogCancelRestoresTheOptionsAndOkKeepsTheEdits()
        {
            // The form is created and used inside RunSta, on its STA thread.
            RunSta(() =>
            {
                var options = new Options();
                // The options are edited after the form is created, so Cancel can only restore
                // them from what the form held at construction. The handlers are called by
                // reflection with a null sender.
                using (var form = new FrmOptions(options))
                {
                    options.Element.VehicleColor = Color.Pink;
                    options.Display.BackColor = Color.Navy;
                    Invoke(form, "btnCancel_Click", null, EventArgs.Empty);
                }
                Assert.Equal(Color.White, options.Element.VehicleColor);
                Assert.Equal(Color.Black, options.Display.BackColor);

                // A second form over the same, now restored, options: Ok keeps the edit made after
                // construction.
                using (var form = new FrmOptions(options))
                {
                    options.Element.VehicleColor = Color.Pink;
                    Invoke(form, "btnOk_Click", null, EventArgs.Empty);
                }
                Assert.Equal(Color.Pink, options.Element.VehicleColor);
            });
        }

        [Fact]
        public void MenuTabReadsUserMenuAndIncludesAddsAndRemovesTheVPathButton()
        {
            // A unique temp folder for each run; the finally block deletes it, with everything the
            // test wrote, even when an assertion fails.
            var folder = Path.Combine(Path.GetTempPath(), "vpath_menu_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var menuFile = Path.Combine(folder, "usermenu.4d");
            // The user menu has one command button, a Walk_Right button that opens the submenu
            // "More tools", and an include of more.4d, which defines that submenu.
            const string menu = "Menu \"User\" {\n    Button \"Tools A\" {\n        Command \"toola\"\n    }\n" +
                                "    Button \"More\" {\n        Walk_Right \"More tools\"\n    }\n}\n#include \"more.4d\"\n";
            File.WriteAllText(menuFile, menu);
            File.WriteAllText(Path.Combine(folder, "more.4d"), "Menu \"More tools\" {\n    Button \"Tools B\" {\n        Command \"toolb\"\n    }\n}\n");
            try
            {
                RunSta(() =>
                {
                    using (var form = new FrmOptions(new Options()))
                    {
                        // The form is shown first. Config12Dmenu_Load is then called directly, the
                        // menu path is set through the private field, and the tree is filled from
                        // that file.
                        form.Show();
                        var tree = (TreeView)Field(form, "treeView1");
                        Invoke(form, "Config12Dmenu_Load");
                        form.GetType().GetField("UserMenuFileSpec", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, menuFile);
                        Invoke(form, "PopulateTreeView", menuFile);
                        // The Walk_Right button appears under the submenu's name rather than its
                        // own label. Its child comes from the included file, whose name the node
                        // keeps in FileName.
                        var root = tree.Nodes[0];
                        Assert.Equal(new[] { "Tools A", "More tools" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                        Assert.Equal("Tools B", root.Nodes[1].Nodes[0].Text);
                        Assert.Equal("more.4d", ((CustomTreeNode)root.Nodes[1].Nodes[0]).FileName);

                        // With Tools A selected, Add writes the VPath button into the file after
                        // the toola command and before the More button, and adds it as the second
                        // node. It also saves the untouched text to a usermenu.4d_*.bak backup.
                        tree.SelectedNode = root.Nodes[0];
                        Invoke(form, "toolStripButtonAdd_Click", null, EventArgs.Empty);
                        var added = File.ReadAllText(menuFile);
                        Assert.Contains("Button \"GARDANIA VPath 4\"", added);
                        Assert.True(added.IndexOf("GARDANIA VPath 4") > added.IndexOf("toola") && added.IndexOf("GARDANIA VPath 4") < added.IndexOf("More"));
                        Assert.Equal("GARDANIA VPath 4", tree.Nodes[0].Nodes[1].Text);
                        var backup = Directory.GetFiles(folder, "usermenu.4d_*.bak").Single();
                        Assert.Equal(menu, File.ReadAllText(backup));

                        // Removing the added node restores the menu file to exactly the original
                        // text.
                        tree.SelectedNode = tree.Nodes[0].Nodes[1];
                        Invoke(form, "toolStripButtonRemove_Click", null, EventArgs.Empty);
                        Assert.Equal(menu, File.ReadAllText(menuFile));

                        // Ok deletes the backup.
                        Invoke(form, "btnOk_Click", null, EventArgs.Empty);
                        Assert.False(File.Exists(backup));

                        // A menu whose name begins another menu's name keeps its own entries.
                        var other = Path.Combine(folder, "other.4d");
                        // Menu "More" is a prefix of "More tools". Each Walk_Right must resolve to
                        // the menu with exactly its name, so A gets Short and B gets Long, even
                        // though More tools is defined first.
                        File.WriteAllText(other, "Menu \"User\" {\n    Button \"A\" {\n        Walk_Right \"More\"\n    }\n    Button \"B\" {\n        Walk_Right \"More tools\"\n    }\n}\n" +
                                                 "Menu \"More tools\" {\n    Button \"Long\" {\n        Command \"l\"\n    }\n}\nMenu \"More\" {\n    Button \"Short\" {\n        Command \"s\"\n    }\n}\n");
                        Invoke(form, "PopulateTreeView", other);
                        Assert.Equal("Short", tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                        Assert.Equal("Long", tree.Nodes[0].Nodes[1].Nodes.Cast<TreeNode>().Single().Text);

                        // A missing include is reported (the message closed here) and clears the tree.
                        File.WriteAllText(other, menu.Replace("more.4d", "gone.4d"));
                        // The load shows a modal message and blocks. This Windows Forms timer
                        // ticks on the UI thread inside that modal loop after 200 ms and closes
                        // every modal form, so the call can return. The list is copied first
                        // because closing forms changes Application.OpenForms.
                        using (var answer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
                        {
                            answer.Tick += (o, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); };
                            Invoke(form, "PopulateTreeView", other);
                        }
                        // After the failed include, the tree holds no nodes.
                        Assert.Empty(tree.Nodes);
                        form.Close();
                    }
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
