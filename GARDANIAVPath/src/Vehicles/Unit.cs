/*
 * Holds the eighteen geometry, axle load and tyre stiffness parameters of one vehicle unit, plus
 * per-axle tyre details, and converts them to and from a space-separated parameter line, XML and
 * text listings. Each parameter setter, WB, WBR and WBT included, first pushes a fixed-format
 * snapshot of all eighteen values onto a private undo stack, then marks the unit modified and
 * raises PropertyChanged, but only while IsNotifyChangeEnabled is on. UndoEdit pops a snapshot and
 * feeds it back through LoadParameters with tracking off. Index, Name and the neighbour links
 * search the owning Vehicle's Units list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using GARDANIA.VPath.Utilities;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// Category names carry numeric prefixes such as "01 Geometry" so that a property grid, which
    /// sorts its groups by name, shows them in that order.
    /// </summary>
    [TypeConverterAttribute(typeof(UnitTypeConverter))]
    [DefaultProperty("FO")]
    public class Unit
    {
        /// <summary>
        /// Backing fields for the eighteen parameters of the undo snapshot and the VEHICLE/UNIT
        /// line, in the same order GetStackFormatText writes them. WB, WBR and WBT write lr, lt and
        /// la directly, so one such edit pushes one snapshot.
        /// </summary>
        float fo, w, tr, lr, lt, la, da1, da2, da3, ts1, ts2, ts3, ts4, al1, al2, al3, al4, mta;
        
        /// <summary>
        /// Backs IsModified and is changed only through that property, so ModifiedChanged fires on
        /// each flip of the flag.
        /// </summary>
        [XmlIgnore]
        bool isModified;

        /// <summary>
        /// IsNotifyChangeEnabled is left false here, so setting properties on a fresh unit pushes
        /// no undo snapshot and raises no events until a load or Copy turns tracking on.
        /// </summary>
        public Unit()
        {
            UndoStack = new Stack<string>();
        }

        /// <summary>
        /// Found by a linear IndexOf over the owning vehicle's Units on every read. It is -1 when
        /// the unit is not in that list, and reading it with Vehicle unset throws
        /// NullReferenceException.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public int Index { get { return Vehicle.Units.IndexOf(this); } }

        [Browsable(true), Category("01 Geometry"), Description("Front overhang of vehicle unit, i.e. distance from the front axle (or articulation point) to the front of the body.")]
        public float FO
        {
            get { return fo; }
            // Every stored parameter follows this pattern. An equal value is ignored. Otherwise
            // the snapshot is pushed before the field changes, so popping it restores the value
            // held before this edit. A load with tracking off still reaches the assignment but
            // skips both the snapshot and the notification.
            set { if (value != fo) { SaveToStack(); fo = value; NotifyPropertyChanged("FO"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Half the width of the vehicle unit.")]
        public float W { 
            get { return w; } 
            set { if (value != w) { SaveToStack(); w = value; NotifyPropertyChanged("W"); } } 
        }

        [Browsable(true), Category("01 Geometry"), Description("Distance from the vehicle centre line to the outside edge of the tyres on the rear axle group.")]
        public float TR
        {
            get { return tr; }
            set { if (value != tr) { SaveToStack(); tr = value; NotifyPropertyChanged("TR"); } }
        }

        /// <summary>
        /// LR and LT are hidden from the property grid. They are edited there through WBR and WBT,
        /// whose setters store into lr and lt.
        /// </summary>
        [Browsable(false), Category("01 Geometry"), Description("Distance from the front axle (or articulation point) to the rear of the body.")]
        public float LR
        {
            get { return lr; }
            set { if (value != lr) { SaveToStack(); lr = value; NotifyPropertyChanged("LR"); } }
        }

        [Browsable(false), Category("01 Geometry"), Description("Distance from the front axle (or articulation point) to the trailer attachment point. May be given as zero for the last vehicle unit.")]
        public float LT
        {
            get { return lt; }
            set { if (value != lt) { SaveToStack(); lt = value; NotifyPropertyChanged("LT"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Distance from the front axle (or articulation point) to the first (leading) rear axle of the vehicle unit.")]
        public float LA
        {
            get { return la; }
            set { if (value != la) { SaveToStack(); la = value; NotifyPropertyChanged("LA"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Distance between the first and second rear axles (give as zero if only one rear axle).")]
        public float DA1
        {
            get { return da1; }
            set { if (value != da1) { SaveToStack(); da1 = value; NotifyPropertyChanged("DA1"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Distance between the second and third rear axles (give as zero if only one or two rear axles).")]
        public float DA2
        {
            get { return da2; }
            set { if (value != da2) { SaveToStack(); da2 = value; NotifyPropertyChanged("DA2"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Distance between the third and fourth rear axles (give as zero if only one, two or three rear axles).")]
        public float DA3
        {
            get { return da3; }
            set { if (value != da3) { SaveToStack(); da3 = value; NotifyPropertyChanged("DA3"); } }
        }

        [Browsable(true), Category("03 Tyre Stiffness"), Description("Total stiffness of tyres used on the first rear axle in kg/rad.")]
        public float TS1
        {
            get { return ts1; }
            set { if (value != ts1) { SaveToStack(); ts1 = value; NotifyPropertyChanged("TS1"); } }
        }

        [Browsable(true), Category("03 Tyre Stiffness"), Description("Total stiffness of tyres used on the second rear axle in kg/rad (give as zero if only one rear axle).")]
        public float TS2
        {
            get { return ts2; }
            set { if (value != ts2) { SaveToStack(); ts2 = value; NotifyPropertyChanged("TS2"); } }
        }

        [Browsable(true), Category("03 Tyre Stiffness"), Description("Total stiffness of tyres used on the third rear axle in kg/rad (give as zero if only one or two rear axles).")]
        public float TS3
        {
            get { return ts3; }
            set { if (value != ts3) { SaveToStack(); ts3 = value; NotifyPropertyChanged("TS3"); } }
        }

        [Browsable(true), Category("03 Tyre Stiffness"), Description("Total stiffness of tyres used on the fourth rear axle in kg/rad (give as zero if only one, two or three rear axles).")]
        public float TS4
        {
            get { return ts4; }
            set { if (value != ts4) { SaveToStack(); ts4 = value; NotifyPropertyChanged("TS4"); } }
        }

        [Browsable(true), Category("02 Axle Load"), Description("Axle load for the first rear axle in kg.")]
        public float AL1
        {
            get { return al1; }
            set { if (value != al1) { SaveToStack(); al1 = value; NotifyPropertyChanged("AL1"); } }
        }

        [Browsable(true), Category("02 Axle Load"), Description("Axle load for the second rear axle in kg (give as zero if only one rear axle).")]
        public float AL2
        {
            get { return al2; }
            set { if (value != al2) { SaveToStack(); al2 = value; NotifyPropertyChanged("AL2"); } }
        }

        [Browsable(true), Category("02 Axle Load"), Description("Axle load for the third rear axle in kg (give as zero if only one or two rear axles).")]
        public float AL3
        {
            get { return al3; }
            set { if (value != al3) { SaveToStack(); al3 = value; NotifyPropertyChanged("AL3"); } }
        }

        [Browsable(true), Category("02 Axle Load"), Description("Axle load for the fourth rear axle in kg (give as zero if only one, two or three rear axles).")]
        public float AL4
        {
            get { return al4; }
            set { if (value != al4) { SaveToStack(); al4 = value; NotifyPropertyChanged("AL4"); } }
        }

        [Browsable(true), Category("01 Geometry"), Description("Maximum trailer angle to avoid jack knifing.")]
        public float MTA
        {
            get { return mta; }
            set { if (value != mta) { SaveToStack(); mta = value; NotifyPropertyChanged("MTA"); } }
        }

        /// <summary>
        /// Not stored and kept out of XML by XmlIgnore. The getter derives it from LA and the axle
        /// spacings, and the setter moves the whole axle group while keeping the rear overhang and
        /// hitch offset.
        /// </summary>
        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Distance from the front axle (or articulation point) to the centre of the rear axle group of the vehicle unit.")]
        public float WB
        {
            get
            {
                // LA plus half of the summed spacings, rounded to three places by Utils.Round.
                // Example: LA 3, DA1 1.2 and DA2 1.2 give 4.2. With all spacings zero, it equals
                // LA.
                return Utils.Round(LA + (DA1 + DA2 + DA3) / 2, 3);
            }
            set
            {
                // The comparison uses the same rounded value the getter returns, so entering the
                // WB already shown changes nothing and pushes no snapshot.
                if (value != Utils.Round(LA + (DA1 + DA2 + DA3) / 2, 3))
                {
                    SaveToStack();
                    // WBR and WBT must be read here, while LA still holds its old value, so the
                    // rear overhang and hitch offset measured from the axle group centre stay the
                    // same. Example: LA 4, DA1 1.3, LR 7 gives WB 4.65 and WBR 2.35; setting WB to
                    // 5 gives LR 7.35 and LA 4.35. A unit without a hitch (LT 0) keeps LT 0.
                    lr = value + WBR;
                    if (lt > 0) lt = value + WBT;
                    // la is rounded to three places. Because lr, lt and la are written through
                    // their fields, no second snapshot is pushed, and only WB is announced, not
                    // LA, LR or LT.
                    la = Utils.Round((value - (DA1 + DA2 + DA3) / 2), 3);
                    NotifyPropertyChanged("WB");
                }
            }
        }

        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Distance from the centre of the rear axle group to the rear of the body.")]
        public float WBR
        {
            get
            {
                // The rear overhang past the axle group centre. Example: LR 7 with WB 4.2 gives
                // 2.8. It goes negative when the body ends before the axle group centre.
                return Utils.Round(LR - WB, 3);
            }
            set
            {
                if (value != Utils.Round(LR - WB, 3))
                {
                    SaveToStack();
                    // Only lr changes, so the axle positions and WB stay as they were. Example: WB
                    // 4.2 and a new WBR of 3 give LR 7.2.
                    lr = value + WB;
                    NotifyPropertyChanged("WBR");
                }
            }
        }

        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Relative distance from the centre of the rear axle group to trailer attachment point.")]
        public float WBT
        {
            get
            {
                // The hitch offset from the axle group centre. With LT 0, allowed for the last
                // unit, it reads as minus WB, for example -4.2.
                return Utils.Round(LT - WB, 3);
            }
            set
            {
                if (value != Utils.Round(LT - WB, 3))
                {
                    SaveToStack();
                    // lt is written even when it was zero, so setting WBT on a unit with LT 0
                    // places its hitch at WB plus the entered value.
                    lt = value + WB;
                    NotifyPropertyChanged("WBT");
                }
            }
        }

        /// <summary>
        /// The tyre details below are plain auto-properties. They push no undo snapshot, raise no
        /// PropertyChanged and are not part of the eighteen-value stack text. The xmlignore filter
        /// in LoadParametersX and ToXMLElementAlt skips them, and those methods carry them as
        /// attributes instead.
        /// </summary>
        [XmlIgnore, Category("04 Axle Details (Front Axle)"), DisplayName("Tyre Count."), Description("Count of all tyres for front axle")]
        public int FTC { get; set; }

        [XmlIgnore, Category("04 Axle Details (Front Axle)"), DisplayName("Tyre Diameter."), Description("Tyre diameter for front axle.")]
        public double FTD { get; set; }

        [XmlIgnore, Category("04 Axle Details (Front Axle)"), DisplayName("Tyre Width."), Description("Tyre width for front axle.")]
        public double FTW { get; set; }

        [XmlIgnore, Category("04 Axle Details (Front Axle)"), DisplayName("Tyre Spacing."), Description("Spacing between tyres for front axle.")]
        public double FTS { get; set; }

        [XmlIgnore, Category("05 Axle Details (Rear Axle 1)"), DisplayName("Tyre Count."), Description("Count of all tyres for first rear axle.")]
        public int ATC1 { get; set; }

        [XmlIgnore, Category("05 Axle Details (Rear Axle 1)"), DisplayName("Tyre Diameter."), Description("Diameter of all tyres for first rear axle.")]
        public double ATD1 { get; set; }

        [XmlIgnore, Category("05 Axle Details (Rear Axle 1)"), DisplayName("Tyre Width."), Description("Width of all tyres for first rear axle.")]
        public double ATW1 { get; set; }

        [XmlIgnore, Category("05 Axle Details (Rear Axle 1)"), DisplayName("Tyre Spacing."), Description("Spacing between tyres for first rear axle.")]
        public double ATS1 { get; set; }

        [XmlIgnore, Category("06 Axle Details (Rear Axle 2)"), DisplayName("Tyre Count."), Description("Count of all tyres for second rear axle.")]
        public int ATC2 { get; set; }

        [XmlIgnore, Category("06 Axle Details (Rear Axle 2)"), DisplayName("Tyre Diameter."), Description("Diameter of all tyres for second rear axle.")]
        public double ATD2 { get; set; }

        [XmlIgnore, Category("06 Axle Details (Rear Axle 2)"), DisplayName("Tyre Width."), Description("Width of all tyres for second rear axle.")]
        public double ATW2 { get; set; }

        [XmlIgnore, Category("06 Axle Details (Rear Axle 2)"), DisplayName("Tyre Spacing."), Description("Spacing between tyres for second rear axle.")]
        public double ATS2 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 3)"), DisplayName("Tyre Count."), Description("Count of all tyres for third rear axle.")]
        public int ATC3 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 3)"), DisplayName("Tyre Diameter."), Description("Diameter of all tyres for third rear axle.")]
        public double ATD3 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 3)"), DisplayName("Tyre Width."), Description("Width of all tyres for third rear axle.")]
        public double ATW3 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 3)"), DisplayName("Tyre Spacing."), Description("Spacing between tyres for third rear axle.")]
        public double ATS3 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 4)"), DisplayName("Tyre Count."), Description("Count of all tyres for third rear axle.")]
        public int ATC4 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 4)"), DisplayName("Tyre Diameter."), Description("Diameter of all tyres for third rear axle.")]
        public double ATD4 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 4)"), DisplayName("Tyre Width."), Description("Width of all tyres for third rear axle.")]
        public double ATW4 { get; set; }

        [XmlIgnore, Category("07 Axle Details (Rear Axle 4)"), DisplayName("Tyre Spacing."), Description("Spacing between tyres for third rear axle.")]
        public double ATS4 { get; set; }


        [XmlIgnore, Browsable(false)]
        public string Name { 
            // Index is zero-based and the 0# format pads to two digits, so the first unit reads
            // "Unit 01" and the twelfth reads "Unit 12".
            get { return string.Format("Unit {0:0#}", Index + 1); } 
        }

        [XmlIgnore, Browsable(false)]
        public string LongName { 
            // Reads both Vehicle.Name and Name, so it needs Vehicle set, as Name already does
            // through Index.
            get { return string.Format("{0} - {1}", this.Vehicle.Name, this.Name); }
        }

        [XmlIgnore, Browsable(false)]
        public bool IsModified
        {
            get
            {
                return this.isModified;
            }

            set
            {
                // ModifiedChanged fires only when the flag actually flips, so the many sets during
                // an edit raise it once. This setter is not gated by IsNotifyChangeEnabled, which
                // lets LoadParametersX mark a unit modified while tracking is off.
                if (this.isModified != value)
                {
                    this.isModified = value;
                    OnModifiedChanged();
                }
            }
        }

        [XmlIgnore, Browsable(false)]
        public Unit PreviousUnit 
        { 
            get 
            {
                // Index is computed again for each use. The first unit, or a unit not in the list
                // (Index -1), gives null.
                if (Index > 0) return Vehicle.Units[Index - 1];
                else return null;
            }
        }

        [XmlIgnore, Browsable(false)]
        public Unit NextUnit
        {
            get
            {
                // The last unit gives null. A unit missing from a non-empty list has Index -1,
                // which passes this test and returns the first unit.
                if (Index < Vehicle.Units.Count - 1) return Vehicle.Units[Index + 1];
                else return null;
            }
        }

        /// <summary>
        /// This class never sets it, and Copy does not carry it over, so a copy has no owner until
        /// one is assigned.
        /// </summary>
        internal Vehicle Vehicle { get; set; }

        /// <summary>
        /// Gates both undo snapshots and change notification. It starts false. LoadParametersX,
        /// LoadParameters and Copy leave it true, but a parse exception partway through either load
        /// leaves it false.
        /// </summary>
        protected bool IsNotifyChangeEnabled { get; set; }

        /// <summary>
        /// Holds snapshots in GetStackFormatText form, newest on top. Being private, it is pushed
        /// only by SaveToStack and popped only by UndoEdit. It has no size limit, and nothing in
        /// this class clears it.
        /// </summary>
        private Stack<string> UndoStack { get; set; }

        /// <summary>
        /// PropertyChanged is raised by NotifyPropertyChanged only while tracking is on.
        /// ModifiedChanged is raised by the IsModified setter whenever the flag flips.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<EventArgs> ModifiedChanged;

        /// <summary>
        /// Fills the unit from one unit element of the layout ToXMLElementAlt writes. Each property
        /// not flagged by HasNamedAttribute("xmlignore") is read from the child element of the same
        /// name. Tyre details come from attributes on the FO, LA, DA1, DA2 and DA3 elements.
        /// Tracking is off throughout, so the setters push and announce nothing, but a missing tyre
        /// attribute gets a default and marks the unit modified directly.
        /// </summary>
        internal void LoadParametersX(XElement Unit)
        {
            IsNotifyChangeEnabled = false;

            // GetProperties returns public properties only, so Vehicle, IsNotifyChangeEnabled and
            // UndoStack never take part. Extra public properties of a subclass are read the same
            // way.
            foreach (PropertyInfo info in this.GetType().GetProperties())
            {
                if (!info.HasNamedAttribute("xmlignore"))
                {
                    //handling each value type to take into account also the new extra values that were not deserialised from the xml.
                    if (Unit.Element(info.Name) != null && Unit.Element(info.Name).Value != string.Empty)
                    {
                        // Convert.ChangeType with the invariant culture reads "4.65" with a dot on
                        // any machine culture, and the value goes through the property setter. A
                        // missing or empty element leaves the current value, zero on a new unit. A
                        // value that does not convert throws, and the remaining properties stay
                        // unread.
                        info.SetValue(this, Convert.ChangeType(Unit.Element(info.Name).Value, info.PropertyType, CultureInfo.InvariantCulture));
                        //Front axle
                        if (info.Name == "FO")
                        {
                            // The tyre details are read only inside this branch. A unit element
                            // without an FO child therefore leaves FTC, FTD, FTW and FTS at their
                            // current values and does not mark the unit modified.
                            if (Unit.Element(info.Name).Attribute("FTC") != null && Unit.Element(info.Name).Attribute("FTC").Value != string.Empty)
                            {
                                this.FTC = Convert.ToInt32(Unit.Element(info.Name).Attribute("FTC").Value);
                            }
                            else
                            {
                                // Without the attribute, the front axle defaults to one tyre.
                                // Setting IsModified here means an element lacking tyre attributes
                                // comes out of the load already marked as changed.
                                this.FTC = 1;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("FTD") != null && Unit.Element(info.Name).Attribute("FTD").Value != string.Empty)
                            {
                                this.FTD = Convert.ToDouble(Unit.Element(info.Name).Attribute("FTD").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.FTD = 1.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("FTW") != null && Unit.Element(info.Name).Attribute("FTW").Value != string.Empty)
                            {
                                this.FTW = Convert.ToDouble(Unit.Element(info.Name).Attribute("FTW").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.FTW = 0.300;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("FTS") != null && Unit.Element(info.Name).Attribute("FTS").Value != string.Empty)
                            {
                                this.FTS = Convert.ToDouble(Unit.Element(info.Name).Attribute("FTS").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.FTS = 0.0;
                                    IsModified = true; 
                            }
                        }

                        //Rear axle 1
                        if (info.Name == "LA")
	                    {
		                    if (Unit.Element(info.Name).Attribute("ATC1") != null && Unit.Element(info.Name).Attribute("ATC1").Value != string.Empty)
                            {
                                this.ATC1 = Convert.ToInt32(Unit.Element(info.Name).Attribute("ATC1").Value);
                            }
                            else
                            {
                                this.ATC1 = 2;  //default using a vertical axle load tyre 

                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATD1") != null && Unit.Element(info.Name).Attribute("ATD1").Value != string.Empty)
                            {
                                this.ATD1 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATD1").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATD1 = 1.00;   //default using a vertical axle load tyre 
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATW1") != null && Unit.Element(info.Name).Attribute("ATW1").Value != string.Empty)
                            {
                                this.ATW1 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATW1").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATW1 = 0.30;   //default using a vertical axle load tyre 
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATS1") != null && Unit.Element(info.Name).Attribute("ATS1").Value != string.Empty)
                            {
                                this.ATS1 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATS1").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATS1 = 0.10;   //default using a vertical axle load tyre 
                                IsModified = true; 
                            }
	                    }

                        //Rear axle 2
                        if (info.Name == "DA1")
                        {
                            if (Unit.Element(info.Name).Attribute("ATC2") != null && Unit.Element(info.Name).Attribute("ATC2").Value != string.Empty)
                            {
                                this.ATC2 = Convert.ToInt32(Unit.Element(info.Name).Attribute("ATC2").Value);
                            }
                            else
                            {
                                // DA1 was set from this same element just above, so the test sees
                                // the file's spacing whatever order GetProperties returns. DA1 0
                                // means a single rear axle, and the second axle's details then
                                // default to zero instead of a two-tyre axle.
                                this.ATC2 = (DA1 > 0) ? 2 : 0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATD2") != null && Unit.Element(info.Name).Attribute("ATD2").Value != string.Empty)
                            {
                                this.ATD2 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATD2").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATD2 = (DA1 > 0) ? 1.0 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATW2") != null && Unit.Element(info.Name).Attribute("ATW2").Value != string.Empty)
                            {
                                this.ATW2 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATW2").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATW2 = (DA1 > 0) ? 0.3 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATS2") != null && Unit.Element(info.Name).Attribute("ATS2").Value != string.Empty)
                            {
                                this.ATS2 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATS2").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATS2 = (DA1 > 0) ? 0.1 : 0.0;
                                IsModified = true; 
                            }
                        }

                        //Rear axle 3
                        if (info.Name == "DA2")
                        {
                            if (Unit.Element(info.Name).Attribute("ATC3") != null && Unit.Element(info.Name).Attribute("ATC3").Value != string.Empty)
                            {
                                this.ATC3 = Convert.ToInt32(Unit.Element(info.Name).Attribute("ATC3").Value);
                            }
                            else
                            {
                                // The same rule one axle further back. DA2 above zero gives the
                                // third axle two tyres of diameter 1.0, width 0.30 and spacing
                                // 0.1. Otherwise all four details are zero.
                                this.ATC3 = (DA2 > 0) ? 2 : 0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATD3") != null && Unit.Element(info.Name).Attribute("ATD3").Value != string.Empty)
                            {
                                this.ATD3 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATD3").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATD3 = (DA2 > 0) ? 1.0 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATW3") != null && Unit.Element(info.Name).Attribute("ATW3").Value != string.Empty)
                            {
                                this.ATW3 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATW3").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATW3 = (DA2 > 0) ? 0.30 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATS3") != null && Unit.Element(info.Name).Attribute("ATS3").Value != string.Empty)
                            {
                                this.ATS3 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATS3").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATS3 = (DA2 > 0) ? 0.1 : 0.0;
                                IsModified = true; 
                            }
                        }

                        //Rear axle 4
                        if (info.Name == "DA3")
                        {
                            if (Unit.Element(info.Name).Attribute("ATC4") != null && Unit.Element(info.Name).Attribute("ATC4").Value != string.Empty)
                            {
                                this.ATC4 = Convert.ToInt32(Unit.Element(info.Name).Attribute("ATC4").Value);
                            }
                            else
                            {
                                // DA3 decides the fourth axle in the same way. Example: DA1 1.3,
                                // DA2 0 and DA3 0 give non-zero details on rear axles one and two
                                // only.
                                this.ATC4 = (DA3 > 0) ? 2 : 0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATD4") != null && Unit.Element(info.Name).Attribute("ATD4").Value != string.Empty)
                            {
                                this.ATD4 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATD4").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATD4 = (DA3 > 0) ? 1.0 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATW4") != null && Unit.Element(info.Name).Attribute("ATW4").Value != string.Empty)
                            {
                                this.ATW4 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATW4").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATW4 = (DA3 > 0) ? 0.30 : 0.0;
                                IsModified = true; 
                            }

                            if (Unit.Element(info.Name).Attribute("ATS4") != null && Unit.Element(info.Name).Attribute("ATS4").Value != string.Empty)
                            {
                                this.ATS4 = Convert.ToDouble(Unit.Element(info.Name).Attribute("ATS4").Value, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                this.ATS4 = (DA3 > 0) ? 0.1 : 0.0;
                                IsModified = true; 
                            }
                        }
                    }
                }
            }

            // Tracking is turned on only after every property is read, so later edits push
            // snapshots and the undo stack holds nothing from the load itself.
            IsNotifyChangeEnabled = true;

        }


        /// <summary>
        /// Parses the eighteen parameters, in the order GetStackFormatText writes them, from one
        /// line of numbers separated by single spaces. With setTyreDefaults true, it then fills the
        /// tyre details with defaults. LoadFromStack passes false.
        /// </summary>
        internal void LoadParameters(string text, bool setTyreDefaults = true)
        {
            // Only the ends are trimmed, and the split is on single spaces. Two spaces in a row
            // therefore make an empty item, and either the count check or float.Parse fails.
            var values = text.Trim().Split(new char[] { ' ' });
            // The count check runs before tracking is switched off, so a line with the wrong count
            // throws and leaves the unit untouched.
            if (values.Length != 18) throw new InvalidDataException("VEHICLE/UNIT parameter line does not contain the correct number of values (18).");
            IsNotifyChangeEnabled = false;
            // Each assignment runs the normal setter with tracking off, so it pushes and announces
            // nothing. If a value fails to parse, the properties before it are already changed and
            // IsNotifyChangeEnabled stays false.
            this.FO = float.Parse(values[0]); 
            this.W = float.Parse(values[1]); 
            this.TR = float.Parse(values[2]); 
            this.LR = float.Parse(values[3]); 
            this.LT = float.Parse(values[4]);
            this.LA = float.Parse(values[5]);
            this.DA1 = float.Parse(values[6]);
            this.DA2 = float.Parse(values[7]);
            this.DA3 = float.Parse(values[8]); 
            this.TS1 = float.Parse(values[9]); 
            this.TS2 = float.Parse(values[10]); 
            this.TS3 = float.Parse(values[11]); 
            this.TS4 = float.Parse(values[12]); 
            this.AL1 = float.Parse(values[13]); 
            this.AL2 = float.Parse(values[14]); 
            this.AL3 = float.Parse(values[15]); 
            this.AL4 = float.Parse(values[16]); 
            this.MTA = float.Parse(values[17]);

            // Undo restores only these 18 values, so the tyre details are kept as they are.
            if (!setTyreDefaults) { IsNotifyChangeEnabled = true; return; }

            //NOTE: values below are only set when reading legacy GARDANIA.VPx files, as such files are read the defaults will need to be set...

            //Front axle 
            if (this is PrimeMoverUnit)
            {
                // A PrimeMoverUnit, or any subclass of it, gets one front tyre of diameter 1.00
                // and width 0.300. Every other unit gets an empty front axle.
                this.FTC = 1;
                this.FTD = 1.00;
                this.FTW = 0.300;
                this.FTS = 0.0;
            }
            else
            {
                this.FTC = 0;
                this.FTD = 0.0;
                this.FTW = 0;
                this.FTS = 0.0;
            }


            //Rear axle 1
            this.ATC1 = 2;      //default using a vertical axle load tyre 
            this.ATD1 = 1.00;   //default using a vertical axle load tyre 
            this.ATW1 = 0.30;   //default using a vertical axle load tyre 
            this.ATS1 = 0.10;   //default using a vertical axle load tyre 

            //Rear axle 2
            if (DA1 > 0)
            {
                // Rear axles two to four get defaults only when their spacing is above zero.
                // Otherwise their details are left as they were, which is zero on a new unit,
                // unlike LoadParametersX, which writes zeros explicitly.
                this.ATC2 = 2;      //default using a vertical axle load tyre 
                this.ATD2 = 1.00;   //default using a vertical axle load tyre 
                this.ATW2 = 0.30;   //default using a vertical axle load tyre 
                this.ATS2 = 0.10;   //default using a vertical axle load tyre 
            }

            //Rear axle 3
            if (DA2 > 0)
            {
                this.ATC3 = 2;      //default using a vertical axle load tyre 
                this.ATD3 = 1.00;   //default using a vertical axle load tyre 
                this.ATW3 = 0.30;   //default using a vertical axle load tyre 
                this.ATS3 = 0.10;   //default using a vertical axle load tyre 
            }            

            //Rear axle 4
            if (DA3 > 0)
            {
                this.ATC4 = 2;      //default using a vertical axle load tyre 
                this.ATD4 = 1.00;   //default using a vertical axle load tyre 
                this.ATW4 = 0.30;   //default using a vertical axle load tyre 
                this.ATS4 = 0.10;   //default using a vertical axle load tyre 
            }

            // Tracking is on after this point even if it was off before the call.
            IsNotifyChangeEnabled = true;
       
        }
    
        /// <summary>
        /// Builds a new plain Unit, whatever the runtime type of this one, holding the eighteen
        /// parameters and every tyre detail. The initializer runs in written order, so all sets
        /// happen while the copy's tracking is still off, and its undo stack stays empty. Vehicle
        /// is not copied, so the copy's Index, Name and neighbour links need it assigned first.
        /// </summary>
        public Unit Copy()
        {
            return new Unit()
            {
                AL1 = this.AL1, AL2 = this.AL2, AL3 = this.AL3, AL4 = this.AL4,              
                DA1 = this.DA1,
                ATC2 = this.ATC2, ATD2 = this.ATD2, ATW2 = this.ATW2, ATS2 = this.ATS2,
                DA2 = this.DA2,
                ATC3 = this.ATC3, ATD3 = this.ATD3, ATW3 = this.ATW3, ATS3 = this.ATS3,
                DA3 = this.DA3,
                ATC4 = this.ATC4, ATD4 = this.ATD4, ATW4 = this.ATW4, ATS4 = this.ATS4,
                FO = this.FO,
                FTC = this.FTC, FTD = this.FTD, FTW = this.FTW, FTS = this.FTS,
                LA = this.LA,
                ATC1 = this.ATC1, ATD1 = this.ATD1, ATW1 = this.ATW1, ATS1 = this.ATS1,                 
                LR = this.LR, LT = this.LT, MTA = this.MTA, TR = this.TR,
                TS1 = this.TS1, TS2 = this.TS2, TS3 = this.TS3, TS4 = this.TS4,
                W = this.W,
                IsNotifyChangeEnabled = true
            };
        }

        /// <summary>
        /// Writes the VEHICLE/UNIT keyword and the eighteen values with up to three decimals and no
        /// trailing zeros, so 4.650 becomes "4.65" and 2 becomes "2". The formatting follows the
        /// current culture.
        /// </summary>
        public virtual string GetFileFormatText()
        {
            var text = String.Format("VEHICLE/UNIT {0:0.###} {1:0.###} {2:0.###} {3:0.###} {4:0.###} {5:0.###} "
                 + "{6:0.###} {7:0.###} {8:0.###} {9:0.###} {10:0.###} {11:0.###} {12:0.###} {13:0.###} {14:0.###} "
                 + "{15:0.###} {16:0.###} {17:0.###}", FO, W, TR, LR, LT, LA, DA1, DA2, DA3, TS1, TS2, TS3, TS4,
                 AL1, AL2, AL3, AL4, MTA);
            // Lines longer than 80 characters go through WordWrap with a 13-space indent, the
            // length of "VEHICLE/UNIT ".
            if (text.Length > 80) text = text.WordWrap(80, "             ");
            return text;
        }

        public virtual string GetStackFormatText()
        {
            // Fixed three decimals joined by single spaces give exactly eighteen tokens, the shape
            // LoadParameters accepts. 4.6504 is stored as "4.650", so undo restores values to
            // three places.
            return String.Format("{0:F3} {1:F3} {2:F3} {3:F3} {4:F3} {5:F3} {6:F3} {7:F3} {8:F3} {9:F3} {10:F3} {11:F3} {12:F3} {13:F3} {14:F3} {15:F3} {16:F3} {17:F3}",
                FO, W, TR, LR, LT, LA, DA1, DA2, DA3, TS1, TS2, TS3, TS4, AL1, AL2, AL3, AL4, MTA);
        }

        /// <summary>
        /// Passing false keeps the tyre details, which the snapshot does not hold. LoadParameters
        /// turns tracking off while it runs, so restoring a snapshot does not push another one.
        /// </summary>
        protected virtual void LoadFromStack(string undoText)
        {
            LoadParameters(undoText, false);
        }

        public void UndoEdit()
        {
            // Pops the newest snapshot, taken just before the last tracked edit, and reapplies it
            // without raising PropertyChanged. IsModified is cleared only when the stack is empty
            // afterwards, so undoing the only edit leaves the unit unmodified. Calling with an
            // empty stack also clears it.
            if(UndoStack.Count > 0) LoadFromStack(UndoStack.Pop());
            if (UndoStack.Count == 0) IsModified = false;
        }

        protected void SaveToStack()
        {
            // Skipped while tracking is off, so loads and Copy leave the stack empty. Each
            // snapshot is also written to the console.
            if (IsNotifyChangeEnabled) { 
                var stackText = GetStackFormatText();
                Console.WriteLine("Save StackText {0}", stackText);
                UndoStack.Push(stackText);
            }
        }
        
        protected void NotifyPropertyChanged(string info)
        {
            // The first notified change sets IsModified, which raises ModifiedChanged once.
            // PropertyChanged is raised on every notified change with the given name.
            if (IsNotifyChangeEnabled)
            {
                this.IsModified = true;
                if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs(info)); }
            }
        }

        protected void OnModifiedChanged()
        {
            if (this.ModifiedChanged != null)
            {
                this.ModifiedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Lists the unit under its Name, with one line per public property. It skips the
        /// navigation, naming and modified-flag properties, the derived WB, WBR and WBT, and DKP,
        /// DT and MSA by name. The tyre details and any other subclass properties are listed.
        /// </summary>
        public StringBuilder ToText()
        {
            var text = new StringBuilder();
            PropertyInfo[] Props = GetType().GetProperties();
            text.AppendLine(Name);
            foreach (PropertyInfo info in Props)
            {
                if (info.Name != "PreviousUnit" && info.Name != "NextUnit" && info.Name != "IsModified" && info.Name != "Index" && info.Name != "Name" && info.Name != "LongName" && info.Name != "DKP" && info.Name != "DT" && info.Name != "MSA" && info.Name != "WB" && info.Name != "WBR" && info.Name != "WBT")
                {
                    // The name with its colon is left-aligned in five characters and the value
                    // right-aligned in six, so FO 1.2 gives "  FO:     1.2". Longer names or
                    // values widen the line.
                    text.AppendLine(string.Format("  {0,-5}{1,6}", info.Name + ":", info.GetValue(this, null)));
                }
            }
            return text;
        }

        /// <summary>
        /// Builds a label column: a "Parameter" header, then one padded "NAME:" entry for each
        /// property kept by the same filter as ToText, in GetProperties order.
        /// </summary>
        public List<string> GetPropNameList()
        {
            var PropNameList = new List<string>();
            PropertyInfo[] Props = GetType().GetProperties();
            PropNameList.Add("Parameter");
            foreach (PropertyInfo info in Props)
            {
                if (info.Name != "PreviousUnit" && info.Name != "NextUnit" && info.Name != "IsModified" && info.Name != "Index" && info.Name != "Name" && info.Name != "LongName" && info.Name != "DKP" && info.Name != "DT" && info.Name != "MSA" && info.Name != "WB" && info.Name != "WBR" && info.Name != "WBT")
                {
                    PropNameList.Add(string.Format("  {0,-5}", info.Name + ":"));
                }
            }
            return PropNameList;
        }

        /// <summary>
        /// Builds the value column, with each value right-aligned in six characters, in
        /// GetProperties order.
        /// </summary>
        public List<string> GetPropValueList()
        {
            var PropValueList = new List<string>();
            PropertyInfo[] Props = GetType().GetProperties();
            foreach (PropertyInfo info in Props)
            {
                // Unlike the other filters, this one keeps Name. The value list therefore has the
                // same count as GetPropNameList, whose extra item is its "Parameter" header.
                if (info.Name != "PreviousUnit" && info.Name != "NextUnit" && info.Name != "IsModified" && info.Name != "Index" && info.Name != "LongName" && info.Name != "DKP" && info.Name != "DT" && info.Name != "MSA" && info.Name != "WB" && info.Name != "WBR" && info.Name != "WBT")
                {
                    PropValueList.Add(string.Format("  {0,6}", info.GetValue(this, null)));
                }
            }
            return PropValueList;
        }
        
        /// <summary>
        /// Writes one child element for each property kept by the same filter as ToText, with the
        /// tyre details as elements of their own. XElement writes a float in XML form with a dot.
        /// LoadParametersX reads tyre details only from attributes on the axle elements, which this
        /// layout does not have.
        /// </summary>
        public XElement ToXMLElement()
        {
            XElement unit = new XElement("unit");

            PropertyInfo[] Props = GetType().GetProperties();
            foreach (PropertyInfo info in Props)
            {
                if (info.Name != "PreviousUnit" && info.Name != "NextUnit" && info.Name != "IsModified" && info.Name != "Index" && info.Name != "Name" && info.Name != "LongName" && info.Name != "DKP" && info.Name != "DT" && info.Name != "MSA" && info.Name != "WB" && info.Name != "WBR" && info.Name != "WBT")
                {
                    unit.Add(new XElement(info.Name, info.GetValue(this, null)));
                }
            }

            return unit;
        }

        /// <summary>
        /// Writes the layout LoadParametersX reads: one element for each property outside the
        /// xmlignore filter. The front axle tyre details ride as attributes on FO, and rear axles
        /// one to four on LA, DA1, DA2 and DA3. Doubles are written with three decimals in the
        /// invariant culture, such as "0.300", and counts use plain ToString.
        /// </summary>
        public XElement ToXMLElementAlt()
        {
            XElement element = new XElement("unit");
            foreach (PropertyInfo info in this.GetType().GetProperties())
            {
                if (!info.HasNamedAttribute("xmlignore"))
                {
                    // Each axle's details go on the element whose distance places that axle,
                    // matching the branches in LoadParametersX one to one.
                    if (info.Name == "FO")
                    {
                        XElement fx = new XElement(info.Name, info.GetValue(this, null));
                        fx.Add(
                            new XAttribute("FTC", this.FTC.ToString()),
                            new XAttribute("FTD", this.FTD.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("FTW", this.FTW.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("FTS", this.FTS.ToString("F3", CultureInfo.InvariantCulture))
                        );
                        element.Add(fx);
                    }
                    else if (info.Name == "LA")
                    {
                        XElement fx = new XElement(info.Name, info.GetValue(this, null));
                        fx.Add(
                            new XAttribute("ATC1", this.ATC1.ToString()),
                            new XAttribute("ATD1", this.ATD1.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATW1", this.ATW1.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATS1", this.ATS1.ToString("F3", CultureInfo.InvariantCulture))
                        );
                        element.Add(fx);
                    }
                    else if (info.Name == "DA1")
                    {
                        XElement fx = new XElement(info.Name, info.GetValue(this, null));
                        fx.Add(
                            new XAttribute("ATC2", this.ATC2.ToString()),
                            new XAttribute("ATD2", this.ATD2.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATW2", this.ATW2.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATS2", this.ATS2.ToString("F3", CultureInfo.InvariantCulture))
                        );
                        element.Add(fx);
                    }
                    else if (info.Name == "DA2")
                    {
                        XElement fx = new XElement(info.Name, info.GetValue(this, null));
                        fx.Add(
                            new XAttribute("ATC3", this.ATC3.ToString()),
                            new XAttribute("ATD3", this.ATD3.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATW3", this.ATW3.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATS3", this.ATS3.ToString("F3", CultureInfo.InvariantCulture))
                        );
                        element.Add(fx);
                    }
                    else if (info.Name == "DA3")
                    {
                        XElement fx = new XElement(info.Name, info.GetValue(this, null));
                        fx.Add(
                            new XAttribute("ATC4", this.ATC4.ToString()),
                            new XAttribute("ATD4", this.ATD4.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATW4", this.ATW4.ToString("F3", CultureInfo.InvariantCulture)),
                            new XAttribute("ATS4", this.ATS4.ToString("F3", CultureInfo.InvariantCulture))
                        );
                        element.Add(fx);
           
                    }
                    else
                    {
                        element.Add(new XElement(info.Name, info.GetValue(this, null)));
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Maps each property name to the text of its Description attribute, or to "No description"
        /// when none matches. Its filter keeps DKP, DT and MSA, which the listing and XML methods
        /// skip.
        /// </summary>
        public Dictionary<string, string> PropertyDescriptionsList()
        {
            var PropDescList = new Dictionary<string, string>();
            PropertyInfo[] Props = GetType().GetProperties();

            foreach (PropertyInfo info in Props)
            {
                if (info.Name != "PreviousUnit" && info.Name != "NextUnit" && info.Name != "IsModified" && info.Name != "Index" && info.Name != "Name" && info.Name != "LongName" && info.Name != "WB" && info.Name != "WBR" && info.Name != "WBT")
                {
                    var propDetails = string.Empty;

                    foreach (CustomAttributeData item in info.CustomAttributes)
                    {
                        // An attribute matches when its text form contains "Description", and its
                        // first constructor argument is taken. If several attributes match, the
                        // last one read wins.
                        if (item.ToString().Contains("Description"))
                        {
                            propDetails = item.ConstructorArguments[0].Value.ToString();
                        }
                    }

                    if (propDetails == string.Empty) PropDescList.Add(info.Name, "No description");
                    else PropDescList.Add(info.Name, propDetails);
                }
            }
            return PropDescList;
        }

    }
}
