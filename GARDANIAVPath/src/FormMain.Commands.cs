using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GARDANIA.VPath.Vehicles;
using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;

namespace GARDANIA.VPath
{
    public partial class FormMain
    {
        #region Session file methods

        /// <summary>
        /// Records whether the session has unsaved changes and shows the session file name in the
        /// title, with a trailing "*" while it is modified.
        /// </summary>
        private void SetModifiedState(bool isModified)
        {
            SessionIsModified = isModified;
            this.Text = WindowTitle + Path.GetFileName(vpSession.SessionSettings.CurrentSessionFileSpec) + (isModified ? " *" : "");
        }

        /// <summary>
        /// Loads a session file through Session.LoadSessionFile and rebuilds the tree, the
        /// background image and the drawing from the loaded session. The file read becomes the
        /// session's file and joins the recent files. A file that cannot be read is reported; the
        /// session, left as it was, becomes "Untitled" so that a save does not write over that
        /// file. isModified is true when the load reported changes (for example a path that no
        /// longer runs as it was saved).
        /// </summary>
        private void LoadSessionFile(string fileSpec, out bool isModified)
        {
            isModified = false;
            ClearSelections();

            string message;
            Cursor.Current = Cursors.WaitCursor;
            bool loaded = vpSession.LoadSessionFile(fileSpec, out message);
            Cursor.Current = Cursors.Default;

            // The file holds the spec it was saved under; the file just read is the session's
            // file now (the example file, for one, is copied before it is read).
            vpSession.SessionSettings.CurrentSessionFileSpec = loaded ? fileSpec : "Untitled";

            RebuildTreeFromSession();
            textBoxOutput.Text = "";
            drawBox1.ZoomExtents();

            if (loaded)
            {
                AddToMruMenu(fileSpec, true);
                if (!String.IsNullOrEmpty(message))
                {
                    isModified = true;
                    StatusStripSetWarning("LoadSessionFile", message);
                }
                else
                {
                    toolStripStatusLabel1.Text = "Session loaded: " + fileSpec;
                }
            }
            else
            {
                FlexibleMessageBox.Show(this, "The session file could not be loaded:" + Environment.NewLine + fileSpec + Environment.NewLine + message,
                                        "VPath - open session file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the tree from the session: a node per steering path (checked as it was saved), the
        /// background strings node when there are strings, and the background image (also put on
        /// the board) when its file exists. The root node is selected and the board redrawn.
        /// </summary>
        private void RebuildTreeFromSession()
        {
            SkipTreeviewSelectedEvents = true;
            customTreeview1.InitialiseTreeview();
            foreach (SteeringPathBase sp in vpSession.SessionSteeringPaths)
            {
                // A path saved unchecked comes back unchecked (adding it checks its node).
                bool isChecked = sp.IsCheckedInTree;
                customTreeview1.AddSteeringPathToTree(sp);
                if (!isChecked)
                {
                    customTreeview1.Nodes[0].Nodes[customTreeview1.Nodes[0].Nodes.Count - 1].Checked = false;
                }
            }
            if (vpSession.BackGroundStrings.Count > 0)
            {
                customTreeview1.AddBackgroundStringsNode();
            }

            drawBox1.BackgroundImage = null;
            SessionBackgroundImage sessionImage = vpSession.SessionBackgroundImage;
            if (sessionImage != null && File.Exists(sessionImage.ImageFileSpec))
            {
                drawBox1.BackgroundImage = new GARDANIA.Win.Drawing.BackgroundImage(sessionImage.ImageFileSpec);
                drawBox1.BackgroundImage.Location = new PointF(Convert.ToSingle(sessionImage.Origin.X), Convert.ToSingle(sessionImage.Origin.Y));
                drawBox1.BackgroundImage.RelativeScale = Convert.ToSingle(sessionImage.ImageScale);
                drawBox1.BackgroundImage.Visible = sessionImage.Visible;

                TreeNode imageNode = new TreeNode(CustomTreeview.BackgroundImageNodeText);
                imageNode.Name = CustomTreeview.BackgroundImageNodeText;
                customTreeview1.Nodes.Add(imageNode);
                imageNode.Checked = sessionImage.Visible;
            }

            customTreeview1.SelectedNode = customTreeview1.Nodes[0];
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            SkipTreeviewSelectedEvents = false;
        }

        /// <summary>
        /// Saves the session to its current file. Returns false, after a message, when the file
        /// cannot be written.
        /// </summary>
        private bool SaveExistingSessionFile()
        {
            string fileSpec = vpSession.SessionSettings.CurrentSessionFileSpec;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                vpSession.SaveSessionFile(fileSpec);
                Cursor.Current = Cursors.Default;
            }
            catch (Exception erx)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(this, "An error occurred saving session file:" + Environment.NewLine + erx.Message, "VPath - save session file",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            AddToMruMenu(fileSpec, true);
            SetModifiedState(false);
            return true;
        }

        /// <summary>
        /// Asks for a new session file name and saves the session there. Returns false when the
        /// user cancels or the save fails; the session then keeps its previous file name.
        /// </summary>
        private bool SaveAsNewSessionFile()
        {
            string previousFileSpec = vpSession.SessionSettings.CurrentSessionFileSpec;

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "VPath Session|*.vpsession";
            dialog.Title = "Save VPath session file as";
            dialog.InitialDirectory = vpSession.IsIn12d ? vpSession.SessionSettings.ProjectFolder12d : vpSession.SessionSettings.UserDataFolderSpec;
            if (previousFileSpec != "Untitled")
            {
                dialog.FileName = Path.GetFileName(previousFileSpec);
            }

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            vpSession.SessionSettings.CurrentSessionFileSpec = dialog.FileName;
            if (SaveExistingSessionFile())
            {
                // As for Open: outside 12d the chosen folder becomes the user data folder.
                if (!vpSession.IsIn12d)
                {
                    vpSession.SessionSettings.UserDataFolderSpec = Path.GetDirectoryName(dialog.FileName);
                }
                return true;
            }

            vpSession.SessionSettings.CurrentSessionFileSpec = previousFileSpec;
            return false;
        }

        /// <summary>
        /// Puts the file at the top of the Recent Files menu (an entry for the same file moves up),
        /// keeping at most MaxMruCount entries. With updateSettings the stored MRU list changes
        /// the same way; it is saved when the program closes.
        /// </summary>
        private void AddToMruMenu(string fileSpec, bool updateSettings)
        {
            ToolStripItemCollection items = recentFilesToolStripMenuItem.DropDownItems;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (String.Equals(items[i].Tag as string, fileSpec, StringComparison.OrdinalIgnoreCase))
                {
                    items.RemoveAt(i);
                }
            }

            ToolStripMenuItem item = new ToolStripMenuItem(fileSpec);
            item.Tag = fileSpec;
            item.Click += new System.EventHandler(this.CommandRecentFiles_Click);
            items.Insert(0, item);

            while (items.Count > MaxMruCount)
            {
                items.RemoveAt(items.Count - 1);
            }
            recentFilesToolStripMenuItem.Enabled = true;

            if (updateSettings)
            {
                System.Collections.Specialized.StringCollection mru = GARDANIA.VPath.Properties.Settings.Default.MRU;
                for (int i = mru.Count - 1; i >= 0; i--)
                {
                    if (String.Equals(mru[i], fileSpec, StringComparison.OrdinalIgnoreCase))
                    {
                        mru.RemoveAt(i);
                    }
                }
                mru.Insert(0, fileSpec);
                while (mru.Count > MaxMruCount)
                {
                    mru.RemoveAt(mru.Count - 1);
                }
                // Assigned back so the list changed in place counts as a changed setting.
                GARDANIA.VPath.Properties.Settings.Default.MRU = mru;
            }
        }

        /// <summary>
        /// Writes the session settings back to the user's application settings, the inverse of
        /// SessionSettings.LoadUserSettings, with the options. The caller saves them.
        /// </summary>
        private void SaveUserSettings()
        {
            SessionSettings settings = vpSession.SessionSettings;
            GARDANIA.VPath.Properties.Settings userSettings = GARDANIA.VPath.Properties.Settings.Default;

            userSettings.Options = settings.VPoptions;

            userSettings.DefaultVehicleName = settings.DefaultVehicleName;
            userSettings.DefaultCoeff = settings.DefaultCoeffFriction;
            userSettings.DefaultSideOfPath = settings.DefaultSideOfPath;
            userSettings.DefaultCreateEnvelope = settings.DefaultOutputEnvelope;
            userSettings.DefaultEvelopeOffset = settings.DefaultEnvelopeOffset;
            userSettings.DefaultIPcurveRadius = settings.DefaultIPcurveRadius;
            userSettings.DefaultMinimumRadiusCheckValue = settings.DefaultMinimumRadiusCheckValue;
            userSettings.DefaultCentreVehicleOutline = settings.DefaultCentreVehicleOutline;
            userSettings.DefaultEnableSteeringInputs = settings.DefaultEnableSteeringInputs;

            // 12d
            userSettings.DefaultsweptPathStringsToOutput = settings.DefaultSweptPathStringsToOutput;
            userSettings.MacroDebugPrint = settings.MacroDebugPrint;
            userSettings.DeleteWorkFiles12d = settings.DeleteWorkFiles12d;
            userSettings.BackgroundStringColor = settings.BackgroundStringColor;
            userSettings.UserDataFolder = settings.UserDataFolderSpec;
            userSettings.MappingFile12d = settings.UserVPathMappingFileSpec;
            userSettings.ShowPreviewIn12d = settings.ShowPreviewWindow;
        }

        #endregion

        #region Edit state and selection

        /// <summary>
        /// While a shape is edited on the board (or a new one picked) the Accept button shows and
        /// the tree and the main toolbar are disabled, so the edited path stays selected.
        /// </summary>
        private void InEditMode(bool isEditing)
        {
            toolStripButtonAccept.Visible = isEditing;
            customTreeview1.Enabled = !isEditing;
            toolStripMain.Enabled = !isEditing;
        }

        /// <summary>
        /// Leaves any edit on the board and clears the selected shapes and grips.
        /// </summary>
        private void ClearSelections()
        {
            if (SplineIsSelected || IPcurvesExIsSelected || addingSpline || addingIPcurvesEx || TurnAngleSelected || SegmentsSelected)
            {
                ExitEditMode();
            }
            drawBox1.SelectedShapes.Clear();
            drawBox1.SelectionPoints.Clear();
            drawBox1.Invalidate();
        }

        /// <summary>
        /// Shows what belongs to the node: a steering path in the grid with its points in the
        /// output window, the background image, or the session settings (root and background
        /// strings); and enables the toolbar buttons that apply to it. The board is redrawn so the
        /// selection shows.
        /// </summary>
        private void SetActiveOptions(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            SteeringPathBase sp = node.Tag as SteeringPathBase;
            if (sp != null)
            {
                sp.Set12dPropertiesVisible(vpSession.IsIn12d);
                // The drape tin and vehicle height show only with a 3D envelope.
                if (vpSession.IsIn12d) sp.Set3DenvelopePropertiesVisible(sp.Create3Denvelope);
                customPropertyGridSteeringPath.SelectedObject = sp;
                textBoxOutput.Text = sp.VPathHasBeenRun ? sp.GetSteeringPathPointsText().ToString() : "";
                toolStripButton12d.Enabled = sp.VPathHasBeenRun;
                toolStripButtonDelete1.Enabled = true;
            }
            else if (node.Text == CustomTreeview.BackgroundImageNodeText)
            {
                customPropertyGridSteeringPath.SelectedObject = vpSession.SessionBackgroundImage;
                toolStripButton12d.Enabled = false;
                toolStripButtonDelete1.Enabled = true;
            }
            else
            {
                vpSession.SessionSettings.Set12dPropertiesVisible(vpSession.IsIn12d);
                customPropertyGridSteeringPath.SelectedObject = vpSession.SessionSettings;
                toolStripButton12d.Enabled = false;
                toolStripButtonDelete1.Enabled = node.Text == CustomTreeview.BackgroundStringsNodeText;
            }

            if (!SkipTreeviewSelectedEvents)
            {
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            }
        }

        /// <summary>
        /// Selects the selected path in the drawing: it is drawn highlighted and on top of the
        /// others. Selecting it again clears the selection.
        /// </summary>
        private void SelectSteeringPathInDrawing()
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null)
            {
                return;
            }
            bool select = !sp.DrawOnTop;
            foreach (SteeringPathBase path in vpSession.SessionSteeringPaths)
            {
                path.DrawOnTop = false;
            }
            sp.DrawOnTop = select;
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
        }

