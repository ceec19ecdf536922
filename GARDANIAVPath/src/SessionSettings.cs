/*
 * Holds the per-session settings that a PropertyGrid shows, grouped by Category into default
 * values, session values and 12d values. The constructor first stores the session, then fills the
 * defaults from the saved application settings through LoadUserSettings. It then resets the
 * session and 12d values and records which property names count as 12d-specific.
 * Set12dPropertiesVisible later flips the Browsable attribute of those names through reflection,
 * so the grid can show or hide them. ToXML writes a subset of the values out as an XElement, and
 * ShallowCopy returns a memberwise copy that shares reference-typed fields with the original.
 */
using Drawings=System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Xml.Linq;
using GARDANIA.VPath.Properties;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GARDANIA.Win.Drawing;
using GARDANIA.COGO;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;

namespace GARDANIA.VPath
{
    /// <summary>
    /// VPath Session Settings, loaded from the user's application settings.
    /// </summary>
    public class SessionSettings
    {
        /// <summary>
        /// LoadUserSettings fills the default-settings fields below from the saved application
        /// settings.
        /// </summary>
        private string defaultVehicleName;
        private double defaultCoeffFriction;
        private EnumVehLocationOnSteeringPath defaultSideOfPath;
        private EnumSweptPathStringsToOutput defaultsweptPathStringsToOutput;

        private bool defaultOutputEnvelope;
        private double defaultEnvelopeOffset;
        private double defaultIPcurveRadius;
        private double defaultMinimumRadiusCheckValue;
        private bool defaultCentreVehicleOutline;
        private bool defaultEnableSteeringInputs;

        /// <summary>
        /// The constructor sets the note to an empty string and the file spec to Untitled;
        /// applicationMode and the two translation distances keep their type defaults until they
        /// are assigned.
        /// </summary>
        private string userNote;
        private EnumApplicationMode applicationMode;
        private double translateDistanceX;
        private double translateDistanceY;
        
        private string currentSessionFileSpec;
        private string stdVehFileSpec;
        private string custVehFileSpec;

        private string userVPathMappingFileSpec;     // the mapping file name to use for import/export - if it exists as the mapping file it will be used.  otherwise a new on will be created
        private bool showPreviewWindow;

        /// <summary>
        /// The constructor starts the folder, project, view and panel names as empty strings, while
        /// LoadUserSettings takes the colour, the debug flag and the delete flag from the saved
        /// settings.
        /// </summary>
        private Drawings.Color backgroundStringColor;
        private string macroFolder12d;
        private string projectFolder12d;
        private string dotProjectFolder12d;
        private string vpathFolder12d;
        private string projectName12d;
        private string viewName12d;
        private string panelName12d;
        private bool macroDebugPrint;
        private bool deleteWorkFiles12d;

        private string userDataFolderSpec;                 // stored in Settings
        private string mappingFileSpec;                       // read-only of the current mapping file spec (for debugging)

        /// <summary>
        /// The owning session, passed to the constructor and read by LoadUserSettings for its
        /// vehicle names; NonSerialized keeps this field out of binary serialization.
        /// </summary>
        [NonSerialized]
        protected Session session;

        /// <summary>
        /// Names of the properties that Set12dPropertiesVisible shows or hides; each entry must
        /// match a property name exactly, or it is skipped without any error.
        /// </summary>
        private List<string> settings12d;

        #region default settings
        /// <summary>
        /// Here and below, DefaultValue only tells the grid which value to treat as the default for
        /// bolding and reset; it does not set the value, which comes from LoadUserSettings or the
        /// constructor.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Vehicle Name:")]
        [System.ComponentModel.DefaultValue("DESIGN-SEMI")]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Vehicle Name.")]
        [System.ComponentModel.Editor(typeof(VehicleSelector), typeof(UITypeEditor))]
        [TypeConverter(typeof(TypeConvertorVehName))]
        public string DefaultVehicleName
        {
            get { return defaultVehicleName; }
            set { defaultVehicleName = value; }
        }


