using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDANIA.Interop12D;

namespace GARDANIA.VPath
{
    public partial class FormMain
    {
        #region 12d Model

        /// <summary>
        /// Name of the 12d macro's config file in the 12d macro folder.
        /// </summary>
        private const string MacroConfigFileName12d = "VPath12d.config";

        /// <summary>
        /// A 12d start without a function to edit: a new steering path from a 12d string.
        /// </summary>
        private void LoadNewSreeringPath12d()
        {
            newPathFrom12dToolStripMenuItem_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// A 12d start in edit mode: the path of the 12d function named at start, with its 12d
        /// string fetched again (the points saved in the function are kept when the string is gone).
        /// </summary>
        private async Task LoadSteeringPathFunction12d()
        {
            SteeringPath12D sp = await Request12d("LoadSteeringPathFunction12d", () => vpSession.LoadFunction12d(vpSession.FunctionNameToLoadOnStart));
            if (sp == null)
                return;

            string fetchErrors = await Request12d("LoadSteeringPathFunction12d", () => vpSession.Fetch12dString(sp));
            vpSession.SessionSteeringPaths.Add(sp);
            ShowNewSteeringPath12d(sp, vpSession.RunVPathCore(sp));
            SetModifiedState(false);
            if (!string.IsNullOrEmpty(fetchErrors))
                StatusStripSetWarning("LoadSteeringPathFunction12d", fetchErrors);
        }

        /// <summary>
        /// Picks a 12d string for the 12d steering path shown in the property grid and reruns it.
        /// Returns the picked string's name, or "*" when the pick is cancelled or fails.
        /// </summary>
        private async Task<string> GetSelected12DStringPoints()
        {
            SteeringPath12D sp = customPropertyGridSteeringPath.SelectedObject as SteeringPath12D;
            if (sp == null)
                return "*";

            String12d picked = await Request12d("GetSelected12DStringPoints", () => SocketHolder.Socket.PickStringAsync());
            if (picked == null)
                return "*";

            try
            {
                vpSession.Apply12dString(sp, picked);
            }
            catch (InvalidOperationException x)
            {
                toolStripStatusLabel1.Text = x.Message;
                return "*";
            }

            SetModifiedState(true);
            string errors = vpSession.RunVPathCore(sp);
            toolStripStatusLabel1.Text = errors.Length == 0 ? sp.GetCurrentVehiclePositionInfo() : errors;
            return sp.SelectedName12d;
        }

        /// <summary>
        /// Sends the selected run steering path to 12d: its swept path model and, with "Create 12d
        /// Function", its 12d function.
        /// </summary>
        private async void Send12dModel()
        {
            SteeringPathBase sp = vpSession.GetSteeringPathByName(customTreeview1.GetSelectedSteeringPathName());
            if (sp == null || !sp.VPathHasBeenRun)
            {
                toolStripStatusLabel1.Text = "Select a steering path that has been run.";
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            string errors = await Request12d("Send12dModel", () => vpSession.Send12dSteeringPath(sp));
            Cursor.Current = Cursors.Default;
            if (errors == null)
                return;

            if (errors.Length > 0)
            {
                StatusStripSetError("Send12dModel", errors);
            }
            else
            {
                SteeringPath12D sp12d = sp as SteeringPath12D;
                toolStripStatusLabel1.Text = "12d model " + sp.ExportModelName + " created"
                    + (sp12d != null && sp12d.Create12dFunction ? ", 12d function " + sp12d.FunctionName12D + " created." : ".");
            }
        }

        /// <summary>
        /// Comments out (//) or restores the debug_print line of the 12d macro's config file in the
        /// 12d macro folder; the file is created when missing.
        /// </summary>
        private void UpdateMacroConfig(bool debugPrint)
        {
            string folder = vpSession.SessionSettings.MacroFolder12d;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;

            string fileSpec = Path.Combine(folder, MacroConfigFileName12d);
            List<string> lines = File.Exists(fileSpec) ? File.ReadAllLines(fileSpec).ToList() : new List<string>();
            string debugLine = (debugPrint ? "" : "//") + "debug_print";
            int index = lines.FindIndex(l => l.Trim().TrimStart('/').Trim() == "debug_print");
            if (index < 0)
                lines.Add(debugLine);
            else
                lines[index] = debugLine;
            File.WriteAllLines(fileSpec, lines);
        }

        /// <summary>
        /// New > Path from 12d: a new 12d steering path from a picked 12d string, run and drawn.
        /// </summary>
        private async void newPathFrom12dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ClearSelections();
            String12d picked = await Request12d("NewPathFrom12d", () => SocketHolder.Socket.PickStringAsync());
            if (picked == null)
                return;

            // The path is named after the string: letters, digits and single spaces.
            string baseName = string.Join(" ", Regex.Replace(picked.Name, @"[^a-zA-Z0-9]", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            SteeringPath12D sp = new SteeringPath12D(vpSession.GetSteeringPathName(baseName.Length > 0 ? baseName : "12d Path"), vpSession);
            try
            {
                vpSession.Apply12dString(sp, picked);
            }
            catch (InvalidOperationException x)
            {
                toolStripStatusLabel1.Text = x.Message;
                return;
            }

            // As for AutoCAD, the path joins the session even when it cannot run yet.
            vpSession.SessionSteeringPaths.Add(sp);
            ShowNewSteeringPath12d(sp, vpSession.RunVPathCore(sp));
        }

        /// <summary>
        /// Background > Elements from 12d (Region): the strings of a 12d region as background strings.
        /// </summary>
        private async void elementsFrom12dToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddBackgroundStrings12d(await Request12d("ElementsFrom12d", () => SocketHolder.Socket.GetRegionStringsAsync()));
        }

        /// <summary>
        /// Background > Elements from 12d (Pick): picked 12d strings as background strings.
        /// </summary>
        private async void elementsFrom12dMultiPickToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddBackgroundStrings12d(await Request12d("ElementsFrom12dMultiPick", () => SocketHolder.Socket.PickStringsAsync()));
        }

        /// <summary>
        /// Background > Pick Many Points (hidden): points picked in 12d as one background string.
        /// </summary>
        private async void pickManyPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<CGpoint2D> points = await Request12d("PickManyPoints", () => SocketHolder.Socket.PickPointsAsync());
            if (points == null || points.Count == 0)
                return;

            String12d s = new String12d { Model = "12d", Name = "Picked points" };
            s.Points.AddRange(points);
            AddBackgroundStrings12d(new List<String12d> { s });
        }