        /// <summary>
        /// Toggles the check box of the selected node (not the root); AfterCheck redraws.
        /// </summary>
        private void ToggleChecked()
        {
            TreeNode node = customTreeview1.SelectedNode;
            if (node != null && node.Text != CustomTreeview.SteeringPathsNodeText)
            {
                node.Checked = !node.Checked;
            }
        }

        /// <summary>
        /// Black or white, whichever reads better on the colour (YIQ brightness).
        /// </summary>
        private Color GetContrastYIQ(Color colour)
        {
            int yiq = ((colour.R * 299) + (colour.G * 587) + (colour.B * 114)) / 1000;
            return (yiq >= 128) ? Color.Black : Color.White;
        }

        #endregion

        #region Steering path runs

        /// <summary>
        /// The steering path of the selected tree node, or null.
        /// </summary>
        private SteeringPathBase GetSelectedSteeringPath()
        {
            return vpSession.GetSteeringPathByName(customTreeview1.GetSelectedSteeringPathName());
        }

        /// <summary>
        /// Runs the path when it can run: a steering-input path regenerates its strings from its
        /// inputs, every other path processes its geometry and goes through the core. Returns ""
        /// or the reason it did not run.
        /// </summary>
        private string RunSteeringPath(SteeringPathBase sp)
        {
            string errorText = sp.CanRunVPathCore();
            if (errorText.Length == 0)
            {
                Cursor.Current = Cursors.WaitCursor;
                if (sp is SteeringPathInputs)
                {
                    SteeringPathInputs spi = (SteeringPathInputs)sp;
                    spi.SetSartPoint();
                    spi.GenerateVPStringsFromSteeringInputs();
                }
                else
                {
                    sp.ProcessAlignmentGeometry();
                    errorText = vpSession.RunVPathCore(sp);
                }
                Cursor.Current = Cursors.Default;
            }
            return errorText;
        }

