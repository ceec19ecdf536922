using System;
using System.IO;
using System.Text;

namespace GARDANIA.VPath
{
    /// <summary>
    /// Values shared by the whole program.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The program's folder in the user's application data folder, where the error and warning
        /// files are written. It is created when missing.
        /// </summary>
        public static string UserPath
        {
            get
            {
                string userPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GARDANIA VPath");
                if (!Directory.Exists(userPath))
                {
                    Directory.CreateDirectory(userPath);
                }
                return userPath;
            }
        }
    }

    /// <summary>
    /// Builds indented message blocks: each OpenBlock writes a heading and indents what follows,
    /// CloseBlock ends the innermost block.
    /// </summary>
    public static class Indenting
    {
        private static int level = 0;

        /// <summary>
        /// The indent for the current block level, four spaces a level.
        /// </summary>
        public static string Indent
        {
            get { return new string(' ', level * 4); }
        }

        /// <summary>
        /// Returns the heading line of a new block named <paramref name="blockName"/> and indents
        /// the lines that follow.
        /// </summary>
        public static string OpenBlock(string blockName)
        {
            string text = Indent + blockName + Environment.NewLine + Indent + "{" + Environment.NewLine;
            level++;
            return text;
        }

        /// <summary>
        /// Returns the closing line of the innermost block and ends its indent.
        /// </summary>
        public static string CloseBlock()
        {
            if (level > 0)
            {
                level--;
            }
            return Indent + "}" + Environment.NewLine;
        }
    }

    /// <summary>
    /// Writes messages and exception details to text files.
    /// </summary>
    public static class ExceptionOutput
    {
        /// <summary>
        /// Writes <paramref name="messages"/> to <paramref name="fileSpec"/>, replacing the file,
        /// headed by the date and time. A file that cannot be written is skipped.
        /// </summary>
        public static void WriteMessageToFile(string messages, string fileSpec)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine(String.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));
                text.AppendLine(messages);
                File.WriteAllText(fileSpec, text.ToString());
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace DebugUtils
{
    /// <summary>
    /// Debug output helpers, imported under the alias <c>dbg</c>.
    /// </summary>
    public static class Dbg
    {
    }
}
