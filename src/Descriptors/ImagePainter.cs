/*
 * Draws an image into a destination rectangle with optional fitting, stretching, edge alignment,
 * tiling and uniform transparency. The four public Draw overloads differ only in rectangle type
 * and in whether a transparency is passed, and all of them call DrawCore. DrawCore works out the
 * drawn size and the offset inside the rectangle, then makes either one DrawImage call or a grid
 * of them. The integer-rectangle overloads also round centering offsets to whole pixels; the float
 * ones do not.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Descriptors
{
	internal sealed class ImagePainter
	{
        private ImagePainter() { }

		/// <summary>
		/// Full opacity on the 0..255 scale that DrawCore clamps to, used by the overloads that
		/// take no transparency. As a public static field that is not readonly, assigning it
		/// changes the default for every later call.
		/// </summary>
		public static int TransparencyOpaque = 255;

		public static void Draw(MindFusion.Drawing.IGraphics g, Image image, Rectangle rect, MindFusion.Drawing.ImageAlignment align)
		{
			Draw(g, image, rect, align, TransparencyOpaque);
		}

        public static void Draw(
            MindFusion.Drawing.IGraphics g, 
            Image image, 
            RectangleF rect,
            MindFusion.Drawing.ImageAlignment align)
		{
			Draw(g, image, rect, align, TransparencyOpaque);
		}

        public static void Draw(
            MindFusion.Drawing.IGraphics g, 
            Image image, 
            Rectangle rect,
            MindFusion.Drawing.ImageAlignment align,
            int transparency)
		{
			// The rectangle is rebuilt from its edges, so the float rectangle has the same bounds,
			// and the true flag makes DrawCore round centering offsets.
			RectangleF rectF = 
                (RectangleF)Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);

			DrawCore(g, image, rectF, align, transparency, true);
		}

        public static void Draw(
            MindFusion.Drawing.IGraphics g,
            Image image, 
            RectangleF rect,
            MindFusion.Drawing.ImageAlignment align,
            int transparency)
		{
			DrawCore(g, image, rect, align, transparency, false);
		}

        private static void DrawCore(
            MindFusion.Drawing.IGraphics graphics,
            Image image, 
            RectangleF rect,
            MindFusion.Drawing.ImageAlignment align,
            int transparency,
            bool roundOffsets)
		{
            // Nothing is drawn for an empty destination, a null image or graphics, or a fully
            // transparent request.
            if (rect.Width == 0f || rect.Height == 0f)
				return;

            if (image == null || graphics == null)
				return;

			// Out-of-range transparency is clamped before the zero test, so -10 draws nothing and
			// 300 draws fully opaque.
			if (transparency < 0)
				transparency = 0;

			if (transparency > 255)
				transparency = 255;

			if (transparency == 0)
				return;

			// Matrix33 scales the alpha channel while the other entries stay identity, so a
			// transparency of 128 multiplies each pixel's alpha by about 0.5 and leaves colors
			// unchanged.
			ColorMatrix imageMatrix = new ColorMatrix();
			imageMatrix.Matrix33 = transparency / 255f;
		
			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(imageMatrix);

			float x = 0.0f, y = 0.0f, imageWidth = 0.0f, imageHeight = 0.0f;

			imageWidth  = image.Width;
			imageHeight = image.Height;

            float destImgWidth = imageWidth;
            float destImgHeight = imageHeight;
			
			if (imageWidth == 0 || imageHeight == 0)
				return;

			// Fit scales the image to the largest size that keeps its aspect ratio inside rect.
			// For example, a 200x100 rect and a 50x50 image give ratios 2 and 1, so height is the
			// limit and the image is drawn 100x100; without Left or Right it is then centered at x
			// = (200 - 100) / 2 = 50.
			if ((align & MindFusion.Drawing.ImageAlignment.Fit) > 0)
			{
                float rectWidth = rect.Width;
                float rectHeight = rect.Height;

                float ratio = rectWidth / rectHeight;
                float imageRatio = imageWidth / imageHeight;

				if (ratio == 0 || imageRatio == 0)
					return;

				if (ratio > imageRatio)
				{
					destImgWidth = imageRatio * rectHeight;
					destImgHeight = rectHeight;
					y = 0;
				}
				else
				{
					destImgWidth = rectWidth;
					destImgHeight = rectWidth / imageRatio;
					x = 0;
				}
			}

			// Left together with Right stretches the width to fill the rect, while Right alone
			// right-aligns the current width.
			if ((align & MindFusion.Drawing.ImageAlignment.Left) > 0)
			{
				x = 0;

				if ((align & MindFusion.Drawing.ImageAlignment.Right) > 0)
					destImgWidth = rect.Width;
			}
			else if ((align & MindFusion.Drawing.ImageAlignment.Right) > 0)
            {
                x = rect.Width - destImgWidth;
            }

            // The image is centered vertically when neither Top nor Bottom is set, with rounding
            // only for integer-rectangle callers so it lands on whole pixels.
            if ((align & MindFusion.Drawing.ImageAlignment.Top) == 0
                && (align & MindFusion.Drawing.ImageAlignment.Bottom) == 0)
			{
                y = (rect.Height - destImgHeight) / 2;
				if (roundOffsets)
					y = (float)Math.Round(y);
			}

			// Top together with Bottom stretches the height, so setting all four edge flags fills
			// the rect and ignores the aspect ratio.
			if ((align & MindFusion.Drawing.ImageAlignment.Top) > 0)
			{
				y = 0;

				if ((align & MindFusion.Drawing.ImageAlignment.Bottom) > 0)
					destImgHeight = rect.Height;
			}
			else if ((align & MindFusion.Drawing.ImageAlignment.Bottom) > 0)
            {
                y = rect.Height - destImgHeight;
            }

            if ((align & MindFusion.Drawing.ImageAlignment.Left) == 0 
                && (align & MindFusion.Drawing.ImageAlignment.Right) == 0)
			{
                x = (rect.Width - destImgWidth) / 2;
				if (roundOffsets)
					x = (float)Math.Round(x);
			}
            
			// For Tile, the start point moves back by whole tile sizes until it is at or before
			// the rect's top-left corner, then tiles cover the rect column by column. Nothing here
			// clips, so the last tiles can extend past the right and bottom edges.
			if ((align & MindFusion.Drawing.ImageAlignment.Tile) > 0)
			{
                float ox = rect.X + x;
                float oy = rect.Y + y;

                while (ox > rect.X)
					ox -= destImgWidth;

                while (oy > rect.Y)
					oy -= destImgHeight;

				for (float px = ox; px < rect.Right; px += destImgWidth)
				{
					for (float py = oy; py < rect.Bottom; py += destImgHeight)
					{
						// Positions and sizes are truncated to int, so fractional tile sizes can
						// leave one-pixel seams between tiles.
						Rectangle tileRect = new Rectangle(
							(int)px, (int)py,
							(int)destImgWidth, (int)destImgHeight);

						graphics.DrawImage(
							image, tileRect, 
							0, 0,
							image.Width, image.Height,
							GraphicsUnit.Pixel,
							imageAttributes);
					}
				}

				return;
			}

			// The whole source image is scaled into this rectangle, which is offset from rect's
			// corner by x and y and truncated to whole pixels.
			Rectangle imageDestRect = new Rectangle(
                (int)(rect.X + x),
                (int)(rect.Y + y), 
				(int)destImgWidth, (int)destImgHeight);

			graphics.DrawImage(
                image, imageDestRect, 
				0, 0,
                image.Width, image.Height,
				GraphicsUnit.Pixel,
				imageAttributes);
		}
	}
}
