using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The program's entry point.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Starts VPath: <c>GARDANIAVPath.exe [file.vpsession]</c>. The vehicle files load while
        /// the splash form shows, then the arguments are applied to the new session and the main
        /// form runs.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Numbers in the session, vehicle and steering input files are read and written with
            // "." decimals whatever the user's culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Session session;
            using (FormSplash splash = new FormSplash())
            {
                splash.StartPosition = FormStartPosition.CenterScreen;
                splash.Show();
                splash.Refresh();

                session = new Session();

                splash.Close();
            }

            ParseArguments(args, session);

            // A 12d recalc start runs FormRecalc instead of FormMain.
            if (session.IsIn12d && session.SessionSettings.ApplicationMode == EnumApplicationMode.interop12dRECALC)
                Application.Run(new FormRecalc { VPsession = session });
            else
                Application.Run(new FormMain { VPsession = session });
        }

        /// <summary>
        /// Applies the command line to the session. Standalone, the only argument is an optional
        /// session file, which FormMain loads when it is first shown. Arguments that name no
        /// existing .vpsession file are ignored.
        /// </summary>
        internal static void ParseArguments(string[] args, Session session)
        {
            // A start from 12d is read first, then the standalone form.
            // 12d starts VPath as: GARDANIAVPath.exe -12d new|edit|recalc "<12d project folder>" ["<function name>"]
            // The project names the 12d project; VPath's work folder is its "VPath" subfolder, and
            // the macro folder is the project folder.
            if (args.Length >= 3 && String.Equals(args[0], "-12d", StringComparison.OrdinalIgnoreCase))
            {
                SessionSettings settings = session.SessionSettings;
                string mode = args[1].ToLowerInvariant();
                settings.ApplicationMode = mode == "recalc" ? EnumApplicationMode.interop12dRECALC
                                         : mode == "edit" ? EnumApplicationMode.interop12dEDIT
                                         : EnumApplicationMode.interop12dNEW;
                settings.ProjectFolder12d = Path.GetFullPath(args[2]).TrimEnd(Path.DirectorySeparatorChar);
                settings.DotProjectFolder12d = settings.ProjectFolder12d;
                settings.ProjectName12d = Path.GetFileName(settings.ProjectFolder12d);
                settings.MacroFolder12d = settings.ProjectFolder12d;
                settings.VpathFolder12d = Path.Combine(settings.ProjectFolder12d, "VPath");
                Directory.CreateDirectory(settings.VpathFolder12d);
                session.IsIn12d = true;
                session.FunctionNameToLoadOnStart = args.Length > 3 ? args[3] : "";
                GARDANIA.Interop12D.SocketHolder.Connect(settings.ProjectFolder12d, settings.MacroFolder12d, settings.VpathFolder12d);
                session.Set12dMappingFileSpec();
                return;
            }

            if (args.Length > 0
                && String.Equals(Path.GetExtension(args[0]), ".vpsession", StringComparison.OrdinalIgnoreCase)
                && File.Exists(args[0]))
            {
                session.FileSpecToLoadOnStart = Path.GetFullPath(args[0]);
            }
        }
    }
}
