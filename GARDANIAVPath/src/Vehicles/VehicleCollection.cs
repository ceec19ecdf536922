/*
 * Loads the standard vehicle set from a column-based text file, a plain XML file, or a
 * gzip-compressed XML file stored in reverse byte order. It also formats one vehicle as a text
 * table and writes vehicles back out as XML. The text loader splits the file into one chunk per
 * vehicle for Vehicle.Parse. Both XML loaders pass each Vehicle element under Vehicle_Definitions
 * to Vehicle.ParseXML, skipping null results. VehicleToText finds its vehicle through Find, so
 * names are matched exactly.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARDANIA.VPath.Vehicles
{
    public class VehicleCollection : Collection<Vehicle>
    {
        /// <summary>
        /// Holds the path passed to LoadFromCompressedXML; the other loaders leave it untouched.
        /// </summary>
        internal string LoadedFromFileSpec;

        public VehicleCollection() : base()
        {
        }

        public void LoadFromFile(String fileSpec)
        {
            if (String.IsNullOrEmpty(fileSpec)) { throw new ArgumentException("Argument cannot be null or empty.", "fileSpec"); }

            // The list is cleared before the file is opened, so a failed read leaves it empty.
            this.Clear();

            string vehicles = String.Empty;
            StringBuilder sb = new StringBuilder();
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileSpec))
            {
                vehicles = streamReader.ReadToEnd();
            }

            // 2. join indented continuation lines (after CRLF or LF), to reveal space separation
            vehicles = vehicles.Replace("\r\n             ", " ").Replace("\n             ", " ");
            // 3. remove triple spaces, to reveal space separation
            vehicles = vehicles.Replace("   ", " ");
            // 4. remove double spaces, to reveal space separation
            vehicles = vehicles.Replace("  ", " ");

            // Reading of .dat files into mutliline vehicle parameter (RHS) strings
            foreach (string line in vehicles.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                if (!line.StartsWith("*") && !line.Contains("END-OF-VEHICLES") )
                {
                    // The first kept line gets no "$". After that, every kept line not starting
                    // with "VEHICLE/" is preceded by one, so each vehicle name opens a new chunk
                    // and its VEHICLE/ lines join it.
                    if ((sb.Length > 0) && (!line.StartsWith("VEHICLE/"))) { sb.Append("$"); }
                    sb.AppendLine(line);
                }
            }
            foreach (string s in sb.ToString().Split(new char[] { '$' }))
            {
                Vehicle vehicle = Vehicle.Parse(s);
                if (vehicle != null)
                {
                    this.Add(vehicle);
                }
            }
        }

        public void LoadFromCompressedXML(String FileSpec)
        {
            // The path is recorded before the read, so it is kept even if loading fails. Vehicles
            // are added to whatever the list already holds.
            LoadedFromFileSpec = FileSpec;
            var compressed = System.IO.File.ReadAllBytes(FileSpec);
            // Reverses the byte array in place by swapping from both ends toward the middle. This
            // must happen before decompression can find the gzip header at the start. With five
            // bytes, pairs (0,4) and (1,3) swap and byte 2 stays put.
            for (int i = 0, j = compressed.Length - 1; i < j; i++, j--)
            {
                byte tmp = compressed[i];
                compressed[i] = compressed[j];
                compressed[j] = tmp;
            }

            // The output stream is created outside the using blocks so it outlives the source and
            // gzip streams. Its position is rewound after copying because XDocument.Load reads
            // from the current position.
            var ms = new System.IO.MemoryStream();
            using (var cs = new System.IO.MemoryStream(compressed, writable: true))
            using (var gzip = new GZipStream(cs, CompressionMode.Decompress))
            {
                gzip.CopyTo(ms);

            }

            ms.Position = 0;

            var results = from v in XDocument.Load(ms).Root.Descendants("Vehicle_Definitions").Descendants("Vehicle")
                          select v;

            foreach (var vehicle in results)
            {
                Vehicle vehobj = Vehicle.ParseXML(vehicle);

                if (vehobj != null)
                {
                    Add(vehobj);
                }
            }
        }

        public void LoadFromFileXML(String FileSpec)
        {
            if (String.IsNullOrEmpty(FileSpec)) { throw new ArgumentException("Argument cannot be null or empty.", "fileSpec"); }

            // Clears the list but, unlike LoadFromCompressedXML, does not record the path.
            this.Clear();



            var results = from v in XDocument.Load(FileSpec).Root.Descendants("Vehicle_Definitions").Descendants("Vehicle")
                          select v;

            foreach (var vehicle in results)
            {
                Vehicle vehobj = Vehicle.ParseXML(vehicle);

                if (vehobj != null)
                {
                    Add(vehobj);
                }
            }
        }

        public StringBuilder VehicleToText(String vehname)
        {
            StringBuilder sb = new StringBuilder();

            Vehicle vehicle = Find(vehname);
            if (vehicle == null)
            {
                sb.AppendLine(String.Format("*** Can't find vehicle - {0}", vehname));
            }
            else
            {
                sb.AppendLine("Vehicle definition.");
                sb.AppendLine("");

                sb.AppendLine(String.Format("  Name: {0}", vehicle.Name));
                sb.AppendLine(String.Format("  Category: {0}", vehicle.Category));
                sb.AppendLine(String.Format("  Description: {0}", vehicle.Description));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "Units:", vehicle.Units.Count));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "DKP:", vehicle.DKP));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "DT:", vehicle.DT));
                sb.AppendLine(String.Format("  {0,-5}{1,6}", "MSA:", vehicle.MSA));

                sb.AppendLine("Unit");
                for (int u = 0; u < vehicle.Units.Count(); u++)
                {
                    // The header row lines up with the value rows. The first header cell is two
                    // spaces plus eleven characters, matching a row's two spaces, five-character
                    // label and six-character value, and every later cell is eleven wide. Labels
                    // longer than four characters plus the colon overflow and push that row right.
                    if (u == 0)
                    {
                        sb.Append(String.Format("  {0,11}", "Unit " + (u + 1).ToString()));
                    }
                    else
                    {
                        sb.Append(String.Format("{0,11}", "Unit " + (u + 1).ToString()));
                    }
                }
                sb.Append(Environment.NewLine);
                // Rows come from the public properties of the first unit's type, so the vehicle
                // needs at least one unit. Left out are the navigation, state and naming
                // properties, the vehicle-level DKP, DT and MSA already printed above, and WB, WBR
                // and WBT.
                foreach (System.Reflection.PropertyInfo propInfo in vehicle.Units[0].GetType().GetProperties())
                {
                    if (!(propInfo.Name == "PreviousUnit")
                        && !(propInfo.Name == "NextUnit")
                        && !(propInfo.Name == "IsModified")
                        && !(propInfo.Name == "Index")
                        && !(propInfo.Name == "Name")
                        && !(propInfo.Name == "LongName")
                        && !(propInfo.Name == "DKP")
                        && !(propInfo.Name == "DT")
                        && !(propInfo.Name == "MSA")
                        && !(propInfo.Name == "WB")
                        && !(propInfo.Name == "WBR")
                        && !(propInfo.Name == "WBT"))
                    {
                        for (int u = 0; u < vehicle.Units.Count(); u++)
                        {
                            if (u == 0)
                            {
                                sb.Append(String.Format("  {0,-5}", propInfo.Name + ":"));
                                // Each value is read by name through reflection on that unit's own
                                // type, so units of different unit classes each report their own
                                // value.
                                sb.Append(String.Format("{0,6}", vehicle.Units[u].GetType().GetProperty(propInfo.Name).GetValue(vehicle.Units[u], null)));

                            }
                            else
                            {
                                sb.Append(String.Format("{0,11}", vehicle.Units[u].GetType().GetProperty(propInfo.Name).GetValue(vehicle.Units[u], null)));
                            }
                        }
                        sb.Append(Environment.NewLine);
                    }
                }
                sb.AppendLine("--------------------------------------------------------");
                sb.AppendLine("Parameter definitions:");
                foreach (KeyValuePair<String, String> kvp in this[0].Units[0].PropertyDescriptionsList())
                {
                    sb.AppendLine(String.Format("{0} - {1}", kvp.Key, kvp.Value));
                }
                sb.AppendLine("--------------------------------------------------------");
            }
            return sb;
        }




        /// <summary>
        /// Uses the same XML layout as the custom vehicle export. Each vehicle element is attached
        /// to Vehicle_Definitions after that list is already in the root, so later additions still
        /// appear in the saved file.
        /// </summary>
        public void ExportToXML(String FileSpec, String vehName = "")
        {
            XDocument doc = new XDocument();
            doc.Add(new XComment(String.Format("VPath Standard Vehicle File: {0:dd/MM/yyyy H:mm:ss}", DateTime.Now)));

            XElement root = new XElement("VehiclesFile");
            XElement vehList = new XElement("Vehicle_Definitions");
            XElement parameters = new XElement("Parameters");
            foreach (KeyValuePair<String, String> kvp in new PrimeMoverUnit().PropertyDescriptionsList())
            {
                parameters.Add(new XElement(kvp.Key, kvp.Value));
            }
            root.Add(parameters);
            root.Add(vehList);

            foreach (Vehicle vehicle in this)
            {
                if ((vehName == "") | (vehName == vehicle.Name))
                {
                    XElement vehicleElt = new XElement("Vehicle");
                    vehicleElt.Add(new XAttribute("Name", vehicle.Name));
                    // A null category is written back into the vehicle, so the change outlives the
                    // export.
                    if(vehicle.Category == null) { vehicle.Category = "Uncategorised"; }
                    vehicleElt.Add(new XAttribute("Category", vehicle.Category));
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
        /// Exact, case-sensitive name match. Returns the first of any duplicates, or null when none
        /// matches.
        /// </summary>
        public Vehicle Find(String name)
        {
            return this.FirstOrDefault(v => v.Name == name);
        }
    }
}
