/*
 * Draws the standard dotted focus rectangle inset from a given rectangle.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MindFusion.Drawing
{
	public static class FocusPainter
	{
		public static void Draw(System.Drawing.Graphics target, System.Drawing.Rectangle rect)
		{
			Draw(target, rect, 3);
		}

        public static void Draw(
            System.Drawing.Graphics target, 
            System.Drawing.Rectangle rect,
            int inflate)
		{
			System.Drawing.Rectangle focusRect = rect;
			// The inset applies to every side, so the default of 3 turns (0, 0, 100, 20) into (3,
			// 3, 94, 14).
			focusRect.Inflate(-inflate, -inflate);
			ControlPaint.DrawFocusRectangle(target, focusRect);
		}
	}
}
