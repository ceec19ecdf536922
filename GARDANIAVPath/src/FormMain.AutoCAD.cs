using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GARDANIA.AutoCAD;
using GARDANIA.AutoCAD.ObjectClasses;
using GARDANIA.Geometry;

namespace GARDANIA.VPath
{
    public partial class FormMain
    {
        #region AutoCAD options and menu handlers

        /// <summary>
        /// Shows the AutoCAD items when AutoCAD is running and hides them all when it is not. New
        /// from AutoCAD, the background items and the toolbar button follow the connection alone;
        /// the tree items follow the selected path: Replace for an IP-curve path, Refetch and Update
        /// for one made from a polyline, Export and Erase for a path that has been run.
        /// </summary>
        private void CheckAutoCADRunningSetOptions()
        {
            string msg;
            bool connected = ConnectToAutoCAD.CheckConnected(out msg);
            ConnectToAutoCAD.Cleanup();

            SteeringPathBase sp = connected ? GetSelectedSteeringPath() : null;
            SteeringPathIPcurves ipPath = sp as SteeringPathIPcurves;
            bool fromPolyline = ipPath != null && !string.IsNullOrEmpty(ipPath.AutoCADHandle);
            bool hasRun = sp != null && sp.VPathHasBeenRun;

            SetAutoCADOptions(PathFromACAD: connected, RefetchFromACAD: fromPolyline, ReplaceFromACAD: ipPath != null,
                UpdateToACAD: fromPolyline, EraseFromACAD: hasRun, ToACADButton: connected, ExportToACAD: hasRun);
            elementsFromAutoCADRegionToolStripMenuItem.Visible = connected;
            elementsFromAutoCADPickToolStripMenuItem.Visible = connected;
        }

        private void directionOfPolylineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewFromAutoCAD(false);
        }

