namespace GARDANIA.VPath.Vehicles
{
    partial class VehicleEditorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && ( components != null ))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehicleEditorForm));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblModified = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuBrowser = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemImport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemVehAsText = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainerBrowser = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.drawBoxVehicle = new GARDANIA.Win.Drawing.DrawBox();
            this.contextMenuVehicle = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemPrintVehicle = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripVehicleBrowser = new System.Windows.Forms.ToolStrip();
            this.lblVehicleBrowser = new System.Windows.Forms.ToolStripLabel();
            this.lblCurrentVehicle = new System.Windows.Forms.ToolStripLabel();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.pnlVehicleEditor = new System.Windows.Forms.Panel();
            this.splitContainerEditor = new System.Windows.Forms.SplitContainer();
            this.rPropertyGrid1 = new RPropertyGrid();
            this.drawBoxUnit = new GARDANIA.Win.Drawing.DrawBox();
            this.contextMenuUnit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemPrintUnit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripEditor = new System.Windows.Forms.ToolStrip();
            this.lblEdit = new System.Windows.Forms.ToolStripLabel();
            this.lblCurrentEditTarget = new System.Windows.Forms.ToolStripLabel();
            this.btnUndo = new System.Windows.Forms.ToolStripButton();
            this.cbxSnap = new System.Windows.Forms.ToolStripComboBox();
            this.lblSnap = new System.Windows.Forms.ToolStripLabel();
            this.statusStrip.SuspendLayout();
            this.contextMenuBrowser.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainer1 ) ).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainerBrowser ) ).BeginInit();
            this.splitContainerBrowser.Panel1.SuspendLayout();
            this.splitContainerBrowser.Panel2.SuspendLayout();
            this.splitContainerBrowser.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.drawBoxVehicle ) ).BeginInit();
            this.contextMenuVehicle.SuspendLayout();
            this.toolStripVehicleBrowser.SuspendLayout();
            this.pnlVehicleEditor.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainerEditor ) ).BeginInit();
            this.splitContainerEditor.Panel1.SuspendLayout();
            this.splitContainerEditor.Panel2.SuspendLayout();
            this.splitContainerEditor.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.drawBoxUnit ) ).BeginInit();
            this.contextMenuUnit.SuspendLayout();
            this.toolStripEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblModified});
            this.statusStrip.Location = new System.Drawing.Point(0, 544);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(792, 22);
            this.statusStrip.TabIndex = 31;
            // 
            // lblModified
            // 
            this.lblModified.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.lblModified.Enabled = false;
            this.lblModified.Name = "lblModified";
            this.lblModified.Size = new System.Drawing.Size(55, 17);
            this.lblModified.Text = "Modified";
            this.lblModified.ToolTipText = "Custom Vehicles state";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // contextMenuBrowser
            // 
            this.contextMenuBrowser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopy,
            this.menuItemPaste,
            this.menuItemDelete,
            this.menuItemExport,
            this.menuItemImport,
            this.menuItemVehAsText});
            this.contextMenuBrowser.Name = "contextMenu";
            this.contextMenuBrowser.Size = new System.Drawing.Size(181, 158);
            this.contextMenuBrowser.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuBrowser_ItemClicked);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.AutoToolTip = true;
            this.menuItemCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuItemCopy.Image")));
            this.menuItemCopy.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemCopy.Name = "menuItemCopy";
            this.menuItemCopy.Size = new System.Drawing.Size(180, 22);
            this.menuItemCopy.Text = "Copy";
            // 
            // menuItemPaste
            // 
            this.menuItemPaste.AutoToolTip = true;
            this.menuItemPaste.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPaste.Image")));
            this.menuItemPaste.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemPaste.Name = "menuItemPaste";
            this.menuItemPaste.Size = new System.Drawing.Size(180, 22);
            this.menuItemPaste.Text = "Paste";
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.AutoToolTip = true;
            this.menuItemDelete.Image = ((System.Drawing.Image)(resources.GetObject("menuItemDelete.Image")));
            this.menuItemDelete.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.Size = new System.Drawing.Size(180, 22);
            this.menuItemDelete.Text = "Delete";
            // 
            // menuItemExport
            // 
            this.menuItemExport.Name = "menuItemExport";
            this.menuItemExport.Size = new System.Drawing.Size(180, 22);
            this.menuItemExport.Text = "Export";
            this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
            // 
            // menuItemImport
            // 
            this.menuItemImport.Name = "menuItemImport";
            this.menuItemImport.Size = new System.Drawing.Size(180, 22);
            this.menuItemImport.Text = "Import";
            // 
            // menuItemVehAsText
            // 
            this.menuItemVehAsText.Name = "menuItemVehAsText";
            this.menuItemVehAsText.Size = new System.Drawing.Size(180, 22);
            this.menuItemVehAsText.Text = "Copy as Text";
            this.menuItemVehAsText.Click += new System.EventHandler(this.menuItemVehAsText_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainerBrowser);
            this.splitContainer1.Panel1.Controls.Add(this.toolStripVehicleBrowser);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlVehicleEditor);
            this.splitContainer1.Panel2.Controls.Add(this.toolStripEditor);
            this.splitContainer1.Size = new System.Drawing.Size(792, 544);
            this.splitContainer1.SplitterDistance = 269;
            this.splitContainer1.TabIndex = 33;
            // 
            // splitContainerBrowser
            // 
            this.splitContainerBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerBrowser.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerBrowser.Location = new System.Drawing.Point(0, 25);
            this.splitContainerBrowser.Name = "splitContainerBrowser";
            // 
            // splitContainerBrowser.Panel1
            // 
            this.splitContainerBrowser.Panel1.Controls.Add(this.treeView1);
            this.splitContainerBrowser.Panel1MinSize = 200;
            // 
            // splitContainerBrowser.Panel2
            // 
            this.splitContainerBrowser.Panel2.Controls.Add(this.drawBoxVehicle);
            this.splitContainerBrowser.Size = new System.Drawing.Size(792, 244);
            this.splitContainerBrowser.SplitterDistance = 200;
            this.splitContainerBrowser.TabIndex = 5;
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.Size = new System.Drawing.Size(200, 244);
            this.treeView1.TabIndex = 2;
            this.treeView1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView1_DragEnter);
            this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            // 
            // drawBoxVehicle
            // 
            this.drawBoxVehicle.AllowDimensionEditing = false;
            this.drawBoxVehicle.AllowDimensionMoving = false;
            this.drawBoxVehicle.AllowDimensionSelection = false;
            this.drawBoxVehicle.AllowMoveUsingArrowKeys = false;
            this.drawBoxVehicle.AllowShapeSelection = false;
            this.drawBoxVehicle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.drawBoxVehicle.ContextMenuStrip = this.contextMenuVehicle;
            this.drawBoxVehicle.DimensionFormat = GARDANIA.Win.Drawing.DimensionFormat.Engineering;
            this.drawBoxVehicle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drawBoxVehicle.Graticule.IntervalX = 0.1F;
            this.drawBoxVehicle.Graticule.IntervalY = 0.1F;
            this.drawBoxVehicle.Graticule.LineColor = System.Drawing.Color.Gainsboro;
            this.drawBoxVehicle.Graticule.Opacity = 0.4000000059604645D;
            this.drawBoxVehicle.Graticule.TextColor = System.Drawing.Color.WhiteSmoke;
            this.drawBoxVehicle.Graticule.Visible = false;
            this.drawBoxVehicle.Location = new System.Drawing.Point(0, 0);
            this.drawBoxVehicle.Name = "drawBoxVehicle";
            this.drawBoxVehicle.ShowDimensionArrows = false;
            this.drawBoxVehicle.Size = new System.Drawing.Size(588, 244);
            this.drawBoxVehicle.TabIndex = 4;
            this.drawBoxVehicle.TabStop = false;
            this.drawBoxVehicle.DoubleClick += new System.EventHandler(this.drawBoxVehicle_DoubleClick);
            // 
            // contextMenuVehicle
            // 
            this.contextMenuVehicle.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemPrintVehicle});
            this.contextMenuVehicle.Name = "menuItemPrint";
            this.contextMenuVehicle.Size = new System.Drawing.Size(109, 26);
            // 
            // menuItemPrintVehicle
            // 
            this.menuItemPrintVehicle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPrintVehicle.Image")));
            this.menuItemPrintVehicle.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemPrintVehicle.Name = "menuItemPrintVehicle";
            this.menuItemPrintVehicle.Size = new System.Drawing.Size(108, 22);
            this.menuItemPrintVehicle.Text = "Print...";
            this.menuItemPrintVehicle.Click += new System.EventHandler(this.menuItemPrintVehicle_Click);
            // 
            // toolStripVehicleBrowser
            // 
            this.toolStripVehicleBrowser.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripVehicleBrowser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblVehicleBrowser,
            this.lblCurrentVehicle,
            this.btnSave});
            this.toolStripVehicleBrowser.Location = new System.Drawing.Point(0, 0);
            this.toolStripVehicleBrowser.Name = "toolStripVehicleBrowser";
            this.toolStripVehicleBrowser.Size = new System.Drawing.Size(792, 25);
            this.toolStripVehicleBrowser.TabIndex = 0;
            this.toolStripVehicleBrowser.Text = "toolStrip2";
            // 
            // lblVehicleBrowser
            // 
            this.lblVehicleBrowser.Name = "lblVehicleBrowser";
            this.lblVehicleBrowser.Size = new System.Drawing.Size(93, 22);
            this.lblVehicleBrowser.Text = "Vehicle Browser:";
            // 
            // lblCurrentVehicle
            // 
            this.lblCurrentVehicle.AutoSize = false;
            this.lblCurrentVehicle.ForeColor = System.Drawing.Color.MediumBlue;
            this.lblCurrentVehicle.Name = "lblCurrentVehicle";
            this.lblCurrentVehicle.Size = new System.Drawing.Size(600, 22);
            this.lblCurrentVehicle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnSave
            // 
            this.btnSave.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSave.Enabled = false;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(23, 22);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // pnlVehicleEditor
            // 
            this.pnlVehicleEditor.Controls.Add(this.splitContainerEditor);
            this.pnlVehicleEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlVehicleEditor.Location = new System.Drawing.Point(0, 25);
            this.pnlVehicleEditor.Name = "pnlVehicleEditor";
            this.pnlVehicleEditor.Size = new System.Drawing.Size(792, 246);
            this.pnlVehicleEditor.TabIndex = 3;
            // 
            // splitContainerEditor
            // 
            this.splitContainerEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerEditor.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerEditor.Location = new System.Drawing.Point(0, 0);
            this.splitContainerEditor.Name = "splitContainerEditor";
            // 
            // splitContainerEditor.Panel1
            // 
            this.splitContainerEditor.Panel1.Controls.Add(this.rPropertyGrid1);
            this.splitContainerEditor.Panel1MinSize = 200;
            // 
            // splitContainerEditor.Panel2
            // 
            this.splitContainerEditor.Panel2.Controls.Add(this.drawBoxUnit);
            this.splitContainerEditor.Panel2.Tag = "      ";
            this.splitContainerEditor.Size = new System.Drawing.Size(792, 246);
            this.splitContainerEditor.SplitterDistance = 200;
            this.splitContainerEditor.TabIndex = 6;
            this.splitContainerEditor.Visible = false;
            // 
            // rPropertyGrid1
            // 
            this.rPropertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rPropertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.rPropertyGrid1.Name = "rPropertyGrid1";
            this.rPropertyGrid1.ReadOnly = false;
            this.rPropertyGrid1.Size = new System.Drawing.Size(200, 246);
            this.rPropertyGrid1.TabIndex = 5;
            this.rPropertyGrid1.ToolbarVisible = false;
            this.rPropertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.rPropertyGrid1_PropertyValueChanged);
            this.rPropertyGrid1.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.rPropertyGrid1_SelectedGridItemChanged);
            // 
            // drawBoxUnit
            // 
            this.drawBoxUnit.AllowDimensionMoving = false;
            this.drawBoxUnit.AllowMoveUsingArrowKeys = false;
            this.drawBoxUnit.AllowShapeSelection = false;
            this.drawBoxUnit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.drawBoxUnit.ContextMenuStrip = this.contextMenuUnit;
            this.drawBoxUnit.DimensionFormat = GARDANIA.Win.Drawing.DimensionFormat.Engineering;
            this.drawBoxUnit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drawBoxUnit.Graticule.IntervalX = 20F;
            this.drawBoxUnit.Graticule.IntervalY = 0.1F;
            this.drawBoxUnit.Graticule.LineColor = System.Drawing.Color.Gainsboro;
            this.drawBoxUnit.Graticule.Opacity = 0.6D;
            this.drawBoxUnit.Graticule.TextColor = System.Drawing.Color.Gainsboro;
            this.drawBoxUnit.Graticule.Visible = false;
            this.drawBoxUnit.Location = new System.Drawing.Point(0, 0);
            this.drawBoxUnit.Name = "drawBoxUnit";
            this.drawBoxUnit.Scale = 75F;
            this.drawBoxUnit.SelectedItemColor = System.Drawing.Color.Blue;
            this.drawBoxUnit.ShowDimensionArrows = false;
            this.drawBoxUnit.Size = new System.Drawing.Size(588, 246);
            this.drawBoxUnit.TabIndex = 5;
            this.drawBoxUnit.TabStop = false;
            this.drawBoxUnit.SelectedDimensionChange += new System.EventHandler<System.EventArgs>(this.drawBoxUnit_SelectedDimensionChange);
            this.drawBoxUnit.DoubleClick += new System.EventHandler(this.drawBoxUnit_DoubleClick);
            // 
            // contextMenuUnit
            // 
            this.contextMenuUnit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemPrintUnit});
            this.contextMenuUnit.Name = "menuItemPrint";
            this.contextMenuUnit.Size = new System.Drawing.Size(109, 26);
            // 
            // menuItemPrintUnit
            // 
            this.menuItemPrintUnit.Image = ((System.Drawing.Image)(resources.GetObject("menuItemPrintUnit.Image")));
            this.menuItemPrintUnit.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.menuItemPrintUnit.Name = "menuItemPrintUnit";
            this.menuItemPrintUnit.Size = new System.Drawing.Size(108, 22);
            this.menuItemPrintUnit.Text = "Print...";
            this.menuItemPrintUnit.Click += new System.EventHandler(this.menuItemPrintUnit_Click);
            // 
            // toolStripEditor
            // 
            this.toolStripEditor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripEditor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblEdit,
            this.lblCurrentEditTarget,
            this.btnUndo,
            this.cbxSnap,
            this.lblSnap});
            this.toolStripEditor.Location = new System.Drawing.Point(0, 0);
            this.toolStripEditor.Name = "toolStripEditor";
            this.toolStripEditor.Size = new System.Drawing.Size(792, 25);
            this.toolStripEditor.TabIndex = 4;
            this.toolStripEditor.Text = "toolStrip1";
            // 
            // lblEdit
            // 
            this.lblEdit.Name = "lblEdit";
            this.lblEdit.Size = new System.Drawing.Size(71, 22);
            this.lblEdit.Text = "Edit Vehicle:";
            this.lblEdit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCurrentEditTarget
            // 
            this.lblCurrentEditTarget.AutoSize = false;
            this.lblCurrentEditTarget.ForeColor = System.Drawing.Color.MediumBlue;
            this.lblCurrentEditTarget.Name = "lblCurrentEditTarget";
            this.lblCurrentEditTarget.Size = new System.Drawing.Size(400, 22);
            this.lblCurrentEditTarget.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnUndo
            // 
            this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUndo.Enabled = false;
            this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
            this.btnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(23, 22);
            this.btnUndo.Text = "Undo";
            this.btnUndo.ToolTipText = "Undo last edit";
            this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
            // 
            // cbxSnap
            // 
            this.cbxSnap.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cbxSnap.AutoSize = false;
            this.cbxSnap.Name = "cbxSnap";
            this.cbxSnap.Size = new System.Drawing.Size(70, 23);
            this.cbxSnap.SelectedIndexChanged += new System.EventHandler(this.cbxSnap_SelectedIndexChanged);
            // 
            // lblSnap
            // 
            this.lblSnap.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblSnap.Name = "lblSnap";
            this.lblSnap.Size = new System.Drawing.Size(36, 22);
            this.lblSnap.Text = "Snap:";
            // 
            // VehicleEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip);
            this.Name = "VehicleEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Vehicle Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VehicleEditorForm_FormClosing);
            this.Load += new System.EventHandler(this.Form_Load);
            this.SizeChanged += new System.EventHandler(this.VehicleEditorForm_SizeChanged);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.contextMenuBrowser.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainer1 ) ).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainerBrowser.Panel1.ResumeLayout(false);
            this.splitContainerBrowser.Panel2.ResumeLayout(false);
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainerBrowser ) ).EndInit();
            this.splitContainerBrowser.ResumeLayout(false);
            ( ( System.ComponentModel.ISupportInitialize )( this.drawBoxVehicle ) ).EndInit();
            this.contextMenuVehicle.ResumeLayout(false);
            this.toolStripVehicleBrowser.ResumeLayout(false);
            this.toolStripVehicleBrowser.PerformLayout();
            this.pnlVehicleEditor.ResumeLayout(false);
            this.splitContainerEditor.Panel1.ResumeLayout(false);
            this.splitContainerEditor.Panel2.ResumeLayout(false);
            ( ( System.ComponentModel.ISupportInitialize )( this.splitContainerEditor ) ).EndInit();
            this.splitContainerEditor.ResumeLayout(false);
            ( ( System.ComponentModel.ISupportInitialize )( this.drawBoxUnit ) ).EndInit();
            this.contextMenuUnit.ResumeLayout(false);
            this.toolStripEditor.ResumeLayout(false);
            this.toolStripEditor.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip         statusStrip;
        private System.Windows.Forms.ToolStripSeparator  toolStripSeparator8;
        private System.Windows.Forms.ToolStripSeparator  toolStripSeparator6;
        private System.Windows.Forms.ContextMenuStrip    contextMenuBrowser;
        private System.Windows.Forms.ToolStripMenuItem   menuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem   menuItemPaste;
        private System.Windows.Forms.ToolStripMenuItem   menuItemDelete;
        private System.Windows.Forms.SplitContainer      splitContainer1;
        private System.Windows.Forms.TreeView            treeView1;
        private Win.Drawing.DrawBox                      drawBoxUnit;
        private System.Windows.Forms.Panel               pnlVehicleEditor;
        private System.Windows.Forms.SplitContainer      splitContainerBrowser;
        private System.Windows.Forms.SplitContainer      splitContainerEditor;
        private System.Windows.Forms.ContextMenuStrip    contextMenuUnit;
        private System.Windows.Forms.ToolStripMenuItem   menuItemPrintUnit;
        private System.Windows.Forms.ContextMenuStrip    contextMenuVehicle;
        private System.Windows.Forms.ToolStripMenuItem   menuItemPrintVehicle;
        private System.Windows.Forms.ToolStrip           toolStripEditor;
        private System.Windows.Forms.ToolStripLabel      lblEdit;
        private System.Windows.Forms.ToolStripLabel      lblCurrentEditTarget;
        private System.Windows.Forms.ToolStripComboBox   cbxSnap;
        private System.Windows.Forms.ToolStripLabel      lblSnap;
        private System.Windows.Forms.ToolStripButton     btnUndo;
        private System.Windows.Forms.ToolStripStatusLabel lblModified;
        private System.Windows.Forms.ToolStrip           toolStripVehicleBrowser;
        private System.Windows.Forms.ToolStripLabel      lblVehicleBrowser;
        private System.Windows.Forms.ToolStripLabel      lblCurrentVehicle;
        private Win.Drawing.DrawBox                      drawBoxVehicle;
        private System.Windows.Forms.ToolStripButton     btnSave;
        private System.Windows.Forms.ToolStripMenuItem   menuItemExport;
        private System.Windows.Forms.ToolStripMenuItem   menuItemImport;
        private System.Windows.Forms.ToolStripMenuItem   menuItemVehAsText;
        private RPropertyGrid rPropertyGrid1;
    }
}
