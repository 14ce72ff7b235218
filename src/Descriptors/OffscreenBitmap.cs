/*
 * Wraps a GDI memory device context with a bitmap selected into it, so drawing can happen
 * offscreen and then be copied to a device or saved to a file. Instances come only from the Create
 * factories. One factory allocates a blank bitmap compatible with a Graphics' device; the other
 * takes a GDI copy of an existing Bitmap. The object owns the memory DC and the bitmap handle
 * until Dispose frees both. After that, SaveToFile, CreateGraphics, CopyFrom and Draw(Graphics)
 * throw, while the hdc Draw overloads and CreateContext do not check.
 */
using MindFusion.Runtime;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Descriptors
{
    internal class OffscreenBitmap : IDisposable
	{
        /// <summary>
        /// These are the bitmap, the memory DC it is selected into, and the DC's previous bitmap,
        /// which is kept so Dispose can reselect it before deletion.
        /// </summary>
        private IntPtr hBitmap;
        private IntPtr hMemoryDc;
        private IntPtr hOldBitmap;

        /// <summary>
        /// The pixel size is used as the copy extent by CopyFrom and Draw.
        /// </summary>
        private int width;
        private int height;

		private OffscreenBitmap(
            IntPtr hdc,
            int    width,
            int height)
		{
			// The bitmap is made compatible with the given DC rather than with the memory DC,
			// whose default bitmap is a 1x1 monochrome one.
			hBitmap = 
				Interop.CreateCompatibleBitmap(hdc, width, height);

			hMemoryDc = Interop.CreateCompatibleDC(hdc);
            hOldBitmap = Interop.SelectObject(hMemoryDc, hBitmap);

            this.width = width;
            this.height = height;
		}

		private OffscreenBitmap(
			IntPtr hdc,
            IntPtr hBitmap)
		{
            this.hBitmap = hBitmap;
            this.hMemoryDc = Interop.CreateCompatibleDC(hdc);
            this.hOldBitmap = Interop.SelectObject(
                hMemoryDc, this.hBitmap);

			// The size is read back from the GDI bitmap because this constructor receives only a
			// handle.
			Interop.BITMAP bitmap = new Interop.BITMAP();
            Interop.GetObjectBitmap(this.hBitmap, Interop.SizeOf(bitmap), ref bitmap);
            this.width = bitmap.bmWidth;
            this.height = bitmap.bmHeight;
		}

		public static OffscreenBitmap Create(IntPtr hdc, System.Drawing.Bitmap bitmap)
		{
			// GetHbitmap creates a new GDI bitmap, which this object then owns and deletes on
			// Dispose; the managed Bitmap still belongs to the caller.
			return new OffscreenBitmap(hdc, bitmap.GetHbitmap());
		}

        public static OffscreenBitmap Create( System.Drawing.Graphics graphics, int width, int height)
		{
			// Returns null for a non-positive size, and also when getting the HDC or creating the
			// handles throws; the HDC is released in every case.
			if (width <= 0 || height <= 0)
				return null;

			IntPtr hdc = IntPtr.Zero;
			OffscreenBitmap result = null;

			try
			{
				hdc = graphics.GetHdc();
				result = new OffscreenBitmap(hdc, width, height);
			}
			catch
			{
				if (result != null)
					result.Dispose();
				result = null;
			}
			finally
			{
				if (hdc != IntPtr.Zero)
					graphics.ReleaseHdc(hdc);
			}

			return result;
		}

        #region IDisposable Members
		public void Dispose()
		{
            if (hMemoryDc != IntPtr.Zero)
			{
                if (hBitmap != IntPtr.Zero)
                {
                    // The original bitmap is reselected first because GDI does not delete a bitmap
                    // that is still selected into a DC. Zeroing the handles makes a second Dispose
                    // do nothing.
                    Interop.SelectObject(hMemoryDc, hOldBitmap);
                    Interop.DeleteDC(hMemoryDc);
                    Interop.DeleteObject(hBitmap);
                    hMemoryDc = IntPtr.Zero;
                    hBitmap = IntPtr.Zero;
                    hOldBitmap = IntPtr.Zero;
                    width = height = 0;
                }
			}
		}
        #endregion

		#region Public Methods
		public void SaveToFile(string fileName)
		{
			SaveToFile(fileName, ImageFormat.Png);
		}

		public void SaveToFile(string fileName, ImageFormat imageFormat)
		{
			if (hMemoryDc == IntPtr.Zero)
				throw new InvalidOperationException(
                    StringTable.ReadString(1));

            // FromHbitmap makes a managed copy of the pixels, which is disposed after saving; the
            // default overload saves as PNG.
            using (System.Drawing.Bitmap image = System.Drawing.Bitmap.FromHbitmap(hBitmap))
			{
				image.Save(fileName, imageFormat);
			}
		}

		public System.Drawing.Graphics CreateGraphics()
		{
			if (hMemoryDc == IntPtr.Zero)
				throw new InvalidOperationException(
                    StringTable.ReadString(1));

			// The returned Graphics draws into the memory bitmap; the caller disposes it, and it
			// must not be used after this object is disposed.
			return System.Drawing.Graphics.FromHdc(hMemoryDc);
		}

		public MindFusion.Drawing.DeviceContext CreateContext()
		{
			return new MindFusion.Drawing.DeviceContext(hMemoryDc);
		}

        public bool CopyFrom(OffscreenBitmap source, int x, int y)
		{
			if (hMemoryDc == IntPtr.Zero)
				throw new InvalidOperationException(
                    StringTable.ReadString(1));

			// Copies the whole source bitmap to (x, y) in this one and returns BitBlt's success
			// flag.
			return Interop.BitBlt(
				hMemoryDc,
				x, y, source.width, source.height,
				source.hMemoryDc, 0, 0,
				Interop.RasterOperations.SRCCOPY);
		}

        public bool CopyFrom(OffscreenBitmap source, int x, int y, int width, int height, int sx, int sy)
		{
			if (hMemoryDc == IntPtr.Zero)
				throw new InvalidOperationException(
                    StringTable.ReadString(1));

			return Interop.BitBlt(
				hMemoryDc,
				x, y, width, height,
				source.hMemoryDc, 
                sx, 
                sy,
				Interop.RasterOperations.SRCCOPY);
		}

		/// <summary>
		/// Copies at natural size without the disposal check that the Graphics overload makes.
		/// </summary>
		public void Draw(IntPtr hdc, int x, int y)
		{
			Interop.BitBlt(
				hdc, x, y, width, height,
				hMemoryDc, 0, 0,
				Interop.RasterOperations.SRCCOPY);
		}

        public void Draw(IntPtr hdc, System.Drawing.Rectangle rect)
		{
			// Stretches the full bitmap into rect, so a rect twice the bitmap's size doubles each
			// pixel.
			Interop.StretchBlt(
				hdc, 
                rect.X,
                rect.Y,
                rect.Width,
                rect.Height,
                hMemoryDc, 
                0,
                0,
                width,
                height,
				Interop.RasterOperations.SRCCOPY);
		}

        public void Draw(System.Drawing.Graphics target, int x, int y)
		{
			if (hMemoryDc == IntPtr.Zero)
				throw new InvalidOperationException(
                    StringTable.ReadString(1));

			IntPtr hdc = IntPtr.Zero;

			try
			{
				// The HDC is released in finally so the Graphics can be used again even if BitBlt
				// throws.
				hdc = target.GetHdc();
				Interop.BitBlt(
					hdc, x, y, width, height,
					hMemoryDc, 0, 0,
					Interop.RasterOperations.SRCCOPY);
			}
			finally
			{
				target.ReleaseHdc(hdc);
			}
		}
		#endregion
    }
}
