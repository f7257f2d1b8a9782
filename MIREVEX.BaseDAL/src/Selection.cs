/*
 * Holds a tree of selection nodes, each either the session or a study, with an ID, study index,
 * name, file name and node type. SetChildren keeps every child's Parent pointing at the node that
 * holds it. The copy constructor clones the whole subtree. Serialize writes one node's ID, study
 * index, name and node type to an XML element, and Deserialize reads those four values back from a
 * "Selection" child element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MIREVEX.CommonClasses.Enumerations;


namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// class implementing s simple selection tree node
    /// to allow for storing active selection in a session
    /// </summary>
    public class Selection
    {
        #region Fields
        const string SelectionHeader = "Selection";
        const string IDAttribute = "ID";
        const string StudyIndexAttribute = "StudyIndex";
        const string NameAttribute = "Name";
        const string NodeTypeAttribute = "NodeType";

        public enum StoredNodeType
        {
            Session,       // the node is the session itself
            Study,         // the node is a study id
        }

        public const int UnknownIndex = -1;

        public const int SessionIndex = 0;
        public const int StudyIndexStart = 1;
        #endregion
        #region Constructors
        /// <summary>
        /// Used only by Deserialize. It leaves Children null and Parent unset, and the other values
        /// keep their defaults until attributes override them.
        /// </summary>
        Selection()
        {
        }
        public Selection(Int32 index, Guid id, string name, StoredNodeType nodeType, string filename)
            : this(index, id, name, nodeType, filename, null)
        {
        }
        public Selection(Int32 index, Guid id, string name, StoredNodeType nodeType, string filename, List<Selection> children)
        {
            StudyIndex = index;
            ID = id;
            Name = name;
            NodeType = nodeType;
            FileName = filename;

            SetChildren(children);
        }
        public Selection(Selection template)
        {
            StudyIndex = template.StudyIndex;
            ID = template.ID;
            Name = template.Name;
            NodeType = template.NodeType;
            FileName = template.FileName;

            // Copies each child recursively. SetChildren then points the copies' Parent at this
            // new node, so the copy shares no nodes with the template.
            SetChildren(template.Children != null ? template.Children.ConvertAll(c => new Selection(c)) : null);
        }
        #endregion
        #region Properties
        public Selection Parent { get; private set; }
        public List<Selection> Children { get; private set; }
        public string FileName{get; set;}
        public Guid ID { get; private set; }
        public Int32 StudyIndex { get; private set; }
        public Boolean IsSession { get { return NodeType == Selection.StoredNodeType.Session; } }
        public Boolean IsStudy { get { return NodeType == Selection.StoredNodeType.Study; } }
        public String Name { get; set; }
        public StoredNodeType NodeType { get; private set; }
        public Boolean ChildrenIsEmpty
        {
            get
            {
                return Children == null || Children.Count == 0;
            }
        }
        #endregion
        /// <summary>
        /// sets the children of this node
        /// </summary>
        /// <param name="chillins">the children</param>
        public void SetChildren(List<Selection> chillins)
        {
            // A null argument becomes an empty list. A non-null list is stored as given, not
            // copied, so later changes to it by the caller show up here.
            Children = (chillins != null) ? chillins : new List<Selection>();
            foreach (Selection sel in Children)
            {
                sel.Parent = this;
            }
        }
        /// <summary>
        /// Compares ID, name, node type and file name only. Study index, parent and children are
        /// ignored, and a null argument throws NullReferenceException.
        /// </summary>
        public Boolean IsEqual(Selection sel)
        {
            return ID == sel.ID
                   && Name == sel.Name
                   && NodeType == sel.NodeType
                   && FileName == sel.FileName;
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces text of the form "<node type> #<guid>: '<name>'", with the node type
            // converted by ConvertCamelCasingToSpaces.
            return String.Format("{0} #{1}: '{2}'", TextConversions.ConvertCamelCasingToSpaces(NodeType.ToString()), ID, Name);
        }

        /// <summary>
        /// Writes this node as an xml element
        /// </summary>
        /// <param name="writer">the xml writer to write the element with</param>
        public void Serialize(XmlWriter writer)
        {
            // File name and children are not written, so a node read back by Deserialize has a
            // null FileName and no children.
            writer.WriteStartElement(SelectionHeader);
            writer.WriteAttributeString(IDAttribute, ID.ToString());
            writer.WriteAttributeString(StudyIndexAttribute, StudyIndex.ToString());
            writer.WriteAttributeString(NameAttribute, Name);
            writer.WriteAttributeString(NodeTypeAttribute, NodeType.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds this node from an xml node
        /// </summary>
        /// <param name="ele">the node to read</param>
        /// <returns></returns>
        public static Selection Deserialize(XmlElement ele)
        {
            Selection retVal = null;

            // Looks for a child element named "Selection" under ele and returns null when there is
            // none.
            XmlNode node = ele.SelectSingleNode(SelectionHeader);
            if (node != null)
            {
                retVal = new Selection();

                XmlAttribute attrib = node.Attributes[IDAttribute];
                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    Guid id = Guid.Empty;
                    if (Guid.TryParse(attrib.Value, out id) && id != Guid.Empty)
                    {
                        retVal.ID = id;
                    }
                }

                // A missing or non-numeric StudyIndex leaves the default 0, the same value as
                // SessionIndex.
                attrib = node.Attributes[StudyIndexAttribute];
                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    Int32 index = 0;
                    if (Int32.TryParse(attrib.Value, out index))
                    {
                        retVal.StudyIndex = index;
                    }
                }

                attrib = node.Attributes[NameAttribute];
                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    retVal.Name = attrib.Value;
                }

                attrib = node.Attributes[NodeTypeAttribute];
                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    // A missing or unparsable node type leaves the enum default, Session.
                    // Enum.TryParse is case-sensitive here, so "study" does not match Study.
                    StoredNodeType nodeType = StoredNodeType.Session;
                    if (Enum.TryParse(attrib.Value, out nodeType))
                    {
                        retVal.NodeType = nodeType;
                    }
                }
            }

            return retVal;
        }
    }
}
