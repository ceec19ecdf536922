/*
 * Builds or replaces IP-curve steering paths from a polyline the user picks in AutoCAD, and drives
 * the status strip that reports the result. NewFromAutoCAD and ReplaceFromAutoCAD follow the same
 * sequence: check the AutoCAD connection, hide the form while the user picks, load the polyline
 * into a SteeringPathIPcurves, check it with CanRunVPathCore, run the core calculation, then
 * redraw, mark the session modified and show the vehicle position. Failure text gathers in a
 * details string opened and closed by Indenting. When any step failed, StatusStripSetError writes
 * it to a file and turns the label into a red clickable notice. ConnectToAutoCAD.Cleanup ends both
 * methods.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dbg = DebugUtils.Dbg;
using GARDANIA.AutoCAD;
using GARDANIA.Geometry;
using GARDANIA.Interop12D;
using GARDANIA.Win.Drawing;

namespace GARDANIA.VPath
{
    public partial class FormMain
    {
        #region Process an alignment from elements from AutoCAD

        /// <summary>
        /// The new path is added to the session as soon as the polyline loads, before
        /// CanRunVPathCore is checked, but it is added to the tree only after a successful run.
        /// When the check fails, the path stays in the session and the check's text goes to the
        /// status label, with no error file because errorLevel is not raised. reverse is passed on
        /// as Reverse to FromAutoCADPolyline.
        /// </summary>
        private void NewFromAutoCAD(bool reverse = false)
        {
            this.ClearSelections();

            string details = Indenting.OpenBlock("FormMain.NewFromAutoCAD");
            // Counts failed steps; only a count above zero sends details to StatusStripSetError at
            // the end.
            int errorLevel = 0;

            string msg;
            if (ConnectToAutoCAD.CheckConnected(out msg))
            {
                details += msg;
                // Clicking only when the item is unchecked means a preview that is already on is
                // never clicked again.
                if (!previewToolStripMenuItem.Checked)
                {
                    previewToolStripMenuItem.PerformClick();
                }

                string pathName = vpSession.GetSteeringPathName("IP From AutoCAD Polyline");

                SteeringPathIPcurves sp = new SteeringPathIPcurves(pathName, 1.0, vpSession);

                // The form stays hidden while the user picks in AutoCAD, and it is shown again
                // whether or not a polyline came back.
                this.Hide();

                string selectMessages;
                dynamic pl = GetFromAutoCAD.SelectPolylineDynamic(out selectMessages);
                // Selection messages are always added here, so when the polyline is null they are
                // already in details and only the count is raised below.
                details += selectMessages;

                base.Show();

                if (pl != null)
                {
                    string messages;

                    if (sp.FromAutoCADPolyline(pl, out messages, Reverse: reverse))
                    {
                        vpSession.SessionSteeringPaths.Add(sp);

                        string error = sp.CanRunVPathCore();

                        if (error.Length == 0)
                        {
                            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                            vpSession.RunVPathCore(sp);

                            drawBox1.SelectedShapes.Clear();
                            // The flag is set while the new node is added and selected in code,
                            // and cleared only after drawing.
                            SkipTreeviewSelectedEvents = true;
                            customTreeview1.AddSteeringPathToTree(sp);
                            customTreeview1.SetSelectedNode(pathName);
                            // Drawing comes after the tree update because SelectItemsToDraw takes
                            // the items to draw from the tree's current state.
                            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());

                            System.Windows.Forms.Cursor.Current = Cursors.Default;
                            SkipTreeviewSelectedEvents = false;

                            SetModifiedState(true);
                            
                            toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                            drawBox1.ZoomExtents();
                            customPropertyGridSteeringPath.Refresh();
                        }
                        else
                        {
                            toolStripStatusLabel1.Text = error;
                        }
                    }
                    else
                    {
                        details += messages;
                        errorLevel++;
                    }
                }
                else
                {
                    errorLevel++;
                }
            }
            else
            {
                details += msg;
                errorLevel++;
            }

            details += Indenting.CloseBlock();

            if (errorLevel > 0)
                StatusStripSetError("NewFromAutoCAD", details);

            // Cleanup runs on every outcome, including a failed connection check.
            ConnectToAutoCAD.Cleanup();
        }


        /// <summary>
        /// Loads a newly picked polyline into the selected path object itself, so its tree node
        /// stays and only the drawing is refreshed. Nothing happens, and no error is reported, when
        /// no node is selected, the node is not at Level 1, no path has the node's text as its
        /// name, or the path is not a SteeringPathIPcurves.
        /// </summary>
        private void ReplaceFromAutoCAD(bool reverse = false)
        {
            string details = Indenting.OpenBlock("FormMain.ReplaceFromAutoCAD");
            int errorLevel = 0;

            string msg;

            if (ConnectToAutoCAD.CheckConnected(out msg))
            {
                // Level 1 is a child of a top-level node; the node text is used as the path name
                // for the lookup.
                if (customTreeview1.SelectedNode != null && customTreeview1.SelectedNode.Level == 1)
                {
                    SteeringPathBase selectedSp = vpSession.GetSteeringPathByName(customTreeview1.SelectedNode.Text);
                    if (selectedSp != null)
                    {
                        if (selectedSp is SteeringPathIPcurves sp)
                        {
                            this.Hide();

                            string selectMessages;
                            // Unlike NewFromAutoCAD, selection messages are kept only when no
                            // polyline comes back, and the connection message only when connecting
                            // fails.
                            dynamic pl = GetFromAutoCAD.SelectPolylineDynamic(out selectMessages);

                            base.Show();

                            if (pl != null)
                            {
                                string messages;
                                if (sp.FromAutoCADPolyline(pl, out messages, Reverse: reverse))
                                {
                                    // selectedSp and sp are the same object, so the check and the
                                    // run both see the geometry just loaded.
                                    string error = selectedSp.CanRunVPathCore();

                                    if (error.Length == 0)
                                    {
                                        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                                        vpSession.RunVPathCore(selectedSp);

                                        drawBox1.SelectedShapes.Clear();
                                        SkipTreeviewSelectedEvents = true;
                                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());

                                        System.Windows.Forms.Cursor.Current = Cursors.Default;
                                        SkipTreeviewSelectedEvents = false;

                                        SetModifiedState(true);

                                        toolStripStatusLabel1.Text = selectedSp.GetCurrentVehiclePositionInfo();
                                        drawBox1.ZoomExtents();
                                        customPropertyGridSteeringPath.Refresh();
                                    }
                                    else
                                    {
                                        toolStripStatusLabel1.Text = error;
                                    }
                                }
                                else
                                {
                                    details += messages;
                                    errorLevel++;
                                }
                            }
                            else
                            {
                                details += selectMessages;
                                errorLevel++;
                            }
                        }
                    }
                }
            }
            else
            {
                details += msg;
                errorLevel++;
            }

            details += Indenting.CloseBlock();

            if (errorLevel > 0)
                StatusStripSetError("ReplaceFromAutoCAD", details);

            ConnectToAutoCAD.Cleanup();
        }


        #endregion

        #region Toolstrip Methods

        /// <summary>
        /// Every flag defaults to false, so a caller passes only what it wants shown and any item
        /// left out is hidden; toolStripButtonACAD is disabled rather than hidden.
        /// </summary>
        private void SetAutoCADOptions(
              bool PathFromACAD = false
            , bool RefetchFromACAD = false
            , bool ReplaceFromACAD = false
            , bool UpdateToACAD = false
            , bool EraseFromACAD = false
            , bool ToACADButton = false
            , bool ExportToACAD = false
            )
        {
            newPathFromAutoCADToolStripMenuItem.Visible = PathFromACAD;
            refetchACADPolylineToolStripMenuItem.Visible = RefetchFromACAD;
            replaceAutoCADPolylineToolStripMenuItem.Visible = ReplaceFromACAD;
            updateAutoCADPolylineFromPathToolStripMenuItem.Visible = UpdateToACAD;
            eraseInAutoCADToolStripMenuItem.Visible = EraseFromACAD;
            toolStripButtonACAD.Enabled = ToACADButton;
            exportPathToAutoCADToolStripMenuItem.Visible = ExportToACAD;
        }

        #endregion

        # region Status Strip Methods

        private void StatusStripReset()
        {
            toolStripStatusLabel1.Text = string.Empty;
            toolStripStatusLabel1.BackColor = SystemColors.Control;
            toolStripStatusLabel1.ForeColor = SystemColors.ControlText;
            // Detaching StatusMessage_Click makes the cleared label unclickable; removing a
            // handler that is not attached does nothing.
            this.toolStripStatusLabel1.Click -= new System.EventHandler(this.StatusMessage_Click);
        }

        /// <summary>
        /// Writes the messages to a file under Globals.UserPath, stores its path in MessageFileSpec
        /// and turns the label red. For example, MessageFileName "NewFromAutoCAD" gives
        /// VPath4-Errors-NewFromAutoCAD.txt. Each call replaces MessageFileSpec, so it names only
        /// the latest file.
        /// </summary>
        private void StatusStripSetError(string MessageFileName, string Messages)
        {
            MessageFileSpec = System.IO.Path.Combine(Globals.UserPath, "VPath4-Errors-" + MessageFileName + ".txt");

            ExceptionOutput.WriteMessageToFile(Messages, MessageFileSpec);

            toolStripStatusLabel1.Text = "Errors occurred.  Click to see messages.";
            toolStripStatusLabel1.BackColor = Color.Red;
            toolStripStatusLabel1.ForeColor = Color.White;
            // Removed first, so a second message in a row leaves the handler attached once.
            this.toolStripStatusLabel1.Click -= new System.EventHandler(this.StatusMessage_Click);
            this.toolStripStatusLabel1.Click += new System.EventHandler(this.StatusMessage_Click);
        }

        /// <summary>
        /// Works like StatusStripSetError but in orange, and the label shows the warning text
        /// itself. For example, "Name" gives Vpath4-Warnings-Name.txt.
        /// </summary>
        private void StatusStripSetWarning(string MessageFileName, string WarningText)
        {
            MessageFileSpec = System.IO.Path.Combine(Globals.UserPath, "Vpath4-Warnings-" + MessageFileName + ".txt");

            ExceptionOutput.WriteMessageToFile(WarningText, MessageFileSpec);

            toolStripStatusLabel1.Text = WarningText;
            toolStripStatusLabel1.BackColor = Color.Orange;
            toolStripStatusLabel1.ForeColor = Color.White;
            // Removed first, so a second message in a row leaves the handler attached once.
            this.toolStripStatusLabel1.Click -= new System.EventHandler(this.StatusMessage_Click);
            this.toolStripStatusLabel1.Click += new System.EventHandler(this.StatusMessage_Click);
        }

        #endregion Status Strip Methods

        /// <summary>
        /// When background strings exist and both translation distances are within 0.001 of zero,
        /// the first point of the first string becomes the translation. A translation that is
        /// already set is left alone. The int cast truncates toward zero, so X 5123.8 gives 5123.
        /// </summary>
        private void UpdateBackground()
        {
            //translation

            if (vpSession.BackGroundStrings.Count > 0) // background translation active
            {
                if (Math.Abs(vpSession.SessionSettings.TranslateDistanceX) < 0.001 && Math.Abs(vpSession.SessionSettings.TranslateDistanceY) < 0.001) // not set
                {
                    vpSession.SessionSettings.TranslateDistanceX = (int)vpSession.BackGroundStrings[0].Points[0].X; // initial translation
                    vpSession.SessionSettings.TranslateDistanceY = (int)vpSession.BackGroundStrings[0].Points[0].Y; // offset so tranlation moves background to origin
                }
            }

            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
            drawBox1.ZoomExtents();

            // The flag is cleared here without being set in this method, which ends any skip a
            // caller started.
            SkipTreeviewSelectedEvents = false;

            SetModifiedState(true);
        }
    }
}
