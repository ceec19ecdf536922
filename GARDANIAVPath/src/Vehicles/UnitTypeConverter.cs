using System.ComponentModel;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// Type converter of Unit: shows a unit's values as expandable properties.
    /// </summary>
    public class UnitTypeConverter : ExpandableObjectConverter
    {
    }
}