        /// <summary>
        /// Redraws after a run and shows its result: the vehicle position in the status line and
        /// the path's points in the output window, or the error text.
        /// </summary>
        private void ShowSteeringPathRun(SteeringPathBase sp, string errorText)
        {
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            if (errorText.Length == 0)
            {
                toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
            }
            else
            {
                toolStripStatusLabel1.Text = errorText;
            }
            customPropertyGridSteeringPath.Refresh();
        }

        /// <summary>
        /// Reruns the path after an edit of its vehicle or of how the vehicle runs on it.
        /// </summary>
        private void AfterVehicleChangeEdit(SteeringPathBase sp)
        {
            ShowSteeringPathRun(sp, RunSteeringPath(sp));
        }

        /// <summary>
        /// Reads a steering inputs file (lines of count, step length and steering angle in degrees)
        /// through the core.
        /// </summary>
        private IList<SteeringInput> LoadSteeringInputsFromFile(string fileSpec)
        {
            SteeringPath steeringPath = new SteeringPath();
            steeringPath.Load_SteeringInputs(fileSpec);
            return steeringPath.SteeringInputs;
        }

        /// <summary>
        /// Adds a new path to the session and the tree, runs it, selects and draws it.
        /// </summary>
        private void AddNewSteeringPath(SteeringPathBase sp)
        {
            ClearSelections();
            if (!previewToolStripMenuItem.Checked)
            {
                previewToolStripMenuItem.PerformClick();
            }

            vpSession.SessionSteeringPaths.Add(sp);
            RunAndShowNewSteeringPath(sp);
            drawBox1.ZoomExtents();
            SetModifiedState(true);
        }

        /// <summary>
        /// Runs a path just added to the session, adds its tree node, selects it (without the
        /// tree's selection events) and shows the run.
        /// </summary>
        private void RunAndShowNewSteeringPath(SteeringPathBase sp)
        {
            string errorText = RunSteeringPath(sp);

            SkipTreeviewSelectedEvents = true;
            customTreeview1.AddSteeringPathToTree(sp);
            customTreeview1.SetSelectedNode(sp.SteeringPathName);
            SkipTreeviewSelectedEvents = false;

            ShowSteeringPathRun(sp, errorText);
        }

        /// <summary>
        /// Copies the path under a new unique name and adds the copy as a new path.
        /// </summary>
        private void DuplicateSteeringPath(SteeringPathBase sp)
        {
            AddNewSteeringPath(CopySteeringPath(sp, vpSession.GetSteeringPathName(sp.SteeringPathName), vpSession));
        }

