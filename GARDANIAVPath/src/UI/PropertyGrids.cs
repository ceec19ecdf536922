using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The property grid of the main form.
    /// </summary>
    public class CustomPropertyGrid : PropertyGrid
    {
    }

    /// <summary>
    /// A property grid that can show its selected object read-only.
    /// </summary>
    public class RPropertyGrid : PropertyGrid
    {
        private bool readOnly;
        private object readOnlyTarget;
        private TypeDescriptionProvider readOnlyProvider;

        /// <summary>
        /// Setting this after SelectedObject makes that object's properties read-only (true) or
        /// editable (false); SelectedObject stays the original object.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                var target = SelectedObject;
                if (target == null)
                    return;
                // Only one added ReadOnlyAttribute is kept per object.
                if (readOnlyProvider != null && readOnlyTarget != null)
                    TypeDescriptor.RemoveProvider(readOnlyProvider, readOnlyTarget);
                readOnlyTarget = target;
                readOnlyProvider = TypeDescriptor.AddAttributes(target, new ReadOnlyAttribute(value));
                Refresh();
            }
        }
    }
}

namespace GARDANIA.VPath.Core
{
    using System.Globalization;

    /// <summary>
    /// Extension methods for numbers and property grid items.
    /// </summary>
    public static class ExtensionMethods
    {
        private static readonly string[] Prefixes = { "p", "n", "\u00b5", "m", "", "k", "M", "G" };

        /// <summary>
        /// The value with an engineering prefix (exponent a multiple of 3) and at most the given
        /// number of decimals: 0.01 with unit "m" gives "10mm", 1 gives "1m".
        /// </summary>
        public static string ToEngineeringString(this float value, int decimals, string unit)
        {
            string format = decimals > 0 ? "0." + new string('#', decimals) : "0";
            if (value == 0 || float.IsNaN(value) || float.IsInfinity(value))
                return value.ToString(format, CultureInfo.CurrentCulture) + unit;
            int exponent = (int)Math.Floor(Math.Log10(Math.Abs((double)value)) / 3) * 3;
            exponent = Math.Max(-12, Math.Min(9, exponent));
            double scaled = value / Math.Pow(10, exponent);
            return scaled.ToString(format, CultureInfo.CurrentCulture) + Prefixes[exponent / 3 + 4] + unit;
        }

        /// <summary>
        /// The parent of a grid item (its category for a property), or null.
        /// </summary>
        public static GridItem GetParentGridItem(this GridItem item)
        {
            return item == null ? null : item.Parent;
        }

        /// <summary>
        /// The child of the item with the given label, or null.
        /// </summary>
        public static GridItem FindGridItem(this GridItem parent, string label)
        {
            if (parent == null)
                return null;
            foreach (GridItem child in parent.GridItems)
            {
                if (child.Label == label)
                    return child;
            }
            return null;
        }
    }
}
