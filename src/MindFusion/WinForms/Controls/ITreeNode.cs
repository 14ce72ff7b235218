using System.Collections.Generic;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// A node of a tree model shown by FastTreeView.
	/// </summary>
	public interface ITreeNode
	{
		ITreeNode Parent { get; set; }

		/// <summary>
		/// The node's position among its parent's children.
		/// </summary>
		int Index { get; set; }

		IList<ITreeNode> Children { get; }

		int ChildCount { get; }

		bool IsExpanded { get; set; }

		bool Visible { get; }

		int Depth { get; }

		int LineNumber { get; }
	}
}
