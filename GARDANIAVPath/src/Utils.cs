using System;
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// Small helpers shared by the vehicle editor and the vehicle classes.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Rounds a float to the given number of decimals, e.g. Round(4.6504f, 3) gives 4.65.
        /// </summary>
        /// <param name="value">Value to round.</param>
        /// <param name="decimals">Number of decimals to keep.</param>
        public static float Round(float value, int decimals)
        {
            return (float)Math.Round((double)value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Shows an exception in a message box: the detail line (for example the file concerned)
        /// followed by the exception message.
        /// </summary>
        /// <param name="error">The exception caught.</param>
        /// <param name="title">Message box caption.</param>
        /// <param name="detail">Extra information shown above the exception message.</param>
        public static void ShowExceptionMessage(Exception error, string title, string detail)
        {
            string text = String.IsNullOrEmpty(detail) ? error.Message : detail + Environment.NewLine + Environment.NewLine + error.Message;
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
