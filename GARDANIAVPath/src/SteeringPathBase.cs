/*
 * Holds the user-editable settings of one steering path and the swept-path results computed for
 * it, exposing the settings to a property grid through the component-model attributes on each
 * property. The protected constructor seeds the settings from the session's defaults and builds
 * the hint and hidden-property lists. Once vpCoreSweptPath holds vehicle positions,
 * MoveCurrentVehicleOutlinePosition steps CurrentVehicleOutlineIndex through them.
 * SetCentrePointForDrawing and GetCurrentVehiclePositionInfo read the position at that index, and
 * CreateVPStrings flattens every position into labelled points. Derived types supply
 * CanRunVPathCore and can override the empty geometry and hint-list hooks.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

using System.Linq;

using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GARDANIA.VPath.Vehicles;

using GARDANIA.VPathCore;

using System.Xml.Linq;


namespace GARDANIA.VPath
{
    [DefaultProperty("VehicleName")]
    public abstract partial class SteeringPathBase
    {
        /// <summary>
        /// Backs SingleLayerOutput. The protected constructor sets it to true before any session
        /// defaults are read, so it is true whether or not SessionSettings exists.
        /// </summary>
        bool singleLayerOutput;

        string vehicleName;
        string vehiclePropertyDescription;
        string vehicleDescription;
        string vehicleDefinitionFile;

        /// <summary>
        /// Set from the session default only when SessionSettings is non-null. Otherwise it stays
        /// 0.0, because the DefaultValue attribute on CoeffFriction only affects how the property
        /// grid shows and resets the value; it never assigns the field.
        /// </summary>
        double coeffFriction;
        EnumVehLocationOnSteeringPath sideOfPath;
        double evenIntervalDistance;

        string userNote;

        double vehOutlineInterval;
        EnumSweptPathStringsToOutput sweptPathStringsToOutput;

        bool outputEnvelope;
        double envelopeOffset;
        /// <summary>
        /// Holds a whole percentage. The constructor builds it from a fraction by multiplying by
        /// 100 and casting to int, which truncates: 0.305 becomes 30.
        /// </summary>
        int opacityForEnvelope;
        bool showInfoText;


        string exportModelName;

        Enum12dImportOption overwriteOrAdd;

        bool create3Denvelope;
        string tinForDrape;
        double vehicleHeight;

        string mappingFileSpec;

        double minimumRadiusCheckValue;
        double smallResidualMoment;
        double vehicleAngle;

        /// <summary>
        /// Filled by derived types through BuildExportModelNameHintList; the base hook adds
        /// nothing.
        /// </summary>
        List<string> exportModelnameHints;

        /// <summary>
        /// After BuildFunctionNameHintList this list holds exactly one entry, the steering path
        /// name.
        /// </summary>
        List<string> functionNameHints;
        bool vPathHasBeenRun;

        // Use these flags to show/hide properties in the property grid
        bool isCheckedInTree;
        /// <summary>
        /// Property names grouped so the constructor can hide related properties together; the
        /// constructor fills all three lists.
        /// </summary>
        List<string> PropertiesToHide12d;
        List<string> PropertiesToHide3Denvelope;
        List<string> PropertiesToHideFunctionName;

        /// <summary>
        /// NonSerializedAttribute applies to the session field declared under it, so binary
        /// serialization leaves that field out.
        /// </summary>
        [NonSerialized]
        protected Session session;
        List<string> availableVehicleCategories;
        Dictionary<string, VehicleNameDescriptionSource> availableVehicleNames;
        /// <summary>
        /// Refilled from scratch by each CreateVPStrings call; it is created only by the protected
        /// constructor.
        /// </summary>
        List<vpStringPoint> vpstringPoints;

        internal SteeringPathType Type;
        /// <summary>
        /// Source of every vehicle position read here. It must be assigned before CreateVPStrings,
        /// SetCentrePointForDrawing, MoveCurrentVehicleOutlinePosition or
        /// GetCurrentVehiclePositionInfo is called, since none of them check it for null.
        /// </summary>
        internal SweptPath vpCoreSweptPath;

        internal SteeringPath vpCoreSteeringPath;
        internal GARDANIA.VPathCore.Vehicle vpCoreVeh;

        /// <summary>
        /// Rebuilt by the PolyLinePoints setter. GetCurrentVehiclePositionInfo indexes this list
        /// with the same CurrentVehicleOutlineIndex it uses for vpCoreSweptPath.VehPos, so that
        /// index must be valid in both lists.
        /// </summary>
        List<PolyLineAlignmentPoint> steeringPathPoints;
        public List<CGpoint2D> EnvelopeStringPoints;
        List<CGpoint2D> polyLinePoints;

        public abstract string CanRunVPathCore();

        [
        Browsable(true),
        Category("02: Output Settings"),
        DefaultValue(true),
        Description("True: Output all content to single layer.\n\nFalse: Output each component to its own layer"),
        ]
        public bool SingleLayerOutput
        {
            get
            {
                return singleLayerOutput;
            }
            set
            {
                singleLayerOutput = value;
            }
        }



        /// <summary>
        /// Editor and TypeConverter give the grid a vehicle picker and conversion for this value.
        /// The "DESIGN-SEMI" DefaultValue is not assigned anywhere here; the constructor copies the
        /// session's DefaultVehicleName instead.
        /// </summary>
        [
        Description("The Vehicle Name for the swept path."),
        DisplayName("Vehicle Name:"),
        Category("01: Input Settings"),
        DefaultValue("DESIGN-SEMI"),
        ReadOnly(false),
        Browsable(true),
        Editor(typeof(VehicleSelector), typeof(UITypeEditor)),
        TypeConverter(typeof(TypeConvertorVehName))
        ]
        public string VehicleName
        {
            get
            {
                return vehicleName;
            }
            set
            {
                vehicleName = value;
            }
        }

        [
        Description("The Vehicle property description for the selected vehicle."),
        DisplayName("Vehicle Property Description:"),
        Category("03: Information"),
        DefaultValue(""),
        ReadOnly(true),
        Browsable(false)
        ]
        public string VehiclePropertyDescription
        {
            get
            {
                return vehiclePropertyDescription;
            }
            set
            {
                vehiclePropertyDescription = value;
            }
        }

        [
        Description("The Vehicle description for the selected vehicle."),
        DisplayName("Vehicle Description:"),
        Category("03: Information"),
        DefaultValue(""),
        ReadOnly(true),
        Browsable(true)
        ]
        public string VehicleDescription
        {
            get
            {
                return vehicleDescription;
            }
            set
            {
                vehicleDescription = value;
            }
        }

        [
        Description("The Definition File for this Vehicle."),
        DisplayName("Vehicle File:"),
        Category("03: Information"),
        DefaultValue(""),
        ReadOnly(true),
        Browsable(true)
        ]
        public string VehicleDefinitionFile
        {
            get
            {
                return vehicleDefinitionFile;
            }
            set
            {
                vehicleDefinitionFile = value;
            }
        }

        [
        Description("Coefficient of friction - 1.0 for dry conditions, 0.3 for wet (0.3 recommended for design checking)."),
        DisplayName("Coefficient of friction:"),
        Category("01: Input Settings"),
        DefaultValue(0.30),
        ReadOnly(false),
        Browsable(true),
        TypeConverter(typeof(TypeConverterCoeff))
        ]
        public double CoeffFriction
        {
            get
            {
                return coeffFriction;
            }
            set
            {
                coeffFriction = value;
            }
        }

        [
        Description("The placement of the vehicle relative to the steering path."),
        DisplayName("Side of path:"),
        Category("01: Input Settings"),
        DefaultValue(EnumVehLocationOnSteeringPath.Left),
        ReadOnly(false),
        Browsable(true)
        ]
        public EnumVehLocationOnSteeringPath SideOfPath
        {
            get
            {
                return sideOfPath;
            }
            set
            {
                sideOfPath = value;
            }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false). Nothing shown in this class sets it, so it
        /// keeps its type default of 0.0 unless assigned elsewhere.
        /// </summary>
        [
        Browsable(false),
        DisplayName("Interval:"),
        DefaultValue(1.0),
        Category("01: Input Settings"),
        Description("The nominal even interval distance for the steering path points.")
        ]
        public double EvenIntervalDistance
        {
            get
            {
                return evenIntervalDistance;
            }
            set
            {
                evenIntervalDistance = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Note:"),
        DefaultValue(""),
        Category("01: Input Settings"),
        Description("User note for this steering path."),
        Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))
        ]
        public string UserNote
        {
            get
            {
                return userNote;
            }
            set
            {
                userNote = value;
            }
        }


        [
        Description("Vehicle outline interval for output."),
        DisplayName("Outline interval:"),
        Category("02: Output Settings"),
        DefaultValue(0.0),
        ReadOnly(false),
        Browsable(true)
        ]
        public double VehOutlineInterval
        {
            get
            {
                return vehOutlineInterval;
            }
            set
            {
                vehOutlineInterval = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Vehicle Path points:"),
        DefaultValue(EnumSweptPathStringsToOutput.Main),
        Category("02: Output Settings"),
        Description("Select a Swept Path string output option. ('Main' is the front two points of the first unit plus the points of maximum off-track on the last unit)")
        ]
        public EnumSweptPathStringsToOutput SweptPathStringsToOutput
        {
            get
            {
                return sweptPathStringsToOutput;
            }
            set
            {
                sweptPathStringsToOutput = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Envelope:"),
        DefaultValue(true),
        Category("02: Output Settings"),
        Description("Output the Vehicle envelope.")
        ]
        public bool OutputEnvelope
        {
            get
            {
                return outputEnvelope;
            }
            set
            {
                outputEnvelope = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Envelope offset:"),
        DefaultValue(0.5),
        Category("02: Output Settings"),
        Description("Offset the Vehicle envelope."),
        TypeConverter(typeof(TypeConverterEnvelope))
        ]
        public double EnvelopeOffset
        {
            get
            {
                return envelopeOffset;
            }
            set
            {
                envelopeOffset = value;
            }
        }

        /// <summary>
        /// Whole percent from 0 to 100, matching the constructor's conversion from the session's
        /// fractional opacity.
        /// </summary>
        [
        Browsable(true),
        DisplayName("Opacity for envelope:"),
        DefaultValue(30),
        Category("02: Output Settings"),
        Description("(%) The opacity-level describes the transparency-level, where 100% is not transparent at all and 0% is completely transparent."),
        TypeConverter(typeof(OpacityListConverter))
        ]
        public int OpacityForEnvelope
        {
            get
            {
                return opacityForEnvelope;
            }
            set
            {
                opacityForEnvelope = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Show information:"),
        DefaultValue(false),
        Category("02: Output Settings"),
        Description("Show swept path information on the drawing.")
        ]
        public bool ShowInfoText
        {
            get
            {
                return showInfoText;
            }
            set
            {
                showInfoText = value;
            }
        }


        [
        Description("The model name of the exported swept path results."),
        DisplayName("Export Model Name:"),
        Category("02: Output Settings"),
        DefaultValue("VPath Swept Paths"),
        ReadOnly(false),
        Browsable(true),
        TypeConverter(typeof(TypeConverterExportModelNames)),
        ]
        public string ExportModelName
        {
            get
            {
                return exportModelName;
            }
            set
            {
                exportModelName = value;
            }
        }

        [
        Description("Select 'Overwrite' or 'Add' to a 12d Model if existing."),
        DisplayName("Export Model Option:"),
        Category("02: Output Settings"),
        DefaultValue(Enum12dImportOption.Overwrite),
        ReadOnly(false),
        Browsable(true)
        ]
        public Enum12dImportOption OverwriteOrAdd
        {
            get
            {
                return overwriteOrAdd;
            }
            set
            {
                overwriteOrAdd = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Create 3D Envelope:"),
        DefaultValue(false),
        ReadOnly(false),
        Category("02: Output Settings"),
        Description("Create a 3D envelope in 12d Model.")
        ]
        public bool Create3Denvelope
        {
            get
            {
                return create3Denvelope;
            }
            set
            {
                create3Denvelope = value;
            }
        }

        [
        Description("The existing 12d tin of the road surface."),
        DisplayName("Road surface tin:"),
        Category("02: Output Settings"),
        DefaultValue(""),
        ReadOnly(false),
        Browsable(true),
        TypeConverter(typeof(ProjectTins))
        ]
        public string TinForDrape
        {
            get
            {
                return tinForDrape;
            }
            set
            {
                tinForDrape = value;
            }
        }

        [
        Browsable(true),
        DisplayName("Vehicle height:"),
        DefaultValue(3.0),
        Category("02: Output Settings"),
        Description("Vehicle height - the height above the tin surface for the top of the envelope.")
        ]
        public double VehicleHeight
        {
            get
            {
                return vehicleHeight;
            }
            set
            {
                vehicleHeight = value;
            }
        }

        [
        Browsable(true),
        ReadOnly(true),
        DisplayName("VPath mapping file:"),
        Category("02: Output Settings"),
        Description("12d Mapping file for VPath models.")
        ]
        public string MappingFileSpec
        {
            get
            {
                return mappingFileSpec;
            }
            set
            {
                mappingFileSpec = value;
            }
        }



        [
        Browsable(true),
        DisplayName("Check Radius:"),
        DefaultValue(15.0),
        Category("03: Information"),
        Description("Check for radius values on the steering path that are less than this value.")
        ]
        public double MinimumRadiusCheckValue
        {
            get
            {
                return minimumRadiusCheckValue;
            }
            set
            {
                minimumRadiusCheckValue = value;
            }
        }

        [
        Browsable(true),
        ReadOnly(true),
        DisplayName("Total length."),
        Category("03: Information"),
        Description("Total length of the vehicle.")
        ]
        public double FullVehicleLength
        {
            // Prefers the standard vehicle when vehEdStd is set and falls back to vehEdCus
            // otherwise, so at least one of the two must be assigned before this is read.
            get
            {
                if (this.vehEdStd != null) return this.vehEdStd.GetVehicleLength();
                else return this.vehEdCus.GetVehicleLength();
            }
        }

        /// <summary>
        /// The constructor assigns 0.000001, which equals the 1.0E-06 DefaultValue, so the grid
        /// shows a new path's value as unchanged.
        /// </summary>
        [
        Browsable(false),
        DisplayName("Small residual moment:"),
        DefaultValue(1.0E-06),
        Category("04: Debug"),
        Description("Small residual moment.")
        ]
        public double SMALL_ResidualMoment
        {
            get
            {
                return this.smallResidualMoment;
            }
            set
            {
                this.smallResidualMoment = value;
            }

        }

        [
        Browsable(false),
        DisplayName("Vehicle angle:"),
        DefaultValue(0.0),
        Category("04: Debug"),
        Description("Vehicle angle relative to the bearing of the first point in the steering path. (+- 0 to 180.0 decimal degrees)")
        ]
        public double VehicleAngle
        {
            get
            {
                return this.vehicleAngle;
            }
            set
            {
                this.vehicleAngle = value;
            }
        }

        /// <summary>
        /// A new GUID string is created for each path built through the protected constructor. The
        /// internal parameterless constructor leaves it null.
        /// </summary>
        [
        Browsable(false),
        ReadOnly(true),
        DisplayName("Steering Path ID:"),
        Category("04: Debug"),
        Description("GUID")
        ]
        public string SteeringPathID
        {
            get;
            set;
        }




        [
        Browsable(false)
        ]
        public List<string> ExportModelnameHints
        {
            get
            {
                return exportModelnameHints;
            }
            set
            {
                exportModelnameHints = value;
            }
        }

        [
        Browsable(false)
        ]
        public List<string> FunctionNameHints
        {
            get
            {
                return functionNameHints;
            }
            set
            {
                functionNameHints = value;
            }
        }

        [
        Browsable(false)
        ]
        public bool VPathHasBeenRun
        {
            get
            {
                return vPathHasBeenRun;
            }
            set
            {
                vPathHasBeenRun = value;
            }
        }

        [
        Browsable(false)
        ]
        public bool IsCheckedInTree
        {
            get
            {
                return isCheckedInTree;
            }
            set
            {
                isCheckedInTree = value;
            }
        }

        /// <summary>
        /// Clears and refills the list, so calling it again never duplicates the name.
        /// FunctionNameHints must already be non-null; the constructor creates it before calling
        /// this.
        /// </summary>
        public void BuildFunctionNameHintList()
        {
            this.FunctionNameHints.Clear();
            this.FunctionNameHints.Add(this.SteeringPathName);
        }

        /// <summary>
        /// Empty in the base class; derived types override it to fill ExportModelnameHints.
        /// </summary>
        public virtual void BuildExportModelNameHintList()
        {
        }

        /// <summary>
        /// Empty virtual hook, so calling it on the base type does nothing.
        /// </summary>
        public virtual void ProcessAlignmentGeometry()
        {

        }

        public virtual void CalculateInterpolatedPoints()
        {
        }

        [Browsable(false)]
        public string SteeringPathName
        {
            get;
            set;
        }


        [Browsable(false)]
        public double StartX
        {
            get;
            set;
        }
        [Browsable(false)]
        public double StartY
        {
            get;
            set;
        }
        [Browsable(false)]
        public double StartBearing
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool DrawOnTop
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool CheckedInTree
        {
            get;
            set;
        }

        [Browsable(false)]
        public int CurrentVehicleOutlineIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Written only by SetCentrePointForDrawing, which resets it to PointF.Empty before
        /// computing a new centre.
        /// </summary>
        [Browsable(false)]
        public PointF CentrePointForDrawing
        {
            get;
            private set;
        }

        /// <summary>
        /// Virtual, so derived types can intercept setting the session. The constructor assigns
        /// through this property, not the field.
        /// </summary>
        internal virtual Session Session
        {
            get
            {
                return session;
            }
            set
            {
                session = value;
            }
        }

        /// <summary>
        /// Reads the session's list on every access instead of a cached copy, so the session must
        /// be set; after the parameterless constructor it is null.
        /// </summary>
        [Browsable(false),
        ReadOnly(true)
        ]
        public List<string> AvailableVehicleCategories
        {
            get
            {
                return session.VehicleCategories;
            }
        }

        /// <summary>
        /// Like AvailableVehicleCategories, this returns the session's live dictionary and needs a
        /// non-null session.
        /// </summary>
        [Browsable(false),
        ReadOnly(true)
        ]
        public Dictionary<string, VehicleNameDescriptionSource> AvailableVehicleNames
        {
            get
            {
                return session.VehicleNames;
            }
        }

        /// <summary>
        /// Get a collection of string points that GARDANIA Swept path produces.
        /// </summary>
        [Browsable(false)]
        public List<vpStringPoint> VPstringPoints
        {
            get
            {
                return vpstringPoints;
            }
        }

        [Browsable(false)]
        public List<PolyLineAlignmentPoint> SteeringPathPoints
        {
            get
            {
                return steeringPathPoints;
            }
            set
            {
                steeringPathPoints = value;
            }
        }

        [Browsable(false)]
        public List<CGpoint2D> PolyLinePoints
        {
            get
            {
                return polyLinePoints;
            }
            // Order matters here. The new list is stored first, then steeringPathPoints is cleared
            // and refilled with one alignment point per input point, each holding a fresh
            // CGpoint2D with the same X and Y. CalculatePolyLineGeometry runs only after that.
            // Setting three points yields exactly three steering path points. A null value or a
            // null steeringPathPoints throws in the loop.
            set
            {
                polyLinePoints = value;
                steeringPathPoints.Clear();
                foreach (CGpoint2D singlePoint in polyLinePoints)
                {
                    steeringPathPoints.Add(new PolyLineAlignmentPoint(new CGpoint2D(singlePoint.X, singlePoint.Y)));

                }
                this.CalculatePolyLineGeometry();

            }
        }

        /// <summary>
        /// Standard vehicle used by FullVehicleLength in preference to vehEdCus.
        /// </summary>
        [Browsable(false)]
        internal Vehicles.Vehicle vehEdStd
        {
            get;
            set;
        }
        [Browsable(false)]
        internal Vehicles.CustomVehicle vehEdCus
        {
            get;
            set;
        }

        /// <summary>
        /// These three lists are initialised at their declaration, so they exist even after the
        /// parameterless constructor, unlike the lists created in the protected constructor.
        /// </summary>
        public List<List<CGpoint2D>> EnvelopeUnionPolygons = new List<List<CGpoint2D>>();
        public List<List<CGpoint2D>> EnvelopeUnionPolygonsExpanded = new List<List<CGpoint2D>>();
        public List<List<CGpoint2D>> EnvelopeUnionOffsetPolygons = new List<List<CGpoint2D>>();

        /// <summary>
        /// Leaves session, the point lists, the hint lists and the hide lists null. Members that
        /// use them fail until they are assigned.
        /// </summary>
        internal SteeringPathBase()
        {
        }

        /// <summary>
        /// Sets up everything else in this class. Name is stored before BuildFunctionNameHintList
        /// runs, so the hint list gets the real name.
        /// </summary>
        protected SteeringPathBase(string Name, Session Session)
        {
            this.SingleLayerOutput = true;
            this.Session = Session;
            SteeringPathName = Name;
            SteeringPathID = Guid.NewGuid().ToString();
            this.vpstringPoints = new List<vpStringPoint>();
            new GARDANIA.VPathCore.Vehicle();
            this.EnvelopeStringPoints = new List<CGpoint2D>();
            this.steeringPathPoints = new List<PolyLineAlignmentPoint>();


            // These four defaults are fixed and do not come from the session settings.
            create3Denvelope = false;
            tinForDrape = "";
            vehicleHeight = 3.0;
            userNote = "";

            // Without SessionSettings the vehicle name stays null, friction stays 0.0, and the
            // envelope, radius and output options keep their type defaults, including the first
            // value of each enum.
            if (Session.SessionSettings != null)
            {
                this.VehicleName = Session.SessionSettings.DefaultVehicleName;
                this.coeffFriction = Session.SessionSettings.DefaultCoeffFriction;
                this.sideOfPath = Session.SessionSettings.DefaultSideOfPath;

                this.outputEnvelope = Session.SessionSettings.DefaultOutputEnvelope;
                // The session stores opacity as a fraction; multiplying by 100 and truncating
                // gives the percentage the grid lists, for example 0.3 gives 30.
                this.opacityForEnvelope = (int)(Session.SessionSettings.VPoptions.Element.EnvelopeOpacity * 100);
                this.envelopeOffset = Session.SessionSettings.DefaultEnvelopeOffset;
                this.minimumRadiusCheckValue = Session.SessionSettings.DefaultMinimumRadiusCheckValue;
                this.sweptPathStringsToOutput = Session.SessionSettings.DefaultSweptPathStringsToOutput;
                this.overwriteOrAdd = Enum12dImportOption.Overwrite;

            }

            // Both lists must exist before BuildFunctionNameHintList, which clears and adds to
            // FunctionNameHints without a null check.
            exportModelnameHints = new List<string>();
            functionNameHints = new List<string>();
            BuildFunctionNameHintList();
            vPathHasBeenRun = false;




            // setup properties to hide for property grid
            PropertiesToHide12d = new List<string>();
            PropertiesToHide12d.Add("Create12dFunction");
            PropertiesToHide12d.Add("OverwriteOrAdd");
            PropertiesToHide12d.Add("MappingFileSpec");
            PropertiesToHide12d.Add("Create3Denvelope");
            PropertiesToHide12d.Add("TinForDrape");
            PropertiesToHide12d.Add("VehicleHeight");

            // Only the two properties tied to the 3D envelope, a subset of the 12d list above.
            PropertiesToHide3Denvelope = new List<string>();
            PropertiesToHide3Denvelope.Add("TinForDrape");
            PropertiesToHide3Denvelope.Add("VehicleHeight");

            PropertiesToHideFunctionName = new List<string>();
            PropertiesToHideFunctionName.Add("FunctionName12D");

            // When running inside 12d this reads Session.SessionSettings.MappingFileSpec without
            // checking SessionSettings for null, so that object must exist in 12d sessions. It
            // then passes false to both visibility helpers for the 3D envelope and function-name
            // properties.
            if (this.Session.IsIn12d)
            {
                this.MappingFileSpec = Session.SessionSettings.MappingFileSpec;
                this.Set3DenvelopePropertiesVisible(false);
                this.SetFunctionNamePropertiesVisible(false);
            }

            this.SMALL_ResidualMoment = 0.000001;

            this.vehicleAngle = 0.0;

        }


        /// <summary>
        /// Replaces every character that is not an ASCII letter, digit or whitespace with a space,
        /// splits on single spaces while dropping empty pieces, and rejoins with one space. For
        /// example, "Lane-1 / (A)" becomes "Lane 1    A " and then "Lane 1 A". Tabs and newlines
        /// match \s and are kept, and they are not split on. An input with no letters or digits
        /// gives "".
        /// </summary>
        internal string Clean12dName(string nameToClean)
        {
            string[] words = System.Text.RegularExpressions.Regex.Replace(nameToClean, @"[^a-zA-Z0-9\s]", " ").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            return String.Join(" ", words);
        }

        /// <summary>
        /// Returns "" when there are no steering path points. Otherwise it joins the full type
        /// name, vehicle name, overall length, chainage, radius, steering angle and side of path
        /// into one line. Numbers are formatted to two decimals, so 12.3456 shows as "12.35". The
        /// steering angle is converted from radians to degrees first. CurrentVehicleOutlineIndex
        /// must be valid for both steeringPathPoints and VehPos.
        /// </summary>
        internal virtual string GetCurrentVehiclePositionInfo()
        {
            string result = "";

            if (this.steeringPathPoints.Count > 0)
            {
                System.Text.StringBuilder theMessage = new System.Text.StringBuilder(this.GetType().ToString() + " - ");
                theMessage.Append(this.VehicleName);
                theMessage.Append(String.Format(" ({0:0.00}m) ", this.GetVehicleOverallLength()));
                theMessage.Append(" - Chainage: " + String.Format("{0:0.00}", this.steeringPathPoints[this.CurrentVehicleOutlineIndex].Chainage));
                theMessage.Append(" - SteeringPath Radius: " + String.Format("{0:0.00}", this.steeringPathPoints[this.CurrentVehicleOutlineIndex].Radius));
                theMessage.Append(" - Steering Angle (Deg): " + String.Format("{0:0.00}", COGOConvert.Radians2DecimalDegrees(this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].SteeringAngle)));
                theMessage.Append(" - Vehicle on the " + this.sideOfPath.ToString());
                result = theMessage.ToString();
            }
            return result;
        }

        /// <summary>
        /// Translation is applied only when the runtime full type name is one of the four listed
        /// names; any other type ignores both arguments. The offset is subtracted in double before
        /// converting to float. Float keeps about seven significant digits, so a raw coordinate
        /// such as 500000.123 would come out as 500000.125.
        /// </summary>
        public void SetCentrePointForDrawing(double translateX = 0.0, double translateY = 0.0)
        {
            string sptType = this.GetType().ToString();
            double offsetX = 0.0;
            double offsetY = 0.0;
            if (sptType == @"GARDANIA.VPath.SteeringPath12D" ||
                sptType == @"GARDANIA.VPath.SteeringPathTurnAngle" ||
                sptType == @"GARDANIA.VPath.SteeringPathSegments" ||
                sptType == @"GARDANIA.VPath.SteeringPathInputs")
            {
                offsetX = translateX;
                offsetY = translateY;
            }
            // Resetting first means a position with no units leaves the centre as PointF.Empty
            // rather than the previous value.
            this.CentrePointForDrawing = PointF.Empty;
            if (this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos.Count() > 0)
            {
                double APx = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].AL.X;
                double APy = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].AL.Y;
                double BPx = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].BL.X;
                double BPy = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].BL.Y;
                double backAxleFrontHitch = this.vpCoreSweptPath.Veh.Units[0].FO;
                double ARx = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].AR.X;
                double ARy = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].AR.Y;
                double BRx = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].BR.X;
                double BRy = this.vpCoreSweptPath.VehPos[this.CurrentVehicleOutlineIndex].UnitPos[0].BR.Y;
                double new1N, new1E, new2N, new2E, dist;
                double centreX, centreY;
                // LocateLine is called with the first unit's FO distance on the left pair AL to BL
                // and the right pair AR to BR. The gap between the two results is measured, and
                // LocateLine is called again with half that gap from the first result toward the
                // second. Its outputs become the centre.
                GARDANIA.COGO.Cmds.LocateLine(APx, APy, BPx, BPy, backAxleFrontHitch, out new1N, out new1E);
                GARDANIA.COGO.Cmds.LocateLine(ARx, ARy, BRx, BRy, backAxleFrontHitch, out new2N, out new2E);
                dist = GARDANIA.COGO.Cmds.PointsDistance(new1N, new1E, new2N, new2E);
                GARDANIA.COGO.Cmds.LocateLine(new1N, new1E, new2N, new2E, dist / 2.0, out centreX, out centreY);
                this.CentrePointForDrawing = new PointF(Convert.ToSingle(centreX - offsetX), Convert.ToSingle(centreY - offsetY));
            }


        }

        /// <summary>
        /// 1 steps forward and wraps from the last position to 0. -1 steps back and wraps from 0 to
        /// the last position. 0 resets to the first position, and any other value jumps to the
        /// last. With 5 positions: index 4 and 1 gives 0, index 0 and -1 gives 4, and 7 or -3 gives
        /// 4. With no positions, -1 and the catch-all set the index to -1.
        /// </summary>
        public void MoveCurrentVehicleOutlinePosition(int direction)
        {
            if (direction == 1)//Move forwards one position from current position
            {
                if (CurrentVehicleOutlineIndex < this.vpCoreSweptPath.VehPos.Count() - 1)
                {
                    CurrentVehicleOutlineIndex++;
                }
                else
                {
                    CurrentVehicleOutlineIndex = 0;
                }

            }
            else if (direction == -1)//Move backwards one position from current position
            {
                if (CurrentVehicleOutlineIndex > 0)
                {
                    CurrentVehicleOutlineIndex--;
                }
                else
                {
                    CurrentVehicleOutlineIndex = this.vpCoreSweptPath.VehPos.Count() - 1;
                }
            }
            else if (direction == 0)//Zero
            {
                CurrentVehicleOutlineIndex = 0;
            }
            else//Move to the last position
            {
                CurrentVehicleOutlineIndex = this.vpCoreSweptPath.VehPos.Count() - 1;
            }

        }

        /// <summary>
        /// Clears vpstringPoints first, so a failed call leaves it empty rather than holding stale
        /// points. Returns "" on success and a message when VehPos has one position or none.
        /// </summary>
        public string CreateVPStrings()
        {
            string msg = "";
            vpstringPoints.Clear();
            if (this.vpCoreSweptPath.VehPos.Count > 1)
            {
                // For each position p, adds one "CSP" point from p1, then nine points per unit
                // labelled with a 1-based unit suffix, such as "AL1" or "TP2". The list therefore
                // holds positions × (1 + 9 × units) entries. For example, 100 positions of a
                // two-unit vehicle give 100 × 19 = 1900 points.
                for (int p = 0; p < this.vpCoreSweptPath.VehPos.Count; p++)
                {
                    vpstringPoints.Add(new vpStringPoint("CSP", p, this.vpCoreSweptPath.VehPos[p].p1.X, this.vpCoreSweptPath.VehPos[p].p1.Y));
                    for (int i = 0; i < this.vpCoreSweptPath.VehPos[p].UnitPos.Count; i++)
                    {
                        vpstringPoints.Add(new vpStringPoint("AL" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].AL.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].AL.Y));
                        vpstringPoints.Add(new vpStringPoint("AR" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].AR.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].AR.Y));
                        vpstringPoints.Add(new vpStringPoint("BL" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].BL.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].BL.Y));
                        vpstringPoints.Add(new vpStringPoint("BR" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].BR.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].BR.Y));
                        vpstringPoints.Add(new vpStringPoint("CL" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].CL.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].CL.Y));
                        vpstringPoints.Add(new vpStringPoint("CR" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].CR.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].CR.Y));
                        vpstringPoints.Add(new vpStringPoint("WL" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].WL.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].WL.Y));
                        vpstringPoints.Add(new vpStringPoint("WR" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].WR.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].WR.Y));
                        vpstringPoints.Add(new vpStringPoint("TP" + (i + 1).ToString(), p, this.vpCoreSweptPath.VehPos[p].UnitPos[i].TP.X, this.vpCoreSweptPath.VehPos[p].UnitPos[i].TP.Y));

                    }

                }
            }
            else
            {
                msg = "Can't create swept path strings - no vehicle positions from vpCoreSweptPath";
            }
            return msg;
        }
    }
}
