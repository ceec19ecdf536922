using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GARDANIA.VPath.Utilities
{
    /// <summary>
    /// String and reflection extensions used by the vehicle classes.
    /// </summary>
    public static class UtilityExtensions
    {
        /// <summary>
        /// Breaks the text at spaces into lines no longer than width. Lines after the first start
        /// with indent, and lines are joined with "\r\n" on every platform, because the vehicle
        /// file readers rejoin continuation lines on "\r\n" followed by the indent.
        /// </summary>
        /// <param name="text">Text to wrap.</param>
        /// <param name="width">Maximum line length, indent included.</param>
        /// <param name="indent">Prefix of each continuation line.</param>
        public static string WordWrap(this string text, int width, string indent)
        {
            StringBuilder sb = new StringBuilder();
            string line = null;

            foreach (string word in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line == null)
                {
                    line = word;
                }
                else if (line.Length + 1 + word.Length > width)
                {
                    sb.Append(line).Append("\r\n");
                    line = indent + word;
                }
                else
                {
                    line += " " + word;
                }
            }

            if (line != null) sb.Append(line);
            return sb.ToString();
        }

        /// <summary>
        /// True when the property carries an attribute of the given name, compared without case and
        /// with the "Attribute" suffix optional: "xmlignore" matches XmlIgnoreAttribute.
        /// </summary>
        /// <param name="info">The property to look at.</param>
        /// <param name="attributeName">Attribute name, with or without "Attribute".</param>
        public static bool HasNamedAttribute(this PropertyInfo info, string attributeName)
        {
            return info.GetCustomAttributes(true).Any(a =>
                String.Equals(a.GetType().Name, attributeName, StringComparison.OrdinalIgnoreCase) ||
                String.Equals(a.GetType().Name, attributeName + "Attribute", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// Returns the value of the named public property of obj, boxed (e.g. "ATC2" gives an int,
        /// "ATD2" a double).
        /// </summary>
        /// <param name="obj">The object to read.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static object GetNamedProperty(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
        }
    }
}

namespace GARDANIA.VPath.Core.ExternalMethods
{
    /// <summary>
    /// Holds no members; the namespace is imported by the unit drawing agent.
    /// </summary>
    internal static class ExternalMethodsMarker
    {
    }
}
