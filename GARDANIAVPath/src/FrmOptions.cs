/*
 * Runs an options dialog that edits a live Options object through property grids with drawn
 * previews, and separately inserts or removes a button in a text menu file. The grids change the
 * caller's Options in place, so Cancel copies back the clone taken in the constructor. On the menu
 * tab, Open reads the file, and GetFormattedText flattens it and any #include files into one line
 * per button, each tagged with character offsets. BuildBranch consumes those lines into a tree of
 * CustomTreeNode objects that carry the offsets. Add and Remove edit the file at those offsets
 * after a one-time backup, then rebuild the tree. Cancel later restores each backup over its file,
 * and OK deletes the backups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GARDANIA.Win.Drawing;
using System.Xml.Linq;

namespace GARDANIA.VPath
{
    /// <summary>
    /// Class to configure the properties for  VPath.
    /// </summary>
    public partial class FrmOptions : Form
    {
        // Section to find folders to install 12d toolbars
        string UserMenuFileSpec = "";
        /// <summary>
        /// Set from the folder of the opened menu file. Every #include name and every node FileName
        /// is combined with this one folder, so included files are looked up beside the top-level
        /// file.
        /// </summary>
        string UserMenuFolder = "";
        /// <summary>
        /// Holds the flattened menu text built by GetFormattedText. BuildBranch removes each line
        /// as it turns it into a node, so after a build only lines that could not be placed remain.
        /// </summary>
        string FormattedText;
        /// <summary>
        /// Caption of the button that Add writes into the menu file. Traverse also compares node
        /// text against it to highlight nodes and to decide whether Remove is allowed.
        /// </summary>
        string InstallProductName = "GARDANIA VPath 4";
        /// <summary>
        /// Joined to the application's startup folder in Config12Dmenu_Load to form the path that
        /// the menu command refers to.
        /// </summary>
        string MacroFileName = "GARDANIA_VPath.4do";
        /// <summary>
        /// Set only by Config12Dmenu_Load, which runs each time the menu tab is selected. That
        /// always happens before Add can be enabled, so the command written into the file always
        /// has a value.
        /// </summary>
        string MacroFileReference;
        string MacroCommand;
        /// <summary>
        /// Both of these are overwritten on every Add or Remove, so they name only the most
        /// recently edited file and the backup name computed for it.
        /// </summary>
        string ModifiedMenuFileSpec;
        string MenuBackupFileSpec;

        /// <summary>
        /// Key is the backup path and value is the menu file it copies. There is one entry per file
        /// and day stamp, and Cancel and OK walk this dictionary to restore or discard the backups.
        /// </summary>
        Dictionary<string, string> MenuBackupFileList = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmOptions"/> class.
        /// </summary>
        public FrmOptions(Options options)
        {
            // Creates the grids, previews and tab pages used below, so it must come before any of
            // them are touched.
            InitializeComponent();

            // The grids below edit this same instance, so every change reaches the caller at once,
            // even before OK.
            Options = options;
            // Snapshot used by btnCancel_Click to undo grid edits. Nested objects like Display and
            // Element must be covered by Clone and CopyTo for Cancel to restore them.
            OriginalOptions = options.Clone();

            // Binding each grid to the live sub-object means grid edits write straight into the
            // corresponding Options section.
            this.grdDisplayOptions.SelectedObject = options.Display;
            this.grdElementOptions.SelectedObject = options.Element;
            this.grdPrinterOptions.SelectedObject = options.Print;
            this.grdAcadOptions.SelectedObject = options.Acad;
            // The Display tab is the first page, so the active grid is set here to match it. Later
            // tab changes keep it in step through tabControl1_SelectedIndexChanged.
            this.ActivePropertyGrid = this.grdDisplayOptions;

            // Initialize background layer
            options.Display.ApplyToDrawBox(this.dbxDisplayPreview);
            // The element preview also takes the display settings, so its background and graticule
            // match the Display tab before the element shapes are added.
            options.Display.ApplyToDrawBox(this.dbxElementPreview);

            // Initialize element options preview
            DefineElementsPreviewDrawing(this.dbxElementPreview);
            // The handler attached here has an empty body, so selecting a preview shape has no
            // effect.
            this.dbxElementPreview.ShapeSelect += dbxElementOptions_ShapeSelect;

            // Also wired to an empty handler. Only PropertyValueChanged below drives preview
            // updates.
            this.grdElementOptions.SelectedGridItemChanged += grdElementOptions_SelectedGridItemChanged;
            // Only the display and element grids refresh a preview. The plot and Acad grids have
            // no handler because they have no preview.
            this.grdDisplayOptions.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
            this.grdElementOptions.PropertyValueChanged += PropertyGrid_PropertyValueChanged;

            // Removing these two pages hides the plot and Acad grids, which are still bound to
            // Options.Print and Options.Acad. Those sections are still restored by Cancel through
            // the clone.
            this.tabControl1.TabPages.Remove(this.tabPlotOptions);
            this.tabControl1.TabPages.Remove(this.tabAcadOptions);
        }

        /// <summary>
        /// Gets or sets the presently active property grid.
        /// </summary>
        PropertyGrid ActivePropertyGrid { get; set; }

        /// <summary>
        /// Gets the options that were passed to the form while it was being constructed.
        /// </summary>
        Options Options { get; set; }

        /// <summary>
        /// Gets a copy of the original options the in case the user cancels the operation. 
        /// </summary>
        Options OriginalOptions { get; set; }

        /// <summary>
        /// Reset the selected item in the property grid.
        /// </summary>
        void mnuResetProperty_Click(Object sender, EventArgs e)
        {
            // The context menu is shared by all grids, but the reset acts on ActivePropertyGrid,
            // which follows the selected tab rather than the grid that was right-clicked.
            var item = this.ActivePropertyGrid.SelectedGridItem;

            // Category rows have no PropertyDescriptor. CanResetValue is asked of the object that
            // owns the property (the parent item's value), so only properties with a defined reset
            // value are touched.
            if (item.PropertyDescriptor != null && item.PropertyDescriptor.CanResetValue(item.Parent.Value))
            {
                this.ActivePropertyGrid.ResetSelectedProperty();
                // The preview is refreshed directly here, so the reset shows even if the grid
                // raises no change event for it.
                this.UpdateActivePreview();
            }
        }

        /// <summary>
        /// Called when the selected tab changes on the active tab control.
        /// </summary>
        void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cases compare against the designer Name strings. A tab whose name matches no case
            // leaves ActivePropertyGrid unchanged, so renaming a tab in the designer silently
            // drops it from this switch.
            switch (this.tabControl1.SelectedTab.Name)
            {
                case "tabViewOptions":
                    this.ActivePropertyGrid = this.grdDisplayOptions;
                    break;

                case "tabElementOptions":
                    this.ActivePropertyGrid = this.grdElementOptions;
                    break;

                case "tab12dmenu":
                    // Every visit to the menu tab clears the tree and disables Add and Remove, so
                    // a file opened earlier must be opened again after switching away and back.
                    this.Config12Dmenu_Load();
                    break;
            }

            // Puts back the plain title that treeView1_AfterSelect replaces with the selected
            // node's file path.
            Text = "VPath Options";
        }

        /// <summary>
        /// Applies the property grid settings to the corresponding preview.
        /// </summary>
        void UpdateActivePreview()
        {
            // The comparison is by reference against the two grid fields. Any other active grid
            // falls through and changes no preview.
            if (this.ActivePropertyGrid == this.grdDisplayOptions)
            {
                // Update the display options and the other drawing element options.
                // This gives the user a sense for how the elements will look in each drawing type.
                this.Options.Display.ApplyToDrawBox(this.dbxDisplayPreview);
                // Display settings go to both previews so the element preview keeps the same
                // background. Only the display preview is refreshed here.
                this.Options.Display.ApplyToDrawBox(this.dbxElementPreview);
                this.dbxDisplayPreview.Refresh();
            }
            else if (this.ActivePropertyGrid == this.grdElementOptions)
            {
                // The element shapes take their colours and styles at construction, so they are
                // rebuilt from scratch rather than updated. DefineElementsPreviewDrawing ends with
                // its own ZoomExtents and Refresh.
                DefineElementsPreviewDrawing(this.dbxElementPreview);
            }
        }

        /// <summary>
        /// Handles the PropertyValueChanged event for any property grid.
        /// </summary>
        void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Both grids share this handler. The preview chosen depends on ActivePropertyGrid, not
            // on the sender.
            this.UpdateActivePreview();
        }

        /// <summary>
        /// Initializes the element options preview drawing.
        /// </summary>
        void DefineElementsPreviewDrawing(DrawBox drawBox)
        {
            // Clears dbxElementPreview even though shapes are added to drawBox. The only caller
            // passes dbxElementPreview, so both name the same control and each call replaces the
            // whole drawing.
            this.dbxElementPreview.Shapes.Clear();
            // One variable is reused for every shape. Each shape is finished and added before the
            // variable is reassigned.
            Shape item;
            // Converts the 0–1 opacity to an alpha byte by truncation, for example 0.5 × 255 =
            // 127.5 gives 127. A value outside 0–1 gives an alpha that Color.FromArgb rejects with
            // an ArgumentException, so EnvelopeOpacity must stay in that range.
            int opacity = (int)(Options.Element.EnvelopeOpacity*255);

            // Envelope error allowance - offset
            item = new PolygonShape("EnvelopeOffset", Options.Element.EnvelopeOffsetColor, Color.FromArgb(opacity, Options.Element.EnvelopeOffsetFillColor));
            // Vertices run around the outline in order. The final vertex nearly repeats this first
            // one, which closes the ring.
            item.AddGrip(60.239f, 58.233f);
            item.AddGrip(59.155f, 58.273f);
            item.AddGrip(58.055f, 58.317f);
            item.AddGrip(56.93f, 58.365f);
            item.AddGrip(55.761f, 58.415f);
            item.AddGrip(55.753f, 58.415f);
            item.AddGrip(54.57f, 58.425f);
            item.AddGrip(54.553f, 58.424f);
            item.AddGrip(53.368f, 58.357f);
            item.AddGrip(53.352f, 58.355f);
            item.AddGrip(52.175f, 58.21f);
            item.AddGrip(52.159f, 58.208f);
            item.AddGrip(50.994f, 57.987f);
            item.AddGrip(50.978f, 57.983f);
            item.AddGrip(49.832f, 57.686f);
            item.AddGrip(49.816f, 57.682f);
            item.AddGrip(48.692f, 57.311f);
            item.AddGrip(48.677f, 57.305f);
            item.AddGrip(47.58f, 56.863f);
            item.AddGrip(47.565f, 56.856f);
            item.AddGrip(46.502f, 56.343f);
            item.AddGrip(46.487f, 56.336f);
            item.AddGrip(45.461f, 55.755f);
            item.AddGrip(45.447f, 55.747f);
            item.AddGrip(44.462f, 55.102f);
            item.AddGrip(44.449f, 55.093f);
            item.AddGrip(43.511f, 54.386f);
            item.AddGrip(43.498f, 54.376f);
            item.AddGrip(42.61f, 53.612f);
            item.AddGrip(42.598f, 53.601f);
            item.AddGrip(41.764f, 52.783f);
            item.AddGrip(41.753f, 52.772f);
            item.AddGrip(40.978f, 51.904f);
            item.AddGrip(40.967f, 51.892f);
            item.AddGrip(40.253f, 50.98f);
            item.AddGrip(40.244f, 50.967f);
            item.AddGrip(39.595f, 50.016f);
            item.AddGrip(39.586f, 50.002f);
            item.AddGrip(39.005f, 49.016f);
            item.AddGrip(38.997f, 49.002f);
            item.AddGrip(38.487f, 47.988f);
            item.AddGrip(38.48f, 47.973f);
            item.AddGrip(38.042f, 46.938f);
            item.AddGrip(38.036f, 46.922f);
            item.AddGrip(37.673f, 45.872f);
            item.AddGrip(37.668f, 45.856f);
            item.AddGrip(37.383f, 44.798f);
            item.AddGrip(37.379f, 44.78f);
            item.AddGrip(37.172f, 43.722f);
            item.AddGrip(37.169f, 43.704f);
            item.AddGrip(37.044f, 42.653f);
            item.AddGrip(37.042f, 42.634f);
            item.AddGrip(37f, 41.615f);
            item.AddGrip(37f, 41.605f);
            item.AddGrip(37f, 36.826f);
            item.AddGrip(36.991f, 36.393f);
            item.AddGrip(36.991f, 36.388f);
            item.AddGrip(36.988f, 35.337f);
            item.AddGrip(36.988f, 35.335f);
            item.AddGrip(36.995f, 34.3f);
            item.AddGrip(37f, 33.298f);
            item.AddGrip(37f, 31.622f);
            item.AddGrip(36.981f, 30.763f);
            item.AddGrip(36.981f, 30.76f);
            item.AddGrip(36.971f, 29.735f);
            item.AddGrip(36.971f, 29.733f);
            item.AddGrip(36.97f, 28.707f);
            item.AddGrip(36.97f, 28.706f);
            item.AddGrip(36.975f, 27.68f);
            item.AddGrip(36.975f, 27.679f);
            item.AddGrip(36.982f, 26.653f);
            item.AddGrip(36.99f, 25.63f);
            item.AddGrip(36.996f, 24.61f);
            item.AddGrip(36.999f, 23.596f);
            item.AddGrip(37f, 22.393f);
            item.AddGrip(37.293f, 22.1f);
            item.AddGrip(40.207f, 22.1f);
            item.AddGrip(40.5f, 22.393f);
            item.AddGrip(40.5f, 25.4f);
            item.AddGrip(40.5f, 26.342f);
            item.AddGrip(40.502f, 27.284f);
            item.AddGrip(40.504f, 27.98f);
            item.AddGrip(40.506f, 28.325f);
            item.AddGrip(40.511f, 28.946f);
            item.AddGrip(40.515f, 29.335f);
            item.AddGrip(40.525f, 29.937f);
            item.AddGrip(40.532f, 30.33f);
            item.AddGrip(40.548f, 30.906f);
            item.AddGrip(40.56f, 31.32f);
            item.AddGrip(40.584f, 31.893f);
            item.AddGrip(40.584f, 31.893f);
            item.AddGrip(40.602f, 32.296f);
            item.AddGrip(40.636f, 32.877f);
            item.AddGrip(40.636f, 32.877f);
            item.AddGrip(40.659f, 33.259f);
            item.AddGrip(40.705f, 33.832f);
            item.AddGrip(40.735f, 34.202f);
            item.AddGrip(40.793f, 34.765f);
            item.AddGrip(40.832f, 35.135f);
            item.AddGrip(40.902f, 35.681f);
            item.AddGrip(40.952f, 36.054f);
            item.AddGrip(41.036f, 36.58f);
            item.AddGrip(41.096f, 36.949f);
            item.AddGrip(41.199f, 37.483f);
            item.AddGrip(41.199f, 37.483f);
            item.AddGrip(41.267f, 37.829f);
            item.AddGrip(41.386f, 38.353f);
            item.AddGrip(41.386f, 38.353f);
            item.AddGrip(41.465f, 38.692f);
            item.AddGrip(41.6f, 39.199f);
            item.AddGrip(41.691f, 39.529f);
            item.AddGrip(41.845f, 40.028f);
            item.AddGrip(41.845f, 40.028f);
            item.AddGrip(41.946f, 40.349f);
            item.AddGrip(42.116f, 40.829f);
            item.AddGrip(42.231f, 41.145f);
            item.AddGrip(42.422f, 41.619f);
            item.AddGrip(42.545f, 41.918f);
            item.AddGrip(42.754f, 42.376f);
            item.AddGrip(42.889f, 42.666f);
            item.AddGrip(43.117f, 43.109f);
            item.AddGrip(43.262f, 43.385f);
            item.AddGrip(43.508f, 43.814f);
            item.AddGrip(43.665f, 44.08f);
            item.AddGrip(43.927f, 44.488f);
            item.AddGrip(44.096f, 44.745f);
            item.AddGrip(44.375f, 45.134f);
            item.AddGrip(44.556f, 45.382f);
            item.AddGrip(44.851f, 45.751f);
            item.AddGrip(45.042f, 45.985f);
            item.AddGrip(45.359f, 46.341f);
            item.AddGrip(45.561f, 46.565f);
            item.AddGrip(45.89f, 46.896f);
            item.AddGrip(46.111f, 47.115f);
            item.AddGrip(46.455f, 47.428f);
            item.AddGrip(46.694f, 47.641f);
            item.AddGrip(47.059f, 47.939f);
            item.AddGrip(47.313f, 48.143f);
            item.AddGrip(47.699f, 48.427f);
            item.AddGrip(47.967f, 48.621f);
            item.AddGrip(48.371f, 48.89f);
            item.AddGrip(48.654f, 49.074f);
            item.AddGrip(49.081f, 49.33f);
            item.AddGrip(49.373f, 49.502f);
            item.AddGrip(49.826f, 49.748f);
            item.AddGrip(50.124f, 49.907f);
            item.AddGrip(50.598f, 50.14f);
            item.AddGrip(50.904f, 50.288f);
            item.AddGrip(51.39f, 50.504f);
            item.AddGrip(51.71f, 50.643f);
            item.AddGrip(52.203f, 50.841f);
            item.AddGrip(52.203f, 50.842f);
            item.AddGrip(52.535f, 50.973f);
            item.AddGrip(53.043f, 51.158f);
            item.AddGrip(53.388f, 51.281f);
            item.AddGrip(53.904f, 51.452f);
            item.AddGrip(54.256f, 51.566f);
            item.AddGrip(54.78f, 51.722f);
            item.AddGrip(55.139f, 51.828f);
            item.AddGrip(55.676f, 51.972f);
            item.AddGrip(56.04f, 52.069f);
            item.AddGrip(56.58f, 52.201f);
            item.AddGrip(56.952f, 52.291f);
            item.AddGrip(57.491f, 52.41f);
            item.AddGrip(57.876f, 52.494f);
            item.AddGrip(58.41f, 52.601f);
            item.AddGrip(58.41f, 52.601f);
            item.AddGrip(58.813f, 52.681f);
            item.AddGrip(59.335f, 52.776f);
            item.AddGrip(59.758f, 52.851f);
            item.AddGrip(60.29f, 52.938f);
            item.AddGrip(60.779f, 53.018f);
            item.AddGrip(60.779f, 53.018f);
            // A few widely spaced vertices here form the straight right-hand end of the outline,
            // between the long curved runs of closely spaced points.
            item.AddGrip(70.035f, 54.46f);
            item.AddGrip(76.814f, 54.515f);
            item.AddGrip(77.104f, 54.81f);
            item.AddGrip(77.081f, 57.722f);
            item.AddGrip(76.79f, 58.012f);
            item.AddGrip(75.581f, 58.015f);
            item.AddGrip(74.576f, 58.018f);
            item.AddGrip(73.572f, 58.022f);
            item.AddGrip(72.566f, 58.027f);
            item.AddGrip(71.559f, 58.032f);
            item.AddGrip(71.417f, 58.033f);
            item.AddGrip(71.272f, 58.158f);
            item.AddGrip(70.064f, 58.171f);
            item.AddGrip(70.064f, 58.171f);
            item.AddGrip(69.036f, 58.181f);
            item.AddGrip(69.036f, 58.181f);
            item.AddGrip(68.005f, 58.19f);
            item.AddGrip(68.004f, 58.19f);
            item.AddGrip(66.97f, 58.199f);
            item.AddGrip(66.969f, 58.199f);
            item.AddGrip(65.93f, 58.205f);
            item.AddGrip(65.93f, 58.205f);
            item.AddGrip(64.886f, 58.21f);
            item.AddGrip(64.886f, 58.21f);
            item.AddGrip(63.837f, 58.211f);
            item.AddGrip(63.836f, 58.211f);
            item.AddGrip(62.782f, 58.208f);
            item.AddGrip(62.781f, 58.208f);
            item.AddGrip(61.721f, 58.199f);
            item.AddGrip(61.72f, 58.199f);
            item.AddGrip(61.406f, 58.194f);
            item.AddGrip(61.303f, 58.197f);
            item.AddGrip(60.239f, 58.232f);
            // Only this shape takes a dash style from options. The envelope and swept path lines
            // use the DrawBox default.
            item.LineDashStyle = Options.Element.EnvelopeOffsetLineStyle;
            // Shapes are added in the order built: offset outline, envelope, steering markers,
            // swept path lines, vehicle parts, then the steering path.
            drawBox.Shapes.Add(item);

            // Envelope
            item = new PolygonShape("Envelope", Options.Element.EnvelopeColor, Color.FromArgb(opacity, Options.Element.EnvelopeColor));
            // These vertices lie about half a unit inside the offset outline above. The two rings
            // share the same overall shape.
            item.AddGrip(40f, 26.343f);
            item.AddGrip(40.002f, 27.286f);
            item.AddGrip(40.004f, 27.982f);
            item.AddGrip(40.006f, 28.329f);
            item.AddGrip(40.011f, 28.951f);
            item.AddGrip(40.015f, 29.34f);
            item.AddGrip(40.025f, 29.946f);
            item.AddGrip(40.033f, 30.344f);
            item.AddGrip(40.049f, 30.921f);
            item.AddGrip(40.061f, 31.34f);
            item.AddGrip(40.085f, 31.914f);
            item.AddGrip(40.102f, 32.321f);
            item.AddGrip(40.137f, 32.907f);
            item.AddGrip(40.16f, 33.289f);
            item.AddGrip(40.206f, 33.873f);
            item.AddGrip(40.237f, 34.249f);
            item.AddGrip(40.295f, 34.818f);
            item.AddGrip(40.335f, 35.194f);
            item.AddGrip(40.407f, 35.747f);
            item.AddGrip(40.457f, 36.125f);
            item.AddGrip(40.542f, 36.661f);
            item.AddGrip(40.604f, 37.04f);
            item.AddGrip(40.708f, 37.577f);
            item.AddGrip(40.778f, 37.932f);
            item.AddGrip(40.899f, 38.466f);
            item.AddGrip(40.98f, 38.811f);
            item.AddGrip(41.118f, 39.331f);
            item.AddGrip(41.211f, 39.67f);
            item.AddGrip(41.367f, 40.176f);
            item.AddGrip(41.472f, 40.509f);
            item.AddGrip(41.646f, 41f);
            item.AddGrip(41.764f, 41.324f);
            item.AddGrip(41.959f, 41.809f);
            item.AddGrip(42.086f, 42.116f);
            item.AddGrip(42.301f, 42.587f);
            item.AddGrip(42.44f, 42.885f);
            item.AddGrip(42.673f, 43.338f);
            item.AddGrip(42.824f, 43.628f);
            item.AddGrip(43.077f, 44.067f);
            item.AddGrip(43.239f, 44.342f);
            item.AddGrip(43.509f, 44.762f);
            item.AddGrip(43.684f, 45.029f);
            item.AddGrip(43.969f, 45.425f);
            item.AddGrip(44.16f, 45.686f);
            item.AddGrip(44.46f, 46.063f);
            item.AddGrip(44.661f, 46.309f);
            item.AddGrip(44.986f, 46.674f);
            item.AddGrip(45.199f, 46.909f);
            item.AddGrip(45.538f, 47.251f);
            item.AddGrip(45.767f, 47.478f);
            item.AddGrip(46.119f, 47.798f);
            item.AddGrip(46.371f, 48.022f);
            item.AddGrip(46.743f, 48.327f);
            item.AddGrip(47.008f, 48.539f);
            item.AddGrip(47.406f, 48.833f);
            item.AddGrip(47.681f, 49.031f);
            item.AddGrip(48.098f, 49.308f);
            item.AddGrip(48.389f, 49.498f);
            item.AddGrip(48.827f, 49.761f);
            item.AddGrip(49.127f, 49.938f);
            item.AddGrip(49.587f, 50.187f);
            item.AddGrip(49.897f, 50.353f);
            item.AddGrip(50.381f, 50.59f);
            item.AddGrip(50.692f, 50.74f);
            item.AddGrip(51.19f, 50.962f);
            item.AddGrip(51.516f, 51.104f);
            item.AddGrip(52.016f, 51.305f);
            item.AddGrip(52.361f, 51.442f);
            item.AddGrip(52.874f, 51.629f);
            item.AddGrip(53.223f, 51.754f);
            item.AddGrip(53.75f, 51.927f);
            item.AddGrip(54.107f, 52.043f);
            item.AddGrip(54.639f, 52.202f);
            item.AddGrip(55.003f, 52.309f);
            item.AddGrip(55.548f, 52.456f);
            item.AddGrip(55.916f, 52.554f);
            item.AddGrip(56.462f, 52.687f);
            item.AddGrip(56.84f, 52.778f);
            item.AddGrip(57.383f, 52.898f);
            item.AddGrip(57.776f, 52.984f);
            item.AddGrip(58.312f, 53.092f);
            item.AddGrip(58.722f, 53.173f);
            item.AddGrip(59.246f, 53.268f);
            item.AddGrip(59.674f, 53.344f);
            item.AddGrip(60.21f, 53.432f);
            item.AddGrip(60.699f, 53.511f);
            item.AddGrip(69.995f, 54.96f);
            item.AddGrip(76.603f, 55.013f);
            item.AddGrip(76.583f, 57.513f);
            item.AddGrip(75.579f, 57.515f);
            item.AddGrip(74.575f, 57.518f);
            item.AddGrip(73.569f, 57.522f);
            item.AddGrip(72.563f, 57.527f);
            item.AddGrip(71.556f, 57.532f);
            item.AddGrip(71.103f, 57.535f);
            item.AddGrip(71.084f, 57.66f);
            item.AddGrip(70.059f, 57.671f);
            item.AddGrip(69.031f, 57.681f);
            item.AddGrip(68f, 57.69f);
            item.AddGrip(66.966f, 57.699f);
            item.AddGrip(65.927f, 57.705f);
            item.AddGrip(64.885f, 57.71f);
            item.AddGrip(63.837f, 57.711f);
            item.AddGrip(62.785f, 57.708f);
            item.AddGrip(61.726f, 57.699f);
            item.AddGrip(61.402f, 57.694f);
            item.AddGrip(61.289f, 57.697f);
            item.AddGrip(60.22f, 57.733f);
            item.AddGrip(59.136f, 57.773f);
            item.AddGrip(58.034f, 57.818f);
            item.AddGrip(56.909f, 57.866f);
            item.AddGrip(55.744f, 57.915f);
            item.AddGrip(54.574f, 57.925f);
            item.AddGrip(53.405f, 57.858f);
            item.AddGrip(52.244f, 57.715f);
            item.AddGrip(51.096f, 57.497f);
            item.AddGrip(49.965f, 57.204f);
            item.AddGrip(48.856f, 56.839f);
            item.AddGrip(47.775f, 56.402f);
            item.AddGrip(46.726f, 55.896f);
            item.AddGrip(45.714f, 55.324f);
            item.AddGrip(44.743f, 54.688f);
            item.AddGrip(43.818f, 53.992f);
            item.AddGrip(42.942f, 53.239f);
            item.AddGrip(42.12f, 52.432f);
            item.AddGrip(41.356f, 51.577f);
            item.AddGrip(40.652f, 50.678f);
            item.AddGrip(40.013f, 49.741f);
            item.AddGrip(39.44f, 48.769f);
            item.AddGrip(38.937f, 47.771f);
            item.AddGrip(38.506f, 46.751f);
            item.AddGrip(38.149f, 45.717f);
            item.AddGrip(37.868f, 44.676f);
            item.AddGrip(37.665f, 43.635f);
            item.AddGrip(37.541f, 42.604f);
            item.AddGrip(37.5f, 41.6f);
            item.AddGrip(37.5f, 36.82f);
            item.AddGrip(37.491f, 36.384f);
            item.AddGrip(37.488f, 35.337f);
            item.AddGrip(37.495f, 34.304f);
            item.AddGrip(37.5f, 33.3f);
            item.AddGrip(37.5f, 31.616f);
            item.AddGrip(37.481f, 30.753f);
            item.AddGrip(37.471f, 29.731f);
            item.AddGrip(37.47f, 28.707f);
            item.AddGrip(37.475f, 27.682f);
            item.AddGrip(37.482f, 26.657f);
            item.AddGrip(37.49f, 25.633f);
            item.AddGrip(37.496f, 24.613f);
            item.AddGrip(37.499f, 23.597f);
            item.AddGrip(37.5f, 22.6f);
            item.AddGrip(40f, 22.6f);
            item.AddGrip(40f, 25.4f);
            drawBox.Shapes.Add(item);

            // Small filled circles sit at each vertex of the SteeringPath polyline added last. The
            // coordinates here match that vertex list one for one.
            item = new CircleShape("1", new PointF(40.0000f, 40.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("2", new PointF(40.032f, 40.981f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("3", new PointF(40.128f, 41.958f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("4", new PointF(40.288f, 42.926f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("5", new PointF(40.511f, 43.882f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("", new PointF(40.796f, 44.822f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("6", new PointF(41.142f, 45.74f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("7", new PointF(41.547f, 46.634f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("8", new PointF(42.01f, 47.5f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("9", new PointF(42.528f, 48.334f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("10", new PointF(43.1f, 49.131f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("11", new PointF(43.722f, 49.89f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("12", new PointF(44.393f, 50.607f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("13", new PointF(45.11f, 51.278f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("14", new PointF(45.869f, 51.9f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("15", new PointF(46.666f, 52.472f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("16", new PointF(47.5f, 52.99f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("17", new PointF(48.366f, 53.453f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("18", new PointF(49.26f, 53.858f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("19", new PointF(50.178f, 54.204f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("20", new PointF(51.118f, 54.489f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("21", new PointF(52.074f, 54.712f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("22", new PointF(53.042f, 54.872f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("23", new PointF(54.019f, 54.968f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            // From here the markers step one unit along x at y = 55, from x = 55 to x = 75,
            // matching the straight tail of the steering path.
            item = new CircleShape("24", new PointF(55.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("25", new PointF(56.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("26", new PointF(57.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("27", new PointF(58.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("28", new PointF(59.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("29", new PointF(60.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("30", new PointF(61.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("31", new PointF(62.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("32", new PointF(63.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("33", new PointF(64.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("34", new PointF(65.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("35", new PointF(66.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("36", new PointF(67.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("37", new PointF(68.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("38", new PointF(69.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("39", new PointF(70.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("40", new PointF(71.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("41", new PointF(72.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("42", new PointF(73.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("43", new PointF(74.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            item = new CircleShape("44", new PointF(75.0000f, 55.0000f), 0.1f, Options.Element.SteeringPathColor, Options.Element.SteeringPathColor);
            drawBox.Shapes.Add(item);

            // Four open polylines with a transparent fill, so only their lines show. SWP1 starts
            // at (37.5, 41.6), a corner of the VEHOUTO1 rectangle, and ends at (76.583, 57.513),
            // which is also an envelope vertex.
            item = new PolylineShape("SWP1", Options.Element.SweptPathColor, Color.Transparent);
            item.AddGrip(37.5000f, 41.6000f);
            item.AddGrip(37.541f, 42.604f);
            item.AddGrip(37.664f, 43.635f);
            item.AddGrip(37.868f, 44.676f);
            item.AddGrip(38.149f, 45.717f);
            item.AddGrip(38.506f, 46.751f);
            item.AddGrip(38.937f, 47.771f);
            item.AddGrip(39.44f, 48.769f);
            item.AddGrip(40.013f, 49.741f);
            item.AddGrip(40.652f, 50.678f);
            item.AddGrip(41.356f, 51.577f);
            item.AddGrip(42.12f, 52.432f);
            item.AddGrip(42.942f, 53.238f);
            item.AddGrip(43.818f, 53.992f);
            item.AddGrip(44.743f, 54.688f);
            item.AddGrip(45.714f, 55.324f);
            item.AddGrip(46.726f, 55.896f);
            item.AddGrip(47.775f, 56.402f);
            item.AddGrip(48.856f, 56.839f);
            item.AddGrip(49.965f, 57.204f);
            item.AddGrip(51.096f, 57.497f);
            item.AddGrip(52.244f, 57.715f);
            item.AddGrip(53.405f, 57.858f);
            item.AddGrip(54.574f, 57.925f);
            item.AddGrip(55.744f, 57.915f);
            item.AddGrip(56.909f, 57.865f);
            item.AddGrip(58.034f, 57.818f);
            item.AddGrip(59.136f, 57.773f);
            item.AddGrip(60.22f, 57.733f);
            item.AddGrip(61.289f, 57.697f);
            item.AddGrip(62.345f, 57.666f);
            item.AddGrip(63.391f, 57.639f);
            item.AddGrip(64.429f, 57.616f);
            item.AddGrip(65.46f, 57.596f);
            item.AddGrip(66.486f, 57.579f);
            item.AddGrip(67.505f, 57.566f);
            item.AddGrip(68.522f, 57.555f);
            item.AddGrip(69.535f, 57.546f);
            item.AddGrip(70.546f, 57.538f);
            item.AddGrip(71.555f, 57.532f);
            item.AddGrip(72.563f, 57.527f);
            item.AddGrip(73.569f, 57.522f);
            item.AddGrip(74.575f, 57.518f);
            item.AddGrip(75.579f, 57.515f);
            item.AddGrip(76.583f, 57.513f);
            drawBox.Shapes.Add(item);

            // Starts at the other front corner (40, 41.6) of VEHOUTO1 and ends at (76.603,
            // 55.013), another envelope vertex.
            item = new PolylineShape("SWP2", Options.Element.SweptPathColor, Color.Transparent);
            item.AddGrip(40f, 41.6000f);
            item.AddGrip(40.041f, 42.59f);
            item.AddGrip(40.164f, 43.582f);
            item.AddGrip(40.365f, 44.562f);
            item.AddGrip(40.641f, 45.526f);
            item.AddGrip(40.99f, 46.468f);
            item.AddGrip(41.407f, 47.384f);
            item.AddGrip(41.89f, 48.27f);
            item.AddGrip(42.435f, 49.121f);
            item.AddGrip(43.039f, 49.934f);
            item.AddGrip(43.699f, 50.705f);
            item.AddGrip(44.411f, 51.43f);
            item.AddGrip(45.171f, 52.106f);
            item.AddGrip(45.976f, 52.73f);
            item.AddGrip(46.822f, 53.299f);
            item.AddGrip(47.704f, 53.811f);
            item.AddGrip(48.619f, 54.263f);
            item.AddGrip(49.563f, 54.654f);
            item.AddGrip(50.531f, 54.982f);
            item.AddGrip(51.519f, 55.246f);
            item.AddGrip(52.522f, 55.444f);
            item.AddGrip(53.536f, 55.575f);
            item.AddGrip(54.558f, 55.639f);
            item.AddGrip(55.581f, 55.637f);
            item.AddGrip(56.602f, 55.567f);
            item.AddGrip(57.625f, 55.47f);
            item.AddGrip(58.63f, 55.39f);
            item.AddGrip(59.632f, 55.323f);
            item.AddGrip(60.631f, 55.267f);
            item.AddGrip(61.629f, 55.22f);
            item.AddGrip(62.626f, 55.182f);
            item.AddGrip(63.623f, 55.15f);
            item.AddGrip(64.62f, 55.123f);
            item.AddGrip(65.617f, 55.101f);
            item.AddGrip(66.614f, 55.083f);
            item.AddGrip(67.612f, 55.069f);
            item.AddGrip(68.61f, 55.057f);
            item.AddGrip(69.609f, 55.047f);
            item.AddGrip(70.607f, 55.039f);
            item.AddGrip(71.606f, 55.032f);
            item.AddGrip(72.605f, 55.027f);
            item.AddGrip(73.604f, 55.022f);
            item.AddGrip(74.604f, 55.019f);
            item.AddGrip(75.603f, 55.015f);
            item.AddGrip(76.603f, 55.013f);
            drawBox.Shapes.Add(item);

            // SWP3 and SWP4 start at y = 25.281 on the two long sides of the lower rectangle, x =
            // 37.5 and x = 40, and curve up to the right.
            item = new PolylineShape("SWP3", Options.Element.SweptPathColor, Color.Transparent);
            item.AddGrip(37.5f, 25.281f);
            item.AddGrip(37.5f, 26.279f);
            item.AddGrip(37.501f, 27.292f);
            item.AddGrip(37.506f, 28.31f);
            item.AddGrip(37.515f, 29.332f);
            item.AddGrip(37.532f, 30.354f);
            item.AddGrip(37.56f, 31.376f);
            item.AddGrip(37.603f, 32.396f);
            item.AddGrip(37.662f, 33.412f);
            item.AddGrip(37.742f, 34.423f);
            item.AddGrip(37.845f, 35.428f);
            item.AddGrip(37.974f, 36.425f);
            item.AddGrip(38.131f, 37.413f);
            item.AddGrip(38.318f, 38.391f);
            item.AddGrip(38.538f, 39.355f);
            item.AddGrip(38.791f, 40.305f);
            item.AddGrip(39.079f, 41.239f);
            item.AddGrip(39.404f, 42.155f);
            item.AddGrip(39.765f, 43.051f);
            item.AddGrip(40.164f, 43.925f);
            item.AddGrip(40.6f, 44.774f);
            item.AddGrip(41.074f, 45.596f);
            item.AddGrip(41.585f, 46.39f);
            item.AddGrip(42.132f, 47.153f);
            item.AddGrip(42.715f, 47.881f);
            item.AddGrip(43.34f, 48.583f);
            item.AddGrip(43.998f, 49.248f);
            item.AddGrip(44.695f, 49.88f);
            item.AddGrip(45.429f, 50.48f);
            item.AddGrip(46.199f, 51.047f);
            item.AddGrip(47.002f, 51.58f);
            item.AddGrip(47.835f, 52.081f);
            item.AddGrip(48.696f, 52.548f);
            item.AddGrip(49.581f, 52.982f);
            item.AddGrip(50.487f, 53.385f);
            item.AddGrip(51.41f, 53.756f);
            item.AddGrip(52.35f, 54.098f);
            item.AddGrip(53.302f, 54.411f);
            item.AddGrip(54.265f, 54.699f);
            item.AddGrip(55.238f, 54.961f);
            item.AddGrip(56.218f, 55.201f);
            item.AddGrip(57.203f, 55.419f);
            item.AddGrip(58.194f, 55.617f);
            item.AddGrip(59.188f, 55.798f);
            item.AddGrip(60.185f, 55.961f);
            drawBox.Shapes.Add(item);

            item = new PolylineShape("SWP4", Options.Element.SweptPathColor, Color.Transparent);
            item.AddGrip(40f, 25.281f);
            item.AddGrip(40f, 26.278f);
            item.AddGrip(40.001f, 27.286f);
            item.AddGrip(40.005f, 28.296f);
            item.AddGrip(40.015f, 29.301f);
            item.AddGrip(40.031f, 30.301f);
            item.AddGrip(40.059f, 31.291f);
            item.AddGrip(40.099f, 32.272f);
            item.AddGrip(40.156f, 33.242f);
            item.AddGrip(40.232f, 34.199f);
            item.AddGrip(40.329f, 35.142f);
            item.AddGrip(40.449f, 36.071f);
            item.AddGrip(40.594f, 36.983f);
            item.AddGrip(40.765f, 37.879f);
            item.AddGrip(40.965f, 38.757f);
            item.AddGrip(41.194f, 39.616f);
            item.AddGrip(41.453f, 40.454f);
            item.AddGrip(41.742f, 41.271f);
            item.AddGrip(42.063f, 42.065f);
            item.AddGrip(42.414f, 42.835f);
            item.AddGrip(42.797f, 43.579f);
            item.AddGrip(43.21f, 44.296f);
            item.AddGrip(43.653f, 44.985f);
            item.AddGrip(44.126f, 45.644f);
            item.AddGrip(44.626f, 46.27f);
            item.AddGrip(45.162f, 46.872f);
            item.AddGrip(45.726f, 47.441f);
            item.AddGrip(46.325f, 47.985f);
            item.AddGrip(46.96f, 48.504f);
            item.AddGrip(47.631f, 48.998f);
            item.AddGrip(48.336f, 49.466f);
            item.AddGrip(49.073f, 49.909f);
            item.AddGrip(49.842f, 50.326f);
            item.AddGrip(50.638f, 50.717f);
            item.AddGrip(51.46f, 51.082f);
            item.AddGrip(52.303f, 51.421f);
            item.AddGrip(53.167f, 51.735f);
            item.AddGrip(54.049f, 52.026f);
            item.AddGrip(54.947f, 52.294f);
            item.AddGrip(55.859f, 52.54f);
            item.AddGrip(56.783f, 52.766f);
            item.AddGrip(57.718f, 52.973f);
            item.AddGrip(58.662f, 53.162f);
            item.AddGrip(59.613f, 53.334f);
            item.AddGrip(60.57f, 53.491f);
            drawBox.Shapes.Add(item);

            // Fixed alpha for the two vehicle body fills, independent of EnvelopeOpacity: 76 out
            // of 255 is about 30%.
            int op = 76;
            // Rectangle spanning x 37.5–40 and y 33.3–41.6. Like every polygon below, it repeats
            // its first vertex to close.
            item = new PolygonShape("VEHOUTO1", Options.Element.VehicleColor, Color.FromArgb(op, Options.Element.VehicleColor));
            item.AddGrip(37.5f, 41.6f);
            item.AddGrip(40f, 41.6f);
            item.AddGrip(40f, 33.3f);
            item.AddGrip(37.5f, 33.3f);
            item.AddGrip(37.5f, 41.6f);
            drawBox.Shapes.Add(item);
            item = new CircleShape("VEHCIRC1", new PointF(38.75f, 34.9f), 0.1f, Options.Element.VehicleColor, Options.Element.VehicleColor);
            drawBox.Shapes.Add(item);
            // Rectangle spanning y 22.6–36.3, overlapping the upper rectangle between y 33.3 and
            // 36.3.
            item = new PolygonShape("VEHOUT2", Options.Element.VehicleColor, Color.FromArgb(op, Options.Element.VehicleColor));
            item.AddGrip(37.5f, 36.3f);
            item.AddGrip(40f, 36.3f);
            item.AddGrip(40f, 22.6f);
            item.AddGrip(37.5f, 22.6f);
            item.AddGrip(37.5f, 36.3f);
            drawBox.Shapes.Add(item);
            item = new CircleShape("VEHCIRC2", new PointF(38.75f, 22.6f), 0.1f, Options.Element.VehicleColor, Options.Element.VehicleColor);
            drawBox.Shapes.Add(item);
            // A thin line across the body at y = 40 with round caps from VEHCIRC3 and VEHCIRC4.
            // The filled 0.25 × 1 bars VEHPOLY1 and VEHPOLY2 sit at its two ends.
            item = new LineShape("VEHLINE1", new PointF(37.79f, 40f), new PointF(39.71f, 40f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new CircleShape("VEHCIRC3", new PointF(37.79f, 40f), 0.075f, Options.Element.VehicleColor, Options.Element.VehicleColor);
            drawBox.Shapes.Add(item);
            item = new CircleShape("VEHCIRC4", new PointF(39.71f, 40f), 0.075f, Options.Element.VehicleColor, Options.Element.VehicleColor);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY1", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 39.5f);
            item.AddGrip(37.5f, 40.5f);
            item.AddGrip(37.75f, 40.5f);
            item.AddGrip(37.75f, 39.5f);
            item.AddGrip(37.5f, 39.5f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY2", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 39.5f);
            item.AddGrip(40f, 40.5f);
            item.AddGrip(39.75f, 40.5f);
            item.AddGrip(39.75f, 39.5f);
            item.AddGrip(40f, 39.5f);
            drawBox.Shapes.Add(item);
            // Each group from here is a thin cross line plus four filled 0.3 × 1 bars centred on
            // it, two at each side. The same pattern repeats at y = 35.35, 34.05, 26.7, 25.4 and
            // 24.1.
            item = new LineShape("VEHLINE2", new PointF(37.5f, 35.35f), new PointF(40f, 35.35f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY3", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 34.85f);
            item.AddGrip(37.5f, 35.85f);
            item.AddGrip(37.8f, 35.85f);
            item.AddGrip(37.8f, 34.85f);
            item.AddGrip(37.5f, 34.85f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY4", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.9f, 34.85f);
            item.AddGrip(37.9f, 35.85f);
            item.AddGrip(38.2f, 35.85f);
            item.AddGrip(38.2f, 34.85f);
            item.AddGrip(37.9f, 34.85f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY5", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 34.85f);
            item.AddGrip(40f, 35.85f);
            item.AddGrip(39.7f, 35.85f);
            item.AddGrip(39.7f, 34.85f);
            item.AddGrip(40f, 34.85f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY6", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(39.6f, 34.85f);
            item.AddGrip(39.6f, 35.85f);
            item.AddGrip(39.3f, 35.85f);
            item.AddGrip(39.3f, 34.85f);
            item.AddGrip(39.6f, 34.85f);
            drawBox.Shapes.Add(item);
            item = new LineShape("VEHLINE3", new PointF(37.5f, 34.05f), new PointF(40f, 34.05f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY7", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 33.55f);
            item.AddGrip(37.5f, 34.55f);
            item.AddGrip(37.8f, 34.55f);
            item.AddGrip(37.8f, 33.55f);
            item.AddGrip(37.5f, 33.55f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY8", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.9f, 33.55f);
            item.AddGrip(37.9f, 34.55f);
            item.AddGrip(38.2f, 34.55f);
            item.AddGrip(38.2f, 33.55f);
            item.AddGrip(37.9f, 33.55f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY9", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 33.55f);
            item.AddGrip(40f, 34.55f);
            item.AddGrip(39.7f, 34.55f);
            item.AddGrip(39.7f, 33.55f);
            item.AddGrip(40f, 33.55f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY10", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(39.6f, 33.55f);
            item.AddGrip(39.6f, 34.55f);
            item.AddGrip(39.3f, 34.55f);
            item.AddGrip(39.3f, 33.55f);
            item.AddGrip(39.6f, 33.55f);
            drawBox.Shapes.Add(item);
            item = new LineShape("VEHLINE4", new PointF(37.5f, 26.7f), new PointF(40f, 26.7f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY11", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 26.2f);
            item.AddGrip(37.5f, 27.2f);
            item.AddGrip(37.8f, 27.2f);
            item.AddGrip(37.8f, 26.2f);
            item.AddGrip(37.5f, 26.2f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY12", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.9f, 26.2f);
            item.AddGrip(37.9f, 27.2f);
            item.AddGrip(38.2f, 27.2f);
            item.AddGrip(38.2f, 26.2f);
            item.AddGrip(37.9f, 26.2f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY13", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 26.2f);
            item.AddGrip(40f, 27.2f);
            item.AddGrip(39.7f, 27.2f);
            item.AddGrip(39.7f, 26.2f);
            item.AddGrip(40f, 26.2f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY14", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(39.6f, 26.2f);
            item.AddGrip(39.6f, 27.2f);
            item.AddGrip(39.3f, 27.2f);
            item.AddGrip(39.3f, 26.2f);
            item.AddGrip(39.6f, 26.2f);
            drawBox.Shapes.Add(item);
            item = new LineShape("VEHLINE5", new PointF(37.5f, 25.4f), new PointF(40f, 25.4f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY15", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 24.9f);
            item.AddGrip(37.5f, 25.9f);
            item.AddGrip(37.8f, 25.9f);
            item.AddGrip(37.8f, 24.9f);
            item.AddGrip(37.5f, 24.9f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY16", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.9f, 24.9f);
            item.AddGrip(37.9f, 25.9f);
            item.AddGrip(38.2f, 25.9f);
            item.AddGrip(38.2f, 24.9f);
            item.AddGrip(37.9f, 24.9f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY17", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 24.9f);
            item.AddGrip(40f, 25.9f);
            item.AddGrip(39.7f, 25.9f);
            item.AddGrip(39.7f, 24.9f);
            item.AddGrip(40f, 24.9f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY18", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(39.6f, 24.9f);
            item.AddGrip(39.6f, 25.9f);
            item.AddGrip(39.3f, 25.9f);
            item.AddGrip(39.3f, 24.9f);
            item.AddGrip(39.6f, 24.9f);
            drawBox.Shapes.Add(item);
            item = new LineShape("VEHLINE6", new PointF(37.5f, 24.1f), new PointF(40f, 24.1f), Options.Element.VehicleColor);
            item.LineThickness = 0.075f;
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY19", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.5f, 23.6f);
            item.AddGrip(37.5f, 24.6f);
            item.AddGrip(37.8f, 24.6f);
            item.AddGrip(37.8f, 23.6f);
            item.AddGrip(37.5f, 23.6f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY20", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(37.9f, 23.6f);
            item.AddGrip(37.9f, 24.6f);
            item.AddGrip(38.2f, 24.6f);
            item.AddGrip(38.2f, 23.6f);
            item.AddGrip(37.9f, 23.6f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY21", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(40f, 23.6f);
            item.AddGrip(40f, 24.6f);
            item.AddGrip(39.7f, 24.6f);
            item.AddGrip(39.7f, 23.6f);
            item.AddGrip(40f, 23.6f);
            drawBox.Shapes.Add(item);
            item = new PolygonShape("VEHPOLY22", Options.Element.VehicleColor, Options.Element.VehicleColor);
            item.AddGrip(39.6f, 23.6f);
            item.AddGrip(39.6f, 24.6f);
            item.AddGrip(39.3f, 24.6f);
            item.AddGrip(39.3f, 23.6f);
            item.AddGrip(39.6f, 23.6f);
            drawBox.Shapes.Add(item);

            // The steering path uses the same vertices as the circle markers above. Because it is
            // added last, it comes after every other shape in Shapes.
            item = new PolylineShape("SteeringPath", Options.Element.SteeringPathColor, Color.Transparent);
            item.AddGrip(40f, 40f);
            item.AddGrip(40.032f, 40.981f);
            item.AddGrip(40.128f, 41.958f);
            item.AddGrip(40.288f, 42.926f);
            item.AddGrip(40.511f, 43.882f);
            item.AddGrip(40.796f, 44.822f);
            item.AddGrip(41.142f, 45.74f);
            item.AddGrip(41.547f, 46.634f);
            item.AddGrip(42.01f, 47.5f);
            item.AddGrip(42.528f, 48.334f);
            item.AddGrip(43.1f, 49.131f);
            item.AddGrip(43.722f, 49.89f);
            item.AddGrip(44.393f, 50.607f);
            item.AddGrip(45.11f, 51.278f);
            item.AddGrip(45.869f, 51.9f);
            item.AddGrip(46.666f, 52.472f);
            item.AddGrip(47.5f, 52.99f);
            item.AddGrip(48.366f, 53.453f);
            item.AddGrip(49.26f, 53.858f);
            item.AddGrip(50.178f, 54.204f);
            item.AddGrip(51.118f, 54.489f);
            item.AddGrip(52.074f, 54.712f);
            item.AddGrip(53.042f, 54.872f);
            item.AddGrip(54.019f, 54.968f);
            item.AddGrip(55.0000f, 55.0000f);
            item.AddGrip(56.0000f, 55.0000f);
            item.AddGrip(57.0000f, 55.0000f);
            item.AddGrip(58.0000f, 55.0000f);
            item.AddGrip(59.0000f, 55.0000f);
            item.AddGrip(60.0000f, 55.0000f);
            item.AddGrip(61.0000f, 55.0000f);
            item.AddGrip(62.0000f, 55.0000f);
            item.AddGrip(63.0000f, 55.0000f);
            item.AddGrip(64.0000f, 55.0000f);
            item.AddGrip(65.0000f, 55.0000f);
            item.AddGrip(66.0000f, 55.0000f);
            item.AddGrip(67.0000f, 55.0000f);
            item.AddGrip(68.0000f, 55.0000f);
            item.AddGrip(69.0000f, 55.0000f);
            item.AddGrip(70.0000f, 55.0000f);
            item.AddGrip(71.0000f, 55.0000f);
            item.AddGrip(72.0000f, 55.0000f);
            item.AddGrip(73.0000f, 55.0000f);
            item.AddGrip(74.0000f, 55.0000f);
            item.AddGrip(75.0000f, 55.0000f);
            drawBox.Shapes.Add(item);

            // Fits the view to the shapes, so the drawing coordinates need not match the control
            // size. The 7.5 Scale set in the designer is replaced by the fitted view.
            drawBox.ZoomExtents();
            drawBox.Refresh();
        }

        /// <summary>
        /// Called when the selected element options item changes.
        /// </summary>
        private void grdElementOptions_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the <see cref="DrawBox.ShapeSelect"/> event for the dbxElementPreview drawing box.
        /// </summary>
        private void dbxElementOptions_ShapeSelect(object sender, ShapeEventArgs e)
        {
        }

        /// <summary>
        /// Handles the 'Cancel' button <see cref="Control.Click"/> event.
        /// </summary>
        void btnCancel_Click(object sender, EventArgs e)
        {
            // Reset options
            OriginalOptions.CopyTo(Options);

            // Runs after Options are restored. The designer gives this button DialogResult.Cancel,
            // so the form closes once the handler returns.
            try
            {
                // Each pair is backup path (key) and menu file (value). Copying with overwrite
                // puts the file back as it was before the first Add or Remove on it.
                foreach (var pair in MenuBackupFileList)
                {
                    // Both files must exist. If either is gone, that pair is skipped and its
                    // backup, if present, stays on disk.
                    if (File.Exists(pair.Key) && File.Exists(pair.Value))
                    {
                        // Overwrite the usermenu file with the BACkup (.BAK) copy
                        File.Copy(pair.Key, pair.Value, true);
                        // Remove the uncopied BAK file
                        File.Delete(pair.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so pairs after the failing one are neither restored
                // nor cleaned up.
                MessageBox.Show("A problem occurred undoing changes to usermenu file:" + Environment.NewLine + ex.Message, "VPath options", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the 'OK' button <see cref="Control.Click"/> event.
        /// </summary>
        void btnOk_Click(object sender, EventArgs e)
        {
            // Clean up the backup *.BAK files
            try
            {
                // OK keeps every edit already written to the menu files and only discards the
                // backups. The designer's DialogResult.OK closes the form afterwards.
                foreach (var pair in MenuBackupFileList)
                {
                    // The backup is deleted only while its menu file still exists. A backup whose
                    // menu file has vanished is kept.
                    if (File.Exists(pair.Key) && File.Exists(pair.Value))
                    {
                        // Remove the uncopied BAK file
                        File.Delete(pair.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                // As with Cancel, a failure stops the loop, so later backups stay on disk.
                MessageBox.Show("A problem occurred removing user menu backup files:" + Environment.NewLine + ex.Message, "VPath options", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Null when nothing is selected or when the selected node is not a CustomTreeNode.
        /// </summary>
        CustomTreeNode SelectedNode { get { return this.treeView1.SelectedNode as CustomTreeNode; } }

        /// <summary>
        /// Rebuilds the whole tree from the file on disk. Add and Remove call it after every edit
        /// so that node offsets match the new file text.
        /// </summary>
        private void PopulateTreeView(string fileSpec)
        {
            // A missing file returns quietly and leaves the current tree and FormattedText as they
            // were.
            if (!File.Exists(fileSpec))
                return;

            // Include file names and node file names are combined with it.
            UserMenuFolder = Path.GetDirectoryName(fileSpec);
            // Only the bare name is kept. GetFormattedText and the node FileName values are
            // resolved against UserMenuFolder.
            var fileName = Path.GetFileName(fileSpec);
            // Must be built before BuildBranch, which consumes it. A missing include file leaves
            // the tab as a cancelled Open does.
            try
            {
                FormattedText = GetFormattedText(fileName);
            }
            catch (ArgumentException ex)
            {
                ShowMessage(ex.Message);
                Config12Dmenu_Load();
                return;
            }

            // BeginUpdate stops repainting while the tree is cleared and rebuilt, and EndUpdate
            // below resumes it.
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();

            // The root is named "User" with position 0. BuildBranch then looks up Menu"User" and,
            // because the position is 0, reads the offset just after that menu's opening brace
            // into the root. A file without a top menu of that name gives a lone root node.
            var menuNode = new CustomTreeNode("User", null, fileName, 0, string.Empty);
            treeView1.Nodes.Add(menuNode);

            // Consumes FormattedText to attach every submenu and command beneath the root.
            BuildBranch(menuNode);
            // Highlights nodes with the install caption right after the build, before any
            // selection is made.
            Traverse(treeView1.Nodes);

            treeView1.EndUpdate();
        }

        /// <summary>
        /// Returns one CRLF-terminated line per button or submenu entry, prefixed with the owning
        /// Menu line and File"name". Included files are expanded in place through recursion.
        /// </summary>
        private string GetFormattedText(string fileName)
        {
            // Collects this file's output and, through recursion, the output of its includes, in
            // file order.
            var sb = new StringBuilder();
            var text = string.Empty;
            // Include names are resolved against the folder of the file that was opened, not the
            // folder of the including file. A missing file throws here; PopulateTreeView checks
            // only the top-level file and reports the throw.
            var path = Path.Combine(UserMenuFolder, fileName);
            // Path.Combine with an empty name yields the folder itself, and File.Exists is false
            // for a folder, so an #include whose quoted name could not be read also ends up
            // throwing here.
            if (!File.Exists(path))
                throw new ArgumentException(string.Format("Cannot find specified file '{0}' in folder '{1}'", fileName, UserMenuFolder), "fileName");

            // StreamReader decodes the file the same way File.ReadAllText does in the edit
            // methods, so offsets counted here match the text those methods change.
            using (var sr = new StreamReader(path))
            {
                text = sr.ReadToEnd();
            }

            // Replacing each tab with a single space keeps every character offset the same, so
            // positions added next still point into the file as read. Afterwards any tab in the
            // text marks a position number.
            text = Regex.Replace(text, "\t", " ");
            // Must run before any step that adds or removes characters, because the numbers it
            // writes are offsets into the unmodified text.
            text = AddPositionNumbers(text);
            // Converts bare LF endings to CRLF so the CRLF-based patterns below also work on LF
            // files. The final Split also accepts a lone LF.
            text = Regex.Replace(text, @"([^\r])\n", "$1\r\n");
            // Runs after position numbering, so removing comments no longer shifts the offsets
            // already written.
            text = RemoveComments(text);
            // Braces are dropped because nesting is now carried by the Menu line prefixes and the
            // position numbers.
            text = Regex.Replace(text, @"{|}", string.Empty);
            // This step and the next two trim spaces at line ends and starts and collapse blank
            // lines, so a button's parts sit on adjacent lines, ready for joining.
            text = Regex.Replace(text, @"[ ]+\r\n", "\r\n");
            text = Regex.Replace(text, @"\r\n[ ]+", "\r\n");
            text = Regex.Replace(text, @"(\r\n)+", "\r\n");
            // A position number left on a line by itself after the closing brace is joined onto
            // the end of the preceding line.
            text = Regex.Replace(text, @"\r\n\t", "\t");
            // Joins Command and Walk_Right lines onto their Button line. For example, Button "A"
            // CRLF Command "a" TAB 51 becomes Button "A" Command "a" TAB 51.
            text = Regex.Replace(text, @"\r\nCommand", " Command", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\r\nWalk_Right", " Walk_Right", RegexOptions.IgnoreCase);
            // These two steps remove spaces on both sides of every quote, giving the compact form
            // Button"A"Command"a" that the BuildBranch patterns match.
            text = Regex.Replace(text, @"[ ]+""", "\"");
            text = Regex.Replace(text, @"""[ ]+", "\"");

            // RemoveEmptyEntries drops any blank lines left by the replacements above.
            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var mnuLine = string.Empty;

            foreach (var line in lines)
            {
                // The include's lines are inserted where the directive stood and are labelled with
                // the include's own file name. The include starts with an empty Menu prefix of its
                // own.
                if (line.StartsWith("#include"))
                {
                    // Recurse into Include file
                    sb.Append(GetFormattedText(GetQuotedSubstring(line)));
                }
                else if (line.StartsWith("Menu"))
                {
                    // Add prefix to Menu - Button combo lines
                    mnuLine = line.Substring(0, line.Length);
                }
                else
                {
                    // Each output line looks like
                    // Menu"User"\t13File"usermenu.4d"Button"A"Command"a"\t51. That is the owning
                    // menu with its position, the file the entry lives in, then the entry with its
                    // own position. It ends with CRLF on every platform, which BuildBranch relies on.
                    sb.Append(string.Format("{0}File\"{1}\"{2}", mnuLine, fileName, line)).Append("\r\n");
                }
            }

            // The caller stores the result in FormattedText for BuildBranch to consume.
            return sb.ToString();
        }

        /// <summary>
        /// Add positional offsets to lines to assist text->tree parsing code and identify lines for inserting and deleting.
        /// </summary>
        /// <example>
        /// Menu "Mesh QA" { <- Becomes: Menu "Mesh QA" {{index}
        /// </example>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string AddPositionNumbers(string text)
        {
            // Matches from "Menu" lazily up to the first opening brace. The offset appended is
            // just after that brace, which is where a new first entry can be inserted.
            var regexMenu = @"(?:Menu)(.*?)(?:{)"; // Matches Menu segment in menu file
            // Matches from "Button" lazily up to the first closing brace. For a one-level button
            // block, that covers its whole body, so the offset lands just after the button's
            // closing brace.
            var regexButton = @"(?:Button)(.*?)(?:})"; // Matches Button segment in menu file
            // mm.Index is measured in the input string, so earlier insertions do not shift later
            // numbers. For example, Menu "User" { at offset 0 has length 13, giving Menu "User" {
            // TAB 13.
            return Regex.Replace(text, regexMenu + "|" + regexButton, mm => string.Format("{0}\t{1}", mm.Value, mm.Index + mm.Length), RegexOptions.Singleline);
        }

        private string RemoveComments(string text)
        {
            var blockComments = @"/\*(.*?)\*/";
            // A line comment is matched together with its line ending, so the evaluator puts back
            // CRLF to keep the following line separate.
            var lineComments = @"//(.*?)\r?\n";
            var strings = @"""((\\[^\n]|[^""\n])*)""";
            var verbatimStrings = @"@(""[^""]*"")+";

            return Regex.Replace(text,
                blockComments + "|" + lineComments + "|" + strings + "|" + verbatimStrings,
                 me =>
                 {
                     // Block comments are removed entirely. Line comments become CRLF. Everything
                     // else matched is a string and is returned unchanged.
                     if (me.Value.StartsWith("/*") || me.Value.StartsWith("//"))
                         return me.Value.StartsWith("//") ? "\r\n" : "";
                     // Keep the literal strings
                     return me.Value;
                 },
                RegexOptions.Singleline);
        }

        /// <summary>
        /// Returns the text between the first and last quote on the line, because .+ is greedy. A
        /// line with no quoted text gives an empty string.
        /// </summary>
        private string GetQuotedSubstring(string text)
        {
            var r = new Regex("\\\"(.+)\"");
            var m = r.Match(text);

            return m.Groups[1].Value;
        }

        /// <summary>
        /// Driven by consuming FormattedText: each call takes the first line belonging to node's
        /// menu and makes one child. When none is left, it moves back up to the parent. Because
        /// every command recursion returns through a further call, stack depth grows with the
        /// number of entries.
        /// </summary>
        private void BuildBranch(CustomTreeNode node)
        {
            // The root has no parent, so the walk back up ends here once every reachable menu has
            // been consumed.
            if (node == null)
                return;

            // Find the 'menu' in the 'FormattedText', create a node from it then delete it

            var menuStart = FormattedText.IndexOf(string.Format("Menu\"{0}\"", node.Name));
            // The search includes the closing quote, so Menu"Sub" does not match Menu"Sub2". The
            // first matching line is always taken, so entries are read in file order.
            if (menuStart > -1) // we found the menu node we're looking for
            {
                // Every line ends in CRLF, so the line runs up to the CR, and the removal takes
                // two more characters to drop the CR and LF as well.
                var menuEnd = FormattedText.IndexOf('\r', menuStart);
                var menu = FormattedText.Substring(menuStart, menuEnd - menuStart);
                FormattedText = FormattedText.Remove(menuStart, (menuEnd - menuStart) + 2); // +2 to include CrLf

                string file;
                string caption;
                string subMenu;
                string command;
                int pos;
                Match m;

                // Only nodes created with position 0 (the root) take their position from the Menu
                // line. Submenu nodes already hold the offset of the Walk_Right button in their
                // parent menu.
                if (node.Position == 0)
                {
                    // Group 1 captures the tab and digits after the menu name, for example TAB 13
                    // from Menu"User" TAB 13.
                    m = Regex.Match(menu, string.Format(@"(?:Menu\""{0}\"")(\t[0-9]+)", node.Name));
                    // int.TryParse accepts the leading tab as white space under the default number
                    // style, so TAB 13 parses as 13.
                    if (!int.TryParse(m.Groups[1].Value, out pos))
                    {
                        // A position of -1 marks the root as unplaced. An Add on it would pass -1
                        // to string.Insert.
                        node.Position = -1;
                        ShowMessage(string.Format("Cannot find source position index for menu {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                    }
                    else
                    {
                        node.Position = pos;
                    }
                }

                // File"name" was written by GetFormattedText after the Menu prefix. It tells which
                // physical file the entry's offsets refer to.
                m = Regex.Match(menu, "File\"(.*?)\"");
                if (m.Success)
                {
                    file = m.Groups[1].Value;

                    // The caption comes from the first Button"…" on the line. It becomes the node
                    // name for a command; for a submenu, the Walk_Right name is used instead.
                    m = Regex.Match(menu, "Button\"(.*?)\"");
                    if (m.Success)
                    {
                        caption = m.Groups[1].Value;

                        // A Walk_Right entry opens a submenu. The number after it is the offset
                        // just after the Walk_Right button's closing brace in the parent menu's
                        // file.
                        m = Regex.Match(menu, "Walk_Right\"(.*?)\"(\\t[0-9]+)");
                        if (m.Success)
                        {
                            subMenu = m.Groups[1].Value;
                            if (!int.TryParse(m.Groups[2].Value, out pos))
                            {
                                // After any of these messages the method returns without
                                // recursing, so the build stops and the remaining lines of
                                // FormattedText get no nodes.
                                ShowMessage(string.Format("Cannot find source position index for sub-menu {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                            }
                            else
                            {
                                //sub-menu
                                var subMenuNode = new CustomTreeNode(subMenu, null, file, pos, menu);
                                // The submenu node keeps the whole flattened line as its menu text
                                // and the Walk_Right file and offset as its position.
                                node.Nodes.Add(subMenuNode);
                                // Descends first, so a submenu's entries are consumed before its
                                // parent's later entries. When the submenu runs dry, the
                                // null-parent branch below climbs back to this node's parent.
                                BuildBranch(subMenuNode);
                                return;
                            }
                        }
                        else
                        {
                            // menu command
                            m = Regex.Match(menu, "Command\"(.*?)\"(\\t[0-9]+)");
                            // A command entry, for example Button"A"Command"a" TAB 51, gives
                            // command "a" and position 51, the offset just after that button's
                            // closing brace.
                            if (m.Success)
                            {
                                command = m.Groups[1].Value;
                                if (!int.TryParse(m.Groups[2].Value, out pos))
                                {
                                    ShowMessage(string.Format("Cannot find source position index for command {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                                }
                                else
                                {
                                    // Commands are leaves: the node gets caption, command text,
                                    // file and offset, and BuildBranch is never called on it.
                                    var commandNode = new CustomTreeNode(caption, command, file, pos, menu);
                                    node.Nodes.Add(commandNode);
                                    // Calls again on the same menu node to take its next entry.
                                    // Each entry adds one stack level until the menu is exhausted.
                                    BuildBranch(node);
                                    return;
                                }
                            }
                            else
                            {
                                // A Button line with neither Walk_Right nor Command cannot be
                                // placed. The build stops here with the remaining lines
                                // unconsumed.
                                ShowMessage(string.Format("Cannot find sub-menu or command text for {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                            }
                        }
                    }
                    else
                    {
                        ShowMessage(string.Format("Cannot find valid 'Button' text for {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                    }
                }
                else
                {
                    ShowMessage(string.Format("Cannot find valid 'File' text for {0} where line is:{1}{2}{1}", node.Name, Environment.NewLine, menu));
                }
            }
            else
                BuildBranch(node.Parent as CustomTreeNode);

        }

        /// <summary>
        /// Used for every parse and file-location warning on the menu tab, all with the same
        /// caption and warning icon.
        /// </summary>
        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "VPath", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Resets the menu tab to its start state: empty tree, fresh command text, instructions
        /// showing the block that would be added, and both edit buttons disabled until a node is
        /// selected.
        /// </summary>
        void Config12Dmenu_Load()
        {
            this.treeView1.Nodes.Clear();

            var startupPath = Application.StartupPath;
            // Forward slashes are used in the path written into the menu file.
            MacroFileReference = Path.Combine(startupPath, MacroFileName).Replace("\\", "/");
            // The backslash-quote pairs are written as is, so the path appears escaped inside the
            // quoted Command string of the menu file, for example Command "macro -no_console
            // -close_on_exit \"<startup>/<macro>\"".
            MacroCommand = string.Format("macro -no_console -close_on_exit \\\"{0}\\\"", MacroFileReference);


            // The block shown here is built by GetMenuString and has the same shape Add writes, so
            // the user can see or copy what will be inserted.
            textBoxInstructions.Text = "Click 'Open' to select the usermenu.4d file." + Environment.NewLine + Environment.NewLine +
                                       Environment.NewLine + Environment.NewLine + GetMenuString();
            // Add needs a selected node to insert after, and Remove needs a selected node with a
            // matching caption. Both are switched on by treeView1_AfterSelect.
            toolStripButtonAdd.Enabled = false;
            toolStripButtonRemove.Enabled = false;
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Add is allowed after any selection. Remove is turned off here and turned back on by
            // Traverse only when the selected node's text is one of the two captions it checks.
            toolStripButtonAdd.Enabled = true;
            toolStripButtonRemove.Enabled = false;
            Traverse(treeView1.Nodes);
            // A direct cast: every node in this tree is built as a CustomTreeNode by
            // PopulateTreeView and BuildBranch.
            var node = (CustomTreeNode)treeView1.SelectedNode;
            // Shows which physical file an edit at this node would change, since entries from
            // included files carry their own FileName. Changing tabs resets the title.
            this.Text = "VPath Options: " + Path.Combine(UserMenuFolder, node.FileName);

        }

        /// <summary>
        /// Depth-first search by FullPath, used to find the node in a rebuilt tree that matches one
        /// from before the rebuild. With duplicate captions, the first match in tree order wins.
        /// </summary>
        private static TreeNode GetNodeFromPath(TreeNode node, string path)
        {
            TreeNode result = null;
            // FullPath joins node texts with the tree's path separator, so a match depends on
            // every caption along the way being unchanged.
            if (node.FullPath == path)
            {
                return node;
            }
            else
            {
                foreach (TreeNode tn in node.Nodes)
                {
                    if (tn.FullPath == path)
                    {
                        return tn;
                    }
                    // Only nodes with children are searched recursively. A leaf has already been
                    // checked by the FullPath test above.
                    if (tn.Nodes.Count > 0)
                    {
                        result = GetNodeFromPath(tn, path);
                    }
                    if (result != null)
                    {
                        return result;
                    }
                }
                // Null when no node has that path. Assigning null to SelectedNode or TopNode in
                // the callers just clears or leaves the setting.
                return null;
            }
        }

        /// <summary>
        /// Builds a Button block with a leading newline, so the text inserted right after a closing
        /// brace starts on its own line.
        /// </summary>
        private void AddCommandAfterSelectedNode(string caption, string command)
        {
            var sb = new StringBuilder();
            // Environment.NewLine is CRLF on Windows, matching the line endings GetFormattedText
            // produces for menu files.
            sb.AppendLine();
            sb.AppendFormat("    Button \"{0}\" {{" + Environment.NewLine, caption);
            sb.AppendFormat("        Command \"{0}\"" + Environment.NewLine, command);
            sb.Append("    }");

            // The insertion point is the selected node's Position. After a command it lands just
            // after that button's closing brace. On the root it lands just after the menu's
            // opening brace. On a submenu node it lands after the Walk_Right button in the parent
            // menu.
            AddCommandAfterNode(SelectedNode, sb.ToString());
        }

        /// <summary>
        /// Deletes the text from the prior node's offset up to this node's offset. For a command
        /// after another command, that is its own Button block plus the whitespace before it.
        /// </summary>
        private void RemoveCommandAtNode(CustomTreeNode node)
        {
            var fileSpec = Path.Combine(UserMenuFolder, node.FileName);
            // Uses the previous sibling, or the parent when the node is first in its menu. For a
            // first child of the root, the removal starts just after the menu's opening brace.
            var priorSibling = node.PrevNode as CustomTreeNode;
            if (priorSibling == null)
                priorSibling = (CustomTreeNode)node.Parent;

            if (File.Exists(fileSpec))
            {
                ModifiedMenuFileSpec = fileSpec;
                // The backup name is the file path plus an underscore, a yyyyMMdd day stamp and
                // .bak. All edits to one file on the same day share one backup.
                MenuBackupFileSpec = string.Format(@"{0}_{1}.bak", fileSpec, DateTime.Now.Date.ToString("yyyyMMdd"));
                // Only the first edit to a file in this dialog session copies it, so the backup
                // holds the state before any change. Later edits leave the existing backup alone.
                if (!MenuBackupFileList.ContainsKey(MenuBackupFileSpec))
                {
                    try
                    {
                        // The entry is added before copying so the catch below can remove it. The
                        // entry and the backup then always exist together.
                        MenuBackupFileList.Add(MenuBackupFileSpec, fileSpec);
                        if (File.Exists(MenuBackupFileSpec))
                        {
                            // A same-day backup left from an earlier session is replaced, because
                            // File.Copy without overwrite fails when the target exists.
                            File.Delete(MenuBackupFileSpec);
                        }
                        // After this copy, Cancel can put the file back through
                        // MenuBackupFileList.
                        File.Copy(fileSpec, MenuBackupFileSpec);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A problem occurred backing up the menu file:" + Environment.NewLine + ex.Message, "VPath options", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Without a backup the file is left as it is, and a later edit tries again.
                        MenuBackupFileList.Remove(MenuBackupFileSpec);
                        return;
                    }
                }

                // Offsets are character positions in the decoded text, matching how
                // GetFormattedText read it. For example, prior position 51 and node position 120
                // remove 69 characters starting at 51.
                var fileText = File.ReadAllText(fileSpec);
                // Both positions must refer to the same file. A prior sibling or parent from a
                // different file gives offsets that do not match this text.
                fileText = fileText.Remove(priorSibling.Position, node.Position - priorSibling.Position);
                File.WriteAllText(fileSpec, fileText);
            }
            else
            {
                ShowMessage(string.Format("Cannot find file '{0}' associated with {1}{2}", node.FileName, node.Name, Environment.NewLine));
            }
        }

        /// <summary>
        /// Inserts commandBlock into the file the node came from, backing that file up first. The
        /// file is left as it is when the backup fails.
        /// </summary>
        private void AddCommandAfterNode(CustomTreeNode node, string commandBlock)
        {
            // The node's FileName picks the physical file, so selecting an entry from an included
            // file edits that include, not the top-level file.
            var fileSpec = Path.Combine(UserMenuFolder, node.FileName);

            if (File.Exists(fileSpec))
            {
                ModifiedMenuFileSpec = fileSpec;
                MenuBackupFileSpec = string.Format(@"{0}_{1}.bak", fileSpec, DateTime.Now.Date.ToString("yyyyMMdd"));
                if (!MenuBackupFileList.ContainsKey(MenuBackupFileSpec))
                {
                    try
                    {
                        MenuBackupFileList.Add(MenuBackupFileSpec, fileSpec);
                        if (File.Exists(MenuBackupFileSpec))
                        {
                            File.Delete(MenuBackupFileSpec);
                        }
                        File.Copy(fileSpec, MenuBackupFileSpec);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A problem occurred backing up the menu file:" + Environment.NewLine + ex.Message, "VPath options", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Without a backup the file is left as it is, and a later edit tries again.
                        MenuBackupFileList.Remove(MenuBackupFileSpec);
                        return;
                    }
                }

                var fileText = File.ReadAllText(fileSpec);
                // Inserts at the node's offset. For example, a command whose button ends at offset
                // 51 gets the new block starting at character 51, directly after its closing
                // brace.
                fileText = fileText.Insert(node.Position, commandBlock);
                File.WriteAllText(fileSpec, fileText);
            }
            else
            {
                ShowMessage(string.Format("Cannot find file '{0}' associated with {1}{2}", node.FileName, node.Name, Environment.NewLine));
            }
        }

        /// <summary>
        /// Recursively colours the nodes in the tree to highlight the VPath menu command.
        /// </summary>
        /// <param name="nodes"></param>
        private void Traverse(TreeNodeCollection nodes)
        {
            // Visits every node and its children, resetting each colour so that a highlight from
            // an earlier build or selection does not linger.
            foreach (TreeNode tn in nodes)
            {
                // Matching is on node text against the caption that Add writes, so every button
                // added by this dialog shows highlighted.
                if (tn.Text == InstallProductName)
                {
                    tn.BackColor = Color.Orange;
                }
                else
                {
                    tn.BackColor = Color.Transparent;
                }
                // Remove is enabled only for these captions. It stays disabled for any other menu
                // entry.
                if (tn.IsSelected && tn.Text == InstallProductName)
                {
                    toolStripButtonRemove.Enabled = true;
                }
                // A second, fixed caption is also allowed for removal, even though Add never
                // writes it.
                if (tn.IsSelected && tn.Text == "GARDANIA VPath 400")
                {
                    toolStripButtonRemove.Enabled = true;
                }
                // Recursion also covers submenus, so a matching node at any depth is highlighted.
                Traverse(tn.Nodes);
            }
        }

        /// <summary>
        /// Builds the same block AddCommandAfterSelectedNode inserts, using the install caption and
        /// MacroCommand. It is only shown in the instructions box.
        /// </summary>
        private string GetMenuString()
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendFormat("    Button \"{0}\" {{" + Environment.NewLine, InstallProductName);
            sb.AppendFormat("        Command \"{0}\"" + Environment.NewLine, MacroCommand);
            sb.Append("    }");

            return sb.ToString();
        }

        /// <summary>
        /// Clears the instructions first. If loading fails, Config12Dmenu_Load or the empty tree
        /// decides what shows next.
        /// </summary>
        private void toolStripButtonOpen_Click(object sender, EventArgs e)
        {
            textBoxInstructions.Text = "";
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.CheckFileExists = true;
            // The dialog starts in the first of two fixed folders that exists. If neither exists,
            // the dialog's own default is used.
            if (Directory.Exists(@"C:\SharedData\Apps\GARDANIACust\12d"))
            {
                fileDialog.InitialDirectory = @"C:\SharedData\Apps\GARDANIACust\12d";
            }
            else if (Directory.Exists(@"C:\ProgramData\GARDANIA\12d.Model"))
            {
                fileDialog.InitialDirectory = @"C:\ProgramData\GARDANIA\12d.Model";
            }
            fileDialog.Title = @"Select 12d user menu file (..\user\Usermenu.4d)";
            fileDialog.Multiselect = false;
            fileDialog.Filter = "4d Files (*.4d)|*.4d|All Files(*.*)|*.*";
            fileDialog.DefaultExt = "4d";
            // Cancelling the dialog resets the tab to its start state through the else branch.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                UserMenuFileSpec = fileDialog.FileName;
                PopulateTreeView(UserMenuFileSpec);
                // A missing include makes PopulateTreeView call Config12Dmenu_Load, which leaves
                // the tree empty. This branch is then skipped and the start instructions stay.
                if (treeView1.Nodes.Count > 0)
                {
                    treeView1.TopNode = treeView1.Nodes[0];
                    treeView1.TopNode.Expand();
                    textBoxInstructions.Text = "Nominate a location for the VPath menu by selecting an existing node in the treeview." + Environment.NewLine +
                                               "Click 'Add' and the new menu will be placed directly under the node you select." + Environment.NewLine +
                                               "Click 'OK' when done." + Environment.NewLine + Environment.NewLine +
                                               Environment.NewLine + Environment.NewLine + GetMenuString();
                }
            }
            else
            {
                // Clears the tree and disables the edit buttons, so no edit can target a file that
                // is no longer shown.
                Config12Dmenu_Load();
            }
        }

        /// <summary>
        /// Records the paths of the top and selected nodes before the edit, because
        /// PopulateTreeView replaces every node and the old references no longer belong to the
        /// tree.
        /// </summary>
        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            // TopNode and SelectedNode must both be set. Add is only enabled after a selection,
            // and the tree is non-empty by then.
            var topNodePath = treeView1.TopNode.FullPath;
            var selectedNodePath = treeView1.SelectedNode.FullPath;
            AddCommandAfterSelectedNode(InstallProductName, MacroCommand);
            // Rereads the edited file from disk so every node's offset reflects the inserted text.
            PopulateTreeView(UserMenuFileSpec);
            // Restores the selection and scroll position by path. The new button gets no selection
            // of its own.
            treeView1.SelectedNode = GetNodeFromPath(treeView1.Nodes[0], selectedNodePath);
            treeView1.TopNode = GetNodeFromPath(treeView1.Nodes[0], topNodePath);
        }

        /// <summary>
        /// After removal, the previous sibling is selected if there is one. Otherwise the path of
        /// the top node is used instead.
        /// </summary>
        private void toolStripButtonRemove_Click(object sender, EventArgs e)
        {
            var topNodePath = treeView1.TopNode.FullPath;
            var nodePath = topNodePath;
            // The path is taken before removal because the selected node's own path vanishes once
            // its button is gone.
            if (treeView1.SelectedNode.PrevNode != null)
            {
                nodePath = treeView1.SelectedNode.PrevNode.FullPath;
            }
            // Remove is only enabled when Traverse found the selected node's caption matches, so
            // only those buttons can be deleted here.
            RemoveCommandAtNode(SelectedNode);
            PopulateTreeView(UserMenuFileSpec);
            // Reselects by path in the rebuilt tree. If no node matches, the selection is cleared.
            treeView1.SelectedNode = GetNodeFromPath(treeView1.Nodes[0], nodePath);
            treeView1.TopNode = GetNodeFromPath(treeView1.Nodes[0], topNodePath);
        }

        /// <summary>
        /// Keys are backup paths, so this tests whether a backup of that name was made in this
        /// dialog session.
        /// </summary>
        private bool MenufileExistsInBackupList(string backupFilespec)
        {
            var result = false;
            if (MenuBackupFileList.ContainsKey(backupFilespec))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The element preview leaves zooming and panning at their defaults, while the display
        /// preview switches them off in the designer. A double-click fits the view back to all
        /// shapes after the user zooms or pans.
        /// </summary>
        private void dbxElementPreview_DoubleClick(object sender, EventArgs e)
        {
            dbxElementPreview.ZoomExtents();
        }

    }
}
