/*
 * Builds the insert dialog: radio buttons held in ElementType order pick the node kind, and the
 * name box is enabled only while Element or Processing instruction is checked. Disabling kinds
 * through AllowElements or AllowText moves the choice to the first kind still enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Asks for the kind, name and value of a node to insert. The name is used for elements and
	/// processing instructions; the value is an element's initial text or the other kinds' value.
	/// </summary>
	public class AddForm : Form
	{
		public AddForm()
		{
			InitializeComponent();

			// The order follows ElementType, so a kind's value is its index.
			kinds = new RadioButton[] { _radioElement, _radioText, _radioCData, _radioComment, _radioInstruction };
		}

		/// <summary>
		/// Sets the font of the name and value boxes.
		/// </summary>
		public void SetEditFont(Font font)
		{
			_textName.Font = font;
			_textValue.Font = font;

			// The name box grows with the font, so the value box moves down and gets shorter.
			_labelValue.Top = _textName.Bottom + 10;
			_textValue.Top = _labelValue.Top + 16;
			// With the designer layout, name bottom 154 gives label top 164, value top 180 and
			// height 270 - 10 - 180 = 80, the designer's own size, keeping a 10-pixel gap above
			// the buttons.
			_textValue.Height = _buttonOK.Top - 10 - _textValue.Top;
		}

		/// <summary>
		/// When the chosen kind is no longer allowed, the first allowed kind is chosen instead.
		/// </summary>
		private void CheckAllowed()
		{
			// This needs at least one enabled kind, since Array.Find gives null when none is.
			if (!kinds[(int)ElementType].Enabled)
				Array.Find(kinds, r => r.Enabled).Checked = true;
		}

		private void Kind_CheckedChanged(object sender, EventArgs e)
		{
			// Wired only to the Element and Processing instruction buttons, because a switch among
			// the other three kinds leaves the name box disabled either way.
			_textName.Enabled = _radioElement.Checked || _radioInstruction.Checked;
		}

		#region Properties

		public ElementType ElementType
		{
			get { return (ElementType)Array.FindIndex(kinds, r => r.Checked); }
			// Only the first five ElementType values have a button; XmlDeclaration and later
			// values index past the array.
			set { kinds[(int)value].Checked = true; }
		}

		public string ElementName
		{
			get { return _textName.Text; }
		}

		public string ElementValue
		{
			get { return _textValue.Text; }
		}

		public bool AllowElements
		{
			get { return _radioElement.Enabled; }
			set { _radioElement.Enabled = value; CheckAllowed(); }
		}

		public bool AllowText
		{
			get { return _radioText.Enabled; }
			set { _radioText.Enabled = value; CheckAllowed(); }
		}

		#endregion

		#region WinForms

		private RadioButton[] kinds;
		private GroupBox _groupKind;
		private RadioButton _radioElement;
		private RadioButton _radioText;
		private RadioButton _radioCData;
		private RadioButton _radioComment;
		private RadioButton _radioInstruction;
		private Label _labelName;
		private TextBox _textName;
		private Label _labelValue;
		private TextBox _textValue;
		private Button _buttonOK;
		private Button _buttonCancel;

		private void InitializeComponent()
		{
			this._groupKind = new GroupBox();
			this._radioElement = new RadioButton();
			this._radioText = new RadioButton();
			this._radioCData = new RadioButton();
			this._radioComment = new RadioButton();
			this._radioInstruction = new RadioButton();
			this._labelName = new Label();
			this._textName = new TextBox();
			this._labelValue = new Label();
			this._textValue = new TextBox();
			this._buttonOK = new Button();
			this._buttonCancel = new Button();
			this._groupKind.SuspendLayout();
			this.SuspendLayout();
			// 
			// _groupKind
			// 
			this._groupKind.Controls.Add(this._radioElement);
			this._groupKind.Controls.Add(this._radioText);
			this._groupKind.Controls.Add(this._radioCData);
			this._groupKind.Controls.Add(this._radioComment);
			this._groupKind.Controls.Add(this._radioInstruction);
			this._groupKind.Location = new Point(12, 12);
			this._groupKind.Name = "_groupKind";
			this._groupKind.Size = new Size(336, 96);
			this._groupKind.TabIndex = 0;
			this._groupKind.TabStop = false;
			this._groupKind.Text = "Node type";
			// 
			// _radioElement
			// 
			this._radioElement.AutoSize = true;
			this._radioElement.Checked = true;
			this._radioElement.Location = new Point(12, 20);
			this._radioElement.Name = "_radioElement";
			this._radioElement.TabIndex = 0;
			this._radioElement.TabStop = true;
			this._radioElement.Text = "Element";
			this._radioElement.CheckedChanged += new EventHandler(this.Kind_CheckedChanged);
			// 
			// _radioText
			// 
			this._radioText.AutoSize = true;
			this._radioText.Location = new Point(12, 44);
			this._radioText.Name = "_radioText";
			this._radioText.TabIndex = 1;
			this._radioText.Text = "Text";
			// 
			// _radioCData
			// 
			this._radioCData.AutoSize = true;
			this._radioCData.Location = new Point(12, 68);
			this._radioCData.Name = "_radioCData";
			this._radioCData.TabIndex = 2;
			this._radioCData.Text = "CDATA section";
			// 
			// _radioComment
			// 
			this._radioComment.AutoSize = true;
			this._radioComment.Location = new Point(168, 20);
			this._radioComment.Name = "_radioComment";
			this._radioComment.TabIndex = 3;
			this._radioComment.Text = "Comment";
			// 
			// _radioInstruction
			// 
			this._radioInstruction.AutoSize = true;
			this._radioInstruction.Location = new Point(168, 44);
			this._radioInstruction.Name = "_radioInstruction";
			this._radioInstruction.TabIndex = 4;
			this._radioInstruction.Text = "Processing instruction";
			this._radioInstruction.CheckedChanged += new EventHandler(this.Kind_CheckedChanged);
			// 
			// _labelName
			// 
			this._labelName.AutoSize = true;
			this._labelName.Location = new Point(12, 118);
			this._labelName.Name = "_labelName";
			this._labelName.TabIndex = 1;
			this._labelName.Text = "&Name:";
			// 
			// _textName
			// 
			this._textName.Location = new Point(12, 134);
			this._textName.Name = "_textName";
			this._textName.Size = new Size(336, 20);
			this._textName.TabIndex = 2;
			// 
			// _labelValue
			// 
			this._labelValue.AutoSize = true;
			this._labelValue.Location = new Point(12, 164);
			this._labelValue.Name = "_labelValue";
			this._labelValue.TabIndex = 3;
			this._labelValue.Text = "&Value:";
			// 
			// _textValue
			// 
			this._textValue.AcceptsReturn = true;
			this._textValue.Location = new Point(12, 180);
			this._textValue.Multiline = true;
			this._textValue.Name = "_textValue";
			this._textValue.ScrollBars = ScrollBars.Vertical;
			this._textValue.Size = new Size(336, 80);
			this._textValue.TabIndex = 4;
			// 
			// _buttonOK
			// 
			this._buttonOK.DialogResult = DialogResult.OK;
			this._buttonOK.Location = new Point(192, 270);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new Size(75, 23);
			this._buttonOK.TabIndex = 5;
			this._buttonOK.Text = "OK";
			// 
			// _buttonCancel
			// 
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Location = new Point(273, 270);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new Size(75, 23);
			this._buttonCancel.TabIndex = 6;
			this._buttonCancel.Text = "Cancel";
			// 
			// AddForm
			// 
			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new Size(360, 305);
			this.Controls.Add(this._groupKind);
			this.Controls.Add(this._labelName);
			this.Controls.Add(this._textName);
			this.Controls.Add(this._labelValue);
			this.Controls.Add(this._textValue);
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Insert Node";
			this._groupKind.ResumeLayout(false);
			this._groupKind.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
