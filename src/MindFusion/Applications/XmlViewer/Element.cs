/*
 * Represents one node of the XML tree of any type, including the declaration and the document
 * root, with attributes and children that are created lazily. Its NodeCollection calls AttachChild
 * and DetachChild, which set or clear the parent link. They then pass the change up through
 * NotifyChanged, parent by parent, until the Document override handles it. Document, Depth and
 * ForEach walk the parent or child links.
 */
using System.Collections.Generic;
using System;

using MindFusion.WinForms.Controls;


namespace MindFusion.Applications.XmlViewer
{
	public class Element : ITreeNode
	{
		public Element(ElementType type)
		{
			Type = type;
			visible = true;
		}


		/// <summary>
		/// Requires a node with no parent. The caller has already placed it in the list, and Index
		/// is not set here.
		/// </summary>
		internal void AttachChild(int index, ITreeNode node)
		{
			if (node.Parent != null)
				throw new System.InvalidOperationException("Cannot insert node that already has parent.");

			node.Parent = this;

			NotifyChanged(node, NodeChangeType.Added, index);
		}


		internal void DetachChild(int index, ITreeNode node)
		{
			node.Parent = null;
			node.Index = -1;

			NotifyChanged(node, NodeChangeType.Deleted, index);
		}


		/// <summary>
		/// Used by Clear. Here i is each node's former position because the array keeps list order,
		/// so the nodes report deletion at 0, 1, 2 in turn.
		/// </summary>
		internal void DetachChildren(ITreeNode[] nodes)
		{
			for (int i = 0; i < nodes.Length; ++i)
			{
				ITreeNode node = nodes[i];
				node.Parent = null;
				node.Index = -1;
				NotifyChanged(node, NodeChangeType.Deleted, i);
			}
		}


		public override string ToString()
		{
			return new ElementContentProvider().CreateContent(this).ToString();
		}


		/// <summary>
		/// Renumbers the children 0 to Count-1; does nothing if no child collection was ever
		/// created.
		/// </summary>
		public void AssignIndices()
		{
			if (children != null)
				for (int i = 0; i < children.Count; ++i)
					children[i].Index = i;
		}


		protected virtual void NotifyChanged(ITreeNode node, NodeChangeType changeType, int index)
		{
			// Without a parent the notice is dropped, so a detached subtree reports nothing;
			// Parent must be an Element or the cast throws.
			if (Parent != null)
				((Element)Parent).NotifyChanged(node, changeType, index);
		}

		/// <summary>
		/// Walks the tree depth-first in pre-order and stops at the first false from operation,
		/// returning false; every child must be an Element.
		/// </summary>
		public bool ForEach(ElementDelegate operation)
		{
			if (!operation(this))
				return false;

			if (children != null)
				foreach (Element child in children)
					if (!child.ForEach(operation))
						return false;

			return true;
		}


		public ElementType Type
		{
			get { return type; }
			private set { type = value; }
		}
		ElementType type;


		public string FullName
		{
			get
			{
				if (!String.IsNullOrEmpty(NamespacePrefix))
					return String.Format("{0}:{1}", NamespacePrefix, Name);
				return Name;
			}
		}


		public string NamespacePrefix
		{
			get { return @namespace; }
			set { @namespace = value; }
		}
		string @namespace;


		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		string name;


		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}
		string value;


		public AttributeCollection Attributes
		{
			get
			{
				if (attributes == null)
					attributes = new AttributeCollection(this);
				return attributes;
			}
		}
		AttributeCollection attributes;



		public int AttributeCount
		{
			get
			{
				// Reads the field directly, so asking for the count doesn't allocate an empty
				// collection.
				if (attributes == null)
					return 0;
				return attributes.Count;
			}
		}


		public ITreeNode Parent
		{
			get { return parent; }
			set { parent = value; }
		}
		ITreeNode parent;


		public IList<ITreeNode> Children
		{
			get
			{
				if (children == null)
					children = new NodeCollection(this);
				return children;
			}
		}
		NodeCollection children;


		public int ChildCount
		{
			get
			{
				if (children == null)
					return 0;
				return children.Count;
			}
		}


		public virtual bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				if (isExpanded == value)
					return;

				isExpanded = value;
				Document doc = Document;

				// We consider the expanded state of the document "frozen", so no change notifications
				// should be genereted when it changes.
				if (doc != null && doc.SuspendNotifications == false)
				{
					if (isExpanded)
						NotifyChanged(this, NodeChangeType.Expanded, Index);
					else
						NotifyChanged(this, NodeChangeType.Collapsed, Index);
				}
			}
		}
		bool isExpanded;


		public int Index
		{
			get { return index; }
			set { index = value; }
		}
		int index;


		public Document Document
		{
			get
			{
				ITreeNode parent = this;
				// Climbs to the topmost ancestor; returns null if that root is not a Document.
				while (parent.Parent != null)
				{
					parent = parent.Parent;
				}
				return parent as Document;
			}
		}



		public int Depth
		{
			get
			{
				// Counts ancestors: the document itself has Depth 0 and a node directly under it
				// has Depth 1.
				int depth = 0;
				ITreeNode parent = Parent;
				while (parent != null)
				{
					++depth;
					parent = parent.Parent;
				}

				return depth;
			}
		}


		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}
		object tag;


		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		bool visible;


		public int LineNumber
		{
			get { return lineNumber; }
			set { lineNumber = value; }
		}
		int lineNumber;
	}
}
