/*
 * Builds 12d XML elements for simple drawings: lines, rectangles, circles and labelled text
 * values. Lines and rectangles are built as super strings by adding vertices in order, then
 * serialised. Circles and text use their own string types. WrapHeader puts any sequence of these
 * elements inside one "model" named "VPath" under an "xml12d" root. Every element uses
 * COLOUR_General unless a colour is passed in.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;


namespace GARDANIA.VPathCore
{
   public class XMLData_12d
   {
      /// <summary>
      /// Default colour name given to every string built here unless a caller overrides it.
      /// </summary>
      const string COLOUR_General = "MR CON 025";

      /// <summary>
      /// The caller's elements are nested directly in the model after its name element, in the
      /// order given.
      /// </summary>
      public XElement WrapHeader(IEnumerable<XElement> cE)
      {
         var xele_top = new XElement("xml12d");
         xele_top.Add(
             new XElement("model",
             new XElement("name", "VPath"),
             cE
             )
          );
         return xele_top;
      }



      /// <summary>
      /// Both ends get Z = 0, and the result is a two-vertex super string.
      /// </summary>
      public XElement ToXML_Line(double x1, double y1, double x2, double y2, string colour = COLOUR_General)
      {
         var pt1 = new Point(x1, y1, 0.00);
         var pt2 = new Point(x2, y2, 0.00);
         var ss = new XMLData_12d_SuperString();
         ss = SS_AddLine(ss, pt1, pt2, colour);

         return ss.ToXML();
      }

      /// <summary>
      /// p1 and p2 are opposite corners of an axis-aligned box, which is rotated about c by rotate
      /// before output.
      /// </summary>
      public XElement ToXML_Rect(Point p1, Point p2, Point c, double rotate = 0.00, string colour = COLOUR_General)
      {
         var ss = new XMLData_12d_SuperString();

         ss = SS_AddRect(ss, p1, p2, c, rotate, colour);

         return ss.ToXML();
      }

      /// <summary>
      /// The radius is written with eight decimals. Style, interval and chord-arc are fixed values.
      /// </summary>
      public XElement ToXML_Circle(double x, double y, double r)
      {
         XMLData_12d_StringCircle sCR = new XMLData_12d_StringCircle()
         {
            Name = "",
            Chainage = "0",
            Breakline = "line",
            Colour = COLOUR_General,
            Style = "1",
            Centre = new Point(x, y, 0.00),
            Radius = string.Format("{0:0.00000000}", r),
            Interval = "10",
            Chord_Arc = "1"
         };

         return sCR.ToXML();
      }

      /// <summary>
      /// Builds a text string at (x, y) reading "label = value". The value comes from the child
      /// element eName1 of e, rounded to four decimals. If eName1 is missing, e.Element returns
      /// null and reading .Value throws.
      /// </summary>
      public XElement ToXML_Text(XElement e, double x, double y, string eName1, string eName2 = "", string label = "")
      {
         XMLData_12d_StringText sT = new XMLData_12d_StringText();
         var p = new Point(x, y, 0.00);
         sT.Name = "";
         sT.Chainage = "0";
         sT.Breakline = "line";
         sT.Colour = COLOUR_General;
         sT.Style = "1";
         sT.Point = p;

         var t1 = Math.Round(Utility.StrToDbl(e.Element(eName1).Value, -1.0), 4).ToString();

         string t2 = eName2;
         // An eName2 adds a second rounded value after "  ::  ". Example: eName1 "A" = 1.23456 and
         // eName2 "B" = 2 gives "A = 1.2346  ::  2".
         if (t2 != "")
         {
            t2 = "  ::  " + Math.Round(Utility.StrToDbl(e.Element(eName2).Value, -1.0), 4).ToString();
         }

         // With no label given, the element name itself labels the value.
         if (label == "")
         {
            label = eName1;
         }

         sT.Vertex_Text_Value = label + " = " + t1 + t2;
         return sT.ToXML();
      }
      
      private XMLData_12d_SuperString SS_AddText(XMLData_12d_SuperString ss, Point p, string text, string style, string size, string colour, string justify)
      {
         //https://civilviews.3d12d.com/?do=ss_xml

         //Annotation options
         var ssVP = new Vertex_Properties();
         var ssSP = new Symbol_Properties(false);
         if (ss == null)
         {
            ss = new XMLData_12d_SuperString();
         }
         //Data_3D
         ss.Add(p, text, colour, true, ssVP, ssSP);
         ss.Data_3D.Add(new Point(p.X, p.Y, p.Z));
         //Vertex_Text_Data
         ss.Vertex_Text_Data.Add(text);
         //Colour_Data
         ss.Colour_Data.Add("no_colour");
         //Segment_Visible_Data
         ss.Segment_Visible_Data.Add(false);
         //Vertex_Annotate_Data

         ssVP = new Vertex_Properties();
         // The annotation entry carries the style, colour and justification passed in, with the
         // world size fixed at "10".
         ssVP.Worldsize = "10";
         ssVP.Textstyle = style;
         ssVP.Text_colour = colour;
         ssVP.Justify = justify;

         ss.Vertex_Annotate_Data.Add(ssVP);

         //Symbol_Data
         ss.Symbol_Data.Add(new Symbol_Properties(false));
         return ss;
      }

      /// <summary>
      /// Adds two vertices. The first carries the colour and a true visible flag, the second
      /// "no_colour" and false, so every per-vertex list grows by one entry each time. A null ss is
      /// replaced by a new one.
      /// </summary>
      private XMLData_12d_SuperString SS_AddLine(XMLData_12d_SuperString ss, Point p1, Point p2, string colour)
      {
         //https://civilviews.3d12d.com/?do=ss_xml

         if (ss == null)
         {
            ss = new XMLData_12d_SuperString();
         }


         // These two instances are shared by both vertices, so a change to one entry's properties
         // shows in the other.
         Vertex_Properties ssVP = new Vertex_Properties();
         Symbol_Properties ssSP = new Symbol_Properties(false);


         //P1
         ss.Add(p1, "", colour, true, ssVP, ssSP);
         //P2
         ss.Add(p2, "", "no_colour", false, ssVP, ssSP);
 
         return ss;
      }


      private XMLData_12d_SuperString SS_AddRect(XMLData_12d_SuperString ss, Point p1, Point p2, Point c, double rotate, string colour)
      {
         //https://civilviews.3d12d.com/?do=ss_xml

         if (ss == null)
         {
            ss = new XMLData_12d_SuperString();
         }


         // The other two corners are built by swapping coordinates. Example: p1=(0,0) and p2=(4,2)
         // give p1n=(4,0) and p2n=(0,2). The order p1, p1n, p2, p2n then traces the outline.
         var p1n = new Point(p2.X, p1.Y, 0.00);
         var p2n = new Point(p1.X, p2.Y, 0.00);


         Vertex_Properties ssVP = new Vertex_Properties();
         Symbol_Properties ssSP = new Symbol_Properties(false);
          
         // All four corners turn about the same centre c, so the shape stays a rectangle.
         p1 = Utility.RotatePoint(c, p1, rotate);
         p1n = Utility.RotatePoint(c, p1n, rotate);
         p2 = Utility.RotatePoint(c, p2, rotate);
         p2n = Utility.RotatePoint(c, p2n, rotate);

         //P1
         ss.Add(p1, "", colour, true, ssVP, ssSP);
         //p1n
         ss.Add(p1n, "", colour, true, ssVP, ssSP);
         //P2
         ss.Add(p2, "", colour, true, ssVP, ssSP);
         //p2n
         ss.Add(p2n, "", colour, true, ssVP, ssSP);
         //P1
         ss.Add(p1, "", "no_colour", false, ssVP, ssSP);

         return ss;
      }
   }
}
