// A stand-in for the outside SVG library MindFusion.Svg, written from this program's callers
// (MainForm's Content pane preview). It hands the work on to the Svg package.
namespace MindFusion.Svg
{
	using System;
	using System.Drawing;
	using System.Xml;
	using global::Svg;

	/// <summary>
	/// An SVG document that can be drawn into a bitmap.
	/// </summary>
	public class SvgContent
	{
		private SvgDocument document;

		/// <summary>
		/// Loads the SVG document and draws it into the given bounds.
		/// </summary>
		public Image LoadImage(XmlDocument xml, RectangleF bounds)
		{
			document = SvgDocument.Open(xml);
			return DrawImage(bounds);
		}

		/// <summary>
		/// Gets the size of the loaded document.
		/// </summary>
		public RectangleF GetBounds()
		{
			return new RectangleF(PointF.Empty, document.GetDimensions());
		}

		/// <summary>
		/// Draws the loaded document scaled into a bitmap the size of the given bounds.
		/// </summary>
		public Image DrawImage(RectangleF bounds)
		{
			return document.Draw((int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height));
		}
	}
}
