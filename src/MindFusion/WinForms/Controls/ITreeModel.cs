using System.Collections.Generic;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// The data that FastTreeView shows: the root nodes and the listener told of their changes.
	/// </summary>
	public interface ITreeModel
	{
		IList<ITreeNode> RootNodes { get; }

		/// <summary>
		/// While true, no change is reported to the ChangeListener.
		/// </summary>
		bool SuspendNotifications { get; set; }

		IModelChangeListener ChangeListener { get; set; }
	}

	/// <summary>
	/// Receives the changes of a tree model.
	/// </summary>
	public interface IModelChangeListener
	{
		void NotifyChanged(ITreeNode node, NodeChangeType type, int index);
	}

	public enum NodeChangeType
	{
		Expanded,
		Collapsed,
		Added,
		Deleted
	}
}
