using System.Drawing;
using System.Drawing.Imaging;

namespace MindFusion.Drawing
{
	/// <summary>
	/// The drawing surface that ImagePainter paints on.
	/// </summary>
	public interface IGraphics
	{
		/// <summary>
		/// srcX, srcY, srcWidth and srcHeight are measured in srcUnit, not in the units of
		/// destRect.
		/// </summary>
		void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight,
			GraphicsUnit srcUnit, ImageAttributes imageAttributes);
	}

	/// <summary>
	/// IGraphics over a System.Drawing.Graphics.
	/// </summary>
	public class GdiGraphics : IGraphics
	{
		public GdiGraphics(System.Drawing.Graphics graphics)
		{
			// The Graphics is only borrowed: this class never disposes it, so the caller keeps
			// ownership.
			this.graphics = graphics;
		}

		public void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight,
			GraphicsUnit srcUnit, ImageAttributes imageAttributes)
		{
			graphics.DrawImage(image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit, imageAttributes);
		}

		private System.Drawing.Graphics graphics;
	}
}
