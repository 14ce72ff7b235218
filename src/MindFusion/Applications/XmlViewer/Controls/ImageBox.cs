/*
 * Draws an image at a zoom percentage and lets the user pan it by dragging. When the zoomed image
 * is larger than the control, translucent bars along the bottom and right edges show which part is
 * visible. Pan offsets are measured in zoomed pixels. Mouse down records the start point and
 * offsets, mouse move clamps the new offsets and repaints, and mouse up or loss of focus ends the
 * drag. Setting Image or Zoom resets the offsets to zero.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer.Controls
{
	/// <summary>
	/// Represents an image box.
	/// </summary>
	public class ImageBox : System.Windows.Forms.Control
	{
		/// <summary>
		/// Initializes a new instance of the ImageBox class.
		/// </summary>
		public ImageBox()
		{
			// Because of Opaque with UserPaint, OnPaint must fill the whole background itself.
			// Double buffering keeps dragging from flickering, and ResizeRedraw repaints on every
			// size change.
			SetStyle(
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.Opaque |
				ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw |
				ControlStyles.Selectable |
				ControlStyles.UserPaint, true);

			Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Paints the control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Fill background
			using (Brush background = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(background, e.ClipRectangle);

			if (image != null)
			{
				// Paint the image
				GraphicsState state = e.Graphics.Save();
				// With the default prepend order, scaling applies before this translation, so the
				// offsets act in zoomed pixels.
				e.Graphics.TranslateTransform(-imageXOffset, -imageYOffset);
				// DrawImage at a point honours the image's own DPI. Multiplying by image DPI over
				// screen DPI cancels that, so at zoom 100 one image pixel maps to one screen
				// pixel.
				e.Graphics.ScaleTransform((float)zoom / 100.0f * image.HorizontalResolution / e.Graphics.DpiX,
					(float)zoom / 100.0f * image.VerticalResolution / e.Graphics.DpiY);
				e.Graphics.DrawImage(image, 0, 0);
				// The transform is restored so that the indicator bars are drawn in control
				// coordinates.
				e.Graphics.Restore(state);
				// Paint position indicators
				int w = ZoomedSize(image.Width);
				int h = ZoomedSize(image.Height);
				if (w > Width || h > Height)
				{
					Brush brush = new SolidBrush(Color.FromArgb(100, Color.Black));
					if (w > Width)
					{
						// Worked example: with Width 202 and zoomed width 400, ratio is 0.5. The
						// bar is 100 pixels long, and an offset of 100 starts it at x 51.
						double ratio = (double)(Width - 2) / (double)w;
						double offsetX = imageXOffset * ratio;
						e.Graphics.FillRectangle(brush, (int)Math.Round(offsetX) + 1, Height - 1 - 5, (int)Math.Round(ratio * (Width - 2)), 5);
					}
					if (h > Height)
					{
						double ratio = (double)(Height - 2) / (double)h;
						double offsetY = imageYOffset * ratio;
						e.Graphics.FillRectangle(brush, Width - 1 - 5, (int)Math.Round(offsetY) + 1, 5, (int)Math.Round(ratio * (Height - 2)));
					}
					brush.Dispose();
				}
			}
			else
			{
				StringFormat fmt = new StringFormat();
				fmt.Alignment = StringAlignment.Center;
				fmt.LineAlignment = StringAlignment.Center;
				using (fmt)
					e.Graphics.DrawString("No selection", this.Font, SystemBrushes.InfoText, new RectangleF(0, 0, Width, Height), fmt);
			}
		}

		/// <summary>
		/// This method is invoked when control's size is changed.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
		}

		/// <summary>
		/// Mouse button was pressed.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (image != null)
			{
				isDragging = true;
				// Capturing the mouse keeps move events arriving while the pointer is outside the
				// control.
				Capture = true;
				startX = e.X;
				startY = e.Y;
				initialXOffset = imageXOffset;
				initialYOffset = imageYOffset;
				offsetX = 0;
				offsetY = 0;
			}

			// Focus is taken even without an image, so OnLostFocus can end a drag.
			Focus();
		}

		/// <summary>
		/// Mouse moves.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (isDragging)
			{
				if (image != null)
				{
					offsetX = e.X - startX;
					offsetY = e.Y - startY;
					// The new offset is the starting offset minus the drag distance, clamped to 0
					// through zoomed width minus Width. If the image is narrower than the control,
					// Min gives a negative value and Max pins it to 0, so it cannot pan.
					imageXOffset = Math.Max(0, Math.Min(ZoomedSize(image.Width) - Width, initialXOffset - offsetX));
					imageYOffset = Math.Max(0, Math.Min(ZoomedSize(image.Height) - Height, initialYOffset - offsetY));
					Invalidate();
				}
			}
		}

		private int ZoomedSize(int size)
		{
			// Rounds up, so 101 pixels at zoom 50 gives 50.5, which becomes 51.
			return (int)Math.Ceiling((float)size * (float)zoom / 100.0f);
		}

		/// <summary>
		/// Mouse button released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			isDragging = false;
			Capture = false;
		}

		/// <summary>
		/// This method is invoked when control has lost the focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (isDragging)
			{
				Capture = false;
				isDragging = false;
			}
		}

		/// <summary>
		/// Gets or sets the image rendered by the control.
		/// </summary>
		[DefaultValue(null)]
		public Image Image
		{
			get { return image; }
			set
			{
				// Assigning the same image keeps the current pan position.
				if (image == value)
					return;

				image = value;
				imageXOffset = 0;
				imageYOffset = 0;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a zoom factor.
		/// </summary>
		[DefaultValue(100)]
		public int Zoom
		{
			get { return zoom; }
			set
			{
				if (zoom == value)
					return;
				// Values are clamped to 10–200, so 500 becomes 200. Offsets reset because they are
				// in zoomed pixels.
				zoom = Math.Max(10, Math.Min(200, value));
				imageXOffset = 0;
				imageYOffset = 0;
				Invalidate();
			}
		}

		Image image;
		/// <summary>
		/// Offset of the visible top-left corner within the zoomed image.
		/// </summary>
		int imageXOffset = 0;
		int imageYOffset = 0;
		bool isDragging = false;
		int initialXOffset, initialYOffset, startX, startY, offsetX, offsetY;
		int zoom = 100;

	}
}