        /// <summary>
        /// Tree > Re-fetch all 12d steering paths: fetch each 12d string again and rerun.
        /// </summary>
        private async void refetchAll12dSteeringPathsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await Refetch12dSteeringPaths(vpSession.SessionSteeringPaths.OfType<SteeringPath12D>().ToList());
        }

        /// <summary>
        /// Tree > Re-fetch this 12d steering path: fetch the selected path's 12d string again and rerun.
        /// </summary>
        private async void refetchThis12dSteeringPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPath12D sp = vpSession.GetSteeringPathByName(customTreeview1.GetSelectedSteeringPathName()) as SteeringPath12D;
            if (sp == null)
            {
                toolStripStatusLabel1.Text = "Select a 12d steering path.";
                return;
            }
            await Refetch12dSteeringPaths(new List<SteeringPath12D> { sp });
        }

        /// <summary>
        /// Tree > Rename (Pick 12d Model): the selected path's export model becomes a model picked in 12d.
        /// </summary>
        private async void renamePick12dModelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = vpSession.GetSteeringPathByName(customTreeview1.GetSelectedSteeringPathName());
            if (sp == null)
            {
                toolStripStatusLabel1.Text = "Select a steering path.";
                return;
            }

            string model = await Request12d("RenamePick12dModel", () => SocketHolder.Socket.PickModelAsync());
            if (string.IsNullOrEmpty(model))
                return;

            sp.ExportModelName = model;
            SetModifiedState(true);
            customPropertyGridSteeringPath.Refresh();
            toolStripStatusLabel1.Text = "Export Model Name: " + model;
        }

        /// <summary>
        /// Fetches the paths' 12d strings again, reruns and redraws them. Paths whose string is gone
        /// keep their points; the reasons go to the error messages.
        /// </summary>
        private async Task Refetch12dSteeringPaths(List<SteeringPath12D> paths)
        {
            StringBuilder errors = new StringBuilder();
            foreach (SteeringPath12D sp in paths)
            {
                string fetchErrors = await Request12d("Refetch12d", () => vpSession.Fetch12dString(sp));
                if (fetchErrors == null)
                    return;

                string runErrors = fetchErrors.Length == 0 ? vpSession.RunVPathCore(sp) : fetchErrors;
                if (runErrors.Length > 0)
                    errors.AppendLine(sp.SteeringPathName + ": " + runErrors);
            }

            SetModifiedState(true);
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            customPropertyGridSteeringPath.Refresh();
            SteeringPath12D selected = vpSession.GetSteeringPathByName(customTreeview1.GetSelectedSteeringPathName()) as SteeringPath12D;
            if (selected != null && selected.VPathHasBeenRun)
                textBoxOutput.Text = selected.GetSteeringPathPointsText().ToString();

            if (errors.Length > 0)
                StatusStripSetError("Refetch12d", errors.ToString());
            else
                toolStripStatusLabel1.Text = paths.Count + " 12d steering path(s) fetched again.";
        }

        /// <summary>
        /// Adds a new 12d path to the tree, selects and draws it; errors is the run's result.
        /// </summary>
        private void ShowNewSteeringPath12d(SteeringPath12D sp, string errors)
        {
            drawBox1.SelectedShapes.Clear();
            SkipTreeviewSelectedEvents = true;
            customTreeview1.AddSteeringPathToTree(sp);
            customTreeview1.SetSelectedNode(sp.SteeringPathName);
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            SkipTreeviewSelectedEvents = false;
            SetModifiedState(true);

            if (errors.Length == 0)
            {
                toolStripButton12d.Enabled = true;
                toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                drawBox1.ZoomExtents();
            }
            else
            {
                toolStripStatusLabel1.Text = errors;
            }
            customPropertyGridSteeringPath.Refresh();
        }

        /// <summary>
        /// Background strings from 12d strings ("model->name", in the background string colour);
        /// a string fetched again replaces the one of the same name.
        /// </summary>
        private void AddBackgroundStrings12d(List<String12d> strings)
        {
            if (strings == null)
                return;
            if (strings.Count == 0)
            {
                toolStripStatusLabel1.Text = "No 12d strings.";
                return;
            }

            foreach (String12d s in strings)
            {
                InputString background = new InputString(s.Model + "->" + s.Name);
                background.Points.AddRange(s.Points.Select(p => new CGpoint2D(p.X, p.Y)));
                if (s.Closed && background.Points.Count > 0)
                    background.Points.Add(background.Points[0]);
                background.Colour = vpSession.SessionSettings.BackgroundStringColor;
                vpSession.BackGroundStrings.RemoveAll(b => b.Name == background.Name);
                vpSession.BackGroundStrings.Add(background);
                InputStrings[background.Name] = background;
            }

            SkipTreeviewSelectedEvents = true;
            customTreeview1.AddBackgroundStringsNode();
            customTreeview1.SetSelectedNode(CustomTreeview.BackgroundStringsNodeText);
            UpdateBackground();
            toolStripStatusLabel1.Text = strings.Count + " background string(s) from 12d.";
        }

        /// <summary>
        /// Runs a 12d request while the form is collapsed (12d has the user's attention). A failed
        /// request (12d not connected or not answering) is reported and gives default(T).
        /// </summary>
        private async Task<T> Request12d<T>(string requestName, Func<Task<T>> request)
        {
            StatusStripReset();
            if (!vpSession.IsIn12d)
            {
                toolStripStatusLabel1.Text = "12d Model is not connected.";
                return default(T);
            }

            windowState = this.WindowState;
            windowWidth = this.Width;
            windowHeight = this.Height;
            collapsed = true;
            this.WindowState = FormWindowState.Minimized;
            try
            {
                return await request();
            }
            catch (Exception x)
            {
                if (!(x is InvalidOperationException || x is IOException || x is System.Xml.XmlException))
                    throw;
                StatusStripSetError(requestName, x.Message);
                return default(T);
            }
            finally
            {
                collapsed = false;
                this.WindowState = windowState;
                if (windowState == FormWindowState.Normal)
                    this.Size = new Size(windowWidth, windowHeight);
            }
        }

        #endregion
    }
}
