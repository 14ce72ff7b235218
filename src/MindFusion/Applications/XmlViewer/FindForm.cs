/*
 * Find dialog around a FindTemplate control that fills the form. Every search setting is a
 * pass-through property of the template, so the form holds none itself. The template's two buttons
 * raise FindNext or FindPrevious, then move the search term to the front of the history box. A
 * user close and Escape only hide the form, so one instance can be shown again with its settings
 * kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MindFusion.WinForms.Controls;

namespace MindFusion.Applications.XmlViewer
{
	public class FindForm : Form
	{
		public FindForm()
		{
			// Must run first: it creates m_template, which the button lookups below read.
			InitializeComponent();

			// hack: these controls are used in different versions of the template
			var findNextButton = m_template.Controls["button1"] as System.Windows.Forms.Button;
			// A button the template lacks is just not wired; Enter triggers find next only when
			// button1 exists.
			if (findNextButton != null)
			{
				AcceptButton = findNextButton;
				findNextButton.Click += FindNext_Clicked;
			}

			var findPreviousButton = m_template.Controls["button2"] as System.Windows.Forms.Button;
			if (findPreviousButton != null)
				findPreviousButton.Click += FindPrev_Clicked;
		}

		/// <summary>
		/// Cancelling a close by the user keeps the instance and its settings alive for reuse. An
		/// exit, a shutdown or the owner's close goes through. Call Dispose to really release it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// do not allow the user to close the form, just hide it; a close that gives no reason
			// is taken as the user's
			FormClosingEventArgs closing = e as FormClosingEventArgs;
			if (closing == null || closing.CloseReason == CloseReason.UserClosing)
			{
				Hide();
				e.Cancel = true;
			}

			base.OnClosing(e);
		}

		/// <summary>
		/// Moves findWhat to the top and keeps at most 10 entries. Example: history [a, b, c] and
		/// search b give [b, a, c]; a new term added to a full list of 10 makes 11, and the oldest
		/// is dropped.
		/// </summary>
		private void UpdateSearchHistory(string findWhat)
		{
			var box = m_template.Controls["m_searchHistory"] as ComboBox;
			if (box == null)
				return;

			// The typed text is saved because changing Items can change what the box shows; it is
			// then restored and selected so the next keystroke replaces it.
			var text = box.Text;

			if (box.Items.Contains(findWhat))
				box.Items.Remove(findWhat);

			box.Items.Insert(0, findWhat);

			if (box.Items.Count > 10)
				box.Items.RemoveAt(box.Items.Count - 1);

			box.Text = text;
			box.SelectAll();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape hides the form instead of closing it, matching OnClosing, so the instance
			// survives.
			if (keyData == Keys.Escape)
			{
				Hide();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// The search box gets focus on each activation, so the user can type at once.
			var box = m_template.Controls["m_searchHistory"] as ComboBox;
			if (box != null)
				box.Focus();
		}

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Event handling

		private void FindNext_Clicked(object sender, EventArgs e)
		{
			// Handlers run before the history update, and FindWhat is read after they return.
			OnFindNext(EventArgs.Empty);

			UpdateSearchHistory(FindWhat);
		}

		private void FindPrev_Clicked(object sender, EventArgs e)
		{
			OnFindPrevious(EventArgs.Empty);

			UpdateSearchHistory(FindWhat);
		}

		#endregion

		#region EventHandler event

		public event EventHandler FindNext;

		private void OnFindNext(EventArgs e)
		{
			EventHandler findNext = this.FindNext;
			if (findNext != null)
				findNext(this, e);
		}

		#endregion

		#region EventHandler event

		public event EventHandler FindPrevious;

		private void OnFindPrevious(EventArgs e)
		{
			EventHandler findPrevious = this.FindPrevious;
			if (findPrevious != null)
				findPrevious(this, e);
		}

		#endregion

		#region Properties

		/// <summary>
		/// This and the properties below read and write the template directly, so values set before
		/// showing the form appear in its controls.
		/// </summary>
		public string FindWhat
		{
			get { return m_template.FindWhat; }
			set { m_template.FindWhat = value; }
		}

		public List<string> SearchHistory
		{
			get { return m_template.SearchHistory; }
			set { m_template.SearchHistory = value; }
		}

		public bool MatchCase
		{
			get { return m_template.MatchCase; }
			set { m_template.MatchCase = value; }
		}

		public bool MatchWholeWord
		{
			get { return m_template.MatchWholeWord; }
			set { m_template.MatchWholeWord = value; }
		}

		public bool SearchElementNames
		{
			get { return m_template.SearchElementNames; }
			set { m_template.SearchElementNames = value; }
		}

		public bool SearchElementValues
		{
			get { return m_template.SearchElementValues; }
			set { m_template.SearchElementValues = value; }
		}

		public bool SearchAttributes
		{
			get { return m_template.SearchAttributes; }
			set { m_template.SearchAttributes = value; }
		}

		#endregion

		#region WinForms

		private FindTemplate m_template;
		private IContainer components;

		private void InitializeComponent()
		{
			this.m_template = new FindTemplate();
			this.SuspendLayout();
			// 
			// m_template
			// 
			this.m_template.Dock = DockStyle.Fill;
			this.m_template.FindWhat = "";
			this.m_template.Location = new Point(0, 0);
			this.m_template.Name = "m_template";
			this.m_template.Padding = new Padding(5);
			this.m_template.Size = new Size(454, 344);
			this.m_template.TabIndex = 0;
			// 
			// FindForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(454, 344);
			this.Controls.Add(this.m_template);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Find";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
