/*
 * Keeps an element's child nodes in a private list and reports each structural change to the
 * owner, which links or unlinks the parent and raises Added or Deleted notices. The list is
 * updated before the owner is called, so handlers see the new contents. No operation here shifts
 * the Index of the remaining nodes; the owner's AssignIndices renumbers them.
 */
using System;
using System.Collections.Generic;


namespace MindFusion.Applications.XmlViewer
{
	public class NodeCollection :  IList<MindFusion.WinForms.Controls.ITreeNode>
	{
		public NodeCollection(Element owner)
		{
			baseCollection = new List<MindFusion.WinForms.Controls.ITreeNode>();
			this.owner = owner;
		}

		#region IList<ITreeNode> Members

		public void Add(MindFusion.WinForms.Controls.ITreeNode item)
		{
			baseCollection.Add(item);
			// Count is taken after adding, so the new item's position is one less, e.g. 0 for the
			// first child.
			owner.AttachChild(baseCollection.Count - 1, item);
		}


		public void Insert(int index, MindFusion.WinForms.Controls.ITreeNode item)
		{
			baseCollection.Insert(index, item);
			owner.AttachChild(index, item);
		}


		public bool Remove(MindFusion.WinForms.Controls.ITreeNode item)
		{
			// Removes only the first occurrence; returns false without notifying when the item is
			// absent.
			int index = baseCollection.IndexOf(item);
			if (index != -1)
			{
				baseCollection.RemoveAt(index);
				owner.DetachChild(index, item);
				return true;
			}
			return false;
		}


		/// <summary>
		/// The node is read before removal so that DetachChild can clear its Parent and Index.
		/// </summary>
		public void RemoveAt(int index)
		{
			MindFusion.WinForms.Controls.ITreeNode node = baseCollection[index];

			baseCollection.RemoveAt(index);
			owner.DetachChild(index, node);
		}


		public void Clear()
		{
			// A snapshot is taken before clearing so that each former child can still be detached
			// and reported.
			MindFusion.WinForms.Controls.ITreeNode[] items = baseCollection.ToArray();
			baseCollection.Clear();
			owner.DetachChildren(items);
		}


		public int IndexOf(MindFusion.WinForms.Controls.ITreeNode item)
		{
			return baseCollection.IndexOf(item);
		}


		public bool Contains(MindFusion.WinForms.Controls.ITreeNode item)
		{
			return baseCollection.Contains(item);
		}


		public void CopyTo(MindFusion.WinForms.Controls.ITreeNode[] array, int arrayIndex)
		{
			baseCollection.CopyTo(array, arrayIndex);
		}


		public System.Collections.Generic.IEnumerator<MindFusion.WinForms.Controls.ITreeNode> GetEnumerator()
		{
			return baseCollection.GetEnumerator();
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return baseCollection.GetEnumerator();
		}


		public MindFusion.WinForms.Controls.ITreeNode this[int index]
		{
			get { return baseCollection[index]; }
			set 
			{ 
				// Replacing reports a Deleted for the old node, then an Added for the new one at
				// the same index.
				MindFusion.WinForms.Controls.ITreeNode oldItem = baseCollection[index];
				baseCollection[index] = value;
				owner.DetachChild(index, oldItem);
				owner.AttachChild(index, value);
			}
		}

		#endregion

		#region ICollection<ITreeNode> Members

		public int Count
		{
			get { return baseCollection.Count; }
		}


		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion


		Element owner;
		List<MindFusion.WinForms.Controls.ITreeNode> baseCollection;
	}
}
