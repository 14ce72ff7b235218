/*
 * Draws text, lines, rectangles, polygons and bitmaps on a Win32 GDI device context through the
 * Interop wrappers, and measures plain and multi-run formatted text with the same layout it draws
 * with. The class either creates its own memory DC or wraps a handle given by the caller. It
 * selects fonts, pens, brushes and text colours only when they change, and remembers the DC's
 * original object the first time each is replaced so Dispose can put it back and delete what was
 * created here. The measure and draw methods share one layout: split on newlines, then, when
 * wrapping, split over-wide lines at word and then character boundaries, and place each line on
 * its baseline. Callers pair Save with Restore around clipping changes and call Dispose once
 * drawing is done.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using MindFusion.Runtime;
using Descriptors;

namespace MindFusion.Drawing
{
	/// <summary>
	/// Contains GDI resources and methods to draw on a GDI device context (DC).
	/// </summary>
	/// <exclude />
	public sealed class DeviceContext : IDeviceContext, IDisposable
	{
		/// <summary>
		/// Creates a new compatible memory DC using <b>CreteCompatibleDC</b>.
		/// </summary>
		public DeviceContext()
		{
			// Passing a zero handle makes a memory DC compatible with the screen; ownsDC marks it
			// for DeleteDC in Dispose.
			dc = Interop.CreateCompatibleDC(IntPtr.Zero);
			ownsDC = true;

			fonts = new Dictionary<FontKey, IntPtr>();
			fontFamilies = new Dictionary<string, FontFamily>();
		}

		/// <summary>
		/// Creates a new instance of the DeviceContext class taking a GDI DC as argument.
		/// </summary>
		/// <param name="dc">Initial handle to the device context.</param>
		public DeviceContext(IntPtr dc)
		{
			// A zero handle is refused up front; the drawing methods make the same check before
			// each use.
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			this.dc = dc;
			// Text is drawn without filling its background; SetBkMode returns the DC's previous
			// mode, which Dispose writes back.
			this.textBackgroundMode = Interop.SetBkMode(dc, Interop.BackgroundMode.Transparent);

			fonts = new Dictionary<FontKey, IntPtr>();
			fontFamilies = new Dictionary<string, FontFamily>();
		}

		/// <summary>
		/// Order matters: String.Split tries separators in array order, so a CRLF pair is taken as
		/// one break rather than split into two lines.
		/// </summary>
		private static readonly string[] NewLine = new string[] { "\r\n", "\n", "\r" };

		private IntPtr dc;
		/// <summary>
		/// True only for the DC created by the parameterless constructor; a caller-supplied handle
		/// is never deleted here.
		/// </summary>
		private bool ownsDC;
		/// <summary>
		/// Filled lazily by DpiX and DpiY, so the DC's resolution is queried once per instance.
		/// </summary>
		private int? deviceDpiX, deviceDpiY;

		/// <summary>
		/// Undoes the selections made through this instance in order: font, text colour, pen,
		/// brush, background mode and colour. It then deletes an owned DC, and last the cached
		/// fonts and font families. Objects are deselected before they are deleted because GDI must
		/// not delete an object that is still selected into a DC.
		/// </summary>
		public void Dispose()
		{
			// deselect current font object; one that the cache does not hold is deleted here
			if (originalFont != null)
			{
				// SelectObject returns the font that was active, the last one SelectFont chose; a
				// cached one is left for the loop at the end.
				IntPtr selectedFont = Interop.SelectObject(dc, originalFont.Value);
				if (!fonts.ContainsKey(currFont))
					Interop.DeleteObject(selectedFont);
				originalFont = null;
			}

			// should we restore text color?
			if (textColor != null)
			{
				// textColor holds the colour the DC had before the first SelectText call.
				Interop.SetTextColor(dc, textColor.Value);
				textColor = null;
			}

			// should we restore current pen?
			if (originalPen != null)
			{
				// Putting the original pen back returns the pen this class created, which is then
				// deleted; the brush below is handled the same way.
				Interop.DeleteObject(Interop.SelectObject(dc, originalPen.Value));
				originalPen = null;
			}

			// should we restore current brush?
			if (originalBrush != null)
			{
				Interop.DeleteObject(Interop.SelectObject(dc, originalBrush.Value));
				originalBrush = null;
			}

			// restore text background mode and color (fill)
			Interop.SetBkMode(dc, this.textBackgroundMode);
			// FillRectangle changes the background colour to fill; originalBkColor holds the colour
			// the DC had before the first such call.
			if (originalBkColor != null)
				Interop.SetBkColor(dc, (int)originalBkColor.Value);

			// destroy DC
			// only if it was created via constructor
			if (ownsDC)
				Interop.DeleteDC(dc);

			// dispose resources
			foreach (IntPtr font in fonts.Values)
				Interop.DeleteObject(font);
			fonts.Clear();

			foreach (var fontFamily in fontFamilies.Values)
				fontFamily.Dispose();
			fontFamilies.Clear();
		}

		#region IDeviceContext Members

		/// <summary>
		/// Gets the handle to the device context.
		/// </summary>
		/// <returns>The device context handle.</returns>
		/// <exclude />
		IntPtr IDeviceContext.GetHdc()
		{
			// The handle is returned as is; nothing is acquired here, so ReleaseHdc has nothing to
			// undo.
			return dc;
		}

		void IDeviceContext.ReleaseHdc()
		{
		}
		#endregion

		#region Graphics Properties

		public Rectangle ClipBounds
		{
			get
			{
				Interop.RECT bounds = new Interop.RECT();
				// GetClipBox yields the tightest rectangle around the current clip area in logical
				// units, which is converted from edges to a Rectangle.
				Interop.GetClipBox(dc, out bounds);
				return Rectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
			}
		}

		public int DpiX
		{
			get
			{
				// Computed on first read and reused, so a change in the DC's resolution after that
				// is not seen.
				if (deviceDpiX == null)
					deviceDpiX = Interop.GetDeviceCaps(
						dc, Interop.DeviceCap.LogicalPixelsX);

				return deviceDpiX.Value;
			}
		}

		public int DpiY
		{
			get
			{
				if (deviceDpiY == null)
					deviceDpiY = Interop.GetDeviceCaps(
						dc, Interop.DeviceCap.LogicalPixelsY);

				return deviceDpiY.Value;
			}
		}

		/// <summary>
		/// Reads and writes the DC's text alignment flags directly; DrawString and
		/// DrawFormattedText switch them to Baseline while drawing and restore the old flags
		/// afterwards.
		/// </summary>
		public Interop.TextAligns TextAlign
		{
			get
			{
				return Interop.GetTextAlign(dc);
			}
			set
			{
				Interop.SetTextAlign(dc, value);
			}
		}
		#endregion

		#region Text
		/// <summary>
		/// Unwrapped measure: wrapText is false, so maxWidth and maxWrapLines play no part and
		/// every line counts toward the height.
		/// </summary>
		public Size MeasureString(string s, string fontName, float fontSize, FontStyle fontStyle)
		{
			return MeasureString(s, fontName, fontSize, fontStyle, Int32.MaxValue, false, 0);
		}

		/// <summary>
		/// Measures s with the same layout as DrawString and returns the widest line and the line
		/// count times the rounded line spacing. When wrapText is on and maxWidth is positive,
		/// lines wider than maxWidth are split at word boundaries, and a single word wider than
		/// maxWidth is split at character boundaries. At most maxWrapLines lines count toward the
		/// result.
		/// </summary>
		public Size MeasureString(string s, string fontName, float fontSize, FontStyle fontStyle, int maxWidth, bool wrapText, int maxWrapLines)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			// The font must be selected first because the GDI extent calls below measure with
			// whatever font the DC holds.
			SelectFont(fontName, fontSize, fontStyle);

			// measure font line height and ascent
			FontFamily fontFamily = GetFontFamily(fontName);
			int lineSpacing = fontFamily.GetLineSpacing(fontStyle);
			int emHeight = fontFamily.GetEmHeight(fontStyle);
			int cellAscent = fontFamily.GetCellAscent(fontStyle);
			// Line height in pixels is the design-unit spacing ratio times the em size in pixels.
			// Example: lineSpacing 2355 and emHeight 2048 at 12 pt and 96 DPI give 12/72*96 = 16
			// px per em, and 2355/2048*16 ≈ 18.4, rounded to 18.
			double textHeight = Math.Round(((double)lineSpacing / (double)emHeight) * ((fontSize / 72) * DpiY));
			double textAscent = Math.Round((cellAscent / (double)emHeight) * ((fontSize / 72) * DpiY));

			// measure string
			Interop.SIZE sizeChar = new Interop.SIZE();
			// Reference height for empty lines, which get zero width and the height of one
			// measured capital H.
			Interop.GetTextExtentPoint32(dc, "H", 1, out sizeChar);

			// Hard breaks come first; an empty string or a trailing newline yields an empty line
			// that still takes a row.
			List<string> lines = new List<string>(s.Split(NewLine, StringSplitOptions.None));
			List<Interop.SIZE> sizes = new List<Interop.SIZE>(lines.Count);
			for (int i = 0; i < lines.Count; ++i)
			{
				Interop.SIZE size = new Interop.SIZE();
				if (string.IsNullOrEmpty(lines[i]))
				{
					size.cx = 0;
					size.cy = sizeChar.cy;
				}
				else
					Interop.GetTextExtentPoint32(dc, lines[i], lines[i].Length, out size);
				sizes.Add(size);
			}

			// split lines that exceed the max width
			if (wrapText && maxWidth > 0)
			{
				Interop.ABCFloat[] abcFloatWidth = new Interop.ABCFloat[1];
				// i advances by hand: a split line is removed and replaced in place by its pieces,
				// and i then skips past all n of them.
				for (int i = 0; i < sizes.Count; )
				{
					Interop.SIZE sz = sizes[i];
					if (sz.cx > maxWidth)
					{
						// Each piece keeps the height of the line it came from.
						int runHeight = sizes[i].cy;
						string[] words = SplitText(lines[i]);
						lines.RemoveAt(i);
						sizes.RemoveAt(i);
						int n = 0;
						int firstWord = 0;
						for (int wi = 0; wi < words.Length; )
						{
							Interop.SIZE sizeAll = new Interop.SIZE();
							int lineWidth = 0;

							// Words are added while the running width is still within maxWidth, so
							// the loop exits either one word past the fit or at the end of the
							// words.
							for (; wi < words.Length && lineWidth <= maxWidth; wi++)
							{
								Interop.GetTextExtentPoint32(dc, words[wi], words[wi].Length, out sizeAll);
								lineWidth += sizeAll.cx;
							}

							// Back off the word that pushed the width over. Example with maxWidth
							// 100 and words 40, 5, 40, 5, 40 wide: the sums run 40, 45, 85, 90,
							// 130, so the fifth word is dropped and this piece keeps the first
							// four words at width 90.
							if (lineWidth > maxWidth)
							{
								wi--;
								lineWidth -= sizeAll.cx;
							}

							// Not even the first remaining word fits, so it is cut into character
							// chunks instead.
							if (wi == firstWord)
							{
								// do the same with characters
								string remaining = words[wi];
								while (remaining.Length > 0)
								{
									lineWidth = 0;
									int j = 0;
									while (j < remaining.Length)
									{
										Interop.GetCharABCWidthsFloat(dc, remaining[j], remaining[j], abcFloatWidth);
										// Advance width of one character as A + B + C spacing,
										// truncated to whole pixels.
										int abc = (int)(abcFloatWidth[0].abcfA + abcFloatWidth[0].abcfB + abcFloatWidth[0].abcfC);
										lineWidth += abc;
										// j != 0 makes each chunk take at least one character, so
										// a glyph wider than maxWidth still moves the loop
										// forward.
										if (lineWidth > maxWidth && j != 0)
										{
											lineWidth -= abc;
											break;
										}
										++j;
									}

									lines.Insert(i + n, remaining.Substring(0, j));
									sizes.Insert(i + n, new Interop.SIZE(lineWidth, runHeight));
									n++;

									remaining = remaining.Substring(j);
								}
								// The over-wide word has now been emitted entirely as chunks.
								wi++;
							}
							else
							{
								// Words firstWord to wi-1 are joined with no separator because
								// SplitText keeps whitespace runs as words of their own.
								lines.Insert(i + n, string.Join("", words, firstWord, wi - firstWord));
								sizes.Insert(i + n, new Interop.SIZE(lineWidth, runHeight));
								n++;
							}

							if (wi < words.Length)
							{
								// A whitespace word at a break point is skipped, so the next piece
								// does not start with spaces.
								if (char.IsWhiteSpace(words[wi], 0))
									wi++;
							}

							firstWord = wi;
						}
						i += n;
					}
					else
						++i;
					// Wrapping stops once maxWrapLines pieces are in place; lines after that are
					// left unsplit and are not counted below.
					if (i >= maxWrapLines)
						break;
				}
			}

			// calc final dimensions
			int w = 0, h = 0;
			// When wrapping, only the first maxWrapLines lines set the width and height; without
			// wrapping, all lines do.
			int maxWrapLine = sizes.Count;
			if (wrapText)
				maxWrapLine = Math.Min(maxWrapLines, maxWrapLine);
			for (int i = 0; i < maxWrapLine; ++i)
				w = Math.Max(w, sizes[i].cx);

			// Height uses the font's line spacing for each line rather than the measured cy
			// values, so it matches where DrawString places baselines.
			h = (int)(textHeight * maxWrapLine);

			return new Size(w, h);

		}

		/// <summary>
		/// Draws without wrapping or clipping; the return value is then always true.
		/// </summary>
		public bool DrawString(string s, string fontName, float fontSize, FontStyle fontStyle, Color color, Rectangle rect,
			HorizontalAlignment halign, VerticalAlignment valign)
		{
			return DrawString(s, fontName, fontSize, fontStyle, color, rect, halign, valign, false, Int32.MaxValue, null);
		}

		/// <summary>
		/// Lays out s as MeasureString does, using rect.Width as the wrap width, then draws each
		/// line with ExtTextOut on its baseline, aligned within rect. It returns false only when
		/// wrapping stopped with lines left past maxWrapLines. The DC's text alignment is restored
		/// at the end, but the font and text colour stay selected for later calls.
		/// </summary>
		public bool DrawString(string s, string fontName, float fontSize, FontStyle fontStyle, Color color, Rectangle rect, 
			HorizontalAlignment halign, VerticalAlignment valign, bool wrapText, int maxWrapLines, Rectangle? clipRect)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectFont(fontName, fontSize, fontStyle);
			// The text colour is set only when it differs from the last one this instance set.
			SelectText(color);

			// measure font line height and ascent
			FontFamily fontFamily = GetFontFamily(fontName);
			int lineSpacing = fontFamily.GetLineSpacing(fontStyle);
			int emHeight = fontFamily.GetEmHeight(fontStyle);
			int cellAscent = fontFamily.GetCellAscent(fontStyle);

			double textHeight = Math.Round(((double)lineSpacing / (double)emHeight) * ((fontSize / 72) * DpiY));
			double textAscent = Math.Round((cellAscent / (double)emHeight) * ((fontSize / 72) * DpiY));

			// measure string
			Interop.SIZE sizeChar = new Interop.SIZE();
			Interop.GetTextExtentPoint32(dc, "H", 1, out sizeChar);

			// prepare lines
			List<string> lines = new List<string>(s.Split(NewLine, StringSplitOptions.None));
			List<Interop.SIZE> sizes = new List<Interop.SIZE>(lines.Count);
			for (int i = 0; i < lines.Count; ++i)
			{
				Interop.SIZE size = new Interop.SIZE();
				if (string.IsNullOrEmpty(lines[i]))
				{
					size.cx = 0;
					size.cy = sizeChar.cy;
				}
				else
					Interop.GetTextExtentPoint32(dc, lines[i], lines[i].Length, out size);
				sizes.Add(size);
			}

			// split lines that exceed the max width
			bool allLinesFit = true;
			// Wrapping runs only with a positive rect width; with zero or negative width, lines
			// are drawn unsplit.
			if (wrapText)
			{
				if (rect.Width > 0)
				{
					Interop.ABCFloat[] abcFloatWidth = new Interop.ABCFloat[1];
					for (int i = 0; i < sizes.Count; )
					{
						Interop.SIZE sz = sizes[i];
						if (sz.cx > rect.Width)
						{
							int runHeight = sizes[i].cy;
							string[] words = SplitText(lines[i]);
							lines.RemoveAt(i);
							sizes.RemoveAt(i);
							int n = 0;
							int firstWord = 0;
							for (int wi = 0; wi < words.Length; )
							{
								Interop.SIZE sizeAll = new Interop.SIZE();
								int lineWidth = 0;

								for (; wi < words.Length && lineWidth <= rect.Width; wi++)
								{
									Interop.GetTextExtentPoint32(dc, words[wi], words[wi].Length, out sizeAll);
									lineWidth += sizeAll.cx;
								}

								if (lineWidth > rect.Width)
								{
									wi--;
									lineWidth -= sizeAll.cx;
								}

								if (wi == firstWord)
								{
									// do the same with characters
									string remaining = words[wi];
									while (remaining.Length > 0)
									{
										lineWidth = 0;
										int j = 0;
										while (j < remaining.Length)
										{
											Interop.GetCharABCWidthsFloat(dc, remaining[j], remaining[j], abcFloatWidth);
											int abc = (int)(abcFloatWidth[0].abcfA + abcFloatWidth[0].abcfB + abcFloatWidth[0].abcfC);
											lineWidth += abc;
											if (lineWidth > rect.Width && j != 0)
											{
												lineWidth -= abc;
												break;
											}
											++j;
										}

										lines.Insert(i + n, remaining.Substring(0, j));
										sizes.Insert(i + n, new Interop.SIZE(lineWidth, runHeight));
										n++;

										remaining = remaining.Substring(j);
									}
									wi++;
								}
								else
								{
									lines.Insert(i + n, string.Join("", words, firstWord, wi - firstWord));
									sizes.Insert(i + n, new Interop.SIZE(lineWidth, runHeight));
									n++;
								}

								if (wi < words.Length)
								{
									if (char.IsWhiteSpace(words[wi], 0))
										wi++;
								}

								firstWord = wi;
							}
							i += n;
						}
						else
							++i;

						// Wrapping stops at maxWrapLines; the caller is told the text was truncated
						// when lines remain past it.
						if (i >= maxWrapLines)
						{
							// i pieces are in place, and any list entries past maxWrapLines will
							// not be drawn, which the return value reports.
							allLinesFit = sizes.Count <= maxWrapLines;
							break;
						}
					}
				}
			}

			// Height of the visible block, used only for vertical alignment.
			int h = (int)(textHeight * Math.Min(maxWrapLines, sizes.Count));

			int y = 0;
			switch (valign)
			{
				// Example: rect.Height 100 and h 36 give Middle y = 101/2 - 36/2 = 50 - 18 = 32
				// and Bottom y = 101 - 36 = 65; Top keeps y = 0.
				case VerticalAlignment.Middle: y = (rect.Height + 1) / 2 - h / 2; break;
				case VerticalAlignment.Bottom: y = (rect.Height + 1) - h; break;
			}
			// ExtTextOut is asked to clip only when clipRect is given; otherwise an empty RECT is
			// passed along unused.
			Interop.TextOutOptions options = clipRect.HasValue ?
				Interop.TextOutOptions.Clipped :
				Interop.TextOutOptions.None;
			Interop.RECT iClipRect = clipRect == null ? new Interop.RECT() : new Interop.RECT(clipRect.Value);

			// these options are used if text should be aligned in a specific manner
			Interop.TextAligns oldTextAlignMode = TextAlign;
			// With Baseline alignment, the y given to ExtTextOut is the baseline, which is why y
			// moves down by the ascent before each line and by the rest of the line spacing after
			// it.
			TextAlign = Interop.TextAligns.Baseline;

			for (int i = 0; i < Math.Min(maxWrapLines, lines.Count); ++i)
			{
				Interop.SIZE sz = sizes[i];
				int runLineSpacing = (int)textHeight;
				int runAscent = (int)textAscent;

				y += runAscent;
				int x = 0;
				switch (halign)
				{
					// Example: rect.Width 200 and a 50 px line give Center x = 201/2 - 25 = 75 and
					// Right x = 201 - 50 = 151.
					case HorizontalAlignment.Center: x = (rect.Width + 1) / 2 - sz.cx / 2; break;
					case HorizontalAlignment.Right: x = (rect.Width + 1) - sz.cx; break;
				}
				Interop.ExtTextOut(dc, rect.X + x, rect.Y + y, options, ref iClipRect, lines[i], lines[i].Length, null);
				y += runLineSpacing - runAscent;
			}

			TextAlign = oldTextAlignMode;
			return allLinesFit;
		}

		/// <summary>
		/// Unwrapped measure of formatted text with no line limit.
		/// </summary>
		public Size MeasureFormattedText(FormattedText text, string fontName, float fontSize, FontStyle fontStyle)
		{
			return MeasureFormattedText(text, fontName, fontSize, fontStyle, Int32.MaxValue, false, Int32.MaxValue);
		}

		/// <summary>
		/// Measures a sequence of runs, each of which may override the base font name, size, bold
		/// and italic. Lines are built as a flat list of pieces, one per run fragment, with null
		/// entries marking line breaks, and runIndices maps each piece to its run (-1 for breaks).
		/// lineAscents and lineDescents get one entry per finished line: the largest line spacing
		/// and the largest cell ascent among the fonts on it. Height sums the first maxWrapLines
		/// spacings, and width is the widest sum of pieces between breaks over all lines built.
		/// </summary>
		public Size MeasureFormattedText(FormattedText text, string fontName, float fontSize, FontStyle fontStyle, int maxWidth, bool wrapText, int maxWrapLines)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectFont(fontName, fontSize, fontStyle);

			// measure font line height and ascent
			FontFamily fontFamily = GetFontFamily(fontName);
			int lineSpacing = fontFamily.GetLineSpacing(fontStyle);
			int emHeight = fontFamily.GetEmHeight(fontStyle);
			int cellAscent = fontFamily.GetCellAscent(fontStyle);
			double textHeight = Math.Round(((double)lineSpacing / (double)emHeight) * ((fontSize / 72) * DpiY));
			double textAscent = Math.Round((cellAscent / (double)emHeight) * ((fontSize / 72) * DpiY));

			Interop.SIZE sizeChar = new Interop.SIZE();
			Interop.GetTextExtentPoint32(dc, "H", 1, out sizeChar);

			string curFontName = fontName;
			float curFontSize = fontSize;
			// Base bold and italic, taken from fontStyle, which each run's overrides are compared
			// against.
			bool curFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
			bool curFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;

			List<string> lines = new List<string>();
			List<Interop.SIZE> sizes = new List<Interop.SIZE>();
			List<int> runIndices = new List<int>();
			List<double> lineAscents = new List<double>();
			List<double> lineDescents = new List<double>();

			// currLineSpacing and currCellAscent are the metrics of the font now selected; the max
			// values grow as taller fonts join the current line and reset to the current font at
			// each break.
			double currLineSpacing = textHeight;
			double maxLineSpacing = currLineSpacing;
			double currCellAscent = textAscent;
			double maxLineDescent = currCellAscent;
			// x is the width already used on the current line, so a run that follows without a
			// newline continues where the previous one ended.
			double x = 0;

			for (int ri = 0; ri < text.Runs.Count; ri++)
			{
				var run = text.Runs[ri];
				// Empty runs contribute nothing, not even a font change.
				if (string.IsNullOrEmpty(run.Text))
					continue;

				var runFontName = fontName;
				if (!string.IsNullOrEmpty(run.FontName))
					runFontName = run.FontName;
				var runFontSize = fontSize;
				if (run.FontSize.HasValue)
					runFontSize = run.FontSize.Value;
				bool runFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
				if (run.FontBold.HasValue)
					runFontBold = run.FontBold.Value;
				bool runFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;
				if (run.FontItalic.HasValue)
					runFontItalic = run.FontItalic.Value;

				// Snapshot of the line metrics before this run's font is counted, used when the
				// line breaks before any of this run's text lands on it.
				var prevMaxLineSpacing = maxLineSpacing;
				var prevMaxLineDescent = maxLineDescent;

				// prepare lines
				if (runFontName != curFontName || runFontSize != curFontSize || runFontBold != curFontBold || runFontItalic != curFontItalic)
				{
					var runFontStyle = run.FontStyle;
					this.SelectFont(runFontName, runFontSize, runFontStyle);

					var runFontFamily = GetFontFamily(runFontName);
					int runLineSpacing = runFontFamily.GetLineSpacing(runFontStyle);
					int runEmHeight = runFontFamily.GetEmHeight(runFontStyle);
					int runCellAscent = runFontFamily.GetCellAscent(runFontStyle);
					currLineSpacing = Math.Round(((double)runLineSpacing / (double)runEmHeight) * ((runFontSize / 72) * DpiY));
					maxLineSpacing = Math.Max(maxLineSpacing, currLineSpacing);
					currCellAscent = Math.Round((runCellAscent / (double)runEmHeight) * ((runFontSize / 72) * DpiY));
					maxLineDescent = Math.Max(maxLineDescent, currCellAscent);

					curFontName = runFontName;
					curFontSize = runFontSize;
					curFontBold = runFontBold;
					curFontItalic = runFontItalic;
				}

				// Each newline inside a run ends the current line; pieces from the same run on
				// different lines all map to ri.
				var runLines = run.Text.Split(NewLine, StringSplitOptions.None);
				for (int i = 0; i < runLines.Length; ++i)
				{
					var rl = runLines[i];
					Interop.SIZE sz = new Interop.SIZE();
					if (string.IsNullOrEmpty(rl))
					{
						sz.cx = 0;
						sz.cy = sizeChar.cy;
					}
					else
						Interop.GetTextExtentPoint32(dc, runLines[i], runLines[i].Length, out sz);

					// A fragment is split only when it would carry the line past maxWidth,
					// counting the width x already used by earlier runs.
					if (wrapText && x + sz.cx > maxWidth)
					{
						int runHeight = sz.cy;
						string[] words = SplitText(rl);
						Interop.ABCFloat[] abcFloatWidth = new Interop.ABCFloat[1];
						int firstWord = 0;

						for (int wi = 0; wi < words.Length; )
						{
							Interop.SIZE sizeAll = new Interop.SIZE();
							double lineWidth = x;
							bool allFit = true;

							// Unlike the plain-text loop, a word is always added before the check,
							// and a whitespace word never counts as overflowing, so trailing
							// spaces may hang past maxWidth.
							while (wi < words.Length)
							{
								var word = words[wi];
								Interop.GetTextExtentPoint32(dc, word, word.Length, out sizeAll);
								lineWidth += sizeAll.cx;
								wi++;
								if (lineWidth > maxWidth && !StringExtensions.IsWhitespace(word))
								{
									allFit = false;
									break;
								}
							}

							// Back off the overflowing word, but only if at least one word of this
							// pass was taken.
							if (wi > firstWord && !allFit)
							{
								wi--;
								lineWidth -= sizeAll.cx;
							}

							if (wi == firstWord)
							{
								// no words fit within maxWidth

								// first, push current line
								if (x != 0)
								{
									lines.Add(null);
									sizes.Add(new Interop.SIZE());
									runIndices.Add(-1);
									lineAscents.Add(prevMaxLineSpacing);
									lineDescents.Add(prevMaxLineDescent);

									maxLineSpacing = currLineSpacing;
									maxLineDescent = currCellAscent;
									x = 0;
									continue;
								}

								// do the same with characters
								string remainingInThisRun = words[wi];
								// A whitespace remainder is never broken and is emitted as one
								// piece, however wide.
								bool remainingIsWhitespace = StringExtensions.IsWhitespace(remainingInThisRun);
								while (remainingInThisRun.Length > 0)
								{
									var lineWidthInThisRun = x;
									int j = 0;
									allFit = true;
									for (; j < remainingInThisRun.Length; j++)
									{
										Interop.GetCharABCWidthsFloat(dc, remainingInThisRun[j], remainingInThisRun[j], abcFloatWidth);
										int abc = (int)(abcFloatWidth[0].abcfA + abcFloatWidth[0].abcfB + abcFloatWidth[0].abcfC);
										lineWidthInThisRun += abc;
										// A character may overflow only when it is the first on an
										// empty line; otherwise it is held back for the next line.
										if (lineWidthInThisRun > maxWidth && (j != 0 || x != 0) && 
											!remainingIsWhitespace)
										{
											lineWidthInThisRun -= abc;
											allFit = false;
											break;
										}
									}

									if (j != 0)
									{
										lines.Add(remainingInThisRun.Substring(0, j));
										// Piece width is the growth from x, not the absolute
										// position on the line.
										sizes.Add(new Interop.SIZE((int)(lineWidthInThisRun - x), runHeight));
										runIndices.Add(ri);
										x = (int)lineWidthInThisRun;
									}

									if (!allFit)
									{
										// must break the line
										lines.Add(null);
										sizes.Add(new Interop.SIZE());
										runIndices.Add(-1);
										// If nothing from this run was placed, the closed line
										// gets the metrics it had before this run's font.
										if (j == 0)
										{
											lineAscents.Add(prevMaxLineSpacing);
											lineDescents.Add(prevMaxLineDescent);
										}
										else
										{
											lineAscents.Add(maxLineSpacing);
											lineDescents.Add(maxLineDescent);
										}

										maxLineSpacing = currLineSpacing;
										maxLineDescent = currCellAscent;
										x = 0;
									}

									// Once maxWrapLines lines are closed, layout stops, and the
									// checks that follow end the word and run loops as well.
									if (lineAscents.Count >= maxWrapLines)
										break;

									remainingInThisRun = remainingInThisRun.Substring(j);
									remainingIsWhitespace = StringExtensions.IsWhitespace(remainingInThisRun);
								}

								wi++;
							}
							else
							{
								// The fitting words become one piece, and if words remain, the
								// line is closed right after it.
								lines.Add(string.Join("", words, firstWord, wi - firstWord));
								sizes.Add(new Interop.SIZE((int)(lineWidth - x), runHeight));
								runIndices.Add(ri);
								x = (int)lineWidth;

								if (wi != words.Length)
								{
									lines.Add(null);
									sizes.Add(new Interop.SIZE());
									runIndices.Add(-1);
									lineAscents.Add(maxLineSpacing);
									lineDescents.Add(maxLineDescent);

									maxLineSpacing = currLineSpacing;
									maxLineDescent = currCellAscent;
									x = 0;
								}
							}

							if (lineAscents.Count >= maxWrapLines)
								break;

							firstWord = wi;

						} // split words loop
					}
					else
					{
						lines.Add(rl);
						sizes.Add(sz);
						runIndices.Add(ri);
						x += sz.cx;
					}

					// Each newline inside the run closes the current line with its accumulated
					// metrics.
					if (i != runLines.Length - 1)
					{
						lines.Add(null);
						sizes.Add(new Interop.SIZE());
						runIndices.Add(-1);
						lineAscents.Add(maxLineSpacing);
						lineDescents.Add(maxLineDescent);

						maxLineSpacing = currLineSpacing;
						maxLineDescent = currCellAscent;
						x = 0;
					}
				} // runLines loop

				if (lineAscents.Count >= maxWrapLines)
					break;
			} // runs loop

			// The last line is closed here, so lineAscents always has one more entry than there
			// are break markers.
			lineAscents.Add(maxLineSpacing);
			lineDescents.Add(maxLineDescent);

			// calc final dimensions
			int h = 0;
			// Each line adds its tallest line spacing. Example: an 18 px line followed by a line
			// that mixes in a 37 px font sums to 55.
			for (int i = 0; i < Math.Min(maxWrapLines, lineAscents.Count); ++i)
				h += (int)lineAscents[i];

			int w = 0, rw = 0;
			// Null markers end a line; the widths of the pieces between them add up because the
			// pieces sit side by side.
			for (int i = 0; i < lines.Count; ++i)
			{
				if (lines[i] == null)
				{
					// line break
					w = Math.Max(w, rw);
					rw = 0;
					continue;
				}
				
				rw += sizes[i].cx;
			}
			
			w = Math.Max(w, rw);

			return new Size(w, h);
		} // MeasureFormattedText

		/// <summary>
		/// Draws formatted text with the layout of MeasureFormattedText, wrapping at rect.Width.
		/// Each line is aligned by its total width and placed on a baseline taken from its own
		/// metrics. The font and colour are switched only when the run changes. Returns false when
		/// layout stopped at maxWrapLines.
		/// </summary>
		public bool DrawFormattedText(FormattedText text, string fontName, float fontSize, FontStyle fontStyle, Color color, Rectangle rect,
			HorizontalAlignment halign, VerticalAlignment valign, bool wrapText, int maxWrapLines, Rectangle? clipRect)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectFont(fontName, fontSize, fontStyle);
			SelectText(color);

			// measure font line height and ascent
			FontFamily fontFamily = GetFontFamily(fontName);
			int lineSpacing = fontFamily.GetLineSpacing(fontStyle);
			int emHeight = fontFamily.GetEmHeight(fontStyle);
			int cellAscent = fontFamily.GetCellAscent(fontStyle);

			double textHeight = Math.Round(((double)lineSpacing / (double)emHeight) * ((fontSize / 72) * DpiY));
			double textAscent = Math.Round((cellAscent / (double)emHeight) * ((fontSize / 72) * DpiY));

			// measure string
			Interop.SIZE sizeChar = new Interop.SIZE();
			Interop.GetTextExtentPoint32(dc, "H", 1, out sizeChar);

			string curFontName = fontName;
			float curFontSize = fontSize;
			bool curFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
			bool curFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;

			// prepare lines
			bool allLinesFit = true;
			List<string> lines = new List<string>();
			List<Interop.SIZE> sizes = new List<Interop.SIZE>();
			List<int> runIndices = new List<int>();
			List<double> lineAscents = new List<double>();
			List<double> lineDescents = new List<double>();

			double currLineSpacing = textHeight;
			double maxLineSpacing = currLineSpacing;
			double currCellAscent = textAscent;
			double maxLineDescent = currCellAscent;
			double x = 0;

			for (int ri = 0; ri < text.Runs.Count; ri++)
			{
				var run = text.Runs[ri];
				if (string.IsNullOrEmpty(run.Text))
					continue;
				
				var runFontName = fontName;
				if (!string.IsNullOrEmpty(run.FontName))
					runFontName = run.FontName;
				var runFontSize = fontSize;
				if (run.FontSize.HasValue)
					runFontSize = run.FontSize.Value;
				bool runFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
				if (run.FontBold.HasValue)
					runFontBold = run.FontBold.Value;
				bool runFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;
				if (run.FontItalic.HasValue)
					runFontItalic = run.FontItalic.Value;

				var prevMaxLineSpacing = maxLineSpacing;
				var prevMaxLineDescent = maxLineDescent;

				// prepare lines
				if (runFontName != curFontName || runFontSize != curFontSize || runFontBold != curFontBold || runFontItalic != curFontItalic)
				{
					var runFontStyle = run.FontStyle;
					this.SelectFont(runFontName, runFontSize, runFontStyle);

					var runFontFamily = GetFontFamily(runFontName);
					var runLineSpacing = runFontFamily.GetLineSpacing(runFontStyle);
					var runEmHeight = runFontFamily.GetEmHeight(runFontStyle);
					var runCellAscent = runFontFamily.GetCellAscent(runFontStyle);
					currLineSpacing = Math.Round(((double)runLineSpacing / (double)runEmHeight) * ((runFontSize / 72) * DpiY));
					maxLineSpacing = Math.Max(maxLineSpacing, currLineSpacing);
					currCellAscent = Math.Round((runCellAscent / (double)runEmHeight) * ((runFontSize / 72) * DpiY));
					maxLineDescent = Math.Max(maxLineDescent, currCellAscent);

					curFontName = runFontName;
					curFontSize = runFontSize;
					curFontBold = runFontBold;
					curFontItalic = runFontItalic;
				}

				var runLines = run.Text.Split(NewLine, StringSplitOptions.None);
				for (int i = 0; i < runLines.Length; ++i)
				{
					var rl = runLines[i];
					Interop.SIZE sz = new Interop.SIZE();
					if (string.IsNullOrEmpty(rl))
					{
						sz.cx = 0;
						sz.cy = sizeChar.cy;
					}
					else
						Interop.GetTextExtentPoint32(dc, runLines[i], runLines[i].Length, out sz);

					// Without wrapping, every fragment is placed whole and only newlines start new
					// lines.
					if (wrapText)
					{
						if (x + sz.cx > rect.Width)
						{
							int runHeight = sz.cy;
							string[] words = SplitText(rl);
							Interop.ABCFloat[] abcFloatWidth = new Interop.ABCFloat[1];
							int firstWord = 0;
							for (int wi = 0; wi < words.Length; )
							{
								Interop.SIZE sizeAll = new Interop.SIZE();
								double lineWidth = x;
								bool allFit = true;

								while (wi < words.Length)
								{
									var word = words[wi];
									Interop.GetTextExtentPoint32(dc, word, word.Length, out sizeAll);
									lineWidth += sizeAll.cx;
									wi++;
									if (lineWidth > rect.Width && !StringExtensions.IsWhitespace(word))
									{
										allFit = false;
										break;
									}
								}

								if (wi > firstWord && !allFit)
								{
									wi--;
									lineWidth -= sizeAll.cx;
								}

								if (wi == firstWord)
								{
									// no words fit within line width
									
									// first, push current line
									if (x != 0)
									{
										lines.Add(null);
										sizes.Add(new Interop.SIZE());
										runIndices.Add(-1);
										lineAscents.Add(prevMaxLineSpacing);
										lineDescents.Add(prevMaxLineDescent);
										
										maxLineSpacing = currLineSpacing;
										maxLineDescent = currCellAscent;
										x = 0;
										continue;
									}

									// do the same with characters
									string remainingInThisRun = words[wi];
									bool remainingIsWhitespace = StringExtensions.IsWhitespace(remainingInThisRun);
									while (remainingInThisRun.Length > 0)
									{
										double lineWidthInThisRun = x;
										int j = 0;
										allFit = true;
										for (; j < remainingInThisRun.Length; ++j)
										{
											Interop.GetCharABCWidthsFloat(dc, remainingInThisRun[j], remainingInThisRun[j], abcFloatWidth);
											int abc = (int)(abcFloatWidth[0].abcfA + abcFloatWidth[0].abcfB + abcFloatWidth[0].abcfC);
											lineWidthInThisRun += abc;
											if (lineWidthInThisRun > rect.Width && (j != 0 || x != 0) && 
												!remainingIsWhitespace)
											{
												lineWidthInThisRun -= abc;
												allFit = false;
												break;
											}
										}

										if (j != 0)
										{
											lines.Add(remainingInThisRun.Substring(0, j));
											sizes.Add(new Interop.SIZE((int)(lineWidthInThisRun - x), runHeight));
											runIndices.Add(ri);
											x = (int)lineWidthInThisRun;
										}

										if (!allFit)
										{
											// must break the line
											
											lines.Add(null);
											sizes.Add(new Interop.SIZE());
											runIndices.Add(-1);
											if (j == 0)
											{
												lineAscents.Add(prevMaxLineSpacing);
												lineDescents.Add(prevMaxLineDescent);
											}
											else
											{
												lineAscents.Add(maxLineSpacing);
												lineDescents.Add(maxLineDescent);
											}

											maxLineSpacing = currLineSpacing;
											maxLineDescent = currCellAscent;
											x = 0;
										}

										// Reaching the line limit marks the text as truncated for
										// the return value.
										if (lineAscents.Count >= maxWrapLines)
										{
											allLinesFit = false;
											break;
										}

										remainingInThisRun = remainingInThisRun.Substring(j);
										remainingIsWhitespace = StringExtensions.IsWhitespace(remainingInThisRun);
									}

									wi++;
								}
								else
								{									
									lines.Add(string.Join("", words, firstWord, wi - firstWord));
									sizes.Add(new Interop.SIZE((int)(lineWidth - x), runHeight));
									runIndices.Add(ri);
									x = (int)lineWidth;

									if (wi != words.Length)
									{
										lines.Add(null);
										sizes.Add(new Interop.SIZE());
										runIndices.Add(-1);
										lineAscents.Add(maxLineSpacing);
										lineDescents.Add(maxLineDescent);

										maxLineSpacing = currLineSpacing;
										maxLineDescent = currCellAscent;
										x = 0;
									}
								}

								if (lineAscents.Count >= maxWrapLines)
								{
									allLinesFit = false;
									break;
								}
								
								firstWord = wi;

							} // split words loop
						}
						else
						{
							lines.Add(rl);
							sizes.Add(sz);
							runIndices.Add(ri);
							x += sz.cx;
						}
					} // wrapText
					else
					{
						lines.Add(rl);
						sizes.Add(sz);
						runIndices.Add(ri);
						x += sz.cx;
					}

					if (i != runLines.Length - 1)
					{
						lines.Add(null);
						sizes.Add(new Interop.SIZE());
						runIndices.Add(-1);
						lineAscents.Add(maxLineSpacing);
						lineDescents.Add(maxLineDescent);

						maxLineSpacing = currLineSpacing;
						maxLineDescent = currCellAscent;
						x = 0;
					}
				} // runLines loop

				if (lineAscents.Count >= maxWrapLines)
				{
					allLinesFit = false;
					break;
				}
			} // runs loop

			lineAscents.Add(maxLineSpacing);
			lineDescents.Add(maxLineDescent);

			int h = 0;
			// Height of the first maxWrapLines lines, used for vertical alignment.
			int summedLines = 0;
			while (summedLines < Math.Min(maxWrapLines, lineAscents.Count))
				h += (int)lineAscents[summedLines++];

			int y = 0;
			switch (valign)
			{
				case VerticalAlignment.Middle: y = (rect.Height + 1) / 2 - h / 2; break;
				case VerticalAlignment.Bottom: y = (rect.Height + 1) - h; break;
			}
			
			var options = clipRect.HasValue ? Interop.TextOutOptions.Clipped : Interop.TextOutOptions.None;
			var iClipRect = clipRect == null ? new Interop.RECT() : new Interop.RECT(clipRect.Value);

			// these options are used if text should be aligned in a specific manner
			var oldTextAlignMode = TextAlign;
			TextAlign = Interop.TextAligns.Baseline;

			// Draw-time font state restarts from the base values; curRunIdx -1 forces the first
			// piece to resolve its run.
			int curRunIdx = -1;
			curFontName = fontName;
			curFontSize = fontSize;
			curFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
			curFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;
			// The base colour was set by SelectText above, so a run without its own colour needs
			// no change.
			var curColor = color;
			
			// li walks pieces and lineNumber walks finished lines; the inner loop consumes one line's
			// pieces and stops on its null break marker.
			for (int li = 0, lineNumber = 0; li < lines.Count; li++)
			{
				// First pass over the line's pieces, up to the next null marker, to get the width
				// used for horizontal alignment.
				int lineWidth = 0;
				for (int i = li; i < lines.Count; i++)
				{
					if (lines[i] == null)
						break;
					lineWidth += sizes[i].cx;
				}

				// lineAscents entries hold line spacing and lineDescents entries hold cell ascent,
				// so here they give the line's height and its baseline offset from the top.
				var runLineSpacing = (int)lineAscents[lineNumber];
				var runAscent = (int)lineDescents[lineNumber];

				y += runAscent;
				int textX = 0;
				switch (halign)
				{
					case HorizontalAlignment.Center: textX = (rect.Width + 1) / 2 - lineWidth / 2; break;
					case HorizontalAlignment.Right: textX = (rect.Width + 1) - lineWidth; break;
				}

				// Second pass draws the pieces left to right; li stops on the null marker, which
				// the outer li++ then skips.
				for (; li < lines.Count; li++)
				{
					var line = lines[li];
					if (line == null)		// same as Run.Text == Environment.NewLine
						break;

					var runIdx = runIndices[li];
					// Run attributes are resolved only when a piece comes from a different run
					// than the one before it.
					if (runIdx != curRunIdx)
					{
						var run = text.Runs[runIdx];

						string runFontName = fontName;
						if (!string.IsNullOrEmpty(run.FontName))
							runFontName = run.FontName;

						float runFontSize = fontSize;
						if (run.FontSize.HasValue)
							runFontSize = run.FontSize.Value;

						bool runFontBold = (fontStyle & FontStyle.Bold) == FontStyle.Bold;
						if (run.FontBold.HasValue)
							runFontBold = run.FontBold.Value;

						bool runFontItalic = (fontStyle & FontStyle.Italic) == FontStyle.Italic;
						if (run.FontItalic.HasValue)
							runFontItalic = run.FontItalic.Value;

						var runColor = color;
						if (run.Color != null)
							runColor = run.Color.Value;

						if (runFontName != curFontName || runFontSize != curFontSize || runFontBold != curFontBold || runFontItalic != curFontItalic)
						{
							SelectFont(runFontName, runFontSize, run.FontStyle);
							curFontName = runFontName;
							curFontSize = runFontSize;
							curFontBold = runFontBold;
							curFontItalic = runFontItalic;
						}

						if (runColor != curColor)
						{
							SelectText(runColor);
							curColor = runColor;
						}

						curRunIdx = runIdx;
					}

					// At most 500 characters of a piece are passed to ExtTextOut.
					Interop.ExtTextOut(dc, rect.X + textX, rect.Y + y, options, ref iClipRect, line, Math.Min(500, line.Length), null);
					
					// The next piece starts where this one's measured width ends.
					textX += sizes[li].cx;
				}

				y += runLineSpacing - runAscent;
				// Drawing ends after maxWrapLines lines, even if more pieces were laid out.
				if (++lineNumber >= maxWrapLines)
					break;

				continue;
			}

			TextAlign = oldTextAlignMode;
			return allLinesFit;
		} // DrawFormattedText

		#region Selection

		/// <summary>
		/// Font handles created by SelectFont, keyed by name, size and style, and deleted in
		/// Dispose.
		/// </summary>
		private Dictionary<FontKey, IntPtr> fonts;
		/// <summary>
		/// Key of the font this instance has selected into the DC; null until the first SelectFont.
		/// </summary>
		private FontKey currFont;
		/// <summary>
		/// The DC's own font before the first SelectFont, restored in Dispose.
		/// </summary>
		private IntPtr? originalFont;
		/// <summary>
		/// Cache cap: once 50 fonts are held, new ones are used uncached and deleted when replaced.
		/// </summary>
		private const int maxCachedFonts = 50;

		private Dictionary<string, FontFamily> fontFamilies;
		/// <summary>
		/// Returns the cached FontFamily for name, or creates and caches it on first use; the
		/// families stay alive until Dispose.
		/// </summary>
		private FontFamily GetFontFamily(string name)
		{
			FontFamily res = null;
			if (fontFamilies.TryGetValue(name, out res))
				return res;

			res = new FontFamily(name);
			fontFamilies.Add(name, res);

			return res;
		}
	
		/// <summary>
		/// textColor is the DC's colour before the first change, kept for Dispose; newTextColor is
		/// the colour this instance last set.
		/// </summary>
		private int? textColor, newTextColor;

		private PenKey currPen;
		/// <summary>
		/// The original pen and brush, saved the first time one is replaced and restored in
		/// Dispose.
		/// </summary>
		private IntPtr? originalPen;

		private BrushKey currBrush;
		private IntPtr? originalBrush;

		private Interop.BackgroundMode textBackgroundMode;
		/// <summary>
		/// Background colour before the first FillRectangle, restored in Dispose.
		/// </summary>
		private uint? originalBkColor;

		/// <summary>
		/// SetTextColor runs only when the COLORREF differs from the last one set, and the DC's
		/// prior colour is captured only on the first call.
		/// </summary>
		private void SelectText(Color c)
		{
			int rgb = Interop.ToRgb(c);
			if (newTextColor == null || newTextColor != rgb)
			{
				var prevTextColor = Interop.SetTextColor(dc, rgb);
				if (newTextColor == null)
					this.textColor = prevTextColor;
				newTextColor = rgb;
			}
		}

		/// <summary>
		/// Creates and selects a GDI pen for a new colour, width and dash style; asking for the
		/// current pen again does nothing. The pen displaced by the first selection is the DC's own
		/// and is kept for Dispose, while any pen displaced later was created here and is deleted.
		/// </summary>
		private void SelectPen(Color c, int size, DashStyle style)
		{
			if (currPen == null || !currPen.Equals(c, size, style))
			{
				var newPen = new PenKey(c, size, style);
				var hNewPen = newPen.Create();
				IntPtr hCurrentPen = Interop.SelectObject(dc, hNewPen);
				if (currPen == null)
					originalPen = hCurrentPen;
				else
					Interop.DeleteObject(hCurrentPen);
				currPen = newPen;
			}
		}

		/// <summary>
		/// Same scheme as SelectPen, for brushes; Color.Transparent selects the stock null brush,
		/// so shapes are outlined without a fill.
		/// </summary>
		private void SelectBrush(Color c)
		{
			if (currBrush == null || !currBrush.Equals(c))
			{
				var newBrush = new BrushKey(c);
				var hNewBrush = newBrush.Create();
				var hCurrentBrush = Interop.SelectObject(dc, hNewBrush);
				if (currBrush == null)
					originalBrush = hCurrentBrush;
				else
					Interop.DeleteObject(hCurrentBrush);
				currBrush = newBrush;
			}
		}

		/// <summary>
		/// Selects a font by name, size and style, reusing a cached handle when the key matches.
		/// The displaced font is deleted only when it is neither the DC's original nor in the
		/// cache. Example: with 50 fonts cached, a 51st is created, selected, and deleted when the
		/// next different font replaces it.
		/// </summary>
		private void SelectFont(string name, float size, FontStyle style)
		{
			if (currFont == null || !currFont.Equals(name, size, style))
			{
				var newFont = new FontKey(name, size, style);
				IntPtr hNewFont = IntPtr.Zero;
				if (!fonts.TryGetValue(newFont, out hNewFont))
				{
					hNewFont = newFont.Create();

					// put into cache
					if (fonts.Count != maxCachedFonts)
						fonts.Add(newFont, hNewFont);
				}

				var hCurrentFont = Interop.SelectObject(dc, hNewFont);
				if (currFont == null)
					originalFont = hCurrentFont;
				else if (!fonts.ContainsKey(currFont))
					Interop.DeleteObject(hCurrentFont);
				currFont = newFont;
			}			
		}
		#endregion
		#endregion

		#region Other stuff
		/// <summary>
		/// Splits text into alternating runs of non-whitespace and whitespace, keeping every
		/// character, so joining the parts rebuilds the text. Example: "ab  cd" gives "ab", "  ",
		/// "cd". An empty string gives no words.
		/// </summary>
		private static string[] SplitText(string text)
		{
			var res = new List<string>();

			if (text.Length == 0)
				return new string[] { };

			int i = 0;
			// The first character seeds the first word and decides whether it is a whitespace run.
			StringBuilder currWord = new StringBuilder(text[0].ToString());
			bool lastWhitespace = Char.IsWhiteSpace(text[0]);
			while (++i < text.Length)
			{
				var ch = text[i];
				if (Char.IsWhiteSpace(ch))
				{
					if (lastWhitespace)
						currWord.Append(ch);
					else
					{
						res.Add(currWord.ToString());
						currWord = new StringBuilder(ch.ToString());
						lastWhitespace = true;
					}
				}
				else
				{
					if (lastWhitespace)
					{
						res.Add(currWord.ToString());
						currWord = new StringBuilder(ch.ToString());
						lastWhitespace = false;
					}
					else
						currWord.Append(ch);
				}
			}

			res.Add(currWord.ToString());
			return res.ToArray();
		}
		
		/// <summary>
		/// Draws one segment with a pen of the given colour, width and dash style; GDI's LineTo
		/// leaves out the end point.
		/// </summary>
		public void DrawLine(int x1, int y1, int x2, int y2, Color color, int size, DashStyle style)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectPen(color, size, style);
			Interop.MoveToEx(dc, x1, y1, IntPtr.Zero);
			Interop.LineTo(dc, x2, y2);
		}

		/// <summary>
		/// Outlines rect with the pen and a null brush, so the interior is left untouched.
		/// </summary>
		public void DrawRectangle(Rectangle rect, Color color, int size, DashStyle style)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectPen(color, size, style);
			SelectBrush(Color.Transparent);

			Interop.Rectangle(dc,
				rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		/// <summary>
		/// Same as the Rectangle overload, taking the edges directly.
		/// </summary>
		public void DrawRectangle(int left, int top, int right, int bottom, Color color, int size, DashStyle style)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			SelectPen(color, size, style);
			SelectBrush(Color.Transparent);

			Interop.Rectangle(dc,
				left, top, right, bottom);
		}

		/// <summary>
		/// Fills rect by an opaque ExtTextOut with no text, which paints the rectangle in the
		/// background colour. The background colour stays changed afterwards; only the first
		/// previous value is kept for Dispose.
		/// </summary>
		public void FillRectangle(Rectangle rect, Color color)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			var r = new Interop.RECT(rect);
			var prevBkTextColor = Interop.SetBkColor(dc, Interop.ToRgb(color));
			Interop.ExtTextOut(dc, 0, 0, Interop.TextOutOptions.Opaque, ref r, null, 0, null);

			if (originalBkColor == null)
				originalBkColor = prevBkTextColor;
		}

		public void FillPolygon(Point[] points, Color color)
		{
			if (dc == IntPtr.Zero)
				throw new InvalidOperationException(StringTable.ReadString(1));

			// The null pen leaves only the brush, so the polygon is filled without an outline.
			SelectPen(Color.Transparent, 0, DashStyle.Solid);
			SelectBrush(color);

			Interop.POINT[] iPoints = new Interop.POINT[points.Length];
			for (int i = 0; i < points.Length; ++i)
				iPoints[i] = (Interop.POINT)points[i];
			Interop.Polygon(dc, iPoints, iPoints.Length);
		}

		/// <summary>
		/// Only Bitmap images are drawn, and any other Image type is ignored. The bitmap is turned
		/// into an offscreen bitmap for this DC, drawn at x, y, and released right away.
		/// </summary>
		public void DrawImage(Image image, int x, int y)
		{
			Bitmap asBitmap = image as Bitmap;
			if (asBitmap == null)
				return;

			using (var offscreenBitmap = OffscreenBitmap.Create(dc, asBitmap))
				offscreenBitmap.Draw(dc, x, y);
		}

		/// <summary>
		/// Same as the overload above, drawn into rect.
		/// </summary>
		public void DrawImage(Image image, Rectangle rect)
		{
			Bitmap asBitmap = image as Bitmap;
			if (asBitmap == null)
				return;

			using (var offscreenBitmap = OffscreenBitmap.Create(dc, asBitmap))
			{
				offscreenBitmap.Draw(dc, rect);
			}
		}

		/// <summary>
		/// Changes the DC's clip region: Intersect and Exclude narrow it by rect, and Replace makes
		/// rect the whole clip. Any other mode throws NotImplementedException.
		/// </summary>
		public void SetClip(Rectangle rect, CombineMode mode)
		{
			switch (mode)
			{
				case CombineMode.Intersect:
					Interop.IntersectClipRect(dc, rect.Left, rect.Top, rect.Right, rect.Bottom);
					break;
				case CombineMode.Exclude:
					Interop.ExcludeClipRect(dc, rect.Left, rect.Top, rect.Right, rect.Bottom);
					break;
				case CombineMode.Replace:
					IntPtr hRgn = Interop.CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom);
					// SelectClipRgn uses a copy of the region, so the handle is deleted
					// immediately.
					Interop.SelectClipRgn(dc, hRgn);
					Interop.DeleteObject(hRgn);
					break;
				default:
					throw new NotImplementedException();
			}
		}
		
		/// <summary>
		/// Holds a copy of a DC's clip region between Save and Restore.
		/// </summary>
		private class ClipState
		{
			IntPtr clipRgn;

			public ClipState()
			{
			}

			public void Save(DeviceContext graphics)
			{
				// GetClipRgn copies the clip into an existing region, so a 1x1 placeholder is
				// created first. A return of 0 means the DC has no clip region, in which case the
				// handle is dropped and Zero is stored.
				clipRgn = Interop.CreateRectRgn(0, 0, 1, 1);
				if (Interop.GetClipRgn(graphics.dc, clipRgn) == 0)
				{
					Interop.DeleteObject(clipRgn);
					clipRgn = IntPtr.Zero;
				}
			}

			public void Restore(DeviceContext graphics)
			{
				// Selecting a Zero region removes clipping, which restores a DC that had none. The
				// saved region is deleted here, so a state serves one Restore.
				Interop.SelectClipRgn(graphics.dc, clipRgn);
				Interop.DeleteObject(clipRgn);
			}
		}

		/// <summary>
		/// Returns an opaque token that captures only the clip region; pass it to Restore on the
		/// same instance.
		/// </summary>
		public object Save()
		{
			ClipState state = new ClipState();
			state.Save(this);

			return state;
		}

		public void Restore(object saveState)
		{
			((ClipState)saveState).Restore(this);
		}

		#region Helper classes

		/// <summary>
		/// Cache key for fonts; equality and hash cover name, size and style.
		/// </summary>
		private class FontKey
		{
			readonly string name;
			readonly float size;
			readonly FontStyle style;

			public FontKey(string name, float size, FontStyle style)
			{
				this.name = name;
				this.size = size;
				this.style = style;
			}
			public override bool Equals(object obj)
			{
				if (!(obj is FontKey))
					return false;

				var other = (FontKey)obj;
				return this.name == other.name && 
					this.size == other.size && 
					this.style == other.style;
			}
			/// <summary>
			/// Compares against raw values, so SelectFont can test the current font without
			/// building a key.
			/// </summary>
			public bool Equals(string name, float size, FontStyle style)
			{
				return this.name == name &&
					this.size == size &&
					this.style == style;
			}

			public override int GetHashCode()
			{
				return this.name.GetHashCode() ^ this.size.GetHashCode() ^
					this.style.GetHashCode();
			}

			/// <summary>
			/// Builds a GDI+ font in points and converts it to a GDI font handle; the GDI+ font is
			/// disposed, and the caller owns the handle.
			/// </summary>
			public IntPtr Create()
			{
				using (var font = new Font(name, size, style, GraphicsUnit.Point))
					return font.ToHfont();
			}
		}

		/// <summary>
		/// Describes a pen by colour, width and dash style and creates the matching GDI pen.
		/// </summary>
		private class PenKey
		{
			private readonly Color color;
			private readonly int size;
			private readonly DashStyle style;

			public PenKey(Color color, int size, DashStyle style)
			{
				this.color = color;
				this.size = size;
				this.style = style;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is PenKey))
					return false;

				var other = (PenKey)obj;
				return color.Equals(other.color) &&
					size == other.size && style == other.style;
			}

			public bool Equals(Color color, int size, DashStyle style)
			{
				return this.color.Equals(color) && this.size == size && this.style == style;
			}

			public override int GetHashCode()
			{
				return this.color.GetHashCode() ^ this.size.GetHashCode() ^ this.style.GetHashCode();
			}

			public IntPtr Create()
			{
				// Transparent maps to the stock null pen, which draws nothing.
				if (Color.Transparent.Equals(color))
					return Interop.GetStockObject(Interop.StockObjects.NullPen);

				Interop.PenStyle ps = PenStyle;
				uint rgb = (uint)Interop.ToRgb(color);
				if (size == 1)
				{
					// A one-pixel dotted pen uses the Alternate style, which sets every other
					// pixel.
					if (ps == Interop.PenStyle.Dot)
					{
						Interop.LOGBRUSH lb = new Interop.LOGBRUSH();
						lb.lbColor = rgb;
						lb.lbStyle = Interop.BrushStyle.Solid;

						return Interop.ExtCreatePen(Interop.PenStyle.Alternate, size, ref lb, 0, null);
					}

					// Other one-pixel pens come from CreatePen with the mapped dash style.
					return Interop.CreatePen(Interop.PenStyle.Solid | ps, size, rgb);
				}
				else
				{
					Interop.LOGBRUSH lb = new Interop.LOGBRUSH();
					lb.lbStyle = Interop.BrushStyle.Solid;
					lb.lbColor = (uint)Interop.ToRgb(color);
					// Wider pens are geometric with flat end caps, so lines stop at their end
					// points.
					return Interop.ExtCreatePen(Interop.PenStyle.Geometric | Interop.PenStyle.EndCapFlat | ps, size, ref lb, 0, null);
				}
			}

			private Interop.PenStyle PenStyle
			{
				get
				{
					// Styles with no case here, such as Solid and Custom, become Solid.
					switch (style)
					{
						case DashStyle.Dash: return Interop.PenStyle.Dash;
						case DashStyle.DashDot: return Interop.PenStyle.DashDot;
						case DashStyle.DashDotDot: return Interop.PenStyle.DashDotDot;
						case DashStyle.Dot: return Interop.PenStyle.Dot;
						default: return Interop.PenStyle.Solid;
					}
				}
			}
		}

		/// <summary>
		/// Describes a brush by colour only.
		/// </summary>
		private class BrushKey
		{
			readonly Color color;

			public BrushKey(Color color)
			{
				this.color = color;
			}

			public override bool Equals(object obj)
			{
				if (!(obj is BrushKey))
					return false;

				var other = (BrushKey)obj;
				return color.Equals(other.color);
			}

			public bool Equals(Color color)
			{
				return this.color.Equals(color);
			}

			public override int GetHashCode()
			{
				return this.color.GetHashCode();
			}

			public IntPtr Create()
			{
				// Transparent maps to the stock null brush; any other colour gets a solid brush.
				if (Color.Transparent.Equals(color))
					return Interop.GetStockObject(Interop.StockObjects.NullBrush);

				return Interop.CreateSolidBrush((uint)Interop.ToRgb(color));
			}
		}
		#endregion
		#endregion
	}
}
