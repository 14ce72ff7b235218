/*
 * Builds a fixed-size dialog with one key box; OK has no DialogResult of its own, so only its
 * click handler can close the dialog with OK, while Cancel closes it through CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Asks for a license key. OK closes the dialog only when Licensing activates the key;
	/// otherwise Licensing shows the error and the dialog stays open.
	/// </summary>
	public class ActivateForm : Form
	{
		public ActivateForm()
		{
			InitializeComponent();
		}

		private async void _buttonOK_Click(object sender, EventArgs e)
		{
			if (await Licensing.ActivateWithErrorMessage(LicenseKey, this))
				DialogResult = DialogResult.OK;
		}

		#region Properties

		public string LicenseKey
		{
			// Spaces around a pasted key are dropped before activation.
			get { return _textKey.Text.Trim(); }
		}

		#endregion

		#region WinForms

		private Label _labelKey;
		private TextBox _textKey;
		private Button _buttonOK;
		private Button _buttonCancel;

		private void InitializeComponent()
		{
			this._labelKey = new Label();
			this._textKey = new TextBox();
			this._buttonOK = new Button();
			this._buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// _labelKey
			// 
			this._labelKey.AutoSize = true;
			this._labelKey.Location = new Point(12, 9);
			this._labelKey.Name = "_labelKey";
			this._labelKey.TabIndex = 0;
			this._labelKey.Text = "&License key:";
			// 
			// _textKey
			// 
			this._textKey.Location = new Point(12, 25);
			this._textKey.Name = "_textKey";
			this._textKey.Size = new Size(336, 20);
			this._textKey.TabIndex = 1;
			// 
			// _buttonOK
			// 
			this._buttonOK.Location = new Point(192, 56);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new Size(75, 23);
			this._buttonOK.TabIndex = 2;
			this._buttonOK.Text = "Activate";
			this._buttonOK.Click += new EventHandler(this._buttonOK_Click);
			// 
			// _buttonCancel
			// 
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Location = new Point(273, 56);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new Size(75, 23);
			this._buttonCancel.TabIndex = 3;
			this._buttonCancel.Text = "Cancel";
			// 
			// ActivateForm
			// 
			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new Size(360, 91);
			this.Controls.Add(this._labelKey);
			this.Controls.Add(this._textKey);
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivateForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Activate";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
