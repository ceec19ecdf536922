using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using GARDANIA.Interop12D;

namespace GARDANIA.VPath
{
    public partial class Session
    {
        #region 12d Model

        /// <summary>
        /// Name of the default mapping file written in the VPath work folder.
        /// </summary>
        internal const string DefaultMappingFileName12d = "VPath.mapping";

        /// <summary>
        /// Sets the mapping file used when 12d imports VPath models: the user's mapping file when it
        /// exists, otherwise a default one written in the VPath work folder (the user data folder
        /// when there is no work folder). The steering paths take the same file.
        /// </summary>
        public void Set12dMappingFileSpec()
        {
            string userFileSpec = SessionSettings.UserVPathMappingFileSpec;
            if (!string.IsNullOrEmpty(userFileSpec) && File.Exists(userFileSpec))
            {
                SessionSettings.MappingFileSpec = userFileSpec;
            }
            else
            {
                string folder = string.IsNullOrEmpty(SessionSettings.VpathFolder12d) ? SessionSettings.UserDataFolderSpec : SessionSettings.VpathFolder12d;
                Directory.CreateDirectory(folder);
                string fileSpec = Path.Combine(folder, DefaultMappingFileName12d);
                File.WriteAllText(fileSpec, DefaultMappingFile12d());
                SessionSettings.MappingFileSpec = fileSpec;
            }

            foreach (SteeringPathBase sp in SessionSteeringPaths)
                sp.MappingFileSpec = SessionSettings.MappingFileSpec;
        }

        /// <summary>
        /// Recalculates the 12d function named at start: loads it, fetches its 12d string again,
        /// reruns the swept path and sends the new model (and function) back to 12d. Errors go to
        /// VPath4-Errors-Recalc12d.txt in the user folder.
        /// </summary>
        public async Task Recalc12d()
        {
            string errors;
            try
            {
                SteeringPath12D sp = await LoadFunction12d(FunctionNameToLoadOnStart);
                SessionSteeringPaths.Add(sp);
                errors = await Fetch12dString(sp);
                if (errors.Length == 0) errors = RunVPathCore(sp);
                if (errors.Length == 0) errors = await Send12dSteeringPath(sp);
            }
            catch (Exception x)
            {
                errors = x.Message;
            }

            if (errors.Length > 0)
                ExceptionOutput.WriteMessageToFile("Recalc12d " + FunctionNameToLoadOnStart + ": " + errors, Path.Combine(Globals.UserPath, "VPath4-Errors-Recalc12d.txt"));
        }

        /// <summary>
        /// A steering path from the data of a 12d function that VPath created (its PropertiesToXML).
        /// </summary>
        internal async Task<SteeringPath12D> LoadFunction12d(string functionName)
        {
            string data = await SocketHolder.Socket.GetFunctionAsync(functionName);
            if (data == null)
                throw new InvalidOperationException("There is no 12d function " + functionName + ".");

            SteeringPath12D sp = new SteeringPath12D(GetSteeringPathName(functionName), this);
            sp.PropertiesFromXML(XElement.Parse(data));
            sp.MappingFileSpec = SessionSettings.MappingFileSpec;
            return sp;
        }

        /// <summary>
        /// Fetches the path's 12d string again (model, name and string UID as picked) and takes its
        /// points. Returns "" or why it could not.
        /// </summary>
        internal async Task<string> Fetch12dString(SteeringPath12D sp)
        {
            String12d s = await SocketHolder.Socket.GetStringAsync(sp.SelectedStringModel12d, sp.SelectedName12d, sp.SelectedStringUID12d);
            if (s == null)
                return string.Format("The 12d string {0}->{1} was not found.", sp.SelectedStringModel12d, sp.SelectedName12d);

            s.PickDirection = sp.SelectedStringPickDir12d;
            s.ViewName = sp.SelectedViewName;
            Apply12dString(sp, s);
            return "";
        }

