/*
 * Acts as the root of the element tree and the end point of change notifications that bubble up
 * from descendants through Element.NotifyChanged. Its override forwards each change to the
 * attached listener and sets IsModified on additions and deletions. Both steps are skipped while
 * SuspendNotifications is on. CreateNew builds a document holding only an XML declaration and
 * returns it unmodified.
 */
using System;
using System.Collections.Generic;
using MindFusion.WinForms.Controls;

namespace MindFusion.Applications.XmlViewer
{
	public class Document : Element, ITreeModel
	{
		public Document(IModelChangeListener changeListener) : base(ElementType.Document)
		{
			this.ChangeListener = changeListener;
		}


		public static Document CreateNew(IModelChangeListener changeListener)
		{
			// Built without a listener so the setup raises no change notifications; the listener
			// is attached once the document is ready.
			Document doc = new Document(null);
			Element declElement = new Element(ElementType.XmlDeclaration)
			{
				Name = "xml",
			};
			declElement.Attributes.Add(new Attribute
			{
				Name = "version",
				Value = "1.0"
			});
			declElement.Attributes.Add(new Attribute
			{
				Name = "encoding",
				Value = "UTF-8"
			});
			doc.RootNodes.Add(declElement);

			// NodeCollection.Add leaves Index untouched, so this is what numbers the declaration
			// 0.
			doc.AssignIndices();

			// Adding the declaration went through NotifyChanged and set IsModified to true, so the
			// flag is cleared before the document is handed out.
			doc.IsModified = false;
			doc.ChangeListener = changeListener;
			return doc;
		}


		public override string ToString()
		{
			return "XML Document";
		}


		protected override void NotifyChanged(ITreeNode node, NodeChangeType changeType, int index)
		{
			if (!this.SuspendNotifications && ChangeListener != null)
				ChangeListener.NotifyChanged(node, changeType, index);

			// Expanded and Collapsed changes reach the listener but never mark the document
			// modified.
			if (!this.SuspendNotifications && (changeType == NodeChangeType.Added || changeType == NodeChangeType.Deleted))
				IsModified = true;
		}


		public IList<ITreeNode> RootNodes
		{
			get { return Children; }
		}


		public bool SuspendNotifications
		{
			get { return suspendNotifications; }
			set { suspendNotifications = value; }
		}
		bool suspendNotifications;


		public string UriSource
		{
			get { return uriSource; }
			set { uriSource = value; }
		}
		string uriSource;



		public override bool IsExpanded
		{
			// The root always reports itself as expanded and ignores writes, so it never raises
			// expand or collapse notices.
			get { return true; }
			set { }
		}


		public bool IsModified
		{
			get { return isModified; }
			set
			{
				if (isModified == value)
					return;

				this.isModified = value;
				if (Modified != null)
					Modified(this, EventArgs.Empty);
			}
		}
		bool isModified;


		public IModelChangeListener ChangeListener
		{
			get { return changeListener;  }
			set { changeListener = value; }
		}
		IModelChangeListener changeListener;



		public event EventHandler Modified;
	}
}
