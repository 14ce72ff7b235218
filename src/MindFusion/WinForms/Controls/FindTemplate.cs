using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// The contents of the Find dialog: the search text with its history, the find buttons and
	/// the search options.
	/// </summary>
	public class FindTemplate : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the FindTemplate class.
		/// </summary>
		public FindTemplate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the text to search for.
		/// </summary>
		public string FindWhat
		{
			// This is the combo box's edit text, which may differ from any history entry.
			get { return m_searchHistory.Text; }
			set { m_searchHistory.Text = value; }
		}

		/// <summary>
		/// Gets or sets the earlier search texts, newest first.
		/// </summary>
		public List<string> SearchHistory
		{
			// Returns a new list, so editing it leaves the combo box unchanged; assign it back to
			// apply changes. An item that is not a string makes Cast throw.
			get { return m_searchHistory.Items.Cast<string>().ToList(); }
			set
			{
				// Changing Items can alter the edit text, so it is kept.
				string text = m_searchHistory.Text;
				m_searchHistory.Items.Clear();
				// Entries are added in the given order, with no duplicates removed. A null list
				// throws.
				m_searchHistory.Items.AddRange(value.ToArray());
				m_searchHistory.Text = text;
			}
		}

		public bool MatchCase
		{
			get { return m_matchCase.Checked; }
			set { m_matchCase.Checked = value; }
		}

		public bool MatchWholeWord
		{
			get { return m_matchWholeWord.Checked; }
			set { m_matchWholeWord.Checked = value; }
		}

		public bool SearchElementNames
		{
			get { return m_searchElementNames.Checked; }
			set { m_searchElementNames.Checked = value; }
		}

		public bool SearchElementValues
		{
			get { return m_searchElementValues.Checked; }
			set { m_searchElementValues.Checked = value; }
		}

		public bool SearchAttributes
		{
			get { return m_searchAttributes.Checked; }
			set { m_searchAttributes.Checked = value; }
		}

		#region Component Designer generated code

		private System.Windows.Forms.Label m_findWhatLabel;
		private System.Windows.Forms.ComboBox m_searchHistory;
		private System.Windows.Forms.Button m_findNextButton;
		private System.Windows.Forms.Button m_findPreviousButton;
		private System.Windows.Forms.CheckBox m_matchCase;
		private System.Windows.Forms.CheckBox m_matchWholeWord;
		private System.Windows.Forms.Label m_searchInLabel;
		private System.Windows.Forms.CheckBox m_searchElementNames;
		private System.Windows.Forms.CheckBox m_searchElementValues;
		private System.Windows.Forms.CheckBox m_searchAttributes;

		private void InitializeComponent()
		{
			this.m_findWhatLabel = new System.Windows.Forms.Label();
			this.m_searchHistory = new System.Windows.Forms.ComboBox();
			this.m_findNextButton = new System.Windows.Forms.Button();
			this.m_findPreviousButton = new System.Windows.Forms.Button();
			this.m_matchCase = new System.Windows.Forms.CheckBox();
			this.m_matchWholeWord = new System.Windows.Forms.CheckBox();
			this.m_searchInLabel = new System.Windows.Forms.Label();
			this.m_searchElementNames = new System.Windows.Forms.CheckBox();
			this.m_searchElementValues = new System.Windows.Forms.CheckBox();
			this.m_searchAttributes = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_findWhatLabel
			// 
			this.m_findWhatLabel.AutoSize = true;
			this.m_findWhatLabel.Location = new System.Drawing.Point(8, 8);
			this.m_findWhatLabel.Name = "m_findWhatLabel";
			this.m_findWhatLabel.Text = "Find what:";
			// 
			// m_searchHistory
			// 
			this.m_searchHistory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_searchHistory.Location = new System.Drawing.Point(8, 26);
			this.m_searchHistory.Name = "m_searchHistory";
			this.m_searchHistory.Size = new System.Drawing.Size(340, 21);
			this.m_searchHistory.TabIndex = 0;
			// 
			// m_findNextButton
			// 
			this.m_findNextButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.m_findNextButton.Location = new System.Drawing.Point(356, 25);
			this.m_findNextButton.Name = "button1";
			this.m_findNextButton.Size = new System.Drawing.Size(90, 23);
			this.m_findNextButton.TabIndex = 1;
			this.m_findNextButton.Text = "Find Next";
			// 
			// m_findPreviousButton
			// 
			this.m_findPreviousButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.m_findPreviousButton.Location = new System.Drawing.Point(356, 54);
			this.m_findPreviousButton.Name = "button2";
			this.m_findPreviousButton.Size = new System.Drawing.Size(90, 23);
			this.m_findPreviousButton.TabIndex = 2;
			this.m_findPreviousButton.Text = "Find Previous";
			// 
			// m_matchCase
			// 
			this.m_matchCase.AutoSize = true;
			this.m_matchCase.Location = new System.Drawing.Point(8, 58);
			this.m_matchCase.Name = "m_matchCase";
			this.m_matchCase.TabIndex = 3;
			this.m_matchCase.Text = "Match case";
			// 
			// m_matchWholeWord
			// 
			this.m_matchWholeWord.AutoSize = true;
			this.m_matchWholeWord.Location = new System.Drawing.Point(8, 81);
			this.m_matchWholeWord.Name = "m_matchWholeWord";
			this.m_matchWholeWord.TabIndex = 4;
			this.m_matchWholeWord.Text = "Match whole word";
			// 
			// m_searchInLabel
			// 
			this.m_searchInLabel.AutoSize = true;
			this.m_searchInLabel.Location = new System.Drawing.Point(8, 112);
			this.m_searchInLabel.Name = "m_searchInLabel";
			this.m_searchInLabel.Text = "Search in:";
			// 
			// m_searchElementNames
			// 
			this.m_searchElementNames.AutoSize = true;
			this.m_searchElementNames.Location = new System.Drawing.Point(8, 131);
			this.m_searchElementNames.Name = "m_searchElementNames";
			this.m_searchElementNames.TabIndex = 5;
			this.m_searchElementNames.Text = "Element names";
			// 
			// m_searchElementValues
			// 
			this.m_searchElementValues.AutoSize = true;
			this.m_searchElementValues.Location = new System.Drawing.Point(8, 154);
			this.m_searchElementValues.Name = "m_searchElementValues";
			this.m_searchElementValues.TabIndex = 6;
			this.m_searchElementValues.Text = "Element values";
			// 
			// m_searchAttributes
			// 
			this.m_searchAttributes.AutoSize = true;
			this.m_searchAttributes.Location = new System.Drawing.Point(8, 177);
			this.m_searchAttributes.Name = "m_searchAttributes";
			this.m_searchAttributes.TabIndex = 7;
			this.m_searchAttributes.Text = "Attributes";
			// 
			// FindTemplate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_findWhatLabel);
			this.Controls.Add(this.m_searchHistory);
			this.Controls.Add(this.m_findNextButton);
			this.Controls.Add(this.m_findPreviousButton);
			this.Controls.Add(this.m_matchCase);
			this.Controls.Add(this.m_matchWholeWord);
			this.Controls.Add(this.m_searchInLabel);
			this.Controls.Add(this.m_searchElementNames);
			this.Controls.Add(this.m_searchElementValues);
			this.Controls.Add(this.m_searchAttributes);
			this.Name = "FindTemplate";
			this.Size = new System.Drawing.Size(454, 344);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
