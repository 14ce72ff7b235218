/*
 * Builds a fixed-size dialog around a NumericUpDown starting at 1; the caller sets MaxLineNumber
 * and LineNumber before showing it and reads LineNumber after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Asks for a line number from 1 to MaxLineNumber.
	/// </summary>
	public class GoToForm : Form
	{
		public GoToForm()
		{
			InitializeComponent();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Typing replaces the shown number.
			_numericLine.Select(0, _numericLine.Text.Length);
		}

		#region Properties

		/// <summary>
		/// Numbers below 1 show as 1.
		/// </summary>
		public int LineNumber
		{
			get { return (int)_numericLine.Value; }
			// NumericUpDown throws ArgumentOutOfRangeException for a value above Maximum, so the
			// caller keeps the number within MaxLineNumber.
			set { _numericLine.Value = Math.Max(value, 1); }
		}

		/// <summary>
		/// A shown number above the new bound drops to it.
		/// </summary>
		public int MaxLineNumber
		{
			get { return (int)_numericLine.Maximum; }
			set
			{
				_numericLine.Maximum = Math.Max(value, 1);
				// Example: a bound of 0 becomes 1, and the label reads "&Line number (1 - 1):".
				_labelLine.Text = string.Format("&Line number (1 - {0}):", _numericLine.Maximum);
			}
		}

		#endregion

		#region WinForms

		private Label _labelLine;
		private NumericUpDown _numericLine;
		private Button _buttonOK;
		private Button _buttonCancel;

		private void InitializeComponent()
		{
			this._labelLine = new Label();
			this._numericLine = new NumericUpDown();
			this._buttonOK = new Button();
			this._buttonCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this._numericLine)).BeginInit();
			this.SuspendLayout();
			// 
			// _labelLine
			// 
			this._labelLine.AutoSize = true;
			this._labelLine.Location = new Point(12, 9);
			this._labelLine.Name = "_labelLine";
			this._labelLine.TabIndex = 0;
			this._labelLine.Text = "&Line number:";
			// 
			// _numericLine
			// 
			this._numericLine.Location = new Point(12, 25);
			this._numericLine.Maximum = int.MaxValue;
			this._numericLine.Minimum = 1;
			this._numericLine.Name = "_numericLine";
			this._numericLine.Size = new Size(236, 20);
			this._numericLine.TabIndex = 1;
			this._numericLine.Value = 1;
			// 
			// _buttonOK
			// 
			this._buttonOK.DialogResult = DialogResult.OK;
			this._buttonOK.Location = new Point(92, 56);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new Size(75, 23);
			this._buttonOK.TabIndex = 2;
			this._buttonOK.Text = "OK";
			// 
			// _buttonCancel
			// 
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Location = new Point(173, 56);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new Size(75, 23);
			this._buttonCancel.TabIndex = 3;
			this._buttonCancel.Text = "Cancel";
			// 
			// GoToForm
			// 
			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new Size(260, 91);
			this.Controls.Add(this._labelLine);
			this.Controls.Add(this._numericLine);
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoToForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Go To Line";
			((System.ComponentModel.ISupportInitialize)(this._numericLine)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