        /// <summary>
        /// Loaded from the saved DefaultCoeff setting; TypeConverterCoeff governs how the grid
        /// shows and parses the value.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Coeff Friction:")]
        [System.ComponentModel.DefaultValue(0.3)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Coefficient of friction - 1.0 for dry conditions, 0.3 for wet (0.3 recommended for design checking).")]
        [TypeConverter(typeof(TypeConverterCoeff))]
        public double DefaultCoeffFriction
        {
            get { return defaultCoeffFriction; }
            set { defaultCoeffFriction = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Vehicle Location:")]
        [System.ComponentModel.DefaultValue(EnumVehLocationOnSteeringPath.Left)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Location of the vehicle relative to the steering path (Left, Centre, Right)")]
        public EnumVehLocationOnSteeringPath DefaultSideOfPath
        {
            get { return defaultSideOfPath; }
            set { defaultSideOfPath = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Vehicle Path points:")]
        [System.ComponentModel.DefaultValue(EnumSweptPathStringsToOutput.Main)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Select a Swept Path string output option.")]
        public EnumSweptPathStringsToOutput DefaultSweptPathStringsToOutput
        {
            get { return defaultsweptPathStringsToOutput; }
            set { defaultsweptPathStringsToOutput = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Envelope:")]
        [System.ComponentModel.DefaultValue(true)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Output the Vehicle envelope.")]
        public bool DefaultOutputEnvelope
        {
            get { return defaultOutputEnvelope; }
            set { defaultOutputEnvelope = value; }
        }

        /// <summary>
        /// Loaded from the saved DefaultEvelopeOffset setting, and written out by ToXML.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Envelope offset:")]
        [System.ComponentModel.DefaultValue(0.5)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("(m) Offset the Vehicle envelope.")]
        [TypeConverter(typeof(TypeConverterEnvelope))]
        public double DefaultEnvelopeOffset
        {
            get { return defaultEnvelopeOffset; }
            set { defaultEnvelopeOffset = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Default IP Curve Radius:")]
        [System.ComponentModel.DefaultValue(15.0)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("The default radius value to use for IP Curve Alignments.")]
        public double DefaultIPcurveRadius 
        { 
            get { return defaultIPcurveRadius; }
            // Assigning this property, from the grid or from code, also updates the static
            // IPAlignmentExShape.DefaultRadius, so every user of that static sees the new radius.
            set { 
                defaultIPcurveRadius = value;
                // Tell this class the default radius.
                IPAlignmentExShape.DefaultRadius = defaultIPcurveRadius;
            }
        }

        /// <summary>
        /// Loaded from DefaultMinimumRadiusCheckValue; it is not in settings12d, so
        /// Set12dPropertiesVisible leaves it alone.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Check Radius:")]
        [System.ComponentModel.DefaultValue(15d)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Check for radius values on the steering path that are less than this value.")]
        public double DefaultMinimumRadiusCheckValue
        {
            get { return defaultMinimumRadiusCheckValue; }
            set { defaultMinimumRadiusCheckValue = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Centre vehicle outline:")]
        [System.ComponentModel.DefaultValue(true)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Centre the vehicle outline in the display when 'driving' the steering path.")]
        public bool DefaultCentreVehicleOutline
        {
            get { return defaultCentreVehicleOutline; }
            set { defaultCentreVehicleOutline = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Enable steering inputs:")]
        [System.ComponentModel.DefaultValue(false)]
        [Category("Default Settings")]
        [System.ComponentModel.Description("Enable the Steering path type - Steering Inputs (distance, steering angle) '.")]
        public bool DefaultEnableSteeringInputs
        {
            get { return defaultEnableSteeringInputs; }
            set { defaultEnableSteeringInputs = value; }
        }
        #endregion default settings

        #region session settings
        /// <summary>
        /// Reset to an empty string by the constructor and not written by ToXML; the grid edits it
        /// with a multiline editor.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Note:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Session Settings")]
        [System.ComponentModel.Description("User note for this session.")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        public string UserNote
        {
            get { return userNote; }
            set { userNote = value; }
        }

        /// <summary>
        /// ReadOnly(true) only stops editing in the grid; code can still assign the value through
        /// the setter.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Application Mode:")]
        [System.ComponentModel.ReadOnly(true)]
        [Category("Session Settings")]
        [System.ComponentModel.Description("The application mode for this instance.")]
        public EnumApplicationMode ApplicationMode
        {
            get { return applicationMode; }
            set { applicationMode = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Translation X:")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue(0.0)]
        [Category("Session Settings")]
        [System.ComponentModel.Description("Translate X coordinates by this value.")]
        public double TranslateDistanceX
        {
            get { return translateDistanceX; }
            set { translateDistanceX = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Translation Y:")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue(0.0)]
        [Category("Session Settings")]
        [System.ComponentModel.Description("Translate Y coordinates by this value.")]
        public double TranslateDistanceY
        {
            get { return translateDistanceY; }
            set { translateDistanceY = value; }
        }

        /// <summary>
        /// Starts as Untitled in the constructor, and ToXML writes it out.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("File Name:")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        [Category("Session Settings")]
        [System.ComponentModel.Description("The file name of this VPath session.")]
        public string CurrentSessionFileSpec
        {
            get { return currentSessionFileSpec; }
            set { currentSessionFileSpec = value; }
        }

        /// <summary>
        /// The constructor copies this from the session's StdVehicleFileSpec.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Standard Vehicles File:")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        [Category("Session Settings")]
        [System.ComponentModel.Description("The currently loaded standard vehicles file.")]
        public string StdVehFileSpec
        {
            get { return stdVehFileSpec; }
            set { stdVehFileSpec = value; }
        }

        /// <summary>
        /// The constructor copies this from the session's CustVehicleFileSpec.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Custom Vehicles File:")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        [Category("Session Settings")]
        [System.ComponentModel.Description("The currently loaded custom vehicles file.")]
        public string CustVehFileSpec
        {
            get { return custVehFileSpec; }
            set { custVehFileSpec = value; }
        }

        #endregion session settings

        #region 12d settings

        /// <summary>
        /// Loaded from the saved MappingFile12d setting and edited in the grid through
        /// FileSpecEditor.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Default VPath mapping file:")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The mapping file to use on import to 12d. Leave blank unless overriding the mapping file that is automatically created in the 12d Project folder.")]
        [System.ComponentModel.Editor(typeof(FileSpecEditor), typeof(UITypeEditor))]
        public string UserVPathMappingFileSpec
        {
            get { return userVPathMappingFileSpec; }
            set { userVPathMappingFileSpec = value; }
        }
        
        /// <summary>
        /// Loaded from the saved ShowPreviewIn12d setting, and listed in settings12d so it can be
        /// hidden with the other 12d values.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.DisplayName("Show preview window:")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("Show the preview window by default on startup when running in 12d Model.")]
        public bool ShowPreviewWindow
        {
            get { return showPreviewWindow; }
            set { showPreviewWindow = value; }
        }

        /// <summary>
        /// The DefaultValue is given as a colour name, and ToXML also writes the colour by its
        /// Name.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Background string colour:")]
        [System.ComponentModel.DefaultValue(typeof(Drawings.Color), "Magenta")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The colour to draw background strings.")]
        public Drawings.Color BackgroundStringColor
        {
            get { return backgroundStringColor; }
            set { backgroundStringColor = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Macro folder 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The 12d macro folder.")]
        public string MacroFolder12d
        {
            get { return macroFolder12d; }
            set { macroFolder12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Project folder 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The 12d project folder.")]
        public string ProjectFolder12d
        {
            get { return projectFolder12d; }
            set { projectFolder12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Dot Project folder 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The 12d dot project folder.")]
        public string DotProjectFolder12d
        {
            get { return dotProjectFolder12d; }
            set { dotProjectFolder12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Vpath folder 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The Vpath folder associated with this project.")]
        public string VpathFolder12d
        {
            get { return vpathFolder12d; }
            set { vpathFolder12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Project Name 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The 12d project name.")]
        public string ProjectName12d
        {
            get { return projectName12d; }
            set { projectName12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("View Name 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The 12d view in which the last string was selected.")]
        public string ViewName12d
        {
            get { return viewName12d; }
            set { viewName12d = value; }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Macro panel name 12d:")]
        [System.ComponentModel.DefaultValue("")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("The macro panel name.")]
        public string PanelName12d
        {
            get { return panelName12d; }
            set { panelName12d = value; }
        }

        /// <summary>
        /// A window-handle auto-property that the constructor does not set, so it stays IntPtr.Zero
        /// until it is assigned.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("12d Macro Panel handle:")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("")]
        public IntPtr macroHwnd12d { get; set; }

        /// <summary>
        /// Loaded from saved settings; it is in the 12d list, so it is hidden and shown together
        /// with the other 12d values.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Debug print macro output:")]
        [System.ComponentModel.DefaultValue(false)]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("Debug print macro operations to the 12d output window and show the macro panel.  Requires a restart of VPath 12d macro.")]
        public bool MacroDebugPrint
        {
            get { return macroDebugPrint; }
            set { macroDebugPrint = value;}
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Delete work files:")]
        [System.ComponentModel.DefaultValue(true)]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("Delete VPath work files on exit.")]
        public bool DeleteWorkFiles12d
        {
            get { return deleteWorkFiles12d; }
            set { deleteWorkFiles12d = value; }
        }

        /// <summary>
        /// The constructor sets this to IntPtr.Zero.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("12d main window handle:")]
        [Category("Settings 12d")]
        [System.ComponentModel.Description("")]
        public IntPtr hwnd12d { get; set; }

        /// <summary>
        /// Created or loaded in LoadUserSettings; it is hidden from the grid and absent from
        /// settings12d, so Set12dPropertiesVisible never shows it. ToXML reads its envelope
        /// opacity, so it must not be null when ToXML runs.
        /// </summary>
        [Browsable(false)]
        public Options VPoptions { get; set; }
        
        /// <summary>
        /// Resolved in LoadUserSettings, which can replace the saved folder with a fallback folder.
        /// </summary>
        [Browsable(false)]
        public string UserDataFolderSpec
        {
            get { return userDataFolderSpec; }
            set { userDataFolderSpec = value; } 
        }

        /// <summary>
        /// Hidden by default, but listed in settings12d, so Set12dPropertiesVisible(true) makes it
        /// visible along with the other 12d values.
        /// </summary>
        [Browsable(false)]
        public string MappingFileSpec
        {
            get { return mappingFileSpec; }
            set { mappingFileSpec = value; }
        }

        #endregion 12d settings

        #region helper properties
        /// <summary>
        /// Read-only access to the session that was passed to the constructor.
        /// </summary>
        internal virtual Session Session
        {
            get { return session; }
        }

        #endregion

        #region Session Settings Methods (non-browsable)

        #region settings methods
        /// <summary>
        /// Copies the saved values from Properties.Settings.Default into the fields. It reads
        /// session.VehicleNames, so the session field must be set before this runs. The saved
        /// vehicle name is kept only when the session holds an entry for it, and that entry's
        /// VehicleName is used; otherwise the name falls back to DESIGN-SEMI.
        /// </summary>
        private void LoadUserSettings()
        {
            //
            // Load up the options.
            //

            VPoptions = new Options();

            if (Properties.Settings.Default.Options != null)
            {
                VPoptions = Properties.Settings.Default.Options;
            }

            //
            // Defaults
            //
            defaultVehicleName = session.VehicleNames.ContainsKey(Properties.Settings.Default.DefaultVehicleName) ? session.VehicleNames[Properties.Settings.Default.DefaultVehicleName].VehicleName : "DESIGN-SEMI";
            defaultCoeffFriction = Properties.Settings.Default.DefaultCoeff;
            defaultSideOfPath = Properties.Settings.Default.DefaultSideOfPath;
            defaultOutputEnvelope = Properties.Settings.Default.DefaultCreateEnvelope;
            defaultEnvelopeOffset = Properties.Settings.Default.DefaultEvelopeOffset;
            defaultIPcurveRadius = Properties.Settings.Default.DefaultIPcurveRadius;
            // Needed because the line above assigns the field directly and so bypasses the
            // DefaultIPcurveRadius setter, which would otherwise do this.
            IPAlignmentExShape.DefaultRadius = defaultIPcurveRadius;
            defaultMinimumRadiusCheckValue = Properties.Settings.Default.DefaultMinimumRadiusCheckValue;
			defaultCentreVehicleOutline = Properties.Settings.Default.DefaultCentreVehicleOutline;
            defaultEnableSteeringInputs = Properties.Settings.Default.DefaultEnableSteeringInputs;

			// 12d
            defaultsweptPathStringsToOutput = Properties.Settings.Default.DefaultsweptPathStringsToOutput;
            macroDebugPrint = Properties.Settings.Default.MacroDebugPrint;
            deleteWorkFiles12d = Properties.Settings.Default.DeleteWorkFiles12d;
            backgroundStringColor = Properties.Settings.Default.BackgroundStringColor;
            userDataFolderSpec = Properties.Settings.Default.UserDataFolder;
            userVPathMappingFileSpec = Properties.Settings.Default.MappingFile12d;
            showPreviewWindow = Properties.Settings.Default.ShowPreviewIn12d;

            // When the saved folder does not exist, the value becomes the product name under the
            // user's Personal folder, and that folder is created if needed. Any failure to create
            // it is swallowed, so userDataFolderSpec can still name a folder that does not exist.
            if (!Directory.Exists(userDataFolderSpec))
            {
                userDataFolderSpec = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Application.ProductName);

                try
                {
                    if (!Directory.Exists(userDataFolderSpec)) { Directory.CreateDirectory(userDataFolderSpec); }
                }
                catch (Exception)
                { }

            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// The order matters here: the session is stored before LoadUserSettings because that
        /// method reads its vehicle names. The session and 12d values are then reset on each
        /// construction rather than loaded, and the vehicle file specs are copied from the session.
        /// </summary>
        public SessionSettings(Session session)
        {
            this.session = session;
            LoadUserSettings();

            userNote = "";

            currentSessionFileSpec = "Untitled";
            macroFolder12d = "";
            projectFolder12d = "";
            projectName12d = "";
            panelName12d = "";
            viewName12d = "";
            vpathFolder12d = "";
            
            hwnd12d = IntPtr.Zero;
            stdVehFileSpec = session.StdVehicleFileSpec;
            custVehFileSpec = session.CustVehicleFileSpec;

            //initialise the settings list with all property names that can be toggled between visible and not visible
            settings12d = new List<string>();

            // These names must match the property names exactly, including case, because
            // SetBrowsableProperty looks each one up by name; the list includes MappingFileSpec,
            // which is otherwise hidden.
            settings12d.Add("BackgroundStringColor");
            settings12d.Add("MacroFolder12d");
            settings12d.Add("ProjectFolder12d");
            settings12d.Add("ProjectName12d");
            settings12d.Add("PanelName12d");
            settings12d.Add("macroHwnd12d");
            settings12d.Add("ViewName12d");
            settings12d.Add("VpathFolder12d");
            settings12d.Add("hwnd12d");
            settings12d.Add("MacroDebugPrint");
            settings12d.Add("DeleteWorkFiles12d");
            settings12d.Add("DotProjectFolder12d");
            settings12d.Add("UserVPathMappingFileSpec");
            settings12d.Add("MappingFileSpec");
            settings12d.Add("ShowPreviewWindow");
        }


        /// <summary>
        /// MemberwiseClone copies each field, so the copy and the original share the same session,
        /// settings12d list and Options object; a change made to any of these through one is seen
        /// through the other.
        /// </summary>
        public SessionSettings ShallowCopy()
        {
            //copies reference types - don't use while they're still reference types.
            return (SessionSettings)this.MemberwiseClone();
        }
        #endregion

        #region methods

        //call when the sessionSettings property of the grid is re-assigned to set the Browsable status of the Properties settings
        public void Set12dPropertiesVisible(bool IsBrowsable)
        {
            // Applies the same visibility to every name in settings12d; names with no matching
            // property are ignored.
            foreach (string propertyName in settings12d)
            {
                SetBrowsableProperty(propertyName, IsBrowsable);

            }

        }

        /// <summary>
        /// Sets the BrowsableAttribute state of a single property (i.e. show or hide a 12d-specific setting]
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <param name="IsBrowsable"></param>
        private void SetBrowsableProperty(string PropertyName, bool IsBrowsable = true)
        {
            // Looks the property up by name among this type's descriptors; a null result means
            // there is no such property, and nothing changes.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this.GetType())[PropertyName];

            if (descriptor != null)
            {
                // Gets the Browsable attribute from the descriptor and writes the new flag into a
                // private field through reflection. It tries a field named Browsable first and
                // then the auto-property backing field, which covers the two ways
                // BrowsableAttribute may store its flag.
                BrowsableAttribute attribute = (BrowsableAttribute)descriptor.Attributes[typeof(BrowsableAttribute)];

                (attribute.GetType().GetField("Browsable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase) ?? attribute.GetType().GetField("<Browsable>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)).SetValue(attribute, IsBrowsable);
            }

        }


        #endregion

        #endregion

        #region ToXML
        /// <summary>
        /// Builds a SessionSettings element with one child element for each value listed below.
        /// Values such as the note, the vehicle file specs, the panel name and the debug and delete
        /// flags are not written. Enums are written by name, numbers through ToString and the
        /// colour by its Name.
        /// </summary>
        internal XElement ToXML()
        {
            XElement xe = new XElement("SessionSettings");
            
            xe.Add(
                new XElement("DefaultVehicleName", this.defaultVehicleName),
                new XElement("DefaultCoeffFriction", defaultCoeffFriction),
                new XElement("DefaultSideOfPath", defaultSideOfPath.ToString()),
                new XElement("DefaultSweptPathStringsToOutput", defaultsweptPathStringsToOutput.ToString()),
                new XElement("DefaultOutputEnvelope", defaultOutputEnvelope.ToString()),
                new XElement("DefaultEnvelopeOffset", defaultEnvelopeOffset.ToString()),
                new XElement("DefaultTransparencyForEnvelope", VPoptions.Element.EnvelopeOpacity.ToString()),
                new XElement("DefaultIPcurveRadius", defaultIPcurveRadius.ToString()),
                new XElement("DefaultMinimumRadiusCheckValue", defaultMinimumRadiusCheckValue.ToString()),
                new XElement("ApplicationMode", applicationMode.ToString()),
                new XElement("TranslateDistanceX", translateDistanceX.ToString()),
                new XElement("TranslateDistanceY", translateDistanceY.ToString()),
                new XElement("CurrentSessionFileSpec", currentSessionFileSpec),
                new XElement("BackgroundStringColor", backgroundStringColor.Name),
                new XElement("MacroFolder12d", macroFolder12d),
                new XElement("ProjectFolder12d", projectFolder12d),
                new XElement("VpathFolder12d", vpathFolder12d),
                new XElement("ProjectName12d", projectName12d),
                new XElement("ViewName12d", viewName12d)
            );


            return xe;
        }
        #endregion
    }

    /// <summary>
    /// A StringConverter that reports standard values as supported, which tells a grid to offer a
    /// list of values for any property that uses it.
    /// </summary>
    public class SweptPathStringsToOutputConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        { return true; }
    }
}
