/*
 * Lays out nine check boxes in one column, 24 pixels apart in tab order, and exposes each box's
 * Checked state as a bool property, so the options dialog can load settings into the page and read
 * them back. The page keeps no state beyond the boxes themselves.
 */
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// The general page of the options dialog.
	/// </summary>
	public class OptionsGeneralTemplate : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the OptionsGeneralTemplate class.
		/// </summary>
		public OptionsGeneralTemplate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Setting a property only changes the box; applying the option is left to whoever reads it
		/// back.
		/// </summary>
		public bool WrapText
		{
			get { return m_wrapText.Checked; }
			set { m_wrapText.Checked = value; }
		}

		public bool ColorText
		{
			get { return m_colorText.Checked; }
			set { m_colorText.Checked = value; }
		}

		public bool ExpandOnLoad
		{
			get { return m_expandOnLoad.Checked; }
			set { m_expandOnLoad.Checked = value; }
		}

		public bool WarnOnSave
		{
			get { return m_warnOnSave.Checked; }
			set { m_warnOnSave.Checked = value; }
		}

		public bool AllowDrag
		{
			get { return m_allowDrag.Checked; }
			set { m_allowDrag.Checked = value; }
		}

		public bool ShowLines
		{
			get { return m_showLines.Checked; }
			set { m_showLines.Checked = value; }
		}

		public bool ShowLineNumbers
		{
			get { return m_showLineNumbers.Checked; }
			set { m_showLineNumbers.Checked = value; }
		}

		public bool ShowAttributesInTree
		{
			get { return m_showAttributesInTree.Checked; }
			set { m_showAttributesInTree.Checked = value; }
		}

		public bool ShowCommentsInTree
		{
			get { return m_showCommentsInTree.Checked; }
			set { m_showCommentsInTree.Checked = value; }
		}

		#region Component Designer generated code

		private System.Windows.Forms.CheckBox m_wrapText;
		private System.Windows.Forms.CheckBox m_colorText;
		private System.Windows.Forms.CheckBox m_expandOnLoad;
		private System.Windows.Forms.CheckBox m_warnOnSave;
		private System.Windows.Forms.CheckBox m_allowDrag;
		private System.Windows.Forms.CheckBox m_showLines;
		private System.Windows.Forms.CheckBox m_showLineNumbers;
		private System.Windows.Forms.CheckBox m_showAttributesInTree;
		private System.Windows.Forms.CheckBox m_showCommentsInTree;

		/// <summary>
		/// Every box starts unchecked because no Checked value is set here; real values arrive only
		/// through the property setters.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_wrapText = new System.Windows.Forms.CheckBox();
			this.m_colorText = new System.Windows.Forms.CheckBox();
			this.m_expandOnLoad = new System.Windows.Forms.CheckBox();
			this.m_warnOnSave = new System.Windows.Forms.CheckBox();
			this.m_allowDrag = new System.Windows.Forms.CheckBox();
			this.m_showLines = new System.Windows.Forms.CheckBox();
			this.m_showLineNumbers = new System.Windows.Forms.CheckBox();
			this.m_showAttributesInTree = new System.Windows.Forms.CheckBox();
			this.m_showCommentsInTree = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_wrapText
			// 
			this.m_wrapText.AutoSize = true;
			this.m_wrapText.Location = new System.Drawing.Point(8, 8);
			this.m_wrapText.Name = "m_wrapText";
			this.m_wrapText.TabIndex = 0;
			this.m_wrapText.Text = "Wrap long text";
			// 
			// m_colorText
			// 
			this.m_colorText.AutoSize = true;
			this.m_colorText.Location = new System.Drawing.Point(8, 32);
			this.m_colorText.Name = "m_colorText";
			this.m_colorText.TabIndex = 1;
			this.m_colorText.Text = "Color the text by syntax";
			// 
			// m_expandOnLoad
			// 
			this.m_expandOnLoad.AutoSize = true;
			this.m_expandOnLoad.Location = new System.Drawing.Point(8, 56);
			this.m_expandOnLoad.Name = "m_expandOnLoad";
			this.m_expandOnLoad.TabIndex = 2;
			this.m_expandOnLoad.Text = "Expand all nodes when a file is loaded";
			// 
			// m_warnOnSave
			// 
			this.m_warnOnSave.AutoSize = true;
			this.m_warnOnSave.Location = new System.Drawing.Point(8, 80);
			this.m_warnOnSave.Name = "m_warnOnSave";
			this.m_warnOnSave.TabIndex = 3;
			this.m_warnOnSave.Text = "Warn before saving";
			// 
			// m_allowDrag
			// 
			this.m_allowDrag.AutoSize = true;
			this.m_allowDrag.Location = new System.Drawing.Point(8, 104);
			this.m_allowDrag.Name = "m_allowDrag";
			this.m_allowDrag.TabIndex = 4;
			this.m_allowDrag.Text = "Allow dragging of nodes";
			// 
			// m_showLines
			// 
			this.m_showLines.AutoSize = true;
			this.m_showLines.Location = new System.Drawing.Point(8, 128);
			this.m_showLines.Name = "m_showLines";
			this.m_showLines.TabIndex = 5;
			this.m_showLines.Text = "Show tree lines";
			// 
			// m_showLineNumbers
			// 
			this.m_showLineNumbers.AutoSize = true;
			this.m_showLineNumbers.Location = new System.Drawing.Point(8, 152);
			this.m_showLineNumbers.Name = "m_showLineNumbers";
			this.m_showLineNumbers.TabIndex = 6;
			this.m_showLineNumbers.Text = "Show line numbers";
			// 
			// m_showAttributesInTree
			// 
			this.m_showAttributesInTree.AutoSize = true;
			this.m_showAttributesInTree.Location = new System.Drawing.Point(8, 176);
			this.m_showAttributesInTree.Name = "m_showAttributesInTree";
			this.m_showAttributesInTree.TabIndex = 7;
			this.m_showAttributesInTree.Text = "Show attributes in the tree";
			// 
			// m_showCommentsInTree
			// 
			this.m_showCommentsInTree.AutoSize = true;
			this.m_showCommentsInTree.Location = new System.Drawing.Point(8, 200);
			this.m_showCommentsInTree.Name = "m_showCommentsInTree";
			this.m_showCommentsInTree.TabIndex = 8;
			this.m_showCommentsInTree.Text = "Show comments in the tree";
			// 
			// OptionsGeneralTemplate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_wrapText);
			this.Controls.Add(this.m_colorText);
			this.Controls.Add(this.m_expandOnLoad);
			this.Controls.Add(this.m_warnOnSave);
			this.Controls.Add(this.m_allowDrag);
			this.Controls.Add(this.m_showLines);
			this.Controls.Add(this.m_showLineNumbers);
			this.Controls.Add(this.m_showAttributesInTree);
			this.Controls.Add(this.m_showCommentsInTree);
			this.Name = "OptionsGeneralTemplate";
			this.Size = new System.Drawing.Size(518, 319);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
