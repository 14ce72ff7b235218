/*
 * Builds a fixed-size dialog that closes through its buttons' DialogResult values, with Enter and
 * Escape mapped to OK and Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Asks for the name of a new attribute. The caller checks the name.
	/// </summary>
	public class AddAttributeForm : Form
	{
		public AddAttributeForm()
		{
			InitializeComponent();
		}

		#region Properties

		public string AttributeName
		{
			// Returned as typed: untrimmed and possibly empty.
			get { return _textName.Text; }
		}

		#endregion

		#region WinForms

		private Label _labelName;
		private TextBox _textName;
		private Button _buttonOK;
		private Button _buttonCancel;

		private void InitializeComponent()
		{
			this._labelName = new Label();
			this._textName = new TextBox();
			this._buttonOK = new Button();
			this._buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// _labelName
			// 
			this._labelName.AutoSize = true;
			this._labelName.Location = new Point(12, 9);
			this._labelName.Name = "_labelName";
			this._labelName.TabIndex = 0;
			this._labelName.Text = "Attribute &name:";
			// 
			// _textName
			// 
			this._textName.Location = new Point(12, 25);
			this._textName.Name = "_textName";
			this._textName.Size = new Size(276, 20);
			this._textName.TabIndex = 1;
			// 
			// _buttonOK
			// 
			this._buttonOK.DialogResult = DialogResult.OK;
			this._buttonOK.Location = new Point(132, 56);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new Size(75, 23);
			this._buttonOK.TabIndex = 2;
			this._buttonOK.Text = "OK";
			// 
			// _buttonCancel
			// 
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Location = new Point(213, 56);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new Size(75, 23);
			this._buttonCancel.TabIndex = 3;
			this._buttonCancel.Text = "Cancel";
			// 
			// AddAttributeForm
			// 
			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new Size(300, 91);
			this.Controls.Add(this._labelName);
			this.Controls.Add(this._textName);
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddAttributeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Add Attribute";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
