using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// Shows the output of an XSL transformation as read-only text.
	/// </summary>
	public class BrowserTemplate : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the BrowserTemplate class.
		/// </summary>
		public BrowserTemplate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the given text.
		/// </summary>
		public void SetContent(string content)
		{
			this.textBox.Text = content;
			// Otherwise the whole text is selected when the box first gets the focus.
			this.textBox.Select(0, 0);
		}

		#region Component Designer generated code

		private System.Windows.Forms.TextBox textBox;

		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.BackColor = System.Drawing.SystemColors.Window;
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox.Size = new System.Drawing.Size(400, 300);
			this.textBox.TabIndex = 0;
			this.textBox.WordWrap = false;
			// 
			// BrowserTemplate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBox);
			this.Name = "BrowserTemplate";
			this.Size = new System.Drawing.Size(400, 300);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
