/*
 * Models a 12d super string as string-level settings plus parallel per-vertex lists, and writes it
 * as a "string_super" element. Vertices are added in drawing order through Add. ToXML writes the
 * settings first, then each list as its own section.
 */
using System;
using System.Xml.Linq;
using System.Reflection;
using System.Collections.ObjectModel;

namespace GARDANIA.VPathCore
{
   public class XMLData_12d_SuperString
   {
      public string Name { get; set; }
      public string Chainage { get; set; }
      public string Breakline { get; set; }
      public string Colour { get; set; }
      public string Style { get; set; }
      public string Closed { get; set; }

      /// <summary>
      /// Index i of each list describes vertex i, so all six must keep the same length. Add keeps
      /// that by appending to every one.
      /// </summary>
      public Collection<Point> Data_3D;
      public Collection<string> Vertex_Text_Data;
      public Collection<string> Colour_Data;
      public Collection<bool> Segment_Visible_Data;
      public Collection<Vertex_Properties> Vertex_Annotate_Data;
      public Collection<Symbol_Properties> Symbol_Data;


      public XMLData_12d_SuperString()
      {
         Name = "";
         Chainage = "0";
         Breakline = "line";
         Colour = "no_colour";
         Style = "";
         Closed = "false";

         Data_3D = new Collection<Point>();
         Vertex_Text_Data = new Collection<string>();
         Colour_Data = new Collection<string>();
         Segment_Visible_Data = new Collection<bool>();
         Vertex_Annotate_Data = new Collection<Vertex_Properties>();
         Symbol_Data = new Collection<Symbol_Properties>();
      }

      /// <summary>
      /// The vp and sp objects are stored by reference, not copied.
      /// </summary>
      public void Add(Point p, string text, string colour, bool visible, Vertex_Properties vp, Symbol_Properties sp)
      {

         Data_3D.Add(p);
         Vertex_Text_Data.Add(text);
         Colour_Data.Add(colour);
         Segment_Visible_Data.Add(visible);
         Vertex_Annotate_Data.Add(vp);
         Symbol_Data.Add(sp);
      }
      
      public XElement ToXML()
      {
         var xele_ss = new XElement("string_super");

         //String info
         foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
         {
            var xele = new XElement(propertyInfo.Name.ToLower(), propertyInfo.GetValue(this));
            xele_ss.Add(xele);
         }

         //Data_3D
         XElement xele_top = new XElement("data_2d");
         foreach (Point value in Data_3D)
         {
            var cv = string.Format("{0:0.00000000} {1:0.00000000}", value.X, value.Y);
            var xele = new XElement("p", cv);
            xele_top.Add(xele);
         }
         xele_ss.Add(xele_top);

         //Vertex_Text_Data
         xele_top = new XElement("vertex_text_data");
         foreach (string value in Vertex_Text_Data)
         {
            var xele = new XElement("p", value);
            xele_top.Add(xele);
         }
         xele_ss.Add(xele_top);

         //Colour_Data
         string cDS = "";
         foreach (string value in Colour_Data)
         {
            // Each colour is lower-cased, quoted and separated by a space. Example: "MR CON 025"
            // then "no_colour" gives "mr con 025" "no_colour".
            cDS = cDS + "\"" + value.ToLower() + "\" ";
         }
         xele_ss.Add(new XElement("colour_data", cDS.Trim()));

         //Segment_Visible_Data
         cDS = "";
         foreach (bool value in Segment_Visible_Data)
         {
            // True becomes 1 and false becomes 0. Example: a line writes "1 0".
            if(value)
            {
               cDS += "1 ";
            }
            else
            {
               cDS += "0 ";
            }
         }
         xele_ss.Add(new XElement("segment_visible_data", cDS.Trim()));

         //Vertex_Annotate_Data
         xele_top = new XElement("vertex_annotate_data");
         foreach (Vertex_Properties value in Vertex_Annotate_Data)
         {
            xele_top.Add(value.ToXML());
         }
         xele_ss.Add(xele_top);

         //Symbol_Data
         xele_top = new XElement("symbol_data");
         // Each Symbol_Properties built with exportData false adds an empty "properties" element.
         foreach (Symbol_Properties value in Symbol_Data)
         {
            xele_top.Add(value.ToXML());
         }
         xele_ss.Add(xele_top);

         return xele_ss;
      }
   }
}
