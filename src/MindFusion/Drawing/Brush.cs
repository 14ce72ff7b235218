using System;
using System.Drawing;

namespace MindFusion.Drawing
{
	/// <summary>
	/// A brush description that gives a System.Drawing brush for a given rectangle.
	/// </summary>
	public abstract class Brush
	{
		/// <summary>
		/// Creates a new System.Drawing brush that covers the rectangle; the caller disposes it.
		/// </summary>
		public abstract System.Drawing.Brush CreateGdiBrush(Rectangle rect);

		/// <summary>
		/// Parses an HTML or named colour; text that does not parse leaves the colour as it is.
		/// </summary>
		internal static bool TryParseColor(string text, ref Color color)
		{
			try
			{
				color = ColorTranslator.FromHtml(text.Trim());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Fills with one colour.
	/// </summary>
	public class SolidBrush : Brush
	{
		public SolidBrush(Color color)
		{
			Color = color;
		}

		/// <summary>
		/// Creates the brush from a colour text, such as "Red" or "#FF0000".
		/// </summary>
		public SolidBrush(string text)
			: this(Color.Black)
		{
			Color color = Color;
			if (TryParseColor(text, ref color))
				Color = color;
		}

		public override System.Drawing.Brush CreateGdiBrush(Rectangle rect)
		{
			return new System.Drawing.SolidBrush(Color);
		}

		public Color Color { get; set; }
	}

	/// <summary>
	/// Fills with a linear gradient from Color1 to Color2 along Angle, in degrees.
	/// </summary>
	public class LinearGradientBrush : Brush
	{
		public LinearGradientBrush(Color color1, Color color2, float angle)
		{
			Color1 = color1;
			Color2 = color2;
			Angle = angle;
		}

		/// <summary>
		/// Creates the brush from a text holding the two colours and the angle separated by
		/// commas, such as "White, #9B99B7, 90".
		/// </summary>
		public LinearGradientBrush(string text)
			: this(Color.White, Color.Gray, 90)
		{
			string[] parts = text.Split(',');
			Color color1 = Color1, color2 = Color2;
			float angle;
			if (parts.Length == 3 && TryParseColor(parts[0], ref color1) && TryParseColor(parts[1], ref color2) &&
				float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out angle))
			{
				Color1 = color1;
				Color2 = color2;
				Angle = angle;
			}
		}

		public override System.Drawing.Brush CreateGdiBrush(Rectangle rect)
		{
			// GDI+ refuses a gradient over an empty rectangle.
			rect.Width = Math.Max(rect.Width, 1);
			rect.Height = Math.Max(rect.Height, 1);
			return new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color1, Color2, Angle);
		}

		public Color Color1 { get; set; }

		public Color Color2 { get; set; }

		public float Angle { get; set; }
	}
}
