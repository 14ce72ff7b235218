using System;
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// The Content pane: a preview of the selected node's image.
	/// </summary>
	public class ContentTemplate : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the ContentTemplate class.
		/// </summary>
		public ContentTemplate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the image, or clears the preview when it is null. May be called from any thread.
		/// </summary>
		public void SetContent(Image image)
		{
			if (InvokeRequired)
			{
				if (IsHandleCreated)
					BeginInvoke(new Action<Image>(SetContent), image);
				return;
			}

			// Mono gives a new bitmap (as the SVG preview draws) 0 dpi, and ImageBox scales by it.
			var bitmap = image as Bitmap;
			if (bitmap != null && bitmap.HorizontalResolution == 0)
				bitmap.SetResolution(96, 96);

			this.imageBox.Image = image;
		}

		#region Component Designer generated code

		private ImageBox imageBox;

		private void InitializeComponent()
		{
			this.imageBox = new ImageBox();
			this.SuspendLayout();
			// 
			// imageBox
			// 
			this.imageBox.BackColor = System.Drawing.SystemColors.Window;
			this.imageBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageBox.Location = new System.Drawing.Point(0, 0);
			this.imageBox.Name = "imageBox";
			this.imageBox.Size = new System.Drawing.Size(299, 370);
			this.imageBox.TabIndex = 0;
			// 
			// ContentTemplate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.imageBox);
			this.Name = "ContentTemplate";
			this.Size = new System.Drawing.Size(299, 370);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
