/*
 * Holds one vehicle's units and, on every Add or Insert, points the unit's Vehicle at the owner
 * given to the constructor.
 */
using System.Collections.ObjectModel;

namespace GARDANIA.VPath.Vehicles
{
    public class UnitCollection : Collection<Unit>
    {
        public UnitCollection(Vehicle vehicle) : base()
        {
            this.Vehicle = vehicle;
        }

        private Vehicle Vehicle { get; set; }

        protected override void InsertItem(int index, Unit unit)
        {
            unit.Vehicle = this.Vehicle;
            base.InsertItem(index, unit);
        }
    }
}
