using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GARDANIA.COGO;
using GARDANIA.Win.Drawing;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The drawing board of FormMain: new spline and IP-curves paths picked point by point, grip
    /// editing of those paths, the board's context menu (measure, refresh, print) and the
    /// background image.
    /// </summary>
    public partial class FormMain
    {
        /// <summary>
        /// Name of the board shapes that show the middle-click envelope preview.
        /// </summary>
        private const string TempEnvelopeShapeName = "TempEnvelope";

        /// <summary>
        /// Name of the steering path that holds the middle-click envelope preview.
        /// </summary>
        private const string TempEnvelopePathName = "TempForEnvelope";

        /// <summary>
        /// Grip handle size in pixels, as drawn by drawBox1_DrawSelectionPoints.
        /// </summary>
        private const float GripPickPixels = 10f;

        /// <summary>
        /// Points picked so far by Measure; null when not measuring.
        /// </summary>
        private List<PointF> measurePoints = null;

        /// <summary>
        /// True from a commit until the messages queued by then are handled, so the right click
        /// that committed an edit does not also open the board menu.
        /// </summary>
        private bool suppressBoardMenu = false;

        #region New spline and IP-curves paths

        private void horizontalCubicSplineToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            BeginAddingPolyShape(true);
        }

        private void iPCurvesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            BeginAddingPolyShape(false);
        }

        /// <summary>
        /// Starts picking the points of a new spline (or IP-curves) path on the board: a temporary
        /// shape and tree node, one vertex per left click; right click, Enter or Accept finish,
        /// Esc abandons.
        /// </summary>
        private void BeginAddingPolyShape(bool spline)
        {
            ClearSelections();
            ClearTempEnvelope();
            if (!previewToolStripMenuItem.Checked)
            {
                previewToolStripMenuItem.PerformClick();
            }

            Color lineColour = vpSession.SessionSettings.VPoptions.Element.SteeringPathColor;
            tempTreeviewNodeText = vpSession.GetSteeringPathName(spline ? "Horizontal Cubic Spline" : "IP Curves");
            CurveShape shape;
            if (spline)
            {
                SPsplineShape = new CubicSplineShape(tempTreeviewNodeText, lineColour);
                shape = SPsplineShape;
                addingSpline = true;
            }
            else
            {
                IPcurvesExShape = new IPAlignmentExShape(tempTreeviewNodeText, lineColour);
                shape = IPcurvesExShape;
                addingIPcurvesEx = true;
            }
            drawBox1.Shapes.Add(shape);
            // Selected, the shape shows its control points while they are picked.
            drawBox1.SelectedShapes.Add(shape);

            // The temporary node has no steering path as its Tag, so RemoveTempSteeringPathNode finds it.
            SkipTreeviewSelectedEvents = true;
            TreeNode node = customTreeview1.Nodes[0].Nodes.Add(tempTreeviewNodeText, tempTreeviewNodeText + " (picking points)");
            customTreeview1.Nodes[0].Expand();
            customTreeview1.SelectedNode = node;
            SkipTreeviewSelectedEvents = false;

            drawBox1.UserPointSelect += UserAddPolyShapeVertex;
            drawBox1.BeginUserPointSelect();
            InEditMode(true);
            drawBox1.Focus();
            toolStripStatusLabel1.Text = "Pick the " + (spline ? "spline points" : "IPs") + " on the board. Right click, Enter or Accept to finish, Esc to cancel.";
        }

        /// <summary>
        /// Adds the picked point as the next vertex of the shape being added and redraws it.
        /// </summary>
        private void UserAddPolyShapeVertex(object sender, PointEventArgs e)
        {
            CurveShape shape = addingSpline ? (CurveShape)SPsplineShape : addingIPcurvesEx ? IPcurvesExShape : null;
            if (shape == null)
            {
                return;
            }
            // InsertGrip keeps the IP radii in step with the IPs.
            shape.InsertGrip(shape.Grips.Count, e.Point);
            shape.UpdatePoints();
            drawBox1.Invalidate();
            toolStripStatusLabel1.Text = String.Format("{0} point(s): last X:{1:0.00} Y:{2:0.00}. Right click, Enter or Accept to finish, Esc to cancel.",
                                                       shape.Grips.Count, e.Point.X, e.Point.Y);
        }

        /// <summary>
        /// Right click or Enter while picking: finishes the new path, or abandons a measure.
        /// </summary>
        private void drawBox1_UserPointSelectCompleted(object sender, EventArgs e)
        {
            if (measurePoints != null)
            {
                EndMeasure();
                toolStripStatusLabel1.Text = "Measure cancelled.";
            }
            else if (addingSpline || addingIPcurvesEx)
            {
                FinishAddingPolyShape();
            }
        }

        /// <summary>
        /// Makes the new path from the picked points through the session, adds its tree node, runs
        /// and draws it. Fewer than two points abandon the path.
        /// </summary>
        private void FinishAddingPolyShape()
        {
            bool spline = addingSpline;
            CurveShape shape = spline ? (CurveShape)SPsplineShape : IPcurvesExShape;

            drawBox1.UserPointSelect -= UserAddPolyShapeVertex;
            drawBox1.ExitUserPointSelect();
            SkipTreeviewSelectedEvents = true;
            customTreeview1.RemoveTempSteeringPathNode();
            SkipTreeviewSelectedEvents = false;
            addingSpline = false;
            addingIPcurvesEx = false;
            InEditMode(false);

            drawBox1.SelectedShapes.Clear();
            drawBox1.Shapes.Remove(shape);

            List<PointF> grips = GripsToPoints(shape);
            string name = "";
            if (grips.Count > 1)
            {
                name = spline
                    ? vpSession.UpdateSteeringPathHCUSP(tempTreeviewNodeText, grips, SPsplineShape.Points, SPsplineShape.NominalInterval, 1.0d)
                    : vpSession.UpdateSteeringPathIPcurves(tempTreeviewNodeText, grips, IPcurvesExShape.ipRadii, IPcurvesExShape.Points, 1.0d);
            }
            SteeringPathBase sp = vpSession.GetSteeringPathByName(name);
            if (name.Length == 0 || sp == null)
            {
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                toolStripStatusLabel1.Text = "A steering path needs at least two points: nothing was added.";
                return;
            }

            RunAndShowNewSteeringPath(sp);
            SetModifiedState(true);
        }

        private void toolStripButtonAccept_Click(object sender, EventArgs e)
        {
            if (addingSpline || addingIPcurvesEx)
            {
                FinishAddingPolyShape();
            }
            else
            {
                CommitSteeringPathChanges();
            }
            InEditMode(false);
        }

        #endregion

        #region Grip editing

        /// <summary>
        /// A click on a path's shape selects its tree node. A spline or IP-curves path goes into
        /// edit mode: its grips can be dragged, inserted and deleted, and the grips and radii are
        /// kept so Esc can restore them.
        /// </summary>
        private void drawBox1_ShapeSelect(object sender, ShapeEventArgs e)
        {
            if (addingSpline || addingIPcurvesEx || measurePoints != null || e.Shape == null)
            {
                return;
            }

            CurveShape edited = IPcurvesExIsSelected ? (CurveShape)IPcurvesExShape : SplineIsSelected ? SPsplineShape : null;
            SteeringPathBase sp = e.Shape.Tag as SteeringPathBase;
            if (edited != null && (sp == null || sp == edited.Tag))
            {
                // A click on the envelope preview or on the edited path itself keeps the edit.
                ReselectShape(edited);
                return;
            }
            if (sp == null || sp.SteeringPathName == TempEnvelopePathName)
            {
                return;
            }
            if (edited != null || TurnAngleSelected || SegmentsSelected)
            {
                // Another path: the current edit is abandoned as Esc would.
                ExitEditMode();
            }

            if (customTreeview1.GetSelectedSteeringPathName() != sp.SteeringPathName)
            {
                SkipTreeviewSelectedEvents = true;
                customTreeview1.SetSelectedNode(sp.SteeringPathName);
                SkipTreeviewSelectedEvents = false;
            }

            CurveShape shape = null;
            if (sp is SteeringPathIPcurves)
            {
                IPcurvesExShape = ((SteeringPathIPcurves)sp).Shape;
                shape = IPcurvesExShape;
                savedipRadii = new DoubleCollection();
                if (IPcurvesExShape != null)
                {
                    foreach (double r in IPcurvesExShape.ipRadii)
                    {
                        savedipRadii.Add(r);
                    }
                }
                IPcurvesExIsSelected = shape != null;
            }
            else if (sp is SteeringPathHCUSP)
            {
                SPsplineShape = ((SteeringPathHCUSP)sp).Shape;
                shape = SPsplineShape;
                SplineIsSelected = shape != null;
            }
            else
            {
                TurnAngleSelected = sp is SteeringPathTurnAngle;
                SegmentsSelected = sp is SteeringPathSegments;
                toolStripStatusLabel1.Text = sp.GetCurrentVehiclePositionInfo();
                return;
            }
            if (shape == null)
            {
                return;
            }

            // Copies, because dragging moves the shape's own grips.
            savedGrips = shape.Grips.Select(g => new ShapeGrip(g.X, g.Y)).ToList();
            CreateTempSteeringPathForEnvelope(sp);
            ReselectShape(shape);
            InEditMode(true);
            toolStripStatusLabel1.Text = "Drag the grips. Right click a grip to insert or delete one, middle click for the envelope, "
                                       + "right click elsewhere or Accept to apply, Esc to cancel.";
        }

        /// <summary>
        /// Live feedback while a grip is dragged: the board has moved the shape's grip, so its
        /// line is recomputed and redrawn, and any envelope preview is dropped.
        /// </summary>
        private void drawBox1_SelectionPointUserMoving(object sender, SelectionPointEventArgs e)
        {
            CurveShape shape = IPcurvesExIsSelected ? (CurveShape)IPcurvesExShape : SplineIsSelected ? SPsplineShape : null;
            if (shape == null)
            {
                return;
            }
            shape.UpdatePoints();
            RemoveTempEnvelopeShapes();
            toolStripStatusLabel1.Text = String.Format("X:{0:0.00} Y:{1:0.00}", e.SelectionPoint.X, e.SelectionPoint.Y);
            drawBox1.Invalidate();
        }

        /// <summary>
        /// The grip menu opens only on a grip of the edited shape, which it remembers.
        /// </summary>
        private void contextMenuStrip_InsertGrip_Opening(object sender, CancelEventArgs e)
        {
            CurveShape shape = IPcurvesExIsSelected ? (CurveShape)IPcurvesExShape : SplineIsSelected ? SPsplineShape : null;
            InsertAt_GripIndex = shape == null ? -1 : shape.GripIndexAt(drawBox1.MouseLocation, GripPickPixels / drawBox1.Scale);
            if (InsertAt_GripIndex < 0)
            {
                e.Cancel = true;
                return;
            }
            deleteGrip_ToolStripMenuItem.Enabled = shape.Grips.Count > 2;
        }

        private void insertGrip_Before_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertBefore = true;
            InsertGripAtMenuIndex();
        }

        private void insertGrip_After_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertBefore = false;
            InsertGripAtMenuIndex();
        }

        /// <summary>
        /// Inserts a grip halfway to the neighbouring grip before (or after) the grip under the
        /// menu; at an end of the line it is placed half a leg beyond the end. A new IP gets the
        /// default radius.
        /// </summary>
        private void InsertGripAtMenuIndex()
        {
            CurveShape shape = IPcurvesExIsSelected ? (CurveShape)IPcurvesExShape : SplineIsSelected ? SPsplineShape : null;
            if (shape == null || InsertAt_GripIndex < 0 || InsertAt_GripIndex >= shape.Grips.Count || shape.Grips.Count < 2)
            {
                return;
            }
            int i = InsertAt_GripIndex;
            PointF at = shape.Grips[i].Location;
            int neighbour = InsertBefore ? i - 1 : i + 1;
            PointF point;
            if (neighbour >= 0 && neighbour < shape.Grips.Count)
            {
                PointF other = shape.Grips[neighbour].Location;
                point = new PointF((at.X + other.X) / 2, (at.Y + other.Y) / 2);
            }
            else
            {
                // Beyond an end: half the end leg again, in its direction.
                PointF inner = shape.Grips[InsertBefore ? i + 1 : i - 1].Location;
                point = new PointF(at.X + (at.X - inner.X) / 2, at.Y + (at.Y - inner.Y) / 2);
            }
            shape.InsertGrip(InsertBefore ? i : i + 1, point);
            AfterGripCountChange(shape);
        }

        private void deleteGrip_ToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            CurveShape shape = IPcurvesExIsSelected ? (CurveShape)IPcurvesExShape : SplineIsSelected ? SPsplineShape : null;
            if (shape == null || InsertAt_GripIndex < 0 || InsertAt_GripIndex >= shape.Grips.Count || shape.Grips.Count <= 2)
            {
                return;
            }
            shape.RemoveGrip(InsertAt_GripIndex);
            AfterGripCountChange(shape);
        }

        /// <summary>
        /// After a grip was inserted or deleted: new line, new handles, no envelope preview.
        /// </summary>
        private void AfterGripCountChange(CurveShape shape)
        {
            InsertAt_GripIndex = -1;
            shape.UpdatePoints();
            RemoveTempEnvelopeShapes();
            // The board makes the handles again from the shape's grips.
            drawBox1.SelectionPoints.Clear();
            ReselectShape(shape);
            toolStripStatusLabel1.Text = String.Format("{0} grips. Right click elsewhere or Accept to apply, Esc to cancel.", shape.Grips.Count);
        }

        /// <summary>
        /// Applies the edited grips (and radii) to the selected spline or IP-curves path through
        /// the session, runs and redraws it, and leaves edit mode. Does nothing when no such path
        /// is being edited.
        /// </summary>
        private void CommitSteeringPathChanges()
        {
            if (!IPcurvesExIsSelected && !SplineIsSelected)
            {
                return;
            }
            bool ipCurves = IPcurvesExIsSelected;
            CurveShape shape = ipCurves ? (CurveShape)IPcurvesExShape : SPsplineShape;
            SteeringPathBase sp = shape.Tag as SteeringPathBase;

            suppressBoardMenu = true;
            if (IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    suppressBoardMenu = false;
                });
            }
            IPcurvesExIsSelected = false;
            SplineIsSelected = false;
            savedGrips = null;
            savedipRadii = null;
            drawBox1.SelectedShapes.Clear();
            drawBox1.SelectionPoints.Clear();
            ClearTempEnvelope();

            string name = "";
            if (sp != null)
            {
                List<PointF> grips = GripsToPoints(shape);
                double interval = sp.EvenIntervalDistance > 0.0 ? sp.EvenIntervalDistance : 1.0d;
                name = ipCurves
                    ? vpSession.UpdateSteeringPathIPcurves(sp.SteeringPathName, grips, IPcurvesExShape.ipRadii, IPcurvesExShape.Points, interval)
                    : vpSession.UpdateSteeringPathHCUSP(sp.SteeringPathName, grips, SPsplineShape.Points, SPsplineShape.NominalInterval, interval);
            }
            if (name.Length == 0)
            {
                vpSession.DrawDetails(drawBox1, customTreeview1.SelectItemsToDraw());
                toolStripStatusLabel1.Text = "The changes could not be applied.";
                return;
            }
            ShowSteeringPathRun(sp, RunSteeringPath(sp));
            SetModifiedState(true);
        }

        /// <summary>
        /// Ends the envelope preview: its shapes leave the board and its steering path the
        /// session. A measure in progress ends too (Esc comes here through ExitEditMode).
        /// </summary>
        private void ClearTempEnvelope()
        {
            if (measurePoints != null)
            {
                EndMeasure();
            }
            RemoveTempEnvelopeShapes();
            if (tempSPforEnvelope != null)
            {
                vpSession.SessionSteeringPaths.Remove(tempSPforEnvelope);
                tempSPforEnvelope = null;
            }
        }

        /// <summary>
        /// Removes the envelope preview's shapes from the board; the preview's path stays for the
        /// next middle click while the edit goes on.
        /// </summary>
        private void RemoveTempEnvelopeShapes()
        {
            bool removed = false;
            for (int i = drawBox1.Shapes.Count - 1; i >= 0; i--)
            {
                if (drawBox1.Shapes[i].Name == TempEnvelopeShapeName)
                {
                    drawBox1.Shapes.RemoveAt(i);
                    removed = true;
                }
            }
            if (removed)
            {
                drawBox1.Invalidate();
            }
        }

        /// <summary>
        /// Draws the envelope (and its offset) of the named path, just run, as the preview on the
        /// board, over any earlier preview.
        /// </summary>
        private void GetSelectedEnvelopePolygons(string steeringPathName)
        {
            SteeringPathBase sp = vpSession.GetSteeringPathByName(steeringPathName);
            RemoveTempEnvelopeShapes();
            if (sp == null)
            {
                return;
            }
            ElementOptions colours = vpSession.SessionSettings.VPoptions.Element;
            int alpha = Math.Max(0, Math.Min(255, sp.OpacityForEnvelope * 255 / 100));
            AddTempEnvelopeShapes(sp.EnvelopeUnionOffsetPolygons, colours.EnvelopeOffsetColor, Color.FromArgb(alpha, colours.EnvelopeOffsetFillColor));
            AddTempEnvelopeShapes(sp.EnvelopeUnionPolygons, colours.EnvelopeColor, Color.FromArgb(alpha, colours.EnvelopeColor));
            drawBox1.Invalidate();
            toolStripStatusLabel1.Text = "Envelope preview of the edited path.";
        }

        private void AddTempEnvelopeShapes(List<List<CGpoint2D>> polygons, Color line, Color fill)
        {
            foreach (List<CGpoint2D> polygon in polygons)
            {
                PolygonShape shape = new PolygonShape(TempEnvelopeShapeName, line, fill);
                foreach (CGpoint2D pt in polygon)
                {
                    shape.AddGrip((float)pt.X, (float)pt.Y);
                }
                drawBox1.Shapes.Add(shape);
            }
        }

        /// <summary>
        /// A fresh "TempForEnvelope" path of the edited path's kind and vehicle settings, in the
        /// session, for the middle-click envelope preview (the session file leaves it out).
        /// </summary>
        private void CreateTempSteeringPathForEnvelope(SteeringPathBase sp)
        {
            SteeringPathBase old = vpSession.GetSteeringPathByName(TempEnvelopePathName);
            if (old != null)
            {
                vpSession.SessionSteeringPaths.Remove(old);
            }
            tempSPforEnvelope = sp is SteeringPathIPcurves
                ? (SteeringPathBase)new SteeringPathIPcurves(TempEnvelopePathName, 1.0d, vpSession)
                : new SteeringPathHCUSP(TempEnvelopePathName, vpSession);
            tempSPforEnvelope.VehicleName = sp.VehicleName;
            tempSPforEnvelope.CoeffFriction = sp.CoeffFriction;
            tempSPforEnvelope.SideOfPath = sp.SideOfPath;
            tempSPforEnvelope.VehicleAngle = sp.VehicleAngle;
            tempSPforEnvelope.SMALL_ResidualMoment = sp.SMALL_ResidualMoment;
            tempSPforEnvelope.EnvelopeOffset = sp.EnvelopeOffset;
            tempSPforEnvelope.OpacityForEnvelope = sp.OpacityForEnvelope;
            vpSession.SessionSteeringPaths.Add(tempSPforEnvelope);
        }

        /// <summary>
        /// Makes the shape the board's only selected shape, so its grips show and can be dragged.
        /// </summary>
        private void ReselectShape(Shape shape)
        {
            drawBox1.SelectedShapes.Clear();
            if (shape != null && drawBox1.Shapes.Contains(shape))
            {
                drawBox1.SelectedShapes.Add(shape);
            }
            drawBox1.Invalidate();
        }

        private static List<PointF> GripsToPoints(Shape shape)
        {
            return shape.Grips.Select(g => new PointF(g.X, g.Y)).ToList();
        }

        #endregion

        #region Board context menu

        /// <summary>
        /// The board menu stays closed while a shape is edited (right click commits there). The
        /// "Background Image" items show only with an image, with Hide or Show to suit.
        /// </summary>
        private void contextMenuStripDrawBox_Opening(object sender, CancelEventArgs e)
        {
            if (IPcurvesExIsSelected || SplineIsSelected || addingSpline || addingIPcurvesEx || measurePoints != null
                || contextMenuStrip_InsertGrip.Visible || suppressBoardMenu)
            {
                e.Cancel = true;
                return;
            }
            StatusStripReset();
            backgroundImageToolStripMenuItem.Visible = drawBox1.BackgroundImage != null;
            if (drawBox1.BackgroundImage != null)
            {
                contextMenuBackgroundVisibility.Text = drawBox1.BackgroundImage.Visible ? "Hide" : "Show";
            }
        }

        /// <summary>
        /// "Refresh drawing.": recalculates the selected path and redraws, as the Refresh button.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripButtonRefresh_Click(sender, e);
        }

        /// <summary>
        /// Picks two points on the board and shows the distance and bearing between them.
        /// </summary>
        private void measureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearSelections();
            measurePoints = new List<PointF>();
            drawBox1.UserPointSelect += MeasurePointSelect;
            drawBox1.BeginUserPointSelect();
            drawBox1.Focus();
            toolStripStatusLabel1.Text = "Measure: pick the first point (right click to cancel).";
        }

        private void MeasurePointSelect(object sender, PointEventArgs e)
        {
            if (measurePoints == null)
            {
                return;
            }
            measurePoints.Add(e.Point);
            if (measurePoints.Count < 2)
            {
                toolStripStatusLabel1.Text = "Measure: pick the second point (right click to cancel).";
                return;
            }

            PointF a = measurePoints[0];
            PointF b = measurePoints[1];
            EndMeasure();
            drawBox1.Shapes.Add(new LineShape("Measure", a, b, GetContrastYIQ(drawBox1.BackColor)));
            drawBox1.Invalidate();
            toolStripStatusLabel1.Text = MeasureText(a, b);
        }

        /// <summary>
        /// "Distance: d m  Bearing: DMS" from a to b (bearing clockwise from north).
        /// </summary>
        internal static string MeasureText(PointF a, PointF b)
        {
            double distance = Cmds.PointsDistance(a.X, a.Y, b.X, b.Y);
            double bearing = Cmds.PointsBearingRadians(a.X, a.Y, b.X, b.Y);
            return String.Format(CultureInfo.CurrentCulture, "Distance: {0:0.000} m  Bearing: {1}",
                                 distance, COGOConvert.Radians2DMS(bearing, COGOConstants.formatDMS.symbols, 0));
        }

        private void EndMeasure()
        {
            drawBox1.UserPointSelect -= MeasurePointSelect;
            drawBox1.ExitUserPointSelect();
            measurePoints = null;
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PrintDialog printDialog = new PrintDialog())
            {
                drawBox1.Print(printDialog);
            }
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            drawBox1.PrintPreview();
        }

        #endregion

        #region Background image

        /// <summary>
        /// Background > Image: asks for an image file and adds it behind the drawing.
        /// </summary>
        private void imageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff|All files|*.*";
            dialog.Title = "Background image";
            if (Directory.Exists(vpSession.SessionSettings.UserDataFolderSpec))
            {
                dialog.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
            }
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            AddBackgroundImage(dialog.FileName);
        }

        /// <summary>
        /// Puts an image file behind the drawing, centred on the view, and records it in the
        /// session with a "Background Image" node in the tree.
        /// </summary>
        private void AddBackgroundImage(string fileName)
        {
            if (!previewToolStripMenuItem.Checked)
            {
                previewToolStripMenuItem.PerformClick();
            }

            try
            {
                drawBox1.BackgroundImage = new GARDANIA.Win.Drawing.BackgroundImage(fileName);
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "The image could not be read:" + Environment.NewLine + x.Message, "VPath - background image",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            drawBox1.BackgroundImage.Location = drawBox1.CenterPoint;

            vpSession.SessionBackgroundImage = new SessionBackgroundImage();
            vpSession.SessionBackgroundImage.ImageFileSpec = fileName;
            vpSession.SessionBackgroundImage.Origin = new CGpoint2D(drawBox1.BackgroundImage.Location.X, drawBox1.BackgroundImage.Location.Y);
            vpSession.SessionBackgroundImage.ImageScale = drawBox1.BackgroundImage.RelativeScale;
            vpSession.SessionBackgroundImage.Visible = true;

            SkipTreeviewSelectedEvents = true;
            TreeNode node = GetBackgroundImageNode();
            if (node == null)
            {
                node = customTreeview1.Nodes.Add(CustomTreeview.BackgroundImageNodeText, CustomTreeview.BackgroundImageNodeText);
            }
            node.Checked = true;
            SkipTreeviewSelectedEvents = false;
            customTreeview1.SelectedNode = node;

            drawBox1.Invalidate();
            SetModifiedState(true);
            toolStripStatusLabel1.Text = "Background image: " + fileName;
        }

        private void setScaleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetBackgroundImageScale();
        }

        private void setScaleToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SetBackgroundImageScale();
        }

        /// <summary>
        /// Asks for the image scale (metres per image pixel) and applies it to the board's image
        /// and the session.
        /// </summary>
        private void SetBackgroundImageScale()
        {
            if (drawBox1.BackgroundImage == null || vpSession.SessionBackgroundImage == null)
            {
                return;
            }
            string text = PromptForValue("Background image scale", "World metres per image pixel:",
                                         drawBox1.BackgroundImage.RelativeScale.ToString(CultureInfo.CurrentCulture));
            if (text == null)
            {
                return;
            }
            ApplyBackgroundImageScale(text);
        }

        /// <summary>
        /// Applies the scale typed in the prompt to the board's image and the session.
        /// </summary>
        private void ApplyBackgroundImageScale(string text)
        {
            double scale;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out scale) || scale <= 0)
            {
                toolStripStatusLabel1.Text = "The scale must be a number greater than 0.";
                return;
            }
            drawBox1.BackgroundImage.RelativeScale = Convert.ToSingle(scale);
            vpSession.SessionBackgroundImage.ImageScale = scale;
            customPropertyGridSteeringPath.Refresh();
            drawBox1.Invalidate();
            SetModifiedState(true);
        }

        private void setPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BeginDragBackgroundImage();
        }

        private void setLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BeginDragBackgroundImage();
        }

        /// <summary>
        /// The next left drag on the board moves the image centre (drawBox1_MouseMove keeps the
        /// session's origin in step); the board ends the mode when the button is released.
        /// </summary>
        private void BeginDragBackgroundImage()
        {
            if (drawBox1.BackgroundImage == null || vpSession.SessionBackgroundImage == null)
            {
                return;
            }
            if (!drawBox1.BackgroundImage.Visible)
            {
                SetBackgroundImageVisible(true);
            }
            drawBox1.MouseMode = MouseMode.DragBackgroundImage;
            drawBox1.Focus();
            SetModifiedState(true);
            toolStripStatusLabel1.Text = "Drag the background image to its place with the left mouse button.";
        }

        private void contextMenuBackgroundVisibility_Click(object sender, EventArgs e)
        {
            if (drawBox1.BackgroundImage != null)
            {
                SetBackgroundImageVisible(!drawBox1.BackgroundImage.Visible);
                SetModifiedState(true);
            }
        }

        /// <summary>
        /// Shows or hides the image on the board, in the session and by its tree node's check.
        /// </summary>
        private void SetBackgroundImageVisible(bool visible)
        {
            drawBox1.BackgroundImage.Visible = visible;
            if (vpSession.SessionBackgroundImage != null)
            {
                vpSession.SessionBackgroundImage.Visible = visible;
            }
            TreeNode node = GetBackgroundImageNode();
            if (node != null)
            {
                SkipTreeviewSelectedEvents = true;
                node.Checked = visible;
                SkipTreeviewSelectedEvents = false;
            }
            drawBox1.Invalidate();
        }

        /// <summary>
        /// Removes the image from the board, the session and the tree.
        /// </summary>
        private void removeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            drawBox1.MouseMode = MouseMode.None;
            drawBox1.BackgroundImage = null;
            vpSession.SessionBackgroundImage = null;
            TreeNode node = GetBackgroundImageNode();
            if (node != null)
            {
                SkipTreeviewSelectedEvents = true;
                if (customTreeview1.SelectedNode == node)
                {
                    customTreeview1.SelectedNode = customTreeview1.Nodes[0];
                }
                node.Remove();
                SkipTreeviewSelectedEvents = false;
            }
            drawBox1.Invalidate();
            SetModifiedState(true);
        }

        private TreeNode GetBackgroundImageNode()
        {
            foreach (TreeNode node in customTreeview1.Nodes)
            {
                if (node.Text == CustomTreeview.BackgroundImageNodeText)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// A small modal box asking for one value; null when cancelled.
        /// </summary>
        private string PromptForValue(string title, string label, string value)
        {
            using (Form form = new Form())
            using (Label prompt = new Label())
            using (TextBox textBox = new TextBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 100);
                prompt.SetBounds(10, 10, 300, 20);
                prompt.Text = label;
                textBox.SetBounds(10, 34, 300, 24);
                textBox.Text = value;
                ok.SetBounds(150, 66, 75, 26);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                cancel.SetBounds(235, 66, 75, 26);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                form.Controls.AddRange(new Control[] { prompt, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(this) == DialogResult.OK ? textBox.Text : null;
            }
        }

        #endregion
    }
}