        /// <summary>
        /// A copy of the path named <paramref name="name"/>, made through the path's own XML as
        /// the session file keeps it: same type, settings and geometry, its own ID and export
        /// model name. The copy is not run.
        /// </summary>
        internal static SteeringPathBase CopySteeringPath(SteeringPathBase sp, string name, Session session)
        {
            SteeringPathBase copy;
            if (sp is SteeringPathHCUSP) copy = new SteeringPathHCUSP(name, session);
            else if (sp is SteeringPathIPcurves) copy = new SteeringPathIPcurves(name, 1.0, session);
            else if (sp is SteeringPathTurnAngle) copy = new SteeringPathTurnAngle(name, session);
            else if (sp is SteeringPathSegments) copy = new SteeringPathSegments(name, session);
            else if (sp is SteeringPathInputs) copy = new SteeringPathInputs(name, session);
            else copy = new SteeringPath12D(name, session);

            copy.PropertiesFromXML(sp.PropertiesToXML());
            copy.SteeringPathName = name;
            copy.ExportModelName = copy.Clean12dName(name);
            copy.SteeringPathID = Guid.NewGuid().ToString();
            copy.BuildExportModelNameHintList();
            copy.BuildFunctionNameHintList();
            return copy;
        }

        /// <summary>
        /// A steering-input path named <paramref name="name"/> that repeats the run of
        /// <paramref name="sp"/>: its inputs come from the run's vehicle positions, and it starts
        /// at the run's first position, in world coordinates (spline and IP-curves runs are in
        /// board coordinates), heading as the vehicle does there. The new path is not run.
        /// </summary>
        internal static SteeringPathInputs SteeringInputsFromRun(SteeringPathBase sp, string name, Session session)
        {
            SteeringPathInputs spi = new SteeringPathInputs(name, session);
            spi.VehicleName = sp.VehicleName;
            spi.CoeffFriction = sp.CoeffFriction;
            spi.SideOfPath = sp.SideOfPath;
            spi.vpCoreSteeringPath = new SteeringPath(sp.vpCoreSweptPath.VehPos);

            VehiclePosition start = sp.vpCoreSweptPath.VehPos[0];
            double tx = 0.0;
            double ty = 0.0;
            if (sp is SteeringPathHCUSP || sp is SteeringPathIPcurves)
            {
                tx = session.SessionSettings.TranslateDistanceX;
                ty = session.SessionSettings.TranslateDistanceY;
            }
            spi.StartX = start.p1.X + tx;
            spi.StartY = start.p1.Y + ty;
            spi.StartBearing = COGOConvert.Radians2DecimalDegrees(COGOConvert.AngleToBearing(start.UnitPos[0].UnitAngle));
            return spi;
        }

        /// <summary>
        /// The board rectangle around the path's swept points (or its steering points before a
        /// run), with a margin; empty when the path has no points. Paths other than spline and
        /// IP-curves paths are in world coordinates and drawn shifted by the session translation.
        /// </summary>
        private RectangleF GetSteeringPathBounds(SteeringPathBase sp)
        {
            List<CGpoint2D> points = new List<CGpoint2D>();
            if (sp.VPathHasBeenRun && sp.VPstringPoints.Count > 0)
            {
                points.AddRange(sp.VPstringPoints.Select(p => p.VPpoint));
            }
            else if (sp.PolyLinePoints != null)
            {
                points.AddRange(sp.PolyLinePoints);
            }
            if (points.Count == 0)
            {
                return RectangleF.Empty;
            }

            double tx = 0.0;
            double ty = 0.0;
            if (!(sp is SteeringPathHCUSP) && !(sp is SteeringPathIPcurves))
            {
                tx = vpSession.SessionSettings.TranslateDistanceX;
                ty = vpSession.SessionSettings.TranslateDistanceY;
            }
            double minX = points.Min(p => p.X) - tx;
            double minY = points.Min(p => p.Y) - ty;
            double maxX = points.Max(p => p.X) - tx;
            double maxY = points.Max(p => p.Y) - ty;
            double margin = Math.Max(5.0, 0.05 * Math.Max(maxX - minX, maxY - minY));
            return new RectangleF((float)(minX - margin), (float)(minY - margin), (float)(maxX - minX + 2 * margin), (float)(maxY - minY + 2 * margin));
        }

        #endregion

        #region File menu

        /// <summary>
        /// Closes the session, offering to save it first, and leaves an empty "Untitled" session. A
        /// save that fails or is cancelled keeps the session open.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SessionIsModified)
            {
                DialogResult drslt = FlexibleMessageBox.Show(this, "Save this session?", "TMRVPath", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (drslt == DialogResult.Yes)
                {
                    if (File.Exists(vpSession.SessionSettings.CurrentSessionFileSpec))
                    {
                        if (!SaveExistingSessionFile())
                            return;
                    }
                    else if (!SaveAsNewSessionFile())
                        return;
                }
            }

            ClearSelections();
            vpSession.SessionSteeringPaths.Clear();
            vpSession.BackGroundStrings.Clear();
            vpSession.SessionBackgroundImage = null;
            vpSession.SessionSettings.CurrentSessionFileSpec = "Untitled";
            vpSession.SessionSettings.TranslateDistanceX = 0.0;
            vpSession.SessionSettings.TranslateDistanceY = 0.0;

            RebuildTreeFromSession();
            textBoxOutput.Text = "";
            drawBox1.ZoomRectangle(new RectangleF(0, 0, 50, 50));
            SetModifiedState(false);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // FormMain_FormClosing asks to save a modified session.
            Close();
        }

        #endregion

        #region View menu

