using System.Xml;

namespace Jalnerel.General.Xml
{
    /// <summary>
    /// Some extenions to the inbuilt
    /// .NET XML classes
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// Creates a new root node with the given name
        /// </summary>
        /// <param name="doc">The document to create a root for</param>
        /// <param name="name">The name of the root node</param>
        /// <returns>A reference to the new root XmlNode</returns>
        /// <exception cref="XmlExtensionsException">If the document in question already has a root node</exception>
        public static XmlNode CreateRoot(this XmlDocument doc, string name)
        {
            // Only one document element is allowed, so a second root is refused rather than
            // appended.
            if (doc.DocumentElement != null)
            {
                throw new XmlExtensionsException("Document already has root node.", doc);
            }

            // The element is created by the document itself so that it belongs to it before being
            // attached as root.
            XmlNode root = doc.CreateElement(name);
            doc.AppendChild(root);
            return root;                  
        }

        /// <summary>
        /// Sets the value of one of the node's attributes.        
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="attrName">The name of the attribute</param>
        /// <param name="value">What to set the attribute's value to</param>
        /// <returns>A reference to the attribute</returns>        
        public static XmlAttribute SetAttributeValue(this XmlNode node, string attrName, string value)
        {
            //See if we can find the attribute
            XmlAttribute attr = node.Attributes[attrName];

            //If we can't find the attribute, create it and add it to this node
            if (attr == null)
            {
                // A node with no owner document cannot create attributes, so this case is reported
                // instead of failing with a null reference.
                if (node.OwnerDocument == null)
                {
                    throw new XmlExtensionsException("Node does not have an owner document", node);
                }
                // Append returns the attribute it added, so attr ends up pointing at the live
                // attribute on this node.
                attr = node.Attributes.Append(node.OwnerDocument.CreateAttribute(attrName));
            }

            // An attribute that already exists is overwritten; a missing one is created first, so
            // the call always leaves the attribute set.
            attr.Value = value;

            return attr;
        }

        /// <summary>
        /// Determines if the node has an attribute
        /// named by the provided name
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="attrName">The name of the attribute</param>
        /// <returns>True if the node has the attribute</returns>
        public static bool HasAttribute(this XmlNode node, string attrName)
        {
            // Attributes is null for node types that carry none, such as text nodes, so this
            // lookup assumes an element.
            return node.Attributes[attrName] != null;
        }

        /// <summary>
        /// Determines if the provided has child node with the given name
        /// </summary>
        /// <param name="node">The paret node</param>
        /// <param name="name">The name of the search-child</param>
        /// <returns>True if node has child</returns>
        public static bool HasChild(this XmlNode node, string name)
        {
            // The indexer returns only the first child element with this name; other node kinds
            // and deeper descendants are not matched.
            return node[name] != null;
        }

        /// <summary>
        /// Gets a child node of a node by its name
        /// </summary>
        /// <param name="node">The parent node</param>
        /// <param name="name">The name of the child</param>
        /// <returns>A reference to the childs XmlNode, or null if it doesnt exist</returns>
        public static XmlNode GetChild(this XmlNode node, string name)
        {
            return node[name];
        }

        /// <summary>
        /// Gets the value of an attribute from its name
        /// </summary>
        /// <param name="node">The node to search for the attribute</param>
        /// <param name="name">The name of the attribute to find</param>
        /// <returns>
        /// The value attribute value or an empty string
        /// if the attribute does not exist
        /// </returns>
        public static string GetAttributeValue(this XmlNode node, string name)
        {
            // A missing attribute and an attribute holding an empty value both give an empty
            // string, so callers cannot tell them apart.
            var attr = node.Attributes[name];
            if (attr != null)
            {
                return attr.Value;
            }
            return "";
        }

        /// <summary>
        /// Gets the value of a child node from its name.
        /// </summary>
        /// <param name="node">The node to search for the child</param>
        /// <param name="name">The name of the child to search for</param>
        /// <returns>
        /// The value of the child, or an empty string if
        /// it wasn't found
        /// </returns>
        public static string GetChildValue(this XmlNode node, string name)
        {
            // Only the first matching child is read, and its text includes the text of all its
            // descendants joined together.
            var child = node.GetChild(name);
            if (child == null)
            {
                return "";
            }

            else
            {
                return child.InnerText;
            }
        }

        /// <summary>
        /// Creates a new XmlNode and makes it is as child of this one
        /// </summary>
        /// <param name="node">The node to create the child for</param>
        /// <param name="name">The name of the child being created</param>
        /// <returns>A reference to the newly created child</returns>
        public static XmlNode CreateChild(this XmlNode node, string name)
        {
            // Checked before creating the element so that a detached node fails with this
            // library's exception type.
            if (node.OwnerDocument == null)
            {
                throw new XmlExtensionsException("Node does not have an owner document", node);
            }
            XmlNode child = node.OwnerDocument.CreateElement(name);
            node.AppendChild(child);
            return child;
        }

        /// <summary>
        /// Creates a new XmlNode and makes it is as child of this one
        /// </summary>
        /// <param name="node">The node to create the child for</param>
        /// <param name="name">The name of the child being created</param>
        /// <param name="innerText">Inner text for the node</param>
        /// <returns>A reference to the newly created child</returns>
        public static XmlNode CreateChild(this XmlNode node, string name, string innerText)
        {
            // Setting InnerText replaces any content, which is safe here because the child has
            // just been created and is empty.
            XmlNode child = node.CreateChild(name);
            child.InnerText = innerText;
            return child;
        }

        /// <summary>
        /// Gets the root node
        /// </summary>
        /// <param name="doc">The document to search</param>
        /// <param name="name">The name of the root node</param>
        /// <returns>A reference to the root node</returns>
        public static XmlElement GetRoot(this XmlDocument doc, string name)
        {
            // DocumentElement is null on an empty document, so this method expects a root to be
            // present already.
            var node = doc.DocumentElement;
            // The comparison is ordinal and case-sensitive, so "Root" does not match "root".
            if (node.Name.Equals(name))
            {
                return node;
            }
            throw new XmlExtensionsException("Name of root node does not match expected name.", doc);
        }
    } 

    /// <summary>
    /// An exception to be raized by the extenions
    /// </summary>
    public class XmlExtensionsException : System.Exception
    {
        /// <summary>
        /// The node which the exception was raised on
        /// </summary>
        public XmlNode Node { get; private set; }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="error">Erro message</param>
        public XmlExtensionsException(string error)
            : base(error)
        {
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="error">Erro message</param>
        /// <param name="node">The node which the exception was raised on</param>
        public XmlExtensionsException(string error, XmlNode node)
            : this(error)
        {
            // The node is kept so that handlers can see which document or node the operation
            // failed on.
            Node = node;
        }
    }
}
