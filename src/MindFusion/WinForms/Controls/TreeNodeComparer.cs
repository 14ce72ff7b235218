using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MindFusion.WinForms.Controls
{
	///<summary>
	///Provides method to compare the position of tree nodes created by the same tree.
	///</summary>
	public class TreeNodeComparer : IComparer<ITreeNode>
	{
		private static TreeNodeComparer instance = null;

		private TreeNodeComparer()
		{
		}

		///<summary>
		///Compares the position of two tree nodes.
		///</summary>
		///<param name="x">First tree node.</param>
		///<param name="y">Second tree node.</param>
		public int Compare(ITreeNode x, ITreeNode y)
		{
			// GetIndices yields leaf-to-root, so reversing gives the root-first path, e.g. [0,2,1]
			// for the second child of the third child of the first root.
			var indicesX = GetIndices(x).Reverse();
			var indicesY = GetIndices(y).Reverse();

			using (var enumX = indicesX.GetEnumerator())
			using (var enumY = indicesY.GetEnumerator())
			{
                bool x_hasNext = enumX.MoveNext();
                bool y_hasNext = enumY.MoveNext();
				// Paths are compared lexicographically; the first differing index decides the
				// order.
				while (x_hasNext && y_hasNext)
				{
					int indX = enumX.Current;
					int indY = enumY.Current;
					if (indX != indY)
						return indX < indY ? -1 : 1;
					x_hasNext = enumX.MoveNext();
					y_hasNext = enumY.MoveNext();
				}

				// When one path is a prefix of the other, the shorter one (the ancestor) sorts
				// first, matching pre-order.
				if (x_hasNext && !y_hasNext)
					return 1;
				if (!x_hasNext && y_hasNext)
					return -1;
				return 0;
			}
		}

		private IEnumerable<int> GetIndices(ITreeNode node)
		{
			while (node != null)
			{
				yield return node.Index;
				node = node.Parent;
			}
		}

		///<summary>
		///Gets tree node comparer singleton instance.
		///</summary>
		public static TreeNodeComparer Instance
		{
			// Lazy creation is not synchronized, so concurrent first calls may create separate
			// instances.
			get
			{
				if (instance == null)
					instance = new TreeNodeComparer();
				return instance;
			}
		}
	}
}