        private void viewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            StatusStripReset();
            previewToolStripMenuItem.Checked = !splitContainer1.Panel2Collapsed;
            outputWindowToolStripMenuItem.Checked = !splitContainerPreview.Panel2Collapsed && splitContainerPreview.Panel2.Height > 0;
        }

        /// <summary>
        /// Shows or hides the preview (board and output). Without it the form narrows to the tree
        /// and grid and the tree drops its check boxes; showing it again restores the width.
        /// </summary>
        private void previewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (previewToolStripMenuItem.Checked)
            {
                splitContainer1.Panel2Collapsed = false;
                vpSession.PreviewVisible = true;
                this.customTreeview1.CheckBoxes = true;
                this.Size = SizeWithPreview;
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            }
            else
            {
                SizeWithPreview = this.Size;
                splitContainer1.Panel2Collapsed = true;
                vpSession.PreviewVisible = false;
                this.customTreeview1.CheckBoxes = false;
                this.Size = SizeWithOutPreview;
            }
        }

        /// <summary>
        /// Shows or hides the output window below the board.
        /// </summary>
        private void outputWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (outputWindowToolStripMenuItem.Checked)
            {
                splitContainerPreview.Panel2Collapsed = false;
                // At start the output window is pushed to nothing by the splitter.
                if (splitContainerPreview.Panel2.Height < 50)
                {
                    splitContainerPreview.SplitterDistance = splitContainerPreview.Height * 2 / 3;
                }
            }
            else
            {
                splitContainerPreview.Panel2Collapsed = true;
            }
        }

        #endregion

        #region Tools menu

        /// <summary>
        /// Opens the vehicle editor on the session's vehicles. Paths whose vehicle was changed run
        /// again with it.
        /// </summary>
        private void vehicleEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> customVehiclesInUse = vpSession.SessionSteeringPaths
                .Where(sp => vpSession.CustomVehicles.Find(sp.VehicleName) != null)
                .Select(sp => sp.VehicleName)
                .Distinct()
                .ToList();

            List<string> modifiedVehicles;
            using (VehicleEditorForm editor = new VehicleEditorForm(vpSession.StandardVehicles, vpSession.CustomVehicles, vpSession.SessionSettings.UserDataFolderSpec, customVehiclesInUse))
            {
                editor.ShowDialog(this);
                modifiedVehicles = editor.ModifiedVehicles;
            }

            if (modifiedVehicles != null && modifiedVehicles.Count > 0)
            {
                bool pathChanged = false;
                foreach (SteeringPathBase sp in vpSession.SessionSteeringPaths)
                {
                    if (modifiedVehicles.Contains(sp.VehicleName))
                    {
                        AfterVehicleChangeEdit(sp);
                        pathChanged = true;
                    }
                }
                if (pathChanged)
                {
                    SetModifiedState(true);
                }
            }
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
        }

        /// <summary>
        /// Opens a folder or file with the desktop's program for it. Where none can be started the
        /// path is shown instead.
        /// </summary>
        private void OpenWithShell(string path)
        {
            try
            {
                Process.Start(path);
            }
            catch (Exception)
            {
                FlexibleMessageBox.Show(this, "No program could be started to open:" + Environment.NewLine + path, "VPath", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void userConfigFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            string configFolder = Path.GetDirectoryName(configFile);
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            OpenWithShell(configFolder);
        }

        private void appDataFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenWithShell(Globals.UserPath);
        }

        private void userDataFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenWithShell(vpSession.SessionSettings.UserDataFolderSpec);
        }

        private void duplicateSelectedSteeringPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            duplicateToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Opens the options; on OK the display options go to the board, the options are stored
        /// in the user settings and the board is redrawn in the new colours.
        /// </summary>
        private void optionsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            using (FrmOptions optionsForm = new FrmOptions(vpSession.SessionSettings.VPoptions))
            {
                if (optionsForm.ShowDialog(this) == DialogResult.OK)
                {
                    vpSession.SessionSettings.VPoptions.Display.ApplyToDrawBox(drawBox1);
                    GARDANIA.VPath.Properties.Settings.Default.Options = vpSession.SessionSettings.VPoptions;
                    GARDANIA.VPath.Properties.Settings.Default.Save();
                    vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                }
            }
        }

        /// <summary>
        /// Converts a V3 vehicle file (.dat text) to a V4 XML vehicle file.
        /// </summary>
        private void convertVehiclesFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "VPath V3 vehicle file|*.dat|All files|*.*";
            openDialog.Title = "Vehicle file to convert";
            openDialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            if (openDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "VPath vehicle file|*.xml";
            saveDialog.Title = "Save the converted vehicle file as";
            saveDialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            saveDialog.FileName = Path.GetFileNameWithoutExtension(openDialog.FileName) + ".xml";
            if (saveDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                VehicleCollection vehicles = new VehicleCollection();
                vehicles.LoadFromFile(openDialog.FileName);
                if (vehicles.Count == 0)
                {
                    toolStripStatusLabel1.Text = "No vehicles found in " + openDialog.FileName;
                    return;
                }
                vehicles.ExportToXML(saveDialog.FileName);
                toolStripStatusLabel1.Text = String.Format("{0} vehicles converted to {1}", vehicles.Count, saveDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The vehicle file could not be converted:" + Environment.NewLine + ex.Message, "VPath - convert vehicles file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Help menu

        /// <summary>
        /// The help page that ships beside the program.
        /// </summary>
        private string HelpFileSpec
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VPathHelp.html"); }
        }

        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenWithShell(HelpFileSpec);
        }

        private void searchHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenWithShell(HelpFileSpec);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            FlexibleMessageBox.Show(this, "GARDANIA VPath" + Environment.NewLine + "Version " + version.ToString(),
                                    "About GARDANIA VPath", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region test and Dev menus (hidden)

        private void timeStampFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = String.Format("{0:dd/MM/yyyy H:mm:ss}", DateTime.Now);
        }

        private void testTranslateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = String.Format("TranslateX: {0} - TranslateY: {1}", vpSession.SessionSettings.TranslateDistanceX, vpSession.SessionSettings.TranslateDistanceY);
        }

        /// <summary>
        /// Writes the XML file compressed as LoadFromCompressedXML reads it: gzip, then the bytes
        /// in reverse order.
        /// </summary>
        internal static void CompressVehicleFile(string xmlFileSpec, string compressedFileSpec)
        {
            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    byte[] xml = File.ReadAllBytes(xmlFileSpec);
                    gzip.Write(xml, 0, xml.Length);
                }
                compressed = ms.ToArray();
            }
            Array.Reverse(compressed);
            File.WriteAllBytes(compressedFileSpec, compressed);
        }

        private void compressStdVehicleFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "VPath vehicle file|*.xml";
            openDialog.Title = "Vehicle file to compress";
            openDialog.FileName = vpSession.StdVehicleFileSpec;
            if (openDialog.ShowDialog(this) == DialogResult.OK)
            {
                string compressedFileSpec = Path.Combine(vpSession.SessionSettings.UserDataFolderSpec, Path.GetFileNameWithoutExtension(openDialog.FileName) + ".bin");
                CompressVehicleFile(openDialog.FileName, compressedFileSpec);
                toolStripStatusLabel1.Text = "Compressed vehicle file: " + compressedFileSpec;
            }
        }

        private void loadCompressedStdVehicleFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "Compressed vehicle file|*.bin";
            openDialog.Title = "Compressed vehicle file to load";
            openDialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            if (openDialog.ShowDialog(this) == DialogResult.OK)
            {
                VehicleCollection vehicles = new VehicleCollection();
                vehicles.LoadFromCompressedXML(openDialog.FileName);
                textBoxOutput.Text = String.Format("{0} vehicles in {1}", vehicles.Count, openDialog.FileName) + Environment.NewLine
                                   + String.Join(Environment.NewLine, vehicles.Select(v => v.Name));
            }
        }

        private void getSelectedSourceCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null)
            {
                textBoxOutput.Text = sp.PropertiesToXML().ToString();
            }
        }

        private void createStandardVehicleBinFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string binFileSpec = Path.Combine(vpSession.SessionSettings.UserDataFolderSpec, Path.GetFileNameWithoutExtension(vpSession.StdVehicleFileSpec) + ".bin");
            CompressVehicleFile(vpSession.StdVehicleFileSpec, binFileSpec);
            toolStripStatusLabel1.Text = "Standard vehicle bin file: " + binFileSpec;
        }

        #endregion

        #region New menu

        /// <summary>
        /// The 12d items show only in 12d, the AutoCAD items only with AutoCAD connected.
        /// </summary>
        private void toolStripDropDownButtonNew_DropDownOpening(object sender, EventArgs e)
        {
            StatusStripReset();
            newPathFrom12dToolStripMenuItem.Visible = vpSession.IsIn12d;
            elementsForm12dToolStripMenuItem.Visible = vpSession.IsIn12d;
            elementsFrom12dMultiPickToolStripMenuItem.Visible = vpSession.IsIn12d;
            CheckAutoCADRunningSetOptions();
        }

        private void arcLineSegmentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddNewSteeringPath(new SteeringPathSegments(vpSession.GetSteeringPathName("Arc line segments"), vpSession));
        }

        private void angleOfTurnToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddNewSteeringPath(new SteeringPathTurnAngle(vpSession.GetSteeringPathName("Angle of turn"), vpSession));
        }

        private void steeringInputsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddNewSteeringPath(new SteeringPathInputs(vpSession.GetSteeringPathName("Steering inputs"), vpSession));
        }

        private void elementsFromFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Parent of the file types; its drop-down opens on its own.
        }

        /// <summary>
        /// Reads background strings from a GENIO file, as a dropped GENIO file is.
        /// </summary>
        private void vPathGenioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "GENIO file|*.gen;*.txt;*.genio|All files|*.*";
            dialog.Title = "Background strings from a GENIO file";
            dialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            string result = vpSession.LoadVPathGenio(dialog.FileName);
            if (result.Contains("background"))
            {
                SkipTreeviewSelectedEvents = true;
                customTreeview1.AddBackgroundStringsNode();
                customTreeview1.SetSelectedNode(CustomTreeview.BackgroundStringsNodeText);
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                drawBox1.ZoomExtents();
                SkipTreeviewSelectedEvents = false;
                SetModifiedState(true);
            }
            else
            {
                toolStripStatusLabel1.Text = result;
            }
        }

        #endregion

        #region Tree context menu

        /// <summary>
        /// Shows the items that apply to the node under the mouse, which becomes the selected
        /// node (the menu can open before MouseUp selects it).
        /// </summary>
        private void contextMenuStripTreeview_Opening(object sender, CancelEventArgs e)
        {
            TreeNode node = customTreeview1.GetNodeAt(customTreeview1.PointToClient(Control.MousePosition)) ?? customTreeview1.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }
            if (node != customTreeview1.SelectedNode)
            {
                customTreeview1.SelectedNode = node;
            }

            CheckAutoCADRunningSetOptions();

            SteeringPathBase sp = node.Tag as SteeringPathBase;
            bool isPath = sp != null;
            bool isImage = node.Text == CustomTreeview.BackgroundImageNodeText;
            bool isStrings = node.Text == CustomTreeview.BackgroundStringsNodeText;

            duplicateToolStripMenuItem.Visible = isPath;
            duplicateUsingSteeringInputsToolStripMenuItem.Visible = isPath && sp.VPathHasBeenRun && !(sp is SteeringPathInputs);
            clearSteeringInputsToolStripMenuItem.Visible = sp is SteeringPathInputs;
            deleteToolStripMenuItem1.Visible = isPath || isImage || isStrings;
            selectToolStripMenuItem.Visible = isPath;
            renameToolStripMenuItem.Visible = isPath;
            renamePick12dModelToolStripMenuItem.Visible = isPath && vpSession.IsIn12d;
            refetchAll12dSteeringPathsToolStripMenuItem.Visible = vpSession.IsIn12d;
            refetchThis12dSteeringPathToolStripMenuItem.Visible = sp is SteeringPath12D && vpSession.IsIn12d;
            toggleCheckedToolStripMenuItem.Visible = isPath || isImage || isStrings;
            toggleHighlightAllToolStripMenuItem.Visible = true;
            setScaleToolStripMenuItem1.Visible = isImage;
            setLocationToolStripMenuItem.Visible = isImage;
            zoomToThisPathToolStripMenuItem.Visible = isPath;
            zoomToBackgroundExtentsToolStripMenuItem.Visible = true;
        }

        private void duplicateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null)
            {
                DuplicateSteeringPath(sp);
            }
        }

        /// <summary>
        /// A new steering-input path that repeats the selected run: the steering inputs come from
        /// the run's vehicle positions and start where it starts.
        /// </summary>
        private void duplicateUsingSteeringInputsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                return;
            }

            AddNewSteeringPath(SteeringInputsFromRun(sp, vpSession.GetSteeringPathName(sp.SteeringPathName + " inputs"), vpSession));
        }

        /// <summary>
        /// Removes the steering inputs of a steering-input path, leaving the vehicle at its start.
        /// </summary>
        private void clearSteeringInputsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathInputs spi = GetSelectedSteeringPath() as SteeringPathInputs;
            if (spi != null)
            {
                spi.vpCoreSteeringPath.SteeringInputs.Clear();
                ShowSteeringPathRun(spi, RunSteeringPath(spi));
                SetModifiedState(true);
            }
        }

        /// <summary>
        /// Deletes the selected path, background image or background strings after asking.
        /// </summary>
        private void deleteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            TreeNode node = customTreeview1.SelectedNode;
            if (node == null || node.Text == CustomTreeview.SteeringPathsNodeText)
            {
                return;
            }

            DialogResult rslt = FlexibleMessageBox.Show(this, "Delete " + node.Text + " ?", "TMRVPath", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (rslt != DialogResult.Yes)
            {
                return;
            }
            DeleteTreeNode(node);
        }

        /// <summary>
        /// Deletes the node's path, background image or background strings and the node.
        /// </summary>
        private void DeleteTreeNode(TreeNode node)
        {
            ClearSelections();
            if (node.Tag is SteeringPathBase)
            {
                vpSession.SessionSteeringPaths.Remove((SteeringPathBase)node.Tag);
            }
            else if (node.Text == CustomTreeview.BackgroundImageNodeText)
            {
                drawBox1.BackgroundImage = null;
                vpSession.SessionBackgroundImage = null;
            }
            else if (node.Text == CustomTreeview.BackgroundStringsNodeText)
            {
                vpSession.BackGroundStrings.Clear();
            }
            else
            {
                return;
            }

            SkipTreeviewSelectedEvents = true;
            node.Remove();
            customTreeview1.SelectedNode = customTreeview1.Nodes[0];
            SkipTreeviewSelectedEvents = false;
            textBoxOutput.Text = "";
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            SetModifiedState(true);
        }

        private void toolStripButtonDelete1_Click(object sender, EventArgs e)
        {
            deleteToolStripMenuItem1_Click(sender, e);
        }

        private void selectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectSteeringPathInDrawing();
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // AfterLabelEdit checks and applies the new name.
            if (customTreeview1.SelectedNode != null && customTreeview1.SelectedNode.Tag is SteeringPathBase)
            {
                customTreeview1.SelectedNode.BeginEdit();
            }
        }

        private void backCalculateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hidden item (Visible = false): no action.
        }

        private void toggleCheckedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleChecked();
        }

        private void toggleHighlightAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            vpSession.HighlightAllInDrawingBoard = !vpSession.HighlightAllInDrawingBoard;
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
        }

        /// <summary>
        /// "Zoom to this path" fits the board to the selected path; "Zoom to extents" (and a path
        /// without points) to everything drawn.
        /// </summary>
        private void ZoomExtentsFromTreeNode(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sender == zoomToThisPathToolStripMenuItem && sp != null)
            {
                RectangleF bounds = GetSteeringPathBounds(sp);
                if (!bounds.IsEmpty)
                {
                    drawBox1.ZoomRectangle(bounds);
                    return;
                }
            }
            drawBox1.ZoomExtents();
        }

        #endregion

        #region Toolbars

        /// <summary>
        /// In 12d the selected path's model goes to 12d; outside 12d the selected run path is
        /// exported to a 12d ascii (.12da) file the user names.
        /// </summary>
        private void toolStripButton12d_Click(object sender, EventArgs e)
        {
            if (vpSession.IsIn12d)
            {
                Send12dModel();
                return;
            }

            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                toolStripStatusLabel1.Text = "Select a steering path that has been run.";
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "12d ascii file|*.12da";
            dialog.Title = "Export the swept path to a 12d ascii file";
            dialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            dialog.FileName = sp.SteeringPathName + ".12da";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    sp.Export12d(dialog.FileName);
                    toolStripStatusLabel1.Text = "Exported: " + dialog.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The 12d ascii file could not be written:" + Environment.NewLine + ex.Message, "VPath - export 12da", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void toolStripButtonZoomExtents_Click(object sender, EventArgs e)
        {
            drawBox1.ZoomExtents();
        }

        /// <summary>
        /// Recalculates the selected path and redraws; with no path selected only redraws.
        /// </summary>
        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            StatusStripReset();
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null)
            {
                ShowSteeringPathRun(sp, RunSteeringPath(sp));
            }
            else
            {
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            }
        }

        private void tabControlPreview_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preview has one tab (Output): nothing to switch.
        }

        #endregion

        #region Output window

        /// <summary>
        /// A double-click on a point line of the steering path points (point i is on line 12 + i)
        /// moves the vehicle outline to that point.
        /// </summary>
        private void textBoxOutput_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (!textBoxOutput.Text.StartsWith("Type:"))
            {
                return;
            }
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                return;
            }

            // The double-click has selected the word under the mouse: its line is counted from the
            // text (Mono's line and position lookups are off by the scroll and by one).
            int line = textBoxOutput.Text.Substring(0, textBoxOutput.SelectionStart).Count(c => c == '\n');
            int index = line - 12;
            if (index < 0 || index >= sp.vpCoreSweptPath.VehPos.Count)
            {
                return;
            }

            sp.CurrentVehicleOutlineIndex = index;
            if (vpSession.SessionSettings.DefaultCentreVehicleOutline)
            {
                sp.SetCentrePointForDrawing(vpSession.SessionSettings.TranslateDistanceX, vpSession.SessionSettings.TranslateDistanceY);
                if (sp.CentrePointForDrawing != PointF.Empty)
                {
                    drawBox1.CenterPoint = sp.CentrePointForDrawing;
                }
            }
            toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
        }

        private void sLOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null && sp.VPathHasBeenRun)
            {
                textBoxOutput.Text = sp.vpCoreSweptPath.SLOutPutToText().ToString();
            }
        }

        private void steerinPathPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null)
            {
                textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
            }
        }

        private void vehicleDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp != null)
            {
                textBoxOutput.Text = sp.VehicleToText().ToString();
            }
        }

        #endregion

        #region Property grid

        /// <summary>
        /// The object that owns the grid item's property: the parent property's value for a
        /// sub-property, else the grid's object.
        /// </summary>
        private object GetGridItemOwner(GridItem item)
        {
            if (item.Parent != null && item.Parent.GridItemType == GridItemType.Property)
            {
                return item.Parent.Value;
            }
            return customPropertyGridSteeringPath.SelectedObject;
        }

        /// <summary>
        /// True when the item is a property that differs from its default.
        /// </summary>
        private bool CanResetGridItem(GridItem item)
        {
            return item != null && item.PropertyDescriptor != null && !item.PropertyDescriptor.IsReadOnly
                && item.PropertyDescriptor.CanResetValue(GetGridItemOwner(item));
        }

        /// <summary>
        /// Sets the property back to its default and recomputes as after an edit in the grid.
        /// </summary>
        private void ResetGridItem(GridItem item)
        {
            object oldValue = item.Value;
            item.PropertyDescriptor.ResetValue(GetGridItemOwner(item));
            customPropertyGridSteeringPath_PropertyValueChanged(customPropertyGridSteeringPath, new PropertyValueChangedEventArgs(item, oldValue));
        }

        /// <summary>
        /// The category row the item belongs to, or null.
        /// </summary>
        private static GridItem GetCategoryGridItem(GridItem item)
        {
            while (item != null && item.GridItemType != GridItemType.Category)
            {
                item = item.Parent;
            }
            return item;
        }

        private void contextMenuStripPropertyGrid_Opening(object sender, CancelEventArgs e)
        {
            GridItem item = customPropertyGridSteeringPath.SelectedGridItem;
            if (customPropertyGridSteeringPath.SelectedObject == null || item == null)
            {
                e.Cancel = true;
                return;
            }
            resetPropertyToolStripMenuItem.Enabled = CanResetGridItem(item);
            resetCategoryToolStripMenuItem.Enabled = GetCategoryGridItem(item) != null;
        }

        private void resetPropertyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GridItem item = customPropertyGridSteeringPath.SelectedGridItem;
            if (CanResetGridItem(item))
            {
                ResetGridItem(item);
                customPropertyGridSteeringPath.Refresh();
            }
        }

        private void resetCategoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GridItem category = GetCategoryGridItem(customPropertyGridSteeringPath.SelectedGridItem);
            if (category == null)
            {
                return;
            }
            foreach (GridItem item in category.GridItems.Cast<GridItem>().ToList())
            {
                if (CanResetGridItem(item))
                {
                    ResetGridItem(item);
                }
            }
            customPropertyGridSteeringPath.Refresh();
        }

        private void customPropertyGridSteeringPath_MouseClick(object sender, MouseEventArgs e)
        {
            StatusStripReset();
        }

        #endregion

        #region Status strip

        /// <summary>
        /// A click copies the status text.
        /// </summary>
        private void toolStripStatusLabel1_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(toolStripStatusLabel1.Text))
            {
                Clipboard.SetText(toolStripStatusLabel1.Text);
            }
        }

        /// <summary>
        /// A double-click shows the whole status text, which the status line may cut short.
        /// </summary>
        private void toolStripStatusLabel1_DoubleClick(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(toolStripStatusLabel1.Text))
            {
                FlexibleMessageBox.Show(this, toolStripStatusLabel1.Text, "VPath", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Attached while the status line reports errors or warnings: opens their file.
        /// </summary>
        private void StatusMessage_Click(object sender, EventArgs e)
        {
            if (File.Exists(MessageFileSpec))
            {
                OpenWithShell(MessageFileSpec);
            }
        }

        #endregion
    }
}
