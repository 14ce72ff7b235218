using System.Drawing;
using MindFusion.Drawing;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// Creates, measures and draws the content that FastTreeView shows for each node.
	/// </summary>
	public interface IModelContentProvider
	{
		object CreateContent(ITreeNode node);

		Size MeasureContent(FastTreeView view, DeviceContext context, object content, int maxWidth);

		void DrawContent(FastTreeView view, DeviceContext context, object content, Rectangle bounds);
	}
}
