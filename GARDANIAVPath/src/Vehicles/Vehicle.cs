using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// A design vehicle of the editor: its name, the front axle values and the units, prime mover
    /// first. Standard vehicles are instances of this class; custom vehicles use CustomVehicle.
    /// </summary>
    [DefaultProperty("Name")]
    public class Vehicle
    {
        #region Fields

        /// <summary>
        /// Every name given to a vehicle in this run, so that Copy(false) can pick a name no loaded
        /// vehicle has.
        /// </summary>
        private static readonly HashSet<string> usedNames = new HashSet<string>();

        private string name;
        private string description;
        private string category;

        /// <summary>
        /// Front axle values. PrimeMoverUnit writes these directly: its own undo stack and modified
        /// flag record the change, so the vehicle-level flag is left alone.
        /// </summary>
        internal float dkp, dt, msa;

        /// <summary>
        /// Set when one of the vehicle's own properties is changed after loading; CustomVehicle
        /// reports it through IsModified.
        /// </summary>
        protected bool isModified;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty vehicle with no units.
        /// </summary>
        public Vehicle()
        {
            Units = new UnitCollection(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Vehicle name, the key of the vehicle in its collection. The explicit ReadOnly(false)
        /// gives the property its own attribute instance, which the editor switches for vehicles in
        /// use.
        /// </summary>
        [ReadOnly(false), Browsable(true), Category("01 Vehicle"), Description("Name of the vehicle (20 characters max.).")]
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    isModified = true;
                    if (value != null) lock (usedNames) usedNames.Add(value);
                }
            }
        }

        [Browsable(true), Category("01 Vehicle"), Description("Description of the vehicle.")]
        public string Description
        {
            get { return description; }
            set { if (value != description) { description = value; isModified = true; } }
        }

        /// <summary>
        /// Group of the vehicle in the vehicle selector; null for vehicles read without one.
        /// </summary>
        [Browsable(true), Category("01 Vehicle"), Description("Category the vehicle is listed under.")]
        public string Category
        {
            get { return category; }
            set { if (value != category) { category = value; isModified = true; } }
        }

        /// <summary>
        /// Name and description, as shown in the editor's heading.
        /// </summary>
        [Browsable(false)]
        public string LongName
        {
            get { return String.IsNullOrEmpty(Description) ? Name : string.Format("{0} - {1}", Name, Description); }
        }

        [Browsable(true), Category("02 Front Axle"), Description("Half the spacing of the front kingpins, i.e. distance from the vehicle centre line to the kingpin of the steering axle.")]
        public float DKP
        {
            get { return dkp; }
            set { if (value != dkp) { dkp = value; isModified = true; } }
        }

        [Browsable(true), Category("02 Front Axle"), Description("Width of the front tyres.")]
        public float DT
        {
            get { return dt; }
            set { if (value != dt) { dt = value; isModified = true; } }
        }

        [Browsable(true), Category("02 Front Axle"), Description("Maximum steering angle of the front wheels in degrees.")]
        public float MSA
        {
            get { return msa; }
            set { if (value != msa) { msa = value; isModified = true; } }
        }

        /// <summary>
        /// The units, prime mover first. Adding a unit sets its Vehicle to this vehicle.
        /// </summary>
        [Browsable(false)]
        public UnitCollection Units { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads one vehicle block of the text (.dat) format: the name line, VEHICLE/IDENT,
        /// VEHICLE/TYPE and one VEHICLE/UNIT line per unit. Returns null for a block without a
        /// name or without units (e.g. the empty text before the first vehicle, or a line of XML).
        /// </summary>
        /// <param name="block">The lines of one vehicle.</param>
        public static Vehicle Parse(string block)
        {
            Vehicle vehicle = new Vehicle();
            return vehicle.LoadText(block) ? vehicle : null;
        }

        /// <summary>
        /// Reads one Vehicle element of the XML (V4) format. Returns null when the element has no
        /// Name attribute.
        /// </summary>
        /// <param name="element">The Vehicle element.</param>
        public static Vehicle ParseXML(XElement element)
        {
            Vehicle vehicle = new Vehicle();
            return vehicle.LoadXML(element) ? vehicle : null;
        }

        /// <summary>
        /// Makes a custom vehicle from this one, with copies of its units. With keepName false the
        /// copy gets a name no vehicle in this run has had ("NAME-COPY", "NAME-COPY2", ...). The
        /// copy is new and unsaved, so it reports IsModified.
        /// </summary>
        /// <param name="keepName">True to keep the name (e.g. when moving a vehicle).</param>
        public CustomVehicle Copy(bool keepName)
        {
            CustomVehicle copy = new CustomVehicle();

            copy.Name = keepName ? Name : GetUniqueCopyName(Name);
            copy.Description = Description;
            copy.Category = Category ?? "Custom";
            copy.DKP = DKP;
            copy.DT = DT;
            copy.MSA = MSA;

            foreach (Unit unit in Units)
            {
                if (unit is PrimeMoverUnit)
                {
                    copy.Units.Add((unit as PrimeMoverUnit).Copy());
                }
                else
                {
                    copy.Units.Add(unit.Copy());
                }
            }

            copy.isModified = true;
            return copy;
        }

        /// <summary>
        /// Overall length: front overhang of the first unit plus, per unit, LT when positive and LR
        /// otherwise; the last unit (when not also the first) adds the larger of LT and LR.
        /// DESIGN-SEMI (FO 1.4, LT 3.9; trailer LR 13.6) gives 18.9.
        /// </summary>
        public float GetVehicleLength()
        {
            double overallLength = 0.0;

            if (Units.Count > 0)
            {
                overallLength = Units[0].FO + (Units[0].LT > 0 ? Units[0].LT : Units[0].LR);
                for (int index = 1; index < Units.Count; index++)
                {
                    if (index != Units.Count - 1)
                        overallLength += Units[index].LT > 0 ? Units[index].LT : Units[index].LR;
                    else
                        overallLength += Units[index].LT > Units[index].LR ? Units[index].LT : Units[index].LR;
                }
            }

            return Convert.ToSingle(overallLength);
        }

        /// <summary>
        /// The overall length rounded to whole metres (halves away from zero): 18.9 gives 19.
        /// </summary>
        public int GetRoundedLength()
        {
            return (int)Math.Round(GetVehicleLength(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Fills this vehicle from one .dat block. Whitespace runs are collapsed to one space and
        /// carriage returns dropped first, since Unit.LoadParameters needs exactly 18 values split
        /// by single spaces. The first unit read is the prime mover.
        /// </summary>
        /// <returns>False when the block holds no name or no unit.</returns>
        protected bool LoadText(string block)
        {
            if (String.IsNullOrEmpty(block)) return false;

            foreach (string rawLine in block.Split('\n'))
            {
                string line = Regex.Replace(rawLine, @"\s+", " ").Trim();

                if (line.Length == 0) continue;

                if (line.StartsWith("VEHICLE/IDENT"))
                {
                    Description = line.Substring("VEHICLE/IDENT".Length).Trim();
                }
                else if (line.StartsWith("VEHICLE/TYPE"))
                {
                    // NO DKP DT MSA; the unit count is taken from the VEHICLE/UNIT lines.
                    string[] values = line.Substring("VEHICLE/TYPE".Length).Trim().Split(' ');
                    DKP = float.Parse(values[1]);
                    DT = float.Parse(values[2]);
                    MSA = float.Parse(values[3]);
                }
                else if (line.StartsWith("VEHICLE/UNIT"))
                {
                    Unit unit = (Units.Count == 0) ? new PrimeMoverUnit() : new Unit();
                    // Added before loading, so the unit knows its vehicle.
                    Units.Add(unit);
                    unit.LoadParameters(line.Substring("VEHICLE/UNIT".Length).Trim());
                }
                else if (Name == null)
                {
                    Name = line;
                }
            }

            isModified = false;
            return Name != null && Units.Count > 0;
        }

        /// <summary>
        /// Fills this vehicle from a Vehicle element: attributes Name and Category, elements
        /// Description, DKP, DT, MSA and one unit element per unit (NO is not read).
        /// </summary>
        /// <returns>False when the element has no Name attribute.</returns>
        protected bool LoadXML(XElement element)
        {
            if (element == null || element.Attribute("Name") == null) return false;

            Name = (string)element.Attribute("Name");
            Category = (string)element.Attribute("Category");
            Description = (string)element.Element("Description");
            // XML numbers are read the way XElement writes them (invariant culture).
            DKP = (float?)element.Element("DKP") ?? 0f;
            DT = (float?)element.Element("DT") ?? 0f;
            MSA = (float?)element.Element("MSA") ?? 0f;

            foreach (XElement unitElement in element.Elements("unit"))
            {
                Unit unit = (Units.Count == 0) ? new PrimeMoverUnit() : new Unit();
                Units.Add(unit);
                unit.LoadParametersX(unitElement);
            }

            isModified = false;
            return true;
        }

        private static string GetUniqueCopyName(string name)
        {
            string copyName = name + "-COPY";
            lock (usedNames)
            {
                for (int n = 2; usedNames.Contains(copyName); n++)
                {
                    copyName = name + "-COPY" + n.ToString();
                }
            }
            return copyName;
        }

        #endregion
    }
}
