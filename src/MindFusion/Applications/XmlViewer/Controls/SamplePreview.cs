using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// Shows its text in its font and colors, as a preview of the chosen settings.
	/// </summary>
	public class SamplePreview : System.Windows.Forms.Control
	{
		/// <summary>
		/// Initializes a new instance of the SamplePreview class.
		/// </summary>
		public SamplePreview()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Paints the text centered.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
