/*
 * Holds one 12d text string and writes it as a "string_text" element. Each public property becomes
 * a child element named as declared. The annotation settings are then appended as their own
 * structured "properties" element.
 */
using System.Reflection;
using System.Xml.Linq;

namespace GARDANIA.VPathCore
{
   public class XMLData_12d_StringText
   {
      public string Name { get; set; }
      public string Chainage { get; set; }
      public string Breakline { get; set; }
      public string Colour { get; set; }
      public string Style { get; set; }

      public Point Point { get; set; }
      public string Vertex_Text_Value { get; set; }
      public Vertex_Properties Vertex_Annotate_Value { get; set; }

      public XMLData_12d_StringText()
      {
         Point = new Point();
         Vertex_Annotate_Value = new Vertex_Properties();
      }

      public XElement ToXML()
      {
         XElement xele_cir = new XElement("string_text");

         // Point and Vertex_Annotate_Value are properties too, so they also appear here as
         // elements holding their string form.
         foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
         {
            var xele = new XElement(propertyInfo.Name, propertyInfo.GetValue(this));
            xele_cir.Add(xele);
         }

         xele_cir.Add(Vertex_Annotate_Value.ToXML());

         return xele_cir;
      }
   }
}
