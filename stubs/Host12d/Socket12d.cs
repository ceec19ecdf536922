// STAND-IN for 12d Model, a CAD host that cannot run here.
// VPath talks to 12d through a link (SocketHolder.Socket). This stand-in answers the link's requests
// by playing 12d from the 12d project folder given at connection (SessionSettings.ProjectFolder12d):
//  - every *.12da file there is a model, its `super` strings are its strings (Model12d.cs);
//  - a pick answers with one of those strings (a point pick with their vertices), chosen without any
//    window by the environment variable VPATH_12D_PICK = "model->string name" (several separated by
//    ';' for a multi-pick; a leading '-' means picked against the string's direction; just "model"
//    for a model pick; "*" = the user cancelled); when it is not set a pick answers with the first
//    string of the first model (file names in ordinal order; a multi-pick with all its strings);
//  - a region answers with every string, or, when VPATH_12D_REGION = "xmin ymin xmax ymax" is set,
//    the strings with a vertex inside that box;
//  - a model VPath sends is written there as "<model name>.12da" (Overwrite replaces the file, Add
//    appends the strings); a function VPath creates is written there as "<function name>.12dfunction"
//    and read back by name;
//  - when the macro config "VPath12d.config" in the macro folder has an uncommented "debug_print"
//    line, each request is printed to the console (12d's output window).
// No request ever waits for a user, so SendProcessClick, SendFinishClick and CancellTaskIfRunning
// only track the link's state.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GARDANIA.Interop12D
{
    /// <summary>
    /// Holds the one link to 12d Model for the program.
    /// </summary>
    public static class SocketHolder
    {
        /// <summary>The link; not connected until <see cref="Connect"/> is called.</summary>
        public static Socket12d Socket { get; private set; } = new Socket12d(null, null);

        /// <summary>
        /// Connects the link to the 12d project, its macro folder and VPath's work folder (the
        /// stand-in exchanges no files through the work folder).
        /// </summary>
        public static void Connect(string projectFolder12d, string macroFolder12d, string workFolder)
        {
            Socket = new Socket12d(projectFolder12d, macroFolder12d);
        }
    }

    /// <summary>
    /// The link to a 12d Model macro panel (stand-in: a 12d project folder of .12da files).
    /// </summary>
    public class Socket12d
    {
        /// <summary>Environment variable naming the string(s) or model a pick answers with.</summary>
        private const string PickVariable = "VPATH_12D_PICK";

        /// <summary>Environment variable holding the region box "xmin ymin xmax ymax".</summary>
        private const string RegionVariable = "VPATH_12D_REGION";

        /// <summary>The 12d project folder.</summary>
        private readonly string projectFolder;

        /// <summary>The 12d macro folder.</summary>
        private readonly string macroFolder;

        private CancellationTokenSource running;
        private bool finished;

        internal Socket12d(string projectFolder, string macroFolder)
        {
            this.projectFolder = projectFolder;
            this.macroFolder = macroFolder;
        }

        /// <summary>True while 12d answers requests.</summary>
        private bool IsConnected
        {
            get { return !finished && !string.IsNullOrEmpty(projectFolder) && Directory.Exists(projectFolder); }
        }

        /// <summary>Clicks Process on the macro panel: 12d processes the current request.</summary>
        public void SendProcessClick()
        {
            Print("process");
        }

        /// <summary>Clicks Finish on the macro panel: the macro ends and the link closes.</summary>
        public void SendFinishClick()
        {
            Print("finish");
            finished = true;
        }

        /// <summary>Cancels the request VPath is waiting on, if any.</summary>
        public void CancellTaskIfRunning()
        {
            if (running != null) running.Cancel();
        }

        /// <summary>The user picks one string; null when the pick is cancelled.</summary>
        public Task<String12d> PickStringAsync()
        {
            return Run("pick string", () => Picks().FirstOrDefault());
        }

        /// <summary>The user picks strings; empty when the pick is cancelled.</summary>
        public Task<List<String12d>> PickStringsAsync()
        {
            return Run("pick strings", () => Picks(true));
        }

        /// <summary>The points the user picks (stand-in: the vertices of the picked strings).</summary>
        public Task<List<CGpoint2D>> PickPointsAsync()
        {
            return Run("pick points", () => Picks(true).SelectMany(s => s.Points).ToList());
        }

        /// <summary>The strings in a region the user selects.</summary>
        public Task<List<String12d>> GetRegionStringsAsync()
        {
            return Run("region strings", () =>
            {
                List<String12d> all = Models().SelectMany(m => m.Strings).ToList();
                string box = Environment.GetEnvironmentVariable(RegionVariable);
                if (string.IsNullOrWhiteSpace(box)) return all;
                double[] b = box.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                if (b.Length != 4) throw new InvalidOperationException(RegionVariable + " needs xmin ymin xmax ymax.");
                return all.Where(s => s.Points.Any(p => p.X >= b[0] && p.Y >= b[1] && p.X <= b[2] && p.Y <= b[3])).ToList();
            });
        }

        /// <summary>The user picks a model; null when cancelled.</summary>
        public Task<string> PickModelAsync()
        {
            return Run("pick model", () =>
            {
                List<string> entries = PickEntries();
                if (entries.Count > 0 && entries[0] == "*") return null;
                List<Model12d> models = Models();
                if (entries.Count == 0) return models.Select(m => m.Name).FirstOrDefault();
                string name = Split(entries[0]).Item2;
                Model12d model = models.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                if (model == null) throw new InvalidOperationException("No 12d model " + name + ".");
                return model.Name;
            });
        }

        /// <summary>
        /// Fetches a string again: by name in its model, the string UID telling apart strings of the
        /// same name; null when the model or string is gone.
        /// </summary>
        public Task<String12d> GetStringAsync(string model, string name, string stringUID)
        {
            return Run("get string " + model + "->" + name, () =>
            {
                Model12d m = Models().FirstOrDefault(x => string.Equals(x.Name, model, StringComparison.OrdinalIgnoreCase));
                if (m == null) return null;
                List<String12d> named = m.Strings.Where(s => s.Name == name).ToList();
                return named.FirstOrDefault(s => s.StringUID == stringUID) ?? named.FirstOrDefault();
            });
        }

        /// <summary>
        /// Imports a .12da file into its model with the mapping file: overwrite replaces the model,
        /// otherwise its strings are added. Returns "" or the error.
        /// </summary>
        public Task<string> ImportModelAsync(string file12da, string mappingFileSpec, bool overwrite)
        {
            return Run("import " + file12da, () =>
            {
                if (!File.Exists(file12da)) return "12d: no file " + file12da;
                if (string.IsNullOrEmpty(mappingFileSpec) || !File.Exists(mappingFileSpec)) return "12d: no mapping file " + mappingFileSpec;
                string model = Model12d.ModelNameOf(file12da);
                if (string.IsNullOrWhiteSpace(model)) return "12d: no model name in " + file12da;
                string target = Path.Combine(projectFolder, FileName(model) + ".12da");
                string text = File.ReadAllText(file12da);
                if (overwrite || !File.Exists(target))
                {
                    File.WriteAllText(target, text);
                }
                else
                {
                    int first = Regex.Match(text, @"^string\s", RegexOptions.Multiline).Index;
                    File.AppendAllText(target, Environment.NewLine + text.Substring(first));
                }
                return "";
            });
        }

        /// <summary>Creates (or replaces) a 12d function holding VPath's data. Returns "" or the error.</summary>
        public Task<string> CreateFunctionAsync(string functionName, string functionData)
        {
            return Run("create function " + functionName, () =>
            {
                if (string.IsNullOrWhiteSpace(functionName)) return "12d: a function needs a name.";
                File.WriteAllText(Path.Combine(projectFolder, FileName(functionName) + ".12dfunction"), functionData);
                return "";
            });
        }

        /// <summary>The data of a 12d function; null when there is no such function.</summary>
        public Task<string> GetFunctionAsync(string functionName)
        {
            return Run("get function " + functionName, () =>
            {
                string file = Path.Combine(projectFolder, FileName(functionName) + ".12dfunction");
                return File.Exists(file) ? File.ReadAllText(file) : null;
            });
        }

        /// <summary>
        /// Runs one request as 12d would; a cancelled request answers default(T). Throws
        /// InvalidOperationException when the link is not connected.
        /// </summary>
        private async Task<T> Run<T>(string request, Func<T> answer)
        {
            if (!IsConnected) throw new InvalidOperationException("12d Model is not connected.");
            Print(request);
            running = new CancellationTokenSource();
            CancellationToken token = running.Token;
            try
            {
                T result = await Task.Run(answer, token).ConfigureAwait(true);
                return token.IsCancellationRequested ? default(T) : result;
            }
            catch (OperationCanceledException)
            {
                return default(T);
            }
            finally
            {
                running = null;
            }
        }

        /// <summary>The models of the project: every *.12da file, file names in ordinal order.</summary>
        private List<Model12d> Models()
        {
            return Directory.GetFiles(projectFolder, "*.12da")
                .OrderBy(f => f, StringComparer.Ordinal)
                .SelectMany(Model12d.Read)
                .ToList();
        }

        /// <summary>The strings a pick answers with (see the top of this file).</summary>
        private List<String12d> Picks(bool many = false)
        {
            List<string> entries = PickEntries();
            List<Model12d> models = Models();
            List<String12d> picked = new List<String12d>();
            if (entries.Count > 0 && entries[0] == "*") return picked;
            if (entries.Count == 0)
            {
                Model12d first = models.FirstOrDefault(m => m.Strings.Count > 0);
                if (first == null) throw new InvalidOperationException("No 12d strings in " + projectFolder + ".");
                return many ? first.Strings.ToList() : first.Strings.Take(1).ToList();
            }
            foreach (string entry in entries)
            {
                Tuple<int, string, string> e = Split(entry);
                String12d s = models.Where(m => string.Equals(m.Name, e.Item2, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(m => m.Strings).FirstOrDefault(x => x.Name == e.Item3);
                if (s == null) throw new InvalidOperationException("No 12d string " + entry + ".");
                s.PickDirection = e.Item1;
                picked.Add(s);
                if (!many) break;
            }
            return picked;
        }

        private static List<string> PickEntries()
        {
            string value = Environment.GetEnvironmentVariable(PickVariable) ?? "";
            return value.Split(';').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
        }

        /// <summary>"-model->name" into (direction, model, name).</summary>
        private static Tuple<int, string, string> Split(string entry)
        {
            int direction = entry.StartsWith("-") ? -1 : 1;
            if (direction < 0) entry = entry.Substring(1);
            int arrow = entry.IndexOf("->", StringComparison.Ordinal);
            return arrow < 0
                ? Tuple.Create(direction, entry.Trim(), "")
                : Tuple.Create(direction, entry.Substring(0, arrow).Trim(), entry.Substring(arrow + 2).Trim());
        }

        private static string FileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        /// <summary>Prints a request when the macro config asks for debug printing.</summary>
        private void Print(string request)
        {
            string config = string.IsNullOrEmpty(macroFolder) ? null : Path.Combine(macroFolder, "VPath12d.config");
            if (config != null && File.Exists(config) && File.ReadAllLines(config).Any(l => l.Trim() == "debug_print"))
                Console.WriteLine("12d: " + request);
        }
    }
}
