using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

using GARDANIA.VPath.Vehicles;
using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The VPath session: the loaded vehicles, the session settings, the steering paths with their
    /// runs through the swept path core, the background image and strings, and the session file.
    /// </summary>
    public partial class Session
    {
        #region fields

        /// <summary>
        /// File name of the standard vehicle file, beside the exe.
        /// </summary>
        public const string StandardVehicleFileName = "Vehicles_standard.xml";

        /// <summary>
        /// File name of the custom vehicle file, in the folder "GARDANIA VPath" in My Documents.
        /// </summary>
        public const string CustomVehicleFileName = "Vehicles_custom.xml";

        #endregion

        #region ctor

        /// <summary>
        /// Loads the standard vehicles from beside the exe and the custom vehicles from the folder
        /// "GARDANIA VPath" in My Documents, which does not follow the user data folder, then
        /// creates the session settings.
        /// </summary>
        public Session()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StandardVehicleFileName), DefaultCustomVehicleFileSpec())
        {
        }

        /// <summary>
        /// Loads the vehicles from the given files, then creates the session settings. A file that
        /// is missing or cannot be read leaves its collection empty; a missing custom file is
        /// created empty so that the vehicle editor can save to it.
        /// </summary>
        public Session(string stdVehicleFileSpec, string custVehicleFileSpec)
        {
            StdVehicleFileSpec = stdVehicleFileSpec;
            CustVehicleFileSpec = custVehicleFileSpec;
            StandardVehicles = new VehicleCollection();
            CustomVehicles = new CustomVehicleCollection();
            SessionSteeringPaths = new List<SteeringPathBase>();
            BackGroundStrings = new List<InputString>();
            FileSpecToLoadOnStart = "";
            FunctionNameToLoadOnStart = "";

            LoadVehicles();

            // SessionSettings reads VehicleNames and the vehicle file specs, so it comes last.
            SessionSettings = new SessionSettings(this);
        }

        private static string DefaultCustomVehicleFileSpec()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "GARDANIA VPath", CustomVehicleFileName);
        }

        private void LoadVehicles()
        {
            try
            {
                StandardVehicles.LoadFromFileXML(StdVehicleFileSpec);
            }
            catch
            {
                StandardVehicles.Clear();
            }

            try
            {
                if (!String.IsNullOrEmpty(CustVehicleFileSpec) && !File.Exists(CustVehicleFileSpec))
                {
                    // A first start has no custom file yet. An empty one gives the collection its
                    // FileSpec, which the vehicle editor saves to.
                    string folder = Path.GetDirectoryName(CustVehicleFileSpec);
                    if (!String.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                    new XDocument(new XElement("VehiclesFile", new XElement("Vehicle_Definitions"))).Save(CustVehicleFileSpec);
                }
                CustomVehicles.LoadFromFileX(CustVehicleFileSpec);
            }
            catch
            {
                CustomVehicles.Clear();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// The session settings, created after the vehicles have loaded.
        /// </summary>
        public SessionSettings SessionSettings { get; private set; }

        /// <summary>
        /// True when started by 12d Model.
        /// </summary>
        public bool IsIn12d { get; set; }

        /// <summary>
        /// The session file given on the command line ("" for none).
        /// </summary>
        public string FileSpecToLoadOnStart { get; set; }

        /// <summary>
        /// The 12d function name given on the command line ("" for none).
        /// </summary>
        public string FunctionNameToLoadOnStart { get; set; }

        /// <summary>
        /// True while the preview (drawing board) is shown.
        /// </summary>
        public bool PreviewVisible { get; set; }

        /// <summary>
        /// The main drawing board.
        /// </summary>
        public DrawBox Drawbox { get; set; }

        /// <summary>
        /// Draw every path highlighted, not only the selected one.
        /// </summary>
        public bool HighlightAllInDrawingBoard { get; set; }

        public VehicleCollection StandardVehicles { get; private set; }
        public CustomVehicleCollection CustomVehicles { get; private set; }
        public string StdVehicleFileSpec { get; private set; }
        public string CustVehicleFileSpec { get; private set; }

        /// <summary>
        /// Every vehicle name with its description and source file, standard vehicles first; a
        /// custom vehicle with a standard vehicle's name is left out (the standard one is used).
        /// Built on each read, so it follows edits in the vehicle editor. Never null.
        /// </summary>
        public Dictionary<string, VehicleNameDescriptionSource> VehicleNames
        {
            get
            {
                var names = new Dictionary<string, VehicleNameDescriptionSource>();
                foreach (Vehicles.Vehicle vehicle in StandardVehicles)
                {
                    if (vehicle.Name != null && !names.ContainsKey(vehicle.Name))
                        names.Add(vehicle.Name, new VehicleNameDescriptionSource(vehicle.Name, vehicle.Description, StdVehicleFileSpec));
                }
                foreach (CustomVehicle vehicle in CustomVehicles)
                {
                    if (vehicle.Name != null && !names.ContainsKey(vehicle.Name))
                        names.Add(vehicle.Name, new VehicleNameDescriptionSource(vehicle.Name, vehicle.Description, CustVehicleFileSpec));
                }
                return names;
            }
        }

        /// <summary>
        /// The distinct vehicle categories, standard vehicles first ("Uncategorised" for none).
        /// </summary>
        public List<string> VehicleCategories
        {
            get
            {
                return StandardVehicles.Cast<Vehicles.Vehicle>().Concat(CustomVehicles.Cast<Vehicles.Vehicle>())
                    .Select(v => String.IsNullOrEmpty(v.Category) ? "Uncategorised" : v.Category)
                    .Distinct().ToList();
            }
        }

        public List<SteeringPathBase> SessionSteeringPaths { get; private set; }

        /// <summary>
        /// The background image of the drawing board; null when there is none.
        /// </summary>
        public SessionBackgroundImage SessionBackgroundImage { get; set; }

        public List<InputString> BackGroundStrings { get; private set; }

        #endregion

        #region steering paths

        /// <summary>
        /// The path with exactly this name, or null.
        /// </summary>
        public SteeringPathBase GetSteeringPathByName(string name)
        {
            return SessionSteeringPaths.FirstOrDefault(sp => sp.SteeringPathName == name);
        }

        /// <summary>
        /// A path name made from baseName that no path uses yet (names compare without case):
        /// letters, digits and single spaces only; baseName itself when free, else baseName 2,
        /// baseName 3, ...
        /// </summary>
        public string GetSteeringPathName(string baseName)
        {
            string cleaned = String.Join(" ", Regex.Replace(baseName ?? "", @"[^a-zA-Z0-9 ]", " ")
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (cleaned.Length == 0) cleaned = "Steering path";

            string name = cleaned;
            for (int i = 2; SessionSteeringPaths.Any(sp => String.Equals(sp.SteeringPathName, name, StringComparison.OrdinalIgnoreCase)); i++)
            {
                name = cleaned + " " + i.ToString(CultureInfo.InvariantCulture);
            }
            return name;
        }

        /// <summary>
        /// Runs the path's vehicle along its steering path points through the swept path core:
        /// editor vehicle to core vehicle, points to steering points, SweptPath.GenerateSweptPath
        /// with the path's side, friction and start angle, then the swept path strings and the
        /// envelope. A SteeringPathInputs path is stepped through its steering inputs instead
        /// (GenerateVPStringsFromSteeringInputs).
        /// Returns "" when it ran, else the reason it did not.
        /// </summary>
        public string RunVPathCore(SteeringPathBase sp)
        {
            string msg = sp.CanRunVPathCore();
            if (msg.Length > 0) return msg;

            try
            {
                // Steering inputs are stepped, not run along points; that also builds the strings
                // and the envelope.
                if (sp is SteeringPathInputs) return ((SteeringPathInputs)sp).GenerateVPStringsFromSteeringInputs();

                msg = sp.SetCoreVehicle();
                if (msg.Length > 0) return msg;

                sp.vpCoreSteeringPath = new SteeringPath();
                foreach (PolyLineAlignmentPoint pnt in sp.SteeringPathPoints)
                {
                    SteeringPoint steeringPoint = new SteeringPoint();
                    steeringPoint.P = new GARDANIA.VPathCore.Point(pnt.Pnt.X, pnt.Pnt.Y, 0.0);
                    steeringPoint.P_Tangent = COGOConvert.BearingToAngle(pnt.Bearing);
                    sp.vpCoreSteeringPath.SteeringPoints.Add(steeringPoint);
                }

                int side = (int)sp.SideOfPath;
                sp.vpCoreSweptPath = new SweptPath(side) { Veh = sp.vpCoreVeh };
                // The run gets a copy of the steering points.
                double startAngle = sp.vpCoreSteeringPath.SteeringPoints[0].P_Tangent + GARDANIA.Geometry.Angles.Deg2Rad(sp.VehicleAngle);
                sp.vpCoreSweptPath.GenerateSweptPath(new Collection<SteeringPoint>(sp.vpCoreSteeringPath.SteeringPoints.ToList()),
                    side, sp.CoeffFriction, startAngle);

                msg = sp.CreateVPStrings();
                sp.CreateEnvelopeUnionOffset();
            }
            catch (Exception ex)
            {
                sp.VPathHasBeenRun = false;
                return String.Format("VPath core run failed for {0}: {1}", sp.SteeringPathName, ex.Message);
            }

            sp.VPathHasBeenRun = msg.Length == 0;
            sp.CurrentVehicleOutlineIndex = 0;
            return msg;
        }

        #endregion

        #region drawing

        /// <summary>
        /// Redraws the board: clears it, shows the background image (made from
        /// SessionBackgroundImage when the board has none), draws the background strings when the
        /// items hold the "Background Strings" entry, then each path in the items with
        /// sp.DrawDetails (highlighted when HighlightAllInDrawingBoard or DrawOnTop; DrawOnTop paths
        /// last) and, for ShowInfoText, GetTextInfoForDrawing beside the start of its steering path.
        /// An item is a tree node (Tag = SteeringPathBase, or Text = "Background Strings"), a
        /// SteeringPathBase or a name (path name or "Background Strings"). Null draws every path
        /// checked in the tree and the background strings.
        /// </summary>
        public void DrawDetails(DrawBox drawBox, IEnumerable itemsToDraw)
        {
            List<SteeringPathBase> paths = new List<SteeringPathBase>();
            bool drawBackgroundStrings = itemsToDraw == null;
            if (itemsToDraw == null)
            {
                paths.AddRange(SessionSteeringPaths.Where(sp => sp.IsCheckedInTree));
            }
            else
            {
                foreach (object item in itemsToDraw)
                {
                    object target = item is TreeNode ? (((TreeNode)item).Tag as SteeringPathBase ?? (object)((TreeNode)item).Text) : item;
                    if (target is SteeringPathBase)
                    {
                        paths.Add((SteeringPathBase)target);
                    }
                    else if (target is string)
                    {
                        if ((string)target == CustomTreeview.BackgroundStringsNodeText) drawBackgroundStrings = true;
                        else if (GetSteeringPathByName((string)target) != null) paths.Add(GetSteeringPathByName((string)target));
                    }
                }
            }

            drawBox.Shapes.Clear();

            // Background image
            if (drawBox.BackgroundImage == null && SessionBackgroundImage != null && File.Exists(SessionBackgroundImage.ImageFileSpec))
            {
                drawBox.BackgroundImage = new GARDANIA.Win.Drawing.BackgroundImage(SessionBackgroundImage.ImageFileSpec);
                drawBox.BackgroundImage.Location = new PointF((float)SessionBackgroundImage.Origin.X, (float)SessionBackgroundImage.Origin.Y);
                drawBox.BackgroundImage.RelativeScale = (float)SessionBackgroundImage.ImageScale;
                drawBox.BackgroundImage.Visible = SessionBackgroundImage.Visible;
            }

            // Background strings
            if (drawBackgroundStrings)
            {
                foreach (InputString inputString in BackGroundStrings)
                {
                    Color colour = inputString.Colour.IsEmpty ? SessionSettings.BackgroundStringColor : inputString.Colour;
                    PolylineShape shape = new PolylineShape("Background " + inputString.Name, colour, Color.Transparent);
                    foreach (CGpoint2D pt in inputString.Points)
                    {
                        shape.AddGrip((float)(pt.X - SessionSettings.TranslateDistanceX), (float)(pt.Y - SessionSettings.TranslateDistanceY));
                    }
                    drawBox.Shapes.Add(shape);
                }
            }

            // Steering paths, the ones on top last
            foreach (SteeringPathBase sp in paths.Distinct().OrderBy(p => p.DrawOnTop))
            {
                int firstShape = drawBox.Shapes.Count;
                sp.Highlighted = HighlightAllInDrawingBoard || sp.DrawOnTop;
                sp.DrawDetails(drawBox);

                if (sp.ShowInfoText)
                {
                    // The text goes at the first vertex the path drew, so it follows the path's own
                    // translation.
                    List<Shape> added = drawBox.Shapes.Skip(firstShape).ToList();
                    Shape anchor = added.FirstOrDefault(s => s.Name == sp.SteeringPathName + SteeringPathBase.SteeringPathShapeSuffix)
                        ?? added.FirstOrDefault(s => s.Grips.Count > 0);
                    if (anchor != null && anchor.Grips.Count > 0)
                    {
                        drawBox.Shapes.Add(new TextShape(sp.GetTextInfoForDrawing(), anchor.Grips[0].Location,
                            SessionSettings.VPoptions.Element.SteeringPathColor, 1.0f));
                    }
                }
            }

            drawBox.Invalidate();
        }

        #endregion

        #region session file

        /// <summary>
        /// Writes the session to a .vpsession XML file: the settings (SessionSettings.ToXML), one
        /// element per steering path (PropertiesToXML), the background image and the background
        /// strings. CurrentSessionFileSpec becomes fileSpec.
        /// </summary>
        public void SaveSessionFile(string fileSpec)
        {
            SessionSettings.CurrentSessionFileSpec = fileSpec;

            XElement root = new XElement("VPathSession",
                new XAttribute("Version", Application.ProductVersion));
            root.Add(SessionSettings.ToXML());

            XElement paths = new XElement("SteeringPaths");
            foreach (SteeringPathBase sp in SessionSteeringPaths)
            {
                // The envelope preview path is temporary.
                if (sp.SteeringPathName == "TempForEnvelope") continue;
                paths.Add(sp.PropertiesToXML());
            }
            root.Add(paths);

            if (SessionBackgroundImage != null)
            {
                root.Add(new XElement("BackgroundImage",
                    new XElement("ImageFileSpec", SessionBackgroundImage.ImageFileSpec),
                    new XElement("OriginX", SessionBackgroundImage.Origin.X),
                    new XElement("OriginY", SessionBackgroundImage.Origin.Y),
                    new XElement("ImageScale", SessionBackgroundImage.ImageScale),
                    new XElement("Visible", SessionBackgroundImage.Visible)));
            }

            XElement strings = new XElement("BackgroundStrings");
            foreach (InputString inputString in BackGroundStrings)
            {
                XElement stringXml = new XElement("String", new XAttribute("Name", inputString.Name ?? ""));
                if (!inputString.Colour.IsEmpty) stringXml.Add(new XAttribute("Colour", inputString.Colour.ToArgb()));
                foreach (CGpoint2D pt in inputString.Points)
                {
                    stringXml.Add(new XElement("Point", new XAttribute("X", pt.X), new XAttribute("Y", pt.Y)));
                }
                strings.Add(stringXml);
            }
            root.Add(strings);

            new XDocument(root).Save(fileSpec);
        }

        /// <summary>
        /// Reads a .vpsession file written by SaveSessionFile. It replaces the steering paths, the
        /// settings it holds, the background image and strings, then reruns each path that can run.
        /// Returns false, with the reason in message and the session unchanged, when the file
        /// cannot be read; otherwise true, with any path that did not load or run listed in
        /// message.
        /// </summary>
        public bool LoadSessionFile(string fileSpec, out string message)
        {
            StringBuilder messages = new StringBuilder();
            XElement root;
            List<SteeringPathBase> paths = new List<SteeringPathBase>();
            try
            {
                root = XDocument.Load(fileSpec).Root;
                if (root == null || root.Name != "VPathSession")
                {
                    message = String.Format("{0} is not a VPath session file.", fileSpec);
                    return false;
                }

                XElement pathsXml = root.Element("SteeringPaths");
                foreach (XElement pathXml in pathsXml != null ? pathsXml.Elements() : Enumerable.Empty<XElement>())
                {
                    string name = (string)pathXml.Element("Name") ?? "Steering path";
                    string type = (string)pathXml.Element("Type") ?? "";
                    SteeringPathBase sp = CreateSteeringPath(type, name);
                    if (sp == null)
                    {
                        messages.AppendLine(String.Format("Steering path {0}: unknown type \"{1}\".", name, type));
                        continue;
                    }
                    sp.PropertiesFromXML(pathXml);
                    paths.Add(sp);
                }
            }
            catch (Exception ex)
            {
                message = String.Format("Can't read the session file {0}: {1}", fileSpec, ex.Message);
                return false;
            }

            ReadSettingsXML(root.Element("SessionSettings"));
            SessionSettings.CurrentSessionFileSpec = fileSpec;

            XElement imageXml = root.Element("BackgroundImage");
            SessionBackgroundImage = null;
            if (imageXml != null)
            {
                SessionBackgroundImage = new SessionBackgroundImage();
                SessionBackgroundImage.ImageFileSpec = (string)imageXml.Element("ImageFileSpec") ?? "";
                SessionBackgroundImage.Origin = new CGpoint2D(ReadDouble(imageXml, "OriginX", 0.0), ReadDouble(imageXml, "OriginY", 0.0));
                SessionBackgroundImage.ImageScale = ReadDouble(imageXml, "ImageScale", 1.0);
                SessionBackgroundImage.Visible = ReadBool(imageXml, "Visible", true);
            }

            BackGroundStrings.Clear();
            XElement stringsXml = root.Element("BackgroundStrings");
            if (stringsXml != null)
            {
                foreach (XElement stringXml in stringsXml.Elements("String"))
                {
                    InputString inputString = new InputString((string)stringXml.Attribute("Name") ?? "");
                    if (stringXml.Attribute("Colour") != null) inputString.Colour = Color.FromArgb((int)stringXml.Attribute("Colour"));
                    foreach (XElement pt in stringXml.Elements("Point"))
                    {
                        inputString.Points.Add(new CGpoint2D((double)pt.Attribute("X"), (double)pt.Attribute("Y")));
                    }
                    BackGroundStrings.Add(inputString);
                }
            }

            SessionSteeringPaths.Clear();
            foreach (SteeringPathBase sp in paths)
            {
                // Names stay unique in a session.
                if (GetSteeringPathByName(sp.SteeringPathName) != null) sp.SteeringPathName = GetSteeringPathName(sp.SteeringPathName);
                SessionSteeringPaths.Add(sp);
                if (sp.CanRunVPathCore().Length == 0)
                {
                    string runMessage = RunVPathCore(sp);
                    if (runMessage.Length > 0) messages.AppendLine(String.Format("Steering path {0}: {1}", sp.SteeringPathName, runMessage));
                }
            }

            message = messages.ToString().TrimEnd();
            return true;
        }

        /// <summary>
        /// Creates a path of the type named in its Type element.
        /// </summary>
        private SteeringPathBase CreateSteeringPath(string type, string name)
        {
            switch (type)
            {
                case "12D": return new SteeringPath12D(name, this);
                case "HCUSP": return new SteeringPathHCUSP(name, this);
                case "IP curves": return new SteeringPathIPcurves(name, 1.0, this);
                case "Turn angle": return new SteeringPathTurnAngle(name, this);
                case "Arc line segments": return new SteeringPathSegments(name, this);
                case "Steering inputs": return new SteeringPathInputs(name, this);
                default: return null;
            }
        }

        /// <summary>
        /// Reads back what SessionSettings.ToXML writes. The application mode and, inside 12d, the
        /// 12d folders stay those of this instance.
        /// </summary>
        private void ReadSettingsXML(XElement xe)
        {
            if (xe == null) return;
            SessionSettings settings = SessionSettings;
            if (xe.Element("DefaultVehicleName") != null) settings.DefaultVehicleName = (string)xe.Element("DefaultVehicleName");
            settings.DefaultCoeffFriction = ReadDouble(xe, "DefaultCoeffFriction", settings.DefaultCoeffFriction);
            settings.DefaultSideOfPath = ReadEnum(xe, "DefaultSideOfPath", settings.DefaultSideOfPath);
            settings.DefaultSweptPathStringsToOutput = ReadEnum(xe, "DefaultSweptPathStringsToOutput", settings.DefaultSweptPathStringsToOutput);
            settings.DefaultOutputEnvelope = ReadBool(xe, "DefaultOutputEnvelope", settings.DefaultOutputEnvelope);
            settings.DefaultEnvelopeOffset = ReadDouble(xe, "DefaultEnvelopeOffset", settings.DefaultEnvelopeOffset);
            settings.DefaultIPcurveRadius = ReadDouble(xe, "DefaultIPcurveRadius", settings.DefaultIPcurveRadius);
            settings.DefaultMinimumRadiusCheckValue = ReadDouble(xe, "DefaultMinimumRadiusCheckValue", settings.DefaultMinimumRadiusCheckValue);
            settings.TranslateDistanceX = ReadDouble(xe, "TranslateDistanceX", settings.TranslateDistanceX);
            settings.TranslateDistanceY = ReadDouble(xe, "TranslateDistanceY", settings.TranslateDistanceY);

            string colour = (string)xe.Element("BackgroundStringColor");
            if (!String.IsNullOrEmpty(colour))
            {
                int argb;
                // Color.Name is the name of a known colour, else the ARGB value in hex.
                settings.BackgroundStringColor = Int32.TryParse(colour, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb)
                    ? Color.FromArgb(argb) : Color.FromName(colour);
            }

            if (!IsIn12d)
            {
                settings.MacroFolder12d = (string)xe.Element("MacroFolder12d") ?? settings.MacroFolder12d;
                settings.ProjectFolder12d = (string)xe.Element("ProjectFolder12d") ?? settings.ProjectFolder12d;
                settings.VpathFolder12d = (string)xe.Element("VpathFolder12d") ?? settings.VpathFolder12d;
                settings.ProjectName12d = (string)xe.Element("ProjectName12d") ?? settings.ProjectName12d;
                settings.ViewName12d = (string)xe.Element("ViewName12d") ?? settings.ViewName12d;
            }
        }

        #region XML value readers

        /// <summary>
        /// The element's number, written either invariantly (XElement) or in the current culture
        /// (ToString), or fallback when it is missing or not a number.
        /// </summary>
        internal static double ReadDouble(XElement parent, string name, double fallback)
        {
            string text = (string)parent.Element(name);
            double value;
            if (text == null) return fallback;
            if (Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
            if (Double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)) return value;
            return fallback;
        }

        internal static int ReadInt(XElement parent, string name, int fallback)
        {
            int value;
            return Int32.TryParse((string)parent.Element(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        internal static bool ReadBool(XElement parent, string name, bool fallback)
        {
            bool value;
            return Boolean.TryParse((string)parent.Element(name), out value) ? value : fallback;
        }

        internal static T ReadEnum<T>(XElement parent, string name, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse((string)parent.Element(name), out value) ? value : fallback;
        }

        #endregion

        #endregion
    }
}
