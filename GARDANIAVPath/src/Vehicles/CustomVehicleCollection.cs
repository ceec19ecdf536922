/*
 * Holds the custom vehicles and moves them between a column-based text file, an XML file and
 * single XML elements. LoadFromFile and LoadFromFileX record the path in FileSpec and clear the
 * list before parsing. SaveToFile and SaveToFileXML write back to that same path, so a load must
 * come first. Text loading normalises whitespace, cuts the text into one chunk per vehicle and
 * passes each chunk to CustomVehicle.Parse; saving wraps each vehicle's own save text in comment
 * blocks that the loader skips. Both saves then reset every vehicle's modified flags, which turns
 * IsModified false.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARDANIA.VPath.Vehicles
{
    public class CustomVehicleCollection : Collection<CustomVehicle>
    {
        public CustomVehicleCollection() : base()
        {

        }

        /// <summary>
        /// Stays null until LoadFromFile or LoadFromFileX runs; both save methods write to this
        /// path.
        /// </summary>
        public string FileSpec { get; private set; }

        /// <summary>
        /// True once any vehicle reports a change. An empty collection reads false, and so does one
        /// just saved without error.
        /// </summary>
        public Boolean IsModified
        {
            get
            {
                foreach (CustomVehicle vehicle in this)
                {
                    if (vehicle.IsModified)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Every line is blank or begins with "*", so LoadFromFile drops the whole header when a
        /// saved file is read back.
        /// </summary>
        private String PreambleText
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("*");
                sb.AppendLine("*                              ||\\\\  //||  \\\\");
                sb.AppendLine("*                              || \\\\// ||_ // ");
                sb.AppendLine("*                              ||  \\/  || \\\\");
                sb.AppendLine("*                              ||      ||  \\\\");
                sb.AppendLine("");
                sb.AppendLine("*                    NORTHWIND TRANSPORT AGENCY");
                sb.AppendLine("*                        ENGINEERING - CAD TOOLS");
                sb.AppendLine("");
                sb.AppendLine("* Custom vehicles file used by VEHICLE/PATH.");
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine("***************  C U S T O M  D E S I G N  V E H I C L E S  ****************");
                sb.AppendLine("");

                return sb.ToString();
            }
        }
        /// <summary>
        /// LoadFromFile filters out the END-OF-VEHICLES line and the "*" note lines, so nothing
        /// written here reaches CustomVehicle.Parse.
        /// </summary>
        private String PostambleText
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("");
                sb.AppendLine("END-OF-VEHICLES");
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine("* NOTES FOR COMPILING THIS FILE:");
                sb.AppendLine("");
                sb.AppendLine("*1/ BLANK LINES AND COMMENT LINES (START WITH *) MAY BE USED WHERE");
                sb.AppendLine("*   REQUIRED IN ORDER TO IMPROVE READABILITY.");
                sb.AppendLine("");
                sb.AppendLine("*2/ THE END-OF-VEHICLES LINE IS RECOMMENDED.");
                sb.AppendLine("");
                sb.AppendLine("*3/ ONLY THE FIRST 80 CHARACTERS IN A LINE WILL BE READ BY VEHICLE/PATH.");
                sb.AppendLine("");
                sb.AppendLine("*4/ THE VEHICLE NAME (20 CHARACTERS MAX.), THE VEHICLE/IDENT \"Tag\", THE");
                sb.AppendLine("*   VEHICLE/UNIT \"TAG\" AND THE END-OF-VEHICLES MARKER MUST START AT THE");
                sb.AppendLine("*   BEGINNING OF A LINE.");
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine("*5/ THE PARAMETERS ASSOCIATED WITH VEHICLE/IDENT VEHICLE/TYPE AND");
                sb.AppendLine("*   VEHICLE/UNIT ARE COMPILED IN ACCORDANCE WITH THE RULES FOR THE");
                sb.AppendLine("*   CORRESPONDING VEHICLE/PATH COMMANDS  THIS INCLUDES THE USE OF COMMENTS");
                sb.AppendLine("*   (CF. USER MANUAL).  HOWEVER, THE \"TAG\"VEHICLE/UNIT MUST BE USED FOR");
                sb.AppendLine("*   EACH UNIT IN THE VEHICLE.  THIS LIMITATION IS DESIGNED TO ENABLE A");
                sb.AppendLine("*   SIMPLE CHECK OF THE DATA TO BE PERFORMED EACH TIME THE FILE IS ACCESSED.");

                return sb.ToString();
            }
        }

        public void LoadFromFile(String fileSpec)
        {
            if (String.IsNullOrEmpty(fileSpec)) { throw new ArgumentException("Argument cannot be null or empty.", "fileSpec"); }

            // The path is stored and the list cleared before the file is opened, so a failed read
            // leaves an empty collection bound to the new path.
            this.FileSpec = fileSpec;

            this.Clear();

            string vehicles = String.Empty;
            StringBuilder sb = new StringBuilder();
            using (StreamReader streamReader = new StreamReader(fileSpec))
            {
                // The whole file is read as one string so the replaces below can work across line
                // breaks. Continuation lines must be joined while their indent is still intact, so
                // the join runs before the space reductions. Worked: a tab becomes five spaces;
                // four spaces become two in step 3 and one in step 4.
                vehicles = streamReader.ReadToEnd();
            }

            // Tidying up multiline duplicate parameters
            // 1. replace tab characters with spaces
            vehicles = vehicles.Replace("\t", "     ");
            // 2. join indented continuation lines (after CRLF or LF), to reveal space separation
            vehicles = vehicles.Replace("\r\n             ", " ").Replace("\n             ", " ");
            // 3. remove triple spaces, to reveal space separation
            vehicles = vehicles.Replace("   ", " ");
            // 4. remove double spaces, to reveal space separation
            vehicles = vehicles.Replace("  ", " ");

            // Reading of .dat files into mutliline vehicle parameter (RHS) strings
            foreach (string line in vehicles.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                // Splitting on each newline character with empty entries removed drops blank lines
                // and leaves no empty piece between a carriage return and its line feed.
                if (!line.StartsWith("*") && !line.Contains("END-OF-VEHICLES"))
                {
                    // The first kept line gets no "$". After that, any line not starting with
                    // "VEHICLE/" is preceded by one, so each vehicle name opens a chunk and its
                    // VEHICLE/ lines stay with it.
                    if ((sb.Length > 0) && (!line.StartsWith("VEHICLE/"))) { sb.Append("$"); }
                    sb.AppendLine(line);
                }
            }
            // Worked: lines NAME1, VEHICLE/IDENT a, VEHICLE/UNIT b, NAME2, VEHICLE/UNIT c become
            // two chunks, NAME1 to b and NAME2 to c, each keeping its line breaks. Chunks that
            // Parse turns into null are skipped.
            foreach (string s in sb.ToString().Split(new char[] { '$' }))
            {
                CustomVehicle vehicle = CustomVehicle.Parse(s);
                if (vehicle != null)
                {
                    this.Add(vehicle);
                }
            }
        }

        /// <summary>
        /// The text is the header, then each vehicle's save text followed by a line break, then the
        /// footer. The vehicle blocks sit between sections that LoadFromFile ignores, so the file
        /// reads back.
        /// </summary>
        private String GetSaveText()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(this.PreambleText);
            foreach (CustomVehicle vehicle in this)
            {
                sb.AppendLine(vehicle.GetSaveText());
            }
            sb.Append(this.PostambleText);
            return sb.ToString();
        }

        /// <summary>
        /// Flags are reset only after the writer is closed, so if writing throws, IsModified still
        /// reports the unsaved changes.
        /// </summary>
        public void SaveToFile()
        {
            using (StreamWriter sw = new StreamWriter(this.FileSpec))
            {
                sw.Write(this.GetSaveText());
            }
            foreach (CustomVehicle vehicle in this)
            {
                vehicle.ResetModifiedFlags();
            }
        }

        /// <summary>
        /// Writes XML to FileSpec, whatever format that path was loaded from.
        /// </summary>
        public void SaveToFileXML()
        {
            ExportToXML(this.FileSpec);

            foreach (CustomVehicle vehicle in this)
            {
                vehicle.ResetModifiedFlags();
            }
        }

        /// <summary>
        /// The parameter list is written first in every case. An unknown name then adds a single
        /// error line instead of the vehicle.
        /// </summary>
        public StringBuilder CustomVehicleToText(String vehname)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Parameter definitions:");
            // Descriptions are those of a prime mover unit, which has every unit parameter and DKP,
            // DT and MSA, so they are listed whatever vehicles and units the collection holds.
            foreach (KeyValuePair<String, String> kvp in new PrimeMoverUnit().PropertyDescriptionsList())
            {
                sb.AppendLine(String.Format("{0} - {1}", kvp.Key, kvp.Value));
            }
            sb.AppendLine("");
            Vehicle vehicle = Find(vehname);
            if (vehicle == null)
            {
                sb.AppendLine(String.Format("*** Can't find vehicle - {0}", vehname));
            }

            else
            {
                sb.AppendLine("Vehicle definition.");

                sb.AppendLine(String.Format("  Name: {0}", vehicle.Name));
                // The null category is replaced in the vehicle itself, not only in the text.
                if (vehicle.Category == null) { vehicle.Category = "Uncategorised"; }
                sb.AppendLine(String.Format("  Category: {0}", vehicle.Category));
                sb.AppendLine(String.Format("  Description: {0}", vehicle.Description));
                // Labels are left-aligned in five characters and values right-aligned in six, so
                // DKP 12 gives "  DKP:     12". "Units:" has six characters, so it fills its field
                // unpadded and puts its value one column further right.
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "Units:", vehicle.Units.Count));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "DKP:", vehicle.DKP));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "DT:", vehicle.DT));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "MSA:", vehicle.MSA));

                foreach (Unit unit in vehicle.Units)
                {
                    sb.AppendLine(unit.ToText().ToString());
                }
            }

            return sb;
        }

        /// <summary>
        /// Uses the same per-vehicle layout as ExportToXML. Returns null for an unknown name, and
        /// replaces a null category only in the output.
        /// </summary>
        public XElement ExportXElement(String vehName)
        {
            XElement vehicleElt = null;

            CustomVehicle vehicle = Find(vehName);
            if (vehicle != null)
            {
                vehicleElt = new XElement("Vehicle");
                vehicleElt.Add(new XAttribute("Name", vehicle.Name));
                vehicleElt.Add(new XAttribute("Category", vehicle.Category ?? "Uncategorised"));
                vehicleElt.Add(new XElement("Description", vehicle.Description));
                vehicleElt.Add(new XElement("NO", vehicle.Units.Count));
                vehicleElt.Add(new XElement("DKP", vehicle.DKP));
                vehicleElt.Add(new XElement("DT", vehicle.DT));
                vehicleElt.Add(new XElement("MSA", vehicle.MSA));
                foreach (Unit unit in vehicle.Units)
                {
                    vehicleElt.Add(unit.ToXMLElementAlt());
                }
            }

            return vehicleElt;
        }
        /// <summary>
        /// With vehName "" every vehicle is exported; otherwise only matching names are. An unknown
        /// name gives a file with parameters but no vehicles. Parameter descriptions are those of a
        /// prime mover unit, so an empty collection is written as a file without vehicles.
        /// </summary>
        public void ExportToXML(String FileSpec, String vehName = "")
        {
            // FileSpec here is the parameter, which hides the property, so exporting never changes
            // the stored path. The document opens with a comment stamped with local time.
            XDocument doc = new XDocument();
            doc.Add(new XComment(String.Format("VPath Custom Vehicle File: {0:dd/MM/yyyy H:mm:ss}", DateTime.Now)));

            XElement root = new XElement("VehiclesFile");
            XElement vehList = new XElement("Vehicle_Definitions");
            XElement parameters = new XElement("Parameters");
            foreach (KeyValuePair<String, String> kvp in new PrimeMoverUnit().PropertyDescriptionsList())
            {
                parameters.Add(new XElement(kvp.Key, kvp.Value));
            }
            root.Add(parameters);
            // vehList is attached while still empty. An element without a parent is attached, not
            // copied, so vehicles added afterwards reach the saved file, as do units added to each
            // vehicle element after it joins vehList.
            root.Add(vehList);

            foreach (CustomVehicle vehicle in this)
            {
                // Every vehicle with a matching name is exported, so repeated names all appear.
                if ((vehName == "") | (vehName == vehicle.Name))
                {
                    XElement vehicleElt = new XElement("Vehicle");
                    vehicleElt.Add(new XAttribute("Name", vehicle.Name));
                    vehicleElt.Add(new XAttribute("Category", vehicle.Category ?? "Uncategorised"));
                    vehicleElt.Add(new XElement("Description", vehicle.Description));
                    vehicleElt.Add(new XElement("NO", vehicle.Units.Count));
                    vehicleElt.Add(new XElement("DKP", vehicle.DKP));
                    vehicleElt.Add(new XElement("DT", vehicle.DT));
                    vehicleElt.Add(new XElement("MSA", vehicle.MSA));

                    vehList.Add(vehicleElt);
                    foreach (Unit unit in vehicle.Units)
                    {
                        vehicleElt.Add(unit.ToXMLElementAlt());
                    }
                }
            }

            doc.Add(root);
            doc.Save(FileSpec);
        }

        /// <summary>
        /// Reads Vehicle elements under CustomVehicleDefinitions, not the Vehicle_Definitions
        /// container that ExportToXML writes. It neither clears the list nor sets FileSpec, so
        /// existing vehicles stay.
        /// </summary>
        public void LoadFromXDoc(XDocument xdoc)
        {

            var results = from v in xdoc.Root.Descendants("CustomVehicleDefinitions").Descendants("Vehicle")
                          select v;

            foreach (var vehicle in results)
            {
                CustomVehicle vehobj = CustomVehicle.ParseX(vehicle);

                if (vehobj != null)
                {
                    Add(vehobj);
                }

            }
        }
        /// <summary>
        /// Adds one vehicle from an element such as ExportXElement returns; a null ParseX result
        /// adds nothing.
        /// </summary>
        public void LoadFromXElement(XElement vehElt)
        {
            CustomVehicle vehobj = CustomVehicle.ParseX(vehElt);
            if (vehobj != null)
            {
                Add(vehobj);
            }
        }

        public void LoadFromFileX(String FileSpec)
        {
            if (String.IsNullOrEmpty(FileSpec)) { throw new ArgumentException("Argument cannot be null or empty.", "fileSpec"); }

            // this.FileSpec is the property and the bare FileSpec is the parameter. As in
            // LoadFromFile, the path is stored and the list cleared before the XML file is read.
            this.FileSpec = FileSpec;

            this.Clear();

            XElement root = XDocument.Load(FileSpec).Root;

            var results = from v in root.Descendants("Vehicle_Definitions").Descendants("Vehicle")
                          select v;

            foreach (var vehicle in results)
            {
                CustomVehicle vehobj = CustomVehicle.ParseX(vehicle);

                if (vehobj != null)
                {
                    Add(vehobj);
                }

            }
        }

        /// <summary>
        /// Exact, case-sensitive match. The first of repeated names wins, and null means no match.
        /// </summary>
        public CustomVehicle Find(String name)
        {
            return this.FirstOrDefault(v => v.Name == name);
        }
    }
}
