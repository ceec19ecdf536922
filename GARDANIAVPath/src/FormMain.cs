/*
 * Main window of a vehicle path application. It holds the current Session and shows its steering
 * paths in a tree view, a property grid and a drawing box, and it tracks whether the session has
 * unsaved changes. Load sets up the layout, the recent-files menu and the window placement from
 * application settings. Shown then loads a requested start file or offers a sample session, or,
 * when running inside 12d, loads or starts a steering path there. Spline and IP-curve edit state
 * lives in shared flags and saved grips, which Escape restores through ExitEditMode. Closing and
 * the File menu offer a save before changes are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Timers;                   
using GARDANIA.Win.Drawing; 
using GARDANIA.Geometry;
using GARDANIA.Interop12D;
using GARDANIA.VPathCore;
using GARDANIA.AutoCAD;
using GARDANIA.Monitors;
using System.Xml.Linq;



namespace GARDANIA.VPath
{
    public partial class FormMain : Form 
    {
    
        /// <summary>
        /// Session that every handler reads and draws from. It must be assigned through VPsession
        /// before the form loads, because Load and Shown dereference it without a null check.
        /// </summary>
        Session vpSession;
        /// <summary>
        /// Unsaved-changes flag. Closing, Open and the recent-files handler read it to decide
        /// whether to ask about saving first.
        /// </summary>
        private bool SessionIsModified = false;

        private Dictionary<string, InputString> InputStrings = new Dictionary<string, InputString>();
        private Dictionary<string, InputPoint> InputPoints = new Dictionary<string, InputPoint>();
        
        private const int MaxMruCount = 10;

        /// <summary>
        /// Spline shape under edit. While SplineIsSelected is true, ExitEditMode refills its Grips
        /// from savedGrips.
        /// </summary>
        private CubicSplineShape SPsplineShape;
        /// <summary>
        /// True while a new spline path is being picked point by point. ExitEditMode then unhooks
        /// UserAddPolyShapeVertex, stops point selection and removes the temporary tree node.
        /// </summary>
        bool addingSpline = false;
        bool SplineIsSelected = false;
        /// <summary>
        /// TurnAngleSelected and SegmentsSelected have nothing saved to restore. ExitEditMode only
        /// clears them and redraws.
        /// </summary>
        bool TurnAngleSelected = false;
        bool SegmentsSelected = false;
        /// <summary>
        /// IP-curves shape under edit. While IPcurvesExIsSelected is true, ExitEditMode restores
        /// both its grips and its ipRadii from the saved copies.
        /// </summary>
        IPAlignmentExShape IPcurvesExShape;
        bool addingIPcurvesEx = false;
        bool IPcurvesExIsSelected = false;
        /// <summary>
        /// Grips captured when a shape edit begins. ExitEditMode reads savedGrips.Count whenever a
        /// selection flag is set, so it must hold a list before either flag becomes true.
        /// </summary>
        List<ShapeGrip> savedGrips = null;
        /// <summary>
        /// Radii captured alongside savedGrips for an IP-curves shape. ExitEditMode copies them
        /// back and then empties this list.
        /// </summary>
        DoubleCollection savedipRadii = null;
        string tempTreeviewNodeText = "";
 

        /// <summary>
        /// Title prefix set in Load. In 12d mode with the preview window off, the 12d project name
        /// is appended in parentheses.
        /// </summary>
        private string WindowTitle;
        private int windowWidth;
        private int windowHeight;
        private FormWindowState windowState;
        /// <summary>
        /// When true, closing is treated as an unfinished exchange with 12d. The save prompt is
        /// replaced by an Abort/Retry/Ignore prompt that drives the socket.
        /// </summary>
        private bool collapsed = false;
        /// <summary>
        /// Load switches between these two sizes: 316 by 468 with the preview panel collapsed, and
        /// 616 by 468 with it shown.
        /// </summary>
        private System.Drawing.Size SizeWithOutPreview;
        private System.Drawing.Size SizeWithPreview;
        private bool SkipTreeviewSelectedEvents = false;

        private SteeringPathBase tempSPforEnvelope = null;
        private bool InsertBefore = false;
        private int InsertAt_GripIndex = -1;

        private string MessageFileSpec = string.Empty;

        private System.ComponentModel.IContainer components;
        private MenuStrip menuStripMain;
        private StatusStrip statusStripMain;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem previewToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem multipleVehiclesToolStripMenuItem;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem testToolStripMenuItem;
        private ContextMenuStrip contextMenuStripDrawBox;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripProgressBar toolStripProgressBar1;
        private ToolTip toolTip1;
        private SplitContainer splitContainerMain;
        private ToolStrip toolStripMain;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainerPreview;
        private DrawBox drawBox1;
        private ToolStrip toolStrip2;
        private ToolStripButton toolStripButtonZoomExtents;
        private ToolStripButton toolStripButtonRefresh;
        private TabControl tabControlPreview;
        private TabPage tabPageSession;
        private ToolStripButton toolStripButton12d;
        private ToolStripMenuItem timeStampFormatToolStripMenuItem;
        private ToolStripMenuItem testTranslateToolStripMenuItem;
        private ToolStripLabel toolStripLabelCursorXY;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem helpContentsToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private HelpProvider helpProvider1;
        private ToolStripMenuItem searchHelpToolStripMenuItem;
        private CustomTreeview customTreeview1;
        private ToolStripDropDownButton toolStripDropDownButtonNew;
        private ToolStripMenuItem newPathFrom12dToolStripMenuItem;
        private ToolStripMenuItem horizontalCubicSplineToolStripMenuItem1;
        private ToolStripMenuItem iPCurvesToolStripMenuItem1;
        private ToolStripMenuItem angleOfTurnToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem backgroundToolStripMenuItem;
        private ToolStripMenuItem elementsForm12dToolStripMenuItem;
        private ToolStripMenuItem elementsFromFileToolStripMenuItem;
        private ToolStripMenuItem imageToolStripMenuItem;
        private CustomPropertyGrid customPropertyGridSteeringPath;
        private TextBox textBoxOutput;
        private ToolStripMenuItem outputWindowToolStripMenuItem;
        private ToolStripButton toolStripButtonDelete1;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem vehicleEditorToolStripMenuItem;
        private ToolStripMenuItem backgroundImageToolStripMenuItem;
        private ToolStripMenuItem setScaleToolStripMenuItem;
        private ToolStripMenuItem setPositionToolStripMenuItem;
        private ToolStripMenuItem contextMenuBackgroundVisibility;
        private ToolStripMenuItem removeToolStripMenuItem1;
        private ToolStripMenuItem measureToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem printToolStripMenuItem;
        private ToolStripMenuItem printPreviewToolStripMenuItem;
        private ToolStripMenuItem compressStdVehicleFileToolStripMenuItem;
        private ToolStripMenuItem loadCompressedStdVehicleFileToolStripMenuItem;
        private ToolStripMenuItem devToolStripMenuItem;
        private ToolStripMenuItem createStandardVehicleBinFileToolStripMenuItem;
        private ToolStripMenuItem exploreToolStripMenuItem;
        private ToolStripMenuItem userConfigFolderToolStripMenuItem;
        private ToolStripMenuItem appDataFolderToolStripMenuItem;
        private ContextMenuStrip contextMenuStripPropertyGrid;
        private ToolStripMenuItem resetCategoryToolStripMenuItem;
        private ToolStripMenuItem resetPropertyToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem elementsFrom12dMultiPickToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem recentFilesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ContextMenuStrip contextMenuStripOutput;
        private ToolStripMenuItem sLOutputToolStripMenuItem;
        private ToolStripMenuItem steerinPathPointsToolStripMenuItem;
        private ToolStripMenuItem duplicateSelectedSteeringPathToolStripMenuItem;
        private ToolStripMenuItem vPathGenioToolStripMenuItem;
        private ToolStripMenuItem arcLineSegmentsToolStripMenuItem;
        private ContextMenuStrip contextMenuStripTreeview;
        private ToolStripMenuItem duplicateToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolStripMenuItem selectToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem1;
        private ToolStripMenuItem getSelectedSourceCodeToolStripMenuItem;
        private ToolStripMenuItem userDataFolderToolStripMenuItem;
        private ToolStripMenuItem menuItemVehAsText;
        private ToolStripMenuItem convertVehiclesFileToolStripMenuItem;
        private ToolStripMenuItem renameToolStripMenuItem;
        private ToolStripMenuItem backCalculateToolStripMenuItem;
        private ToolStripMenuItem duplicateUsingSteeringInputsToolStripMenuItem;
        private ToolStripMenuItem steeringInputsToolStripMenuItem;
        private ToolStripMenuItem clearSteeringInputsToolStripMenuItem;
        private ToolStripMenuItem refetchAll12dSteeringPathsToolStripMenuItem;
        private ToolStripMenuItem refetchThis12dSteeringPathToolStripMenuItem;
        private ToolStripMenuItem renamePick12dModelToolStripMenuItem;
        private ToolStripMenuItem toggleCheckedToolStripMenuItem;
        private ToolStripMenuItem toggleHighlightAllToolStripMenuItem;
        private ToolStripMenuItem pickManyPointsToolStripMenuItem;
        private ToolStripButton toolStripButtonAccept;
        private ToolStripMenuItem setScaleToolStripMenuItem1;
        private ToolStripMenuItem setLocationToolStripMenuItem;
        private ToolStripButton toolStripButtonACAD;
        private ToolStripMenuItem newPathFromAutoCADToolStripMenuItem;
        private ToolStripMenuItem refetchACADPolylineToolStripMenuItem;
        private ToolStripMenuItem eraseInAutoCADToolStripMenuItem;
        private ToolStripMenuItem replaceAutoCADPolylineToolStripMenuItem;
        private ToolStripMenuItem elementsFromAutoCADRegionToolStripMenuItem;
        private ToolStripMenuItem elementsFromAutoCADPickToolStripMenuItem;
        private ToolStripButton toolStripButtonACADDXF;
        private ContextMenuStrip contextMenuStrip_InsertGrip;
        private ToolStripMenuItem insertGrip_Before_ToolStripMenuItem;
        private ToolStripMenuItem insertGrip_After_ToolStripMenuItem;
        private ToolStripMenuItem zoomToThisPathToolStripMenuItem;
        private ToolStripMenuItem deleteGrip_ToolStripMenuItem;
        private ToolStripMenuItem zoomToBackgroundExtentsToolStripMenuItem;
        private ToolStripMenuItem directionOfPolylineToolStripMenuItem;
        private ToolStripMenuItem reverseOfPolylineToolStripMenuItem;
        private ToolStripMenuItem replaceDirectionOfPolylineToolStripMenuItem1;
        private ToolStripMenuItem replaceReverseOfPolylineToolStripMenuItem1;
        private ToolStripMenuItem updateAutoCADPolylineFromPathToolStripMenuItem;
        private ToolStripMenuItem exportPathToAutoCADToolStripMenuItem;

        
        
        /// <summary>
        /// The handler is attached only after InitializeComponent, because drawBox1 is created
        /// there.
        /// </summary>
        public FormMain() 
        {
            InitializeComponent();

            this.SessionIsModified = false;

            this.drawBox1.UserPointSelectCompleted += drawBox1_UserPointSelectCompleted;
        }


        /// <summary>
        /// Plain accessor over vpSession. Whoever creates the form sets it before the form is
        /// shown.
        /// </summary>
        public Session VPsession 
        {
            get { return vpSession; }
            set { vpSession = value; }
        }

        /// <summary>
        /// Runs before Shown and prepares the empty form: segment editor hook, recent files,
        /// display options, layout sizes and window placement. It does not load any session file;
        /// Shown does that.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e) 
        {
            // hook into propertyGrid CollectionEditor.. to be run as a dialogue
            SegmentCollectionEditor.SegmentFormClosed += propertyGrid_SegmentCollectionFormClosed;
            
            // The Recent Files menu starts disabled and is enabled only once an MRU entry that
            // still exists on disk has been added.
            recentFilesToolStripMenuItem.Enabled = false;
            // add some files to MRU   
            for (int i = GARDANIA.VPath.Properties.Settings.Default.MRU.Count - 1; i > -1; i--)
            {
               
                // Entries are visited from the last index to the first. Empty strings and files no
                // longer on disk are skipped, so they never reach the menu.
                var mruFileSpec = GARDANIA.VPath.Properties.Settings.Default.MRU[i];
                if (mruFileSpec != "" && File.Exists(mruFileSpec))
                {
                    this.AddToMruMenu(mruFileSpec, false);
                    this.recentFilesToolStripMenuItem.Enabled = true;
                }
            }
                     

            // custom Display options that are set globally via dbox
            this.vpSession.SessionSettings.VPoptions.Display.ApplyToDrawBox(this.drawBox1);

            // Options, Test and Dev menus are hidden on every load, whatever the designer set.
            optionsToolStripMenuItem.Visible = false;
            testToolStripMenuItem.Visible = false;
            devToolStripMenuItem.Visible = false;
            this.customTreeview1.InitialiseTreeview();
            // Mono's TextBox shows its own Undo/Cut/Copy menu ahead of the ContextMenuStrip.
            textBoxOutput.ContextMenu = null;

            SizeWithOutPreview = new Size(316, 468); // for narrower horizontal layout (default is 281 wide)
            SizeWithPreview = new Size(616, 468);
            // The form opens at the preview size. In 12d mode with the preview window turned off,
            // it is shrunk to SizeWithOutPreview further down.
            this.Size = SizeWithPreview; // first load

            this.toolStripProgressBar1.Visible = false;

            // expand Preview panel
            this.splitContainer1.Panel2Collapsed = false;
            // The session flag and the menu check are kept in step with the panel, because KeyDown
            // uses previewToolStripMenuItem.Checked to decide whether keys do anything.
            this.vpSession.PreviewVisible = true;
            previewToolStripMenuItem.Checked = true;
            // Setting the splitter distance to the container's height gives the first panel as
            // much of the preview area as the control allows.
            splitContainerPreview.SplitterDistance = splitContainerPreview.Height;

            this.toolStripButtonAccept.Visible = false; // spline option hide

            this.WindowTitle = "GARDANIA VPath: ";
            vpSession.Drawbox = drawBox1; // this is link to klude detection when enter VPathG via TMRVPGenio dll

            SetModifiedState(false);

            // In 12d mode the placement comes from the separate WindowPlacement12D setting, and
            // the cursor is moved 20 pixels inside the window's top-left corner.
            if (vpSession.IsIn12d)
            {
                WindowPlacement.SetPlacement(this.Handle, GARDANIA.VPath.Properties.Settings.Default.WindowPlacement12D);
                Cursor.Position = new System.Drawing.Point(this.Left + 20, this.Top + 20);
                // With the preview window disabled, the preview panel is collapsed, the menu and
                // session flags are cleared and tree checkboxes are turned off, so the form
                // becomes a narrow tree-only window.
                if (vpSession.SessionSettings.ShowPreviewWindow == false)
                {
                    splitContainer1.Panel2Collapsed = true;
                    previewToolStripMenuItem.Checked = false;
                    vpSession.PreviewVisible = false;
                    this.customTreeview1.CheckBoxes = false;
                    this.Size = SizeWithOutPreview;
                    this.WindowTitle = WindowTitle + "(" + vpSession.SessionSettings.ProjectName12d + ") ";
                }
            }
            else
            {
                WindowPlacement.SetPlacement(this.Handle, GARDANIA.VPath.Properties.Settings.Default.WindowPlacement);
            }
            // The location is replaced by whatever EnsureFormVisible returns for the form after
            // its saved placement has been applied.
            this.Location = GARDANIA.Monitors.MonitorHelpers.EnsureFormVisible(this);
        }

        /// <summary>
        /// Runs once the form is visible, so its prompts have an owner window. Outside 12d, a start
        /// file is loaded if it exists; otherwise the first-run sample setup runs, and an empty
        /// drawing gets a default zoom. Inside 12d, a steering path is either loaded for editing or
        /// started new. The AutoCAD check runs last in both modes.
        /// </summary>
        private async void FormMain_Shown(object sender, EventArgs e)
        {
            StatusStripReset();
            // NO MENU WHEN RUNNING 12D
            if (vpSession.IsIn12d == false)
            {
                // File.Exists returns false for a null or empty path, so an unset start file falls
                // through to the sample-setup branch.
                if (File.Exists(vpSession.FileSpecToLoadOnStart))
                {
                    bool isModified = false;
                    //load the recorded session file
                    VPsession.SessionSettings.CurrentSessionFileSpec = vpSession.FileSpecToLoadOnStart;
                    // The modified flag reported by the load is applied right after it, so a file
                    // the loader changed while reading it shows as modified.
                    LoadSessionFile(vpSession.FileSpecToLoadOnStart, out isModified);
                    SetModifiedState(isModified);
                    // reset 
                    vpSession.FileSpecToLoadOnStart = "";
                }
                else
                {
                    // NEW SESSION FILE - COPY SAMPLE VPSESSION FILE and Image to USER's FOLDER
                    try
                    {
                        // check for user settings and if absent copy example file....
                        string SampleFileSpec = Path.Combine(vpSession.SessionSettings.UserDataFolderSpec, "Example.vpsession");
                        // The sample session and image live in the user data folder. Each is
                        // copied from the application's base directory only when it is missing
                        // there and the source exists, so files already present are never
                        // overwritten.
                        string SampleImage = Path.Combine(vpSession.SessionSettings.UserDataFolderSpec, "Example.jpg");
                        string testPath = "";

                        // existingMruCount only ever reaches 0 or 1 because the loop stops at the first MRU file
                        // still on disk. The sample is offered only when none exist.
                        int existingMruCount = 0;
                        foreach (var mruFIle in GARDANIA.VPath.Properties.Settings.Default.MRU)
                        {
                            if (System.IO.File.Exists(mruFIle))
                            {
                                existingMruCount++;
                                break;
                            }
                        }
                        if (existingMruCount == 0) // NO MRU FOUND //first time using app - copy sample files..
                        {
                            if (!System.IO.File.Exists(SampleFileSpec))  // copy the example session file to the UserData folder
                            {
                                testPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.vpsession");
                                if (File.Exists(testPath))
                                {
                                    System.IO.File.Copy(testPath, SampleFileSpec);
                                }
                            }
                            if (!System.IO.File.Exists(SampleImage))  // copy the example image to the UserData folder
                            {
                                testPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.jpg");
                                if (File.Exists(testPath))
                                {
                                    System.IO.File.Copy(testPath, SampleImage);
                                }
                            }
                            // OFFER LOAD OF THE SAMPLE SESSION FILE.
                            DialogResult drslt = FlexibleMessageBox.Show(this, "Would you like to load a sample VPath session file ?", "TMRVPath", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (drslt == DialogResult.Yes)
                            {
                                bool isModified = false;
                                //load the recorded session file
                                VPsession.SessionSettings.CurrentSessionFileSpec = SampleFileSpec;
                                LoadSessionFile(SampleFileSpec, out isModified);
                                SetModifiedState(isModified);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // A failure while copying or loading the sample is reported, and startup
                        // continues without it.
                        FlexibleMessageBox.Show(this, "A problem occurred setting up the example file... skipping" + Environment.NewLine +x.Message, "TMRVPath", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // With nothing to draw, the view is zoomed to a 50 by 50 unit rectangle at the
                // origin, so an empty canvas starts from a fixed view.
                if (drawBox1.Shapes.Count() == 0)
                {   drawBox1.ZoomRectangle(new RectangleF(0, 0, 50, 50));  }
            }
            else  // Running in 12d environment
            {
                // Editing an existing path needs both a non-empty function name and the
                // interop12dEDIT mode. If either is missing, a new steering path is started
                // instead.
                if (vpSession.FunctionNameToLoadOnStart.Length > 0 && vpSession.SessionSettings.ApplicationMode == EnumApplicationMode.interop12dEDIT)
                {
                    await LoadSteeringPathFunction12d();
                }
                else
                {
                    LoadNewSreeringPath12d();
                }
            }
            // The AutoCAD check runs in both modes, after the startup load has finished.
            CheckAutoCADRunningSetOptions();
        }

        #region//==============================================================================================
        // EVENT IN EDIT MODE
        //==============================================================================================

        private void FormMain_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

        }


        /// <summary>
        /// Abandons the current edit. It removes any temporary envelope, stops point picking for a
        /// path being added and restores a selected IP-curves shape to the grips and radii saved
        /// when its selection began, or a selected spline shape to its saved grips.
        /// </summary>
        private void ExitEditMode()
        {
            ClearTempEnvelope();
            // Spline and IP-curve edits, including paths still being added, need restoring.
            // Turn-angle and segment edits only need their flags cleared.
            if (SplineIsSelected || IPcurvesExIsSelected || addingIPcurvesEx || addingSpline)
            {
                // A path still being picked is abandoned: the vertex handler is detached before
                // point selection ends, and its temporary tree node is removed.
                if (addingIPcurvesEx || addingSpline)
                {
                    drawBox1.UserPointSelect -= UserAddPolyShapeVertex;
                    drawBox1.ExitUserPointSelect();
                    customTreeview1.RemoveTempSteeringPathNode();
                }

                if (IPcurvesExIsSelected)
                {
                    // The shape's own Grips and ipRadii collections are cleared and refilled in
                    // place rather than replaced, so anything holding those collections sees the
                    // restored values.
                    IPcurvesExShape.Grips.Clear();
                    for (int i = 0; i < savedGrips.Count; i++)
                        IPcurvesExShape.Grips.Add(savedGrips[i]);
                    IPcurvesExShape.ipRadii.Clear();
                    for (int i = 0; i < savedipRadii.Count; i++)
                        IPcurvesExShape.ipRadii.Add(savedipRadii[i]);

                    // Only the radii copy is emptied here. savedGrips keeps its contents until the
                    // next edit replaces it.
                    savedipRadii.Clear();
                    drawBox1.SelectionPoints.Clear();
                }
                else if (SplineIsSelected)
                {
                    SPsplineShape.Grips.Clear();
                    for (int i = 0; i < savedGrips.Count; i++)
                        SPsplineShape.Grips.Add(savedGrips[i]);
                    drawBox1.SelectionPoints.Clear();
                }

                // All four flags are cleared whichever branch ran. The redraw then shows the
                // restored geometry for the items selected in the tree.
                SplineIsSelected = false;
                IPcurvesExIsSelected = false;
                addingSpline = false;
                addingIPcurvesEx = false;

                vpSession.DrawDetails(this.drawBox1, this.customTreeview1.SelectItemsToDraw());

                toolStripStatusLabel1.Text = "";
            }
            else if (TurnAngleSelected || SegmentsSelected)
            {
                TurnAngleSelected = false;
                SegmentsSelected = false;
                vpSession.DrawDetails(this.drawBox1, this.customTreeview1.SelectItemsToDraw());

                toolStripStatusLabel1.Text = "";
            }

            // InEditMode(false) runs in every case, including when no edit was active.
            InEditMode(false);

        }
        #endregion   // EVENT IN EDIT MODE

        /// <summary>
        /// Keys act only while the preview is shown. Escape cancels any edit. Shift with an arrow
        /// key steps the vehicle outline along the selected path: Down passes -1, Up 1, Left 0 and
        /// Right 2 to MoveCurrentVehicleOutlinePosition. It then recentres the view if set to,
        /// updates the status text, redraws and highlights the matching row in the output text.
        /// </summary>
        private void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (previewToolStripMenuItem.Checked)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    ExitEditMode();
                    this.InEditMode(false);
                    StatusStripReset();
                    return;
                }

                // int.MaxValue marks that no movement key was pressed. The real directions are -1,
                // 0, 1 and 2, so plain keys without Shift leave it unchanged and nothing moves.
                int direction = int.MaxValue;
                string pathName = "";

                // The comparison is an exact match, so Ctrl+Shift or Alt+Shift with an arrow key
                // does not move the outline.
                if (Control.ModifierKeys == Keys.Shift)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Down:
                            {
                                e.Handled = true;
                                direction = -1;
                                break;
                            }
                        case Keys.Up:
                            {
                                e.Handled = true;
                                direction = 1;
                                break;
                            }
                        case Keys.Left:
                            {
                                e.Handled = true;
                                direction = 0;
                                break;
                            }
                        case Keys.Right:
                            {
                                e.Handled = true;
                                direction = 2;
                                break;
                            }

                        // Any other key with Shift held returns without marking the event handled.
                        default:
                            return;
                    }
                }

                if (direction != int.MaxValue)
                {
                    pathName = customTreeview1.GetSelectedSteeringPathName();

                    SteeringPathBase SP = vpSession.GetSteeringPathByName(pathName);
                    // Nothing moves when the tree selection names no path, or when the path has
                    // not been run.
                    if (SP != null && SP.VPathHasBeenRun)
                    {
                        SP.MoveCurrentVehicleOutlinePosition(direction);

                        // The centre is recomputed with the session's translate distances.
                        // PointF.Empty, which is (0,0), counts as no centre, so the view is not
                        // moved then.
                        if (VPsession.SessionSettings.DefaultCentreVehicleOutline)
                        {
                            SP.SetCentrePointForDrawing(VPsession.SessionSettings.TranslateDistanceX, VPsession.SessionSettings.TranslateDistanceY);
                            if (SP.CentrePointForDrawing != PointF.Empty)
                            {
                                drawBox1.CenterPoint = SP.CentrePointForDrawing;
                            }
                        }
                        toolStripStatusLabel1.Text = SP.GetCurrentVehiclePositionInfo();

                        vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());

                        //  Synch the vehicle data in the output window - assuming in vectorByLink format -if selected
                        if (textBoxOutput.Lines.Count() > 12 && textBoxOutput.Lines[0].StartsWith("Type:"))
                        {
                            int lineNumber = 12 + SP.CurrentVehicleOutlineIndex;
                            // GetFirstCharIndexFromLine returns -1 for a line beyond the text. The
                            // caret is then put at the end, with nothing highlighted.
                            int charIndex = textBoxOutput.GetFirstCharIndexFromLine(lineNumber);

                            // Make sure that the target line exists.
                            if (charIndex < 0)
                            {
                                textBoxOutput.Select(textBoxOutput.Text.Length, 0);
                                return;
                            }

                            // The row ends at the next Environment.NewLine. On a last row with no
                            // line break the text length is used, so the selection covers the row
                            // without its terminator.
                            int endPos = textBoxOutput.Text.IndexOf(Environment.NewLine, charIndex);
                            if (endPos < 0)
                            {
                                endPos = textBoxOutput.Text.Length;
                            }
                            // Do the selection.

                            textBoxOutput.Select(charIndex, endPos - charIndex);
                            textBoxOutput.ScrollToCaret();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether the form may close, then persists settings. If collapsed is set, the 12d
        /// socket prompt runs. Otherwise, unsaved changes get a save prompt. Any outcome that
        /// leaves CloseOK false cancels the close.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {

            bool CloseOK = true;

            if (collapsed)
            {
                // Abort cancels any running socket task, sends the process and finish clicks, and
                // lets the form close. Retry resends the process click and keeps the form open.
                // Ignore cancels the running task, resends the process click and keeps the form
                // open.
                StringBuilder sB = new StringBuilder("12d Model may have missed the last request message.....\n\n");
                sB.AppendLine("  Abort to exit TMRVPath.");
                sB.AppendLine("  Retry to attempt to process the current request message.");
                sB.AppendLine("  Ignore to cancel the current request message and continue.");

                DialogResult rslt = FlexibleMessageBox.Show(this,
                                                    sB.ToString(),
                                                    "TMRVPath",
                                                    MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Question);
                if (rslt == DialogResult.Abort)
                {
                    SocketHolder.Socket.CancellTaskIfRunning();
                    SocketHolder.Socket.SendProcessClick();
                    SocketHolder.Socket.SendFinishClick();
                    CloseOK = true;
                }
                else if (rslt == DialogResult.Retry)
                {
                    CloseOK = false;
                    e.Cancel = true;
                    SocketHolder.Socket.SendProcessClick();
                }
                else if (rslt == DialogResult.Ignore)
                {
                    CloseOK = false;
                    e.Cancel = true;
                    SocketHolder.Socket.CancellTaskIfRunning();
                    SocketHolder.Socket.SendProcessClick();
                }
            }
            else if (SessionIsModified)
            {

                // Yes saves, No closes without saving, and Cancel keeps the form open. A file that
                // no longer exists on disk goes through Save As. A save that fails or is cancelled
                // keeps the form open too.
                DialogResult rslt = FlexibleMessageBox.Show(this, "Save this session ?",
                                                    "TMRVPath",
                                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (rslt == DialogResult.Yes)
                {
                    if (File.Exists(vpSession.SessionSettings.CurrentSessionFileSpec))
                        CloseOK = SaveExistingSessionFile();
                    else
                        CloseOK = SaveAsNewSessionFile();
                }
                else if (rslt == DialogResult.Cancel)
                    CloseOK = false;
            }

            // A permitted close saves user settings, stores the window placement in the 12d or
            // standalone setting matching how the form was opened, and then persists settings
            // once.
            if (CloseOK)
            {
                SaveUserSettings();

                if (vpSession.IsIn12d)
                    GARDANIA.VPath.Properties.Settings.Default.WindowPlacement12D = WindowPlacement.GetPlacement(this.Handle);
                else
                    GARDANIA.VPath.Properties.Settings.Default.WindowPlacement = WindowPlacement.GetPlacement(this.Handle);

                GARDANIA.VPath.Properties.Settings.Default.Save();

                // In 12d mode the macro configuration is updated from MacroDebugPrint. The work
                // folder is removed only when DeleteWorkFiles12d is set, the folder exists and
                // DeleteWorkFiles reports success. Directory.Delete without the recursive flag
                // throws if anything is still inside.
                if (vpSession.IsIn12d)
                {
                    // remove any preceeding comment marker  '//'
                    this.UpdateMacroConfig(vpSession.SessionSettings.MacroDebugPrint);
                    if (vpSession.SessionSettings.DeleteWorkFiles12d)
                    {
                        if (System.IO.Directory.Exists(vpSession.SessionSettings.VpathFolder12d))
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(vpSession.SessionSettings.VpathFolder12d);

                            if (FormRecalc.DeleteWorkFiles(dirInfo))
                            {
                                System.IO.Directory.Delete(dirInfo.FullName);
                            }
                        }
                    }
                }
            }
            else
                e.Cancel = true;
        }
     
    #region//=========================================================================================
    //FILE MENU
    //=========================================================================================

        private void DropDownOpeningGeneric(object sender, EventArgs e)
        {
            StatusStripReset();
        }

        private void fileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StatusStripReset();
        }

        /// <summary>
        /// Each recent-file item carries its full path in Tag. A sender that is not a menu item, or
        /// an empty Tag, does nothing. A path no longer on disk only drops the item from the menu
        /// strip that owns it.
        /// </summary>
        private void CommandRecentFiles_Click(object sender, System.EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null)
            {
                return;
            }

            var filePath = item.Tag as string;
            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    bool isModified = false;
                    try
                    {
                        // This prompt has no Cancel option: No loads the chosen file without
                        // saving, and a save that fails or is cancelled keeps the current session.
                        if (SessionIsModified)
                        {
                            DialogResult drslt = FlexibleMessageBox.Show(this, "Save this session?", "TMRVPath", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (drslt == DialogResult.Yes)
                            {
                                // A current file spec that is not on disk, such as "Untitled", is
                                // saved through Save As instead of overwriting.
                                if (File.Exists(vpSession.SessionSettings.CurrentSessionFileSpec))
                                {
                                    if (!SaveExistingSessionFile())
                                        return;
                                }
                                else if (!SaveAsNewSessionFile())
                                    return;
                            }
                        }
                        // isModified starts false, so a load that throws before setting it leaves
                        // the session marked unmodified, because SetModifiedState runs after the
                        // catch.
                        VPsession.SessionSettings.CurrentSessionFileSpec = filePath;
                        LoadSessionFile(filePath, out isModified);
                    }
                    catch (Exception erx)
                    {
                        MessageBox.Show(this, "An error occurred loading session file:" + Environment.NewLine + erx.Message, "VPath - open session file",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    SetModifiedState(isModified);
                }
                else
                {
                    MessageBox.Show("The selected file cannot be found. Removing from this list.");
                    item.Owner.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Offers to save unsaved changes, then lets the user pick a session file to load. The
        /// dialog starts in the 12d project folder inside 12d. Outside 12d it starts in the user
        /// data folder, falling back to C:\SharedData if that exists, or to the dialog's default.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A save that fails or is cancelled keeps the current session.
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

            string initialFolder;
            if (vpSession.IsIn12d)
            {
                initialFolder = vpSession.SessionSettings.ProjectFolder12d; 
            }
            else
            {
                initialFolder = vpSession.SessionSettings.UserDataFolderSpec;
                if (!Directory.Exists(initialFolder))
                {
                    initialFolder = Directory.Exists(@"C:\SharedData") ? @"C:\SharedData" : "";
                }
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "VPath Session|*.vpsession";
            dialog.Title = "Open existing VPath session File";

            dialog.InitialDirectory = initialFolder;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    bool isModified = false;
                    vpSession.SessionSettings.CurrentSessionFileSpec = dialog.FileName;
                    LoadSessionFile(dialog.FileName, out isModified);
                    if (!vpSession.IsIn12d)
                    {
                       // Outside 12d the user data folder follows the opened file, so the next
                       // Open starts in that file's folder.
                       vpSession.SessionSettings.UserDataFolderSpec = System.IO.Path.GetDirectoryName(dialog.FileName);
                    }
                    
                    SetModifiedState(isModified);
                }
                catch (Exception erx)
                {
                    // On a failed load only the error is shown; SetModifiedState is skipped, so
                    // the modified state stays as it was.
                    MessageBox.Show(this, "An error occurred loading session file:" + Environment.NewLine + erx.Message, "VPath - open session file",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The literal "Untitled" marks a session that has never been saved, so it goes through
        /// Save As. Any other spec is saved in place. The status line changes only when the save
        /// succeeds.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (vpSession.SessionSettings.CurrentSessionFileSpec == "Untitled")
            {
                // new file or untitled file
                if (this.SaveAsNewSessionFile())
                    toolStripStatusLabel1.Text = "Session saved: " + vpSession.SessionSettings.CurrentSessionFileSpec;
            }
            else // existing file
            {

                    if (this.SaveExistingSessionFile())
                        toolStripStatusLabel1.Text = "Session saved: " + vpSession.SessionSettings.CurrentSessionFileSpec;
            }          

        }

        /// <summary>
        /// Unlike Save, the result of Save As is not shown in the status line.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAsNewSessionFile();
        }

    #endregion // FILE MENU     
         
    }
}
