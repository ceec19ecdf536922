using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// A message box with the owner, text, caption, buttons and icon.
    /// </summary>
    public static class FlexibleMessageBox
    {
        /// <summary>
        /// Shows the message and returns the button pressed.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }

    /// <summary>
    /// Saves and restores a form's bounds and state as text ("x,y,width,height,state").
    /// </summary>
    public static class WindowPlacement
    {
        /// <summary>
        /// Applies a placement from <see cref="GetPlacement"/> to the form with the handle; empty
        /// or unreadable text changes nothing. A minimised form is restored as normal.
        /// </summary>
        public static void SetPlacement(IntPtr windowHandle, string placement)
        {
            var form = Control.FromHandle(windowHandle) as Form;
            if (form == null || string.IsNullOrEmpty(placement))
                return;
            var parts = placement.Split(',');
            int x, y, width, height;
            FormWindowState state;
            if (parts.Length != 5 ||
                !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x) ||
                !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y) ||
                !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out width) ||
                !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out height) ||
                !Enum.TryParse(parts[4], out state) || width <= 0 || height <= 0)
                return;
            form.StartPosition = FormStartPosition.Manual;
            form.WindowState = FormWindowState.Normal;
            form.Bounds = new Rectangle(x, y, width, height);
            form.WindowState = state == FormWindowState.Minimized ? FormWindowState.Normal : state;
        }

        /// <summary>
        /// The normal bounds and the state of the form with the handle, or "" if there is none.
        /// </summary>
        public static string GetPlacement(IntPtr windowHandle)
        {
            var form = Control.FromHandle(windowHandle) as Form;
            if (form == null)
                return string.Empty;
            var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            return string.Join(",", bounds.X.ToString(CultureInfo.InvariantCulture), bounds.Y.ToString(CultureInfo.InvariantCulture),
                bounds.Width.ToString(CultureInfo.InvariantCulture), bounds.Height.ToString(CultureInfo.InvariantCulture), form.WindowState.ToString());
        }
    }
}

namespace GARDANIA.Monitors
{
    /// <summary>
    /// Keeps forms on the screens that exist now.
    /// </summary>
    public static class MonitorHelpers
    {
        /// <summary>
        /// The form's location if its title bar is on some screen, else the top left of the
        /// primary screen's working area.
        /// </summary>
        public static Point EnsureFormVisible(Form form)
        {
            var titleBar = new Rectangle(form.Left, form.Top, form.Width, SystemInformation.CaptionHeight + 8);
            if (Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(titleBar)))
                return form.Location;
            return Screen.PrimaryScreen.WorkingArea.Location;
        }
    }
}

namespace GARDANIA.DrawingExtensions
{
    /// <summary>
    /// Tree node helpers.
    /// </summary>
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// Would hide the node's check box; the managed TreeView has no per-node check box, so
        /// this leaves the node as it is.
        /// </summary>
        public static void HideCheckBox(this TreeNode node)
        {
        }
    }
}
