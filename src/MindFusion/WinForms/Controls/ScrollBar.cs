namespace MindFusion.WinForms.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using MindFusion.Drawing;

	/// <summary>
	/// An owner-drawn scroll bar with two arrow buttons, a track and a thumb.
	/// </summary>
	public class ScrollBar : Control
	{
		/// <summary>
		/// Occurs when the Value changes.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Initializes a new instance of the ScrollBar class, vertical or horizontal.
		/// </summary>
		public ScrollBar(bool vertical)
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			// The bar never takes the focus, so the keys and the wheel stay with its owner.
			SetStyle(ControlStyles.Selectable, false);

			this.vertical = vertical;
			decrease = CreateButton();
			increase = CreateButton();
			Controls.Add(decrease);
			Controls.Add(increase);

			maximum = 100;
			largeChange = 10;
			thumbMargin = 0;

			backBrush = new MindFusion.Drawing.SolidBrush(Color.FromArgb(240, 240, 240));
			backBrushDark = new MindFusion.Drawing.SolidBrush(Color.FromArgb(220, 220, 220));
			backBrushDisabled = new MindFusion.Drawing.SolidBrush(Color.FromArgb(240, 240, 240));
			fillBrush = new MindFusion.Drawing.SolidBrush(Color.FromArgb(192, 192, 192));
			fillBrushOver = new MindFusion.Drawing.SolidBrush(Color.FromArgb(166, 166, 166));
			fillBrushDown = new MindFusion.Drawing.SolidBrush(Color.FromArgb(96, 96, 96));
			FillBrushDisabled = new MindFusion.Drawing.SolidBrush(Color.FromArgb(240, 240, 240));
			ButtonFillBrush = backBrush;
			ButtonFillBrushOver = new MindFusion.Drawing.SolidBrush(Color.FromArgb(218, 218, 218));
			ButtonFillBrushDown = fillBrushDown;
			buttonForeground = new MindFusion.Drawing.SolidBrush(Color.FromArgb(96, 96, 96));
			buttonForegroundOver = new MindFusion.Drawing.SolidBrush(Color.Black);
			buttonForegroundDown = new MindFusion.Drawing.SolidBrush(Color.White);
			BorderColor = Color.FromArgb(192, 192, 192);
			BorderColorOver = Color.FromArgb(166, 166, 166);
			BorderColorDown = Color.FromArgb(96, 96, 96);
			BorderColorDisabled = Color.FromArgb(240, 240, 240);
		}

		private Button CreateButton()
		{
			Button button = new Button();
			button.TabStop = false;
			button.FocusOnClick = false;
			button.ShowFocus = false;
			button.CustomDraw = CustomDraw.Extra1;
			button.Draw += new EventHandler<ButtonDrawEventArgs>(OnButtonDraw);
			button.Down += new EventHandler(OnButtonDown);
			return button;
		}

		/// <summary>
		/// Steps the value by one while an arrow button is held.
		/// </summary>
		private void OnButtonDown(object sender, EventArgs e)
		{
			Value += sender == decrease ? -1 : 1;
		}

		/// <summary>
		/// Draws the arrow of a button, pointing away from the track.
		/// </summary>
		private void OnButtonDraw(object sender, ButtonDrawEventArgs e)
		{
			MindFusion.Drawing.Brush brush = buttonForeground;
			if ((e.State & ButtonStates.Pushed) > 0 && (e.State & ButtonStates.Hovered) > 0)
				brush = buttonForegroundDown;
			else if (e.State != ButtonStates.None)
				brush = buttonForegroundOver;

			// a is half the base of the triangle; the tip lies a/2 from the centre along the bar.
			Rectangle r = e.Bounds;
			float a = Math.Max(2, Math.Min(r.Width, r.Height) / 4);
			float d = sender == decrease ? -a / 2 : a / 2;
			PointF c = new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f);
			PointF[] points = vertical ?
				new PointF[] { new PointF(c.X, c.Y + d), new PointF(c.X - a, c.Y - d), new PointF(c.X + a, c.Y - d) } :
				new PointF[] { new PointF(c.X + d, c.Y), new PointF(c.X - d, c.Y - a), new PointF(c.X - d, c.Y + a) };

			System.Drawing.Brush fill = brush.CreateGdiBrush(r);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.FillPolygon(fill, points);
			e.Graphics.SmoothingMode = SmoothingMode.Default;
			fill.Dispose();
		}

		/// <inheritdoc />
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			int size = ButtonSize;
			decrease.Bounds = AxisRect(0, size);
			increase.Bounds = AxisRect(Length - size, size);
		}

		/// <inheritdoc />
		protected override void OnPaint(PaintEventArgs e)
		{
			int size = ButtonSize;
			Rectangle track = AxisRect(size, Length - 2 * size);
			FillRect(e.Graphics, Enabled ? backBrush : backBrushDisabled, track);

			int pos, len;
			GetThumb(out pos, out len);
			// The pressed part of the track, between the thumb and the end that was clicked, is darker.
			if (Enabled && paging < 0)
				FillRect(e.Graphics, backBrushDark, AxisRect(size, pos - size));
			if (Enabled && paging > 0)
				FillRect(e.Graphics, backBrushDark, AxisRect(pos + len, Length - size - pos - len));

			if (len <= 0)
				return;

			Rectangle thumb = AxisRect(pos, len);
			if (vertical)
				thumb.Inflate(-thumbMargin, 0);
			else
				thumb.Inflate(0, -thumbMargin);

			MindFusion.Drawing.Brush brush = fillBrush;
			Color border = decrease.BorderColor;
			if (!Enabled)
			{
				brush = FillBrushDisabled;
				border = BorderColorDisabled;
			}
			else if (dragging)
			{
				brush = fillBrushDown;
				border = BorderColorDown;
			}
			else if (thumbHovered)
			{
				brush = fillBrushOver;
				border = BorderColorOver;
			}
			FillRect(e.Graphics, brush, thumb);

			thumb.Width--;
			thumb.Height--;
			System.Drawing.Pen pen = new System.Drawing.Pen(border, 0);
			e.Graphics.DrawRectangle(pen, thumb);
			pen.Dispose();
		}

		/// <inheritdoc />
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;

			int pos, len, p = vertical ? e.Y : e.X;
			GetThumb(out pos, out len);
			if (len <= 0)
				return;

			Capture = true;
			if (p >= pos && p < pos + len)
			{
				dragging = true;
				dragOffset = p - pos;
			}
			else
			{
				// A click on the track pages by one LargeChange toward the click.
				paging = p < pos ? -1 : 1;
				Value += paging * largeChange;
			}
			Invalidate();
		}

		/// <inheritdoc />
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			int pos, len, p = vertical ? e.Y : e.X;
			GetThumb(out pos, out len);
			if (dragging)
			{
				// The thumb's start moves over the free part of the track, which maps linearly
				// onto the values from Minimum to the highest value allowed.
				int size = ButtonSize;
				int free = Length - 2 * size - len;
				if (free > 0)
					Value = minimum + (int)Math.Round((double)(p - dragOffset - size) * (MaxValue - minimum) / free);
				return;
			}

			bool hovered = len > 0 && p >= pos && p < pos + len;
			if (hovered != thumbHovered)
			{
				thumbHovered = hovered;
				Invalidate();
			}
		}

		/// <inheritdoc />
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Capture = false;
			dragging = false;
			paging = 0;
			Invalidate();
		}

		/// <inheritdoc />
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			thumbHovered = false;
			Invalidate();
		}

		/// <summary>
		/// Gets the start and the length of the thumb along the bar; the length is 0 when the
		/// track has no room for it. The length is the track's share of LargeChange in the
		/// range Maximum - Minimum + 1, and at least MinThumbLength.
		/// </summary>
		private void GetThumb(out int pos, out int len)
		{
			int size = ButtonSize;
			int track = Length - 2 * size;
			int range = maximum - minimum + 1;
			len = range > 0 ? (int)((long)track * largeChange / range) : track;
			len = Math.Min(track, Math.Max(len, Math.Min(MinThumbLength, track)));
			int span = MaxValue - minimum;
			pos = size + (span > 0 ? (int)((long)(track - len) * (current - minimum) / span) : 0);
		}

		private void FillRect(System.Drawing.Graphics graphics, MindFusion.Drawing.Brush brush, Rectangle rect)
		{
			if (rect.Width <= 0 || rect.Height <= 0)
				return;

			System.Drawing.Brush fill = brush.CreateGdiBrush(rect);
			graphics.FillRectangle(fill, rect);
			fill.Dispose();
		}

		/// <summary>
		/// A rectangle across the whole bar that starts at pos along it and is len long.
		/// </summary>
		private Rectangle AxisRect(int pos, int len)
		{
			return vertical ? new Rectangle(0, pos, Width, len) : new Rectangle(pos, 0, len, Height);
		}

		private int Length
		{
			get { return vertical ? Height : Width; }
		}

		/// <summary>
		/// The arrow buttons are square, or shorter when the bar is too short for two squares.
		/// </summary>
		private int ButtonSize
		{
			get { return Math.Min(vertical ? Width : Height, Length / 2); }
		}

		/// <summary>
		/// The highest value allowed: Maximum - LargeChange + 1, but not below Minimum.
		/// </summary>
		private int MaxValue
		{
			get { return Math.Max(minimum, maximum - largeChange + 1); }
		}

		/// <summary>
		/// Sets a field of the range and brings Value back into it.
		/// </summary>
		private void SetRange(ref int field, int value)
		{
			field = value;
			Value = current;
			Invalidate();
		}

		#region Public members

		/// <summary>
		/// Gets or sets the lowest value.
		/// </summary>
		public int Minimum
		{
			get { return minimum; }
			set { SetRange(ref minimum, value); }
		}

		/// <summary>
		/// Gets or sets the highest value of the range; Value goes up to Maximum - LargeChange + 1.
		/// </summary>
		public int Maximum
		{
			get { return maximum; }
			set { SetRange(ref maximum, value); }
		}

		/// <summary>
		/// Gets or sets the amount a click on the track moves the value, which is also the page
		/// that the thumb shows.
		/// </summary>
		public int LargeChange
		{
			get { return largeChange; }
			set { SetRange(ref largeChange, value); }
		}

		/// <summary>
		/// Gets or sets the position of the thumb, from Minimum to Maximum - LargeChange + 1.
		/// Values outside are clamped.
		/// </summary>
		public int Value
		{
			get { return current; }
			set
			{
				value = Math.Max(minimum, Math.Min(value, MaxValue));
				if (value == current)
					return;

				current = value;
				Invalidate();
				if (ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the space between the thumb and the sides of the bar.
		/// </summary>
		public int ThumbMargin
		{
			get { return thumbMargin; }
			set { thumbMargin = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the track.
		/// </summary>
		public MindFusion.Drawing.Brush BackBrush
		{
			get { return backBrush; }
			set { backBrush = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the pressed part of the track.
		/// </summary>
		public MindFusion.Drawing.Brush BackBrushDark
		{
			get { return backBrushDark; }
			set { backBrushDark = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the track when the bar is disabled.
		/// </summary>
		public MindFusion.Drawing.Brush BackBrushDisabled
		{
			get { return backBrushDisabled; }
			set { backBrushDisabled = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the thumb.
		/// </summary>
		public MindFusion.Drawing.Brush FillBrush
		{
			get { return fillBrush; }
			set { fillBrush = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the thumb when it is hovered.
		/// </summary>
		public MindFusion.Drawing.Brush FillBrushOver
		{
			get { return fillBrushOver; }
			set { fillBrushOver = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the thumb while it is dragged.
		/// </summary>
		public MindFusion.Drawing.Brush FillBrushDown
		{
			get { return fillBrushDown; }
			set { fillBrushDown = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the thumb and the buttons when the bar is disabled.
		/// </summary>
		public MindFusion.Drawing.Brush FillBrushDisabled
		{
			get { return decrease.FillBrushDisabled; }
			set { decrease.FillBrushDisabled = increase.FillBrushDisabled = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to fill the arrow buttons.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonFillBrush
		{
			get { return decrease.FillBrush; }
			set { decrease.FillBrush = increase.FillBrush = value; }
		}

		/// <summary>
		/// Gets or sets the brush used to fill a hovered arrow button.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonFillBrushOver
		{
			get { return decrease.FillBrushOver; }
			set { decrease.FillBrushOver = increase.FillBrushOver = value; }
		}

		/// <summary>
		/// Gets or sets the brush used to fill a pressed arrow button.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonFillBrushDown
		{
			get { return decrease.FillBrushDown; }
			set { decrease.FillBrushDown = increase.FillBrushDown = value; }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the arrows.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonForeground
		{
			get { return buttonForeground; }
			set { buttonForeground = value; decrease.Invalidate(); increase.Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the arrow of a hovered button.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonForegroundOver
		{
			get { return buttonForegroundOver; }
			set { buttonForegroundOver = value; decrease.Invalidate(); increase.Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the brush used to paint the arrow of a pressed button.
		/// </summary>
		public MindFusion.Drawing.Brush ButtonForegroundDown
		{
			get { return buttonForegroundDown; }
			set { buttonForegroundDown = value; decrease.Invalidate(); increase.Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the color used to paint the borders of the buttons and the thumb.
		/// </summary>
		public Color BorderColor
		{
			get { return decrease.BorderColor; }
			set { decrease.BorderColor = increase.BorderColor = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the border color of a hovered button or thumb.
		/// </summary>
		public Color BorderColorOver
		{
			get { return decrease.BorderColorOver; }
			set { decrease.BorderColorOver = increase.BorderColorOver = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the border color of a pressed button or dragged thumb.
		/// </summary>
		public Color BorderColorDown
		{
			get { return decrease.BorderColorDown; }
			set { decrease.BorderColorDown = increase.BorderColorDown = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the border color of the buttons and the thumb when the bar is disabled.
		/// </summary>
		public Color BorderColorDisabled
		{
			get { return decrease.BorderColorDisabled; }
			set { decrease.BorderColorDisabled = increase.BorderColorDisabled = value; Invalidate(); }
		}

		#endregion

		#region Private members

		const int MinThumbLength = 8;

		bool vertical;
		Button decrease;
		Button increase;

		int minimum;
		int maximum;
		int largeChange;
		int current;
		int thumbMargin;

		MindFusion.Drawing.Brush backBrush;
		MindFusion.Drawing.Brush backBrushDark;
		MindFusion.Drawing.Brush backBrushDisabled;
		MindFusion.Drawing.Brush fillBrush;
		MindFusion.Drawing.Brush fillBrushOver;
		MindFusion.Drawing.Brush fillBrushDown;
		MindFusion.Drawing.Brush buttonForeground;
		MindFusion.Drawing.Brush buttonForegroundOver;
		MindFusion.Drawing.Brush buttonForegroundDown;

		bool dragging;
		int dragOffset;
		bool thumbHovered;
		int paging;

		#endregion
	}
}
