/*
 * Holds a steering path taken from a picked 12d string, together with the 12d names, model and
 * string identifiers and output options that go with it. Assigning the picked points through
 * SteeringPathPoints12D resamples them at EvenIntervalDistance into the base PolyLinePoints, which
 * drawing and the base path logic use. The class also builds export model name hints from the
 * vehicle, side and selection, and checks the inputs before a run. It saves its state to XML and
 * reads it back, where the points must be reassigned after the base properties load so that
 * resampling uses the loaded interval.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

using System.Drawing.Design;

using GARDANIA.Interop12D;
using GARDANIA.COGO;

using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    public class SteeringPath12D : SteeringPathBase
    {
        /// <summary>
        /// Selected string name; the getter turns null into an empty string so the Length checks in
        /// the hint builder can read it safely.
        /// </summary>
        private string selectedName12d;
        /// <summary>
        /// Set equal to selectedName12d whenever the object is loaded from XML.
        /// </summary>
        private string lastSelectedName12d;
        private bool create12dFunction;
        private string functionName12D;

        private string selectedStringModel12d;
        private string selectedModelUID12d;
        private string selectedStringUID12d;
        private string selectedStringType12d;
        /// <summary>
        /// Stored and saved as a plain integer; nothing in this class reads its value beyond saving
        /// it and showing it in GetStringInfo.
        /// </summary>
        private int selectedStringPickDir12d;
        private string selectedViewName;

        /// <summary>
        /// The raw picked vertices, before resampling; the constructor creates it empty so
        /// ProcessAlignmentGeometry never starts from a null list.
        /// </summary>
        private List<CGpoint2D> steerinpathPoints12D;


        [Description("The selected 12d string as a steering path.")]
        [DisplayName("Steering path 12d:")]
        [Category("01: Input Settings")]
        [DefaultValue("Pick a 12d string.....")]
        [Editor(typeof(CustomUITypeEditorPick12dString), typeof(UITypeEditor))]
        [TypeConverter(typeof(TypeConvertorPickString))]
        [ReadOnly(false)]
        [Browsable(true)]
        public string SelectedName12d
        {
            // Lazy replacement of null with an empty string, so callers and the editor never see
            // null after the first read.
            get { if (selectedName12d == null) selectedName12d = ""; return selectedName12d; }
            set
            {
                selectedName12d = value;
            }
        }

        [Browsable(false)]
        public string LastSelectedName12d
        {
            get { if (lastSelectedName12d == null) lastSelectedName12d = ""; return lastSelectedName12d; }
            set
            {
                lastSelectedName12d = value;
            }
        }

        [Description("Create a 12d Function.")]
        [DisplayName("Create 12d Function:")]
        [Category("02: Output Settings")]
        [DefaultValue(true)]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool Create12dFunction
        {
            get { return create12dFunction; }
            set { create12dFunction = value; }
        }

        [Description("12d Function Name.")]
        [DisplayName("12d Function Name:")]
        [Category("02: Output Settings")]
        [DefaultValue("")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TypeConverter(typeof(TypeConverterFunctionName))]
        public string FunctionName12D
        {
            get { return functionName12D; }
            set { functionName12D = value;}
        }

        #region Read only parameters

        [Description("The selected 12d model.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string SelectedStringModel12d
        {
            get { if(selectedStringModel12d==null) selectedStringModel12d = ""; return selectedStringModel12d; }
            set { selectedStringModel12d = value; }
        }

        [Description("The selected Model UID.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string SelectedModelUID12d
        {
            get { if (selectedModelUID12d == null) selectedModelUID12d = ""; return selectedModelUID12d; }
            set { selectedModelUID12d = value; }
        }

        [Description("The selected string UID.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string SelectedStringUID12d
        {
            get { if (selectedStringUID12d == null) selectedStringUID12d = ""; return selectedStringUID12d; }
            set { selectedStringUID12d = value; }
        }

        [Description("The selected string type.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string SelectedStringType12d
        {
            // Unlike the neighbouring properties, this getter can return null when nothing has
            // been assigned or loaded.
            get { return selectedStringType12d; }
            set { selectedStringType12d = value; }
        }

        [Description("The selected string pick direction.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public int SelectedStringPickDir12d
        {
            get { return selectedStringPickDir12d; }
            set { selectedStringPickDir12d = value; }
        }

        [Description("The selected string view name.")]
        [Category("03: Information")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string SelectedViewName
        {
            get { return selectedViewName; }
            set { selectedViewName = value; }
        }

        #endregion

        [Browsable(false)]
        public List<CGpoint2D> SteeringPathPoints12D
        {
            get { return steerinpathPoints12D; }
            set
            {
                // Store the list first, because ProcessAlignmentGeometry reads it back through the
                // getter.
                steerinpathPoints12D = value;
                // Every assignment recomputes PolyLinePoints; changing the list in place does not,
                // so callers must assign a new list to refresh the path.
                ProcessAlignmentGeometry();
            }
        }

        public SteeringPath12D(string SteeringPathName, Session Session)
            : base(SteeringPathName, Session)
        {
            // Created before anything else so later steps that touch the points see an empty list
            // rather than null.
            steerinpathPoints12D = new List<CGpoint2D>();
            // set defaults
            base.EvenIntervalDistance = 1.0;
            BuildExportModelNameHintList();
            // 12d
            create12dFunction = true;
            // The function name starts out as the steering path name and can be changed by the
            // user afterwards.
            this.FunctionName12D = this.SteeringPathName;
            this.BuildFunctionNameHintList();
            // Hint 0 is always the cleaned steering path name, so a new path exports to a model
            // named after itself.
            this.ExportModelName = this.ExportModelnameHints[0];
            this.Type = SteeringPathType.TwelveD;
        }

        public override void BuildExportModelNameHintList()
        {
            // remove () [] illegal characters for a 12d model
            base.ExportModelnameHints.Clear();
            // Vehicle and selection parts all go through Clean12dName; the fixed text "VEHICLE
            // SWEPT PATHS" is the only hint added without it.
            string vehicleName = Clean12dName(VehicleName);
            // Leading space is intentional so the stamp can be appended directly to another part.
            string modelDateTime = DateTime.Now.ToString(" yyyy MM dd HH mm ss");
            // Stays empty when SideOfPath is none of the three values, so the side-suffixed hints
            // then match their unsuffixed forms.
            string modelelSide = "";
            if (SideOfPath == EnumVehLocationOnSteeringPath.Left) modelelSide = " L";
            if (SideOfPath == EnumVehLocationOnSteeringPath.Centre) modelelSide = " C";
            if (SideOfPath == EnumVehLocationOnSteeringPath.Right) modelelSide = " R";
            // sp name
            ExportModelnameHints.Add(Clean12dName(SteeringPathName));
            // The first four hints are always added, so the list is never empty and index 0 is
            // always valid.
            ExportModelnameHints.Add("VEHICLE SWEPT PATHS");
            ExportModelnameHints.Add(Clean12dName("VP " + vehicleName));
            ExportModelnameHints.Add(Clean12dName("VP " + vehicleName + modelDateTime));
            // add 12d string info
            if (this.SelectedStringModel12d.Length > 0)
            {
                ExportModelnameHints.Add(Clean12dName("VP " + vehicleName + " " + SelectedStringModel12d + (SelectedName12d.Length > 0 ? " " + SelectedName12d : "")));
                ExportModelnameHints.Add(Clean12dName("VP " + vehicleName + " " + SelectedStringModel12d + (SelectedName12d.Length > 0 ? " " + SelectedName12d : "") + modelelSide));
                ExportModelnameHints.Add(Clean12dName("VP " + vehicleName + " " + SelectedStringModel12d + (SelectedName12d.Length > 0 ? " " + SelectedName12d : "") + modelelSide + modelDateTime));
                ExportModelnameHints.Add(Clean12dName("VP " + vehicleName + " " + SelectedStringModel12d + (SelectedName12d.Length > 0 ? " " + SelectedName12d : "") + modelDateTime));
                
            }
            this.ExportModelnameHints = ExportModelnameHints;
        }

        public override void ProcessAlignmentGeometry()
        {
            // Resamples the picked vertices at EvenIntervalDistance (1.0 by default from the
            // constructor) and replaces PolyLinePoints entirely.
            this.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(this.SteeringPathPoints12D, this.EvenIntervalDistance);
        }

        /// <summary>Can run VPath query. true if a valid steering path is available - processed to points.</summary>
        /// <returns>Returns a string of errors explaining why it can't run.</returns>
        public override string CanRunVPathCore()
        {
            // An empty return value means the path can run.
            string errors = "";
            // The first four checks form one chain, so at most one of their messages is kept.
            if (this.VehicleName.Length == 0) errors = "Vehicle Name required.";
            else if (this.CoeffFriction <= 0.0 || this.CoeffFriction > 1.0) errors = "Coefficient of friction required > 0.0 & < 1.0";
            else if (this.SideOfPath != EnumVehLocationOnSteeringPath.Left && this.SideOfPath != EnumVehLocationOnSteeringPath.Centre && this.SideOfPath != EnumVehLocationOnSteeringPath.Right) errors = "Side of path required -1 || 0 || 1";
            else if (this.SteeringPathPoints.Count < 1) errors = "No steering path points, pick a 12d string.";

            // This lookup runs even if an earlier check failed, and its else branch replaces any
            // earlier message.
            if (base.AvailableVehicleNames.ContainsKey(this.VehicleName))
            {
                // A successful lookup also copies the definition file and description onto the
                // path, so this check changes state as well as validating.
                this.VehicleDefinitionFile = base.AvailableVehicleNames[this.VehicleName].SourceFileSpec;
                this.VehicleDescription = base.AvailableVehicleNames[this.VehicleName].VehicleDescription;
            }
            else errors = string.Format("Can't find {0} in loaded Vehicle Definition files.", this.VehicleName);
            // Assigns rather than appends, so the returned text is the message of the last failing
            // check only.
            if (this.ExportModelName.Length == 0) errors = "Must have an Export Model Name.";
            // Rebuilt on every check so hints pick up the current vehicle, side and selection.
            BuildExportModelNameHintList();
            return errors;
        }

        public override void CalculateInterpolatedPoints()
        {
        }

        internal override XElement PropertiesToXML()
        {
            // The base writes its own elements first; this method appends the 12d-specific ones to
            // the same element.
            XElement vpXML = base.PropertiesToXML();
            vpXML.Add
                (
                new XElement("Type", "12D"),
                new XElement("Create12dFunction", this.Create12dFunction.ToString()),
                new XElement("FunctionName12D", this.FunctionName12D),

                new XElement("SelectedName12d", this.selectedName12d),

                new XElement("SelectedStringModel12d", this.selectedStringModel12d),
                new XElement("SelectedModelUID12d", this.selectedModelUID12d),
                new XElement("SelectedStringUID12d", this.selectedStringUID12d),
                new XElement("SelectedStringType12d", this.selectedStringType12d),
                new XElement("SelectedStringPickDir12d", this.selectedStringPickDir12d),
                new XElement("SelectedViewName", this.selectedViewName),
                new XElement("EvenIntervalDistance", this.EvenIntervalDistance)

                );
            // 12d steering path points
            XElement spPointsXML12d = new XElement("SteeringPathPoints12D");
            // Only the raw picked vertices are saved; the resampled PolyLinePoints are rebuilt on
            // load.
            foreach (CGpoint2D pt in this.steerinpathPoints12D)
                spPointsXML12d.Add(new XElement("Point", string.Format(CultureInfo.InvariantCulture, "{0},{1}", pt.X, pt.Y)));
            vpXML.Add(spPointsXML12d);
            return vpXML;
        }

        /// <summary>
        /// Reads back what PropertiesToXML writes; the picked points then rebuild the evenly
        /// spaced steering path at the stored interval.
        /// </summary>
        internal override void PropertiesFromXML(XElement el)
        {
            // Base properties load first so that any interval they restore is in place before the
            // points are reassigned below.
            base.PropertiesFromXML(el);
            // Every read falls back to the current value, so a missing element leaves that field
            // unchanged.
            create12dFunction = Session.ReadBool(el, "Create12dFunction", create12dFunction);
            functionName12D = (string)el.Element("FunctionName12D") ?? functionName12D;
            selectedName12d = (string)el.Element("SelectedName12d") ?? selectedName12d;
            // Keeps the last-selected name in step with the loaded selection.
            lastSelectedName12d = selectedName12d;
            selectedStringModel12d = (string)el.Element("SelectedStringModel12d") ?? selectedStringModel12d;
            selectedModelUID12d = (string)el.Element("SelectedModelUID12d") ?? selectedModelUID12d;
            selectedStringUID12d = (string)el.Element("SelectedStringUID12d") ?? selectedStringUID12d;
            selectedStringType12d = (string)el.Element("SelectedStringType12d") ?? selectedStringType12d;
            selectedStringPickDir12d = Session.ReadInt(el, "SelectedStringPickDir12d", selectedStringPickDir12d);
            selectedViewName = (string)el.Element("SelectedViewName") ?? selectedViewName;

            List<CGpoint2D> points = new List<CGpoint2D>();
            XElement spPointsXML12d = el.Element("SteeringPathPoints12D");
            if (spPointsXML12d != null)
            {
                foreach (XElement pt in spPointsXML12d.Elements("Point"))
                {
                    // Written as "X,Y" in the invariant culture.
                    string[] xy = ((string)pt).Split(',');
                    // A point that is not two invariant-culture numbers separated by a comma
                    // throws here and stops the load.
                    points.Add(new CGpoint2D(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture)));
                }
            }
            // Assigning the list processes the geometry; an empty path stays empty.
            if (points.Count > 0) SteeringPathPoints12D = points;
            // Hints are rebuilt last because they depend on the model and string names loaded
            // above.
            BuildExportModelNameHintList();
            // Run after FunctionName12D has been loaded.
            BuildFunctionNameHintList();
        }

        public override void DrawDetails(DrawBox DrawBox)
        {
            // Each layer gets the same session translation, so all six layers stay aligned with
            // one another.
            base.DrawCoreCalculatedSteeringPath(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
            base.DrawEnvelopePolygons(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
            base.DrawSteeringPathPoints(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
            base.DrawSweptPathStrings(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
            base.DrawVehicleOutlineDrawBox(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
            base.DrawSteeringPathPolyLine(DrawBox, this.Session.SessionSettings.TranslateDistanceX, this.Session.SessionSettings.TranslateDistanceY);
        }

        public override StringBuilder GetSteeringPathPointsText()
        {
            // Header line naming the path type, followed by the session translation line.
            StringBuilder textBuilder = new StringBuilder("Type: SteeringPath12D");
            textBuilder.AppendLine();
            // Reads the session through the session member rather than the Session property that
            // DrawDetails uses.
            textBuilder.AppendLine(String.Format("TranslateX: {0} - TranslateY: {1}", this.session.SessionSettings.TranslateDistanceX, this.session.SessionSettings.TranslateDistanceY));
            // The points text is requested with zero offsets, so the translation shown in the
            // header is not applied to the listed points.
            textBuilder.AppendLine(GetspPointsText(0.0, 0.0).ToString());
            return textBuilder;
        }

        public override void Export12d(string ExportFileSpec)
        {
            // Exports with zero offsets, so the session translation used for drawing is not
            // applied to the file.
            Export12dascii(ExportFileSpec, 0.0, 0.0);
        }

        public override string GetStringInfo()
        {
            // Compact one-line summary of the selection; for model "Roads", string "CL", UIDs "m1"
            // and "s1", type "t" and pick direction 1 it gives "Roads->CL(m1 s1) t (1)", with null
            // fields shown as empty.
            return string.Format("{0}->{1}({2} {3}) {4} ({5})", this.selectedStringModel12d, this.selectedName12d, this.selectedModelUID12d, this.selectedStringUID12d, this.selectedStringType12d, this.selectedStringPickDir12d);
        }
    }
}
