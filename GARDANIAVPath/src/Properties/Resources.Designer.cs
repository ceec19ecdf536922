namespace GARDANIA.VPath.Properties
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class for looking up the program's resources. No images ship, so
    /// each bitmap is what the ResourceManager returns for its name: null while Resources.resx
    /// holds no entry for it.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("GARDANIA.VPath.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups using
        /// this strongly typed resource class.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Image of the New Item drop-down button.
        /// </summary>
        internal static Bitmap AddPoly
        {
            get { return (Bitmap)ResourceManager.GetObject("AddPoly", resourceCulture); }
        }

        /// <summary>
        /// Image of the Delete items and button.
        /// </summary>
        internal static Bitmap Clearallrequests_8816
        {
            get { return (Bitmap)ResourceManager.GetObject("Clearallrequests_8816", resourceCulture); }
        }

        /// <summary>
        /// Image of the tree's Select item.
        /// </summary>
        internal static Bitmap Select_16x
        {
            get { return (Bitmap)ResourceManager.GetObject("Select_16x", resourceCulture); }
        }

        /// <summary>
        /// Image of the Zoom Extents button.
        /// </summary>
        internal static Bitmap FitSelection_16x
        {
            get { return (Bitmap)ResourceManager.GetObject("FitSelection_16x", resourceCulture); }
        }

        /// <summary>
        /// Image of the tree's Duplicate item.
        /// </summary>
        internal static Bitmap CopyToClipboard_16x
        {
            get { return (Bitmap)ResourceManager.GetObject("CopyToClipboard_16x", resourceCulture); }
        }

        /// <summary>
        /// Image of the Accept button.
        /// </summary>
        internal static Bitmap Checkmark_16x
        {
            get { return (Bitmap)ResourceManager.GetObject("Checkmark_16x", resourceCulture); }
        }
    }
}
