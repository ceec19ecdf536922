namespace GARDANIA.VPath
{
    partial class FrmOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOptions));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabViewOptions = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.grdDisplayOptions = new System.Windows.Forms.PropertyGrid();
            this.cmuPropertyGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuResetProperty = new System.Windows.Forms.ToolStripMenuItem();
            this.dbxDisplayPreview = new GARDANIA.Win.Drawing.DrawBox();
            this.tabElementOptions = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.dbxElementPreview = new GARDANIA.Win.Drawing.DrawBox();
            this.grdElementOptions = new System.Windows.Forms.PropertyGrid();
            this.tabPlotOptions = new System.Windows.Forms.TabPage();
            this.grdPrinterOptions = new System.Windows.Forms.PropertyGrid();
            this.tabAcadOptions = new System.Windows.Forms.TabPage();
            this.grdAcadOptions = new System.Windows.Forms.PropertyGrid();
            this.tab12dmenu = new System.Windows.Forms.TabPage();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxInstructions = new System.Windows.Forms.TextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAdd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemove = new System.Windows.Forms.ToolStripButton();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabViewOptions.SuspendLayout();
            this.cmuPropertyGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbxDisplayPreview)).BeginInit();
            this.tabElementOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbxElementPreview)).BeginInit();
            this.tabPlotOptions.SuspendLayout();
            this.tabAcadOptions.SuspendLayout();
            this.tab12dmenu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabViewOptions);
            this.tabControl1.Controls.Add(this.tabElementOptions);
            this.tabControl1.Controls.Add(this.tabPlotOptions);
            this.tabControl1.Controls.Add(this.tabAcadOptions);
            this.tabControl1.Controls.Add(this.tab12dmenu);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(867, 429);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabViewOptions
            // 
            this.tabViewOptions.BackColor = System.Drawing.SystemColors.Control;
            this.tabViewOptions.Controls.Add(this.label1);
            this.tabViewOptions.Controls.Add(this.grdDisplayOptions);
            this.tabViewOptions.Controls.Add(this.dbxDisplayPreview);
            this.tabViewOptions.Location = new System.Drawing.Point(4, 25);
            this.tabViewOptions.Margin = new System.Windows.Forms.Padding(4);
            this.tabViewOptions.Name = "tabViewOptions";
            this.tabViewOptions.Padding = new System.Windows.Forms.Padding(4);
            this.tabViewOptions.Size = new System.Drawing.Size(859, 400);
            this.tabViewOptions.TabIndex = 0;
            this.tabViewOptions.Text = "Display";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(604, 322);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "Preview";
            // 
            // grdDisplayOptions
            // 
            this.grdDisplayOptions.ContextMenuStrip = this.cmuPropertyGrid;
            this.grdDisplayOptions.Location = new System.Drawing.Point(5, 5);
            this.grdDisplayOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grdDisplayOptions.Name = "grdDisplayOptions";
            this.grdDisplayOptions.Size = new System.Drawing.Size(400, 389);
            this.grdDisplayOptions.TabIndex = 1;
            this.grdDisplayOptions.ToolbarVisible = false;
            // 
            // cmuPropertyGrid
            // 
            this.cmuPropertyGrid.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmuPropertyGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuResetProperty});
            this.cmuPropertyGrid.Name = "mnuGridContext";
            this.cmuPropertyGrid.Size = new System.Drawing.Size(115, 28);
            // 
            // mnuResetProperty
            // 
            this.mnuResetProperty.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mnuResetProperty.Name = "mnuResetProperty";
            this.mnuResetProperty.Size = new System.Drawing.Size(114, 24);
            this.mnuResetProperty.Text = "Reset";
            this.mnuResetProperty.Click += new System.EventHandler(this.mnuResetProperty_Click);
            // 
            // dbxDisplayPreview
            // 
            this.dbxDisplayPreview.AllowDimensionEditing = false;
            this.dbxDisplayPreview.AllowDimensionMoving = false;
            this.dbxDisplayPreview.AllowDimensionSelection = false;
            this.dbxDisplayPreview.AllowMoveUsingArrowKeys = false;
            this.dbxDisplayPreview.AllowPanning = false;
            this.dbxDisplayPreview.AllowShapeEditing = false;
            this.dbxDisplayPreview.AllowShapeMoving = false;
            this.dbxDisplayPreview.AllowShapeSelection = false;
            this.dbxDisplayPreview.AllowZooming = false;
            this.dbxDisplayPreview.BackColor = System.Drawing.Color.White;
            this.dbxDisplayPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.dbxDisplayPreview.DimensionLineVisibility = GARDANIA.Win.Drawing.DimensionLineVisibility.None;
            this.dbxDisplayPreview.Graticule.Opacity = 0.4F;
            this.dbxDisplayPreview.Location = new System.Drawing.Point(411, 5);
            this.dbxDisplayPreview.Margin = new System.Windows.Forms.Padding(4);
            this.dbxDisplayPreview.Name = "dbxDisplayPreview";
            this.dbxDisplayPreview.Scale = 7.5F;
            this.dbxDisplayPreview.Size = new System.Drawing.Size(439, 312);
            this.dbxDisplayPreview.TabIndex = 0;
            this.dbxDisplayPreview.TabStop = false;
            // 
            // tabElementOptions
            // 
            this.tabElementOptions.BackColor = System.Drawing.SystemColors.Control;
            this.tabElementOptions.Controls.Add(this.label3);
            this.tabElementOptions.Controls.Add(this.dbxElementPreview);
            this.tabElementOptions.Controls.Add(this.grdElementOptions);
            this.tabElementOptions.Location = new System.Drawing.Point(4, 25);
            this.tabElementOptions.Margin = new System.Windows.Forms.Padding(4);
            this.tabElementOptions.Name = "tabElementOptions";
            this.tabElementOptions.Size = new System.Drawing.Size(859, 399);
            this.tabElementOptions.TabIndex = 3;
            this.tabElementOptions.Text = "Elements";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(604, 322);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "Preview";
            // 
            // dbxElementPreview
            // 
            this.dbxElementPreview.AllowDimensionEditing = false;
            this.dbxElementPreview.AllowDimensionMoving = false;
            this.dbxElementPreview.AllowDimensionSelection = false;
            this.dbxElementPreview.AllowMoveUsingArrowKeys = false;
            this.dbxElementPreview.AllowShapeEditing = false;
            this.dbxElementPreview.AllowShapeMoving = false;
            this.dbxElementPreview.AllowShapeSelection = false;
            this.dbxElementPreview.BackColor = System.Drawing.Color.White;
            this.dbxElementPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.dbxElementPreview.DimensionLineVisibility = GARDANIA.Win.Drawing.DimensionLineVisibility.None;
            this.dbxElementPreview.Graticule.Opacity = 0.4F;
            this.dbxElementPreview.Location = new System.Drawing.Point(411, 5);
            this.dbxElementPreview.Margin = new System.Windows.Forms.Padding(4);
            this.dbxElementPreview.Name = "dbxElementPreview";
            this.dbxElementPreview.Scale = 7.5F;
            this.dbxElementPreview.Size = new System.Drawing.Size(439, 312);
            this.dbxElementPreview.TabIndex = 3;
            this.dbxElementPreview.TabStop = false;
            this.dbxElementPreview.DoubleClick += new System.EventHandler(this.dbxElementPreview_DoubleClick);
            // 
            // grdElementOptions
            // 
            this.grdElementOptions.ContextMenuStrip = this.cmuPropertyGrid;
            this.grdElementOptions.Location = new System.Drawing.Point(5, 5);
            this.grdElementOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grdElementOptions.Name = "grdElementOptions";
            this.grdElementOptions.Size = new System.Drawing.Size(400, 389);
            this.grdElementOptions.TabIndex = 2;
            this.grdElementOptions.ToolbarVisible = false;
            // 
            // tabPlotOptions
            // 
            this.tabPlotOptions.BackColor = System.Drawing.SystemColors.Control;
            this.tabPlotOptions.Controls.Add(this.grdPrinterOptions);
            this.tabPlotOptions.Location = new System.Drawing.Point(4, 25);
            this.tabPlotOptions.Margin = new System.Windows.Forms.Padding(4);
            this.tabPlotOptions.Name = "tabPlotOptions";
            this.tabPlotOptions.Padding = new System.Windows.Forms.Padding(4);
            this.tabPlotOptions.Size = new System.Drawing.Size(859, 399);
            this.tabPlotOptions.TabIndex = 1;
            this.tabPlotOptions.Text = "Plot";
            // 
            // grdPrinterOptions
            // 
            this.grdPrinterOptions.ContextMenuStrip = this.cmuPropertyGrid;
            this.grdPrinterOptions.Location = new System.Drawing.Point(5, 5);
            this.grdPrinterOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grdPrinterOptions.Name = "grdPrinterOptions";
            this.grdPrinterOptions.Size = new System.Drawing.Size(400, 389);
            this.grdPrinterOptions.TabIndex = 3;
            this.grdPrinterOptions.ToolbarVisible = false;
            // 
            // tabAcadOptions
            // 
            this.tabAcadOptions.BackColor = System.Drawing.SystemColors.Control;
            this.tabAcadOptions.Controls.Add(this.grdAcadOptions);
            this.tabAcadOptions.Location = new System.Drawing.Point(4, 25);
            this.tabAcadOptions.Margin = new System.Windows.Forms.Padding(4);
            this.tabAcadOptions.Name = "tabAcadOptions";
            this.tabAcadOptions.Padding = new System.Windows.Forms.Padding(4);
            this.tabAcadOptions.Size = new System.Drawing.Size(859, 399);
            this.tabAcadOptions.TabIndex = 2;
            this.tabAcadOptions.Text = "AutoCAD";
            // 
            // grdAcadOptions
            // 
            this.grdAcadOptions.ContextMenuStrip = this.cmuPropertyGrid;
            this.grdAcadOptions.Location = new System.Drawing.Point(5, 5);
            this.grdAcadOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grdAcadOptions.Name = "grdAcadOptions";
            this.grdAcadOptions.Size = new System.Drawing.Size(400, 386);
            this.grdAcadOptions.TabIndex = 2;
            this.grdAcadOptions.ToolbarVisible = false;
            // 
            // tab12dmenu
            // 
            this.tab12dmenu.Controls.Add(this.treeView1);
            this.tab12dmenu.Controls.Add(this.panel1);
            this.tab12dmenu.Controls.Add(this.toolStrip1);
            this.tab12dmenu.Location = new System.Drawing.Point(4, 25);
            this.tab12dmenu.Margin = new System.Windows.Forms.Padding(4);
            this.tab12dmenu.Name = "tab12dmenu";
            this.tab12dmenu.Size = new System.Drawing.Size(859, 400);
            this.tab12dmenu.TabIndex = 4;
            this.tab12dmenu.Text = "12d user menu";
            this.tab12dmenu.UseVisualStyleBackColor = true;
            // 
            // treeView1
            // 
            this.treeView1.Location = new System.Drawing.Point(0, 34);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(855, 288);
            this.treeView1.TabIndex = 8;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.textBoxInstructions);
            this.panel1.Location = new System.Drawing.Point(0, 328);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(856, 69);
            this.panel1.TabIndex = 7;
            // 
            // textBoxInstructions
            // 
            this.textBoxInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInstructions.Location = new System.Drawing.Point(0, 0);
            this.textBoxInstructions.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxInstructions.Multiline = true;
            this.textBoxInstructions.Name = "textBoxInstructions";
            this.textBoxInstructions.ReadOnly = true;
            this.textBoxInstructions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxInstructions.Size = new System.Drawing.Size(856, 69);
            this.textBoxInstructions.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonOpen,
            this.toolStripButtonAdd,
            this.toolStripButtonRemove});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(859, 27);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonOpen
            // 
            this.toolStripButtonOpen.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOpen.Image")));
            this.toolStripButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOpen.Name = "toolStripButtonOpen";
            this.toolStripButtonOpen.Size = new System.Drawing.Size(69, 24);
            this.toolStripButtonOpen.Text = "Open";
            this.toolStripButtonOpen.ToolTipText = "Open usermenu file";
            this.toolStripButtonOpen.Click += new System.EventHandler(this.toolStripButtonOpen_Click);
            // 
            // toolStripButtonAdd
            // 
            this.toolStripButtonAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAdd.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAdd.Image")));
            this.toolStripButtonAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAdd.Name = "toolStripButtonAdd";
            this.toolStripButtonAdd.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonAdd.Text = "toolStripButtonAdd";
            this.toolStripButtonAdd.ToolTipText = "Add VPath 400 menu item";
            this.toolStripButtonAdd.Click += new System.EventHandler(this.toolStripButtonAdd_Click);
            // 
            // toolStripButtonRemove
            // 
            this.toolStripButtonRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemove.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRemove.Image")));
            this.toolStripButtonRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRemove.Name = "toolStripButtonRemove";
            this.toolStripButtonRemove.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonRemove.Text = "toolStripButtonRemove";
            this.toolStripButtonRemove.ToolTipText = "Remove Culvert 6 menu item";
            this.toolStripButtonRemove.Click += new System.EventHandler(this.toolStripButtonRemove_Click);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOk);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 429);
            this.pnlButtons.Margin = new System.Windows.Forms.Padding(4);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(867, 49);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(751, 9);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(643, 9);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 28);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FrmOptions
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(867, 478);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FrmOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VPath Options";
            this.tabControl1.ResumeLayout(false);
            this.tabViewOptions.ResumeLayout(false);
            this.tabViewOptions.PerformLayout();
            this.cmuPropertyGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dbxDisplayPreview)).EndInit();
            this.tabElementOptions.ResumeLayout(false);
            this.tabElementOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbxElementPreview)).EndInit();
            this.tabPlotOptions.ResumeLayout(false);
            this.tabAcadOptions.ResumeLayout(false);
            this.tab12dmenu.ResumeLayout(false);
            this.tab12dmenu.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabViewOptions;
        private System.Windows.Forms.TabPage tabPlotOptions;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.TabPage tabAcadOptions;
        private System.Windows.Forms.PropertyGrid grdDisplayOptions;
        private GARDANIA.Win.Drawing.DrawBox dbxDisplayPreview;
        private System.Windows.Forms.PropertyGrid grdPrinterOptions;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenuStrip cmuPropertyGrid;
        private System.Windows.Forms.ToolStripMenuItem mnuResetProperty;
        private System.Windows.Forms.PropertyGrid grdAcadOptions;
        private System.Windows.Forms.TabPage tabElementOptions;
        private System.Windows.Forms.PropertyGrid grdElementOptions;
        private System.Windows.Forms.Label label3;
        private GARDANIA.Win.Drawing.DrawBox dbxElementPreview;
        private System.Windows.Forms.TabPage tab12dmenu;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonOpen;
        private System.Windows.Forms.ToolStripButton toolStripButtonAdd;
        private System.Windows.Forms.ToolStripButton toolStripButtonRemove;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBoxInstructions;
        private System.Windows.Forms.TreeView treeView1;
    }
}