        private void reverseOfPolylineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewFromAutoCAD(true);
        }

        private void replaceDirectionOfPolylineToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ReplaceFromAutoCAD(false);
        }

        private void replaceReverseOfPolylineToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ReplaceFromAutoCAD(true);
        }

        /// <summary>
        /// Reads the selected IP-curve path's polyline again (by its handle) in the direction the
        /// path already runs, then reruns and redraws the path.
        /// </summary>
        private void refetchACADPolylineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string details = Indenting.OpenBlock("FormMain.RefetchFromAutoCAD");
            int errorLevel = 0;

            if (GetSelectedSteeringPath() is SteeringPathIPcurves sp && !string.IsNullOrEmpty(sp.AutoCADHandle))
            {
                string msg;
                TMRACADPolyline pl = GetFromAutoCAD.GetPolylineByHandleDynamic(sp.AutoCADHandle, out msg);
                details += msg;
                if (pl != null)
                {
                    string messages;
                    if (sp.FromAutoCADPolyline(pl, out messages, Reverse: IsReverseOfPolyline(sp, pl)))
                    {
                        ShowSteeringPathRun(sp, RunSteeringPath(sp));
                        SetModifiedState(true);
                    }
                    else
                    {
                        details += messages;
                        errorLevel++;
                    }
                }
                else
                    errorLevel++;
            }

            details += Indenting.CloseBlock();
            if (errorLevel > 0)
                StatusStripSetError("RefetchFromAutoCAD", details);

            ConnectToAutoCAD.Cleanup();
        }

        /// <summary>
        /// Writes the selected IP-curve path's IPs and radii back over its AutoCAD polyline: tangent
        /// points with a bulge for each curve, in the polyline's own direction.
        /// </summary>
        private void updateAutoCADPolylineFromPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string details = Indenting.OpenBlock("FormMain.UpdateAutoCADPolyline");
            int errorLevel = 0;

            if (GetSelectedSteeringPath() is SteeringPathIPcurves sp && !string.IsNullOrEmpty(sp.AutoCADHandle))
            {
                double tx, ty;
                GetACADTranslation(sp, out tx, out ty);
                List<Point2D> ips = sp.IPPoints.Select(p => new Point2D(p.X + tx, p.Y + ty)).ToList();
                List<Point2D> pts;
                List<double> bulges;
                PolylineFromIPs(ips, sp.IPRadii.ToList(), out pts, out bulges);

                string msg;
                TMRACADPolyline pl = GetFromAutoCAD.GetPolylineByHandleDynamic(sp.AutoCADHandle, out msg);
                details += msg;
                if (pl != null && IsReverseOfPolyline(sp, pl))
                    ReversePolyline(pts, bulges);

                if (pl != null && SendToAutoCAD.UpdatePolyline(sp.AutoCADHandle, pts, bulges, false, out msg))
                    toolStripStatusLabel1.Text = "AutoCAD polyline " + sp.AutoCADHandle + " updated from " + sp.SteeringPathName + ".";
                else
                {
                    details += msg;
                    errorLevel++;
                }
            }

            details += Indenting.CloseBlock();
            if (errorLevel > 0)
                StatusStripSetError("UpdateAutoCADPolyline", details);

            ConnectToAutoCAD.Cleanup();
        }

        private void exportPathToAutoCADToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportPathToAutoCAD();
        }

        private void toolStripButtonACAD_Click(object sender, EventArgs e)
        {
            ExportPathToAutoCAD();
        }

        /// <summary>
        /// Erases the selected path's swept path objects (everything on the layers its export uses)
        /// from the AutoCAD drawing.
        /// </summary>
        private void eraseInAutoCADToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                toolStripStatusLabel1.Text = "Select a steering path that has been run.";
                return;
            }
            string msg;
            if (ConnectToAutoCAD.CheckConnected(out msg))
            {
                int n = SendToAutoCAD.EraseLayers(GetACADObjects(sp).Select(o => o.Layer).Distinct(), out msg);
                toolStripStatusLabel1.Text = n + " object(s) of " + sp.SteeringPathName + " erased in AutoCAD.";
            }
            else
                StatusStripSetError("EraseInAutoCAD", msg);

            ConnectToAutoCAD.Cleanup();
        }

        private void elementsFromAutoCADRegionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BackgroundFromAutoCAD(true);
        }

        private void elementsFromAutoCADPickToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BackgroundFromAutoCAD(false);
        }

        /// <summary>
        /// Writes the selected run path's objects (vehicle outlines, axles, tyres, point strings,
        /// envelope) to a DXF file the user names. AutoCAD is not needed.
        /// </summary>
        private void toolStripButtonACADDXF_Click(object sender, EventArgs e)
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                toolStripStatusLabel1.Text = "Select a steering path that has been run.";
                return;
            }
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Export steering path to DXF";
                dlg.Filter = "DXF file|*.dxf";
                dlg.InitialDirectory = vpSession.SessionSettings.UserDataFolderSpec;
                dlg.FileName = sp.SteeringPathName + ".dxf";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    DxfWriter.Write(dlg.FileName, GetACADObjects(sp));
                    toolStripStatusLabel1.Text = "DXF written: " + dlg.FileName;
                }
                catch (Exception ex)
                {
                    StatusStripSetError("ExportDXF", ex.Message);
                }
            }
        }

        #endregion

        #region AutoCAD helpers

        /// <summary>
        /// The offset from a path's coordinates to drawing (world) coordinates. HCUSP and IP-curve
        /// paths hold board coordinates (world less the session translation); the others hold world
        /// coordinates (as SetCentrePointForDrawing treats them).
        /// </summary>
        private void GetACADTranslation(SteeringPathBase sp, out double tx, out double ty)
        {
            bool boardCoordinates = sp is SteeringPathHCUSP || sp is SteeringPathIPcurves;
            tx = boardCoordinates ? vpSession.SessionSettings.TranslateDistanceX : 0.0;
            ty = boardCoordinates ? vpSession.SessionSettings.TranslateDistanceY : 0.0;
        }

        /// <summary>
        /// The run path's drawing objects in world coordinates.
        /// </summary>
        private List<TMRACADObject> GetACADObjects(SteeringPathBase sp)
        {
            double tx, ty;
            GetACADTranslation(sp, out tx, out ty);
            return sp.GetDXFObjects(tx, ty);
        }

        /// <summary>
        /// Sends the selected run path's objects to AutoCAD, first erasing an earlier export of the
        /// same path (the objects on its layers).
        /// </summary>
        private void ExportPathToAutoCAD()
        {
            SteeringPathBase sp = GetSelectedSteeringPath();
            if (sp == null || !sp.VPathHasBeenRun)
            {
                toolStripStatusLabel1.Text = "Select a steering path that has been run.";
                return;
            }
            string msg;
            if (ConnectToAutoCAD.CheckConnected(out msg))
            {
                List<TMRACADObject> objects = GetACADObjects(sp);
                SendToAutoCAD.EraseLayers(objects.Select(o => o.Layer).Distinct(), out msg);
                int n = SendToAutoCAD.SendObjects(objects, out msg);
                toolStripStatusLabel1.Text = n + " object(s) of " + sp.SteeringPathName + " sent to AutoCAD.";
            }
            else
                StatusStripSetError("ExportToAutoCAD", msg);

            ConnectToAutoCAD.Cleanup();
        }

        /// <summary>
        /// Adds polylines picked in AutoCAD (or windowed, when region is true) to the background
        /// strings, arcs as chords of at most 5°.
        /// </summary>
        private void BackgroundFromAutoCAD(bool region)
        {
            string msg;
            if (ConnectToAutoCAD.CheckConnected(out msg))
            {
                this.Hide();
                List<TMRACADPolyline> polylines = region ? GetFromAutoCAD.SelectPolylinesInRegion(out msg)
                                                         : GetFromAutoCAD.SelectPolylines(out msg);
                base.Show();

                foreach (TMRACADPolyline pl in polylines)
                {
                    InputString s = new InputString(pl.Layer + " " + pl.Handle);
                    s.Colour = vpSession.SessionSettings.BackgroundStringColor;
                    s.Points.AddRange(PolylineToPoints(pl.Points, pl.Bulges, pl.Closed));
                    vpSession.BackGroundStrings.Add(s);
                }
                if (polylines.Count > 0)
                {
                    SkipTreeviewSelectedEvents = true;
                    customTreeview1.AddBackgroundStringsNode();
                    customTreeview1.SetSelectedNode(CustomTreeview.BackgroundStringsNodeText);
                    UpdateBackground();
                }
                else
                    toolStripStatusLabel1.Text = "No elements were selected in AutoCAD.";
            }
            else
                StatusStripSetError("BackgroundFromAutoCAD", msg);

            ConnectToAutoCAD.Cleanup();
        }

        /// <summary>
        /// True when the path starts at the polyline's far end, i.e. it was made from the reverse
        /// of the polyline.
        /// </summary>
        private bool IsReverseOfPolyline(SteeringPathIPcurves sp, TMRACADPolyline pl)
        {
            if (sp.IPPoints.Count == 0 || pl.Points.Count < 2)
                return false;
            double tx, ty;
            GetACADTranslation(sp, out tx, out ty);
            double x = sp.IPPoints[0].X + tx, y = sp.IPPoints[0].Y + ty;
            Point2D first = pl.Points[0], last = pl.Points[pl.Points.Count - 1];
            return Math.Pow(last.X - x, 2) + Math.Pow(last.Y - y, 2) < Math.Pow(first.X - x, 2) + Math.Pow(first.Y - y, 2);
        }

        /// <summary>
        /// A polyline for an IP alignment: the first IP, the tangent points of each interior IP
        /// whose radius is above zero (the first carrying the arc's bulge, tan(deflection / 4),
        /// positive for a left turn), or the IP itself, and the last IP. Radii pair with the IPs by
        /// index; the end IPs' radii are not used.
        /// </summary>
        internal static void PolylineFromIPs(List<Point2D> ips, IList<double> radii, out List<Point2D> pts, out List<double> bulges)
        {
            pts = new List<Point2D>();
            bulges = new List<double>();
            for (int i = 0; i < ips.Count; i++)
            {
                double r = i > 0 && i < ips.Count - 1 && i < radii.Count ? radii[i] : 0.0;
                if (r <= 0.0)
                {
                    pts.Add(ips[i]);
                    bulges.Add(0.0);
                    continue;
                }
                double ax = ips[i].X - ips[i - 1].X, ay = ips[i].Y - ips[i - 1].Y;
                double bx = ips[i + 1].X - ips[i].X, by = ips[i + 1].Y - ips[i].Y;
                double la = Math.Sqrt(ax * ax + ay * ay), lb = Math.Sqrt(bx * bx + by * by);
                double deflection = Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
                double t = r * Math.Tan(Math.Abs(deflection) / 2.0);
                pts.Add(new Point2D(ips[i].X - ax / la * t, ips[i].Y - ay / la * t));
                bulges.Add(Math.Tan(deflection / 4.0));
                pts.Add(new Point2D(ips[i].X + bx / lb * t, ips[i].Y + by / lb * t));
                bulges.Add(0.0);
            }
        }

        /// <summary>
        /// Reverses an open polyline in place: vertices in reverse order, each segment's bulge
        /// moving to its new start vertex with its sign changed.
        /// </summary>
        private static void ReversePolyline(List<Point2D> pts, List<double> bulges)
        {
            int n = pts.Count;
            List<double> reversed = Enumerable.Range(0, n).Select(k => k < n - 1 ? -bulges[n - 2 - k] : 0.0).ToList();
            pts.Reverse();
            bulges.Clear();
            bulges.AddRange(reversed);
        }

        /// <summary>
        /// The points along a polyline with bulges: arcs become chords of at most 5°; a closed
        /// polyline ends back at its first vertex.
        /// </summary>
        internal static List<CGpoint2D> PolylineToPoints(List<Point2D> vertices, List<double> bulges, bool closed)
        {
            var result = new List<CGpoint2D>();
            int segments = closed ? vertices.Count : vertices.Count - 1;
            if (vertices.Count > 0)
                result.Add(new CGpoint2D(vertices[0].X, vertices[0].Y));
            for (int i = 0; i < segments; i++)
            {
                Point2D a = vertices[i], b = vertices[(i + 1) % vertices.Count];
                double bulge = bulges != null && i < bulges.Count ? bulges[i] : 0.0;
                if (bulge != 0.0)
                {
                    // Included angle 4·atan(bulge); the centre lies left of the chord for a positive bulge.
                    double theta = 4.0 * Math.Atan(bulge);
                    double dx = b.X - a.X, dy = b.Y - a.Y;
                    double h = 0.5 / Math.Tan(theta / 2.0);
                    double cx = (a.X + b.X) / 2.0 - dy * h, cy = (a.Y + b.Y) / 2.0 + dx * h;
                    double radius = Math.Sqrt((a.X - cx) * (a.X - cx) + (a.Y - cy) * (a.Y - cy));
                    double start = Math.Atan2(a.Y - cy, a.X - cx);
                    int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(theta) / (Math.PI / 36.0)));
                    for (int k = 1; k < steps; k++)
                    {
                        double angle = start + theta * k / steps;
                        result.Add(new CGpoint2D(cx + radius * Math.Cos(angle), cy + radius * Math.Sin(angle)));
                    }
                }
                result.Add(new CGpoint2D(b.X, b.Y));
            }
            return result;
        }

        #endregion
    }
}
