using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// A vehicle of the user's custom vehicle file: editable, saved as text or XML, and tracked
    /// for unsaved changes. Its Category is never null ("Custom" when the file gives none).
    /// </summary>
    public class CustomVehicle : Vehicle
    {
        #region Constructors

        /// <summary>
        /// Creates an empty custom vehicle in category "Custom", not modified.
        /// </summary>
        public CustomVehicle() : base()
        {
            Category = "Custom";
            isModified = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True when a vehicle-level property or any unit has changed since loading or the last
        /// ResetModifiedFlags.
        /// </summary>
        [Browsable(false)]
        public bool IsModified
        {
            get { return isModified || Units.Any(u => u.IsModified); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the vehicle's own flag and those of its units, e.g. after saving.
        /// </summary>
        public void ResetModifiedFlags()
        {
            isModified = false;
            foreach (Unit unit in Units)
            {
                unit.IsModified = false;
            }
        }

        /// <summary>
        /// The vehicle as one block of the text (.dat) format, the form Parse reads back: name,
        /// VEHICLE/IDENT, VEHICLE/TYPE and one VEHICLE/UNIT line per unit.
        /// </summary>
        public string GetSaveText()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(Name);
            sb.AppendLine(String.Format("VEHICLE/IDENT {0}", Description));
            sb.AppendLine(String.Format("VEHICLE/TYPE {0} {1:0.###} {2:0.###} {3:0.###}", Units.Count, DKP, DT, MSA));
            foreach (Unit unit in Units)
            {
                sb.AppendLine(unit.GetFileFormatText());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads one vehicle block of the text (.dat) format (see Vehicle.Parse); category "Custom".
        /// Returns null for a block without a name.
        /// </summary>
        /// <param name="block">The lines of one vehicle.</param>
        public static new CustomVehicle Parse(string block)
        {
            CustomVehicle vehicle = new CustomVehicle();
            if (!vehicle.LoadText(block)) return null;

            if (vehicle.Category == null) vehicle.Category = "Custom";
            vehicle.isModified = false;
            return vehicle;
        }

        /// <summary>
        /// Reads one Vehicle element of the XML format (see Vehicle.ParseXML). A missing Category
        /// attribute gives "Custom". Returns null when the element has no Name attribute.
        /// </summary>
        /// <param name="element">The Vehicle element.</param>
        public static CustomVehicle ParseX(XElement element)
        {
            CustomVehicle vehicle = new CustomVehicle();
            if (!vehicle.LoadXML(element)) return null;

            if (vehicle.Category == null) vehicle.Category = "Custom";
            vehicle.isModified = false;
            return vehicle;
        }

        /// <summary>
        /// A fresh copy of this vehicle, with the same name, for adding to another collection.
        /// </summary>
        public CustomVehicle Import()
        {
            return Copy(true);
        }

        #endregion
    }
}
