using System;

namespace MindFusion.WinForms.Controls
{
	///<summary>
	///Defines data for tree node event handlers.
	///</summary>
	public class TreeNodeEventArgs : EventArgs
	{
        /// <summary>
        /// The node the event refers to; set once by the constructor and read-only to handlers.
        /// </summary>
        public ITreeNode Node { get; private set; }

		public TreeNodeEventArgs(ITreeNode node)
		{
			this.Node = node;
		}    
	}
}