        /// <summary>
        /// Makes a 12d string the path's steering path: its identity, and its points in the picked
        /// direction. The first point sets the drawing translation when none is set.
        /// </summary>
        internal void Apply12dString(SteeringPath12D sp, String12d s)
        {
            List<CGpoint2D> points = s.Points.Select(p => new CGpoint2D(p.X, p.Y)).ToList();
            if (points.Count < 2)
                throw new InvalidOperationException(string.Format("The 12d string {0}->{1} has fewer than two points.", s.Model, s.Name));
            if (s.PickDirection < 0) points.Reverse();

            sp.SelectedStringModel12d = s.Model;
            sp.SelectedModelUID12d = s.ModelUID;
            sp.SelectedStringUID12d = s.StringUID;
            sp.SelectedStringType12d = s.Type;
            sp.SelectedStringPickDir12d = s.PickDirection;
            sp.SelectedViewName = s.ViewName;
            sp.SelectedName12d = s.Name;
            sp.LastSelectedName12d = s.Name;
            SessionSettings.ViewName12d = s.ViewName;

            if (Math.Abs(SessionSettings.TranslateDistanceX) < 0.001 && Math.Abs(SessionSettings.TranslateDistanceY) < 0.001)
            {
                SessionSettings.TranslateDistanceX = (int)points[0].X;
                SessionSettings.TranslateDistanceY = (int)points[0].Y;
            }

            sp.VPathHasBeenRun = false;
            sp.SteeringPathPoints12D = points;
            sp.BuildExportModelNameHintList();
        }

        /// <summary>
        /// Writes the run path's swept path model to the VPath work folder and has 12d import it
        /// with the mapping file (Overwrite or Add); with "Create 12d Function" also creates the 12d
        /// function holding the path. Returns "" or the error.
        /// </summary>
        internal async Task<string> Send12dSteeringPath(SteeringPathBase sp)
        {
            if (!sp.VPathHasBeenRun)
                return "The steering path " + sp.SteeringPathName + " has not been run.";
            if (string.IsNullOrEmpty(sp.ExportModelName))
                return "Must have an Export Model Name.";

            string folder = string.IsNullOrEmpty(SessionSettings.VpathFolder12d) ? SessionSettings.UserDataFolderSpec : SessionSettings.VpathFolder12d;
            Directory.CreateDirectory(folder);
            string fileSpec = Path.Combine(folder, sp.Clean12dName(sp.ExportModelName) + ".12da");
            sp.Export12d(fileSpec);

            if (string.IsNullOrEmpty(SessionSettings.MappingFileSpec))
                Set12dMappingFileSpec();
            string mappingFileSpec = string.IsNullOrEmpty(sp.MappingFileSpec) ? SessionSettings.MappingFileSpec : sp.MappingFileSpec;

            string errors = await SocketHolder.Socket.ImportModelAsync(fileSpec, mappingFileSpec, sp.OverwriteOrAdd == Enum12dImportOption.Overwrite);

            SteeringPath12D sp12d = sp as SteeringPath12D;
            if (errors.Length == 0 && sp12d != null && sp12d.Create12dFunction)
                errors = await SocketHolder.Socket.CreateFunctionAsync(sp12d.FunctionName12D, sp12d.PropertiesToXML().ToString());

            return errors;
        }

        /// <summary>
        /// The default mapping file: a line per string VPath writes to 12d (name, colour).
        /// </summary>
        private static string DefaultMappingFile12d()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// VPath mapping file for 12d Model: string name, colour");
            sb.AppendLine("VPT Envelope Offset, magenta");
            sb.AppendLine("VPT Envelope, dark_green");
            sb.AppendLine("VPT AL1, yellow");
            sb.AppendLine("VPT AR1, yellow");
            sb.AppendLine("VPT UNit Outline, red");
            sb.AppendLine("VPT Pivot Point, red");
            sb.AppendLine("VPT Tow Connection, red");
            sb.AppendLine("VPT FrontAxle, red");
            sb.AppendLine("VPT Rear Axle, red");
            sb.AppendLine("VPT Left Tyre, red");
            sb.AppendLine("VPT Right Tyre, red");
            sb.AppendLine("VPT Steering Path, green");
            return sb.ToString();
        }

        #endregion
    }
}
