using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Printing;
using GARDANIA.Win.Drawing;
using GARDANIA.AutoCAD;
using GARDANIA.Geometry;
using GARDANIA.Interop12D;

namespace GARDANIA.VPath
{
	public partial class FormMain : System.Windows.Forms.Form
	{
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			menuStripMain = new MenuStrip();
			fileToolStripMenuItem = new ToolStripMenuItem();
			openToolStripMenuItem = new ToolStripMenuItem();
			saveToolStripMenuItem = new ToolStripMenuItem();
			saveAsToolStripMenuItem = new ToolStripMenuItem();
			closeToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem4 = new ToolStripSeparator();
			recentFilesToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem3 = new ToolStripSeparator();
			exitToolStripMenuItem = new ToolStripMenuItem();
			viewToolStripMenuItem = new ToolStripMenuItem();
			previewToolStripMenuItem = new ToolStripMenuItem();
			outputWindowToolStripMenuItem = new ToolStripMenuItem();
			toolsToolStripMenuItem = new ToolStripMenuItem();
			vehicleEditorToolStripMenuItem = new ToolStripMenuItem();
			exploreToolStripMenuItem = new ToolStripMenuItem();
			userConfigFolderToolStripMenuItem = new ToolStripMenuItem();
			appDataFolderToolStripMenuItem = new ToolStripMenuItem();
			userDataFolderToolStripMenuItem = new ToolStripMenuItem();
			duplicateSelectedSteeringPathToolStripMenuItem = new ToolStripMenuItem();
			optionsToolStripMenuItem1 = new ToolStripMenuItem();
			convertVehiclesFileToolStripMenuItem = new ToolStripMenuItem();
			optionsToolStripMenuItem = new ToolStripMenuItem();
			multipleVehiclesToolStripMenuItem = new ToolStripMenuItem();
			testToolStripMenuItem = new ToolStripMenuItem();
			timeStampFormatToolStripMenuItem = new ToolStripMenuItem();
			testTranslateToolStripMenuItem = new ToolStripMenuItem();
			compressStdVehicleFileToolStripMenuItem = new ToolStripMenuItem();
			loadCompressedStdVehicleFileToolStripMenuItem = new ToolStripMenuItem();
			getSelectedSourceCodeToolStripMenuItem = new ToolStripMenuItem();
			helpToolStripMenuItem = new ToolStripMenuItem();
			helpContentsToolStripMenuItem = new ToolStripMenuItem();
			searchHelpToolStripMenuItem = new ToolStripMenuItem();
			aboutToolStripMenuItem = new ToolStripMenuItem();
			devToolStripMenuItem = new ToolStripMenuItem();
			createStandardVehicleBinFileToolStripMenuItem = new ToolStripMenuItem();
			statusStripMain = new StatusStrip();
			toolStripStatusLabel1 = new ToolStripStatusLabel();
			toolStripProgressBar1 = new ToolStripProgressBar();
			contextMenuStripDrawBox = new ContextMenuStrip(components);
			backgroundImageToolStripMenuItem = new ToolStripMenuItem();
			setScaleToolStripMenuItem = new ToolStripMenuItem();
			setPositionToolStripMenuItem = new ToolStripMenuItem();
			contextMenuBackgroundVisibility = new ToolStripMenuItem();
			removeToolStripMenuItem1 = new ToolStripMenuItem();
			measureToolStripMenuItem = new ToolStripMenuItem();
			deleteToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem2 = new ToolStripSeparator();
			printToolStripMenuItem = new ToolStripMenuItem();
			printPreviewToolStripMenuItem = new ToolStripMenuItem();
			toolTip1 = new ToolTip(components);
			customPropertyGridSteeringPath = new CustomPropertyGrid();
			contextMenuStripPropertyGrid = new ContextMenuStrip(components);
			resetPropertyToolStripMenuItem = new ToolStripMenuItem();
			resetCategoryToolStripMenuItem = new ToolStripMenuItem();
			splitContainerMain = new SplitContainer();
			customTreeview1 = new CustomTreeview();
			contextMenuStripTreeview = new ContextMenuStrip(components);
			duplicateToolStripMenuItem = new ToolStripMenuItem();
			duplicateUsingSteeringInputsToolStripMenuItem = new ToolStripMenuItem();
			clearSteeringInputsToolStripMenuItem = new ToolStripMenuItem();
			deleteToolStripMenuItem1 = new ToolStripMenuItem();
			selectToolStripMenuItem = new ToolStripMenuItem();
			renameToolStripMenuItem = new ToolStripMenuItem();
			renamePick12dModelToolStripMenuItem = new ToolStripMenuItem();
			backCalculateToolStripMenuItem = new ToolStripMenuItem();
			refetchAll12dSteeringPathsToolStripMenuItem = new ToolStripMenuItem();
			refetchThis12dSteeringPathToolStripMenuItem = new ToolStripMenuItem();
			toggleCheckedToolStripMenuItem = new ToolStripMenuItem();
			toggleHighlightAllToolStripMenuItem = new ToolStripMenuItem();
			setScaleToolStripMenuItem1 = new ToolStripMenuItem();
			setLocationToolStripMenuItem = new ToolStripMenuItem();
			refetchACADPolylineToolStripMenuItem = new ToolStripMenuItem();
			replaceAutoCADPolylineToolStripMenuItem = new ToolStripMenuItem();
			replaceDirectionOfPolylineToolStripMenuItem1 = new ToolStripMenuItem();
			replaceReverseOfPolylineToolStripMenuItem1 = new ToolStripMenuItem();
			updateAutoCADPolylineFromPathToolStripMenuItem = new ToolStripMenuItem();
			exportPathToAutoCADToolStripMenuItem = new ToolStripMenuItem();
			eraseInAutoCADToolStripMenuItem = new ToolStripMenuItem();
			zoomToThisPathToolStripMenuItem = new ToolStripMenuItem();
			zoomToBackgroundExtentsToolStripMenuItem = new ToolStripMenuItem();
			toolStripMain = new ToolStrip();
			toolStripDropDownButtonNew = new ToolStripDropDownButton();
			newPathFrom12dToolStripMenuItem = new ToolStripMenuItem();
			newPathFromAutoCADToolStripMenuItem = new ToolStripMenuItem();
			directionOfPolylineToolStripMenuItem = new ToolStripMenuItem();
			reverseOfPolylineToolStripMenuItem = new ToolStripMenuItem();
			horizontalCubicSplineToolStripMenuItem1 = new ToolStripMenuItem();
			iPCurvesToolStripMenuItem1 = new ToolStripMenuItem();
			arcLineSegmentsToolStripMenuItem = new ToolStripMenuItem();
			angleOfTurnToolStripMenuItem1 = new ToolStripMenuItem();
			steeringInputsToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			backgroundToolStripMenuItem = new ToolStripMenuItem();
			elementsForm12dToolStripMenuItem = new ToolStripMenuItem();
			elementsFrom12dMultiPickToolStripMenuItem = new ToolStripMenuItem();
			elementsFromAutoCADRegionToolStripMenuItem = new ToolStripMenuItem();
			elementsFromAutoCADPickToolStripMenuItem = new ToolStripMenuItem();
			elementsFromFileToolStripMenuItem = new ToolStripMenuItem();
			vPathGenioToolStripMenuItem = new ToolStripMenuItem();
			imageToolStripMenuItem = new ToolStripMenuItem();
			pickManyPointsToolStripMenuItem = new ToolStripMenuItem();
			toolStripButtonDelete1 = new ToolStripButton();
			toolStripButton12d = new ToolStripButton();
			toolStripButtonACAD = new ToolStripButton();
			toolStripButtonACADDXF = new ToolStripButton();
			splitContainer1 = new SplitContainer();
			splitContainerPreview = new SplitContainer();
			drawBox1 = new DrawBox();
			toolStrip2 = new ToolStrip();
			toolStripButtonZoomExtents = new ToolStripButton();
			toolStripButtonRefresh = new ToolStripButton();
			toolStripLabelCursorXY = new ToolStripLabel();
			toolStripButtonAccept = new ToolStripButton();
			tabControlPreview = new TabControl();
			tabPageSession = new TabPage();
			textBoxOutput = new TextBox();
			contextMenuStripOutput = new ContextMenuStrip(components);
			sLOutputToolStripMenuItem = new ToolStripMenuItem();
			steerinPathPointsToolStripMenuItem = new ToolStripMenuItem();
			menuItemVehAsText = new ToolStripMenuItem();
			helpProvider1 = new HelpProvider();
			contextMenuStrip_InsertGrip = new ContextMenuStrip(components);
			insertGrip_Before_ToolStripMenuItem = new ToolStripMenuItem();
			insertGrip_After_ToolStripMenuItem = new ToolStripMenuItem();
			deleteGrip_ToolStripMenuItem = new ToolStripMenuItem();
			menuStripMain.SuspendLayout();
			statusStripMain.SuspendLayout();
			contextMenuStripDrawBox.SuspendLayout();
			contextMenuStripPropertyGrid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)splitContainerMain).BeginInit();
			splitContainerMain.Panel1.SuspendLayout();
			splitContainerMain.Panel2.SuspendLayout();
			splitContainerMain.SuspendLayout();
			contextMenuStripTreeview.SuspendLayout();
			toolStripMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)splitContainerPreview).BeginInit();
			splitContainerPreview.Panel1.SuspendLayout();
			splitContainerPreview.Panel2.SuspendLayout();
			splitContainerPreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)drawBox1).BeginInit();
			toolStrip2.SuspendLayout();
			tabControlPreview.SuspendLayout();
			tabPageSession.SuspendLayout();
			contextMenuStripOutput.SuspendLayout();
			contextMenuStrip_InsertGrip.SuspendLayout();
			SuspendLayout();
			//
			//menuStripMain
			//
			menuStripMain.GripMargin = new Padding(2, 2, 0, 2);
			menuStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
			menuStripMain.Items.AddRange(new ToolStripItem[] {
				fileToolStripMenuItem,
				viewToolStripMenuItem,
				toolsToolStripMenuItem,
				optionsToolStripMenuItem,
				testToolStripMenuItem,
				helpToolStripMenuItem,
				devToolStripMenuItem
			});
			menuStripMain.Location = new System.Drawing.Point(0, 0);
			menuStripMain.Name = "menuStripMain";
			menuStripMain.Padding = new Padding(8, 2, 0, 2);
			menuStripMain.Size = new System.Drawing.Size(1123, 48);
			menuStripMain.TabIndex = 0;
			menuStripMain.Text = "menuStripMain";
			//
			//fileToolStripMenuItem
			//
			fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				openToolStripMenuItem,
				saveToolStripMenuItem,
				saveAsToolStripMenuItem,
				closeToolStripMenuItem,
				toolStripMenuItem4,
				recentFilesToolStripMenuItem,
				toolStripMenuItem3,
				exitToolStripMenuItem
			});
			fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			fileToolStripMenuItem.Size = new System.Drawing.Size(72, 44);
			fileToolStripMenuItem.Text = "File";
			fileToolStripMenuItem.ToolTipText = "Open and existing vpsession file.";
			fileToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//openToolStripMenuItem
			//
			openToolStripMenuItem.Name = "openToolStripMenuItem";
			openToolStripMenuItem.ShortcutKeys = (Keys)Shortcut.CtrlO;
			openToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			openToolStripMenuItem.Text = "Open...";
			openToolStripMenuItem.ToolTipText = "Open an existing vpsession file.";
			openToolStripMenuItem.Click += openToolStripMenuItem_Click;
			//
			//saveToolStripMenuItem
			//
			saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			saveToolStripMenuItem.ShortcutKeys = (Keys)Shortcut.CtrlS;
			saveToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			saveToolStripMenuItem.Text = "Save";
			saveToolStripMenuItem.ToolTipText = "Save the current vpsession file.";
			saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
			//
			//saveAsToolStripMenuItem
			//
			saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			saveAsToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			saveAsToolStripMenuItem.Text = "Save As...";
			saveAsToolStripMenuItem.ToolTipText = "Save the current vpsession as a new file.";
			saveAsToolStripMenuItem.Click += saveAsToolStripMenuItem_Click;
			//
			//closeToolStripMenuItem
			//
			closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			closeToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			closeToolStripMenuItem.Text = "Close";
			closeToolStripMenuItem.ToolTipText = "Close the current session.";
			closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
			//
			//toolStripMenuItem4
			//
			toolStripMenuItem4.Name = "toolStripMenuItem4";
			toolStripMenuItem4.Size = new System.Drawing.Size(306, 6);
			//
			//recentFilesToolStripMenuItem
			//
			recentFilesToolStripMenuItem.Name = "recentFilesToolStripMenuItem";
			recentFilesToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			recentFilesToolStripMenuItem.Text = "Recent Files";
			//
			//toolStripMenuItem3
			//
			toolStripMenuItem3.Name = "toolStripMenuItem3";
			toolStripMenuItem3.Size = new System.Drawing.Size(306, 6);
			//
			//exitToolStripMenuItem
			//
			exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			exitToolStripMenuItem.ShortcutKeys = (Keys)Shortcut.AltF4;
			exitToolStripMenuItem.Size = new System.Drawing.Size(309, 44);
			exitToolStripMenuItem.Text = "Exit";
			exitToolStripMenuItem.ToolTipText = "Close the current vpsession and exit the program.";
			exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
			//
			//viewToolStripMenuItem
			//
			viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				previewToolStripMenuItem,
				outputWindowToolStripMenuItem
			});
			viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			viewToolStripMenuItem.Size = new System.Drawing.Size(86, 44);
			viewToolStripMenuItem.Text = "View";
			viewToolStripMenuItem.DropDownOpening += viewToolStripMenuItem_DropDownOpening;
			//
			//previewToolStripMenuItem
			//
			previewToolStripMenuItem.CheckOnClick = true;
			previewToolStripMenuItem.Name = "previewToolStripMenuItem";
			previewToolStripMenuItem.Size = new System.Drawing.Size(320, 44);
			previewToolStripMenuItem.Text = "Preview window";
			previewToolStripMenuItem.Click += previewToolStripMenuItem_Click;
			//
			//outputWindowToolStripMenuItem
			//
			outputWindowToolStripMenuItem.CheckOnClick = true;
			outputWindowToolStripMenuItem.Name = "outputWindowToolStripMenuItem";
			outputWindowToolStripMenuItem.Size = new System.Drawing.Size(320, 44);
			outputWindowToolStripMenuItem.Text = "Output window";
			outputWindowToolStripMenuItem.Click += outputWindowToolStripMenuItem_Click;
			//
			//toolsToolStripMenuItem
			//
			toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				vehicleEditorToolStripMenuItem,
				exploreToolStripMenuItem,
				duplicateSelectedSteeringPathToolStripMenuItem,
				optionsToolStripMenuItem1,
				convertVehiclesFileToolStripMenuItem
			});
			toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			toolsToolStripMenuItem.Size = new System.Drawing.Size(90, 44);
			toolsToolStripMenuItem.Text = "Tools";
			toolsToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//vehicleEditorToolStripMenuItem
			//
			vehicleEditorToolStripMenuItem.Name = "vehicleEditorToolStripMenuItem";
			vehicleEditorToolStripMenuItem.Size = new System.Drawing.Size(498, 44);
			vehicleEditorToolStripMenuItem.Text = "Vehicle Editor...";
			vehicleEditorToolStripMenuItem.Click += vehicleEditorToolStripMenuItem_Click;
			//
			//exploreToolStripMenuItem
			//
			exploreToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				userConfigFolderToolStripMenuItem,
				appDataFolderToolStripMenuItem,
				userDataFolderToolStripMenuItem
			});
			exploreToolStripMenuItem.Name = "exploreToolStripMenuItem";
			exploreToolStripMenuItem.Size = new System.Drawing.Size(498, 44);
			exploreToolStripMenuItem.Text = "Explore";
			//
			//userConfigFolderToolStripMenuItem
			//
			userConfigFolderToolStripMenuItem.Name = "userConfigFolderToolStripMenuItem";
			userConfigFolderToolStripMenuItem.Size = new System.Drawing.Size(348, 44);
			userConfigFolderToolStripMenuItem.Text = "User Config Folder";
			userConfigFolderToolStripMenuItem.Click += userConfigFolderToolStripMenuItem_Click;
			//
			//appDataFolderToolStripMenuItem
			//
			appDataFolderToolStripMenuItem.Name = "appDataFolderToolStripMenuItem";
			appDataFolderToolStripMenuItem.Size = new System.Drawing.Size(348, 44);
			appDataFolderToolStripMenuItem.Text = "App Data Folder";
			appDataFolderToolStripMenuItem.Click += appDataFolderToolStripMenuItem_Click;
			//
			//userDataFolderToolStripMenuItem
			//
			userDataFolderToolStripMenuItem.Name = "userDataFolderToolStripMenuItem";
			userDataFolderToolStripMenuItem.Size = new System.Drawing.Size(348, 44);
			userDataFolderToolStripMenuItem.Text = "User Data Folder";
			userDataFolderToolStripMenuItem.Click += userDataFolderToolStripMenuItem_Click;
			//
			//duplicateSelectedSteeringPathToolStripMenuItem
			//
			duplicateSelectedSteeringPathToolStripMenuItem.Name = "duplicateSelectedSteeringPathToolStripMenuItem";
			duplicateSelectedSteeringPathToolStripMenuItem.Size = new System.Drawing.Size(498, 44);
			duplicateSelectedSteeringPathToolStripMenuItem.Text = "Duplicate selected steering path.";
			duplicateSelectedSteeringPathToolStripMenuItem.Visible = false;
			duplicateSelectedSteeringPathToolStripMenuItem.Click += duplicateSelectedSteeringPathToolStripMenuItem_Click;
			//
			//optionsToolStripMenuItem1
			//
			optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
			optionsToolStripMenuItem1.Size = new System.Drawing.Size(498, 44);
			optionsToolStripMenuItem1.Text = "Options...";
			optionsToolStripMenuItem1.Click += optionsToolStripMenuItem1_Click;
			//
			//convertVehiclesFileToolStripMenuItem
			//
			convertVehiclesFileToolStripMenuItem.Name = "convertVehiclesFileToolStripMenuItem";
			convertVehiclesFileToolStripMenuItem.Size = new System.Drawing.Size(498, 44);
			convertVehiclesFileToolStripMenuItem.Text = "Convert Vehicles File (Pre V4)";
			convertVehiclesFileToolStripMenuItem.ToolTipText = "Converts old V3 ASCII to V4 XML definition file.";
			convertVehiclesFileToolStripMenuItem.Click += convertVehiclesFileToolStripMenuItem_Click;

			//
			//optionsToolStripMenuItem
			//
			optionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { multipleVehiclesToolStripMenuItem });
			optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			optionsToolStripMenuItem.Size = new System.Drawing.Size(119, 44);
			optionsToolStripMenuItem.Text = "Options";
			optionsToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//multipleVehiclesToolStripMenuItem
			//
			multipleVehiclesToolStripMenuItem.CheckOnClick = true;
			multipleVehiclesToolStripMenuItem.Name = "multipleVehiclesToolStripMenuItem";
			multipleVehiclesToolStripMenuItem.Size = new System.Drawing.Size(331, 44);
			multipleVehiclesToolStripMenuItem.Text = "Multiple Vehicles";
			//
			//testToolStripMenuItem
			//
			testToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				timeStampFormatToolStripMenuItem,
				testTranslateToolStripMenuItem,
				compressStdVehicleFileToolStripMenuItem,
				loadCompressedStdVehicleFileToolStripMenuItem,
				getSelectedSourceCodeToolStripMenuItem
			});
			testToolStripMenuItem.Name = "testToolStripMenuItem";
			testToolStripMenuItem.Size = new System.Drawing.Size(74, 44);
			testToolStripMenuItem.Text = "test";
			testToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//timeStampFormatToolStripMenuItem
			//
			timeStampFormatToolStripMenuItem.Name = "timeStampFormatToolStripMenuItem";
			timeStampFormatToolStripMenuItem.Size = new System.Drawing.Size(501, 44);
			timeStampFormatToolStripMenuItem.Text = "time stamp format";
			timeStampFormatToolStripMenuItem.Click += timeStampFormatToolStripMenuItem_Click;
			//
			//testTranslateToolStripMenuItem
			//
			testTranslateToolStripMenuItem.Name = "testTranslateToolStripMenuItem";
			testTranslateToolStripMenuItem.Size = new System.Drawing.Size(501, 44);
			testTranslateToolStripMenuItem.Text = "Test translate";
			testTranslateToolStripMenuItem.Click += testTranslateToolStripMenuItem_Click;
			//
			//compressStdVehicleFileToolStripMenuItem
			//
			compressStdVehicleFileToolStripMenuItem.Name = "compressStdVehicleFileToolStripMenuItem";
			compressStdVehicleFileToolStripMenuItem.Size = new System.Drawing.Size(501, 44);
			compressStdVehicleFileToolStripMenuItem.Text = "Compress std Vehicle file";
			compressStdVehicleFileToolStripMenuItem.Click += compressStdVehicleFileToolStripMenuItem_Click;
			//
			//loadCompressedStdVehicleFileToolStripMenuItem
			//
			loadCompressedStdVehicleFileToolStripMenuItem.Name = "loadCompressedStdVehicleFileToolStripMenuItem";
			loadCompressedStdVehicleFileToolStripMenuItem.Size = new System.Drawing.Size(501, 44);
			loadCompressedStdVehicleFileToolStripMenuItem.Text = "Load Compressed std Vehicle file";
			loadCompressedStdVehicleFileToolStripMenuItem.Click += loadCompressedStdVehicleFileToolStripMenuItem_Click;
			//
			//getSelectedSourceCodeToolStripMenuItem
			//
			getSelectedSourceCodeToolStripMenuItem.Name = "getSelectedSourceCodeToolStripMenuItem";
			getSelectedSourceCodeToolStripMenuItem.Size = new System.Drawing.Size(501, 44);
			getSelectedSourceCodeToolStripMenuItem.Text = "GetSelectedSourceCode";
			getSelectedSourceCodeToolStripMenuItem.Click += getSelectedSourceCodeToolStripMenuItem_Click;
			//
			//helpToolStripMenuItem
			//
			helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				helpContentsToolStripMenuItem,
				searchHelpToolStripMenuItem,
				aboutToolStripMenuItem
			});
			helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			helpToolStripMenuItem.Size = new System.Drawing.Size(85, 44);
			helpToolStripMenuItem.Text = "Help";
			helpToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//helpContentsToolStripMenuItem
			//
			helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
			helpContentsToolStripMenuItem.ShortcutKeys = Keys.F1;
			helpContentsToolStripMenuItem.Size = new System.Drawing.Size(297, 44);
			helpContentsToolStripMenuItem.Text = "View Help";
			helpContentsToolStripMenuItem.Click += helpContentsToolStripMenuItem_Click;
			//
			//searchHelpToolStripMenuItem
			//
			searchHelpToolStripMenuItem.Name = "searchHelpToolStripMenuItem";
			searchHelpToolStripMenuItem.Size = new System.Drawing.Size(297, 44);
			searchHelpToolStripMenuItem.Text = "Search Help";
			searchHelpToolStripMenuItem.Click += searchHelpToolStripMenuItem_Click;
			//
			//aboutToolStripMenuItem
			//
			aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			aboutToolStripMenuItem.Size = new System.Drawing.Size(297, 44);
			aboutToolStripMenuItem.Text = "About...";
			aboutToolStripMenuItem.Click += aboutToolStripMenuItem_Click;
			//
			//devToolStripMenuItem
			//
			devToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { createStandardVehicleBinFileToolStripMenuItem });
			devToolStripMenuItem.Name = "devToolStripMenuItem";
			devToolStripMenuItem.Size = new System.Drawing.Size(77, 44);
			devToolStripMenuItem.Text = "Dev";
			devToolStripMenuItem.DropDownOpening += DropDownOpeningGeneric;
			//
			//createStandardVehicleBinFileToolStripMenuItem
			//
			createStandardVehicleBinFileToolStripMenuItem.Name = "createStandardVehicleBinFileToolStripMenuItem";
			createStandardVehicleBinFileToolStripMenuItem.Size = new System.Drawing.Size(480, 44);
			createStandardVehicleBinFileToolStripMenuItem.Text = "Create standard vehicle bin file";
			createStandardVehicleBinFileToolStripMenuItem.Click += createStandardVehicleBinFileToolStripMenuItem_Click;
			//
			//statusStripMain
			//
			statusStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
			statusStripMain.Items.AddRange(new ToolStripItem[] {
				toolStripStatusLabel1,
				toolStripProgressBar1
			});
			statusStripMain.Location = new System.Drawing.Point(0, 672);
			statusStripMain.Name = "statusStripMain";
			statusStripMain.Padding = new Padding(1, 0, 19, 0);
			statusStripMain.Size = new System.Drawing.Size(1123, 42);
			statusStripMain.TabIndex = 1;
			statusStripMain.Text = "statusStripMain";
			//
			//toolStripStatusLabel1
			//
			toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			toolStripStatusLabel1.Size = new System.Drawing.Size(966, 32);
			toolStripStatusLabel1.Spring = true;
			toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			toolStripStatusLabel1.Click += toolStripStatusLabel1_Click;
			toolStripStatusLabel1.DoubleClick += toolStripStatusLabel1_DoubleClick;
			//
			//toolStripProgressBar1
			//
			toolStripProgressBar1.Name = "toolStripProgressBar1";
			toolStripProgressBar1.Size = new System.Drawing.Size(133, 30);
			toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
			//
			//contextMenuStripDrawBox
			//
			contextMenuStripDrawBox.ImageScalingSize = new System.Drawing.Size(20, 20);
			contextMenuStripDrawBox.Items.AddRange(new ToolStripItem[] {
				backgroundImageToolStripMenuItem,
				measureToolStripMenuItem,
				deleteToolStripMenuItem,
				toolStripMenuItem2,
				printToolStripMenuItem,
				printPreviewToolStripMenuItem
			});
			contextMenuStripDrawBox.Name = "contextMenuStripDrawBox";
			contextMenuStripDrawBox.Size = new System.Drawing.Size(291, 200);
			contextMenuStripDrawBox.Opening += contextMenuStripDrawBox_Opening;
			//
			//backgroundImageToolStripMenuItem
			//
			backgroundImageToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				setScaleToolStripMenuItem,
				setPositionToolStripMenuItem,
				contextMenuBackgroundVisibility,
				removeToolStripMenuItem1
			});
			backgroundImageToolStripMenuItem.Name = "backgroundImageToolStripMenuItem";
			backgroundImageToolStripMenuItem.Size = new System.Drawing.Size(290, 38);
			backgroundImageToolStripMenuItem.Text = "Background Image";
			backgroundImageToolStripMenuItem.Visible = false;
			//
			//setScaleToolStripMenuItem
			//
			setScaleToolStripMenuItem.Name = "setScaleToolStripMenuItem";
			setScaleToolStripMenuItem.Size = new System.Drawing.Size(274, 44);
			setScaleToolStripMenuItem.Text = "Set Scale";
			setScaleToolStripMenuItem.Click += setScaleToolStripMenuItem_Click;
			//
			//setPositionToolStripMenuItem
			//
			setPositionToolStripMenuItem.Name = "setPositionToolStripMenuItem";
			setPositionToolStripMenuItem.Size = new System.Drawing.Size(274, 44);
			setPositionToolStripMenuItem.Text = "Set Position";
			setPositionToolStripMenuItem.Click += setPositionToolStripMenuItem_Click;
			//
			//contextMenuBackgroundVisibility
			//
			contextMenuBackgroundVisibility.Name = "contextMenuBackgroundVisibility";
			contextMenuBackgroundVisibility.Size = new System.Drawing.Size(274, 44);
			contextMenuBackgroundVisibility.Text = "Hide";
			contextMenuBackgroundVisibility.Click += contextMenuBackgroundVisibility_Click;
			//
			//removeToolStripMenuItem1
			//
			removeToolStripMenuItem1.Image = Properties.Resources.Clearallrequests_8816;
			removeToolStripMenuItem1.Name = "removeToolStripMenuItem1";
			removeToolStripMenuItem1.Size = new System.Drawing.Size(274, 44);
			removeToolStripMenuItem1.Text = "Remove";
			removeToolStripMenuItem1.Click += removeToolStripMenuItem1_Click;
			//
			//measureToolStripMenuItem
			//
			measureToolStripMenuItem.Name = "measureToolStripMenuItem";
			measureToolStripMenuItem.Size = new System.Drawing.Size(290, 38);
			measureToolStripMenuItem.Text = "Measure";
			measureToolStripMenuItem.Click += measureToolStripMenuItem_Click;
			//
			//deleteToolStripMenuItem
			//
			deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			deleteToolStripMenuItem.Size = new System.Drawing.Size(290, 38);
			deleteToolStripMenuItem.Text = "Refresh drawing.";
			deleteToolStripMenuItem.ToolTipText = "Recalculate the selected Steering Path and refresh drawing.";
			deleteToolStripMenuItem.Click += deleteToolStripMenuItem_Click;
			//
			//toolStripMenuItem2
			//
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			toolStripMenuItem2.Size = new System.Drawing.Size(287, 6);
			//
			//printToolStripMenuItem
			//
			printToolStripMenuItem.Name = "printToolStripMenuItem";
			printToolStripMenuItem.Size = new System.Drawing.Size(290, 38);
			printToolStripMenuItem.Text = "Print";
			printToolStripMenuItem.Click += printToolStripMenuItem_Click;
			//
			//printPreviewToolStripMenuItem
			//
			printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
			printPreviewToolStripMenuItem.Size = new System.Drawing.Size(290, 38);
			printPreviewToolStripMenuItem.Text = "Print Preview";
			printPreviewToolStripMenuItem.Click += printPreviewToolStripMenuItem_Click;
			//
			//customPropertyGridSteeringPath
			//
			customPropertyGridSteeringPath.ContextMenuStrip = contextMenuStripPropertyGrid;
			customPropertyGridSteeringPath.Dock = DockStyle.Fill;
			customPropertyGridSteeringPath.LineColor = System.Drawing.SystemColors.ControlDark;
			customPropertyGridSteeringPath.Location = new System.Drawing.Point(0, 0);
			customPropertyGridSteeringPath.Margin = new Padding(4);
			customPropertyGridSteeringPath.Name = "customPropertyGridSteeringPath";
			customPropertyGridSteeringPath.PropertySort = PropertySort.Categorized;
			customPropertyGridSteeringPath.Size = new System.Drawing.Size(281, 452);
			customPropertyGridSteeringPath.TabIndex = 2;
			customPropertyGridSteeringPath.ToolbarVisible = false;
			toolTip1.SetToolTip(customPropertyGridSteeringPath, "Steering Path Settings.");
			customPropertyGridSteeringPath.PropertyValueChanged += customPropertyGridSteeringPath_PropertyValueChanged;
			customPropertyGridSteeringPath.MouseClick += customPropertyGridSteeringPath_MouseClick;

			//
			//contextMenuStripPropertyGrid
			//
			contextMenuStripPropertyGrid.ImageScalingSize = new System.Drawing.Size(20, 20);
			contextMenuStripPropertyGrid.Items.AddRange(new ToolStripItem[] {
				resetPropertyToolStripMenuItem,
				resetCategoryToolStripMenuItem
			});
			contextMenuStripPropertyGrid.Name = "contextMenuStripPropertyGrid";
			contextMenuStripPropertyGrid.Size = new System.Drawing.Size(251, 80);
			contextMenuStripPropertyGrid.Opening += contextMenuStripPropertyGrid_Opening;
			//
			//resetPropertyToolStripMenuItem
			//
			resetPropertyToolStripMenuItem.Name = "resetPropertyToolStripMenuItem";
			resetPropertyToolStripMenuItem.Size = new System.Drawing.Size(250, 38);
			resetPropertyToolStripMenuItem.Text = "Reset Property";
			resetPropertyToolStripMenuItem.Click += resetPropertyToolStripMenuItem_Click;
			//
			//resetCategoryToolStripMenuItem
			//
			resetCategoryToolStripMenuItem.Name = "resetCategoryToolStripMenuItem";
			resetCategoryToolStripMenuItem.Size = new System.Drawing.Size(250, 38);
			resetCategoryToolStripMenuItem.Text = "Reset Category";
			resetCategoryToolStripMenuItem.Click += resetCategoryToolStripMenuItem_Click;
			//
			//splitContainerMain
			//
			splitContainerMain.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			splitContainerMain.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			splitContainerMain.FixedPanel = FixedPanel.Panel1;
			splitContainerMain.Location = new System.Drawing.Point(0, 31);
			splitContainerMain.Margin = new Padding(4);
			splitContainerMain.Name = "splitContainerMain";
			splitContainerMain.Orientation = Orientation.Horizontal;
			//
			//splitContainerMain.Panel1
			//
			splitContainerMain.Panel1.Controls.Add(customTreeview1);
			//
			//splitContainerMain.Panel2
			//
			splitContainerMain.Panel2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			splitContainerMain.Panel2.Controls.Add(customPropertyGridSteeringPath);
			splitContainerMain.Panel2MinSize = 0;
			splitContainerMain.Size = new System.Drawing.Size(281, 593);
			splitContainerMain.SplitterDistance = 136;
			splitContainerMain.SplitterWidth = 5;
			splitContainerMain.TabIndex = 5;
			//
			//customTreeview1
			//
			customTreeview1.AllowDrop = true;
			customTreeview1.CheckBoxes = true;
			customTreeview1.ContextMenuStrip = contextMenuStripTreeview;
			customTreeview1.Dock = DockStyle.Fill;
			customTreeview1.DrawMode = TreeViewDrawMode.OwnerDrawAll;
			customTreeview1.LabelEdit = true;
			customTreeview1.Location = new System.Drawing.Point(0, 0);
			customTreeview1.Margin = new Padding(4);
			customTreeview1.Name = "customTreeview1";
			customTreeview1.Size = new System.Drawing.Size(281, 136);
			customTreeview1.TabIndex = 0;
			customTreeview1.AfterLabelEdit += customTreeview1_AfterLabelEdit;
			customTreeview1.AfterCheck += customTreeview1_AfterCheck;
			customTreeview1.DrawNode += customTreeview1_DrawNode;
			customTreeview1.AfterSelect += customTreeview1_AfterSelect;
			customTreeview1.DragDrop += customTreeview1_DragDrop;
			customTreeview1.DragEnter += customTreeview1_DragEnter;
			customTreeview1.KeyDown += customTreeview1_KeyDown;
			customTreeview1.MouseUp += customTreeview1_MouseUp;

			//
			//contextMenuStripTreeview
			//
			contextMenuStripTreeview.ImageScalingSize = new System.Drawing.Size(20, 20);
			contextMenuStripTreeview.Items.AddRange(new ToolStripItem[] {
				duplicateToolStripMenuItem,
				duplicateUsingSteeringInputsToolStripMenuItem,
				clearSteeringInputsToolStripMenuItem,
				deleteToolStripMenuItem1,
				selectToolStripMenuItem,
				renameToolStripMenuItem,
				renamePick12dModelToolStripMenuItem,
				backCalculateToolStripMenuItem,
				refetchAll12dSteeringPathsToolStripMenuItem,
				refetchThis12dSteeringPathToolStripMenuItem,
				toggleCheckedToolStripMenuItem,
				toggleHighlightAllToolStripMenuItem,
				setScaleToolStripMenuItem1,
				setLocationToolStripMenuItem,
				refetchACADPolylineToolStripMenuItem,
				replaceAutoCADPolylineToolStripMenuItem,
				updateAutoCADPolylineFromPathToolStripMenuItem,
				exportPathToAutoCADToolStripMenuItem,
				eraseInAutoCADToolStripMenuItem,
				zoomToThisPathToolStripMenuItem,
				zoomToBackgroundExtentsToolStripMenuItem
			});
			contextMenuStripTreeview.Name = "contextMenuStripTreeview";
			contextMenuStripTreeview.Size = new System.Drawing.Size(482, 802);
			contextMenuStripTreeview.Opening += contextMenuStripTreeview_Opening;
			//
			//duplicateToolStripMenuItem
			//
			duplicateToolStripMenuItem.Image = Properties.Resources.CopyToClipboard_16x;
			duplicateToolStripMenuItem.Name = "duplicateToolStripMenuItem";
			duplicateToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			duplicateToolStripMenuItem.Text = "Duplicate";
			duplicateToolStripMenuItem.Click += duplicateToolStripMenuItem_Click;
			//
			//duplicateUsingSteeringInputsToolStripMenuItem
			//
			duplicateUsingSteeringInputsToolStripMenuItem.Name = "duplicateUsingSteeringInputsToolStripMenuItem";
			duplicateUsingSteeringInputsToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			duplicateUsingSteeringInputsToolStripMenuItem.Text = "Duplicate using steering inputs";
			duplicateUsingSteeringInputsToolStripMenuItem.Click += duplicateUsingSteeringInputsToolStripMenuItem_Click;
			//
			//clearSteeringInputsToolStripMenuItem
			//
			clearSteeringInputsToolStripMenuItem.Name = "clearSteeringInputsToolStripMenuItem";
			clearSteeringInputsToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			clearSteeringInputsToolStripMenuItem.Text = "Clear steering inputs";
			clearSteeringInputsToolStripMenuItem.Click += clearSteeringInputsToolStripMenuItem_Click;
			//
			//deleteToolStripMenuItem1
			//
			deleteToolStripMenuItem1.Image = Properties.Resources.Clearallrequests_8816;
			deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
			deleteToolStripMenuItem1.Size = new System.Drawing.Size(481, 38);
			deleteToolStripMenuItem1.Text = "Delete";
			deleteToolStripMenuItem1.Click += deleteToolStripMenuItem1_Click;
			//
			//selectToolStripMenuItem
			//
			selectToolStripMenuItem.Image = Properties.Resources.Select_16x;
			selectToolStripMenuItem.Name = "selectToolStripMenuItem";
			selectToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			selectToolStripMenuItem.Text = "Select       S";
			selectToolStripMenuItem.Click += selectToolStripMenuItem_Click;
			//
			//renameToolStripMenuItem
			//
			renameToolStripMenuItem.Name = "renameToolStripMenuItem";
			renameToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			renameToolStripMenuItem.Text = "Rename";
			renameToolStripMenuItem.Click += renameToolStripMenuItem_Click;
			//
			//renamePick12dModelToolStripMenuItem
			//
			renamePick12dModelToolStripMenuItem.Name = "renamePick12dModelToolStripMenuItem";
			renamePick12dModelToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			renamePick12dModelToolStripMenuItem.Text = "Rename (Pick 12d Model)";
			renamePick12dModelToolStripMenuItem.Click += renamePick12dModelToolStripMenuItem_Click;
			//
			//backCalculateToolStripMenuItem
			//
			backCalculateToolStripMenuItem.Name = "backCalculateToolStripMenuItem";
			backCalculateToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			backCalculateToolStripMenuItem.Text = "Back Calculate";
			backCalculateToolStripMenuItem.Visible = false;
			backCalculateToolStripMenuItem.Click += backCalculateToolStripMenuItem_Click;
			//
			//refetchAll12dSteeringPathsToolStripMenuItem
			//
			refetchAll12dSteeringPathsToolStripMenuItem.Name = "refetchAll12dSteeringPathsToolStripMenuItem";
			refetchAll12dSteeringPathsToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			refetchAll12dSteeringPathsToolStripMenuItem.Text = "Re-fetch all 12d steering paths";
			refetchAll12dSteeringPathsToolStripMenuItem.Click += refetchAll12dSteeringPathsToolStripMenuItem_Click;
			//
			//refetchThis12dSteeringPathToolStripMenuItem
			//
			refetchThis12dSteeringPathToolStripMenuItem.Name = "refetchThis12dSteeringPathToolStripMenuItem";
			refetchThis12dSteeringPathToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			refetchThis12dSteeringPathToolStripMenuItem.Text = "Re-fetch this 12d steering path";
			refetchThis12dSteeringPathToolStripMenuItem.Click += refetchThis12dSteeringPathToolStripMenuItem_Click;
			//
			//toggleCheckedToolStripMenuItem
			//
			toggleCheckedToolStripMenuItem.Name = "toggleCheckedToolStripMenuItem";
			toggleCheckedToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			toggleCheckedToolStripMenuItem.Text = "Toggle checked     T";
			toggleCheckedToolStripMenuItem.Click += toggleCheckedToolStripMenuItem_Click;
			//
			//toggleHighlightAllToolStripMenuItem
			//
			toggleHighlightAllToolStripMenuItem.Name = "toggleHighlightAllToolStripMenuItem";
			toggleHighlightAllToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			toggleHighlightAllToolStripMenuItem.Text = "Toggle highlight all    H";
			toggleHighlightAllToolStripMenuItem.Click += toggleHighlightAllToolStripMenuItem_Click;
			//
			//setScaleToolStripMenuItem1
			//
			setScaleToolStripMenuItem1.Name = "setScaleToolStripMenuItem1";
			setScaleToolStripMenuItem1.Size = new System.Drawing.Size(481, 38);
			setScaleToolStripMenuItem1.Text = "Set Scale";
			setScaleToolStripMenuItem1.Click += setScaleToolStripMenuItem1_Click;
			//
			//setLocationToolStripMenuItem
			//
			setLocationToolStripMenuItem.Name = "setLocationToolStripMenuItem";
			setLocationToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			setLocationToolStripMenuItem.Text = "Set Position";
			setLocationToolStripMenuItem.Click += setLocationToolStripMenuItem_Click;
			//
			//refetchACADPolylineToolStripMenuItem
			//
			refetchACADPolylineToolStripMenuItem.Name = "refetchACADPolylineToolStripMenuItem";
			refetchACADPolylineToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			refetchACADPolylineToolStripMenuItem.Text = "Refetch AutoCAD Polyline";
			refetchACADPolylineToolStripMenuItem.Click += refetchACADPolylineToolStripMenuItem_Click;
			//
			//replaceAutoCADPolylineToolStripMenuItem
			//
			replaceAutoCADPolylineToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				replaceDirectionOfPolylineToolStripMenuItem1,
				replaceReverseOfPolylineToolStripMenuItem1
			});
			replaceAutoCADPolylineToolStripMenuItem.Name = "replaceAutoCADPolylineToolStripMenuItem";
			replaceAutoCADPolylineToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			replaceAutoCADPolylineToolStripMenuItem.Text = "Replace AutoCAD Polyline";
			//
			//replaceDirectionOfPolylineToolStripMenuItem1
			//
			replaceDirectionOfPolylineToolStripMenuItem1.Name = "replaceDirectionOfPolylineToolStripMenuItem1";
			replaceDirectionOfPolylineToolStripMenuItem1.Size = new System.Drawing.Size(369, 44);
			replaceDirectionOfPolylineToolStripMenuItem1.Text = "Direction Of Polyline";
			replaceDirectionOfPolylineToolStripMenuItem1.Click += replaceDirectionOfPolylineToolStripMenuItem1_Click;
			//
			//replaceReverseOfPolylineToolStripMenuItem1
			//
			replaceReverseOfPolylineToolStripMenuItem1.Name = "replaceReverseOfPolylineToolStripMenuItem1";
			replaceReverseOfPolylineToolStripMenuItem1.Size = new System.Drawing.Size(369, 44);
			replaceReverseOfPolylineToolStripMenuItem1.Text = "Reverse Of Polyline";
			replaceReverseOfPolylineToolStripMenuItem1.Click += replaceReverseOfPolylineToolStripMenuItem1_Click;
			//
			//updateAutoCADPolylineFromPathToolStripMenuItem
			//
			updateAutoCADPolylineFromPathToolStripMenuItem.Name = "updateAutoCADPolylineFromPathToolStripMenuItem";
			updateAutoCADPolylineFromPathToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			updateAutoCADPolylineFromPathToolStripMenuItem.Text = "Update AutoCAD Polyline From Path";
			updateAutoCADPolylineFromPathToolStripMenuItem.Click += updateAutoCADPolylineFromPathToolStripMenuItem_Click;
			//
			//exportPathToAutoCADToolStripMenuItem
			//
			exportPathToAutoCADToolStripMenuItem.Name = "exportPathToAutoCADToolStripMenuItem";
			exportPathToAutoCADToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			exportPathToAutoCADToolStripMenuItem.Text = "Export Path To AutoCAD";
			exportPathToAutoCADToolStripMenuItem.Click += exportPathToAutoCADToolStripMenuItem_Click;
			//
			//eraseInAutoCADToolStripMenuItem
			//
			eraseInAutoCADToolStripMenuItem.Name = "eraseInAutoCADToolStripMenuItem";
			eraseInAutoCADToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			eraseInAutoCADToolStripMenuItem.Text = "Erase in AutoCAD";
			eraseInAutoCADToolStripMenuItem.Click += eraseInAutoCADToolStripMenuItem_Click;
			//
			//zoomToThisPathToolStripMenuItem
			//
			zoomToThisPathToolStripMenuItem.Name = "zoomToThisPathToolStripMenuItem";
			zoomToThisPathToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			zoomToThisPathToolStripMenuItem.Text = "Zoom to this path";
			zoomToThisPathToolStripMenuItem.Click += ZoomExtentsFromTreeNode;
			//
			//zoomToBackgroundExtentsToolStripMenuItem
			//
			zoomToBackgroundExtentsToolStripMenuItem.Name = "zoomToBackgroundExtentsToolStripMenuItem";
			zoomToBackgroundExtentsToolStripMenuItem.Size = new System.Drawing.Size(481, 38);
			zoomToBackgroundExtentsToolStripMenuItem.Text = "Zoom to extents";
			zoomToBackgroundExtentsToolStripMenuItem.Click += ZoomExtentsFromTreeNode;

			//
			//toolStripMain
			//
			toolStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
			toolStripMain.Items.AddRange(new ToolStripItem[] {
				toolStripDropDownButtonNew,
				toolStripButtonDelete1,
				toolStripButton12d,
				toolStripButtonACAD,
				toolStripButtonACADDXF
			});
			toolStripMain.Location = new System.Drawing.Point(0, 0);
			toolStripMain.Name = "toolStripMain";
			toolStripMain.Size = new System.Drawing.Size(281, 50);
			toolStripMain.TabIndex = 10;
			toolStripMain.Text = "toolStrip1";
			//
			//toolStripDropDownButtonNew
			//
			toolStripDropDownButtonNew.DropDownItems.AddRange(new ToolStripItem[] {
				newPathFrom12dToolStripMenuItem,
				newPathFromAutoCADToolStripMenuItem,
				horizontalCubicSplineToolStripMenuItem1,
				iPCurvesToolStripMenuItem1,
				arcLineSegmentsToolStripMenuItem,
				angleOfTurnToolStripMenuItem1,
				steeringInputsToolStripMenuItem,
				toolStripMenuItem1,
				backgroundToolStripMenuItem
			});
			toolStripDropDownButtonNew.Image = (System.Drawing.Image)Properties.Resources.AddPoly;
			toolStripDropDownButtonNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripDropDownButtonNew.Name = "toolStripDropDownButtonNew";
			toolStripDropDownButtonNew.Size = new System.Drawing.Size(160, 44);
			toolStripDropDownButtonNew.Text = "New Item";
			toolStripDropDownButtonNew.ToolTipText = "Add New Item";
			toolStripDropDownButtonNew.DropDownOpening += toolStripDropDownButtonNew_DropDownOpening;
			//
			//newPathFrom12dToolStripMenuItem
			//
			newPathFrom12dToolStripMenuItem.Name = "newPathFrom12dToolStripMenuItem";
			newPathFrom12dToolStripMenuItem.Size = new System.Drawing.Size(415, 44);
			newPathFrom12dToolStripMenuItem.Text = "New path from 12d";
			newPathFrom12dToolStripMenuItem.Click += newPathFrom12dToolStripMenuItem_Click;
			//
			//newPathFromAutoCADToolStripMenuItem
			//
			newPathFromAutoCADToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				directionOfPolylineToolStripMenuItem,
				reverseOfPolylineToolStripMenuItem
			});
			newPathFromAutoCADToolStripMenuItem.Name = "newPathFromAutoCADToolStripMenuItem";
			newPathFromAutoCADToolStripMenuItem.Size = new System.Drawing.Size(415, 44);
			newPathFromAutoCADToolStripMenuItem.Text = "New path from AutoCAD";
			//
			//directionOfPolylineToolStripMenuItem
			//
			directionOfPolylineToolStripMenuItem.Name = "directionOfPolylineToolStripMenuItem";
			directionOfPolylineToolStripMenuItem.Size = new System.Drawing.Size(369, 44);
			directionOfPolylineToolStripMenuItem.Text = "Direction Of Polyline";
			directionOfPolylineToolStripMenuItem.Click += directionOfPolylineToolStripMenuItem_Click;
			//
			//reverseOfPolylineToolStripMenuItem
			//
			reverseOfPolylineToolStripMenuItem.Name = "reverseOfPolylineToolStripMenuItem";
			reverseOfPolylineToolStripMenuItem.Size = new System.Drawing.Size(369, 44);
			reverseOfPolylineToolStripMenuItem.Text = "Reverse Of Polyline";
			reverseOfPolylineToolStripMenuItem.Click += reverseOfPolylineToolStripMenuItem_Click;
			//
			//horizontalCubicSplineToolStripMenuItem1
			//
			horizontalCubicSplineToolStripMenuItem1.Name = "horizontalCubicSplineToolStripMenuItem1";
			horizontalCubicSplineToolStripMenuItem1.Size = new System.Drawing.Size(415, 44);
			horizontalCubicSplineToolStripMenuItem1.Text = "Horizontal Cubic Spline";
			horizontalCubicSplineToolStripMenuItem1.Click += horizontalCubicSplineToolStripMenuItem1_Click;
			//
			//iPCurvesToolStripMenuItem1
			//
			iPCurvesToolStripMenuItem1.Name = "iPCurvesToolStripMenuItem1";
			iPCurvesToolStripMenuItem1.Size = new System.Drawing.Size(415, 44);
			iPCurvesToolStripMenuItem1.Text = "IP Curves";
			iPCurvesToolStripMenuItem1.Click += iPCurvesToolStripMenuItem1_Click;
			//
			//arcLineSegmentsToolStripMenuItem
			//
			arcLineSegmentsToolStripMenuItem.Name = "arcLineSegmentsToolStripMenuItem";
			arcLineSegmentsToolStripMenuItem.Size = new System.Drawing.Size(415, 44);
			arcLineSegmentsToolStripMenuItem.Text = "Arc/Line Segments";
			arcLineSegmentsToolStripMenuItem.Click += arcLineSegmentsToolStripMenuItem_Click;
			//
			//angleOfTurnToolStripMenuItem1
			//
			angleOfTurnToolStripMenuItem1.Name = "angleOfTurnToolStripMenuItem1";
			angleOfTurnToolStripMenuItem1.Size = new System.Drawing.Size(415, 44);
			angleOfTurnToolStripMenuItem1.Text = "Angle of Turn";
			angleOfTurnToolStripMenuItem1.Click += angleOfTurnToolStripMenuItem1_Click;
			//
			//steeringInputsToolStripMenuItem
			//
			steeringInputsToolStripMenuItem.Name = "steeringInputsToolStripMenuItem";
			steeringInputsToolStripMenuItem.Size = new System.Drawing.Size(415, 44);
			steeringInputsToolStripMenuItem.Text = "Steering Inputs";
			steeringInputsToolStripMenuItem.Click += steeringInputsToolStripMenuItem_Click;
			//
			//toolStripMenuItem1
			//
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new System.Drawing.Size(412, 6);
			//
			//backgroundToolStripMenuItem
			//
			backgroundToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				elementsForm12dToolStripMenuItem,
				elementsFrom12dMultiPickToolStripMenuItem,
				elementsFromAutoCADRegionToolStripMenuItem,
				elementsFromAutoCADPickToolStripMenuItem,
				elementsFromFileToolStripMenuItem,
				imageToolStripMenuItem,
				pickManyPointsToolStripMenuItem
			});
			backgroundToolStripMenuItem.Name = "backgroundToolStripMenuItem";
			backgroundToolStripMenuItem.Size = new System.Drawing.Size(415, 44);
			backgroundToolStripMenuItem.Text = "Background";
			//
			//elementsForm12dToolStripMenuItem
			//
			elementsForm12dToolStripMenuItem.Name = "elementsForm12dToolStripMenuItem";
			elementsForm12dToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			elementsForm12dToolStripMenuItem.Text = "Elements from 12d (Region)";
			elementsForm12dToolStripMenuItem.Click += elementsFrom12dToolStripMenuItem_Click;
			//
			//elementsFrom12dMultiPickToolStripMenuItem
			//
			elementsFrom12dMultiPickToolStripMenuItem.Name = "elementsFrom12dMultiPickToolStripMenuItem";
			elementsFrom12dMultiPickToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			elementsFrom12dMultiPickToolStripMenuItem.Text = "Elements from 12d (Pick)";
			elementsFrom12dMultiPickToolStripMenuItem.Click += elementsFrom12dMultiPickToolStripMenuItem_Click;
			//
			//elementsFromAutoCADRegionToolStripMenuItem
			//
			elementsFromAutoCADRegionToolStripMenuItem.Name = "elementsFromAutoCADRegionToolStripMenuItem";
			elementsFromAutoCADRegionToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			elementsFromAutoCADRegionToolStripMenuItem.Text = "Elements from AutoCAD (Region)";
			elementsFromAutoCADRegionToolStripMenuItem.Click += elementsFromAutoCADRegionToolStripMenuItem_Click;
			//
			//elementsFromAutoCADPickToolStripMenuItem
			//
			elementsFromAutoCADPickToolStripMenuItem.Name = "elementsFromAutoCADPickToolStripMenuItem";
			elementsFromAutoCADPickToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			elementsFromAutoCADPickToolStripMenuItem.Text = "Elements from AutoCAD (Pick)";
			elementsFromAutoCADPickToolStripMenuItem.Click += elementsFromAutoCADPickToolStripMenuItem_Click;
			//
			//elementsFromFileToolStripMenuItem
			//
			elementsFromFileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { vPathGenioToolStripMenuItem });
			elementsFromFileToolStripMenuItem.Name = "elementsFromFileToolStripMenuItem";
			elementsFromFileToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			elementsFromFileToolStripMenuItem.Text = "Elements from file...";
			elementsFromFileToolStripMenuItem.Click += elementsFromFileToolStripMenuItem_Click;
			//
			//vPathGenioToolStripMenuItem
			//
			vPathGenioToolStripMenuItem.Name = "vPathGenioToolStripMenuItem";
			vPathGenioToolStripMenuItem.Size = new System.Drawing.Size(280, 44);
			vPathGenioToolStripMenuItem.Text = "VPath Genio";
			vPathGenioToolStripMenuItem.Click += vPathGenioToolStripMenuItem_Click;
			//
			//imageToolStripMenuItem
			//
			imageToolStripMenuItem.Name = "imageToolStripMenuItem";
			imageToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			imageToolStripMenuItem.Text = "Image from file...";
			imageToolStripMenuItem.Click += imageToolStripMenuItem_Click;
			//
			//pickManyPointsToolStripMenuItem
			//
			pickManyPointsToolStripMenuItem.Name = "pickManyPointsToolStripMenuItem";
			pickManyPointsToolStripMenuItem.Size = new System.Drawing.Size(504, 44);
			pickManyPointsToolStripMenuItem.Text = "Pick Many Points";
			pickManyPointsToolStripMenuItem.Visible = false;
			pickManyPointsToolStripMenuItem.Click += pickManyPointsToolStripMenuItem_Click;

			//
			//toolStripButtonDelete1
			//
			toolStripButtonDelete1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonDelete1.Image = Properties.Resources.Clearallrequests_8816;
			toolStripButtonDelete1.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonDelete1.Name = "toolStripButtonDelete1";
			toolStripButtonDelete1.Size = new System.Drawing.Size(46, 44);
			toolStripButtonDelete1.Text = "toolStripButton1";
			toolStripButtonDelete1.ToolTipText = "Delete item";
			toolStripButtonDelete1.Click += toolStripButtonDelete1_Click;
			//
			//toolStripButton12d
			//
			toolStripButton12d.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButton12d.Image = (System.Drawing.Image)resources.GetObject("toolStripButton12d.Image");
			toolStripButton12d.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButton12d.Name = "toolStripButton12d";
			toolStripButton12d.Size = new System.Drawing.Size(46, 24);
			toolStripButton12d.ToolTipText = "Create 12d model /Export 12da";
			toolStripButton12d.Click += toolStripButton12d_Click;
			//
			//toolStripButtonACAD
			//
			toolStripButtonACAD.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonACAD.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonACAD.Image");
			toolStripButtonACAD.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonACAD.Name = "toolStripButtonACAD";
			toolStripButtonACAD.Size = new System.Drawing.Size(46, 24);
			toolStripButtonACAD.Text = "To AutoCAD";
			toolStripButtonACAD.ToolTipText = "Export To AutoCAD";
			toolStripButtonACAD.Click += toolStripButtonACAD_Click;
			//
			//toolStripButtonACADDXF
			//
			toolStripButtonACADDXF.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonACADDXF.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonACADDXF.Image");
			toolStripButtonACADDXF.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonACADDXF.Name = "toolStripButtonACADDXF";
			toolStripButtonACADDXF.Size = new System.Drawing.Size(46, 24);
			toolStripButtonACADDXF.Text = "Export To ACAD DXF";
			toolStripButtonACADDXF.ToolTipText = "Export To AutoCAD DXF";
			toolStripButtonACADDXF.Click += toolStripButtonACADDXF_Click;
			//
			//splitContainer1
			//
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.FixedPanel = FixedPanel.Panel1;
			splitContainer1.Location = new System.Drawing.Point(0, 48);
			splitContainer1.Margin = new Padding(4);
			splitContainer1.Name = "splitContainer1";
			//
			//splitContainer1.Panel1
			//
			splitContainer1.Panel1.Controls.Add(toolStripMain);
			splitContainer1.Panel1.Controls.Add(splitContainerMain);
			//
			//splitContainer1.Panel2
			//
			splitContainer1.Panel2.Controls.Add(splitContainerPreview);
			splitContainer1.Size = new System.Drawing.Size(1123, 624);
			splitContainer1.SplitterDistance = 281;
			splitContainer1.SplitterWidth = 5;
			splitContainer1.TabIndex = 7;
			//
			//splitContainerPreview
			//
			splitContainerPreview.Dock = DockStyle.Fill;
			splitContainerPreview.FixedPanel = FixedPanel.Panel2;
			splitContainerPreview.Location = new System.Drawing.Point(0, 0);
			splitContainerPreview.Margin = new Padding(4);
			splitContainerPreview.Name = "splitContainerPreview";
			splitContainerPreview.Orientation = Orientation.Horizontal;
			//
			//splitContainerPreview.Panel1
			//
			splitContainerPreview.Panel1.Controls.Add(drawBox1);
			splitContainerPreview.Panel1.Controls.Add(toolStrip2);
			splitContainerPreview.Panel1MinSize = 0;
			//
			//splitContainerPreview.Panel2
			//
			splitContainerPreview.Panel2.Controls.Add(tabControlPreview);
			splitContainerPreview.Panel2MinSize = 0;
			splitContainerPreview.Size = new System.Drawing.Size(837, 624);
			splitContainerPreview.SplitterDistance = 399;
			splitContainerPreview.SplitterWidth = 5;
			splitContainerPreview.TabIndex = 7;
			//
			//drawBox1
			//
			drawBox1.AllowMoveUsingArrowKeys = false;
			drawBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right))));
			drawBox1.BackColor = System.Drawing.Color.Black;
			drawBox1.ContextMenuStrip = contextMenuStripDrawBox;
			drawBox1.Graticule.LineColor = System.Drawing.Color.YellowGreen;
			drawBox1.Graticule.Opacity = 0.4F;
			drawBox1.Graticule.ShowText = false;
			drawBox1.IsGraticulePrinted = true;
			drawBox1.Location = new System.Drawing.Point(3, 31);
			drawBox1.Margin = new Padding(4);
			drawBox1.Name = "drawBox1";
			drawBox1.OwnerDrawSelectionPoints = true;
			drawBox1.Size = new System.Drawing.Size(829, 396);
			drawBox1.TabIndex = 3;
			drawBox1.TabStop = false;
			drawBox1.DrawSelectionPoints += drawBox1_DrawSelectionPoints;
			drawBox1.SelectionPointUserMoved += drawBox1_SelectionPointUserMoved;
			drawBox1.SelectionPointUserMoving += drawBox1_SelectionPointUserMoving;
			drawBox1.ShapeSelect += drawBox1_ShapeSelect;
			drawBox1.Click += drawBox1_Click;
			drawBox1.MouseMove += drawBox1_MouseMove;
			drawBox1.MouseUp += drawBox1_MouseUp;
			//
			//toolStrip2
			//
			toolStrip2.ImageScalingSize = new System.Drawing.Size(20, 20);
			toolStrip2.Items.AddRange(new ToolStripItem[] {
				toolStripButtonZoomExtents,
				toolStripButtonRefresh,
				toolStripLabelCursorXY,
				toolStripButtonAccept
			});
			toolStrip2.Location = new System.Drawing.Point(0, 0);
			toolStrip2.Name = "toolStrip2";
			toolStrip2.Size = new System.Drawing.Size(837, 50);
			toolStrip2.TabIndex = 2;
			toolStrip2.Text = "toolStrip2";
			//
			//toolStripButtonZoomExtents
			//
			toolStripButtonZoomExtents.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonZoomExtents.Image = Properties.Resources.FitSelection_16x;
			toolStripButtonZoomExtents.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonZoomExtents.Name = "toolStripButtonZoomExtents";
			toolStripButtonZoomExtents.Size = new System.Drawing.Size(46, 44);
			toolStripButtonZoomExtents.Text = "toolStripButtonZoomExtents";
			toolStripButtonZoomExtents.ToolTipText = "Zoom Extents.";
			toolStripButtonZoomExtents.Click += toolStripButtonZoomExtents_Click;
			//
			//toolStripButtonRefresh
			//
			toolStripButtonRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonRefresh.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonRefresh.Image");
			toolStripButtonRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonRefresh.Name = "toolStripButtonRefresh";
			toolStripButtonRefresh.Size = new System.Drawing.Size(46, 44);
			toolStripButtonRefresh.ToolTipText = "Recalculate the selected Steering Path and refresh drawing.";
			toolStripButtonRefresh.Click += toolStripButtonRefresh_Click;
			//
			//toolStripLabelCursorXY
			//
			toolStripLabelCursorXY.Alignment = ToolStripItemAlignment.Right;
			toolStripLabelCursorXY.Name = "toolStripLabelCursorXY";
			toolStripLabelCursorXY.RightToLeft = RightToLeft.No;
			toolStripLabelCursorXY.Size = new System.Drawing.Size(42, 44);
			toolStripLabelCursorXY.Text = "XY";
			//
			//toolStripButtonAccept
			//
			toolStripButtonAccept.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonAccept.Image = Properties.Resources.Checkmark_16x;
			toolStripButtonAccept.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButtonAccept.Name = "toolStripButtonAccept";
			toolStripButtonAccept.Size = new System.Drawing.Size(46, 44);
			toolStripButtonAccept.Text = "toolStripButton1";
			toolStripButtonAccept.Click += toolStripButtonAccept_Click;
			//
			//tabControlPreview
			//
			tabControlPreview.Controls.Add(tabPageSession);
			tabControlPreview.Dock = DockStyle.Fill;
			tabControlPreview.Location = new System.Drawing.Point(0, 0);
			tabControlPreview.Margin = new Padding(4);
			tabControlPreview.Name = "tabControlPreview";
			tabControlPreview.SelectedIndex = 0;
			tabControlPreview.Size = new System.Drawing.Size(837, 220);
			tabControlPreview.TabIndex = 0;
			tabControlPreview.SelectedIndexChanged += tabControlPreview_SelectedIndexChanged;
			//
			//tabPageSession
			//
			tabPageSession.Controls.Add(textBoxOutput);
			tabPageSession.Location = new System.Drawing.Point(8, 39);
			tabPageSession.Margin = new Padding(4);
			tabPageSession.Name = "tabPageSession";
			tabPageSession.Padding = new Padding(4);
			tabPageSession.Size = new System.Drawing.Size(821, 173);
			tabPageSession.TabIndex = 0;
			tabPageSession.Text = "Output";
			tabPageSession.UseVisualStyleBackColor = true;
			//
			//textBoxOutput
			//
			textBoxOutput.ContextMenuStrip = contextMenuStripOutput;
			textBoxOutput.Dock = DockStyle.Fill;
			textBoxOutput.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			textBoxOutput.Location = new System.Drawing.Point(4, 4);
			textBoxOutput.Margin = new Padding(4);
			textBoxOutput.Multiline = true;
			textBoxOutput.Name = "textBoxOutput";
			textBoxOutput.ReadOnly = true;
			textBoxOutput.ScrollBars = ScrollBars.Both;
			textBoxOutput.Size = new System.Drawing.Size(813, 165);
			textBoxOutput.TabIndex = 0;
			textBoxOutput.WordWrap = false;
			textBoxOutput.MouseDoubleClick += textBoxOutput_MouseDoubleClick;
			//
			//contextMenuStripOutput
			//
			contextMenuStripOutput.ImageScalingSize = new System.Drawing.Size(20, 20);
			contextMenuStripOutput.Items.AddRange(new ToolStripItem[] {
				sLOutputToolStripMenuItem,
				steerinPathPointsToolStripMenuItem,
				menuItemVehAsText
			});
			contextMenuStripOutput.Name = "contextMenuStripOutput";
			contextMenuStripOutput.Size = new System.Drawing.Size(305, 118);
			//
			//sLOutputToolStripMenuItem
			//
			sLOutputToolStripMenuItem.Name = "sLOutputToolStripMenuItem";
			sLOutputToolStripMenuItem.Size = new System.Drawing.Size(304, 38);
			sLOutputToolStripMenuItem.Text = "SL Output";
			sLOutputToolStripMenuItem.Click += sLOutputToolStripMenuItem_Click;
			//
			//steerinPathPointsToolStripMenuItem
			//
			steerinPathPointsToolStripMenuItem.Name = "steerinPathPointsToolStripMenuItem";
			steerinPathPointsToolStripMenuItem.Size = new System.Drawing.Size(304, 38);
			steerinPathPointsToolStripMenuItem.Text = "Steering Path points";
			steerinPathPointsToolStripMenuItem.Click += steerinPathPointsToolStripMenuItem_Click;
			//
			//menuItemVehAsText
			//
			menuItemVehAsText.Name = "menuItemVehAsText";
			menuItemVehAsText.Size = new System.Drawing.Size(304, 38);
			menuItemVehAsText.Text = "Vehicle Definition";
			menuItemVehAsText.Click += vehicleDefinitionToolStripMenuItem_Click;

			//
			//contextMenuStrip_InsertGrip
			//
			contextMenuStrip_InsertGrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			contextMenuStrip_InsertGrip.Items.AddRange(new ToolStripItem[] {
				insertGrip_Before_ToolStripMenuItem,
				insertGrip_After_ToolStripMenuItem,
				deleteGrip_ToolStripMenuItem
			});
			contextMenuStrip_InsertGrip.Name = "contextMenuStrip_InsertGrip";
			contextMenuStrip_InsertGrip.Size = new System.Drawing.Size(227, 118);
			contextMenuStrip_InsertGrip.Opening += contextMenuStrip_InsertGrip_Opening;
			//
			//insertGrip_Before_ToolStripMenuItem
			//
			insertGrip_Before_ToolStripMenuItem.Name = "insertGrip_Before_ToolStripMenuItem";
			insertGrip_Before_ToolStripMenuItem.Size = new System.Drawing.Size(226, 38);
			insertGrip_Before_ToolStripMenuItem.Text = "Insert Before";
			insertGrip_Before_ToolStripMenuItem.Click += insertGrip_Before_ToolStripMenuItem_Click;
			//
			//insertGrip_After_ToolStripMenuItem
			//
			insertGrip_After_ToolStripMenuItem.Name = "insertGrip_After_ToolStripMenuItem";
			insertGrip_After_ToolStripMenuItem.Size = new System.Drawing.Size(226, 38);
			insertGrip_After_ToolStripMenuItem.Text = "Insert After";
			insertGrip_After_ToolStripMenuItem.Click += insertGrip_After_ToolStripMenuItem_Click;
			//
			//deleteGrip_ToolStripMenuItem
			//
			deleteGrip_ToolStripMenuItem.Name = "deleteGrip_ToolStripMenuItem";
			deleteGrip_ToolStripMenuItem.Size = new System.Drawing.Size(226, 38);
			deleteGrip_ToolStripMenuItem.Text = "Delete";
			deleteGrip_ToolStripMenuItem.Click += deleteGrip_ToolStripMenuItem2_Click;
			//
			//FormMain
			//
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new System.Drawing.Size(1123, 714);
			Controls.Add(splitContainer1);
			Controls.Add(statusStripMain);
			Controls.Add(menuStripMain);
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			KeyPreview = true;
			MainMenuStrip = menuStripMain;
			Margin = new Padding(4);
			MinimumSize = new System.Drawing.Size(414, 564);
			Name = "FormMain";
			Text = "VPath";
			FormClosing += FormMain_FormClosing;
			Load += FormMain_Load;
			Shown += FormMain_Shown;
			KeyDown += FormMain_KeyDown;
			PreviewKeyDown += FormMain_PreviewKeyDown;
			menuStripMain.ResumeLayout(false);
			menuStripMain.PerformLayout();
			statusStripMain.ResumeLayout(false);
			statusStripMain.PerformLayout();
			contextMenuStripDrawBox.ResumeLayout(false);
			contextMenuStripPropertyGrid.ResumeLayout(false);
			splitContainerMain.Panel1.ResumeLayout(false);
			splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)splitContainerMain).EndInit();
			splitContainerMain.ResumeLayout(false);
			contextMenuStripTreeview.ResumeLayout(false);
			toolStripMain.ResumeLayout(false);
			toolStripMain.PerformLayout();
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			splitContainerPreview.Panel1.ResumeLayout(false);
			splitContainerPreview.Panel1.PerformLayout();
			splitContainerPreview.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)splitContainerPreview).EndInit();
			splitContainerPreview.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)drawBox1).EndInit();
			toolStrip2.ResumeLayout(false);
			toolStrip2.PerformLayout();
			tabControlPreview.ResumeLayout(false);
			tabPageSession.ResumeLayout(false);
			tabPageSession.PerformLayout();
			contextMenuStripOutput.ResumeLayout(false);
			contextMenuStrip_InsertGrip.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
