/*
 * Holds one 12d circle string and writes it as a "string_circle" element. Its string properties
 * become children with unchanged, mixed-case names, and the centre is added last as a "centre"
 * element.
 */
using System.Xml.Linq;
using System.Reflection;

namespace GARDANIA.VPathCore
{
   public class XMLData_12d_StringCircle
   {
      public string Name { get; set; }
      public string Chainage { get; set; }
      public string Breakline { get; set; }
      public string Colour { get; set; }
      public string Style { get; set; }

      public Point Centre;
      public string Radius { get; set; }
      public string Interval { get; set; }
      public string Chord_Arc { get; set; }

      public XMLData_12d_StringCircle()
      {
         Centre = new Point();
      }

      public XElement ToXML()
      {
         XElement xele_cir = new XElement("string_circle");

         // Centre is a field, not a property, so reflection skips it and it is written separately
         // below.
         foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
         {
            var xele = new XElement(propertyInfo.Name, propertyInfo.GetValue(this));
            xele_cir.Add(xele);
         }

         //Centre Point
         string cv = string.Format("{0:0.00000000} {1:0.00000000} {2:0.00000000}", Centre.X, Centre.Y, 0);
         xele_cir.Add(new XElement("centre", cv));

         return xele_cir;
      }
   }
}
