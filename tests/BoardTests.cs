/*
 * Drives FormMain's drawing board through reflection. Each test builds a fresh Session and loads a
 * form that is never shown. It then invokes the private handlers that a user's menu picks, clicks
 * and edits would reach, and reads private fields to check the outcome. A picked path lands in the
 * session's SessionSteeringPaths and as a child of the tree's first root node. Most checks
 * therefore compare the session, the tree and the DrawBox shapes against each other. Grip edits
 * follow the order the form expects: select the shape, change grips, then Accept or ExitEditMode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GARDANIA.Win.Drawing;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The drawing board of FormMain: paths picked point by point, grip editing of IP-curves
    /// paths, the tree commands, measure, the print preview page and the background image.
    /// </summary>
    public class BoardTests
    {
        /// <summary>
        /// The standard vehicles file is read from the test output folder. The custom file path
        /// sits in a new GUID-named temp folder, so no two sessions share it.
        /// </summary>
        internal static Session NewSession()
        {
            return new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"),
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Vehicles_custom.xml"));
        }

        internal static object Call(object o, string name, params object[] args)
        {
            // The method is found by name alone across public, non-public, instance and static
            // members, so an overloaded name makes GetMethod throw. An exception thrown inside the
            // invoked method reaches the test wrapped in a TargetInvocationException.
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        static T Field<T>(object o, string name)
        {
            // Only non-public instance fields found on the runtime type are searched. A wrong name
            // gives a null FieldInfo and so a NullReferenceException here.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static void SetField(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
        }

        /// <summary>A loaded (not shown) main form on a new session.</summary>
        internal static FormMain NewForm(Session s)
        {
            // The form is never shown, so its Load event never fires; the handler is invoked by
            // hand once the session is assigned.
            var form = new FormMain { VPsession = s };
            Call(form, "FormMain_Load", form, EventArgs.Empty);
            return form;
        }

        /// <summary>New > IP Curves, a click per point, then Accept.</summary>
        static SteeringPathIPcurves PickIPPath(FormMain form, params PointF[] points)
        {
            // The menu handler starts IP-curve picking. Each point then goes to the vertex handler
            // with the DrawBox as sender, as the board's own event would send it.
            Call(form, "iPCurvesToolStripMenuItem1_Click", form, EventArgs.Empty);
            var box = Field<DrawBox>(form, "drawBox1");
            foreach (PointF p in points)
                Call(form, "UserAddPolyShapeVertex", box, new PointEventArgs(p));
            Call(form, "toolStripButtonAccept_Click", form, EventArgs.Empty);
            // Accept is expected to append the new path to the session, so the last path is the
            // one just picked; the cast fails if it is not an IP-curves path.
            return (SteeringPathIPcurves)form.VPsession.SessionSteeringPaths.Last();
        }

        [Fact]
        public void UpdateSteeringPathIPcurvesAfterAGripMoveGivesANewRun()
        {
            Session s = NewSession();
            // The shape is built and filled directly with no form, so the session's update method
            // is exercised on its own.
            var shape = new IPAlignmentExShape("ip", Color.Red);
            foreach (var p in new[] { new PointF(0, 0), new PointF(0, 50), new PointF(50, 50) })
                shape.InsertGrip(shape.Grips.Count, p);
            // A local function, so each call reads the grips as they stand and the second update
            // sees the moved end grip.
            List<PointF> Grips() => shape.Grips.Select(g => g.Location).ToList();
            // The update returns the path's name, and RunVPathCore returns an empty string when
            // the run succeeds.
            Assert.Equal("IP", s.UpdateSteeringPathIPcurves("IP", Grips(), shape.ipRadii, shape.Points, 1.0));
            var sp = (SteeringPathIPcurves)s.GetSteeringPathByName("IP");
            Assert.Equal("", s.RunVPathCore(sp));
            // The end of the first run is kept to show that the second run really moves the
            // vehicle.
            var firstEnd = sp.vpCoreSweptPath.VehPos.Last().p1;

            shape.Grips[2].Location = new PointF(50, 80);   // the exit now runs north-east
            Assert.Equal("IP", s.UpdateSteeringPathIPcurves("IP", Grips(), shape.ipRadii, shape.Points, 1.0));
            // The update changes the existing path object in place rather than replacing it.
            Assert.Same(sp, s.GetSteeringPathByName("IP"));
            Assert.Equal(new PointF(50, 80), sp.IPPoints[2]);
            Assert.Equal("", s.RunVPathCore(sp));
            var end = sp.PolyLinePoints.Last();
            // The rebuilt polyline must end within 1e-3 of the moved grip at (50, 80).
            Assert.True(Math.Abs(end.X - 50) < 1e-3 && Math.Abs(end.Y - 80) < 1e-3);
            Assert.NotEqual(firstEnd.Y, sp.vpCoreSweptPath.VehPos.Last().p1.Y);
        }

        [Fact]
        public void PickedPointsBecomeARunningPathAndTooFewAreAbandoned()
        {
            Session s = NewSession();
            FormMain form = NewForm(s);
            var tree = Field<CustomTreeview>(form, "customTreeview1");

            // Three picks make two legs, so index 1 is the only inner IP and takes the shape's
            // default radius.
            SteeringPathIPcurves sp = PickIPPath(form, new PointF(0, 0), new PointF(0, 50), new PointF(50, 50));
            Assert.Equal("IP Curves", sp.SteeringPathName);
            Assert.Equal(3, sp.IPPoints.Count);
            Assert.Equal(IPAlignmentExShape.DefaultRadius, sp.IPRadii[1]);
            Assert.True(sp.VPathHasBeenRun);
            // The path's node is the only child of the first root node and carries the path itself
            // as its Tag.
            Assert.Same(sp, tree.Nodes[0].Nodes.Cast<TreeNode>().Single().Tag);
            Assert.False(Field<bool>(form, "addingIPcurvesEx"));

            // A spline with one point: nothing added, no temporary node left.
            Call(form, "horizontalCubicSplineToolStripMenuItem1_Click", form, EventArgs.Empty);
            Call(form, "UserAddPolyShapeVertex", Field<DrawBox>(form, "drawBox1"), new PointEventArgs(new PointF(5, 5)));
            // Finishing the pick fires the completed handler. One vertex is too few for a spline,
            // so the session and tree keep just the IP path.
            Call(form, "drawBox1_UserPointSelectCompleted", form, EventArgs.Empty);
            Assert.Single(s.SessionSteeringPaths);
            Assert.Single(tree.Nodes[0].Nodes);
            form.Dispose();
        }

        [Fact]
        public void GripEditEscRestoresAndInsertDeleteCommitReruns()
        {
            Session s = NewSession();
            FormMain form = NewForm(s);
            var box = Field<DrawBox>(form, "drawBox1");
            SteeringPathIPcurves sp = PickIPPath(form, new PointF(0, 0), new PointF(0, 50), new PointF(50, 50));

            // Drag the middle IP, then Esc: grips and path as before.
            Call(form, "drawBox1_ShapeSelect", box, new ShapeEventArgs(sp.Shape));
            // Selecting the shape enters grip editing, which this flag records.
            Assert.True(Field<bool>(form, "IPcurvesExIsSelected"));
            List<PointF> before = sp.Shape.Points.ToList();
            // The grip is moved first and the moving event is raised after, as during a drag. The
            // event re-derives the shape's points, so they differ from the copy taken before.
            sp.Shape.Grips[1].Location = new PointF(10, 60);
            Call(form, "drawBox1_SelectionPointUserMoving", box, new SelectionPointEventArgs(new SelectionPoint(10, 60, 10, Cursors.Hand, MovementConstraint.None, AnnotationMode.None, false)));
            Assert.NotEqual(before, sp.Shape.Points);
            // ExitEditMode is the Esc route: the grips and stored IPs return to their values from
            // before the drag, and no TempForEnvelope path is left in the session.
            Call(form, "ExitEditMode");
            Assert.Equal(new PointF(0, 50), sp.Shape.Grips[1].Location);
            Assert.Equal(new PointF(0, 50), sp.IPPoints[1]);
            Assert.Null(s.GetSteeringPathByName("TempForEnvelope"));

            // Insert after the middle IP (halfway to the end), delete the first, commit.
            Call(form, "drawBox1_ShapeSelect", box, new ShapeEventArgs(sp.Shape));
            // A non-default radius on the middle IP shows that radii follow their IPs as grips are
            // inserted and deleted.
            sp.Shape.ipRadii[1] = 12;
            SetField(form, "InsertAt_GripIndex", 1);
            Call(form, "insertGrip_After_ToolStripMenuItem_Click", form, EventArgs.Empty);
            // Insert After places the new grip halfway along the next leg. From (0, 50) to (50,
            // 50) that is (25, 50), at index 2, and a radius entry is added.
            Assert.Equal(new PointF(25, 50), sp.Shape.Grips[2].Location);
            Assert.Equal(4, sp.Shape.ipRadii.Count);
            SetField(form, "InsertAt_GripIndex", 0);
            Call(form, "insertGrip_Before_ToolStripMenuItem_Click", form, EventArgs.Empty);
            // Insert Before at index 0 has no earlier grip, so it steps back half the first leg:
            // (0, 0) minus half of (0, 50) gives (0, -25).
            Assert.Equal(new PointF(0, -25), sp.Shape.Grips[0].Location);
            SetField(form, "InsertAt_GripIndex", 0);
            // Deleting index 0 removes that new first grip. The committed IPs are therefore the
            // original three with (25, 50) added.
            Call(form, "deleteGrip_ToolStripMenuItem2_Click", form, EventArgs.Empty);
            Call(form, "toolStripButtonAccept_Click", form, EventArgs.Empty);

            Assert.False(Field<bool>(form, "IPcurvesExIsSelected"));
            Assert.Equal(new[] { new PointF(0, 0), new PointF(0, 50), new PointF(25, 50), new PointF(50, 50) }, sp.IPPoints);
            Assert.Equal(4, sp.IPRadii.Count);
            // The middle IP keeps its radius, the inserted one has the default.
            Assert.Equal(new[] { 12.0, IPAlignmentExShape.DefaultRadius }, sp.IPRadii.Skip(1).Take(2));
            Assert.True(sp.VPathHasBeenRun);
            Assert.Null(s.GetSteeringPathByName("TempForEnvelope"));
            form.Dispose();
        }

        [Fact]
        public void InsertAfterTheLastIPMakesItTheEndAndThePathRuns()
        {
            Session s = NewSession();
            FormMain form = NewForm(s);
            SteeringPathIPcurves sp = PickIPPath(form, new PointF(0, 0), new PointF(0, 50), new PointF(50, 50));
            // The end IP's radius is set to 0 to follow where that value goes once a grip is added
            // after the last one.
            sp.Shape.ipRadii[2] = 0;

            Call(form, "drawBox1_ShapeSelect", Field<DrawBox>(form, "drawBox1"), new ShapeEventArgs(sp.Shape));
            SetField(form, "InsertAt_GripIndex", 2);
            Call(form, "insertGrip_After_ToolStripMenuItem_Click", form, EventArgs.Empty);
            Call(form, "toolStripButtonAccept_Click", form, EventArgs.Empty);

            // The 0 moves to the new end, and the old end, now an inner IP, gets the default
            // radius, so the path can still run.
            Assert.Equal(new[] { IPAlignmentExShape.DefaultRadius, IPAlignmentExShape.DefaultRadius, 0.0 }, sp.IPRadii.Skip(1));
            Assert.Equal("", sp.CanRunVPathCore());
            Assert.True(sp.VPathHasBeenRun);
            form.Dispose();
        }

        [Fact]
        public void TreeToggleRenameAndDeleteActOnThePathAndItsNode()
        {
            Session s = NewSession();
            FormMain form = NewForm(s);
            var tree = Field<CustomTreeview>(form, "customTreeview1");
            SteeringPathIPcurves sp = PickIPPath(form, new PointF(0, 0), new PointF(0, 50), new PointF(50, 50));
            TreeNode node = tree.Nodes[0].Nodes[0];
            // The tree commands act on the selected node, so it is selected before they are
            // called.
            tree.SelectedNode = node;

            Call(form, "toggleCheckedToolStripMenuItem_Click", form, EventArgs.Empty);
            // Unchecking hides the path by taking its shape out of the DrawBox's shapes.
            Assert.False(sp.IsCheckedInTree);
            Assert.DoesNotContain(sp.Shape, Field<DrawBox>(form, "drawBox1").Shapes);

            // As the label editor ends: the name is cleaned, and the tree keeps the cleaned text.
            Call(form, "renameToolStripMenuItem_Click", form, EventArgs.Empty);
            // During label editing the tree hosts one TextBox. Typing into it and ending the edit
            // without cancelling runs the after-edit handling, which collapses the double space.
            tree.Controls.OfType<TextBox>().Single().Text = "Reverse S  path";
            node.EndEdit(false);
            Assert.Equal("Reverse S path", sp.SteeringPathName);
            Assert.Equal("Reverse S path", node.Text);

            // Delete, below its question.
            Call(form, "DeleteTreeNode", node);
            // After the delete, neither the session nor the tree keeps the path.
            Assert.Empty(s.SessionSteeringPaths);
            Assert.Empty(tree.Nodes[0].Nodes);
            form.Dispose();
        }

        [Fact]
        public void MeasureShowsDistanceAndBearingOfTwoPointsClickedOnTheBoard()
        {
            FormMain form = NewForm(NewSession());
            var box = Field<DrawBox>(form, "drawBox1");
            // A fixed size, a fixed scale and a centre at the origin put both world points inside
            // the control, so WorldToScreen yields real pixels to click.
            box.Size = new Size(400, 300);
            box.Scale = 10;
            box.CenterPoint = PointF.Empty;
            Call(form, "measureToolStripMenuItem_Click", form, EventArgs.Empty);
            // Clicking (0, 0) then (3, 4) gives a distance of √(9 + 16) = 5 m; the bearing's
            // seconds show rounded to whole, 11.6 to 12.
            foreach (PointF p in new[] { new PointF(0, 0), new PointF(3, 4) })
            {
                PointF pixel = box.WorldToScreen(p);
                var click = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(pixel.X), (int)Math.Round(pixel.Y), 0);
                // A click is a down then an up at the same pixel, sent straight to the protected
                // overrides since no real mouse is involved.
                Call(box, "OnMouseDown", click);
                Call(box, "OnMouseUp", click);
            }

            // atan(3/4) = 36°52'11.6" clockwise from north.
            Assert.Equal("Distance: 5.000 m  Bearing: 36º 52' 12\"", Field<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            // Measuring also leaves a shape named Measure on the board.
            Assert.Contains(box.Shapes, shape => shape.Name == "Measure");
            form.Dispose();
        }

        [Fact]
        public void PrintPreviewPageIsTheViewOnAWhiteA4Page()
        {
            FormMain form = NewForm(NewSession());
            SteeringPathIPcurves sp = PickIPPath(form, new PointF(0, 0), new PointF(0, 50), new PointF(50, 50));
            var box = Field<DrawBox>(form, "drawBox1");
            // The view is zoomed to the path before the page is drawn from it.
            box.ZoomExtents();
            // Without a printer, Print Preview shows this page.
            using (Bitmap page = box.CreatePageImage())
            {
                // The page is A4 at 100 pixels per inch, 11.69 by 8.27 inches, turned landscape
                // when the board is wider than it is tall.
                Assert.Equal(box.ClientSize.Width > box.ClientSize.Height ? new Size(1169, 827) : new Size(827, 1169), page.Size);
                // A pixel near the corner is expected to be page white, outside the drawn view.
                Assert.Equal(Color.White.ToArgb(), page.GetPixel(10, 10).ToArgb());
                // Locking as 32bppArgb makes each int read match Color.ToArgb, so colours can be
                // searched directly; the bits are unlocked before the asserts.
                var bits = page.LockBits(new Rectangle(Point.Empty, page.Size), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                int[] colours = new int[page.Width * page.Height];
                System.Runtime.InteropServices.Marshal.Copy(bits.Scan0, colours, 0, colours.Length);
                page.UnlockBits(bits);
                // Both the board's background colour and the path's line colour appear, showing
                // that the view itself is drawn onto the page.
                Assert.Contains(box.BackColor.ToArgb(), colours);
                Assert.Contains(sp.Shape.LineColor.ToArgb(), colours);
            }
            form.Dispose();
        }

        [Fact]
        public void BackgroundImageAddScaleHideShowAndRemoveKeepSessionAndTreeInStep()
        {
            Session s = NewSession();
            FormMain form = NewForm(s);
            var box = Field<DrawBox>(form, "drawBox1");
            var tree = Field<CustomTreeview>(form, "customTreeview1");
            // A 20 by 10 pixel PNG is written to a temp file for the image commands to load.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new Bitmap(20, 10))
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);

            // As Background > Image does once the file is chosen, then Set Scale once 0.5 is typed.
            Call(form, "AddBackgroundImage", file);
            // The scale goes in as text in the current culture, as typed. At 0.5 the 20 by 10
            // pixel image covers 10 by 5 world units.
            Call(form, "ApplyBackgroundImageScale", 0.5.ToString(System.Globalization.CultureInfo.CurrentCulture));
            Assert.Equal(file, s.SessionBackgroundImage.ImageFileSpec);
            // The image origin is placed at the board's centre, checked to three decimals on X.
            Assert.Equal(box.CenterPoint.X, s.SessionBackgroundImage.Origin.X, 3);
            Assert.Equal(0.5, s.SessionBackgroundImage.ImageScale);
            Assert.Equal(new SizeF(10, 5), box.BackgroundImage.WorldBounds.Size);
            // The background image has its own root node, checked while the image is visible.
            TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == CustomTreeview.BackgroundImageNodeText);
            Assert.True(node.Checked);

            // One toggle hides the image on the board and in the session, and unchecks its node.
            Call(form, "contextMenuBackgroundVisibility_Click", form, EventArgs.Empty);
            Assert.False(box.BackgroundImage.Visible);
            Assert.False(s.SessionBackgroundImage.Visible);
            Assert.False(node.Checked);
            // Set Position makes the image visible again and puts the board into dragging it.
            Call(form, "setPositionToolStripMenuItem_Click", form, EventArgs.Empty);
            Assert.True(box.BackgroundImage.Visible);
            Assert.Equal(MouseMode.DragBackgroundImage, box.MouseMode);

            // Removing clears the image from the board and the session, drops its node and ends
            // the drag mode.
            Call(form, "removeToolStripMenuItem1_Click", form, EventArgs.Empty);
            Assert.Null(box.BackgroundImage);
            Assert.Null(s.SessionBackgroundImage);
            Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>(), n => n.Text == CustomTreeview.BackgroundImageNodeText);
            Assert.Equal(MouseMode.None, box.MouseMode);
            form.Dispose();
        }
    }
}
