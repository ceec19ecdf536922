namespace GARDANIA.VPath
{
    /// <summary>
    /// Where the vehicle runs relative to the steering path. The values are the core's
    /// sideOfPath: Left -1 (path is the right front tyre edge), Centre 0 (path is the front axle
    /// centre), Right 1 (path is the left front tyre edge).
    /// </summary>
    public enum EnumVehLocationOnSteeringPath
    {
        Left = -1,
        Centre = 0,
        Right = 1
    }

    /// <summary>
    /// Which swept path point strings are output: the main ones (front corners of the first unit
    /// and the axle points of the last), all of them, or none.
    /// </summary>
    public enum EnumSweptPathStringsToOutput
    {
        Main,
        AllPoints,
        None
    }

    /// <summary>
    /// How this instance was started: on its own, or by 12d Model to make a new path, edit one or
    /// recalculate one.
    /// </summary>
    public enum EnumApplicationMode
    {
        Standalone,
        interop12dNEW,
        interop12dEDIT,
        interop12dRECALC
    }

    /// <summary>
    /// What an export does to an existing 12d model: replace its contents or add to them.
    /// </summary>
    public enum Enum12dImportOption
    {
        Overwrite,
        Add
    }

    /// <summary>
    /// One value per steering path class.
    /// </summary>
    public enum SteeringPathType
    {
        TwelveD,
        HCUSP,
        IPcurves,
        TurnAngle,
        Segments,
        Inputs
    }
}
