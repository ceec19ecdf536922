using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The "..." button of "Steering path 12d:". It sets the pick prompt as the new value; the
    /// property grid's PropertyValueChanged then has the string picked in 12d.
    /// </summary>
    public class CustomUITypeEditorPick12dString : UITypeEditor
    {
        /// <summary>
        /// The prompt the value shows while 12d picks.
        /// </summary>
        public const string PickPrompt = "Pick a 12d string.....";

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return PickPrompt;
        }
    }

    /// <summary>
    /// The 12d tins offered for "Road surface tin:". The 12d link offers none, so the list is
    /// empty and any name may be typed.
    /// </summary>
    public class ProjectTins : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new List<string>());
        }
    }
}
