using System.ComponentModel;
using System.Drawing.Design;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The session's record of the drawing board's background image: the image file, its centre
    /// on the board and its scale (world metres per image pixel). Shown in the property grid; the
    /// board's own image is GARDANIA.Win.Drawing.BackgroundImage.
    /// </summary>
    [DefaultProperty("ImageFileSpec")]
    public class SessionBackgroundImage
    {
        public SessionBackgroundImage()
        {
            Origin = new CGpoint2D();
            ImageFileSpec = "";
            ImageScale = 1.0;
            Visible = true;
        }

        [Category("Background Image")]
        [DisplayName("Centre Point:")]
        [Description("The centre of the image on the drawing board.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CGpoint2D Origin { get; set; }

        [Category("Background Image")]
        [DisplayName("Image file name:")]
        [Description("The image file.")]
        [Editor(typeof(FileSpecEditor), typeof(UITypeEditor))]
        public string ImageFileSpec { get; set; }

        [Category("Background Image")]
        [DisplayName("Relative Scale:")]
        [Description("World units (metres) per image pixel.")]
        [DefaultValue(1.0)]
        public double ImageScale { get; set; }

        [Browsable(false)]
        public bool Visible { get; set; }
    }
}
