using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    /// <summary>
    /// The session tree of FormMain. The root node "Vehicle Swept Paths" holds one node per
    /// steering path (its Tag is the SteeringPathBase, its Name and Text the path name). The
    /// background nodes "Background Image" and "Background Strings" sit beside the root.
    /// </summary>
    public class CustomTreeview : TreeView
    {
        /// <summary>
        /// Text of the root node that holds the steering paths.
        /// </summary>
        public const string SteeringPathsNodeText = "Vehicle Swept Paths";

        /// <summary>
        /// Text of the node of the background image.
        /// </summary>
        public const string BackgroundImageNodeText = "Background Image";

        /// <summary>
        /// Text of the node of the background strings.
        /// </summary>
        public const string BackgroundStringsNodeText = "Background Strings";

        /// <summary>
        /// The designer asks for OwnerDrawAll with default drawing (DrawNode sets DrawDefault).
        /// Mono's default drawing of owner-drawn nodes loses the labels (all of them with
        /// OwnerDrawAll, the selected one with OwnerDrawText), so under Mono the tree draws its
        /// nodes itself (Normal) and DrawNode is not raised.
        /// </summary>
        public new TreeViewDrawMode DrawMode
        {
            get { return base.DrawMode; }
            set
            {
                if (Type.GetType("Mono.Runtime") != null)
                {
                    value = TreeViewDrawMode.Normal;
                }
                base.DrawMode = value;
            }
        }

        /// <summary>
        /// Shows or hides the check boxes. Mono unchecks and collapses every node when they change;
        /// the checked and the expanded nodes are put back, so the nodes keep their state (as they
        /// do on .NET).
        /// </summary>
        public new bool CheckBoxes
        {
            get { return base.CheckBoxes; }
            set
            {
                if (value == base.CheckBoxes)
                {
                    return;
                }
                List<TreeNode> nodes = new List<TreeNode>();
                CollectNodes(this.Nodes, nodes);
                List<TreeNode> checkedNodes = nodes.FindAll(n => n.Checked);
                List<TreeNode> expandedNodes = nodes.FindAll(n => n.IsExpanded);

                base.CheckBoxes = value;

                foreach (TreeNode node in nodes)
                {
                    bool isChecked = checkedNodes.Contains(node);
                    if (node.Checked != isChecked)
                    {
                        node.Checked = isChecked;
                    }
                }
                foreach (TreeNode node in expandedNodes)
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// Clears the tree and adds the root node of the steering paths.
        /// </summary>
        public void InitialiseTreeview()
        {
            this.BeginUpdate();
            this.Nodes.Clear();
            TreeNode root = new TreeNode(SteeringPathsNodeText);
            root.Name = SteeringPathsNodeText;
            this.Nodes.Add(root);
            this.EndUpdate();
        }

        /// <summary>
        /// Adds a checked node for the steering path below the root, so the path is drawn.
        /// Checking the node raises AfterCheck, which copies the state to the path.
        /// </summary>
        public void AddSteeringPathToTree(SteeringPathBase steeringPath)
        {
            if (this.Nodes.Count == 0)
            {
                InitialiseTreeview();
            }
            TreeNode node = new TreeNode(steeringPath.SteeringPathName);
            node.Name = steeringPath.SteeringPathName;
            node.Tag = steeringPath;
            this.Nodes[0].Nodes.Add(node);
            node.Checked = true;
            this.Nodes[0].Expand();
        }

        /// <summary>
        /// Selects the first node whose text is <paramref name="nodeText"/>, at any level. Nothing
        /// changes when no node has that text.
        /// </summary>
        public void SetSelectedNode(string nodeText)
        {
            TreeNode node = FindNode(this.Nodes, nodeText);
            if (node != null)
            {
                if (node.Parent != null)
                {
                    node.Parent.Expand();
                }
                this.SelectedNode = node;
            }
        }

        /// <summary>
        /// Adds the checked "Background Strings" node when the tree has none.
        /// </summary>
        public void AddBackgroundStringsNode()
        {
            if (FindNode(this.Nodes, BackgroundStringsNodeText) == null)
            {
                TreeNode node = new TreeNode(BackgroundStringsNodeText);
                node.Name = BackgroundStringsNodeText;
                this.Nodes.Add(node);
                node.Checked = true;
            }
        }

        /// <summary>
        /// Removes the temporary node shown while a new path is being picked on the board: a node
        /// below the root whose Tag is not a steering path.
        /// </summary>
        public void RemoveTempSteeringPathNode()
        {
            if (this.Nodes.Count == 0)
            {
                return;
            }
            for (int i = this.Nodes[0].Nodes.Count - 1; i >= 0; i--)
            {
                if (!(this.Nodes[0].Nodes[i].Tag is SteeringPathBase))
                {
                    this.Nodes[0].Nodes.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The name of the steering path of the selected node, or "" when the selected node is not
        /// a steering path.
        /// </summary>
        public string GetSelectedSteeringPathName()
        {
            if (this.SelectedNode != null && this.SelectedNode.Tag is SteeringPathBase)
            {
                return this.SelectedNode.Text;
            }
            return "";
        }

        /// <summary>
        /// The checked nodes Session.DrawDetails draws: the steering path nodes and the
        /// "Background Strings" node. The background image shows by its own Visible flag.
        /// </summary>
        public List<TreeNode> SelectItemsToDraw()
        {
            List<TreeNode> items = new List<TreeNode>();
            if (this.Nodes.Count > 0)
            {
                foreach (TreeNode node in this.Nodes[0].Nodes)
                {
                    if (node.Checked && node.Tag is SteeringPathBase)
                    {
                        items.Add(node);
                    }
                }
            }
            TreeNode strings = FindNode(this.Nodes, BackgroundStringsNodeText);
            if (strings != null && strings.Checked)
            {
                items.Add(strings);
            }
            return items;
        }

        /// <summary>
        /// Adds every node of the collection and of their children to the list.
        /// </summary>
        private static void CollectNodes(TreeNodeCollection nodes, List<TreeNode> list)
        {
            foreach (TreeNode node in nodes)
            {
                list.Add(node);
                CollectNodes(node.Nodes, list);
            }
        }

        /// <summary>
        /// The first node, depth first, whose text is <paramref name="nodeText"/>; null if none.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, string nodeText)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text == nodeText)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, nodeText);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
