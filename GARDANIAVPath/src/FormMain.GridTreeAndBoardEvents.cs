/*
 * Handles the main form's UI events for three controls: the steering path property grid, the
 * project tree view and the drawing board. Property edits are dispatched by the changed item's
 * label. For steering paths they usually follow one sequence: check CanRunVPathCore, process the
 * alignment geometry, run the core through vpSession, redraw with the items the tree selects for
 * drawing, then show position info and point text. Tree events rename, check and select nodes and
 * load dropped files into the session, using the SkipTreeviewSelectedEvents flag to hold back
 * redraws while the tree is changed from code. Drawing board events manage grip editing of IP
 * curve and spline shapes, commit edits on right click, build a temporary path for envelope
 * previews on middle click, and report cursor coordinates.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using GARDANIA.DrawingExtensions;
using GARDANIA.Win.Drawing;
using GARDANIA.GenioIO;
using GARDANIA.VPathCore;
using GARDANIA.Monitors;
using GARDANIA.Interop12D;

#endregion

namespace GARDANIA.VPath
{
    public partial class FormMain : Form
    {
        #region Custom PropertyGrid events

        /// <summary>
        /// Reacts after a property grid edit by looking at the runtime type of the grid's selected
        /// object and the label of the changed item. The label strings must match the display names
        /// exactly, including trailing colons, or the edit falls to a default branch that does
        /// nothing. Being async void, the handler returns to the grid at the first await (the 12d
        /// pick) and finishes the rest, including the final grid refresh, when that pick completes.
        /// </summary>
        private async void customPropertyGridSteeringPath_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            string errorText;
            // All branching below compares this label, so renaming a property's display label
            // disconnects it from its handling here.
            string itemLabel = e.ChangedItem.Label;

            // Do this stuff when selected object is the VPath Session settings....
            if (customPropertyGridSteeringPath.SelectedObject.GetType() == typeof(SessionSettings))
            {
                // Only the mapping file property triggers work here; any other session setting
                // edit is kept by the grid with no further action.
                if (itemLabel.StartsWith("Default VPath mapping file:"))
                {
                    vpSession.Set12dMappingFileSpec();
                }
            }
            // ...... or these steps if it is any other kind of steering path.
            else if (customPropertyGridSteeringPath.SelectedObject.GetType().IsSubclassOf(typeof(SteeringPathBase)))
            {
                // IsSubclassOf matches strict subclasses only, so an object whose type is exactly
                // SteeringPathBase does not reach this branch. Every edit that does reach it marks
                // the session modified first, even labels that fall through to the default case.
                SetModifiedState(true);

                SteeringPathBase sp = (SteeringPathBase)customPropertyGridSteeringPath.SelectedObject;
                // Labels starting with "IP Radius" are handled here. An exact "IP Radius" label is
                // also listed in the switch below, so it goes through both blocks. In this block
                // the run check comes before ProcessAlignmentGeometry, while the switch case
                // processes geometry first and then checks.
                if (itemLabel.StartsWith("IP Radius"))
                {
                    errorText = sp.CanRunVPathCore();
                    // An empty string from CanRunVPathCore means the path can run; any other text
                    // is shown as is in the status bar and nothing is recomputed.
                    if (errorText.Length == 0)
                    {
                        sp.ProcessAlignmentGeometry();
                        // The wait cursor is set only around the core run and redraw, and is reset
                        // before the status text is updated.
                        Cursor.Current = Cursors.WaitCursor;
                        vpSession.RunVPathCore(sp);
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        Cursor.Current = Cursors.Default;
                        toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                        textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                    }
                    else
                    {
                        toolStripStatusLabel1.Text = errorText;
                    }
                }
                // Cases group labels by how much must be recomputed. Geometry labels reprocess the
                // alignment and rerun the core, vehicle labels go to AfterVehicleChangeEdit, and
                // display-only labels just redraw. Type-specific labels cast the selected object
                // to the matching subclass.
                switch (itemLabel)
                {
                    case ("IP Radius"):
                    case ("Interval:"):
                    case ("Apply TP buffer:"):
                        // Here the geometry is processed before CanRunVPathCore, so the check sees
                        // the path built from the new interval, radius or buffer value.
                        sp.ProcessAlignmentGeometry();
                        errorText = sp.CanRunVPathCore();
                        if (errorText.Length == 0)
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            vpSession.RunVPathCore(sp);
                            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                            Cursor.Current = Cursors.Default;
                            toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                            textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                        }
                        else
                        {
                            toolStripStatusLabel1.Text = errorText;
                        }

                        // Chnages to IPcurvesEx Shape can change number or ipradii and number
                        // of Grips. Old SelectionPoints can cause a graphics error when selected, 
                        // so old SelectionPoints are cleared after vpSession.DrawDetails
                        drawBox1.SelectionPoints.Clear();
                        // Refreshing after clearing makes the board repaint without the stale
                        // grips.
                        drawBox1.Refresh();
                        break;

                    case ("Vehicle Name:"):
                    case ("Coefficient of friction:"):
                    case ("Side of path:"):
                    case ("Small residual moment:"):
                    case ("Normalise Angle Tolerance:"):
                    case ("Vehicle angle:"):
                        // Vehicle-related edits are passed to AfterVehicleChangeEdit with the
                        // selected path; nothing else in this handler redraws for them.
                        AfterVehicleChangeEdit(sp);
                        break;

                    case ("Radii:"):
                        // Unlike the interval cases, the run check comes before the geometry is
                        // processed. On success the status bar is not given the vehicle position,
                        // so it keeps its previous text.
                        errorText = sp.CanRunVPathCore();
                        if (errorText.Length == 0)
                        {
                            sp.ProcessAlignmentGeometry();
                            Cursor.Current = Cursors.WaitCursor;
                            vpSession.RunVPathCore(sp);
                            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                            textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                            Cursor.Current = Cursors.Default;
                        }
                        else
                        {
                            toolStripStatusLabel1.Text = errorText;
                        }
                        break;

                    case ("Envelope:"):
                        // Envelope visibility and opacity only change the drawing, so the path is
                        // redrawn without rerunning the core.
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        break;

                    case ("Opacity for envelope:"):
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        break;

                    case ("Envelope offset:"):
                        // A new offset needs the union offset envelope rebuilt before the redraw;
                        // the swept path itself is not recomputed.
                        sp.CreateEnvelopeUnionOffset();
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        break;

                    case ("Vehicle Path points:"):
                    case ("Check Radius:"):
                    case ("Show information:"):
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        break;

                    case ("Steering path 12d:"):
                        // This label is only expected on SteeringPath12D objects, so the selected
                        // object is cast directly. The placeholder name shows while the user picks
                        // a string in 12d.
                        SteeringPath12D sp12d = (SteeringPath12D)customPropertyGridSteeringPath.SelectedObject;
                        sp12d.SelectedName12d = "Pick a 12d string.....";
                        // A result beginning with "*" restores the last confirmed name. Otherwise
                        // the picked name becomes the new last confirmed name and the 12d toolbar
                        // button is enabled.
                        if ((await GetSelected12DStringPoints()).StartsWith("*"))           // 12d user cancelled
                        {
                            sp12d.SelectedName12d = sp12d.LastSelectedName12d;
                        }
                        else
                        {
                            this.toolStripButton12d.Enabled = true;
                            sp12d.LastSelectedName12d = sp12d.SelectedName12d;
                            textBoxOutput.Text =sp12d.GetSteeringPathPointsText().ToString();
                        }
                        // Redraws in both outcomes, so after a cancel the board shows the path
                        // under its restored name.
                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                        break;

                    case ("Create 3D Envelope:"):
                        // The 3D envelope flag itself decides whether its dependent properties are
                        // shown in the grid; the grid refresh after the switch makes the change
                        // visible.
                        sp.Set3DenvelopePropertiesVisible(sp.Create3Denvelope);
                        break;
                    case ("Create 12d Function:"):
                        SteeringPath12D tsp = (SteeringPath12D)customPropertyGridSteeringPath.SelectedObject;
                        // Turning the option on shows the function name properties and seeds the
                        // function name with the steering path name, overwriting any earlier
                        // function name; turning it off only hides them.
                        if (tsp.Create12dFunction)
                        {
                            tsp.SetFunctionNamePropertiesVisible(true);
                            tsp.FunctionName12D=tsp.SteeringPathName;
                        }
                        else
                        {
                            tsp.SetFunctionNamePropertiesVisible(false);
                        }
                        break;

                    case ("Steering path origin point:"):
                    case ("Steering path start bearing:"):
                        // Origin and start bearing are shared by two path types that rebuild in
                        // different ways. For any other steering path type these labels do nothing
                        // beyond setting the modified flag.
                        if (customPropertyGridSteeringPath.SelectedObject.GetType() == typeof(SteeringPathSegments))
                        {
                            SteeringPathSegments tsp2 = (SteeringPathSegments)customPropertyGridSteeringPath.SelectedObject;
                            errorText = tsp2.CanRunVPathCore();
                            if (errorText.Length == 0)
                            {
                                // Segment paths rebuild their alignment and rerun the core here,
                                // without the wait cursor.
                                tsp2.ProcessAlignmentGeometry();
                                vpSession.RunVPathCore(tsp2);
                                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                                toolStripStatusLabel1.Text = tsp2.GetCurrentVehiclePositionInfo();
                                textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                            }
                            else
                            {
                                toolStripStatusLabel1.Text = errorText;
                            }
                        }
                        else if (customPropertyGridSteeringPath.SelectedObject.GetType() == typeof(SteeringPathInputs))
                        {
                            SteeringPathInputs tsp2 = (SteeringPathInputs)customPropertyGridSteeringPath.SelectedObject;
                            errorText = tsp2.CanRunVPathCore();
                            if (errorText.Length == 0)
                            {
                                // Input-driven paths are not run through the core here; the start
                                // point is reset and the vehicle strings are regenerated from the
                                // stored steering inputs.
                                tsp2.SetSartPoint();
                                tsp2.GenerateVPStringsFromSteeringInputs();

                                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                                toolStripStatusLabel1.Text = tsp2.GetCurrentVehiclePositionInfo();
                                // sp and tsp2 refer to the same selected object, so the point text
                                // comes from the updated path.
                                textBoxOutput.Text = sp.GetSteeringPathPointsText().ToString();
                            }
                            else
                            {
                                toolStripStatusLabel1.Text = errorText;
                            }
                        }
                        break;

                    case ("Radius:"):
                    case ("Angle of turn:"):
                    case ("Start Bearing:"):
                    case ("Origin point:"):
                    case ("Length of exit tangent:"):
                        // These labels belong to turn-angle paths, so the selected object is cast
                        // to SteeringPathTurnAngle and then goes through the usual check, process,
                        // run and redraw sequence.
                        SteeringPathTurnAngle tsp3 = (SteeringPathTurnAngle)customPropertyGridSteeringPath.SelectedObject;
                        errorText = tsp3.CanRunVPathCore();
                        if (errorText.Length == 0)
                        {
                            tsp3.ProcessAlignmentGeometry();
                            Cursor.Current = Cursors.WaitCursor;
                            vpSession.RunVPathCore(tsp3);
                            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                            Cursor.Current = Cursors.Default;
                            toolStripStatusLabel1.Text = tsp3.GetCurrentVehiclePositionInfo();
                            textBoxOutput.Text = tsp3.GetSteeringPathPointsText().ToString(); ;
                        }
                        else
                        {
                            toolStripStatusLabel1.Text = errorText;
                        }
                        break;

                    default:
                        break;
                }
                // Refreshes the grid after every steering path edit so the property visibility and
                // values changed by the code above are shown.
                customPropertyGridSteeringPath.Refresh();
            }
            else if (customPropertyGridSteeringPath.SelectedObject.GetType() == typeof(SessionBackgroundImage))
            {
                // Background image edits copy values from the session's image settings onto the
                // drawing board image; the session object is the source and the board follows it.
                switch (itemLabel)
                {
                    case "Centre Point:":
                    case "X":
                    case "Y":
                        // With no image loaded on the board there is nothing to move, so
                        // coordinate edits are ignored.
                        if (drawBox1.BackgroundImage == null)
                        {
                            // Do nothing
                        }
                        else
                        {
                            // The origin is stored as doubles in the session and narrowed to float
                            // for the board, so an X of 1234.5678 becomes about 1234.568.
                            drawBox1.BackgroundImage.Location = new PointF(Convert.ToSingle(vpSession.SessionBackgroundImage.Origin.X), Convert.ToSingle(vpSession.SessionBackgroundImage.Origin.Y));
                            drawBox1.Refresh();
                        }
                        break;

                    case "Image file name:":
                        // A new file is only loaded when an image already exists on the board;
                        // choosing a file when the board has no image does nothing in this branch.
                        if (drawBox1.BackgroundImage != null)
                        {
                            // PerformClick runs the preview menu item's click handler as if the
                            // user had clicked it, so preview is switched on before the image is
                            // replaced.
                            if (!previewToolStripMenuItem.Checked)
                            {
                                previewToolStripMenuItem.PerformClick();
                            }
                            string imgFileSpec = vpSession.SessionBackgroundImage.ImageFileSpec;
                            // A name that does not point to an existing file stays in the setting,
                            // but the board keeps its old image.
                            if (System.IO.File.Exists(imgFileSpec))
                            {
                                // Location and scale are saved first because the new
                                // BackgroundImage object starts with its own values; restoring
                                // them keeps the new picture where the old one sat.
                                PointF tempLoc = drawBox1.BackgroundImage.Location;
                                float tempScale = drawBox1.BackgroundImage.RelativeScale;
                                drawBox1.BackgroundImage = new GARDANIA.Win.Drawing.BackgroundImage(imgFileSpec);
                                drawBox1.BackgroundImage.Visible = true;
                                drawBox1.BackgroundImage.Location = tempLoc;
                                drawBox1.BackgroundImage.RelativeScale = tempScale;
                                // Writes the restored placement back to the session so the session
                                // and board agree, then marks the session modified.
                                vpSession.SessionBackgroundImage.Origin.X = (double)drawBox1.BackgroundImage.Location.X;
                                vpSession.SessionBackgroundImage.Origin.Y = (double)drawBox1.BackgroundImage.Location.Y;
                                vpSession.SessionBackgroundImage.ImageScale = drawBox1.BackgroundImage.RelativeScale;
                                vpSession.SessionBackgroundImage.Visible = true;
                                SetModifiedState(true);
                                drawBox1.Refresh();
                                customPropertyGridSteeringPath.Refresh();
                            }
                        }
                        break;

                    case "Relative Scale:":
                        if (drawBox1.BackgroundImage != null)
                        {
                            // Scale flows one way, from the session setting to the board image.
                            drawBox1.BackgroundImage.RelativeScale = Convert.ToSingle(vpSession.SessionBackgroundImage.ImageScale);
                            drawBox1.Refresh();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when the segment collection editor closes, so a path rebuilt from edited segments
        /// is checked, processed, run and redrawn in one pass. It expects the grid's selected
        /// object to be a SteeringPathSegments.
        /// </summary>
        private void propertyGrid_SegmentCollectionFormClosed(object s, FormClosedEventArgs e)
        {
            SteeringPathSegments tsp = (SteeringPathSegments)customPropertyGridSteeringPath.SelectedObject;
            string errorText = tsp.CanRunVPathCore();
            if (errorText.Length == 0)
            {
                tsp.ProcessAlignmentGeometry();
                vpSession.RunVPathCore(tsp);
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                toolStripStatusLabel1.Text = tsp.GetCurrentVehiclePositionInfo();
                textBoxOutput.Text = tsp.GetSteeringPathPointsText().ToString();
            }
            else
            {
                toolStripStatusLabel1.Text = errorText;
            }
        }

        #endregion


        #region Custom Treeview events

        /// <summary>
        ///  Rename the Treenode, update the Property Grid and update the name in the VPath Session.
        /// </summary>
        void customTreeview1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // NodeLabelEditEventArgs.Label is null when the user cancels the edit or leaves the
            // text unchanged, and then nothing happens.
            if (e.Label != null)
            {
                // Only nodes tagged with a steering path can be renamed; edits on any other node
                // are cancelled.
                if (e.Node.Tag is SteeringPathBase)
                {
                    string currentName = customTreeview1.SelectedNode.Text;
                    // Ensure nodeText does not contain leading or trailing spaces or multiple internal spaces
                    string nodeText = e.Label.Trim();
                    // Splitting on spaces with empty entries removed, then rejoining with one
                    // space, collapses runs of spaces: "  Bus   Turn 2 " becomes "Bus Turn 2".
                    // Only the space character is collapsed; other whitespace such as tabs stays
                    // in place.
                    string[] cleanNodeText = nodeText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    nodeText = String.Join(" ", cleanNodeText);
                    // Check that nodeText contains only alphanumeric characters and whitespace
                    Regex r = new Regex("[^a-zA-Z0-9\\s]");
                    // The regex matches any character that is not a letter, digit or whitespace,
                    // so a match rejects the name; "Bus-Turn" fails on the hyphen.
                    if (!r.IsMatch(nodeText))
                    {
                        // The comparison ignores case, so a rename that only changes capitals,
                        // such as "bus turn" to "Bus Turn", counts as no change and is cancelled.
                        if (!nodeText.Equals(currentName, StringComparison.OrdinalIgnoreCase))
                        {
                            // A label made only of spaces trims to an empty nodeText, passes the
                            // regex and differs from the current name, so it arrives here and is
                            // rejected as blank.
                            if (e.Label.Length > 0 && nodeText.Length > 0)
                            {
                                SteeringPathBase sp = e.Node.Tag as SteeringPathBase;
                                // Check that the name supplied is not already in the list of steering paths
                                bool steeringPathNameIsNotUnique = false;
                                // Uniqueness is checked against every path in the session,
                                // ignoring case, and the loop stops at the first match.
                                foreach (SteeringPathBase tsp in vpSession.SessionSteeringPaths)
                                {
                                    steeringPathNameIsNotUnique = tsp.SteeringPathName.Equals(nodeText, StringComparison.OrdinalIgnoreCase);
                                    if (steeringPathNameIsNotUnique)
                                        break;
                                }
                                if (!steeringPathNameIsNotUnique)
                                {
                                    // Update the Steering Paths name
                                    sp.SteeringPathName = nodeText;
                                    // Update the names used in the property grid list
                                    sp.BuildExportModelNameHintList();
                                    // Both hint lists are rebuilt after the name changes, so the
                                    // grid offers names based on the new one.
                                    sp.BuildFunctionNameHintList();
                                    // Update the node name and text
                                    e.Node.Name = nodeText;
                                    // The node's Name and Text are set directly to the cleaned
                                    // text.
                                    e.Node.Text = nodeText;
                                    // The edit is cancelled even on success, so the tree view does
                                    // not then apply the raw e.Label over the cleaned text set
                                    // just above.
                                    e.CancelEdit = true;
                                    vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                                    toolStripStatusLabel1.Text = "";
                                    customPropertyGridSteeringPath.Refresh();
                                }
                                else
                                {
                                    e.CancelEdit = true;
                                    MessageBox.Show("Invalid.\nThe name already exists.", "Node Label Edit");
                                    // Reopens label editing so the user can correct the name
                                    // straight away.
                                    e.Node.BeginEdit();
                                }
                            }
                            else
                            {
                                e.CancelEdit = true;
                                MessageBox.Show("Invalid.\nThe label cannot be blank.", "Node Label Edit");
                                e.Node.BeginEdit();
                            }
                        }
                        else
                        {
                            e.CancelEdit = true;
                        }
                    }
                    else
                    {
                        e.CancelEdit = true;
                        MessageBox.Show("Invalid.\nThe label can contain alphanumeric characters or spaces only.", "Node Label Edit");
                         e.Node.BeginEdit();
                    }
                }
                else
                {
                    e.CancelEdit = true;
                }
            }                  
        }

        /// <summary>
        /// Selecting a node updates which options are active for it and resets the status strip.
        /// </summary>
        void customTreeview1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetActiveOptions(e.Node);
            StatusStripReset();
        }

        void customTreeview1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // The checked state is copied onto a steering path's IsCheckedInTree flag every time,
            // even while SkipTreeviewSelectedEvents is set, so the path's own flag stays in step
            // with the tree.
            TreeNode node = e.Node;
            if (node.Tag is SteeringPathBase)
            {
                (node.Tag as SteeringPathBase).IsCheckedInTree = node.Checked;
            }

            // While SkipTreeviewSelectedEvents is true the tree is being changed from code, so
            // redraws and selection changes are skipped here.
            if (!SkipTreeviewSelectedEvents)
            {
                // Nodes are matched by their display text. The background image node toggles only
                // the board image's visibility and then selects the root node.
                if (e.Node.Text == "Background Image")
                {
                    drawBox1.BackgroundImage.Visible = e.Node.Checked;
                    drawBox1.Refresh();
                    customTreeview1.SelectedNode = customTreeview1.Nodes[0];
                }
                else if (e.Node.Text == "Background Strings")
                {
                    // Checking the background strings node moves the selection to the root node
                    // and redraws with the tree's current drawing selection.
                    customTreeview1.SelectedNode = customTreeview1.Nodes[0];
                    vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                }
                else
                {
                    vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                    SkipTreeviewSelectedEvents = false;
                }
            }
        }

        void customTreeview1_DragDrop(object sender, DragEventArgs e)
        {
            // Only file-list drops are handled. Each dropped file is classified by LoadDroppedFile
            // and handled by the returned tag, one file at a time in the order given; unknown tags
            // are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                string sp;
                string fileContents = "";
                foreach (string filespec in files)
                {
                    fileContents = vpSession.LoadDroppedFile(filespec);
                    if (fileContents == "VPATH")
                    {
                        // LoadVPathRunFile returns the loaded path's name, which is used to look
                        // the path up in the session; if no path is found, the file is skipped.
                        sp = vpSession.LoadVPathRunFile(filespec);
                        SteeringPathBase selS = vpSession.GetSteeringPathByName(sp);
                        if (selS != null)
                        {
                            string errorText = selS.CanRunVPathCore();
                            if (errorText.Length == 0)
                            {
                                // The path is run before it is added to the tree and drawn.
                                vpSession.RunVPathCore(selS);
                                toolStripButton12d.Enabled = true;
                                drawBox1.SelectedShapes.Clear();
                                // The flag stops AfterCheck from redrawing or reselecting while
                                // the node is added and selected; it is cleared after the single
                                // DrawDetails call below.
                                SkipTreeviewSelectedEvents = true;
                                customTreeview1.AddSteeringPathToTree(selS);
                                customTreeview1.SetSelectedNode(selS.SteeringPathName);
                                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                                SkipTreeviewSelectedEvents = false;
                                SetModifiedState(true);
                                toolStripStatusLabel1.Text = selS.GetCurrentVehiclePositionInfo();
                            }
                            else
                            {
                                toolStripStatusLabel1.Text = errorText;
                            }
                        }
                    }
                    else if (fileContents == "GENIO")
                    {
                        // A GENIO file only changes the tree when the returned string contains
                        // "background". Then a Background Strings node is added and selected, the
                        // board redraws, and the view zooms to its extents.
                        sp = vpSession.LoadVPathGenio(filespec);
                        if (sp.Contains("background"))
                        {
                            SkipTreeviewSelectedEvents = true;
                            customTreeview1.AddBackgroundStringsNode();
                            customTreeview1.SetSelectedNode("Background Strings");
                            vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                            drawBox1.ZoomExtents();
                            SkipTreeviewSelectedEvents = false;
                            SetModifiedState(true);
                        }
                    }
                    else if (fileContents == "VPSESSION")
                    {
                        bool sessionWasLoaded = false; 
                        // The session file path is recorded before loading, and the modified state
                        // follows whether the load succeeded.
                        VPsession.SessionSettings.CurrentSessionFileSpec = filespec;
                        LoadSessionFile(filespec, out sessionWasLoaded);
                        SetModifiedState(sessionWasLoaded);
                    }
                    else if (fileContents == "STEERINGINPUTS")
                    {
                        // Steering inputs are applied to the path selected in the tree, which must
                        // be a SteeringPathInputs that can run; otherwise the loaded inputs are
                        // dropped.
                        IList<SteeringInput> si = LoadSteeringInputsFromFile(filespec);
                        if (si.Count() > 0)
                        {
                            string spName = customTreeview1.SelectedNode.Text;
                            SteeringPathBase selectedPath = vpSession.GetSteeringPathByName(spName);
                            if (selectedPath != null && selectedPath.GetType() == typeof(SteeringPathInputs))
                            {
                                SteeringPathInputs vpsp = (SteeringPathInputs)vpSession.GetSteeringPathByName(spName);
                                if (vpsp != null && vpsp.CanRunVPathCore().Length == 0)
                                {
                                    SetModifiedState(true);
                                    foreach (SteeringInput ssi in si)
                                    {
                                        // Each input moves the vehicle, is appended to the core's
                                        // steering inputs and calls CreateVPStrings, and the board
                                        // is redrawn once per input: three inputs give three moves
                                        // and three redraws.
                                        vpsp.MoveByDistanceAndSteeringInput(ssi.Distance, ssi.SteerAngle);

                                        vpsp.vpCoreSteeringPath.SteeringInputs.Add(new SteeringInput(ssi.Distance, ssi.SteerAngle));
                                        vpsp.CreateVPStrings();
                                        // The current outline index points at the last recorded
                                        // vehicle position, so the board shows the vehicle where
                                        // the latest input left it.
                                        vpsp.CurrentVehicleOutlineIndex = vpsp.vpCoreSweptPath.VehPos.Count()-1;
                                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void customTreeview1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Copy effect; anything else gets None, so the drop is
            // refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Hide the check box of the Vehicle Swept Paths node and draw nodes by default.
        /// </summary>
        void customTreeview1_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            try
            {
                // The swept paths node is found by its text and has its check box hidden each time
                // it is drawn.
                if (e.Node.Text == "Vehicle Swept Paths")
                {
                    e.Node.HideCheckBox();          // Prevents Vehicle Swept Paths from being checked
                }
                // DrawDefault set to true lets the tree view draw every node itself, so this
                // handler only adjusts the check box.
                e.DrawDefault = true;
            }
            catch (Exception exm)
            {
                // The message is shown and the exception is rethrown unchanged, so the error still
                // propagates.
                MessageBox.Show(exm.Message);
                throw;
            }
        }

        void customTreeview1_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts are ignored while a label is being edited, so letters typed into a name
            // are not taken as commands.
            if (!customTreeview1.SelectedNode.IsEditing)
            {
                // S selects the steering path in the drawing and T toggles the check state; both
                // mark the key handled and suppress its key press.
                if (e.KeyCode == Keys.S)
                {
                    SelectSteeringPathInDrawing();
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.T)
                {
                    ToggleChecked();
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.H)
                {
                    // H toggles highlighting of everything on the board and redraws, but does not
                    // mark the key handled, so normal key processing continues.
                    vpSession.HighlightAllInDrawingBoard = !vpSession.HighlightAllInDrawingBoard;
                    vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                }
                else
                {
                    // Do nothing
                }
            }
        }

        void customTreeview1_MouseUp(object sender, MouseEventArgs e)
        {
            System.Drawing.Point loc = new System.Drawing.Point(e.X, e.Y);
            TreeNode node = customTreeview1.GetNodeAt(loc);
            // A right click on a node makes it the selected node.
            if (node != null && e.Button == MouseButtons.Right)   //right click
            {
                // Reselecting the node that is already selected does not raise AfterSelect, so the
                // active options are set directly. For a different node, assigning SelectedNode
                // raises AfterSelect, which calls SetActiveOptions. Nodes are compared by text, so
                // two nodes with the same text count as the same node.
                if (customTreeview1.SelectedNode.Text == node.Text)
                {
                    SetActiveOptions(node);
                }
                else
                {
                    customTreeview1.SelectedNode = node;
                }
            }
        }

        #endregion


        #region Draw Box events

        /// <summary>
        /// A click on the board with no shape selected clears the temporary envelope. If grips are
        /// shown or an IP curve or spline was being edited, it also leaves edit mode and removes
        /// the grips.
        /// </summary>
        void drawBox1_Click(object sender, EventArgs e)
        {
            StatusStripReset();
            if (drawBox1.SelectedShapes.Count == 0)         // No shape was selected in the Drawing Board
            {
                ClearTempEnvelope();
                if (drawBox1.SelectionPoints.Count > 0 || IPcurvesExIsSelected || SplineIsSelected)
                {
                    ExitEditMode();
                    InEditMode(false);
                    toolStripStatusLabel1.Text = "";
                    drawBox1.SelectionPoints.Clear();
                    drawBox1.Refresh();
                }
            }
        }

        #endregion

        /// <summary>
        /// Draws grips only while an IP curve shape is selected; each grip gets two opposite filled
        /// magenta quarter circles and a circular outline.
        /// </summary>
        void drawBox1_DrawSelectionPoints(object sender, DrawEventArgs e)
        {
            if (IPcurvesExIsSelected)
            {
                // Some of these specifics are in DrawBox, but to keep the behaviour of this
                // SelectionPoint override consistent with the others, I have got the defs here.
                Color contrastColour = Color.Magenta;
                float handleSize = GripPickPixels;
                // Dividing the pixel size by the board scale gives the size in drawing units, so
                // grips keep the same screen size at any zoom: 8 pixels at a scale of 4 gives 2
                // units.
                float scaledSize = handleSize / drawBox1.Scale;
                foreach (Grip selectionPoint in drawBox1.SelectionPoints)
                {
                    using (SolidBrush handleBrush = new SolidBrush(contrastColour))
                    {
                        // Each pie's bounding box is centred on the grip. Sweeps of 90 degrees
                        // starting at 0 and 180 fill opposite quarters and leave the other two
                        // unfilled.
                        e.Graphics.FillPie(handleBrush, selectionPoint.Location.X - scaledSize / 2, selectionPoint.Location.Y - scaledSize / 2, scaledSize, scaledSize, 0, 90);
                        e.Graphics.FillPie(handleBrush, selectionPoint.Location.X - scaledSize / 2, selectionPoint.Location.Y - scaledSize / 2, scaledSize, scaledSize, 180, 90);
                    }
                    // The outline colour is chosen to contrast with the board background; a pen
                    // width of 0 draws a one-pixel line in GDI+ whatever the transform.
                    using (Pen outlinePen = new Pen(GetContrastYIQ(drawBox1.BackColor), 0))
                    {
                        outlinePen.Width = 0;
                        e.Graphics.DrawArc(outlinePen, selectionPoint.Location.X - scaledSize / 2, selectionPoint.Location.Y - scaledSize / 2, scaledSize, scaledSize, 0, 360);
                    }
                }
            }
            else
            {
                // For any other selection the grip list is emptied on each draw.
                drawBox1.SelectionPoints.Clear();
            }
        }

        /// <summary>
        /// The middle button previews an envelope for a single selected IP curve or spline shape.
        /// The right button either opens the insert grip menu or commits the edit.
        /// </summary>
        void drawBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Middle mouse button to generate the envelope.
            if (e.Button == MouseButtons.Middle)
            {
                if (IPcurvesExIsSelected || SplineIsSelected)
                {
                    if (drawBox1.SelectedShapes.Count() == 1)
                    {
                        // The temporary path is always built under the fixed name
                        // "TempForEnvelope". The update methods return a name, and an empty one
                        // skips the envelope.
                        string nameString = "TempForEnvelope";
                        if (IPcurvesExIsSelected)
                        {
                            // Grip positions are copied into plain points; with the shape's radii,
                            // its points and a nominal interval of 1.0 they define the temporary
                            // IP curve path.
                            List<PointF> grips = new List<PointF>();
                            foreach (Grip grip in IPcurvesExShape.Grips)
                            {
                                grips.Add(new System.Drawing.PointF(grip.X, grip.Y));
                            }
                            List<PointF> ipPoints = IPcurvesExShape.Points;
                            DoubleCollection ipRadii = IPcurvesExShape.ipRadii;
                            double nominalInterval = 1.0d;
                            nameString = vpSession.UpdateSteeringPathIPcurves(nameString, grips, ipRadii, ipPoints, nominalInterval);
                        }
                        else if (SplineIsSelected)
                        {
                            List<PointF> spgrips = new List<PointF>();
                            foreach (Grip grip in SPsplineShape.Grips)
                            {
                                spgrips.Add(new System.Drawing.PointF(grip.X, grip.Y));
                            }
                            // For splines the shape's own nominal interval is passed along with a
                            // second interval of 1.0.
                            double ipinterval = SPsplineShape.NominalInterval;
                            List<PointF> ipPoints = SPsplineShape.Points;
                            double spnominalInterval = 1.0d;
                            nameString = vpSession.UpdateSteeringPathHCUSP(nameString, spgrips, ipPoints, ipinterval, spnominalInterval);
                        }
                        if (nameString.Length > 0)
                        {
                            // The envelope is read only when the temporary path can run and
                            // RunVPathCore returns an empty string, meaning no error.
                            if (tempSPforEnvelope.CanRunVPathCore().Length == 0)
                            {
                                if (vpSession.RunVPathCore(tempSPforEnvelope).Length == 0)
                                {
                                    GetSelectedEnvelopePolygons("TempForEnvelope");
                                }
                            }
                        }
                    }
                }
            }

            //Right Mouse Button 
            if (e.Button == MouseButtons.Right)
            {
                if (IPcurvesExIsSelected || SplineIsSelected)
                {
                    if (drawBox1.SelectedShapes.Count() == 1)
                    {
                        if (IPcurvesExIsSelected)
                        {
                            // A right click on a grip of the selected shape opens the insert grip
                            // menu and keeps editing; a click anywhere else commits the edit and
                            // leaves edit mode.
                            if (IPcurvesExShape.PointIsGrip(drawBox1.MouseLocation))
                            {
                                //Get the list of grip points and display context menu.
                                contextMenuStrip_InsertGrip.Show(drawBox1, e.Location);
                            }
                            else
                            {
                                CommitSteeringPathChanges();
                                InEditMode(false);
                            }
                        }
                        else if (SplineIsSelected)
                        {
                            if (SPsplineShape.PointIsGrip(drawBox1.MouseLocation))
                            {
                                //Get the list of grip points and display context menu.
                                contextMenuStrip_InsertGrip.Show(drawBox1, e.Location);
                            }
                            else
                            {
                                CommitSteeringPathChanges();
                                InEditMode(false);
                            }
                        }
                        else
                        {
                            CommitSteeringPathChanges();
                            InEditMode(false);
                        }
                    }
                    else
                    {
                        // With no shape or several shapes selected, a right click also commits and
                        // leaves edit mode.
                        CommitSteeringPathChanges();
                        InEditMode(false);
                    }
                }
                else
                {
                    // When no IP curve or spline is selected, every right click commits and leaves
                    // edit mode.
                    CommitSteeringPathChanges();
                    InEditMode(false);
                }
            }
        }

        /// <summary>
        /// Shows the cursor position with the session translation distances added, rounded to one
        /// decimal: a board X of 12.34 with TranslateDistanceX of 1000 shows "X:1012.3".
        /// </summary>
        void drawBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // Show the pointer coordinates on the toolbar label, do this before checking the 'EditPointsMode'
            toolStripLabelCursorXY.Text = String.Format("X:{0} - Y:{1}", String.Format("{0:0.0}", drawBox1.MouseLocation.X + vpSession.SessionSettings.TranslateDistanceX),
                            String.Format("{0:0.0}", drawBox1.MouseLocation.Y + vpSession.SessionSettings.TranslateDistanceY));
            // Repaints the whole form on every mouse move, so the new coordinate text shows
            // immediately.
            this.Refresh();
            // While the background image is dragged and visible, its session origin follows the
            // snapped mouse position. The grid is refreshed so the displayed centre point updates
            // during the drag; other mouse modes are left to the board.
            if (drawBox1.MouseMode == MouseMode.DragBackgroundImage)
            {
                if (drawBox1.BackgroundImage != null)
                {
                    if (drawBox1.BackgroundImage.Visible == true)
                    {
                        vpSession.SessionBackgroundImage.Origin = new CGpoint2D((double)drawBox1.SnappedMouseLocation.X, (double)drawBox1.SnappedMouseLocation.Y);
                        customPropertyGridSteeringPath.Refresh();
                        toolStripStatusLabel1.Text = "";
                    }
                }
            }
            else
            {
                // DrawBox control handles this internally.
            }
        }

        void drawBox1_SelectionPointUserMoved(object sender, SelectionPointEventArgs e)
        {
        }
    }
}
