/*
 * Tests the vehicle classes end to end: the standard XML file shipped beside the test assembly,
 * .dat and XML files written to temporary copies, conversion between the two, parsing, copying,
 * modified flags and undo, and the WinForms vehicle editor. TempCopy gives each test its own
 * uniquely named file, so tests can save and overwrite without touching the shipped file or each
 * other. Fingerprint reduces vehicles to comparable strings, and round trips are checked by
 * comparing fingerprint arrays from before and after. Editor tests run on a separate STA thread
 * through RunSta, and any failure there is rethrown on the test thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GARDANIA.VPath.Vehicles;
using GARDANIA.Win.Drawing;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// The editor's vehicle classes: vehicle files in each form, parsing, copying, modified flags
    /// and the vehicle editor.
    /// </summary>
    public class VehicleTests
    {
        /// <summary>
        /// A custom .dat file as the program writes it: CRLF lines, unit lines over 80 characters
        /// wrapped with the 13-space indent.
        /// </summary>
        const string CustomDat =
            "* Custom vehicles file\r\n\r\n" +
            "MY-BDOUBLE\r\n" +
            "VEHICLE/IDENT B-double 26m test\r\n" +
            "VEHICLE/TYPE 3 0.95 0.3 42\r\n" +
            "VEHICLE/UNIT 1.45 1.25 1.25 6.1 4.75 3.65 1.35 0 0 250000 250000 0 0 8200 8200 0\r\n" +
            "             0 70\r\n" +
            "VEHICLE/UNIT 1.2 1.25 1.25 9.8 8.3 7.2 1.35 1.35 0 250000 250000 250000 0 6500\r\n" +
            "             6500 6500 0 70\r\n" +
            "VEHICLE/UNIT 1.2 1.25 1.25 11.2 0 8.6 1.35 1.35 0 250000 250000 250000 0 6500 6500 6500 0 70\r\n" +
            "END-OF-VEHICLES\r\n";

        static string StandardFile
        {
            // Resolved against the test output directory, so the shipped file must be copied
            // there; a missing path makes LoadFromFileXML throw FileNotFoundException.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"); }
        }

        static string TempCopy(string text, string ext)
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call yields a new name
            // and parallel tests cannot write to the same file.
            string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            File.WriteAllText(f, text);
            return f;
        }

        /// <summary>
        /// Everything a vehicle file holds, as one string per vehicle.
        /// </summary>
        static string[] Fingerprint(IEnumerable<Vehicle> vehicles)
        {
            // Each string joins name, description, DKP, DT, MSA and, per unit, its runtime type
            // name, stack-format text and alternate XML. Category is left out, so a plain and a
            // custom collection loaded from the same file compare equal even though only the
            // custom one sets "Custom".
            return vehicles.Select(v => string.Join("|", new[] { v.Name, v.Description, v.DKP.ToString(), v.DT.ToString(), v.MSA.ToString() }
                .Concat(v.Units.Select(u => u.GetType().Name + " " + u.GetStackFormatText() + u.ToXMLElementAlt().ToString())))).ToArray();
        }

        #region Files

        [Fact]
        public void StandardFile_ShipsThreeVehiclesWithPlausibleLengths()
        {
            var std = new VehicleCollection();
            std.LoadFromFileXML(StandardFile);

            // The expected counts line up with the names in order: semi 2 units, rigid 1, B-double
            // 3.
            Assert.Equal(new[] { 2, 1, 3 }, new[] { "DESIGN-SEMI", "DESIGN-RIGID", "DESIGN-BDOUBLE" }.Select(n => std.Find(n).Units.Count));
            Assert.All(std, v => Assert.IsType<PrimeMoverUnit>(v.Units[0]));
            // IsType checks the exact type, so no trailing unit may be a PrimeMoverUnit or any
            // other subclass.
            Assert.All(std.SelectMany(v => v.Units.Skip(1)), u => Assert.IsType<Unit>(u));
            // Every tyre attribute is present, so nothing is marked modified on loading.
            Assert.DoesNotContain(std.SelectMany(v => v.Units), u => u.IsModified);
            // FO 1.4 + LT 3.9 + trailer LR 13.6.
            Assert.Equal(18.9f, std.Find("DESIGN-SEMI").GetVehicleLength(), 3);
            // 18.9 rounds to 19.
            Assert.Equal(19, std.Find("DESIGN-SEMI").GetRoundedLength());
            // Middle unit adds LT, last unit the larger of LT and LR: 1.45 + 4.75 + 8.3 + 11.5.
            Assert.Equal(26f, std.Find("DESIGN-BDOUBLE").GetVehicleLength(), 3);
        }

        [Fact]
        public void DatFiles_LoadAndCustomSaveToFileReloadsEqual()
        {
            var std = new VehicleCollection();
            std.LoadFromFile(TempCopy(CustomDat, ".dat"));
            // One vehicle with three units: the indented continuation lines are joined to the unit
            // line above them rather than read as further units.
            Assert.Equal(new[] { 3 }, std.Select(v => v.Units.Count));
            Assert.Null(std[0].Category);

            var custom = new CustomVehicleCollection();
            custom.LoadFromFile(TempCopy(CustomDat, ".dat"));
            Assert.Equal("Custom", custom[0].Category);
            // Units[1] is the middle unit, whose line is wrapped in the file.
            Assert.Equal(250000f, custom[0].Units[1].TS3);
            Assert.Equal(Fingerprint(std), Fingerprint(custom));

            // The same file with LF line ends: the wrapped unit lines are joined as well.
            var lf = new VehicleCollection();
            // Replacing CRLF with LF checks that wrapping is recognised with either line end, for
            // the plain and the custom collection.
            lf.LoadFromFile(TempCopy(CustomDat.Replace("\r\n", "\n"), ".dat"));
            Assert.Equal(Fingerprint(std), Fingerprint(lf));
            var customLf = new CustomVehicleCollection();
            customLf.LoadFromFile(TempCopy(CustomDat.Replace("\r\n", "\n"), ".dat"));
            Assert.Equal(Fingerprint(custom), Fingerprint(customLf));

            // A single unit edit is enough to mark the whole collection modified; SaveToFile
            // writes back to FileSpec, the temporary copy, and clears the flag.
            custom[0].Units[2].LA = 8.75f;
            Assert.True(custom.IsModified);
            custom.SaveToFile();
            Assert.False(custom.IsModified);

            var reloaded = new CustomVehicleCollection();
            reloaded.LoadFromFile(custom.FileSpec);
            Assert.Equal(Fingerprint(custom), Fingerprint(reloaded));
        }

        [Fact]
        public void Convert_DatFileGivesTheXmlFileAndAnXmlFileGivesNoVehicles()
        {
            // As Tools > Convert Vehicles File does: LoadFromFile, then ExportToXML.
            var dat = new VehicleCollection();
            dat.LoadFromFile(TempCopy(CustomDat, ".dat"));
            string xml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            dat.ExportToXML(xml);
            var converted = new VehicleCollection();
            converted.LoadFromFileXML(xml);
            Assert.Equal(Fingerprint(dat), Fingerprint(converted));

            var fromXml = new VehicleCollection();
            // LoadFromFile reads .dat text only; given the XML file it finds no vehicles and
            // returns an empty collection instead of throwing.
            fromXml.LoadFromFile(StandardFile);
            Assert.Empty(fromXml);
        }

        [Fact]
        public void CustomXml_LoadFromFileXAndSaveToFileXMLReloadEqual()
        {
            var custom = new CustomVehicleCollection();
            // Unlike .dat loading, LoadFromFileX takes each vehicle's category from the file.
            custom.LoadFromFileX(TempCopy(File.ReadAllText(StandardFile), ".xml"));
            Assert.Equal(3, custom.Count);
            Assert.Equal("Semi-trailers", custom.Find("DESIGN-SEMI").Category);

            // Setting DKP on the vehicle reaches its prime mover: after saving, the reloaded
            // PrimeMoverUnit holds 0.95.
            custom.Find("DESIGN-SEMI").DKP = 0.95f;
            // A vehicle without a category is saved as "Uncategorised".
            custom.Find("DESIGN-RIGID").Category = null;
            // A null category is written out as "Uncategorised", and reloading keeps that text as
            // the category.
            Assert.Equal("Uncategorised", (string)custom.ExportXElement("DESIGN-RIGID").Attribute("Category"));
            Assert.True(custom.IsModified);
            custom.SaveToFileXML();
            Assert.False(custom.IsModified);

            var reloaded = new CustomVehicleCollection();
            reloaded.LoadFromFileX(custom.FileSpec);
            Assert.Equal(Fingerprint(custom), Fingerprint(reloaded));
            Assert.Equal(0.95f, reloaded.Find("DESIGN-SEMI").Units.OfType<PrimeMoverUnit>().Single().DKP);
            Assert.Equal("Uncategorised", reloaded.Find("DESIGN-RIGID").Category);

            // With every vehicle removed the file is saved without vehicles.
            reloaded.Clear();
            // Saving an empty collection still writes a valid file, which reloads as empty.
            reloaded.SaveToFileXML();
            reloaded.LoadFromFileX(reloaded.FileSpec);
            Assert.Empty(reloaded);
        }

        [Fact]
        public void MissingFiles_ThrowFileNotFound()
        {
            string missing = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N") + ".xml");

            Assert.Throws<FileNotFoundException>(() => new VehicleCollection().LoadFromFileXML(missing));
        }

        #endregion

        #region Parsing

        [Fact]
        public void Parse_CollapsesSpacingAndCarriageReturns()
        {
            // Doubled spaces, a tab and CRLF line ends all appear here; the assertions show they
            // are collapsed to single separators.
            Vehicle v = Vehicle.Parse("SU-TRUCK\r\nVEHICLE/IDENT  Single unit truck\r\nVEHICLE/TYPE 1  0.9\t0.3 38\r\n" +
                                      "VEHICLE/UNIT 1.5  1.25 1.25 9.7 0 6.4 1.3 0 0 4000 4000 0 0 8500 8500 0 0 0\r\n");

            Assert.Equal("SU-TRUCK", v.Name);
            Assert.Equal("Single unit truck", v.Description);
            Assert.Equal(new[] { 0.9f, 0.3f, 38f }, new[] { v.DKP, v.DT, v.MSA });
            Assert.IsType<PrimeMoverUnit>(Assert.Single(v.Units));
            Assert.Equal(6.4f, v.Units[0].LA);
            Assert.Equal(1, v.Units[0].FTC);
            // Empty text gives null, and so does a type 0 line with no unit lines.
            Assert.Null(Vehicle.Parse(""));
            Assert.Null(Vehicle.Parse("X\nVEHICLE/TYPE 0 1 1 1\n"));
            // CustomVehicle.Parse assigns the "Custom" category, where Vehicle.Parse leaves it
            // null.
            Assert.Equal("Custom", CustomVehicle.Parse("X\nVEHICLE/TYPE 1 1 1 1\nVEHICLE/UNIT 1.5 1.25 1.25 9.7 0 6.4 1.3 0 0 4000 4000 0 0 8500 8500 0 0 0\n").Category);
        }

        [Fact]
        public void ParseXML_ReadsUnitsAndMarksMissingTyreDataModified()
        {
            // Uses the first vehicle of the standard file, with its category and the ATC1
            // attribute on the last unit's LA element removed.
            XElement el = XDocument.Load(StandardFile).Descendants("Vehicle").First();
            el.Attribute("Category").Remove();
            el.Elements("unit").Last().Element("LA").Attribute("ATC1").Remove();

            Vehicle v = Vehicle.ParseXML(el);
            Assert.Null(v.Category);
            // Only the unit that lost an attribute is marked modified; the missing ATC1 is filled
            // with 2.
            Assert.Equal(new[] { false, true }, v.Units.Select(u => u.IsModified));
            Assert.Equal(2, v.Units[1].ATC1);

            CustomVehicle c = CustomVehicle.ParseX(el);
            Assert.Equal("Custom", c.Category);
            // CustomVehicle.ParseX takes on the unit's modified flag, so the vehicle counts as
            // unsaved.
            Assert.True(c.IsModified);
            // A Vehicle element without content gives null.
            Assert.Null(Vehicle.ParseXML(new XElement("Vehicle")));

            // Numbers are read and written with "." whatever the culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator, so "0.300" shows output uses "." and
                // three decimals regardless of culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                v = Vehicle.ParseXML(el);
                Assert.Equal("0.300", (string)v.Units[0].ToXMLElementAlt().Element("FO").Attribute("FTW"));
            }
            finally
            {
                // Restored in finally so later code on this thread does not run under the German
                // culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Values read while de-DE was current must still be 1.4 and 3.4, not misread with the
            // comma rule.
            Assert.Equal(new[] { 1.4f, 3.4f }, new[] { v.Units[0].FO, v.Units[0].LA });
            Assert.Equal(0.3, v.Units[0].FTW);
        }

        #endregion

        #region Copy and modified flags

        [Fact]
        public void Copy_GivesUniqueNameAndSeparateUnits()
        {
            var std = new VehicleCollection();
            std.LoadFromFileXML(StandardFile);
            Vehicle semi = std.Find("DESIGN-SEMI");

            // Copy(false) makes a new unique name on each call, so two copies differ from the
            // source and from each other; Copy(true) keeps the name.
            CustomVehicle a = semi.Copy(false), b = semi.Copy(false), same = semi.Copy(true);

            Assert.Equal(3, new[] { semi.Name, a.Name, b.Name }.Distinct().Count());
            Assert.Equal(semi.Name, same.Name);
            // Dropping the name prefix from each fingerprint shows the copy carries every other
            // value unchanged.
            Assert.Equal(Fingerprint(new[] { semi }).Single().Substring(semi.Name.Length), Fingerprint(new[] { a }).Single().Substring(a.Name.Length));
            Assert.IsType<PrimeMoverUnit>(a.Units[0]);
            Assert.DoesNotContain(a.Units, u => semi.Units.Contains(u));
            // Each copied unit points back to the copy, not the source vehicle.
            Assert.All(a.Units, u => Assert.Same(a, u.Vehicle));
            // A copy is unsaved until the file is written.
            Assert.True(a.IsModified);
            // A fresh copy starts modified; ResetModifiedFlags clears it, and a later unit edit
            // sets it again.
            a.ResetModifiedFlags();
            Assert.False(a.IsModified);
            a.Units[1].FO = 1.1f;
            // The source unit keeps its FO of 1, so the copy's units share no state with the
            // source.
            Assert.Equal(1f, semi.Units[1].FO);
            Assert.True(a.IsModified);
        }

        [Fact]
        public void PrimeMover_EditsVehicleFrontAxleAndUndoRestoresIt()
        {
            // A vehicle parsed from text starts unmodified.
            CustomVehicle v = CustomVehicle.Parse("V\nVEHICLE/TYPE 1 0.9 0.3 38\nVEHICLE/UNIT 1.5 1.25 1.25 9.7 0 6.4 1.3 0 0 4000 4000 0 0 8500 8500 0 0 0\n");
            var pm = (PrimeMoverUnit)v.Units[0];
            Assert.False(v.IsModified);
            // Set before the recorded edits; it survives both undos below.
            pm.ATC1 = 4;

            // DKP edited on the prime mover writes through to the vehicle.
            pm.DKP = 1.05f;
            pm.FO = 1.6f;
            Assert.Equal(1.05f, v.DKP);
            Assert.True(v.IsModified);
            // Stack-format text has 21 space-separated fields.
            Assert.Equal(21, pm.GetStackFormatText().Split(' ').Length);

            // Each UndoEdit reverts the latest edit only: the first restores FO to 1.5 and leaves
            // DKP at 1.05, the second restores DKP to 0.9. With both undone the vehicle reads
            // unmodified, although ATC1 still holds 4.
            pm.UndoEdit();
            Assert.Equal(1.5f, pm.FO);
            Assert.Equal(1.05f, v.DKP);
            pm.UndoEdit();
            Assert.Equal(0.9f, v.DKP);
            Assert.False(v.IsModified);
            // Undo leaves the tyre details as the user set them.
            Assert.Equal(4, pm.ATC1);

            // Vehicle-level edits count too.
            v.Description = "Renamed";
            // Changing the description alone marks the vehicle modified.
            Assert.True(v.IsModified);
        }

        #endregion

        #region Editor

        /// <summary>
        /// WinForms controls and the clipboard need a single-threaded apartment, which the test
        /// runner's thread may not provide. The exception is caught on that thread and rethrown
        /// after Join, so it fails the test.
        /// </summary>
        static void RunSta(Action action)
        {
            Exception error = null;
            var t = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null) throw new Exception("Editor failed", error);
        }

        [Fact]
        public void Editor_OpensOnVehiclesAndShowsSelectedUnit()
        {
            var std = new VehicleCollection();
            std.LoadFromFileXML(StandardFile);
            var custom = new CustomVehicleCollection();
            // Renaming DESIGN- to MY- keeps custom names apart from the standard ones; custom[0]
            // becomes MY-SEMI, the name passed as in use.
            custom.LoadFromFileX(TempCopy(File.ReadAllText(StandardFile).Replace("DESIGN-", "MY-"), ".xml"));
            // The third custom vehicle is emptied for the Copy as Text check below.
            custom[2].Units.Clear();

            RunSta(() =>
            {
                using (var form = new VehicleEditorForm(std, custom, Path.GetTempPath(), new List<string> { "MY-SEMI" }))
                {
                    form.Show();
                    // DoEvents runs pending messages, so the tree is built and later selections
                    // update the grid and drawing.
                    Application.DoEvents();
                    var tree = (TreeView)form.Controls.Find("treeView1", true).Single();
                    var grid = (PropertyGrid)form.Controls.Find("rPropertyGrid1", true).Single();
                    var unitBox = (DrawBox)form.Controls.Find("drawBoxUnit", true).Single();

                    TreeNode stdNode = tree.Nodes[0].Nodes[0], customNode = tree.Nodes[0].Nodes[1];
                    Assert.Equal(new[] { "Standard Vehicles", "Custom Vehicles" }, new[] { stdNode.Text, customNode.Text });
                    Assert.Equal(3, stdNode.Nodes.Count);
                    Assert.Equal(3, customNode.Nodes.Count);

                    // A custom vehicle in use: its name becomes read-only in the grid.
                    tree.SelectedNode = customNode.Nodes[0];
                    // Read-only is checked through TypeDescriptor on the type, so the editor
                    // changes type-level metadata per selection: set for the in-use MY-SEMI,
                    // cleared again for custom[1].
                    Application.DoEvents();
                    Assert.Same(custom[0], grid.SelectedObject);
                    Assert.True(TypeDescriptor.GetProperties(typeof(CustomVehicle))["Name"].IsReadOnly);
                    tree.SelectedNode = customNode.Nodes[1];
                    Application.DoEvents();
                    Assert.False(TypeDescriptor.GetProperties(typeof(CustomVehicle))["Name"].IsReadOnly);

                    // A unit: grid and unit drawing with its dimensions.
                    tree.SelectedNode = stdNode.Nodes[2].Nodes[1];
                    // Selecting the second unit of the third standard vehicle puts that unit in
                    // the grid and gives the unit drawing an LA dimension equal to its LA.
                    Application.DoEvents();
                    Assert.Same(std[2].Units[1], grid.SelectedObject);
                    Assert.NotNull(unitBox.DrawingDimensions["LA"]);
                    Assert.Equal(std[2].Units[1].LA, unitBox.DrawingDimensions["LA"].Value, 3);

                    // Copy as Text on a custom vehicle without units.
                    tree.SelectedNode = customNode.Nodes[2];
                    customNode.Nodes[2].ContextMenuStrip.Items["menuItemVehAsText"].PerformClick();
                    // With no units, the text reports a unit count of 0.
                    Assert.Contains("Units:     0", Clipboard.GetText());

                    // A new tree label renames a vehicle not in use, and Save is offered.
                    typeof(TreeView).GetMethod("OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new NodeLabelEditEventArgs(customNode.Nodes[1], "MY-RENAMED") });
                    Assert.Equal("MY-RENAMED", custom[1].Name);
                    ToolStripItem save = ((ToolStrip)form.Controls.Find("toolStripVehicleBrowser", true).Single()).Items["btnSave"];
                    Assert.True(save.Enabled);

                    // Message boxes are answered Yes or OK, so closing saves the changes.
                    var answer = new System.Windows.Forms.Timer { Interval = 100 };
                    // Every 100 ms on this thread's message loop, the timer clicks any Yes or OK
                    // button on open forms other than the editor, answering the prompts raised by
                    // Save and Close.
                    answer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).SelectMany(f => f.Controls.OfType<Button>())
                        .Where(b => b.Text == "Yes" || b.Text == "OK").ToList().ForEach(b => b.PerformClick());
                    answer.Start();

                    // A save that fails keeps Save offered, and closing with Yes to saving keeps the
                    // form open.
                    File.Delete(custom.FileSpec);
                    // A directory at the file's path makes the save fail: Save stays enabled, and
                    // the first Close answered Yes to saving leaves the form visible.
                    Directory.CreateDirectory(custom.FileSpec);
                    save.PerformClick();
                    Assert.True(save.Enabled);
                    form.Close();
                    Assert.True(form.Visible);
                    // With the directory gone the save can succeed, so the second Close closes the
                    // form before the using block disposes it.
                    Directory.Delete(custom.FileSpec);
                    form.Close();
                }
            });
        }

        #endregion
    }
}
