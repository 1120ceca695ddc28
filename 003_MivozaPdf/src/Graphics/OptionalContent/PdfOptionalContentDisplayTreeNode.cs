using System;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group display tree node.
    /// </summary>
    public class PdfOptionalContentDisplayTreeNode
    {
        private string _label;

        private PdfOptionalContentGroup _group;

        private PdfOptionalContentDisplayTreeNodeCollection _nodes;

        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTreeNode class.
        /// </summary>
        /// <param name="group">PdfOptionalContentGroup to be enclosed at this node.</param>
        public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
        {
            // A node holds either a group or a label, never both; the property setters keep this
            // rule by clearing the other field.
            Group = group;
            _label = null;
            _nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Initializes a new instance of the PdfOptionalContentDisplayTreeNode class.
        /// </summary>
        /// <param name="label">Label for the new node.</param>
        public PdfOptionalContentDisplayTreeNode(string label)
        {
            Label = label;
            _group = null;
            _nodes = new PdfOptionalContentDisplayTreeNodeCollection();
        }

        /// <summary>
        /// Gets or sets label of the node.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                // Setting a label turns this node into a label node and drops any group it held.
                if (value == null) throw new ArgumentNullException("Label");
                _label = value;
                _group = null;
            }
        }

        /// <summary>
        /// Gets or sets optional content group enclosed at this node.
        /// </summary>
        public PdfOptionalContentGroup Group
        {
            get { return _group; }
            set
            {
                // Setting a group turns this node into a group node and drops any label it held.
                if (value == null) throw new ArgumentNullException("Group");
                _group = value;
                _label = null;
            }
        }

        /// <summary>
        /// Contains descendant nodes of this node.
        /// </summary>
        public PdfOptionalContentDisplayTreeNodeCollection Nodes
        {
            get { return _nodes; }
            internal set
            {
                _nodes = value;
            }
        }

        // collects tree
        internal PdfCosArray GetCosArrayEntries()
        {
            // Returns the array entries for this node so the parent can splice them into its own
            // array.
            PdfCosArray cosCollectionOfNodes = new PdfCosArray();
            if (_group != null)
            {
                // A group node is written as its dictionary, followed by one array of its children
                // if it has any.
                cosCollectionOfNodes.Add(_group.CosDictionary);
                if (_nodes.Count > 0)
                {
                    cosCollectionOfNodes.Add(_nodes.BuildCosArray());
                }
            }
            else if (_nodes.Count > 0)
            {
                // A label with children is written as a single array whose first entry is the
                // label string and whose other entries are the children.
                PdfCosArray cosSubOrder = new PdfCosArray();
                cosSubOrder.Add(new PdfCosString(_label));
                PdfCosArray subNodes = _nodes.BuildCosArray();
                for (int i = 0; i < subNodes.Length; i++)
                {
                    cosSubOrder.Add(subNodes[i]);
                }
                cosCollectionOfNodes.Add(cosSubOrder);
            }
            else
            {
                // A label with no children is written as a bare string.
                cosCollectionOfNodes.Add(new PdfCosString(_label));
            }
            return cosCollectionOfNodes;
        }
    }
}
