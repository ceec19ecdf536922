using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// A node of the 12d user menu tree: a menu or a button read from a menu file.
    /// </summary>
    public class CustomTreeNode : TreeNode
    {
        /// <summary>
        /// Creates a node; Name and Text are both the caption. The command and the source line
        /// are not kept: the menu file is edited by position.
        /// </summary>
        /// <param name="caption">Menu or button caption.</param>
        /// <param name="command">The button's command, null for a menu.</param>
        /// <param name="fileName">Menu file the entry is in.</param>
        /// <param name="position">Character offset just past the entry in that file.</param>
        /// <param name="sourceLine">The flattened line the entry was read from.</param>
        public CustomTreeNode(string caption, string command, string fileName, int position, string sourceLine) : base(caption)
        {
            Name = caption;
            FileName = fileName;
            Position = position;
        }

        /// <summary>
        /// Menu file the entry is in.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Character offset just past the entry in its file (0: not yet known).
        /// </summary>
        public int Position { get; set; }
    }
}
