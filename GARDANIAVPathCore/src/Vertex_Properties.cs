/*
 * Holds text annotation settings for one vertex of a 12d string, all as strings. They default to
 * zeros, an empty colour and "bottom-left" justification. Every public property is written into a
 * "properties" element, with lower-cased names such as "x_factor" and "text_colour".
 */
using System;
using System.Xml.Linq;
using System.Reflection;

namespace GARDANIA.VPathCore
{
   public class Vertex_Properties
   {
      public string Worldsize { get; set; }
      public string Textstyle { get; set; }
      public string Angle { get; set; }
      public string X_Factor { get; set; }
      public string Slant { get; set; }
      public string Offset { get; set; }
      public string Raise { get; set; }
      public string Text_colour { get; set; }
      public string Justify { get; set; }

      public Vertex_Properties()
      {
         Worldsize = "0";
         Textstyle = "0";
         Angle = "0";
         X_Factor = "0";
         Slant = "0";
         Offset = "0";
         Raise = "0";
         Text_colour = "";
         Justify = "bottom-left";
      }
      public XElement ToXML()
      {
         XElement xele_vp = new XElement("properties");

         // Type.GetProperties does not guarantee an order, so the element order is whatever the
         // runtime returns.
         foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
         {
            var xele = new XElement(propertyInfo.Name.ToLower(), propertyInfo.GetValue(this));
            xele_vp.Add(xele);
         }

         return xele_vp;
      }
   }
}
