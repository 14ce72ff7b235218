using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// A label whose background shows its parent through.
	/// </summary>
	public class TransparentLabel : Label
	{
		/// <summary>
		/// Initializes a new instance of the TransparentLabel class.
		/// </summary>
		public TransparentLabel()
		{
			BackColor = Color.Transparent;
		}
	}
}
