namespace MindFusion.WinForms.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using MindFusion.Drawing;
	using Descriptors;

	/// <summary>
	/// Provides a Windows button control.
	/// </summary>
	[DefaultEvent("Click")]
	public class Button : Control
	{
		/// <summary>
		/// Occurs when the Button needs to be custom painted.
		/// </summary>
		public event EventHandler<ButtonDrawEventArgs> Draw;

		/// <summary>
		/// Occurs when left mouse button is pushed down on the Button.
		/// </summary>
		public event System.EventHandler Down;

		/// <summary>
		/// Initializes a new instance of the Button class.
		/// </summary>
		public Button()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.UserPaint, true);

			state = ButtonStates.None;

			borderColor = Color.FromArgb(124, 124, 148);
			borderColorOver = Color.FromArgb(124, 124, 148);
			borderColorDown = Color.FromArgb(124, 124, 148);

			fillBrush = new LinearGradientBrush(
				Color.FromArgb(241, 242, 249), Color.FromArgb(155, 153, 183), 90);
			fillBrushOver = new LinearGradientBrush(
				Color.FromArgb(255, 243, 201), Color.FromArgb(255, 210, 150), 90);
			fillBrushDown = new LinearGradientBrush(
				Color.FromArgb(254, 141, 75), Color.FromArgb(255, 198, 130), 90);

			borderDisabledColor = Color.FromArgb(165, 165, 165);
			fillBrushDisabled = new MindFusion.Drawing.SolidBrush(Color.FromArgb(204, 204, 204));

			textAlignment = ContentAlignment.MiddleCenter;

			image = null;
			imageAlign = ContentAlignment.MiddleCenter;

			customDraw = CustomDraw.None;

			focusRectShown = true;
			focusPadding = 3;

			focusOnClick = true;

			// Timer ticks on the UI thread, so OnAutoTick and the input handlers never run at the
			// same time.
			auto = new Timer();
			auto.Enabled = false;
			auto.Interval = 50;
			auto.Tick += new System.EventHandler(OnAutoTick);
		}

		/// <inheritdoc />
		protected override void OnDoubleClick(EventArgs e)
		{
			// A double-click is reported as a second click so two fast presses act as two presses
			// instead of one.
			OnClick(e);

			base.OnDoubleClick(e);
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Stopping the timer before disposing it means no Tick can be raised after the control
			// is gone.
			base.Dispose(disposing);
			if (disposing && auto != null)
			{
				auto.Enabled = false;
				auto.Dispose();
				auto = null;
			}
		}

		/// <inheritdoc />
		protected override void OnPaint(PaintEventArgs e)
		{
			// Full custom draw hands the whole client area to the Draw handler and skips every
			// built-in step, including the focus rectangle and base.OnPaint.
			if (customDraw == CustomDraw.Full)
			{
				OnDraw(new ButtonDrawEventArgs(
					state, e.Graphics, ClientRectangle));
				return;
			}

			Rectangle rect = ClientRectangle;
			System.Drawing.Brush fill = null;
			Color border = borderColor;

			if (!Enabled)
			{
				// CreateGdiBrush builds a new GDI brush sized to the current rectangle on each
				// paint, so gradients stretch with the control. It is disposed straight after
				// filling.
				fill = fillBrushDisabled.CreateGdiBrush(rect);
				border = borderDisabledColor;
			}
			else
				if ((state & ButtonStates.Pushed) > 0 && (state & ButtonStates.Hovered) > 0)
				{
					fill = fillBrushDown.CreateGdiBrush(rect);
					border = borderColorDown;
				}
				else
					if ((state & ButtonStates.Hovered) > 0)
					{
						fill = fillBrushOver.CreateGdiBrush(rect);
						border = borderColorOver;
					}
					else
						if ((state & ButtonStates.Pushed) > 0)
						{
							fill = fillBrushOver.CreateGdiBrush(rect);
							border = borderColorOver;
						}
						else
						{
							fill = fillBrush.CreateGdiBrush(rect);
							border = borderColor;
						}

			e.Graphics.FillRectangle(fill, rect);
			fill.Dispose();

			// DrawRectangle with a zero-width pen covers Width+1 by Height+1 pixels, so shrinking
			// by one keeps the right and bottom border lines inside the control.
			rect.Width--;
			rect.Height--;

			System.Drawing.Pen pen = new System.Drawing.Pen(border, 0);
			e.Graphics.DrawRectangle(pen, rect);
			pen.Dispose();

			// Image and text are laid out in a 3-pixel inset from the border line. Example: a
			// 75x23 control gives an inner rectangle at (3,3) of size 68x16.
			rect = new Rectangle(
				rect.X + 3,
				rect.Y + 3,
				rect.Width - 6,
				rect.Height - 6);

			// The Extra1, Extra2 and Extra3 hooks run after the face, after the image and after
			// the text respectively. Handlers always get the full ClientRectangle, not the inset
			// rectangle.
			if (customDraw == CustomDraw.Extra1)
			{
				OnDraw(new ButtonDrawEventArgs(
					state, e.Graphics, ClientRectangle));
			}

			if (image != null)
			{
				ImagePainter.Draw(new GdiGraphics(e.Graphics), image, rect,
					ContentAlignmentToImageAlignment(imageAlign));
			}

			if (customDraw == CustomDraw.Extra2)
			{
				OnDraw(new ButtonDrawEventArgs(
					state, e.Graphics, ClientRectangle));
			}

			fill = new System.Drawing.SolidBrush(ForeColor);
			RectangleF textRect = new RectangleF(
				rect.X, rect.Y, rect.Width, rect.Height);

			StringFormat format = ContentAlignmentToStringFormat(textAlignment);
			e.Graphics.DrawString(Text, Font, fill, textRect, format);
			format.Dispose();
			fill.Dispose();

			if (customDraw == CustomDraw.Extra3)
			{
				OnDraw(new ButtonDrawEventArgs(
					state, e.Graphics, ClientRectangle));
			}

			if (Focused && focusRectShown)
			{
				FocusPainter.Draw(e.Graphics, ClientRectangle, focusPadding);
			}

			base.OnPaint(e);
		}

		/// <inheritdoc />
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
		}

		/// <inheritdoc />
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <inheritdoc />
		protected override void OnLostFocus(System.EventArgs e)
		{
			base.OnLostFocus(e);
			// Losing focus mid-press (for example another window activating) drops capture, the
			// pushed state and the repeat timer so the button does not stay drawn as pressed or
			// keep raising Down.
			Capture = false;
			state &= ~ButtonStates.Pushed;
			Invalidate();
			auto.Stop();
		}

		/// <inheritdoc />
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return and Space click at once on key press. They do not go through the pushed state
			// or raise Down.
			if (keyData == Keys.Return || keyData == Keys.Space)
			{
				OnClick(EventArgs.Empty);
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <inheritdoc />
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left)
			{
				// Capture makes sure the matching mouse-up reaches this control even if it is
				// released outside, so the pushed state and the timer are always cleared.
				Capture = true;
				state |= ButtonStates.Pushed;

				if (focusOnClick)
				{
					Focus();
				}

				Invalidate();
				// Down is raised once right away on press. The timer only adds repeats after this.
				OnDown(EventArgs.Empty);

				// Reset the initial delay on every press so a new hold always waits the full 5
				// ticks before repeating, even if an earlier hold stopped part-way through the
				// count.
				downTicks = 5;
				auto.Start();
			}
		}

		/// <inheritdoc />
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool contained, hovered;
			// Mouse capture keeps move events arriving after the pointer leaves the control, so
			// hover is tracked here as well as in OnMouseEnter/OnMouseLeave, which are not raised
			// while capture is held.
			contained = ClientRectangle.Contains(e.X, e.Y);
			hovered = (state & ButtonStates.Hovered) > 0;

			// Leaving the client area while still pressed pauses the repeat; coming back resumes
			// it. The downTicks count is not reset here, so after a return repeats carry on from
			// where the delay left off rather than starting a new delay.
			if (!contained && hovered)
			{
				state &= ~ButtonStates.Hovered;
				Invalidate();
				if ((state & ButtonStates.Pushed) > 0)
					auto.Stop();
			}
			else
				if (contained && !hovered)
				{
					state |= ButtonStates.Hovered;
					Invalidate();
					if ((state & ButtonStates.Pushed) > 0)
						auto.Start();
				}
		}

		/// <inheritdoc />
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == MouseButtons.Left)
			{
				Capture = false;
				state &= ~ButtonStates.Pushed;
				Invalidate();
				auto.Stop();
			}
		}

		/// <inheritdoc />
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
			state |= ButtonStates.Hovered;
			Invalidate();
		}

		/// <inheritdoc />
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);
			state &= ~ButtonStates.Hovered;
			Invalidate();
		}

		/// <inheritdoc cref="Draw" />
		protected virtual void OnDraw(ButtonDrawEventArgs e)
		{
			if (Draw != null)
				Draw(this, e);
		}

		/// <inheritdoc cref="Down" />
		protected virtual void OnDown(System.EventArgs e)
		{
			if (Down != null)
				Down(this, e);
		}

		/// <summary>
		/// Auto-repeat for Down while the left button is held. The first 5 ticks are swallowed as
		/// an initial delay, so with the 50 ms interval the first repeat fires about 300 ms after
		/// the press (6 ticks), then every 50 ms until release.
		/// </summary>
		private void OnAutoTick(object sender, EventArgs e)
		{
			if (downTicks > 0)
			{
				downTicks--;
				return;
			}
			OnDown(EventArgs.Empty);
		}

		/// <summary>
		/// Maps a ContentAlignment to horizontal and vertical flags. A missing flag means centred
		/// on that axis, so MiddleCenter maps to None, and TopLeft maps to Left|Top.
		/// </summary>
		private static MindFusion.Drawing.ImageAlignment ContentAlignmentToImageAlignment(ContentAlignment align)
		{
			MindFusion.Drawing.ImageAlignment converted = MindFusion.Drawing.ImageAlignment.None;
			if (align == ContentAlignment.BottomLeft ||
				align == ContentAlignment.MiddleLeft ||
					align == ContentAlignment.TopLeft)
				converted |= MindFusion.Drawing.ImageAlignment.Left;
			if (align == ContentAlignment.BottomRight ||
				align == ContentAlignment.MiddleRight ||
					align == ContentAlignment.TopRight)
				converted |= MindFusion.Drawing.ImageAlignment.Right;
			if (align == ContentAlignment.BottomCenter ||
				align == ContentAlignment.BottomLeft ||
					align == ContentAlignment.BottomRight)
				converted |= MindFusion.Drawing.ImageAlignment.Bottom;
			if (align == ContentAlignment.TopCenter ||
				align == ContentAlignment.TopLeft ||
					align == ContentAlignment.TopRight)
				converted |= MindFusion.Drawing.ImageAlignment.Top;

			return converted;
		}

		/// <summary>
		/// Both axes start centred and are overridden only for the left/right columns and the
		/// top/bottom rows. The caller owns the returned StringFormat and must dispose it.
		/// </summary>
		private static StringFormat ContentAlignmentToStringFormat(ContentAlignment contentAlign)
		{
			StringFormat strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Center;
			strFormat.LineAlignment = StringAlignment.Center;

			if (contentAlign == ContentAlignment.BottomLeft ||
				contentAlign == ContentAlignment.MiddleLeft ||
					contentAlign == ContentAlignment.TopLeft)
				strFormat.Alignment = StringAlignment.Near;
			if (contentAlign == ContentAlignment.BottomRight ||
				contentAlign == ContentAlignment.MiddleRight ||
					contentAlign == ContentAlignment.TopRight)
				strFormat.Alignment = StringAlignment.Far;
			if (contentAlign == ContentAlignment.BottomCenter ||
				contentAlign == ContentAlignment.BottomLeft ||
					contentAlign == ContentAlignment.BottomRight)
				strFormat.LineAlignment = StringAlignment.Far;
			if (contentAlign == ContentAlignment.TopCenter ||
				contentAlign == ContentAlignment.TopLeft ||
					contentAlign == ContentAlignment.TopRight)
				strFormat.LineAlignment = StringAlignment.Near;

			return strFormat;
		}

		#region Overrides to raise changes

		/// <summary>Gets or sets the font of the text displayed by the control.</summary>
		public override System.Drawing.Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				Invalidate();
			}
		}

		/// <summary>Gets or sets the foreground color of the control.</summary>
		public override System.Drawing.Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				Invalidate();
			}
		}

		/// <summary>Gets or sets the text associated with this control.</summary>
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets or sets the color used to paint the button border.
		/// </summary>
		[Category("Appearance")]
		[Description("The color used to paint the button border.")]
		[DefaultValue(typeof(Color), "124, 124, 148")]
		public Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				// Colors are compared by ARGB value, so a named color and an equal unnamed color
				// are treated as no change and do not cause a repaint.
				if (borderColor.ToArgb() == value.ToArgb())
					return;

				borderColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to paint the button border when
		/// the button is hovered.
		/// </summary>
		[Category("Appearance")]
		[Description("The color used to paint the button border when the button is hovered.")]
		[DefaultValue(typeof(Color), "124, 124, 148")]
		public Color BorderColorOver
		{
			get
			{
				return borderColorOver;
			}
			set
			{
				if (borderColorOver.ToArgb() == value.ToArgb())
					return;

				borderColorOver = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to paint the button border
		/// when the button is pressed.
		/// </summary>
		[Category("Appearance")]
		[Description("The color used to paint the button border when the button is pressed.")]
		[DefaultValue(typeof(Color), "124, 124, 148")]
		public Color BorderColorDown
		{
			get
			{
				return borderColorDown;
			}
			set
			{
				if (borderColorDown.ToArgb() == value.ToArgb())
					return;

				borderColorDown = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the brush used to fill the button when 
		/// it is in normal state.
		/// </summary>
		[Category("Appearance")]
		[Description("The brush used to fill the button when it is in normal state.")]
		public MindFusion.Drawing.Brush FillBrush
		{
			get
			{
				return fillBrush;
			}
			set
			{
				// Null is ignored, so the fill brushes are never null and OnPaint can call
				// CreateGdiBrush on them without a check.
				if (value == null)
					return;

				fillBrush = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the brush used to fill the button when
		/// it is being hovered.
		/// </summary>
		[Category("Appearance")]
		[Description("The brush used to fill the button when it is being hovered.")]
		public MindFusion.Drawing.Brush FillBrushOver
		{
			get
			{
				return fillBrushOver;
			}
			set
			{
				if (value == null)
					return;

				fillBrushOver = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the brush used to fill the button when
		/// it is being pressed.
		/// </summary>
		[Category("Appearance")]
		[Description("The brush used to fill the button when it is being pressed.")]
		public MindFusion.Drawing.Brush FillBrushDown
		{
			get
			{
				return fillBrushDown;
			}
			set
			{
				if (value == null)
					return;

				fillBrushDown = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to paint the border of disabled button.
		/// </summary>
		[Category("Appearance")]
		[Description("The color used to paint the border of disabled button.")]
		[DefaultValue(typeof(Color), "165, 165, 165")]
		public Color BorderColorDisabled
		{
			get
			{
				return borderDisabledColor;
			}
			set
			{
				if (borderDisabledColor.ToArgb() == value.ToArgb())
					return;

				borderDisabledColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the brush used to fill the button when
		/// it is disabled.
		/// </summary>
		[Category("Appearance")]
		[Description("The brush used to fill the button when it is disabled.")]
		public MindFusion.Drawing.Brush FillBrushDisabled
		{
			get
			{
				return fillBrushDisabled;
			}
			set
			{
				if (value == null)
					return;

				fillBrushDisabled = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the text on the button control.
		/// </summary>
		[Category("Appearance")]
		[Description("The alignment of the text on the button control.")]
		[DefaultValue(typeof(ContentAlignment), "MiddleCenter")]
		public ContentAlignment TextAlign
		{
			get
			{
				return textAlignment;
			}
			set
			{
				if (textAlignment == value)
					return;

				textAlignment = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the image that is displayed on a button control.
		/// </summary>
		[Category("Appearance")]
		[Description("The image that is displayed on a button control.")]
		[DefaultValue(null)]
		public Image Image
		{
			get
			{
				return image;
			}
			set
			{
				if (Image == value)
					return;

				image = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the image on the button control.
		/// </summary>
		[Category("Appearance")]
		[Description("The alignment of the image on the button control.")]
		[DefaultValue(typeof(ContentAlignment), "MiddleCenter")]
		public ContentAlignment ImageAlign
		{
			get
			{
				return imageAlign;
			}
			set
			{
				if (imageAlign == value)
					return;

				imageAlign = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the type of custom drawing for the button.
		/// </summary>
		[Category("Appearance")]
		[Description("The type of custom drawing for the button.")]
		[DefaultValue(typeof(CustomDraw), "None")]
		public CustomDraw CustomDraw
		{
			get
			{
				return customDraw;
			}
			set
			{
				if (customDraw == value)
					return;

				customDraw = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Determines whether a focus rectangle is drawn when the button 
		/// is focused.
		/// </summary>
		[Category("Appearance")]
		[Description("Indicates whether a focus rectangle should " +
			"be drawn when the control has the input focus.")]
		[DefaultValue(true)]
		public bool ShowFocus
		{
			get
			{
				return focusRectShown;
			}
			set
			{
				if (focusRectShown == value)
					return;

				focusRectShown = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the offset of the focus frame relative to the control border.
		/// </summary>
		[Category("Appearance")]
		[Description("The offset of the focus frame relative to the control border.")]
		[DefaultValue(3)]
		public int FocusPadding
		{
			get
			{
				return focusPadding;
			}
			set
			{
				// Negative padding is ignored and the previous value is kept.
				if (value < 0)
					return;

				if (focusPadding == value)
					return;

				focusPadding = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets whether the button will receive focus when clicked by the mouse.
		/// </summary>
		[Category("Behavior")]
		[Description("Indicates whether the button receives the input focus when clicked by the mouse.")]
		[DefaultValue(true)]
		public bool FocusOnClick
		{
			get
			{
				return focusOnClick;
			}
			set
			{
				if (focusOnClick == value)
					return;

				focusOnClick = value;
				Invalidate();
			}
		}

		#endregion

		#region Private members

		ButtonStates state;

		Color borderColor;
		Color borderColorOver;
		Color borderColorDown;

		MindFusion.Drawing.Brush fillBrush;
		MindFusion.Drawing.Brush fillBrushOver;
		MindFusion.Drawing.Brush fillBrushDown;

		Color borderDisabledColor;
		MindFusion.Drawing.Brush fillBrushDisabled;

		ContentAlignment textAlignment;

		Image image;
		ContentAlignment imageAlign;

		CustomDraw customDraw;

		bool focusRectShown;
		int focusPadding;

		bool focusOnClick;

		Timer auto;
		int downTicks;

		#endregion
	}
}
