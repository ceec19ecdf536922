using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GARDANIA.VPath
{
    /// <summary>
    /// Checks, geometry and XML helpers shared by the steering path types that FormMain creates
    /// (HCUSP, IP curves, turn angle, arc line segments and steering inputs).
    /// </summary>
    internal static class SteeringPathTypeHelpers
    {
        /// <summary>
        /// The vehicle and friction checks every path type makes before a run, as SteeringPath12D
        /// does. On success the vehicle definition file and description are refreshed.
        /// </summary>
        /// <returns>"" when the checks pass, else the reason.</returns>
        internal static string CheckVehicleSettings(SteeringPathBase sp)
        {
            string errors = "";
            if (string.IsNullOrEmpty(sp.VehicleName)) errors = "Vehicle Name required.";
            else if (sp.CoeffFriction <= 0.0 || sp.CoeffFriction > 1.0) errors = "Coefficient of friction required > 0.0 & < 1.0";
            else if (sp.SideOfPath != EnumVehLocationOnSteeringPath.Left && sp.SideOfPath != EnumVehLocationOnSteeringPath.Centre && sp.SideOfPath != EnumVehLocationOnSteeringPath.Right) errors = "Side of path required -1 || 0 || 1";
            else if (sp.AvailableVehicleNames.ContainsKey(sp.VehicleName))
            {
                sp.VehicleDefinitionFile = sp.AvailableVehicleNames[sp.VehicleName].SourceFileSpec;
                sp.VehicleDescription = sp.AvailableVehicleNames[sp.VehicleName].VehicleDescription;
            }
            else errors = string.Format("Can't find {0} in loaded Vehicle Definition files.", sp.VehicleName);
            return errors;
        }

        #region Geometry (x east, y north, bearings in radians clockwise from north)

        /// <summary>
        /// Adds a straight of the given length from (x, y) on the bearing and moves (x, y) to its
        /// end.
        /// </summary>
        internal static void AddLine(List<CGpoint2D> points, ref double x, ref double y, double bearing, double length)
        {
            x += length * Math.Sin(bearing);
            y += length * Math.Cos(bearing);
            points.Add(new CGpoint2D(x, y));
        }

        /// <summary>
        /// Adds an arc of the given radius and deflection (radians, + turns right/clockwise,
        /// - turns left) from (x, y) leaving on the bearing, as vertices no more than step apart
        /// along the arc. Moves (x, y) and the bearing to the arc's end.
        /// </summary>
        internal static void AddArc(List<CGpoint2D> points, ref double x, ref double y, ref double bearing, double radius, double deflection, double step)
        {
            double side = Math.Sign(deflection);
            if (side == 0.0 || radius <= 0.0) return;
            // The centre lies on the inside of the turn, square to the bearing.
            double cx = x + radius * Math.Sin(bearing + side * Math.PI / 2.0);
            double cy = y + radius * Math.Cos(bearing + side * Math.PI / 2.0);
            double radial0 = bearing - side * Math.PI / 2.0;
            double arcLength = Math.Abs(deflection) * radius;
            int n = Math.Max(4, (int)Math.Ceiling(arcLength / Math.Max(step, 0.001)));
            for (int i = 1; i <= n; i++)
            {
                double radial = radial0 + deflection * i / n;
                points.Add(new CGpoint2D(cx + radius * Math.Sin(radial), cy + radius * Math.Cos(radial)));
            }
            x = points.Last().X;
            y = points.Last().Y;
            bearing += deflection;
        }

        /// <summary>The vertex spacing used to draw arcs before they are resampled.</summary>
        internal static double ArcStep(double interval)
        {
            return Math.Min(0.25, Math.Max(interval, 0.01) / 4.0);
        }

        #endregion

        #region Text and XML

        /// <summary>"x, y" in the current culture (list separator between the values).</summary>
        internal static string PointToText(double x, double y, CultureInfo culture)
        {
            return string.Format(culture, "{0:0.###}{1} {2:0.###}", x, culture.TextInfo.ListSeparator, y);
        }

        /// <summary>Reads "x, y" (list separator, or spaces) in the given culture; false if not two numbers.</summary>
        internal static bool TryParsePoint(string text, CultureInfo culture, out double x, out double y)
        {
            x = 0.0;
            y = 0.0;
            string[] parts = text.Split(new string[] { culture.TextInfo.ListSeparator, " ", ";" }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, culture, out x)
                && double.TryParse(parts[1], NumberStyles.Float, culture, out y);
        }

        /// <summary>A point list as one XML element of "x,y" Point children (invariant culture).</summary>
        internal static XElement PointsToXML(string elementName, IEnumerable<PointF> points)
        {
            XElement el = new XElement(elementName);
            foreach (PointF p in points)
                el.Add(new XElement("Point", string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y)));
            return el;
        }

        /// <summary>The inverse of PointsToXML; an empty list when the element is missing.</summary>
        internal static List<PointF> PointsFromXML(XElement parent, string elementName)
        {
            List<PointF> points = new List<PointF>();
            XElement el = parent.Element(elementName);
            if (el == null) return points;
            foreach (XElement p in el.Elements("Point"))
            {
                string[] xy = p.Value.Split(',');
                points.Add(new PointF(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
            }
            return points;
        }

        #endregion
    }

    /// <summary>
    /// A converter between a property's value and the text the property grid shows and reads
    /// back.
    /// </summary>
    public abstract class TypeConverterText : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// Shows an origin point as the text "x, y" in the property grid and reads it back, so an
    /// edit reports the point's own label (e.g. "Origin point:") to PropertyValueChanged.
    /// </summary>
    public class TypeConverterOriginPoint : TypeConverterText
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                double x, y;
                if (SteeringPathTypeHelpers.TryParsePoint(text, culture ?? CultureInfo.CurrentCulture, out x, out y))
                    return new CGpoint2D(x, y);
                throw new FormatException("Enter the point as: X, Y");
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            CGpoint2D p = value as CGpoint2D;
            if (destinationType == typeof(string) && p != null)
                return SteeringPathTypeHelpers.PointToText(p.X, p.Y, culture ?? CultureInfo.CurrentCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
