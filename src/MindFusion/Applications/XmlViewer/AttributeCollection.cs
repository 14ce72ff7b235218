/*
 * Stores an element's attributes in a private list and exposes it as an IList, passing each
 * operation straight through. Unlike NodeCollection, edits here raise no change notifications and
 * do not mark the document modified. Added attributes get no link back to the element; the owner
 * is recorded only on the collection. A lookup by name returns the first attribute whose Name
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MindFusion.Applications.XmlViewer
{
	[System.ComponentModel.TypeConverter(typeof(Descriptors.AttributeCollectionConverter))]
	public class AttributeCollection : IList<Attribute>
	{
		public AttributeCollection(Element owner)
		{
			baseCollection = new List<Attribute>();
			Owner = owner;
		}


		#region IList<Attribute> Members

		public void Add(Attribute item)
		{
			baseCollection.Add(item);
		}


		public void Insert(int index, Attribute item)
		{
			baseCollection.Insert(index, item);
		}


		/// <summary>
		/// Attribute doesn't override Equals, so this finds the exact instance by reference, and a
		/// different attribute with equal fields is not removed.
		/// </summary>
		public bool Remove(Attribute item)
		{
			int index = baseCollection.IndexOf(item);
			if (index != -1)
			{
				baseCollection.RemoveAt(index);
				return true;
			}
			return false;
		}


		public void RemoveAt(int index)
		{
			baseCollection.RemoveAt(index);
		}


		public void Clear()
		{
			baseCollection.Clear();
		}


		public int IndexOf(Attribute item)
		{
			return baseCollection.IndexOf(item);
		}


		public bool Contains(Attribute item)
		{
			return baseCollection.Contains(item);
		}


		public void CopyTo(Attribute[] array, int arrayIndex)
		{
			baseCollection.CopyTo(array, arrayIndex);
		}


		public System.Collections.Generic.IEnumerator<Attribute> GetEnumerator()
		{
			return baseCollection.GetEnumerator();
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return baseCollection.GetEnumerator();
		}


		public Attribute this[int index]
		{
			get { return baseCollection[index]; }
			set { baseCollection[index] = value; }
		}

		#endregion


		public Attribute this[string name]
		{
			// Matches on Name alone and ignores the prefix, so with "a:id" and "b:id" present,
			// "id" returns the earlier one; returns null if none match.
			get { return baseCollection.FirstOrDefault(a => a.Name == name); }
		}


		#region ICollection<Attribute> Members

		public int Count
		{
			get { return baseCollection.Count; }
		}


		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion


		public Element Owner
		{
			get { return owner; }
			private set { owner = value; }
		}
		Element owner;


		List<Attribute> baseCollection;
	}
}
