using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using GARDANIA.Win.Drawing;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The user's display, element, print and AutoCAD options. Stored in the user settings by the
    /// XmlSerializer (colours through string properties).
    /// </summary>
    [Serializable]
    public class Options
    {
        /// <summary>
        /// Creates the options with their defaults.
        /// </summary>
        public Options()
        {
            Display = new DisplayOptions();
            Element = new ElementOptions();
            Print = new PrintOptions();
            Acad = new AcadOptions();
        }

        /// <summary>
        /// Drawing board options.
        /// </summary>
        public DisplayOptions Display { get; set; }

        /// <summary>
        /// Colours and styles of the drawn elements.
        /// </summary>
        public ElementOptions Element { get; set; }

        /// <summary>
        /// Print options.
        /// </summary>
        public PrintOptions Print { get; set; }

        /// <summary>
        /// AutoCAD options.
        /// </summary>
        public AcadOptions Acad { get; set; }

        /// <summary>
        /// A deep copy.
        /// </summary>
        public Options Clone()
        {
            var copy = new Options();
            CopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Copies every value into the target's existing option objects, so references to them
        /// stay valid.
        /// </summary>
        public void CopyTo(Options target)
        {
            CopyValues(Display, target.Display);
            CopyValues(Element, target.Element);
            CopyValues(Print, target.Print);
            CopyValues(Acad, target.Acad);
        }

        private static void CopyValues(object source, object target)
        {
            foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // The string proxies of the colours are skipped; the colours themselves are copied.
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 &&
                    property.GetCustomAttributes(typeof(XmlElementAttribute), true).Length == 0)
                {
                    property.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }

        /// <summary>
        /// A colour as its name, or as #AARRGGBB when it has none.
        /// </summary>
        internal static string ColorToString(Color color)
        {
            return color.IsNamedColor ? color.Name : "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The colour written by <see cref="ColorToString"/>.
        /// </summary>
        internal static Color ColorFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Color.Empty;
            if (text.StartsWith("#", StringComparison.Ordinal))
                return Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            return Color.FromName(text);
        }
    }

    /// <summary>
    /// Drawing board options.
    /// </summary>
    [Serializable]
    public class DisplayOptions
    {
        /// <summary>
        /// Creates the defaults.
        /// </summary>
        public DisplayOptions()
        {
            BackColor = Color.Black;
            SelectedItemColor = Color.Red;
            GraticuleVisible = true;
            GraticuleShowText = false;
            GraticuleLineColor = Color.YellowGreen;
            GraticuleTextColor = Color.YellowGreen;
            GraticuleOpacity = 0.4;
        }

        /// <summary>Background colour of the drawing board.</summary>
        [Category("Drawing board"), DisplayName("Background colour"), Description("Background colour of the drawing board.")]
        [DefaultValue(typeof(Color), "Black"), XmlIgnore]
        public Color BackColor { get; set; }

        /// <summary>Colour of selected items.</summary>
        [Category("Drawing board"), DisplayName("Selected item colour"), Description("Colour of selected items.")]
        [DefaultValue(typeof(Color), "Red"), XmlIgnore]
        public Color SelectedItemColor { get; set; }

        /// <summary>True to show the graticule.</summary>
        [Category("Graticule"), DisplayName("Visible"), Description("Show the grid lines.")]
        [DefaultValue(true)]
        public bool GraticuleVisible { get; set; }

        /// <summary>True to label the graticule lines.</summary>
        [Category("Graticule"), DisplayName("Show coordinates"), Description("Label the grid lines with their coordinates.")]
        [DefaultValue(false)]
        public bool GraticuleShowText { get; set; }

        /// <summary>Graticule line colour.</summary>
        [Category("Graticule"), DisplayName("Line colour"), Description("Colour of the grid lines.")]
        [DefaultValue(typeof(Color), "YellowGreen"), XmlIgnore]
        public Color GraticuleLineColor { get; set; }

        /// <summary>Graticule text colour.</summary>
        [Category("Graticule"), DisplayName("Text colour"), Description("Colour of the grid coordinates.")]
        [DefaultValue(typeof(Color), "YellowGreen"), XmlIgnore]
        public Color GraticuleTextColor { get; set; }

        /// <summary>Graticule line opacity, 0 to 1.</summary>
        [Category("Graticule"), DisplayName("Opacity"), Description("Opacity of the grid lines, 0 to 1.")]
        [DefaultValue(0.4)]
        public double GraticuleOpacity { get; set; }

        /// <summary>Stored form of <see cref="BackColor"/>.</summary>
        [Browsable(false), XmlElement("BackColor")]
        public string BackColorText
        {
            get { return Options.ColorToString(BackColor); }
            set { BackColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="SelectedItemColor"/>.</summary>
        [Browsable(false), XmlElement("SelectedItemColor")]
        public string SelectedItemColorText
        {
            get { return Options.ColorToString(SelectedItemColor); }
            set { SelectedItemColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="GraticuleLineColor"/>.</summary>
        [Browsable(false), XmlElement("GraticuleLineColor")]
        public string GraticuleLineColorText
        {
            get { return Options.ColorToString(GraticuleLineColor); }
            set { GraticuleLineColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="GraticuleTextColor"/>.</summary>
        [Browsable(false), XmlElement("GraticuleTextColor")]
        public string GraticuleTextColorText
        {
            get { return Options.ColorToString(GraticuleTextColor); }
            set { GraticuleTextColor = Options.ColorFromString(value); }
        }

        /// <summary>
        /// Sets the box's background, selection colour and graticule from these options.
        /// </summary>
        public void ApplyToDrawBox(DrawBox drawBox)
        {
            drawBox.BackColor = BackColor;
            drawBox.SelectedItemColor = SelectedItemColor;
            drawBox.Graticule.Visible = GraticuleVisible;
            drawBox.Graticule.ShowText = GraticuleShowText;
            drawBox.Graticule.LineColor = GraticuleLineColor;
            drawBox.Graticule.TextColor = GraticuleTextColor;
            drawBox.Graticule.Opacity = GraticuleOpacity;
            drawBox.Invalidate();
        }
    }

    /// <summary>
    /// Colours and styles of the drawn elements.
    /// </summary>
    [Serializable]
    public class ElementOptions
    {
        private double envelopeOpacity;

        /// <summary>
        /// Creates the defaults.
        /// </summary>
        public ElementOptions()
        {
            SteeringPathColor = Color.Yellow;
            SweptPathColor = Color.Cyan;
            EnvelopeColor = Color.Red;
            EnvelopeOffsetColor = Color.Orange;
            EnvelopeOffsetFillColor = Color.Orange;
            VehicleColor = Color.White;
            EnvelopeOffsetLineStyle = DashStyle.Dash;
            EnvelopeOpacity = 0.3;
        }

        /// <summary>Steering path colour.</summary>
        [Category("Elements"), DisplayName("Steering path"), Description("Colour of the steering path and its points.")]
        [DefaultValue(typeof(Color), "Yellow"), XmlIgnore]
        public Color SteeringPathColor { get; set; }

        /// <summary>Swept path line colour.</summary>
        [Category("Elements"), DisplayName("Swept path"), Description("Colour of the swept path lines.")]
        [DefaultValue(typeof(Color), "Cyan"), XmlIgnore]
        public Color SweptPathColor { get; set; }

        /// <summary>Vehicle outline colour.</summary>
        [Category("Elements"), DisplayName("Vehicle"), Description("Colour of the vehicle outlines.")]
        [DefaultValue(typeof(Color), "White"), XmlIgnore]
        public Color VehicleColor { get; set; }

        /// <summary>Envelope outline and fill colour.</summary>
        [Category("Envelope"), DisplayName("Envelope colour"), Description("Colour of the swept envelope.")]
        [DefaultValue(typeof(Color), "Red"), XmlIgnore]
        public Color EnvelopeColor { get; set; }

        /// <summary>Offset envelope outline colour.</summary>
        [Category("Envelope"), DisplayName("Offset envelope"), Description("Outline colour of the envelope offset by the error allowance.")]
        [DefaultValue(typeof(Color), "Orange"), XmlIgnore]
        public Color EnvelopeOffsetColor { get; set; }

        /// <summary>Offset envelope fill colour.</summary>
        [Category("Envelope"), DisplayName("Offset envelope fill"), Description("Fill colour of the offset envelope.")]
        [DefaultValue(typeof(Color), "Orange"), XmlIgnore]
        public Color EnvelopeOffsetFillColor { get; set; }

        /// <summary>Offset envelope line style.</summary>
        [Category("Envelope"), DisplayName("Offset envelope line style"), Description("Dash style of the offset envelope outline.")]
        [DefaultValue(DashStyle.Dash)]
        public DashStyle EnvelopeOffsetLineStyle { get; set; }

        /// <summary>Envelope fill opacity, a fraction kept within 0 to 1.</summary>
        [Category("Envelope"), DisplayName("Envelope opacity"), Description("Opacity of the envelope fills, 0 (clear) to 1 (solid).")]
        [DefaultValue(0.3)]
        public double EnvelopeOpacity
        {
            get { return envelopeOpacity; }
            set { envelopeOpacity = double.IsNaN(value) ? 0 : Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>Stored form of <see cref="SteeringPathColor"/>.</summary>
        [Browsable(false), XmlElement("SteeringPathColor")]
        public string SteeringPathColorText
        {
            get { return Options.ColorToString(SteeringPathColor); }
            set { SteeringPathColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="SweptPathColor"/>.</summary>
        [Browsable(false), XmlElement("SweptPathColor")]
        public string SweptPathColorText
        {
            get { return Options.ColorToString(SweptPathColor); }
            set { SweptPathColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="EnvelopeColor"/>.</summary>
        [Browsable(false), XmlElement("EnvelopeColor")]
        public string EnvelopeColorText
        {
            get { return Options.ColorToString(EnvelopeColor); }
            set { EnvelopeColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="EnvelopeOffsetColor"/>.</summary>
        [Browsable(false), XmlElement("EnvelopeOffsetColor")]
        public string EnvelopeOffsetColorText
        {
            get { return Options.ColorToString(EnvelopeOffsetColor); }
            set { EnvelopeOffsetColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="EnvelopeOffsetFillColor"/>.</summary>
        [Browsable(false), XmlElement("EnvelopeOffsetFillColor")]
        public string EnvelopeOffsetFillColorText
        {
            get { return Options.ColorToString(EnvelopeOffsetFillColor); }
            set { EnvelopeOffsetFillColor = Options.ColorFromString(value); }
        }

        /// <summary>Stored form of <see cref="VehicleColor"/>.</summary>
        [Browsable(false), XmlElement("VehicleColor")]
        public string VehicleColorText
        {
            get { return Options.ColorToString(VehicleColor); }
            set { VehicleColor = Options.ColorFromString(value); }
        }
    }

    /// <summary>
    /// Print options (none yet; the Plot tab is hidden).
    /// </summary>
    [Serializable]
    public class PrintOptions
    {
    }

    /// <summary>
    /// AutoCAD options (none yet; the AutoCAD tab is hidden).
    /// </summary>
    [Serializable]
    public class AcadOptions
    {
    }
}
