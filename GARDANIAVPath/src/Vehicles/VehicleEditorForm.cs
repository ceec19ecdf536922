/*
 * A Windows Forms editor that lists standard and custom vehicles in a tree, draws the selected
 * vehicle and unit through two drawing agents, and shows the selection in a property grid that can
 * only be edited for custom items. Selecting a tree node sets EditMode first and then
 * CurrentVehicle and CurrentUnit, whose setters switch the toolbar, make the grid read only or
 * editable, and hook unit change events. Commands on the browser context menu copy a node's object
 * into StoredObject, paste copies of it into custom vehicles, delete, export to XML or import from
 * XML, and dragging reorders custom vehicles. IsModified shows unsaved state on the Modified label
 * and the Save button, and closing the form offers to save through SaveCustomVehicleFile. A custom
 * vehicle whose name is in CustomVehilcesInUse can't be renamed from the tree or deleted.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GARDANIA.VPath.Core;
using GARDANIA.Win.Drawing;

#endregion

namespace GARDANIA.VPath.Vehicles
{
    public partial class VehicleEditorForm : Form
    {

        #region Fields

        /// <summary>
        /// Public flag, set false in the constructor and true only after SaveToFileXML returns
        /// without an exception; it stays true even if later edits leave the file out of date
        /// again.
        /// </summary>
        public bool                 CustomVehicleFileSaved;
        /// <summary>
        /// Backing field for CurrentVehicle, written last in its setter, after the grid and labels
        /// have been updated.
        /// </summary>
        private Vehicle             currentVehicle;
        /// <summary>
        /// Backing field for CurrentUnit; the setter compares against it to decide whether to
        /// unhook the old unit's events and hook the new one's.
        /// </summary>
        private Unit                currentUnit;
        /// <summary>
        /// Backing field for EditMode. The setter does nothing when the new value equals this
        /// field, so the constructor hides the editor toolbar and split container itself rather
        /// than relying on a mode switch.
        /// </summary>
        private EditMode            editMode;
        /// <summary>
        /// Backing field for IsModified; only the property setter keeps it in step with the
        /// Modified label and the Save button.
        /// </summary>
        private bool                isModified;
        /// <summary>
        /// Used as the starting folder of the export and import file dialogs; import falls back to
        /// an empty folder when it doesn't exist, while export passes it as given.
        /// </summary>
        private string              userDataFolder;
        /// <summary>
        /// Stays null until the first property edit in the grid, then collects vehicle names, each
        /// added once; the name is taken at the time of the edit, so a vehicle edited before and
        /// after a rename is listed under both names.
        /// </summary>
        public List<string>         ModifiedVehicles;

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="standardVehicles">Collection of standard vehicles</param>
        /// <param name="customVehicles">Collection of custom vehicles</param>
        /// <param name="CustomVehiclesInUse">List of custom vehicles used by steering paths this session</param>
        /// <param name="userDataFolder">User USERDATA folder name</param>
        public VehicleEditorForm( VehicleCollection standardVehicles, CustomVehicleCollection customVehicles, string userDataFolder, List<string> CustomVehiclesInUse )
        {
            // Must run before anything below, because every following statement reads or writes
            // controls that InitializeComponent creates.
            InitializeComponent();

            this.userDataFolder     = userDataFolder;
            // Names in this list block renaming from the tree, deleting, and (through the
            // ReadOnlyAttribute flag) editing the Name property in the grid.
            this.CustomVehilcesInUse = CustomVehiclesInUse;
            this.StandardVehicles   = standardVehicles;
            this.CustomVehicles     = customVehicles;
            CustomVehicleFileSaved  = false;

            // One Collection object is given to both draw boxes, so adding or removing a scale
            // here affects the vehicle preview and the unit editor alike.
            Collection<float> availableScales = new Collection<float>() { 30, 40, 50, 60 };

            this.drawBoxUnit.AvailableScales = availableScales;
            this.drawBoxVehicle.AvailableScales = availableScales;

            // Overrides the designer's scale of 75 with 40, which is one of the values in
            // availableScales.
            this.drawBoxUnit.Scale = 40;
            // Snap values in the order the combo box lists them; LoadSnapComboBox shows the 0
            // entry as "None" and the combo's index is handed straight to drawBoxUnit.SnapIndex.
            Collection<float> availableSnaps = new Collection<float>() { 0f, 0.01f, 0.1f, 1f };

            this.drawBoxUnit.AvailableSnaps = availableSnaps;
            // Keeps cbxSnap following snap changes made inside the unit draw box;
            // cbxSnap_SelectedIndexChanged carries changes the other way.
            this.drawBoxUnit.SnapChanged += new EventHandler<EventArgs>(drawBoxUnit_SnapChanged);

            // Must come after AvailableSnaps is set, since the combo items are built from it; its
            // final SelectedIndex of 2 selects the 0.1 entry and writes that index back to
            // drawBoxUnit.
            LoadSnapComboBox();
            // The agents are built after the draw boxes have their scales and snaps; the unit
            // agent also gets the property grid.
            this.VehicleDrawingAgent = new VehicleDrawingAgent( drawBoxVehicle );
            this.UnitDrawingAgent = new UnitDrawingAgent( drawBoxUnit, rPropertyGrid1 );

            // For now initialise editor toolbar to be hidden.
            this.toolStripEditor.Visible = false;
            // Same state as the EditMode.None case of the EditMode setter, which won't run for a
            // value equal to the field's current one.
            this.splitContainerEditor.Visible = false;
            // This handler only writes a trace line to the console; the preview's content comes
            // from VehicleDrawingAgent.
            this.drawBoxVehicle.DrawGraphics += new EventHandler<DrawEventArgs>( drawBoxVehicle_DrawGraphics );

            btnSave.Enabled = false;

            // Save is enabled when any custom vehicle already reports IsModified on entry; only
            // the button changes here, the isModified field and the Modified label stay as they
            // are.
            if(customVehicles.Where(v => { return v.IsModified; }).Count() > 0)
            {
                btnSave.Enabled = true;
            }

        }

        /// <summary>
        /// Writes the method name to the console on each DrawGraphics event and draws nothing.
        /// </summary>
        private void drawBoxVehicle_DrawGraphics( object sender, DrawEventArgs e )
        {
            System.Console.WriteLine( "drawBoxVehicle_DrawGraphics" );
        }

        #endregion


        #region Properties

        /// <summary>
        /// The list of custom vehicles in use by steering paths this session.
        /// </summary>
        private List<string> CustomVehilcesInUse
        {
            // The list object given to the constructor is kept and searched by name on every
            // custom vehicle selection, label edit and delete.
            get;
            set;
        }

        /// <summary>
        /// Collection of standard vehicles.
        /// </summary>
        private VehicleCollection StandardVehicles
        {
            get;
            set;
        }

        /// <summary>
        /// Collection of custom vehicles.
        /// </summary>
        private CustomVehicleCollection CustomVehicles
        {
            // Its IsModified value feeds the form's IsModified after tree label edits, grid edits
            // of a custom vehicle and unit ModifiedChanged events; paste, drag, delete and import
            // set the form's IsModified to true directly instead.
            get;
            set;
        }

        /// <summary>
        /// Drawing agent for vehicle preview.
        /// </summary>
        private VehicleDrawingAgent VehicleDrawingAgent
        {
            // Drives the upper preview: its Vehicle and CurrentUnit are set from tree selections
            // and UpdateDisplay is called after each change that affects the drawing.
            get;
            set;
        }

        /// <summary>
        /// Drawing agent for unit editor.
        /// </summary>
        private UnitDrawingAgent UnitDrawingAgent
        {
            // Drives the unit drawing; btnUndo_Click calls UndoEdit on the unit held here, not on
            // CurrentUnit.
            get;
            set;
        }

        /// <summary>
        /// Current selected node in the vehicle editor treeview.
        /// </summary>
        private TreeNode CurrentNode
        {
            // The node last painted with highlight colours in treeView1_AfterSelect, kept so its
            // colours can be reset when another node is selected.
            get;
            set;
        }

        /// <summary>
        /// Stored object - used for Copy/Paste procedure.
        /// </summary>
        private object StoredObject
        {
            // Holds the Tag of the node on which Copy was chosen, as the same object reference;
            // Paste makes the copy, so edits made to the source after Copy and before Paste are
            // carried into the pasted item.
            get;
            set;
        }

        /// <summary>
        /// Currently selected vehicle.
        /// </summary>
        private Vehicle CurrentVehicle
        {
            get
            {
                return currentVehicle;
            }
            set
            {
                // A null vehicle clears the grid and the browser label, but lblCurrentEditTarget
                // keeps its last text.
                if (value != null)
                {
                    // Only this branch makes the grid editable for a vehicle, and it relies on
                    // EditMode being set before this setter runs, as treeView1_AfterSelect does;
                    // in Unit mode the vehicle falls to the read-only branch and the CurrentUnit
                    // setter called next replaces it in the grid.
                    if (value is CustomVehicle && this.EditMode == EditMode.Vehicle)
                    {
                        string customVehicleName = value.Name;

                        // Reads the ReadOnlyAttribute that TypeDescriptor holds for the Name
                        // property of the vehicle's runtime type.
                        ReadOnlyAttribute attr = (ReadOnlyAttribute)System.ComponentModel.TypeDescriptor.GetProperties( value.GetType() )["Name"].Attributes[typeof( ReadOnlyAttribute )];
                        // The flag is written into the ReadOnlyAttribute that TypeDescriptor holds
                        // for the type's Name property, so it applies to every object of that type
                        // shown in the grid. It is reset each time a custom vehicle is selected in
                        // Vehicle mode. The flag is true exactly when the vehicle's name is in
                        // CustomVehilcesInUse. This relies on the non-public field, named
                        // "isReadOnly" on .NET and "<IsReadOnly>k__BackingField" on Mono.
                        ( attr.GetType().GetField( "isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ) ?? attr.GetType().GetField( "<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ) ).SetValue( attr, CustomVehilcesInUse.Contains( customVehicleName ) );
                        // The grid gets the object after the flag is written, so it builds its
                        // rows with Name already read only or editable.
                        rPropertyGrid1.SelectedObject = value;
                        rPropertyGrid1.ReadOnly = false;
                        rPropertyGrid1.Refresh();
                        this.lblCurrentEditTarget.Text = value.Name;
                    }
                    else
                    {
                        // Standard vehicles, and custom vehicles outside Vehicle mode, are shown
                        // but can't be edited.
                        this.rPropertyGrid1.SelectedObject = value;
                        this.rPropertyGrid1.ReadOnly = true;
                        rPropertyGrid1.Refresh();
                        this.lblCurrentEditTarget.Text = value.Name;
                    }

                    // The browser toolbar shows LongName, while the editor toolbar shows Name.
                    this.lblCurrentVehicle.Text = value.LongName;
                }
                else
                {
                    this.rPropertyGrid1.SelectedObject = null;
                    this.lblCurrentVehicle.Text = string.Empty;
                }
                this.currentVehicle = value;
            }
        }

        /// <summary>
        /// Current selected unit.
        /// </summary>
        private Unit CurrentUnit
        {
            get
            {
                return currentUnit;
            }
            set
            {
                // Skips everything when the same unit is assigned again, so event handlers are
                // never hooked twice on one unit.
                if (value != this.currentUnit)
                {
                    // Unhooks under the same custom-vehicle test that was used when hooking, so a
                    // standard unit is never unhooked and a custom unit is never left hooked after
                    // it is replaced.
                    if ((currentUnit != null) && (currentUnit.Vehicle is CustomVehicle))
                    {
                        currentUnit.PropertyChanged -= new PropertyChangedEventHandler( CurrentUnit_PropertyChanged );
                        currentUnit.ModifiedChanged -= new EventHandler<EventArgs>( CurrentUnit_ModifiedChanged );
                    }

                    // The field changes before the new unit is hooked, so
                    // CurrentUnit_ModifiedChanged reads the new unit if it fires.
                    this.currentUnit = value;
                    
                    // Only units of custom vehicles are editable and hooked; the Undo button
                    // starts enabled when the unit already carries edits.
                    if((value != null) && (value.Vehicle is CustomVehicle))
                    {

                        this.rPropertyGrid1.SelectedObject = value;
                        this.rPropertyGrid1.ReadOnly = false;
                        this.lblCurrentEditTarget.Text = value.LongName;
                        value.PropertyChanged += new PropertyChangedEventHandler( CurrentUnit_PropertyChanged );
                        value.ModifiedChanged += new EventHandler<EventArgs>( CurrentUnit_ModifiedChanged );
                        this.btnUndo.Enabled = value.IsModified;
                    }
                    else if (value != null && value.Vehicle != null)
                    {
                        this.rPropertyGrid1.SelectedObject = value;
                        this.rPropertyGrid1.ReadOnly = true;
                        this.lblCurrentEditTarget.Text = value.LongName;
                    }
                }
            }
        }

        /// <summary>
        /// Get/set the edit mode.
        /// </summary>
        private EditMode EditMode
        {
            get
            {
                return editMode;
            }
            set
            {
                // Layout changes, including the splitter move, happen only when the mode really
                // changes, so selecting another node of the same kind keeps the current layout.
                if (value != editMode)
                {
                    editMode = value;

                    switch (value)
                    {
                        // Hides both the editor toolbar and the editor panel.
                        case EditMode.None:
                            this.toolStripEditor.Visible = false;
                            this.splitContainerEditor.Visible = false;
                            break;

                        // Vehicle and StandardVehicle differ only in the caption; whether the grid
                        // is editable is decided by the CurrentVehicle setter. The unit drawing
                        // panel is collapsed and the grid's name column is set to 40 pixels.
                        case EditMode.Vehicle:
                            
                            this.lblEdit.Text = "Edit Vehicle:";
                            this.btnUndo.Visible = false;
                            this.lblSnap.Visible = false;
                            this.cbxSnap.Visible = false;
                            this.toolStripEditor.Visible = true;
                            this.splitContainerEditor.Panel2Collapsed = true;
                            this.splitContainerEditor.Visible = true;
                            this.MoveSplitter( this.rPropertyGrid1, 40 );
                            break;

                        case EditMode.StandardVehicle:

                            this.lblEdit.Text = "(Read Only) Vehicle:";
                            this.btnUndo.Visible = false;
                            this.lblSnap.Visible = false;
                            this.cbxSnap.Visible = false;
                            this.toolStripEditor.Visible = true;
                            this.splitContainerEditor.Panel2Collapsed = true;
                            this.splitContainerEditor.Visible = true;
                            this.MoveSplitter( this.rPropertyGrid1, 40 );
                            break;

                        // The only mode that shows Undo and the snap controls; the unit drawing
                        // panel is shown and the name column is widened to 100 pixels.
                        case EditMode.Unit:

                            this.lblEdit.Text = "Edit Unit:";
                            this.btnUndo.Visible = true;
                            this.lblSnap.Visible = true;
                            this.cbxSnap.Visible = true;
                            this.toolStripEditor.Visible = true;
                            this.splitContainerEditor.Panel2Collapsed = false;
                            this.splitContainerEditor.Visible = true;
                            this.MoveSplitter( this.rPropertyGrid1, 100 );
                            break;

                        // Shows the unit drawing beside the grid, as in Unit mode, but without
                        // Undo or snapping.
                        case EditMode.StandardUnit:

                            this.lblEdit.Text = "(Read Only) Unit:";
                            this.btnUndo.Visible = false;
                            this.lblSnap.Visible = false;
                            this.cbxSnap.Visible = false;
                            this.toolStripEditor.Visible = true;
                            this.splitContainerEditor.Panel2Collapsed = false;
                            this.splitContainerEditor.Visible = true;
                            this.MoveSplitter( this.rPropertyGrid1, 100 );
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Get/set the modified state of CUstom Vehicles.
        /// </summary>
        private bool IsModified
        {
            get
            {
                return isModified;
            }
            set
            {
                // Writes all three values even when they are unchanged, so setting it again
                // re-enables or disables the label and Save button in step.
                this.isModified = value;
                this.lblModified.Enabled = value;
                this.btnSave.Enabled = value;
            }
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Initialise the vehicle selector display.
        /// </summary>
        private void PopulateVehicleTree()
        {
            // Clears first so a repeated call rebuilds the tree instead of adding duplicates;
            // BeginUpdate and EndUpdate keep it from redrawing per node.
            this.treeView1.BeginUpdate();
            this.treeView1.Nodes.Clear();

            // The three group nodes have no Tag; later handlers recognise them only by these
            // texts, so "Custom Vehicles" and "Standard Vehicles" must match the strings tested in
            // treeView1_MouseDown and contextMenuBrowser_ItemClicked.
            TreeNode rootNode = treeView1.Nodes.Add("All Vehicles");
            TreeNode standardVehicles = rootNode.Nodes.Add("Standard Vehicles");
            TreeNode customVehicles = rootNode.Nodes.Add("Custom Vehicles");

            // Used to allow pasting custom vehicles and units
            standardVehicles.ContextMenuStrip = contextMenuBrowser;
            customVehicles.ContextMenuStrip = contextMenuBrowser;

            // Each node's Tag holds the vehicle or unit object itself, and selection, menus, paste
            // and delete all decide what to do by the Tag's type.
            foreach (Vehicle vehicle in this.StandardVehicles)
            {
                TreeNode vehicleNode = new TreeNode( vehicle.Name );

                vehicleNode.ToolTipText = vehicle.Description;
                vehicleNode.Tag = vehicle;
                vehicleNode.ContextMenuStrip = contextMenuBrowser;
                standardVehicles.Nodes.Add( vehicleNode );

                // Used to allow copy to clipboard.
                
                foreach (Unit unit in vehicle.Units)
                {
                    TreeNode unitNode = new TreeNode( unit.Name );

                    unitNode.Tag = unit;
                    unitNode.ContextMenuStrip = contextMenuBrowser;
                    vehicleNode.Nodes.Add( unitNode );
                }
            }

            // The loop variable is typed CustomVehicle, so an element of another type in
            // CustomVehicles would raise an InvalidCastException here.
            foreach (CustomVehicle vehicle in this.CustomVehicles)
            {
                TreeNode vehicleNode = new TreeNode( vehicle.Name );

                vehicleNode.ToolTipText = vehicle.Description;
                vehicleNode.Tag = vehicle;

                // Used to allow pasting
                vehicleNode.ContextMenuStrip = contextMenuBrowser;
                customVehicles.Nodes.Add( vehicleNode );

                foreach (Unit unit in vehicle.Units)
                {
                    TreeNode unitNode = new TreeNode( unit.Name );

                    unitNode.Tag = unit;
                    unitNode.ContextMenuStrip = contextMenuBrowser;
                    vehicleNode.Nodes.Add( unitNode );
                }
            }

            // Only the root is expanded, showing the two group nodes with their vehicles
            // collapsed.
            this.treeView1.Nodes[0].Expand();
            this.treeView1.EndUpdate();
        }

        /// <summary>
        /// Ask the user if they want to save any unsaved changes before exiting the form.
        /// </summary>
        /// <returns></returns>
        private bool AskToSaveChangesCanceled()
        {
            // Returns true when the close must be cancelled; with no unsaved changes it returns
            // false without asking.
            bool cancel = false;

            if (IsModified)
            {
                // Cancel keeps the form open, and so does a save that fails. Yes saves first, and
                // No discards.
                switch (MessageBox.Show( "Do you want to save changes to Custom Vehicles?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question ))
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:

                        cancel = !SaveCustomVehicleFile();
                        break;

                    case DialogResult.Cancel:

                        cancel = true;
                        break;
                }
            }

            return cancel;
        }

        /// <summary>
        /// Save the custom vehicle file; a failure is shown in a message.
        /// </summary>
        /// <returns>True when the file was saved.</returns>
        private bool SaveCustomVehicleFile()
        {
            // The finally block puts the cursor back whether the save succeeds or throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // An exception skips the next lines, so the saved and modified flags change only
                // when the write completes.
                CustomVehicles.SaveToFileXML();
                this.CustomVehicleFileSaved = true;
                this.IsModified = false;
                return true;
            }
            catch (Exception error)
            {
                // The message names the file the collection was writing to, and the method returns
                // false so callers leave IsModified set.
                Utils.ShowExceptionMessage( error, "Error saving custom vehicle file.", String.Format( "File: {0}", CustomVehicles.FileSpec ) );
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Load the units snap combo box.
        /// </summary>
        private void LoadSnapComboBox()
        {
            // Items are added in AvailableSnaps order, so a combo index always means the same snap
            // as drawBoxUnit.SnapIndex.
            foreach (float snapValue in this.drawBoxUnit.AvailableSnaps)
            {
                // The 0 entry turns snapping off and is labelled "None" instead of a length.
                if (snapValue == 0)
                {
                    this.cbxSnap.Items.Add( "None" );
                }
                else
                {
                    this.cbxSnap.Items.Add( snapValue.ToEngineeringString( 0, "m" ) );
                }
            }

            // With the constructor's list { 0, 0.01, 0.1, 1 }, index 2 selects 0.1; a list with
            // fewer than three values would make this assignment throw.
            cbxSnap.SelectedIndex = 2;
        }

        /// <summary>
        /// Move the splitter on the unit editor property grid
        /// </summary>
        /// <param name="propertyGrid">The property grid to move</param>
        /// <param name="x"></param>
        private void MoveSplitter( PropertyGrid propertyGrid, int x )
        {
            // Reaches the grid's non-public view field: "gridView" on .NET, "property_grid_view" on
            // Mono.
            object _PropertyGridView = ( typeof( PropertyGrid ).GetField( "gridView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ) ?? typeof( PropertyGrid ).GetField( "property_grid_view", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ) ).GetValue( propertyGrid );
            // The x value is a pixel offset for the grid's name column; a view without
            // MoveSplitterTo falls to the percentage path below.
            System.Reflection.MethodInfo moveSplitterTo = _PropertyGridView.GetType().GetMethod( "MoveSplitterTo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
            // If neither field name above exists, GetValue is called on a null FieldInfo and
            // throws, so the method depends on one of the two.
            if (moveSplitterTo != null)
            {
                moveSplitterTo.Invoke( _PropertyGridView, new object[] { x } );
            }
            else if (( _PropertyGridView as Control ).Width > 0)
            {
                // Mono's view has no MoveSplitterTo; it keeps the splitter as a fraction of its width.
                _PropertyGridView.GetType().GetProperty( "SplitterPercent", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).SetValue( _PropertyGridView, (double)x / ( _PropertyGridView as Control ).Width, null );
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Form load event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_Load( object sender, EventArgs e )
        {
            // Setting Size raises SizeChanged when it differs from the current size, so splitters
            // are reset and both drawings zoomed before the tree is filled.
            this.Size = new Size( 900, 750 );
            this.PopulateVehicleTree();
        }

        /// <summary>
        /// Runs on every resize: both splitters go back to fixed positions, so a splitter the user
        /// dragged returns to 240 and 200 pixels, and both drawings are zoomed to fit.
        /// </summary>
        private void VehicleEditorForm_SizeChanged( object sender, EventArgs e )
        {

            this.splitContainerBrowser.SplitterDistance = 240;
            this.splitContainerEditor.SplitterDistance = 200;
            this.drawBoxVehicle.ZoomExtents();
            this.drawBoxUnit.ZoomExtents();
        }

        /// <summary>
        /// Form closing event - check if any unsaved changes exist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VehicleEditorForm_FormClosing( object sender, FormClosingEventArgs e )
        {
            // The close goes ahead only when there are no unsaved changes, the user answers No, or
            // a Yes save succeeds.
            e.Cancel = this.AskToSaveChangesCanceled();
        }

          /// <summary>
        /// Event handler for vehicle/unit browser mouse down event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_MouseDown( object sender, MouseEventArgs e )
        {
            // Only the right button is handled; the node under the pointer is selected first, so
            // the context menu's ItemClicked handler works on treeView1.SelectedNode.
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point( e.X, e.Y );
                TreeNode node = treeView1.GetNodeAt( p );

                if (node != null)
                {
                    // Every item except Import is hidden before the branches below turn items on
                    // by node type; Import is set by each branch instead.
                    this.menuItemCopy.Visible = false;
                    this.menuItemPaste.Visible = false;
                    this.menuItemDelete.Visible = false;
                    this.menuItemExport.Visible = false;
                    this.menuItemVehAsText.Visible = false;
                    treeView1.SelectedNode = node;

                    if (node.Tag == null)
                    {
                        // On the Custom Vehicles group, Import is offered, and Paste only when
                        // StoredObject holds a vehicle, standard or custom.
                        if (node.Text == "Custom Vehicles") 
                        {
                            this.menuItemImport.Visible = true;
                        }

                        if (node.Text == "Custom Vehicles") 
                        {
                            if (this.StoredObject is Vehicle) 
                            {
                                menuItemPaste.Visible = true;
                            }
                        }

                        // On the Standard Vehicles group only Export is offered, which exports the
                        // whole standard collection.
                        if (node.Text == "Standard Vehicles")
                        {
                            menuItemExport.Visible = true;
                            menuItemImport.Visible = false;
                        }
                    }
                    else if (node.Tag is CustomVehicle)
                    {
                        CustomVehicle v = node.Tag as CustomVehicle;
                        this.menuItemCopy.Visible = true;
                        this.menuItemDelete.Visible = true;
                        this.menuItemExport.Visible = true;
                        this.menuItemImport.Visible = false;
                        this.menuItemVehAsText.Visible = true;

                        // A copied prime mover can be pasted only into a custom vehicle with no
                        // units; for example a vehicle with 2 units hides Paste, one with 0 units
                        // shows it.
                        if (this.StoredObject is PrimeMoverUnit) 
                        {
                            this.menuItemPaste.Visible = (v.Units.Count == 0);
                        }
                        else if (this.StoredObject is Unit) 
                        {
                            this.menuItemPaste.Visible = true;
                        }
                    }
                    else if (node.Tag is Vehicle)
                    {
                        this.menuItemCopy.Visible= true;
                        this.menuItemImport.Visible = false;
                        this.menuItemExport.Visible= true;
                        this.menuItemVehAsText.Visible = true;
                    }
                    else if (node.Tag is PrimeMoverUnit)
                    {
                        PrimeMoverUnit u = node.Tag as PrimeMoverUnit;
                        this.menuItemCopy.Visible = true;
                        this.menuItemImport.Visible = false;
                        this.menuItemVehAsText.Visible = false;
                        // A prime mover can be deleted only when it is the last unit of a custom
                        // vehicle; with a prime mover and one trailer, Count is 2 and Delete stays
                        // hidden.
                        this.menuItemDelete.Visible = ( u.Vehicle is CustomVehicle && u.Vehicle.Units.Count == 1 );
                    }
                    else if (node.Tag is Unit)
                    {
                        Unit u = node.Tag as Unit;
                        this.menuItemCopy.Visible = true;
                        // Any other unit can be deleted only when it belongs to a custom vehicle.
                        this.menuItemDelete.Visible = ( u.Vehicle is CustomVehicle);
                        this.menuItemImport.Visible = false;
                        this.menuItemVehAsText.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler - catch node changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_AfterSelect( object sender, TreeViewEventArgs e )
        {
            // Selection is shown by painting the node's colours, so the previously painted node is
            // set back to normal colours first.
            if (this.CurrentNode != null)
            {
                CurrentNode.ForeColor = SystemColors.ControlText;
                CurrentNode.BackColor = SystemColors.Window;

            }

            this.CurrentNode = e.Node;
            e.Node.ForeColor = SystemColors.HighlightText;
            e.Node.BackColor = SystemColors.Highlight;

            // A group node has a null Tag and takes the else branch at the bottom, which clears
            // mode and selection.
            if (e.Node.Tag != null)
            {
                if (e.Node.Tag is Vehicle)
                {
                    if (e.Node.Tag is CustomVehicle)
                    {
                        // EditMode must be set before CurrentVehicle, because the CurrentVehicle
                        // setter reads it to decide whether the grid is editable.
                        this.EditMode = EditMode.Vehicle;
                    }
                    else if (e.Node.Tag is Vehicle)
                    {
                        this.EditMode = EditMode.StandardVehicle;
                    }
                    else
                    {
                        this.EditMode = EditMode.None;
                    }

                    this.CurrentVehicle = e.Node.Tag as Vehicle;
                    // Clearing CurrentUnit unhooks the events of any previously selected custom
                    // unit.
                    this.CurrentUnit = null;
                    e.Node.Expand(); // Show the vehicle units in the preview.
                    // The preview loses its unit highlight and the unit agent is cleared before
                    // the preview is redrawn with the selected vehicle.
                    this.VehicleDrawingAgent.CurrentUnit = null;
                    this.UnitDrawingAgent.Unit = null;
                    this.VehicleDrawingAgent.Vehicle = this.CurrentVehicle;
                    this.VehicleDrawingAgent.UpdateDisplay();
                }
                else if (e.Node.Tag is Unit)
                {
                    // A unit's mode comes from its parent node's Tag; unit nodes are always
                    // created under vehicle nodes, so Parent is set here.
                    if (e.Node.Parent.Tag is CustomVehicle)
                    {
                        this.EditMode = EditMode.Unit;
                    }
                    else if (e.Node.Parent.Tag is Vehicle)
                    {
                        this.EditMode = EditMode.StandardUnit;
                    }
                    else
                    {
                        this.EditMode = EditMode.None;
                    }

                    // The vehicle goes in first and the unit second, so in Unit mode the grid ends
                    // up showing the editable unit.
                    this.CurrentVehicle = e.Node.Parent.Tag as Vehicle;
                    this.CurrentUnit = e.Node.Tag as Unit;

                    // The preview's vehicle is replaced only when the unit belongs to a different
                    // vehicle.
                    if (this.VehicleDrawingAgent.Vehicle != this.CurrentVehicle)
                    {
                        this.VehicleDrawingAgent.Vehicle = this.CurrentVehicle;
                    }

                    // Both drawings are redrawn only when the unit agent holds a different unit,
                    // so reselecting the same unit does no drawing work.
                    if (this.UnitDrawingAgent.Unit != this.CurrentUnit)
                    {
                        this.VehicleDrawingAgent.CurrentUnit = this.CurrentUnit;
                        this.VehicleDrawingAgent.UpdateDisplay();
                        this.UnitDrawingAgent.Unit = CurrentUnit;
                        this.UnitDrawingAgent.UpdateDisplay();
                    }
                }
            }
            else
            {
                this.EditMode = EditMode.None;
                this.CurrentVehicle = null;
                this.CurrentUnit = null;
                this.VehicleDrawingAgent.UpdateDisplay();
            }
        }

        private void treeView1_AfterLabelEdit( object sender, NodeLabelEditEventArgs e )
        {
            // Only custom vehicle nodes are handled; label edits on any other node are kept on the
            // node without touching an object.
            if (e.Node.Tag != null && e.Node.Tag is CustomVehicle)
            {
                string customvehicleName = (e.Node.Tag as CustomVehicle).Name;

                // A vehicle in use by a steering path keeps its old label and name.
                if (CustomVehilcesInUse.Contains( customvehicleName ))
                {
                    MessageBox.Show( "This vehicle is used by a steering path in the session\n Can't rename.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information );
                    e.CancelEdit = true;
                }
                else if (e.Label != null)
                {
                    // The new label becomes the vehicle's name, as a name edit in the grid does.
                    (e.Node.Tag as CustomVehicle).Name = e.Label;
                    // Taken from the collection rather than set true, so it reflects whatever the
                    // collection reports after the rename.
                    this.IsModified = this.CustomVehicles.IsModified;
                }
            }

        }

        private void treeView1_ItemDrag( object sender, ItemDragEventArgs e )
        {

            TreeNode n = ( TreeNode )e.Item;

            if (n.Tag != null)
            {
                // An exact type match, unlike the is tests elsewhere, so only nodes whose Tag is
                // exactly CustomVehicle start a drag, as a move.
                if ( n.Tag.GetType() == typeof( CustomVehicle ))
                {
                    DoDragDrop( e.Item, DragDropEffects.Move );
                }
            }
        }

        private void treeView1_DragEnter( object sender, DragEventArgs e )
        {
            // The drop effect starts at None; treeView1_DragOver then sets it for each position.
            e.Effect = DragDropEffects.None;
        }

        private void treeView1_DragDrop( object sender, DragEventArgs e )
        {
            // GetData returns null for data that isn't a TreeNode, such as files dragged in from
            // outside, and the drop is ignored.
            TreeNode n = ( TreeNode )e.Data.GetData( typeof( TreeNode ) );
            if (n == null)
            {
                // This will deter the file system from dragging a node to the Explorer.
                return;
            }

            if (n.Tag == null)
            {
                return;
            }


            // The same exact type test as treeView1_ItemDrag, so only custom vehicle nodes can be
            // dropped.
            if ( n.Tag.GetType() != typeof( CustomVehicle ))
            {
                return;
            }

            // The dragged node's parent is the Custom Vehicles group; its child order and the
            // CustomVehicles collection order are changed together below.
            TreeNode parentNode = n.Parent;
            string dragnodetext = n.Text;



            // Retrieve the node at the drop location.
            TreeNode destnode = treeView1.GetNodeAt(treeView1.PointToClient(new Point(e.X, e.Y)));
           
            // Confirm that the node at the drop location
            // is not the dragged node or a child of it.

            if (destnode != null)
            {
                // A drop counts only on another custom vehicle node; nodes are compared by text,
                // so a vehicle can't be dropped on one with the same name.
                if (destnode.Tag != null)
                {
                    if (destnode.Tag.GetType() == typeof( CustomVehicle ))
                    {
                        if (destnode.Text != dragnodetext)
                        {
                            // Get Index of new Node
                            int index = parentNode.Nodes.IndexOf( destnode );

                            // Copy
                            CustomVehicle draggedvehicle = n.Tag as CustomVehicle;
                            // The vehicle is moved by inserting a copy and removing the original;
                            // Category is copied over explicitly.
                            CustomVehicle newVehicle = draggedvehicle.Copy( true );
                            newVehicle.Category = draggedvehicle.Category;
                            

                            TreeNode vehicleNode = new TreeNode( newVehicle.Name );

                            vehicleNode.ToolTipText = newVehicle.Description;
                            vehicleNode.Tag = newVehicle;

                            // Used to allow pasting
                           vehicleNode.ContextMenuStrip = contextMenuBrowser;


                            // Unit nodes are rebuilt from the copy's units, so they point at the
                            // copy's objects and not the original's.
                            foreach (Unit unit in newVehicle.Units)
                            {
                                TreeNode unitNode = new TreeNode( unit.Name );

                                unitNode.Tag = unit;
                                unitNode.ContextMenuStrip = contextMenuBrowser;
                                vehicleNode.Nodes.Add( unitNode );
                            }

                            // The copy goes in after the destination, then the original is
                            // removed. With A, B, C and A dropped on C, index is 2, the insert at
                            // 3 gives A, B, C, A', and the removal leaves B, C, A'. With C dropped
                            // on A, index is 0, giving A, C', B, C and then A, C', B.
                            parentNode.Nodes.Insert( index + 1, vehicleNode );
                            // The collection gets the same insert and remove as the tree, which
                            // keeps their order equal as long as it was equal before.
                            CustomVehicles.Insert( index + 1, newVehicle );
                            CustomVehicles.Remove( draggedvehicle );
                            n.Remove();

                            this.treeView1.Invalidate();
                            // Set true directly; the reordered collection then needs saving.
                            IsModified = true;

                            // Selecting the new node runs treeView1_AfterSelect, which makes the
                            // copy the current vehicle.
                            this.treeView1.SelectedNode = vehicleNode;
                            vehicleNode.Collapse();
                        }

                    }
                }
            }
        }

        private void treeView1_DragOver( object sender, DragEventArgs e )
        {
            // Runs the same checks as treeView1_DragDrop, so Move is shown only where a drop would
            // really be carried out.
            DragDropEffects effect = DragDropEffects.None;

            TreeNode n = ( TreeNode )e.Data.GetData( typeof( TreeNode ) );

            // These early returns leave e.Effect as it was, None from treeView1_DragEnter or the
            // value from the last DragOver.
            if (n == null)
            {
                return;
            }

            if (n.Tag == null)
            {
                return;
            }

            if (n.Tag.GetType() != typeof( CustomVehicle ))
            {
                return;
            }
            

            string dragnodetext = "";

            if (n != null)
            {
                dragnodetext = n.Text;

            }

            TreeNode destnode = treeView1.GetNodeAt(treeView1.PointToClient(new Point(e.X, e.Y)));
           
            if (destnode != null)
            {
                if (destnode.Tag != null)
                {
                    // Move only over a different custom vehicle node; over a group, a unit or a
                    // standard vehicle the effect stays None.
                    if (destnode.Tag.GetType() == typeof( CustomVehicle ))
                    {
                        if (destnode.Text != dragnodetext)
                        {
                            effect = DragDropEffects.Move;
                        }
                    }
                }
            }

            e.Effect = effect;
        }

        private void drawBoxVehicle_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking refits the whole vehicle drawing into the box.
            drawBoxVehicle.ZoomExtents();
        }

        private void drawBoxUnit_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking refits the whole unit drawing into the box.
            drawBoxUnit.ZoomExtents();
        }

        /// <summary>
        /// Event handler - the selected dimension has changed - update the selected item in the prop grid
        /// to highlight the dimension value being edited.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawBoxUnit_SelectedDimensionChange( object sender, EventArgs e )
        {
            // Nothing happens when the dimension is deselected, or when the grid has no selection
            // to start from.
            if (drawBoxUnit.SelectedDimension != null)
            {
                GridItem selection = this.rPropertyGrid1.SelectedGridItem;

                if (selection != null)
                {
                    // The search starts from the parent of the current grid row and passes the
                    // dimension's Name to FindGridItem there; when it returns null the grid
                    // selection is left as it was.
                    selection = selection.GetParentGridItem();
                    selection = selection.FindGridItem( drawBoxUnit.SelectedDimension.Name );
                    if (selection != null)
                    {
                        this.rPropertyGrid1.SelectedGridItem = selection;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler - snap value has changed in unit DrawBox - update the snap value selected in the
        /// snap combo box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawBoxUnit_SnapChanged( object sender, EventArgs e )
        {
            // Setting the combo index raises cbxSnap_SelectedIndexChanged, which writes the same
            // index back to drawBoxUnit.SnapIndex.
            cbxSnap.SelectedIndex = drawBoxUnit.SnapIndex;
        }

        /// <summary>
        /// Event handler - property grid selected object changed - highlight the corresponding dimension on
        /// the unit drawing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rPropertyGrid1_SelectedGridItemChanged( object sender, SelectedGridItemChangedEventArgs e )
        {
            
            // The grid row's Label is used as the key into DrawingDimensions; a row with no
            // matching dimension clears the highlight, which relies on the indexer returning null
            // for a missing key.
            if (drawBoxUnit.DrawingDimensions[e.NewSelection.Label] != null)
            {
                drawBoxUnit.SelectedDimension = drawBoxUnit.DrawingDimensions[e.NewSelection.Label];
            }
            else
            {
                drawBoxUnit.SelectedDimension = null;

            }
            // Redraws so the highlight change shows at once.
            drawBoxUnit.Refresh();

        }
        /// <summary>
        /// Property value change event handler for vehicle properties.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void rPropertyGrid1_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
        {
            // Name and Description may just have changed, so the selected tree node, its tooltip
            // and both toolbar labels are refreshed; this expects the selected tree node to be
            // this vehicle's node.
            if (this.rPropertyGrid1.SelectedObject is CustomVehicle)
            {
                this.treeView1.SelectedNode.Text = this.CurrentVehicle.Name;
                this.treeView1.SelectedNode.ToolTipText = this.CurrentVehicle.Description;
                this.lblCurrentEditTarget.Text = this.CurrentVehicle.Name;
                this.lblCurrentVehicle.Text = this.CurrentVehicle.LongName;
                // Taken from the collection, so an edit that leaves the collection unmodified also
                // leaves Save disabled.
                this.IsModified = this.CustomVehicles.IsModified;

                // Keep track of any vehicles that have been modified.
                if(ModifiedVehicles == null) 
                {
                    ModifiedVehicles = new List<string>();
                }

                if(!ModifiedVehicles.Contains(this.CurrentVehicle.Name)) 
                {
                    ModifiedVehicles.Add( this.CurrentVehicle.Name );
                }
            }

            if (this.rPropertyGrid1.SelectedObject is Unit)
            {
                // A chained assignment: the unit's IsModified is set true and that true is also
                // written to the form's IsModified.
                this.IsModified = (this.rPropertyGrid1.SelectedObject as Unit).IsModified = true;

                // Keep track of any vehicles than have been modified.
                if(ModifiedVehicles == null) 
                {
                    ModifiedVehicles = new List<string>();
                }

                // The name recorded is that of the unit's parent vehicle, held in CurrentVehicle
                // since the unit was selected.
                if(!ModifiedVehicles.Contains(this.CurrentVehicle.Name)) 
                {
                    ModifiedVehicles.Add( this.CurrentVehicle.Name );
                }

                // Both drawings are redrawn because a unit value change alters the unit drawing
                // and the vehicle preview.
                this.VehicleDrawingAgent.UpdateDisplay();
                this.UnitDrawingAgent.UpdateDisplay();
            }
        }

        /// <summary>
        /// Property changed event handler - catch unti property change event and refresh the drawing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentUnit_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Hooked only on units of custom vehicles, so only editable units redraw on their own
            // property changes.
            this.UnitDrawingAgent.UpdateDisplay();
            this.VehicleDrawingAgent.UpdateDisplay();
        }

        private void CurrentUnit_ModifiedChanged( object sender, EventArgs e )
        {
            // Undo follows the current unit's own modified state, while Save follows the whole
            // collection; undoing the last edit can disable both.
            this.btnUndo.Enabled = this.CurrentUnit.IsModified;
            this.IsModified = this.CustomVehicles.IsModified;
        }
        #endregion

        #region Edit methods

        #region Event Handlers

        private void btnUndo_Click( object sender, EventArgs e )
        {
            // Undo acts on the unit agent's unit; the button is visible only in Unit mode and
            // enabled only while CurrentUnit_ModifiedChanged reports the unit as modified.
            this.UnitDrawingAgent.Unit.UndoEdit();
            this.UnitDrawingAgent.UpdateDisplay();
            this.VehicleDrawingAgent.UpdateDisplay();
        }

        #endregion

        #endregion

        private void menuItemExport_Click( object sender, EventArgs e )
        {
        }

        private void menuItemVehAsText_Click( object sender, EventArgs e )
        {

            // Got to find current Vehicle

            StringBuilder record = new StringBuilder( "" );

            // The menu item is made visible only on vehicle nodes, so the Tag test normally
            // passes.
            if (treeView1.SelectedNode.Tag is Vehicle)
            {
                Vehicle v = treeView1.SelectedNode.Tag as Vehicle;

                // Need to Copy
                record.AppendLine( "Parameter definitions:" );
                // Parameter descriptions are those of a prime mover unit, so they are listed for a
                // vehicle without units too.
                foreach (var item in new PrimeMoverUnit().PropertyDescriptionsList())
                {
                    record.AppendLine( String.Format( "{0} - {1}", item.Key, item.Value ));
                }

                record.AppendLine( "" );
                record.AppendLine( "Vehicle definition." );
                record.AppendLine( String.Format( "  Name: {0}", v.Name ));
                // A missing Category is written back into the vehicle object, not only into the
                // text; IsModified is not changed by this.
                if (v.Category == null)
                {
                    v.Category = "Uncategorised";
                }
                record.AppendLine( String.Format( "  Category: {0}", v.Category ));
                record.AppendLine( String.Format( "  Description: {0}", v.Description ) );
                // "{0,-5}" left-aligns the caption in 5 characters and "{1,6}" right-aligns the
                // value in 6; "Units:" is already 6 characters and isn't cut, so 3 units gives "
                // Units:     3", while "DKP:" is padded to "DKP: ".
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "Units:", v.Units.Count) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "DKP:", v.DKP ) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "DT:", v.DT ) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "MSA:", v.MSA ) );
                foreach (Unit unit in v.Units)
                {
                    // Each unit contributes the text of its own ToText result, in the vehicle's
                    // unit order.
                    record.AppendLine( unit.ToText().ToString() );
                }

            }

            Clipboard.SetText( record.ToString() );
        }

        private void menuItemPrintVehicle_Click(object sender, EventArgs e)
        {
            // A fresh PrintDialog is handed to the draw box's Print for the vehicle preview.
            var printDialog = new PrintDialog();

            this.drawBoxVehicle.Print( printDialog );
        }

        private void menuItemPrintUnit_Click(object sender, EventArgs e)
        {
            // A fresh PrintDialog is handed to the draw box's Print for the unit drawing.
            var printDialog = new PrintDialog();

            this.drawBoxUnit.Print( printDialog );
        }

        /// <summary>
        /// Builds the same text as menuItemVehAsText_Click line for line, including writing
        /// "Uncategorised" into a vehicle with no Category.
        /// </summary>
        private void copyAsTextToolStripMenuItem_Click( object sender, EventArgs e )
        {

            StringBuilder record = new StringBuilder( "" );

            if (treeView1.SelectedNode.Tag is Vehicle)
            {
                Vehicle v = treeView1.SelectedNode.Tag as Vehicle;

                // Need to Copy
                record.AppendLine( "Parameter definitions:" );
                foreach (var item in new PrimeMoverUnit().PropertyDescriptionsList())
                {
                    record.AppendLine( String.Format( "{0} - {1}", item.Key, item.Value ));
                }

                record.AppendLine( "" );
                record.AppendLine( "Vehicle definition." );
                record.AppendLine( String.Format( "  Name: {0}", v.Name ));
                if (v.Category == null)
                {
                    v.Category = "Uncategorised";
                }
                record.AppendLine( String.Format( "  Category: {0}", v.Category ));
                record.AppendLine( String.Format( "  Description: {0}", v.Description ) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "Units:", v.Units.Count) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "DKP:", v.DKP ) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "DT:", v.DT ) );
                record.AppendLine( String.Format( "  {0,-5}{1,6}", "MSA:", v.MSA ) );
                foreach (Unit unit in v.Units)
                {
                    record.AppendLine( unit.ToText().ToString() );
                }

            }

            Clipboard.SetText( record.ToString() );

        }

        private void contextMenuBrowser_ItemClicked( object sender, ToolStripItemClickedEventArgs e )
        {
            // The node selected by treeView1_MouseDown on the right click is the one every command
            // below acts on.
            TreeNode currentnode = treeView1.SelectedNode;


            if (e.ClickedItem == menuItemCopy)
            {
                ///////////////////////
                //// COPY
                //////////////////////
                
                if (currentnode.Tag != null)
                {
                    // Only the reference is stored; nothing is copied until Paste.
                    this.StoredObject = currentnode.Tag;
                }
                
            }
            else if (e.ClickedItem == menuItemPaste)
            {
                ///////////////////////
                //// PASTE
                //////////////////////

                // New vehicle, object or unit is always added at the end.

                // A vehicle is pasted into Custom Vehicles; a unit (prime mover unit or trailer unit) into a custom vehicle.
                if(currentnode.Text == "Custom Vehicles" && (this.StoredObject is Vehicle))
                {
                    // Copy(false) turns the stored vehicle, standard or custom, into a
                    // CustomVehicle, which is given the "Custom" category and added at the end of
                    // both the collection and the group node; no name check is made here, unlike
                    // import.
                    CustomVehicle newobject = ( this.StoredObject as Vehicle ).Copy(false);
                    newobject.Category = "Custom";
                    CustomVehicles.Add( newobject );

                    TreeNode vehicleNode = new TreeNode( newobject.Name );

                    vehicleNode.ToolTipText = newobject.Description;
                    vehicleNode.Tag = newobject;
                    vehicleNode.ContextMenuStrip = contextMenuBrowser;
                    currentnode.Nodes.Add( vehicleNode );

                    // Used to allow copy to clipboard.
                    
                    foreach (Unit unit in newobject.Units)
                    {
                        TreeNode unitNode = new TreeNode( unit.Name );

                        unitNode.Tag = unit;
                        unitNode.ContextMenuStrip = contextMenuBrowser;
                        vehicleNode.Nodes.Add( unitNode );
                    }

                    // Selecting the new node makes it the current vehicle through
                    // treeView1_AfterSelect.
                    treeView1.SelectedNode = vehicleNode;

                    IsModified = true;
                }
                else if ( currentnode.Tag is CustomVehicle )
                {
                    // Both branches below replace this value with a copy; a stored vehicle matches
                    // neither and nothing is pasted.
                    Unit newunit = this.StoredObject as Unit;

                    if (this.StoredObject is PrimeMoverUnit)
                    {
                        // The vehicle's DKP, DT and MSA are taken from the copied prime mover; the
                        // menu offers this paste only for a vehicle with no units, so the prime
                        // mover becomes its first unit.
                        newunit = ( this.StoredObject as PrimeMoverUnit ).Copy();
                        ( currentnode.Tag as Vehicle ).DKP = ( this.StoredObject as PrimeMoverUnit ).DKP;
                        ( currentnode.Tag as Vehicle ).DT = ( this.StoredObject as PrimeMoverUnit ).DT;
                        ( currentnode.Tag as Vehicle ).MSA = ( this.StoredObject as PrimeMoverUnit ).MSA;
                        ( currentnode.Tag as Vehicle ).Units.Add( newunit );

                        TreeNode unitNode = new TreeNode( newunit.Name );

                        unitNode.Tag = newunit;
                        unitNode.ContextMenuStrip = contextMenuBrowser;
                        currentnode.Nodes.Add( unitNode );

                        treeView1.SelectedNode = unitNode;

                        IsModified = true;

                    }
                    else if (this.StoredObject is Unit)
                    {
                        // Any other unit is copied and appended as the vehicle's last unit and
                        // last node.
                        newunit = ( this.StoredObject as Unit ).Copy();
                        ( currentnode.Tag as Vehicle ).Units.Add( newunit );
                        
                        TreeNode unitNode = new TreeNode( newunit.Name );

                        unitNode.Tag = newunit;
                        unitNode.ContextMenuStrip = contextMenuBrowser;
                        currentnode.Nodes.Add( unitNode );

                        treeView1.SelectedNode = unitNode;

                        IsModified = true;
                    }
                }
            }
            else if (e.ClickedItem == menuItemDelete)
            {
                ///////////////////////
                //// DELETE
                //////////////////////


                TreeNode parentnode = currentnode.Parent;

                // A vehicle in use by a steering path is refused before the confirmation is even
                // asked.
                if (currentnode.Tag is CustomVehicle)
                {
                    string customvehicleName = (currentnode.Tag as CustomVehicle).Name;

                    if (CustomVehilcesInUse.Contains( customvehicleName ))
                    {
                        MessageBox.Show( "This vehicle is used by a steering path in this session\n Can't delete.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information );
                        return;
                    }
                }

                // The prompt names the node's text; answering No leaves everything unchanged.
                if (MessageBox.Show(String.Format( "Do you want to delete {0} ?",currentnode.Text ), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No)
                {
                    return;
                }

                if (currentnode.Tag is CustomVehicle)
                {
                    
                    CustomVehicle vehicle = currentnode.Tag as CustomVehicle;
                    // The node and the vehicle are removed together, then the group node is
                    // selected, which through treeView1_AfterSelect clears the mode and current
                    // vehicle.
                    currentnode.Remove();
                    CustomVehicles.Remove( vehicle );
                    treeView1.SelectedNode = parentnode;

                    IsModified = true;

                }
                else if (currentnode.Tag is PrimeMoverUnit)
                {
                    PrimeMoverUnit unit = currentnode.Tag as PrimeMoverUnit;
                    // Repeats the menu's rule, so a prime mover is removed only when it is a
                    // custom vehicle's only unit.
                    if (unit.Vehicle is CustomVehicle && unit.Vehicle.Units.Count == 1)
                    {
                        currentnode.Remove();
                        unit.Vehicle.Units.Remove( unit );
                        // Clearing the selection first makes the next assignment raise AfterSelect
                        // even if the tree already moved its selection to the parent node when the
                        // child was removed.
                        treeView1.SelectedNode = null;
                        treeView1.SelectedNode = parentnode;

                        IsModified = true;

                    }
                }
                else if (currentnode.Tag is Unit)
                {
                    Unit unit = currentnode.Tag as Unit;
                    if (unit.Vehicle is CustomVehicle)
                    {
                        // Removes the node and the unit from its vehicle's Units, then reselects
                        // the vehicle node the same way.
                        currentnode.Remove();
                        unit.Vehicle.Units.Remove( unit );
                        treeView1.SelectedNode = null;
                        treeView1.SelectedNode = parentnode;

                        IsModified = true;

                    }
                }
            }
            else if (e.ClickedItem == menuItemExport)
            {
                TreeNode nodeValue = treeView1.SelectedNode;

                if (nodeValue.Tag == null)
                {
                    // The Standard Vehicles group exports from StandardVehicles with
                    // Vehicles_standard.xml as the suggested file name.
                    if (nodeValue.Text == "Standard Vehicles")
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = "xml|*.xml";
                        saveFileDialog.Title = "Export standard vehicles";
                        saveFileDialog.AddExtension = true;
                        saveFileDialog.DefaultExt = "xml";
                        saveFileDialog.OverwritePrompt = true;
                        saveFileDialog.InitialDirectory = this.userDataFolder;
                        saveFileDialog.FileName = "Vehicles_standard.xml";
                        // Cancelling the dialog writes nothing.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            StandardVehicles.ExportToXML( saveFileDialog.FileName, "" );
                            return;
                        }

                    }
                }
                else if (nodeValue.Tag is CustomVehicle)
                {                 
                    string vehicleName = ( nodeValue.Tag as CustomVehicle ).Name;

                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "xml|*.xml";
                    saveFileDialog.Title = "Export custom vehicle";
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.DefaultExt = "xml";
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.InitialDirectory = this.userDataFolder;
                    saveFileDialog.FileName = vehicleName + ".xml";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        CustomVehicles.ExportToXML( saveFileDialog.FileName, vehicleName );
                        return;
                    }

                }
                else if (nodeValue.Tag is Vehicle)
                {
                    string vehicleName = ( nodeValue.Tag as Vehicle ).Name;

                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "xml|*.xml";
                    saveFileDialog.Title = "Export standard vehicle";
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.DefaultExt = "xml";
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.InitialDirectory = this.userDataFolder;
                    saveFileDialog.FileName = vehicleName + ".xml";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        StandardVehicles.ExportToXML( saveFileDialog.FileName, vehicleName );
                        return;
                    }
                }
            }
            else if (e.ClickedItem == menuItemImport)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "XML|*.xml";
                openFileDialog.Title = "Import custom vehicle file xml";
                // The dialog opens in the user data folder only when it exists.
                openFileDialog.InitialDirectory = Directory.Exists( userDataFolder ) ? userDataFolder : "";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The file is read into a separate collection first, so only vehicles whose
                    // names aren't already in CustomVehicles are moved across.
                    CustomVehicleCollection importedVehicleCollection = new CustomVehicleCollection();

                    try
                    {
                        importedVehicleCollection.LoadFromFileX( openFileDialog.FileName );

                        foreach (CustomVehicle importedvehicle in importedVehicleCollection)
                        {
                            // A name already present is reported in its own message and that
                            // vehicle is skipped; the rest of the file is still imported.
                            if (CustomVehicles.Find( importedvehicle.Name ) != null)
                            {
                                MessageBox.Show( this, "The vehicle already exists in the custom vehicle file." + Environment.NewLine + "Vehicle name: " + importedvehicle.Name, "Import custom vehicle", MessageBoxButtons.OK, MessageBoxIcon.Error );
                            }
                            else
                            {
                                // Each accepted vehicle goes through Import, gets the "Custom"
                                // category, and is added at the end of CustomVehicles.
                                CustomVehicle newvehicle = importedvehicle.Import();
                                newvehicle.Category = "Custom";
                                CustomVehicles.Add( newvehicle );
                                TreeNode vehicleNode = new TreeNode( newvehicle.Name );

                                vehicleNode.ToolTipText = newvehicle.Description;
                                vehicleNode.Tag = newvehicle;

                                // Used to allow pasting
                                vehicleNode.ContextMenuStrip = contextMenuBrowser;

                                // currentnode is the Custom Vehicles group, the only node on which
                                // the menu offers Import.
                                currentnode.Nodes.Add( vehicleNode );

                                // Used to allow copy to clipboard.
                                
                                foreach (Unit unit in newvehicle.Units)
                                {
                                    TreeNode unitNode = new TreeNode( unit.Name );

                                    unitNode.Tag = unit;
                                    unitNode.ContextMenuStrip = contextMenuBrowser;
                                    vehicleNode.Nodes.Add( unitNode );
                                }

                                treeView1.SelectedNode = vehicleNode;
                                IsModified = true;
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // An exception ends the loop, but vehicles added before it stay in the
                        // collection and the tree.
                        Utils.ShowExceptionMessage( error, "Error importing custom vehicle.", String.Format( "File: {0}", openFileDialog.FileName ) );
                    }
                }


            }
        }

        private void cbxSnap_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is passed straight on, which works because LoadSnapComboBox filled
            // the combo in AvailableSnaps order.
            this.drawBoxUnit.SnapIndex = this.cbxSnap.SelectedIndex;
        }

        /// <summary>
        /// Event - user has clicked the save button, so save the custom vehicle file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click( object sender, EventArgs e )
        {
            // SaveCustomVehicleFile already clears IsModified on success; on failure the button
            // stays enabled so the save can be tried again.
            if (SaveCustomVehicleFile())
            {
                this.IsModified = false;
            }
        }

        #endregion

    }
}
