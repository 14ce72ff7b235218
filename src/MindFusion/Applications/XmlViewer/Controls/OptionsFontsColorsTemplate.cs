/*
 * Lets the user choose a font family and size, a background color, two selection colors, and a
 * foreground color with bold and italic flags for each entry of a syntax-element list, and shows
 * the result in a preview control. Each of the four color combo boxes holds the same list: an
 * empty entry meaning no color, sixteen named colors, and a last slot that custom picks overwrite.
 * Foreground color and style flags are not held by the control but written into the ColorScheme
 * given through the ColorScheme property. Selecting a list entry reads that entry's values back
 * into the controls, with m_ignoreItemCheck stopping the change handlers from writing them into
 * the scheme again. Changes to the font, size, style, back color and fore color all end in
 * SetTextFontRelated, which rebuilds the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls {
    /// <summary>
    /// User control for selecting application fonts and colors.
    /// </summary>
    public class OptionsFontsColorsTemplate : UserControl
    {
		/// <summary>
		/// Target of every per-element edit; stays null until the ColorScheme property is set, and
		/// UpdateColorLists does nothing while it is null.
		/// </summary>
		private ColorScheme m_colorScheme;
		/// <summary>
		/// True only while UpdateColorLists pushes scheme values into the checkboxes and fore color
		/// box, so the bold, italic and fore color handlers skip writing those same values back.
		/// </summary>
		private bool m_ignoreItemCheck;
		private System.ComponentModel.IContainer components;
		private Label m_labelFont;
		private Label m_labelFontSize;
		private ComboBox m_comboBoxFonts;
		private ComboBox m_comboBoxFontSize;
		private Label m_labelBackColor;
		private ComboBox m_comboBoxBackColor;
		private Label m_labelSyntaxElements;
		private ListBox _listBoxSyntaxElements;
		private Label m_labelForeColor;
		private ComboBox m_comboBoxForeColor;
		private CheckBox m_checkBoxBold;
		private CheckBox m_checkBoxItalic;
		private Label m_labelPreview;
		private SamplePreview m_preview;
		private Button m_buttonBackColorCustom;
		private Button m_buttonForeColorCustom;
		private Button m_buttonSelectionColorCustom;
		private ComboBox m_comboBoxSelectionColor;
		private Label m_labelSelectionColor;
		private Button m_buttonSelectionChildColorCustom;
		private ComboBox m_comboBoxSelectionChildColor;
		private Label m_labelSelectionChildColor;

        /// <summary>
        /// Constructs an OptionsFontsColorsTemplate instance.
        /// </summary>
		public OptionsFontsColorsTemplate()
		{
			InitializeComponent();

			// Stores family names as strings, so SetTextFontRelated and the FontName setter both
			// work on strings rather than FontFamily objects.
			foreach (FontFamily ff in FontFamily.Families)
			{
				m_comboBoxFonts.Items.Add(ff.Name);
			}

			// The order and text of these entries must match the string comparisons in
			// UpdateColorLists and the three write-back handlers, since element dispatch is done
			// by comparing the selected text.
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12853));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12864));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(3618));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12889));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12918));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12980));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(12949));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(13021));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(3627));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(13078));
			_listBoxSyntaxElements.Items.Add(Descriptors.StringTable.ReadString(13099));
			// This fires OnSyntaxElementsSelectedIndexChanged, but m_colorScheme is still null
			// here, so UpdateColorLists returns at once; the controls are only filled when a
			// scheme is assigned.
			_listBoxSyntaxElements.SelectedIndex = 0;

			// Index 0 (Color.Empty) is read as "no color" by SetColorInList and GetColorFromList,
			// and the last entry is the slot that custom colors replace. FromArgb(0, 0, 0) is
			// opaque black but not a named color, so under Color equality it does not equal
			// Color.Black, and the draw handler gives it the non-named label.
			Color[] colors = new Color[]{ Color.Empty,
				Color.Black, Color.White,
				Color.Maroon, Color.Green, Color.Olive, Color.Navy, Color.Purple, Color.Teal,
				Color.Silver, Color.Gray,
				Color.Red, Color.Lime, Color.Yellow, Color.Blue, Color.Magenta, Color.Cyan,
				Color.FromArgb(0, 0, 0) // placeholder for Custom...
			};

			// All four boxes get the same 18 entries, so index 0 and the last index (17) mean the
			// same thing in each.
			foreach (Color color in colors)
			{
				m_comboBoxBackColor.Items.Add(color);
				m_comboBoxSelectionColor.Items.Add(color);
				m_comboBoxSelectionChildColor.Items.Add(color);
				m_comboBoxForeColor.Items.Add(color);
			}
		}

		/// <summary>
		/// Releases the designer component container, when present, before the base class disposes
		/// the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and places the child controls and wires their events; layout is suspended until
		/// every control is added so it runs once at the end.
		/// </summary>
		private void InitializeComponent()
		{
			m_labelFont = new Label();
			m_labelFontSize = new Label();
			m_comboBoxFonts = new ComboBox();
			m_comboBoxFontSize = new ComboBox();
			m_labelBackColor = new Label();
			m_comboBoxBackColor = new ComboBox();
			m_labelSyntaxElements = new Label();
			_listBoxSyntaxElements = new ListBox();
			m_labelForeColor = new Label();
			m_comboBoxForeColor = new ComboBox();
			m_checkBoxBold = new CheckBox();
			m_checkBoxItalic = new CheckBox();
			m_labelPreview = new Label();
			m_buttonBackColorCustom = new Button();
			m_buttonForeColorCustom = new Button();
			m_preview = new SamplePreview();
			m_buttonSelectionColorCustom = new Button();
			m_comboBoxSelectionColor = new ComboBox();
			m_labelSelectionColor = new Label();
			m_buttonSelectionChildColorCustom = new Button();
			m_comboBoxSelectionChildColor = new ComboBox();
			m_labelSelectionChildColor = new Label();
			this.SuspendLayout();
			//
			// m_labelFont
			//
			m_labelFont.AutoSize = true;
			m_labelFont.Location = new Point(4, 0);
			m_labelFont.Margin = new Padding(4, 0, 4, 0);
			m_labelFont.Name = Descriptors.StringTable.ReadString(13122);
			m_labelFont.Size = new Size(36, 16);
			m_labelFont.TabIndex = 0;
			m_labelFont.Text = Descriptors.StringTable.ReadString(13141);
			//
			// m_labelFontSize
			//
			m_labelFontSize.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_labelFontSize.AutoSize = true;
			m_labelFontSize.Location = new Point(480, 0);
			m_labelFontSize.Margin = new Padding(4, 0, 4, 0);
			m_labelFontSize.Name = Descriptors.StringTable.ReadString(13152);
			m_labelFontSize.Size = new Size(36, 16);
			m_labelFontSize.TabIndex = 2;
			m_labelFontSize.Text = Descriptors.StringTable.ReadString(13171);
			//
			// m_comboBoxFonts
			//
			m_comboBoxFonts.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_comboBoxFonts.FormattingEnabled = true;
			m_comboBoxFonts.Location = new Point(4, 20);
			m_comboBoxFonts.Margin = new Padding(4);
			m_comboBoxFonts.Name = Descriptors.StringTable.ReadString(13182);
			m_comboBoxFonts.Size = new Size(471, 24);
			m_comboBoxFonts.TabIndex = 1;
			m_comboBoxFonts.SelectedIndexChanged += new EventHandler(OnFontComboBoxSelectedIndexChanged);
			//
			// m_comboBoxFontSize
			//
			m_comboBoxFontSize.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_comboBoxFontSize.FormattingEnabled = true;
			m_comboBoxFontSize.Items.AddRange(new object[] {
				Descriptors.StringTable.ReadString(13201),
				Descriptors.StringTable.ReadString(13204),
				Descriptors.StringTable.ReadString(13207),
				Descriptors.StringTable.ReadString(13210),
				Descriptors.StringTable.ReadString(12084),
				Descriptors.StringTable.ReadString(13213),
				Descriptors.StringTable.ReadString(13218),
				Descriptors.StringTable.ReadString(13223),
				Descriptors.StringTable.ReadString(13228),
				Descriptors.StringTable.ReadString(13233),
				Descriptors.StringTable.ReadString(13238),
				Descriptors.StringTable.ReadString(13243),
				Descriptors.StringTable.ReadString(13248),
				Descriptors.StringTable.ReadString(13253),
				Descriptors.StringTable.ReadString(12089),
				Descriptors.StringTable.ReadString(13258),
				Descriptors.StringTable.ReadString(13263),
				Descriptors.StringTable.ReadString(13268),
				Descriptors.StringTable.ReadString(13273)});
			m_comboBoxFontSize.Location = new Point(484, 20);
			m_comboBoxFontSize.Margin = new Padding(4);
			m_comboBoxFontSize.Name = Descriptors.StringTable.ReadString(13278);
			m_comboBoxFontSize.Size = new Size(163, 24);
			m_comboBoxFontSize.TabIndex = 3;
			m_comboBoxFontSize.SelectedIndexChanged += new EventHandler(OnFontSizeSelectedIndexChanged);
			m_comboBoxFontSize.TextUpdate += new EventHandler(OnFontSizeTextUpdate);
			//
			// m_labelBackColor
			//
			m_labelBackColor.AutoSize = true;
			m_labelBackColor.Location = new Point(4, 59);
			m_labelBackColor.Margin = new Padding(4, 0, 4, 0);
			m_labelBackColor.Name = Descriptors.StringTable.ReadString(13297);
			m_labelBackColor.Size = new Size(83, 16);
			m_labelBackColor.TabIndex = 4;
			m_labelBackColor.Text = Descriptors.StringTable.ReadString(13328);
			//
			// m_comboBoxBackColor
			//
			m_comboBoxBackColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_comboBoxBackColor.DrawMode = DrawMode.OwnerDrawFixed;
			m_comboBoxBackColor.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboBoxBackColor.FormattingEnabled = true;
			m_comboBoxBackColor.Location = new Point(4, 79);
			m_comboBoxBackColor.Margin = new Padding(4);
			m_comboBoxBackColor.Name = Descriptors.StringTable.ReadString(13351);
			m_comboBoxBackColor.Size = new Size(141, 23);
			m_comboBoxBackColor.TabIndex = 5;
			m_comboBoxBackColor.DrawItem += new DrawItemEventHandler(OnComboBoxDrawItem);
			m_comboBoxBackColor.SelectedIndexChanged += new EventHandler(OnBackColorSelectedIndexChanged);
			//
			// m_labelSyntaxElements
			//
			m_labelSyntaxElements.AutoSize = true;
			m_labelSyntaxElements.Location = new Point(4, 118);
			m_labelSyntaxElements.Margin = new Padding(4, 0, 4, 0);
			m_labelSyntaxElements.Name = Descriptors.StringTable.ReadString(13382);
			m_labelSyntaxElements.Size = new Size(91, 16);
			m_labelSyntaxElements.TabIndex = 7;
			m_labelSyntaxElements.Text = Descriptors.StringTable.ReadString(13417);
			//
			// _listBoxSyntaxElements
			//
			_listBoxSyntaxElements.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_listBoxSyntaxElements.FormattingEnabled = true;
			_listBoxSyntaxElements.IntegralHeight = false;
			_listBoxSyntaxElements.ItemHeight = 16;
			_listBoxSyntaxElements.Location = new Point(4, 138);
			_listBoxSyntaxElements.Margin = new Padding(4);
			_listBoxSyntaxElements.Name = Descriptors.StringTable.ReadString(13446);
			_listBoxSyntaxElements.Size = new Size(471, 227);
			_listBoxSyntaxElements.TabIndex = 8;
			_listBoxSyntaxElements.SelectedIndexChanged += new EventHandler(OnSyntaxElementsSelectedIndexChanged);
			//
			// m_labelForeColor
			//
			m_labelForeColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_labelForeColor.AutoSize = true;
			m_labelForeColor.Location = new Point(480, 118);
			m_labelForeColor.Margin = new Padding(4, 0, 4, 0);
			m_labelForeColor.Name = Descriptors.StringTable.ReadString(13477);
			m_labelForeColor.Size = new Size(80, 16);
			m_labelForeColor.TabIndex = 9;
			m_labelForeColor.Text = Descriptors.StringTable.ReadString(13508);
			//
			// m_comboBoxForeColor
			//
			m_comboBoxForeColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_comboBoxForeColor.DrawMode = DrawMode.OwnerDrawFixed;
			m_comboBoxForeColor.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboBoxForeColor.FormattingEnabled = true;
			m_comboBoxForeColor.Location = new Point(484, 138);
			m_comboBoxForeColor.Margin = new Padding(4);
			m_comboBoxForeColor.Name = Descriptors.StringTable.ReadString(13531);
			m_comboBoxForeColor.Size = new Size(141, 23);
			m_comboBoxForeColor.TabIndex = 10;
			m_comboBoxForeColor.DrawItem += new DrawItemEventHandler(OnComboBoxDrawItem);
			m_comboBoxForeColor.SelectedIndexChanged += new EventHandler(OnForeColorSelectedIndexChanged);
			//
			// m_checkBoxBold
			//
			m_checkBoxBold.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_checkBoxBold.AutoSize = true;
			m_checkBoxBold.Location = new Point(490, 171);
			m_checkBoxBold.Margin = new Padding(4);
			m_checkBoxBold.Name = Descriptors.StringTable.ReadString(13562);
			m_checkBoxBold.Size = new Size(57, 20);
			m_checkBoxBold.TabIndex = 12;
			m_checkBoxBold.Text = Descriptors.StringTable.ReadString(13581);
			m_checkBoxBold.UseVisualStyleBackColor = true;
			m_checkBoxBold.CheckedChanged += new EventHandler(OnBoldCheckedChanged);
			//
			// m_checkBoxItalic
			//
			m_checkBoxItalic.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_checkBoxItalic.AutoSize = true;
			m_checkBoxItalic.Location = new Point(492, 199);
			m_checkBoxItalic.Margin = new Padding(4);
			m_checkBoxItalic.Name = Descriptors.StringTable.ReadString(13592);
			m_checkBoxItalic.Size = new Size(56, 20);
			m_checkBoxItalic.TabIndex = 13;
			m_checkBoxItalic.Text = Descriptors.StringTable.ReadString(13615);
			m_checkBoxItalic.UseVisualStyleBackColor = true;
			m_checkBoxItalic.CheckedChanged += new EventHandler(OnItalicCheckedChanged);
			//
			// m_labelPreview
			//
			m_labelPreview.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_labelPreview.AutoSize = true;
			m_labelPreview.Location = new Point(480, 238);
			m_labelPreview.Margin = new Padding(4, 0, 4, 0);
			m_labelPreview.Name = Descriptors.StringTable.ReadString(13630);
			m_labelPreview.Size = new Size(57, 16);
			m_labelPreview.TabIndex = 14;
			m_labelPreview.Text = Descriptors.StringTable.ReadString(13653);
			//
			// m_buttonBackColorCustom
			//
			m_buttonBackColorCustom.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_buttonBackColorCustom.Location = new Point(153, 76);
			m_buttonBackColorCustom.Margin = new Padding(4);
			m_buttonBackColorCustom.Name = Descriptors.StringTable.ReadString(13668);
			m_buttonBackColorCustom.Size = new Size(81, 31);
			m_buttonBackColorCustom.TabIndex = 6;
			m_buttonBackColorCustom.Text = Descriptors.StringTable.ReadString(13713);
			m_buttonBackColorCustom.UseVisualStyleBackColor = true;
			m_buttonBackColorCustom.Click += new EventHandler(OnBackColorAddCustomClick);
			//
			// m_buttonForeColorCustom
			//
			m_buttonForeColorCustom.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_buttonForeColorCustom.Location = new Point(635, 135);
			m_buttonForeColorCustom.Margin = new Padding(4);
			m_buttonForeColorCustom.Name = Descriptors.StringTable.ReadString(13734);
			m_buttonForeColorCustom.Size = new Size(81, 31);
			m_buttonForeColorCustom.TabIndex = 11;
			m_buttonForeColorCustom.Text = Descriptors.StringTable.ReadString(13779);
			m_buttonForeColorCustom.UseVisualStyleBackColor = true;
			m_buttonForeColorCustom.Click += new EventHandler(OnForeColorAddCustomClick);
			//
			// m_preview
			//
			m_preview.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_preview.Location = new Point(484, 257);
			m_preview.Margin = new Padding(4);
			m_preview.Name = Descriptors.StringTable.ReadString(13800);
			m_preview.Size = new Size(232, 73);
			m_preview.TabIndex = 15;
			m_preview.Text = Descriptors.StringTable.ReadString(13827);
			//
			// m_buttonSelectionColorCustom
			//
			m_buttonSelectionColorCustom.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_buttonSelectionColorCustom.Location = new Point(394, 76);
			m_buttonSelectionColorCustom.Margin = new Padding(4);
			m_buttonSelectionColorCustom.Name = Descriptors.StringTable.ReadString(13850);
			m_buttonSelectionColorCustom.Size = new Size(81, 31);
			m_buttonSelectionColorCustom.TabIndex = 18;
			m_buttonSelectionColorCustom.Text = Descriptors.StringTable.ReadString(13713);
			m_buttonSelectionColorCustom.UseVisualStyleBackColor = true;
			m_buttonSelectionColorCustom.Click += new EventHandler(OnSelectionColorAddCustomClick);
			//
			// m_comboBoxSelectionColor
			//
			m_comboBoxSelectionColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_comboBoxSelectionColor.DrawMode = DrawMode.OwnerDrawFixed;
			m_comboBoxSelectionColor.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboBoxSelectionColor.FormattingEnabled = true;
			m_comboBoxSelectionColor.Location = new Point(245, 79);
			m_comboBoxSelectionColor.Margin = new Padding(4);
			m_comboBoxSelectionColor.Name = Descriptors.StringTable.ReadString(13893);
			m_comboBoxSelectionColor.Size = new Size(141, 23);
			m_comboBoxSelectionColor.TabIndex = 17;
			m_comboBoxSelectionColor.DrawItem += new DrawItemEventHandler(OnComboBoxDrawItem);
			//
			// m_labelSelectionColor
			//
			m_labelSelectionColor.AutoSize = true;
			m_labelSelectionColor.Location = new Point(245, 59);
			m_labelSelectionColor.Margin = new Padding(4, 0, 4, 0);
			m_labelSelectionColor.Name = Descriptors.StringTable.ReadString(13922);
			m_labelSelectionColor.Size = new Size(66, 16);
			m_labelSelectionColor.TabIndex = 16;
			m_labelSelectionColor.Text = Descriptors.StringTable.ReadString(13951);
			//
			// m_buttonSelectionChildColorCustom
			//
			m_buttonSelectionChildColorCustom.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_buttonSelectionChildColorCustom.Location = new Point(635, 76);
			m_buttonSelectionChildColorCustom.Margin = new Padding(4);
			m_buttonSelectionChildColorCustom.Name = Descriptors.StringTable.ReadString(13972);
			m_buttonSelectionChildColorCustom.Size = new Size(81, 31);
			m_buttonSelectionChildColorCustom.TabIndex = 21;
			m_buttonSelectionChildColorCustom.Text = Descriptors.StringTable.ReadString(13713);
			m_buttonSelectionChildColorCustom.UseVisualStyleBackColor = true;
			m_buttonSelectionChildColorCustom.Click += new EventHandler(OnSelectionChildColorAddCustomClick);
			//
			// m_comboBoxSelectionChildColor
			//
			m_comboBoxSelectionChildColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_comboBoxSelectionChildColor.DrawMode = DrawMode.OwnerDrawFixed;
			m_comboBoxSelectionChildColor.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboBoxSelectionChildColor.FormattingEnabled = true;
			m_comboBoxSelectionChildColor.Location = new Point(486, 79);
			m_comboBoxSelectionChildColor.Margin = new Padding(4);
			m_comboBoxSelectionChildColor.Name = Descriptors.StringTable.ReadString(14025);
			m_comboBoxSelectionChildColor.Size = new Size(141, 23);
			m_comboBoxSelectionChildColor.TabIndex = 20;
			m_comboBoxSelectionChildColor.DrawItem += new DrawItemEventHandler(OnComboBoxDrawItem);
			//
			// m_labelSelectionChildColor
			//
			m_labelSelectionChildColor.AutoSize = true;
			m_labelSelectionChildColor.Location = new Point(486, 59);
			m_labelSelectionChildColor.Margin = new Padding(4, 0, 4, 0);
			m_labelSelectionChildColor.Name = Descriptors.StringTable.ReadString(14064);
			m_labelSelectionChildColor.Size = new Size(97, 16);
			m_labelSelectionChildColor.TabIndex = 19;
			m_labelSelectionChildColor.Text = Descriptors.StringTable.ReadString(14103);
			//
			// OptionsFontsColorsTemplate
			//
			this.AutoScaleDimensions = new SizeF(8f, 16f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(m_buttonSelectionChildColorCustom);
			this.Controls.Add(m_comboBoxSelectionChildColor);
			this.Controls.Add(m_labelSelectionChildColor);
			this.Controls.Add(m_buttonSelectionColorCustom);
			this.Controls.Add(m_comboBoxSelectionColor);
			this.Controls.Add(m_labelSelectionColor);
			this.Controls.Add(m_buttonForeColorCustom);
			this.Controls.Add(m_buttonBackColorCustom);
			this.Controls.Add(m_preview);
			this.Controls.Add(m_checkBoxItalic);
			this.Controls.Add(m_checkBoxBold);
			this.Controls.Add(_listBoxSyntaxElements);
			this.Controls.Add(m_comboBoxFontSize);
			this.Controls.Add(m_comboBoxForeColor);
			this.Controls.Add(m_comboBoxBackColor);
			this.Controls.Add(m_comboBoxFonts);
			this.Controls.Add(m_labelPreview);
			this.Controls.Add(m_labelForeColor);
			this.Controls.Add(m_labelSyntaxElements);
			this.Controls.Add(m_labelBackColor);
			this.Controls.Add(m_labelFontSize);
			this.Controls.Add(m_labelFont);
			this.Margin = new Padding(4);
			this.Name = Descriptors.StringTable.ReadString(14136);
			this.Size = new Size(720, 369);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Owner-draw handler shared by the four color boxes: a 20-pixel swatch outlined in black,
		/// followed by the color's label.
		/// </summary>
		private void OnComboBoxDrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			// Index -1 is passed when the box draws with no item (for example, an empty edit
			// area); only the background is painted then.
			if (e.Index == -1)
				return;

			ComboBox cbColor = (ComboBox)sender;
			Color color = (Color)cbColor.Items[e.Index];
			string colorName = string.Empty;
			// ToArgb is 0 for the Color.Empty entry, while the other initial entries are opaque
			// (alpha 255) and so non-zero; named colors show their own Name, and any other color
			// shows one shared string.
			if (color.ToArgb() == 0)
				colorName = Descriptors.StringTable.ReadString(12821);
			else if (color.IsNamedColor)
				colorName = color.Name;
			else
				colorName = Descriptors.StringTable.ReadString(12840);

			// The swatch is inset 2 pixels; with an item height of 17, for example, it is 20 by 13
			// pixels at (Left+2, Top+2).
			Rectangle rect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 20, e.Bounds.Height - 4);

			using (SolidBrush brush = new SolidBrush(color))
				e.Graphics.FillRectangle(brush, rect);

			e.Graphics.DrawRectangle(Pens.Black, rect);
			// Matches the text color to the selection highlight so the label stays readable on the
			// highlighted row.
			Brush textBrush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ?
				SystemBrushes.HighlightText : SystemBrushes.WindowText;
			// Text starts at Left + 20 + 4, just past the swatch, and is centered vertically by
			// subtracting half the font height from the row's middle.
			e.Graphics.DrawString(colorName, cbColor.Font, textBrush,
				e.Bounds.Left + rect.Width + 4,
				e.Bounds.Top + e.Bounds.Height/2 - cbColor.Font.GetHeight(e.Graphics)/2);
		}


		/// <summary>
		/// Rebuilds the preview from the current control values; each part is only applied when its
		/// source is usable, so a partial state leaves the other parts as they were.
		/// </summary>
		private void SetTextFontRelated()
		{
			if (m_comboBoxFonts.SelectedItem != null)
			{
				int fontSize;
				// Text typed into the size box is checked here; a non-number, or a value below 1
				// such as "0", leaves the preview font unchanged rather than failing.
				if (int.TryParse(m_comboBoxFontSize.Text, out fontSize) &&
					fontSize >= 1)
				{
					FontStyle style = FontStyle.Regular;
					if (m_checkBoxBold.Checked)
						style |= FontStyle.Bold;
					if (m_checkBoxItalic.Checked)
						style |= FontStyle.Italic;
					m_preview.Font = new Font(m_comboBoxFonts.SelectedItem as string,
						fontSize, style);
				}
			}

			// A Color.Empty selection (ARGB 0) stands for "no color" and is shown with the system
			// window colors instead.
			if (m_comboBoxBackColor.SelectedItem != null)
			{
				Color backColor = (Color)m_comboBoxBackColor.SelectedItem;
				if (backColor.ToArgb() == 0)
					m_preview.BackColor = SystemColors.Window;
				else
					m_preview.BackColor = (Color)m_comboBoxBackColor.SelectedItem;
			}

			if (m_comboBoxForeColor.SelectedItem != null)
			{
				Color foreColor = (Color)m_comboBoxForeColor.SelectedItem;
				if (foreColor.ToArgb() == 0)
					m_preview.ForeColor = SystemColors.WindowText;
				else
					m_preview.ForeColor = (Color)m_comboBoxForeColor.SelectedItem;
			}

			// Forces a repaint so that a change to the font or colors shows at once.
			m_preview.Invalidate();
		}

		private void OnFontComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			SetTextFontRelated();
		}

		private void OnBoldCheckedChanged(object sender, EventArgs e)
		{
			// Skips the write-back when UpdateColorLists is setting the checkbox from the scheme.
			if (m_ignoreItemCheck)
				return;

			SetTextFontRelated();
			// Writes the checkbox state into the Bold property of whichever element's text matches
			// the selection; text matching no entry changes nothing.
			string selectedElement = _listBoxSyntaxElements.SelectedItem as string;
			if (selectedElement != null) {
				if (selectedElement == Descriptors.StringTable.ReadString(12853))
					m_colorScheme.BraceFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12864))
					m_colorScheme.NameFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(3618))
					m_colorScheme.TextFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12889))
					m_colorScheme.AttributeNameFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12918))
					m_colorScheme.AttributeValueFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12980))
					m_colorScheme.AttributeEqualFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12949))
					m_colorScheme.AttributeQuoteFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13021))
					m_colorScheme.ProcessingInstructionValueFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(3627))
					m_colorScheme.CommentFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13078))
					m_colorScheme.CDataNameFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13099))
					m_colorScheme.CDataValueFontBold = BoolFromCheckState(m_checkBoxBold.CheckState);
			}
		}

		/// <summary>
		/// Same flow as OnBoldCheckedChanged, but for the italic flag.
		/// </summary>
		private void OnItalicCheckedChanged(object sender, EventArgs e)
		{
			if (m_ignoreItemCheck)
				return;

			SetTextFontRelated();
			string selectedElement = _listBoxSyntaxElements.SelectedItem as string;
			if (selectedElement != null) {
				if (selectedElement == Descriptors.StringTable.ReadString(12853))
					m_colorScheme.BraceFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12864))
					m_colorScheme.NameFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(3618))
					m_colorScheme.TextFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12889))
					m_colorScheme.AttributeNameFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12918))
					m_colorScheme.AttributeValueFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12980))
					m_colorScheme.AttributeEqualFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(12949))
					m_colorScheme.AttributeQuoteFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13021))
					m_colorScheme.ProcessingInstructionValueFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(3627))
					m_colorScheme.CommentFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13078))
					m_colorScheme.CDataNameFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
				else if (selectedElement == Descriptors.StringTable.ReadString(13099))
					m_colorScheme.CDataValueFontItalic = BoolFromCheckState(m_checkBoxItalic.CheckState);
			}
		}

		/// <summary>
		/// Selecting a size from the list and typing one both refresh the preview; the parse in
		/// SetTextFontRelated filters out invalid text.
		/// </summary>
		private void OnFontSizeSelectedIndexChanged(object sender, EventArgs e)
		{
			SetTextFontRelated();
		}

		private void OnFontSizeTextUpdate(object sender, EventArgs e)
		{
			SetTextFontRelated();
		}

		private void OnSyntaxElementsSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateColorLists();
		}

		/// <summary>
		/// Loads the selected element's fore color and style flags from the scheme into the
		/// controls, then refreshes the preview.
		/// </summary>
		private void UpdateColorLists()
		{
			if (m_colorScheme == null)
				return;

			// Must be set before the checkbox and combo assignments below, since each of those
			// fires a handler that would otherwise write into the scheme.
			m_ignoreItemCheck = true;

			string selectedElement = _listBoxSyntaxElements.SelectedItem as string;
			if (selectedElement != null)
			{
				if (selectedElement == Descriptors.StringTable.ReadString(12853)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.BraceColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.BraceFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.BraceFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(12864)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.NameColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.NameFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.NameFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(3618)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.TextColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.TextFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.TextFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(12889)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.AttributeNameColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.AttributeNameFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.AttributeNameFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(12918)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.AttributeValueColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.AttributeValueFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.AttributeValueFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(12980)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.AttributeEqualColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.AttributeEqualFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.AttributeEqualFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(12949)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.AttributeQuoteColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.AttributeQuoteFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.AttributeQuoteFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(13021)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.ProcessingInstructionValueColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.ProcessingInstructionValueFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.ProcessingInstructionValueFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(3627)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.CommentColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.CommentFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.CommentFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(13078)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.CDataNameColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.CDataNameFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.CDataNameFontItalic);
				}
				else if (selectedElement == Descriptors.StringTable.ReadString(13099)) {
					SetColorInList(m_comboBoxForeColor, m_colorScheme.CDataValueColor);
					m_checkBoxBold.CheckState = CheckStateFromBool(m_colorScheme.CDataValueFontBold);
					m_checkBoxItalic.CheckState = CheckStateFromBool(m_colorScheme.CDataValueFontItalic);
				}
			}

			// Cleared before the preview refresh so that later user edits are written back again.
			m_ignoreItemCheck = false;

			// Runs after the flag is cleared so the preview reflects the loaded element's color
			// and style.
			SetTextFontRelated();
		}

		/// <summary>
		/// Select the specified color in the combo box.
		/// </summary>
		/// <param name="comboBox">Combo box to manipulate.</param>
		/// <param name="color">Color to select.</param>
		private void SetColorInList(ComboBox comboBox, Color? color)
		{
			// Null maps to index 0, the Color.Empty entry, which GetColorFromList turns back into
			// null.
			if (!color.HasValue)
				comboBox.SelectedIndex = 0;
			else
			{
				// Color equality also compares the named state, so FromArgb(255, 0, 0) does not
				// match Color.Red; any value not found replaces the last (custom) slot, e.g. index
				// 17, dropping the custom color held there.
				if(!comboBox.Items.Contains(color)){
					int lastColor = comboBox.Items.Count - 1;
					comboBox.Items[lastColor] = color;
				}

				// A Color? with a value boxes as a plain Color, so this selects the list entry
				// equal to it.
				comboBox.SelectedItem = color;				
			}
		}

		/// <summary>
		/// Index 0 means "no color" and maps to null; any other index returns that entry's color,
		/// including the custom slot.
		/// </summary>
		private Color? GetColorFromList(ComboBox comboBox)
		{
			if (comboBox.SelectedIndex == 0)
				return null;
			else
				return (Color)comboBox.SelectedItem;
		}

		/// <summary>
		/// Convert (nullable) bool object to a checkState.
		/// </summary>
		/// <param name="value">Object to convert</param>
		/// <returns>A check state value.</returns>
		private CheckState CheckStateFromBool(bool? value)
		{
			// Null -> Unchecked
			if (!value.HasValue)
				return CheckState.Unchecked;

			// False -> Unchecked
			if (value == false)
				return CheckState.Unchecked;
			else
				return CheckState.Checked;
		}

		/// <summary>
		/// Convert CheckState value to (nullable) bool.
		/// </summary>
		/// <param name="check">Check state to convert.</param>
		/// <returns></returns>
		private bool? BoolFromCheckState(CheckState check)
		{
			// Indeterminate maps to null; any other state maps to whether it is Checked. Together
			// with CheckStateFromBool, null and false both become Unchecked, so null does not
			// survive the trip through a checkbox.
			if (check == CheckState.Indeterminate)
				return null;
			else
				return check == CheckState.Checked;
		}

		/// <summary>
		/// Back color belongs to the whole view, not to one element, so only the preview is updated
		/// here.
		/// </summary>
		private void OnBackColorSelectedIndexChanged(object sender, EventArgs e)
		{
			SetTextFontRelated();
		}

		private void OnForeColorSelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the write-back when UpdateColorLists is selecting the element's stored color.
			if (m_ignoreItemCheck)
				return;

			SetTextFontRelated();
			// Stores the chosen color, or null for the first entry, in the matching element's
			// Color property.
			string selectedElement = _listBoxSyntaxElements.SelectedItem as string;
			if (selectedElement != null) {
				if (selectedElement == Descriptors.StringTable.ReadString(12853))
					m_colorScheme.BraceColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(12864))
					m_colorScheme.NameColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(3618))
					m_colorScheme.TextColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(12889))
					m_colorScheme.AttributeNameColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(12918))
					m_colorScheme.AttributeValueColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(12980))
					m_colorScheme.AttributeEqualColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(12949))
					m_colorScheme.AttributeQuoteColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(13021))
					m_colorScheme.ProcessingInstructionValueColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(3627))
					m_colorScheme.CommentColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(13078))
					m_colorScheme.CDataNameColor = GetColorFromList(m_comboBoxForeColor);
				else if (selectedElement == Descriptors.StringTable.ReadString(13099))
					m_colorScheme.CDataValueColor = GetColorFromList(m_comboBoxForeColor);
			}
		}

		/// <summary>
		/// Lets the user pick any color for the back color box and puts it in the box's last slot.
		/// </summary>
		private void OnBackColorAddCustomClick(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			// Reads the current custom slot so the dialog's first custom swatch shows it.
			Color customColor = (Color)(m_comboBoxBackColor.Items[m_comboBoxBackColor.Items.Count - 1]);
			int[] custColors = cd.CustomColors;
			// ColorDialog custom colors are Win32 COLORREF values laid out as 0x00BBGGRR; R=10,
			// G=20, B=30 gives (30<<16)|(20<<8)|10 = 1971210.
			custColors[0] = (customColor.B << 16) | (customColor.G << 8) | customColor.R;
			cd.CustomColors = custColors;
			// Starts the dialog on the currently selected back color.
			cd.Color = (Color)m_comboBoxBackColor.SelectedItem;
			if (cd.ShowDialog(this) == DialogResult.OK)
			{
				// Cancelling changes nothing; on OK the single custom slot is overwritten and
				// selected, so only one custom color per box is kept.
				m_comboBoxBackColor.Items[m_comboBoxBackColor.Items.Count - 1] = cd.Color;
				m_comboBoxBackColor.SelectedIndex = m_comboBoxBackColor.Items.Count-1;
			}
		}

		/// <summary>
		/// Same steps as OnBackColorAddCustomClick, applied to the selection color box.
		/// </summary>
		private void OnSelectionColorAddCustomClick(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			Color customColor = (Color)(m_comboBoxSelectionColor.Items[m_comboBoxSelectionColor.Items.Count - 1]);
			int[] custColors = cd.CustomColors;
			custColors[0] = (customColor.B << 16) | (customColor.G << 8) | customColor.R;
			cd.CustomColors = custColors;
			cd.Color = (Color)m_comboBoxSelectionColor.SelectedItem;
			if (cd.ShowDialog(this) == DialogResult.OK)
			{
				m_comboBoxSelectionColor.Items[m_comboBoxSelectionColor.Items.Count - 1] = cd.Color;
				m_comboBoxSelectionColor.SelectedIndex = m_comboBoxSelectionColor.Items.Count-1;
			}
		}

		/// <summary>
		/// Same steps as OnBackColorAddCustomClick, applied to the selection child color box.
		/// </summary>
		private void OnSelectionChildColorAddCustomClick(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			Color customColor = (Color)(m_comboBoxSelectionChildColor.Items[m_comboBoxSelectionChildColor.Items.Count - 1]);
			int[] custColors = cd.CustomColors;
			custColors[0] = (customColor.B << 16) | (customColor.G << 8) | customColor.R;
			cd.CustomColors = custColors;
			cd.Color = (Color)m_comboBoxSelectionChildColor.SelectedItem;
			if (cd.ShowDialog(this) == DialogResult.OK)
			{
				m_comboBoxSelectionChildColor.Items[m_comboBoxSelectionChildColor.Items.Count - 1] = cd.Color;
				m_comboBoxSelectionChildColor.SelectedIndex = m_comboBoxSelectionChildColor.Items.Count-1;
			}
		}

		private void OnForeColorAddCustomClick(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			Color customColor = (Color)(m_comboBoxForeColor.Items[m_comboBoxForeColor.Items.Count - 1]);
			int[] custColors = cd.CustomColors;
			custColors[0] = (customColor.B << 16) | (customColor.G << 8) | customColor.R;
			cd.CustomColors = custColors;
			// Starts the dialog on the custom slot's color rather than on the current selection.
			cd.Color = customColor;
			if (cd.ShowDialog(this) == DialogResult.OK)
			{
				// Selecting the slot fires OnForeColorSelectedIndexChanged, which stores the new
				// color on the selected element.
				m_comboBoxForeColor.Items[m_comboBoxForeColor.Items.Count - 1] = cd.Color;
				m_comboBoxForeColor.SelectedIndex = m_comboBoxForeColor.Items.Count-1;
			}
		}

        /// <summary>
        /// Gets or sets the displayed font name.
        /// Example: "Courier New"
        /// </summary>
        public string FontName
        {
            get
            {
				// Returns the box text, which is empty when no family has been selected.
				return m_comboBoxFonts.Text;
            }

            set
            {
				// Picks the first family whose name matches case-insensitively in the current
				// culture; with no match the previous selection stays.
				foreach (string item in m_comboBoxFonts.Items)
				{
					// compare ignoring case
					if (String.Compare(item, value, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						m_comboBoxFonts.SelectedItem = item;
						return;
					}
				}
            }
        }

        /// <summary>
        /// Gets or sets the displayed font size.
        /// </summary>
        public int FontSize
        {           
            // Example: 10, 11, 12 ..
            get
            {
				int result;
				// "12" returns 12; empty text, "abc" or "0" fall through to the default of 10.
				if (int.TryParse(m_comboBoxFontSize.Text, out result))
				{
					if (result >= 1)
						return result;
				}

                return 10;
            }

            set
            {
				// Values below 1 are ignored and the box text is kept.
				if (value >= 1)
					m_comboBoxFontSize.Text = value.ToString();
            }
        }
        /// <summary>
        /// Gets or sets the text background color.
        /// </summary>
        public Color? BackgroundColor
        {
			get
			{
                // Returns the selected Color boxed as a nullable; the first entry yields
                // Color.Empty.
                return (Color)m_comboBoxBackColor.SelectedItem;
			}
			
			set
			{
                // Null selects the first entry; a color not in the list takes the custom slot.
                SetColorInList(m_comboBoxBackColor, value);
			}
        }

        /// <summary>
        /// Gets or sets the selection text background color.
        /// </summary>
        public Color? SelectionColor
        {
			// Same as BackgroundColor, but for the selection color box.
			get
			{
                return (Color)m_comboBoxSelectionColor.SelectedItem;
            }

			set
			{
                SetColorInList(m_comboBoxSelectionColor, value);
			}
        }

        /// <summary>
        /// Gets or sets the selection child color.
        /// </summary>
        public Color? SelectionChildColor
        {
			// Same as BackgroundColor, but for the selection child color box.
			get
			{
				return (Color)m_comboBoxSelectionChildColor.SelectedItem;
			}

			set
			{
                SetColorInList(m_comboBoxSelectionChildColor, value);
			}
        }

		/// <summary>
		/// Gets and Sets the color scheme.
		/// </summary>
		public ColorScheme ColorScheme
		{
			get
			{
				return m_colorScheme;
			}

			set
			{
				// Must be stored before UpdateColorLists runs, since that method reads the field
				// and returns early while it is null.
				m_colorScheme = value;
				UpdateColorLists();
			}
		}
	}
}
