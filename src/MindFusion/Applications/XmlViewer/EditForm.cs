/*
 * Builds a resizable dialog whose multiline value box grows with the window through its anchors,
 * while OK and Cancel stay at the lower right.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
	/// <summary>
	/// Edits an element's name or another node's value.
	/// </summary>
	public class EditForm : Form
	{
		public EditForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the font of the value box.
		/// </summary>
		public void SetEditFont(Font font)
		{
			_textValue.Font = font;
		}

		#region Properties

		/// <summary>
		/// An element's name is one line, so Enter confirms it; other values may span lines.
		/// </summary>
		public ElementType ElementType
		{
			get { return elementType; }
			set
			{
				elementType = value;
				_labelValue.Text = value == ElementType.Element ? "&Name:" : "&Value:";
				_textValue.AcceptsReturn = value != ElementType.Element;
			}
		}
		/// <summary>
		/// Starts as Element, the enum's first value, while the designer's label and AcceptsReturn
		/// suit the other kinds, so callers set ElementType to bring them in line.
		/// </summary>
		private ElementType elementType;

		public string Value
		{
			get { return _textValue.Text; }
			set { _textValue.Text = value; }
		}

		#endregion

		#region WinForms

		private Label _labelValue;
		private TextBox _textValue;
		private Button _buttonOK;
		private Button _buttonCancel;

		private void InitializeComponent()
		{
			this._labelValue = new Label();
			this._textValue = new TextBox();
			this._buttonOK = new Button();
			this._buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// _labelValue
			// 
			this._labelValue.AutoSize = true;
			this._labelValue.Location = new Point(12, 9);
			this._labelValue.Name = "_labelValue";
			this._labelValue.TabIndex = 0;
			this._labelValue.Text = "&Value:";
			// 
			// _textValue
			// 
			this._textValue.AcceptsReturn = true;
			this._textValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._textValue.Location = new Point(12, 25);
			this._textValue.Multiline = true;
			this._textValue.Name = "_textValue";
			this._textValue.ScrollBars = ScrollBars.Both;
			this._textValue.Size = new Size(376, 130);
			this._textValue.TabIndex = 1;
			this._textValue.WordWrap = false;
			// 
			// _buttonOK
			// 
			this._buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._buttonOK.DialogResult = DialogResult.OK;
			this._buttonOK.Location = new Point(232, 165);
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.Size = new Size(75, 23);
			this._buttonOK.TabIndex = 2;
			this._buttonOK.Text = "OK";
			// 
			// _buttonCancel
			// 
			this._buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Location = new Point(313, 165);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new Size(75, 23);
			this._buttonCancel.TabIndex = 3;
			this._buttonCancel.Text = "Cancel";
			// 
			// EditForm
			// 
			this.AcceptButton = this._buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new Size(400, 200);
			this.Controls.Add(this._labelValue);
			this.Controls.Add(this._textValue);
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(250, 150);
			this.Name = "EditForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edit Node";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
