namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// What the vehicle editor is showing: nothing, a custom (editable) or standard (read-only)
    /// vehicle, or a custom or standard unit.
    /// </summary>
    public enum EditMode
    {
        None,
        Vehicle,
        StandardVehicle,
        Unit,
        StandardUnit
    }
}
