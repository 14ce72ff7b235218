/*
 * Extension methods that walk an ITreeNode hierarchy in depth-first pre-order. The plain walks
 * step through every node. The visible walks skip nodes whose Visible is false and enter only
 * expanded nodes, matching what a tree view shows. Each walk climbs through Parent and Index and
 * returns null once it reaches a node with no parent.
 */
using System;
using MindFusion.WinForms.Controls;

namespace Descriptors
{
	static class TreeNodeExtensions
	{
		/// <summary>
		/// Gets the pre-order successor: the first child if there is one, otherwise the next
		/// sibling of this node or of its nearest ancestor that has one.
		/// </summary>
		public static ITreeNode GetNextNode( this ITreeNode node )
		{
			if ( node.ChildCount > 0 )
				return node.Children[ 0 ];

            return GetNextSibling( node );
		}

		/// <summary>
		/// A node without a parent has no predecessor, and a first child's predecessor is its
		/// parent.
		/// </summary>
		public static ITreeNode GetPreviousNode( this ITreeNode node )
		{
            if ( node.Parent == null )
                return null;

            int index = node.Index;
			if ( index == 0 )
                return node.Parent;

            // The previous sibling's deepest last descendant comes just before this node. For A
            // with children B (children C, D) and E, E's predecessor is D.
            return GetLastChildOrSelf( node.Parent.Children[ index - 1 ] );
		}

		public static ITreeNode GetLastChildOrSelf( this ITreeNode node )
		{
			if ( node.ChildCount == 0 )
				return node;
            return GetLastChildOrSelf ( node.Children[ node.ChildCount - 1 ] );
		}

		/// <summary>
		/// Enters only an expanded node and takes its first visible child; the node's own
		/// visibility is not checked.
		/// </summary>
		public static ITreeNode GetNextVisibleNode( this ITreeNode node )
		{
			if ( node.IsExpanded && node.ChildCount > 0 )
            {
                foreach (var child in node.Children)
                    if (child.Visible)
                        return child;
            }

            return GetNextVisibleSibling( node );
        }
        
        public static ITreeNode GetNextVisibleSibling( this ITreeNode node )
        {
            if ( node.Parent == null )
                return null;

            int index = node.Index;
            if ( index < node.Parent.ChildCount - 1 )
            {
                int nextIndex = index + 1;
                // Invisible siblings are skipped; if no visible sibling follows, the search climbs
                // to the parent's later siblings.
                while ( nextIndex < node.Parent.ChildCount )
                {
                    if ( node.Parent.Children[ nextIndex ].Visible )
                        return node.Parent.Children[ nextIndex ];
                    ++nextIndex;
                }
            }

            return GetNextVisibleSibling( node.Parent );
        }

        public static ITreeNode GetPreviousVisibleNode( this ITreeNode node )
		{
            if ( node.Parent == null )
                return null;

			int index = node.Index;
			while ( --index >= 0 )
			{
				ITreeNode child = node.Parent.Children[ index ];
				if ( child.Visible )
					return GetLastVisibleChildOrSelf( child );
			}

			// With no visible earlier sibling, the parent is the predecessor if it is visible;
			// otherwise the search continues before the parent.
			if ( node.Parent.Visible )
				return node.Parent;

			return GetPreviousVisibleNode( node.Parent );
		}

        public static ITreeNode GetNextSibling( this ITreeNode node )
        {
            if ( node.Parent == null )
                return null;

            int index = node.Index;
            if ( index < node.Parent.ChildCount - 1 )
            {
                return node.Parent.Children[ index + 1 ];
            }

            return GetNextSibling( node.Parent );
        }
        
        public static ITreeNode GetLastVisibleChildOrSelf( this ITreeNode node )
		{
			if ( !node.IsExpanded || node.ChildCount == 0 )
				return node;

			int index = node.ChildCount;
			while ( --index >= 0 )
			{
                ITreeNode child = node.Children[ index ];
                if ( child.Visible )
                    return GetLastVisibleChildOrSelf( child );
			}

			// An expanded node whose children are all invisible counts as its own last visible
			// descendant.
			return node;
		}

		/// <summary>
		/// Returns true when parent is any ancestor, not only the direct one. A node is never its
		/// own child, and a null node is a child of nothing.
		/// </summary>
		public static bool IsChildOf(this ITreeNode node, ITreeNode parent)
		{
            if ( node == null )
                return false;

            for ( ITreeNode ancestor = node.Parent; ancestor != null; ancestor = ancestor.Parent )
            {
                if ( ancestor == parent )
                    return true;
            }

            return false;
		}

		/// <summary>
		/// Sets the node first, then recurses into every descendant; CollapseAll works the same way
		/// with false.
		/// </summary>
		public static void ExpandAll( this ITreeNode node )
		{
			node.IsExpanded = true;

			if ( node.ChildCount > 0 )
			{
				foreach ( ITreeNode child in node.Children )
				{
					ExpandAll( child );
				}
			}
		}

		public static void CollapseAll( this ITreeNode node )
		{
			node.IsExpanded = false;

			if ( node.ChildCount > 0 )
			{
				foreach ( ITreeNode child in node.Children )
				{
					CollapseAll( child );
				}
			}
		}
    }
}
