/*
 * Holds the property grid's converters and editors for steering path and session settings. The
 * number converters parse with their base converter, then throw on values out of range. They offer
 * a non-exclusive list of standard values, so other values can still be typed. The name converters
 * find the Session or SteeringPathBase through the grid context's Instance and list its names, or
 * an empty list when there is none. The two editors return either the picked vehicle name or file
 * path, or the value passed in when nothing is picked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GARDANIA.VPath
{
    #region number converters

    /// <summary>
    /// Coefficient of friction: 0 &lt; value ≤ 1, offering 0.3 (wet, for design checks) and 1.0 (dry).
    /// </summary>
    public class TypeConverterCoeff : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The base DoubleConverter throws on text that is not a number. Its boxed result is
            // unboxed here before the range check.
            double coeff = (double)base.ConvertFrom(context, culture, value);
            // The bound is open at 0 and closed at 1. For example, 0.0 and 1.2 throw, while 1.0
            // passes. The exception stops the edit, so the property keeps its old value.
            if (coeff <= 0.0 || coeff > 1.0)
                throw new ArgumentException("The coefficient of friction must be greater than 0.0 and no more than 1.0.");
            return coeff;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        /// <summary>
        /// Returning false makes the list only a suggestion, so a value such as 0.45 can still be
        /// typed and checked above.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new double[] { 0.3, 1.0 });
        }
    }

    /// <summary>
    /// Envelope offset in metres: not negative, offering the usual allowances.
    /// </summary>
    public class TypeConverterEnvelope : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            double offset = (double)base.ConvertFrom(context, culture, value);
            // Zero is allowed; only negative offsets such as -0.1 are rejected.
            if (offset < 0.0)
                throw new ArgumentException("The envelope offset cannot be negative.");
            return offset;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new double[] { 0.0, 0.25, 0.5, 1.0 });
        }
    }

    /// <summary>
    /// Opacity as a whole percentage, 0 to 100, offering steps of 10.
    /// </summary>
    public class OpacityListConverter : Int32Converter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Int32Converter returns a boxed int, so a decimal entry such as "12.5" fails in the
            // base call, before this range check.
            int opacity = (int)base.ConvertFrom(context, culture, value);
            if (opacity < 0 || opacity > 100)
                throw new ArgumentException("The opacity must be from 0 to 100 (%).");
            return opacity;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Range(0, 11) yields 0 to 10, so this gives the eleven values 0, 10, …, 100. Both
            // ends of the accepted range are included.
            return new StandardValuesCollection(Enumerable.Range(0, 11).Select(i => i * 10).ToArray());
        }
    }

    #endregion

    #region string hint converters

    /// <summary>
    /// Vehicle names: the path's AvailableVehicleNames, or the session's VehicleNames for the
    /// session settings.
    /// </summary>
    public class TypeConvertorVehName : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The context can be null, for example when the converter is called outside a grid.
            // The null check avoids reading Instance in that case.
            Session session = SessionOf(context == null ? null : context.Instance);
            // With no session the drop-down is empty rather than failing, and any name can still
            // be typed.
            List<string> names = session == null ? new List<string>() : session.VehicleNames.Keys.ToList();
            return new StandardValuesCollection(names);
        }

        /// <summary>
        /// The session of a steering path or of the session settings, else null.
        /// </summary>
        internal static Session SessionOf(object instance)
        {
            // A steering path is checked first. Any instance of another type gives null, which the
            // callers treat as "no names".
            if (instance is SteeringPathBase) return ((SteeringPathBase)instance).Session;
            if (instance is SessionSettings) return ((SessionSettings)instance).Session;
            return null;
        }
    }

    /// <summary>
    /// Name hints of the steering path being edited (none without one); any other name may be
    /// typed.
    /// </summary>
    public abstract class TypeConverterNameHints : StringConverter
    {
        /// <summary>The path's hints, or null for none.</summary>
        protected abstract List<string> Hints(SteeringPathBase sp);

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            SteeringPathBase sp = context == null ? null : context.Instance as SteeringPathBase;
            // Hints is called twice, once for the null test and once for the list. ToList copies
            // it, so the drop-down does not hold the path's own list.
            return new StandardValuesCollection(sp == null || Hints(sp) == null ? new List<string>() : Hints(sp).ToList());
        }
    }

    /// <summary>
    /// Export model name hints of the steering path; any other name may be typed.
    /// </summary>
    public class TypeConverterExportModelNames : TypeConverterNameHints
    {
        protected override List<string> Hints(SteeringPathBase sp) { return sp.ExportModelnameHints; }
    }

    /// <summary>
    /// 12d function name hints of the steering path; any other name may be typed.
    /// </summary>
    public class TypeConverterFunctionName : TypeConverterNameHints
    {
        protected override List<string> Hints(SteeringPathBase sp) { return sp.FunctionNameHints; }
    }

    /// <summary>
    /// A picked string's name: shown as text, set only by picking (the property's editor), not
    /// by typing.
    /// </summary>
    public class TypeConvertorPickString : StringConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // False for every source type, string included, so text typed into the grid cannot set
            // the value. Only the value returned by the property's editor can set it.
            return false;
        }
    }

    #endregion

    #region editors

    /// <summary>
    /// Drop-down vehicle picker: a tree of the vehicle categories with their vehicles.
    /// </summary>
    public class VehicleSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The same lookup as the name converter, so the picker works for both steering paths
            // and the session settings.
            Session session = TypeConvertorVehName.SessionOf(context == null ? null : context.Instance);
            IWindowsFormsEditorService editorService = provider == null ? null :
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without a session or the drop-down service the editor cannot show the tree, so the
            // current value comes back unchanged.
            if (session == null || editorService == null) return value;

            TreeView tree = new TreeView { Width = 300, Height = 350, HideSelection = false, BorderStyle = BorderStyle.None };
            foreach (string category in session.VehicleCategories)
            {
                // Each category node's key is the category name, so the vehicle loop can find its
                // parent with Nodes[category].
                tree.Nodes.Add(category, category);
            }
            // Standard vehicles are added before custom ones, so within each category the standard
            // ones come first.
            foreach (Vehicles.Vehicle vehicle in session.StandardVehicles.Cast<Vehicles.Vehicle>().Concat(session.CustomVehicles.Cast<Vehicles.Vehicle>()))
            {
                // A vehicle with no category is filed under "Uncategorised".
                string category = String.IsNullOrEmpty(vehicle.Category) ? "Uncategorised" : vehicle.Category;
                TreeNode node = tree.Nodes[category].Nodes.Add(vehicle.Name, vehicle.Name);
                node.ToolTipText = vehicle.Description;
                // Only vehicle nodes get a Tag. A click on a category node therefore leaves the
                // drop-down open.
                node.Tag = vehicle.Name;
                // The current vehicle is pre-selected. HideSelection = false keeps that highlight
                // visible.
                if (vehicle.Name == value as string)
                {
                    tree.SelectedNode = node;
                }
            }
            tree.ShowNodeToolTips = true;

            // Starting from the current value means that closing the drop-down without clicking a
            // vehicle returns the name unchanged.
            string selected = value as string;
            tree.NodeMouseClick += (s, e) =>
            {
                if (e.Node.Tag is string)
                {
                    selected = (string)e.Node.Tag;
                    editorService.CloseDropDown();
                }
            };
            // DropDownControl returns only once the drop-down closes, whether by CloseDropDown in
            // the click handler or by the user dismissing it. Only then is selected read.
            editorService.DropDownControl(tree);
            return selected;
        }
    }

    /// <summary>
    /// Picks a file with an open file dialog, starting in the current file's folder.
    /// </summary>
    public class FileSpecEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "All files (*.*)|*.*";
                string current = value as string;
                if (!String.IsNullOrEmpty(current))
                {
                    // Path.GetDirectoryName and GetFileName throw ArgumentException on a path with
                    // invalid characters. In that case the dialog opens at its default folder with
                    // no file name.
                    try
                    {
                        dialog.InitialDirectory = Path.GetDirectoryName(current);
                        dialog.FileName = Path.GetFileName(current);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // If the dialog is cancelled, the original value is returned, so the property does
                // not change.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }

    #endregion
}
