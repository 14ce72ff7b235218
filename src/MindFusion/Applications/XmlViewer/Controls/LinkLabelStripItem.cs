using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// Represents a label that can contain a hyperlink.
	/// </summary>
	[
		ToolStripItemDesignerAvailability(
		ToolStripItemDesignerAvailability.MenuStrip |
		ToolStripItemDesignerAvailability.ContextMenuStrip |
		ToolStripItemDesignerAvailability.StatusStrip)
	]
	public class LinkLabelStripItem : ToolStripControlHost
	{
		/// <summary>
		/// Initializes a new instance of the LinkLabelStripItem class.
		/// </summary>
		public LinkLabelStripItem()
			: base(new LinkLabel())
		{
			// The base constructor hosts a new LinkLabel, and this cast keeps a typed reference
			// for forwarding the properties.
			linkLabel = (LinkLabel)this.Control;
		}

		/// <summary>
		/// Gets or sets a range of text in an asociated to the <see cref="LinkLabelStripItem"/> 
		/// <see cref="LinkLabel"/> that is treated like a link.
		/// </summary>
		public LinkArea LinkArea
		{
			get { return linkLabel.LinkArea; }
			set { linkLabel.LinkArea = value; }
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		public string Text
		{
			// This property hides the inherited Text rather than overriding it, so it only reaches
			// the label when called through this type. A call through a ToolStripItem reference
			// uses the base Text.
			get { return linkLabel.Text; }
			set { linkLabel.Text = value; }
		}

		LinkLabel linkLabel;
	}
}
