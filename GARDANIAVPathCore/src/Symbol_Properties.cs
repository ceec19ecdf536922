/*
 * Holds one vertex's symbol settings for a 12d super string, all as text, and turns them into a
 * "properties" XML element with one child per public property, named in lower case.
 */
using System;
using System.Xml.Linq;
using System.Reflection;

namespace GARDANIA.VPathCore
{
   public class Symbol_Properties
   {
      public bool ExportData;
      public string Style { get; set; }
      public string Colour { get; set; }
      public string Size { get; set; }
      public string Rotation { get; set; }
      public string Offset { get; set; }
      public string Raise { get; set; }

      public Symbol_Properties(bool exportData)
      {
         ExportData = exportData;
         Style = "0";
         Colour = "";
         Size = "0";
         Rotation = "0";
         Offset = "0";
         Raise = "0";
      }
      public XElement ToXML()
      {
         XElement xele_vp = new XElement("properties");

         // With ExportData false the element is written empty. ExportData is a field, not a
         // property, so reflection never writes it out.
         if (ExportData)
         {
            foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
               var xele = new XElement(propertyInfo.Name.ToLower(), propertyInfo.GetValue(this));
               xele_vp.Add(xele);
            }
         }

         return xele_vp;
      }
   }
}
