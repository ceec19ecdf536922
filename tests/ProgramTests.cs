/*
 * Tests the program's start argument handling, the example session shipped beside the binaries,
 * and FormMain's commands that go through Session. These commands are duplicating a path,
 * replaying a run as steering inputs, compressing the vehicle file and saving user settings on
 * exit. A last test covers the session tree's checked items. Sessions load the shipped standard
 * vehicle file with a fresh custom file path. ExampleSession loads Example.vpsession and fails the
 * test at once if loading reports anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GARDANIA.VPath.Vehicles;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The program's start, its shipped example session, and the FormMain commands that work
    /// through Session and the path classes: duplicate, duplicate using steering inputs, the
    /// compressed vehicle file, and the session tree.
    /// </summary>
    public class ProgramTests
    {
        static string Temp(string ext)
        {
            // Returns a unique path only; nothing is written to it.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        static string Beside(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        static Session NewSession()
        {
            return new Session(Beside("Vehicles_standard.xml"), Temp(".xml"));
        }

        static Session ExampleSession()
        {
            Session s = NewSession();
            string message;
            Assert.True(s.LoadSessionFile(Beside("Example.vpsession"), out message), message);
            Assert.Equal("", message);
            return s;
        }

        /// <summary>
        /// Plain Euclidean distance from a core point to (x, y).
        /// </summary>
        static double Distance(GARDANIA.VPathCore.Point a, double x, double y)
        {
            return Math.Sqrt((a.X - x) * (a.X - x) + (a.Y - y) * (a.Y - y));
        }

        [Fact]
        public void StartArgument_OnlyAnExistingSessionFileIsLoadedOnStart()
        {
            string session = Temp(".vpsession");
            string other = Temp(".txt");
            File.WriteAllText(session, "<VPathSession />");
            File.WriteAllText(other, "");

            Session s = NewSession();
            Program.ParseArguments(new[] { session }, s);
            // An existing session file given as the only argument is stored as its full path.
            Assert.Equal(Path.GetFullPath(session), s.FileSpecToLoadOnStart);

            // Nothing is stored for no arguments, an existing file of another kind, or a session
            // path that does not exist.
            foreach (string[] args in new[] { new string[0], new[] { other }, new[] { Temp(".vpsession") } })
            {
                Session t = NewSession();
                Program.ParseArguments(args, t);
                Assert.True(String.IsNullOrEmpty(t.FileSpecToLoadOnStart));
            }
        }

        [Fact]
        public void ExampleSession_LoadsAndEveryPathRuns()
        {
            Session s = ExampleSession();

            Assert.Equal(3, s.SessionSteeringPaths.Count);
            // The three paths are each of a different type, and every one has been run with string
            // points.
            Assert.Equal(3, s.SessionSteeringPaths.Select(sp => sp.GetType()).Distinct().Count());
            Assert.All(s.SessionSteeringPaths, sp => Assert.True(sp.VPathHasBeenRun && sp.VPstringPoints.Count > 0, sp.SteeringPathName));
        }

        [Fact]
        public void Duplicate_RunsLikeTheOriginalUnderItsOwnName()
        {
            Session s = ExampleSession();
            // ToList takes a snapshot because the loop adds copies to the same list, which a live
            // foreach would not allow.
            foreach (SteeringPathBase sp in s.SessionSteeringPaths.ToList())
            {
                // GetSteeringPathName gives a name not yet used in the session, so the copy does
                // not clash with its original.
                string name = s.GetSteeringPathName(sp.SteeringPathName);
                SteeringPathBase copy = FormMain.CopySteeringPath(sp, name, s);
                s.SessionSteeringPaths.Add(copy);

                Assert.Equal(sp.GetType(), copy.GetType());
                Assert.NotEqual(sp.SteeringPathName, copy.SteeringPathName);
                Assert.NotEqual(sp.SteeringPathID, copy.SteeringPathID);
                Assert.Equal(name, copy.ExportModelName);
                Assert.Equal("", s.RunVPathCore(copy));
                // A copy runs to the same number of string points and the same last point to 6
                // decimals.
                Assert.Equal(sp.VPstringPoints.Count, copy.VPstringPoints.Count);
                Assert.Equal(sp.VPstringPoints.Last().VPpoint.X, copy.VPstringPoints.Last().VPpoint.X, 6);
                Assert.Equal(sp.VPstringPoints.Last().VPpoint.Y, copy.VPstringPoints.Last().VPpoint.Y, 6);
            }
        }

        /// <summary>
        /// The inputs path is in world coordinates: a run in board coordinates (IP curves) is
        /// replayed shifted by the session translation, a world run (turn angle) where it is.
        /// </summary>
        [Theory]
        [InlineData(typeof(SteeringPathTurnAngle))]
        [InlineData(typeof(SteeringPathIPcurves))]
        public void DuplicateUsingSteeringInputs_ReplaysTheRunFromItsStart(Type type)
        {
            Session s = ExampleSession();
            // A non-zero translation shows whether the replay is shifted.
            s.SessionSettings.TranslateDistanceX = 1000;
            s.SessionSettings.TranslateDistanceY = 2000;
            SteeringPathBase sp = s.SessionSteeringPaths.First(p => p.GetType() == type);
            Assert.Equal("", s.RunVPathCore(sp));
            // Only the board-coordinate IP curves run is expected to move by the translation.
            double tx = type == typeof(SteeringPathIPcurves) ? 1000 : 0;
            double ty = type == typeof(SteeringPathIPcurves) ? 2000 : 0;

            SteeringPathInputs spi = FormMain.SteeringInputsFromRun(sp, "Replay", s);
            s.SessionSteeringPaths.Add(spi);
            // One input covers each step between consecutive positions, so n positions give n − 1
            // inputs.
            Assert.Equal(sp.vpCoreSweptPath.VehPos.Count - 1, spi.vpCoreSteeringPath.SteeringInputs.Count);
            Assert.Equal("", s.RunVPathCore(spi));

            var first = sp.vpCoreSweptPath.VehPos.First().p1;
            var last = sp.vpCoreSweptPath.VehPos.Last().p1;
            // The replay must start within 1 mm of the shifted start. The end is allowed 0.5 m.
            Assert.True(Distance(spi.vpCoreSweptPath.VehPos.First().p1, first.X + tx, first.Y + ty) < 0.001);
            Assert.True(Distance(spi.vpCoreSweptPath.VehPos.Last().p1, last.X + tx, last.Y + ty) < 0.5);
        }

        [Fact]
        public void CompressedStandardVehicleFile_LoadsBackTheSameVehicles()
        {
            string bin = Temp(".bin");
            // The test reads the last three bytes of the written file and checks them against
            // fixed values.
            FormMain.CompressVehicleFile(Beside("Vehicles_standard.xml"), bin);

            byte[] bytes = File.ReadAllBytes(bin);
            Assert.Equal(new byte[] { 0x08, 0x8b, 0x1f }, bytes.Skip(bytes.Length - 3).ToArray());

            VehicleCollection plain = new VehicleCollection();
            plain.LoadFromFileXML(Beside("Vehicles_standard.xml"));
            VehicleCollection compressed = new VehicleCollection();
            compressed.LoadFromCompressedXML(bin);
            Assert.NotEmpty(compressed);
            // Names must match in order between the plain and the compressed load.
            Assert.Equal(plain.Select(v => v.Name), compressed.Select(v => v.Name));
        }

        [Fact]
        public void CustomVehicleFile_StaysPutWhenASessionElsewhereMovesTheUserDataFolder()
        {
            var settings = GARDANIA.VPath.Properties.Settings.Default;
            // The current user data folder is kept so it can be put back at the end of the test.
            string userDataFolder = settings.UserDataFolder;
            Session first = new Session();
            using (FormMain form = new FormMain { VPsession = first })
            {
                // As opening a session in another folder, then File > Exit, do.
                first.SessionSettings.UserDataFolderSpec = Path.GetTempPath();
                // SaveUserSettings is private, so it is invoked by reflection, as exit would run
                // it.
                typeof(FormMain).GetMethod("SaveUserSettings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, null);

                // Ctrl+X is left to the text being edited, and Exit on a modified session stays
                // open when Yes (save) is followed by a cancelled Save As.
                Assert.False((bool)BoardTests.Call(form, "ProcessCmdKey", Message.Create(form.Handle, 0x100, IntPtr.Zero, IntPtr.Zero), Keys.Control | Keys.X));
                BoardTests.Call(form, "SetModifiedState", true);
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                using (var answer = new Timer { Interval = 200, Enabled = true })
                {
                    // A Windows Forms timer ticks inside the modal dialog's message loop. It
                    // answers Yes to the "TMRVPath" prompt and Cancel to any other modal form,
                    // such as Save As.
                    answer.Tick += (o, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = f.Text == "TMRVPath" ? DialogResult.Yes : DialogResult.Cancel; };
                    BoardTests.Call(form, "FormMain_FormClosing", form, closing);
                }
                // After the Save As is cancelled, the close is cancelled and the form stays open.
                Assert.True(closing.Cancel);
            }
            // A fresh Session resolves the same custom vehicle file, so moving the user data
            // folder did not move it.
            Assert.Equal(first.CustVehicleFileSpec, new Session().CustVehicleFileSpec);
            settings.UserDataFolder = userDataFolder;
        }

        [Fact]
        public void SessionWithAnEmptyInputsPath_OpensQuietly()
        {
            Session s = NewSession();
            s.SessionSteeringPaths.Add(new SteeringPathInputs("Inputs", s));
            string file = Temp(".vpsession");
            s.SaveSessionFile(file);

            string message;
            Assert.True(NewSession().LoadSessionFile(file, out message));
            // An inputs path with no inputs saves and loads with no message.
            Assert.Equal("", message);
        }

        [Fact]
        public void Tree_DrawsTheCheckedItemsAndKeepsThemWhenCheckBoxesToggle()
        {
            Session s = ExampleSession();
            using (Form form = new Form())
            {
                CustomTreeview tree = new CustomTreeview { CheckBoxes = true };
                form.Controls.Add(tree);
                // The control is created before InitialiseTreeview and before nodes are added.
                tree.CreateControl();
                tree.InitialiseTreeview();
                foreach (SteeringPathBase sp in s.SessionSteeringPaths)
                    tree.AddSteeringPathToTree(sp);
                // The second path node is unchecked, so only paths 0 and 2 are expected among the
                // drawn items.
                tree.Nodes[0].Nodes[1].Checked = false;
                tree.AddBackgroundStringsNode();
                // Adding the background strings node twice still yields one Background Strings
                // entry in the drawn list.
                tree.AddBackgroundStringsNode();
                // The temporary "picking" node is removed by RemoveTempSteeringPathNode below,
                // leaving the three path nodes.
                tree.Nodes[0].Nodes.Add(new TreeNode("picking"));

                Func<string> drawn = () => String.Join("|", tree.SelectItemsToDraw().Select(n => n.Text));
                string expected = s.SessionSteeringPaths[0].SteeringPathName + "|" + s.SessionSteeringPaths[2].SteeringPathName + "|Background Strings";
                Assert.Equal(expected, drawn());

                // Turning check boxes off and on keeps the checked states and the expanded root.
                tree.CheckBoxes = false;
                tree.CheckBoxes = true;
                Assert.Equal(expected, drawn());
                Assert.True(tree.Nodes[0].IsExpanded);

                tree.RemoveTempSteeringPathNode();
                Assert.Equal(3, tree.Nodes[0].Nodes.Count);

                tree.SetSelectedNode(s.SessionSteeringPaths[1].SteeringPathName);
                Assert.Equal(s.SessionSteeringPaths[1].SteeringPathName, tree.GetSelectedSteeringPathName());
                tree.SetSelectedNode("Background Strings");
                // A selected node that is not a steering path gives an empty name.
                Assert.Equal("", tree.GetSelectedSteeringPathName());
            }
        }
    }
}
