/*
 * Shows a small marquee progress window that awaits the session's 12d recalculation once shown and
 * then closes itself. Load restores the saved placement, shrinks the window to the bar and puts
 * the function name in the title; Shown sets processing for the length of the await. Closing while
 * processing asks the user to abort, retry or ignore the current 12d request and sends matching
 * socket messages. A close that goes ahead deletes the 12d work files when the settings ask for
 * it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GARDANIA.Interop12D;
using dbg = DebugUtils.Dbg;

namespace GARDANIA.VPath
{
    public partial class FormRecalc : Form
    {
        /// <summary>
        /// True only while Recalc12d is awaited; the closing handler uses it to tell a close during
        /// work from the form's own close afterwards.
        /// </summary>
        private bool processing;

        private Session vpSession;

        public Session VPsession
        {
            get { return vpSession; }
            set { vpSession = value; }
        }
        
        public FormRecalc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Abort leaves tryToShutdown true, so after cancelling and sending the process and finish
        /// clicks the form closes and cleans up. Retry and Ignore both cancel the close; Ignore
        /// also cancels the running task first.
        /// </summary>
        private void FormRecalc_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool tryToShutdown = true;

            if (processing)
            {
                StringBuilder msg = new StringBuilder("12d Model may have missed the last request message.....\n\n");
                msg.AppendLine("  Abort to exit TMRVPath.");
                msg.AppendLine("  Retry to attempt to process the current request message.");
                msg.AppendLine("  Ignore to cancel the current request message and continue.");

                DialogResult dlg = FlexibleMessageBox.Show (this,
                    msg.ToString(),
                    "TMRVPath",
                    MessageBoxButtons.AbortRetryIgnore,
                    MessageBoxIcon.Question);

                if (dlg == DialogResult.Abort)
                {
                    SocketHolder.Socket.CancellTaskIfRunning();
                    SocketHolder.Socket.SendProcessClick();
                    SocketHolder.Socket.SendFinishClick();
                }
                else if (dlg == DialogResult.Retry)
                {
                    tryToShutdown = false;
                    e.Cancel = true;
                    SocketHolder.Socket.SendProcessClick();
                }
                else if (dlg == DialogResult.Ignore)
                {
                    tryToShutdown = false;
                    e.Cancel = true;
                    SocketHolder.Socket.CancellTaskIfRunning();
                    SocketHolder.Socket.SendProcessClick();
                }
            }

            if (tryToShutdown)
            {
                // shutdown
                if (vpSession.IsIn12d && vpSession.SessionSettings.DeleteWorkFiles12d)
                {
                    // Files are deleted only when the session is in 12d, the setting is on and the
                    // folder exists.
                    if (Directory.Exists(vpSession.SessionSettings.VpathFolder12d))
                    {
                        DirectoryInfo directory = new DirectoryInfo(vpSession.SessionSettings.VpathFolder12d);

                        DeleteWorkFiles (directory);
                    }
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Deletes only the files directly in dir, not those in subfolders; a file that cannot be
        /// deleted is skipped and makes the result false.
        /// </summary>
        internal static bool DeleteWorkFiles(DirectoryInfo dir)
        {
            bool AllFilesDeleted = true;

            foreach (FileInfo file in dir.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                    AllFilesDeleted = false;
                    continue;
                }
            }

            return AllFilesDeleted;
        }

        private async void FormRecalc_Shown(object sender, EventArgs e)
        {
            this.processing = true;

            await vpSession.Recalc12d();

            // processing is cleared before Close so the closing handler goes straight to shutdown
            // with no prompt.
            this.processing = false;

            this.Close();
        }

        private void FormRecalc_Load(object sender, EventArgs e)
        {
            WindowPlacement.SetPlacement(this.Handle, Properties.Settings.Default.WindowPlacement12D);

            CollapseMe("");

            progressBar1.Visible = true;
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.MarqueeAnimationSpeed = 20;

            vpSession.Set12dMappingFileSpec();

            this.Text = "Function: " + VPsession.FunctionNameToLoadOnStart;
        }

        private void CollapseMe(String message)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MinimumSize = new System.Drawing.Size(0, 0);
            // The client height equals the bar's height, so only the progress bar shows.
            this.ClientSize = new System.Drawing.Size(320, this.progressBar1.Height);
        }
    }
}
