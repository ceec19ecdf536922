using System.Collections.Generic;
using System.Drawing;

namespace GARDANIA.VPath
{
    /// <summary>
    /// One point of a swept path string: its label (CSP, AL1, AR1 … TP1, AL2 …) and its
    /// coordinates; pos, the vehicle position it belongs to, is not kept.
    /// </summary>
    public class vpStringPoint
    {
        public string label;
        public CGpoint2D VPpoint;

        public vpStringPoint(string label, int pos, double x, double y)
        {
            this.label = label;
            this.VPpoint = new CGpoint2D(x, y);
        }
    }

    /// <summary>
    /// A point of the evenly spaced steering path with its geometry, filled by
    /// SteeringPathBase.CalculatePolyLineGeometry: chainage from the first point, signed radius
    /// (positive turning right, clockwise; PositiveInfinity on a straight) and the bearing of the
    /// tangent in radians clockwise from north.
    /// </summary>
    public class PolyLineAlignmentPoint
    {
        public CGpoint2D Pnt { get; set; }
        public double Chainage { get; set; }
        public double Radius { get; set; }
        public double Bearing { get; set; }

        public PolyLineAlignmentPoint(CGpoint2D pnt)
        {
            Pnt = pnt;
            Radius = double.PositiveInfinity;
        }
    }

    /// <summary>
    /// A vehicle name with its description and the vehicle file it came from.
    /// </summary>
    public class VehicleNameDescriptionSource
    {
        public string VehicleName { get; set; }
        public string VehicleDescription { get; set; }
        public string SourceFileSpec { get; set; }

        public VehicleNameDescriptionSource(string vehicleName, string vehicleDescription, string sourceFileSpec)
        {
            VehicleName = vehicleName;
            VehicleDescription = vehicleDescription;
            SourceFileSpec = sourceFileSpec;
        }
    }

    /// <summary>
    /// A background string: a name, its points (world coordinates) and the colour to draw it in
    /// (Color.Empty draws it in the session's background string colour).
    /// </summary>
    public class InputString
    {
        public string Name { get; set; }
        public List<CGpoint2D> Points { get; set; }
        public Color Colour { get; set; }

        public InputString(string name)
        {
            Name = name;
            Points = new List<CGpoint2D>();
            Colour = Color.Empty;
        }
    }

    /// <summary>
    /// A background point. FormMain declares a dictionary of them; the program makes none.
    /// </summary>
    public class InputPoint
    {
    }
}

namespace GARDANIA.VPath.Classes
{
}
