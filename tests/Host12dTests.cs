/*
 * Tests VPath's 12d mode against a temporary project folder of .12da text files, with a Session
 * started from -12d arguments. Picks, runs, sends and refetches go through the shared SocketHolder
 * link. The Project12d fixture writes the Road model and sets the VPATH_12D_PICK environment
 * variable, which selects the string to pick; it clears both on dispose. PickAndRun chains
 * picking, naming, applying, registering and running a steering path, and starts most tests.
 * Points12da reads coordinates back out of written .12da files by regular expression so results
 * can be compared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GARDANIA.Interop12D;
using Xunit;

namespace GARDANIA.VPath.Tests
{
    /// <summary>
    /// VPath started from 12d Model: picking a 12d string as a steering path, sending the swept path
    /// model and function to 12d, the recalc of a function, the mapping file and the 12d start
    /// arguments, all against the 12d stand-in (a project folder of .12da files). The tests share the
    /// process-wide link and pick variable, so they run one after another in this class.
    /// </summary>
    public class Host12dTests
    {
        /// <summary>
        /// A temp 12d project holding the model "Road" (file road.12da): "CL" runs 30 m east, turns
        /// left on a 20 m radius and runs 30 m north; "Kerb" is a short line far to the east. A
        /// session started in 12d mode is connected to it.
        /// </summary>
        sealed class Project12d : IDisposable
        {
            /// <summary>
            /// A fresh folder for each fixture, so tests do not see each other's files.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "vp12d" + Guid.NewGuid().ToString("N"));
            public readonly Session Session;

            /// <summary>
            /// pick, when given, goes into VPATH_12D_PICK; a leading minus, as in "-Road-&gt;CL",
            /// gives pick direction -1. shiftX moves only CL east. The variable is set before the
            /// session is created and stays set for the whole process until Dispose clears it.
            /// </summary>
            public Project12d(string pick = null, double shiftX = 0.0)
            {
                Directory.CreateDirectory(Folder);
                WriteRoad(shiftX);
                Environment.SetEnvironmentVariable("VPATH_12D_PICK", pick);
                Session = NewSession(Folder);
            }

            public string RoadFile { get { return Path.Combine(Folder, "road.12da"); } }

            /// <summary>
            /// CL is built in three runs. First come 7 points east from x 500000 to 500030 at y
            /// 7000000. Then 18 arc points every 5° around centre (500030, 7000020) with radius 20,
            /// ending at (500050, 7000020). Last come 6 points north to y 7000050, so the last
            /// vertex is (500050 + shiftX, 7000050).
            /// </summary>
            public void WriteRoad(double shiftX)
            {
                List<string> cl = new List<string>();
                for (int i = 0; i <= 30; i += 5) cl.Add(Xy(500000 + shiftX + i, 7000000));
                for (int a = 5; a <= 90; a += 5)
                {
                    double t = a * Math.PI / 180.0;
                    cl.Add(Xy(500030 + shiftX + 20 * Math.Sin(t), 7000020 - 20 * Math.Cos(t)));
                }
                for (int i = 5; i <= 30; i += 5) cl.Add(Xy(500050 + shiftX, 7000020 + i));
                // The file is rewritten whole, so calling WriteRoad again replaces CL's
                // coordinates for the refetch and recalc tests. Kerb is never shifted.
                File.WriteAllText(RoadFile,
                    "// road\nnull -999\nmodel {\n  name \"Road\"\n}\n" +
                    Super("CL", cl) + Super("Kerb", new List<string> { Xy(600000, 7000000), Xy(600010, 7000000) }));
            }

            /// <summary>
            /// Three decimals with the invariant culture, so a comma decimal separator never
            /// appears in the file.
            /// </summary>
            static string Xy(double x, double y)
            {
                return "    " + x.ToString("F3", CultureInfo.InvariantCulture) + " " + y.ToString("F3", CultureInfo.InvariantCulture);
            }

            static string Super(string name, List<string> lines)
            {
                // Every string written here is open (closed 0).
                return "string super {\n  name \"" + name + "\"\n  colour \"red\"\n  closed 0\n  data_2d {\n" + string.Join("\n", lines) + "\n  }\n}\n";
            }

            public void Dispose()
            {
                // Setting the variable to null removes it, so a later test does not pick with this
                // one's setting. A folder that cannot be deleted is left behind rather than
                // failing the test.
                Environment.SetEnvironmentVariable("VPATH_12D_PICK", null);
                try { Directory.Delete(Folder, true); } catch (IOException) { }
            }
        }

        static Session NewSession(string projectFolder, string functionName = "")
        {
            // The standard vehicle file is read from the test output folder, and the custom one is
            // placed under the project's custom folder.
            Session session = new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vehicles_standard.xml"),
                Path.Combine(projectFolder, "custom", "Vehicles_custom.xml"));
            // The mode word is recalc when a function name is given and new otherwise; the name is
            // passed even when it is empty.
            Program.ParseArguments(new[] { "-12d", functionName.Length > 0 ? "recalc" : "new", projectFolder, functionName }, session);
            return session;
        }

        /// <summary>The data_2d points of the first super string with that name in a .12da file.</summary>
        static List<double[]> Points12da(string file, string name)
        {
            // Lazily matches from the super string header with that name to the first newline
            // followed by a closing brace, which is the end of the first such block. The body of
            // data_2d is then captured up to its closing brace. A name that is not found yields an
            // empty list.
            string block = Regex.Match(File.ReadAllText(file), "string super \\{\\s*name\\s+\"" + name + "\".*?\\n\\}", RegexOptions.Singleline).Value;
            string data = Regex.Match(block, "data_2d \\{(.*?)\\}", RegexOptions.Singleline).Groups[1].Value;
            // Each line is split on spaces and carriage returns. Lines with fewer than two values,
            // such as the blank ones around the data, are dropped, and the rest are parsed with
            // the invariant culture.
            return data.Split('\n').Select(l => l.Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(v => v.Length > 1).Select(v => v.Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray()).ToList();
        }

        static async Task<SteeringPath12D> PickAndRun(Session session)
        {
            // The pick goes through the shared socket. The returned string's name, model and pick
            // direction are then applied to a new steering path named by the session. An empty
            // string from RunVPathCore is asserted as success.
            String12d picked = await SocketHolder.Socket.PickStringAsync();
            SteeringPath12D sp = new SteeringPath12D(session.GetSteeringPathName(picked.Name), session);
            session.Apply12dString(sp, picked);
            session.SessionSteeringPaths.Add(sp);
            Assert.Equal("", session.RunVPathCore(sp));
            return sp;
        }

        [Fact]
        public void Start12dArgumentsSetModeFoldersAndFunction()
        {
            using (Project12d p = new Project12d())
            {
                // A function name makes NewSession pass recalc, which the mode reflects. The
                // project name is taken from the folder's own name.
                Session s = NewSession(p.Folder, "Bend");
                Assert.True(s.IsIn12d);
                Assert.Equal(EnumApplicationMode.interop12dRECALC, s.SessionSettings.ApplicationMode);
                Assert.Equal("Bend", s.FunctionNameToLoadOnStart);
                Assert.Equal(Path.GetFileName(p.Folder), s.SessionSettings.ProjectName12d);
                Assert.True(Directory.Exists(s.SessionSettings.VpathFolder12d));
                Assert.Equal(p.Folder, s.SessionSettings.ProjectFolder12d);
            }
        }

        [Fact]
        public async Task PickedStringIsTheSteeringPathInPickDirectionAndRuns()
        {
            using (Project12d p = new Project12d("-Road->CL"))
            {
                SteeringPath12D sp = await PickAndRun(p.Session);

                Assert.Equal("Road", sp.SelectedStringModel12d);
                Assert.Equal("CL", sp.SelectedName12d);
                Assert.Equal(-1, sp.SelectedStringPickDir12d);
                // Picked against its direction: the path starts at the string's last vertex.
                Assert.Equal(500050, sp.SteeringPathPoints12D[0].X, 3);
                Assert.Equal(7000050, sp.SteeringPathPoints12D[0].Y, 3);
                // The session's X translation is set to that start X.
                Assert.Equal(500050, p.Session.SessionSettings.TranslateDistanceX);
                Assert.True(sp.VPathHasBeenRun);
                // More than 50 vehicle positions along a path of about 91 m (30 + 20·π/2 + 30).
                Assert.True(sp.vpCoreSweptPath.VehPos.Count > 50);
            }
        }

        [Fact]
        public async Task SentModelReadsBackFromTheProjectAndAddAppends()
        {
            using (Project12d p = new Project12d("Road->CL"))
            {
                SteeringPath12D sp = await PickAndRun(p.Session);
                // The model name decides the output file, VP Test.12da in the project folder.
                sp.ExportModelName = "VP Test";

                Assert.Equal("", await p.Session.Send12dSteeringPath(sp));

                string file = Path.Combine(p.Folder, "VP Test.12da");
                string text = File.ReadAllText(file);
                // The file holds exactly one model block, named VP Test.
                Assert.Equal(new[] { "VP Test" }, Regex.Matches(text, "model\\s*\\{\\s*name\\s+\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                List<double[]> steering = Points12da(file, "VPT Steering Path");
                Assert.Equal(sp.SteeringPathPoints.Count, steering.Count);
                // The first exported steering point's X equals the path's first point to 6
                // decimals. The envelope string is written closed, and the function file records
                // the picked string's name.
                Assert.Equal(sp.SteeringPathPoints[0].Pnt.X, steering[0][0], 6);
                Assert.Matches("string super \\{\\s*name\\s+\"VPT Envelope\"[^}]*closed 1", text);
                Assert.Contains("<SelectedName12d>CL</SelectedName12d>", File.ReadAllText(Path.Combine(p.Folder, sp.FunctionName12D + ".12dfunction")));

                // text still holds the file from the first send, so Add mode must leave exactly
                // twice as many super strings.
                sp.OverwriteOrAdd = Enum12dImportOption.Add;
                Assert.Equal("", await p.Session.Send12dSteeringPath(sp));
                int strings = Regex.Matches(text, "string super").Count;
                Assert.Equal(2 * strings, Regex.Matches(File.ReadAllText(file), "string super").Count);
            }
        }

        [Fact]
        public async Task RefetchReadsTheChangedStringAndReportsAGoneOne()
        {
            using (Project12d p = new Project12d("Road->CL"))
            {
                SteeringPath12D sp = await PickAndRun(p.Session);
                // CL is shifted 100 east on disk. The refetch reads the new coordinates, and
                // because the pick is forward, the path starts at 500000 + 100.
                p.WriteRoad(100.0);
                Assert.Equal("", await p.Session.Fetch12dString(sp));
                Assert.Equal(500100, sp.SteeringPathPoints12D[0].X, 3);

                // A name no longer in the model gives a message containing "not found" instead of
                // an empty string.
                sp.SelectedName12d = "Gone";
                Assert.Contains("not found", await p.Session.Fetch12dString(sp));
            }
        }

        [Fact]
        public async Task Recalc12dRerunsTheFunctionOnTheChangedStringAndWritesTheModel()
        {
            using (Project12d p = new Project12d("Road->CL"))
            {
                SteeringPath12D sp = await PickAndRun(p.Session);
                sp.ExportModelName = "VP Recalc";
                // The first send writes the model, plus the function file that recalc loads by
                // name.
                Assert.Equal("", await p.Session.Send12dSteeringPath(sp));
                p.WriteRoad(100.0);

                // A second session started in recalc mode with the function name reruns the single
                // saved steering path against the shifted CL and rewrites VP Recalc.12da.
                Session recalc = NewSession(p.Folder, sp.FunctionName12D);
                await recalc.Recalc12d();

                Assert.Equal(500100, Points12da(Path.Combine(p.Folder, "VP Recalc.12da"), "VPT Steering Path")[0][0], 3);
                Assert.True(recalc.SessionSteeringPaths.Single().VPathHasBeenRun);
            }
        }

        [Fact]
        public async Task RegionStringsBecomeBackgroundStringsAndAClosedOneStaysClosed()
        {
            using (Project12d p = new Project12d())
            {
                // A second model holding one closed rectangle of four vertices.
                File.WriteAllText(Path.Combine(p.Folder, "lots.12da"), "model {\n  name \"Lots\"\n}\nstring super {\n  name \"Lot\"\n  closed 1\n" +
                    "  data_2d {\n    0 0\n    10 0\n    10 5\n    0 5\n  }\n}\n");
                // As Background > Elements from 12d (Region) does. The form comes after the await:
                // its synchronization context has no message loop here.
                List<String12d> region = await SocketHolder.Socket.GetRegionStringsAsync();
                // FormMain's private AddBackgroundStrings12d adds the region's strings to the
                // session as background strings named model->string.
                FormMain form = new FormMain { VPsession = p.Session };
                typeof(FormMain).GetMethod("AddBackgroundStrings12d", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { region });

                // Lots->Lot comes first and Road's two strings follow. The closed lot gains a
                // fifth point repeating the first, so its outline closes.
                Assert.Equal(new[] { "Lots->Lot", "Road->CL", "Road->Kerb" }, p.Session.BackGroundStrings.Select(b => b.Name));
                InputString lot = p.Session.BackGroundStrings[0];
                Assert.Equal(5, lot.Points.Count);
                Assert.Equal(lot.Points[0].X, lot.Points[4].X);
                Assert.Equal(lot.Points[0].Y, lot.Points[4].Y);
                form.Dispose();
            }
        }

        [Fact]
        public void MappingFileIsTheUsersWhenItExistsElseADefaultInTheWorkFolder()
        {
            using (Project12d p = new Project12d())
            {
                SessionSettings settings = p.Session.SessionSettings;
                // A user mapping file that does not exist falls back to the default name in the
                // VPath work folder. That default file is written with content that names VPT
                // Steering Path.
                settings.UserVPathMappingFileSpec = Path.Combine(p.Folder, "missing.map");
                p.Session.Set12dMappingFileSpec();
                Assert.Equal(Path.Combine(settings.VpathFolder12d, Session.DefaultMappingFileName12d), settings.MappingFileSpec);
                Assert.Contains("VPT Steering Path", File.ReadAllText(settings.MappingFileSpec));

                string user = Path.Combine(p.Folder, "user.map");
                File.WriteAllText(user, "mine");
                // An existing user file is used as it is, and Set12dMappingFileSpec also passes it
                // to steering paths already in the session.
                settings.UserVPathMappingFileSpec = user;
                SteeringPath12D sp = new SteeringPath12D("Path", p.Session);
                p.Session.SessionSteeringPaths.Add(sp);
                p.Session.Set12dMappingFileSpec();
                Assert.Equal(user, settings.MappingFileSpec);
                Assert.Equal(user, sp.MappingFileSpec);
            }
        }
    }
}
