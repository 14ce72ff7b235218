using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MindFusion.Runtime
{
	/// <summary>
	/// Win32 GDI and user32 calls used by DeviceContext, OffscreenBitmap and the About box.
	/// </summary>
	public static class Interop
	{
		private const string Gdi = "gdi32.dll";
		private const string User = "user32.dll";

		/// <summary>
		/// Sequential layout keeps field order equal to the native struct, so reordering or adding
		/// fields breaks marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE
		{
			public int cx;
			public int cy;

			public SIZE(int cx, int cy)
			{
				this.cx = cx;
				this.cy = cy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			/// <summary>
			/// Win32 stores edges, not size. For example, Rectangle(10, 20, 30, 40) gives Left 10,
			/// Top 20, Right 40, Bottom 60.
			/// </summary>
			public RECT(System.Drawing.Rectangle rect)
			{
				Left = rect.Left;
				Top = rect.Top;
				Right = rect.Right;
				Bottom = rect.Bottom;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X;
			public int Y;

			public static implicit operator POINT(Point point)
			{
				POINT result;
				result.X = point.X;
				result.Y = point.Y;
				return result;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct ABCFloat
		{
			public float abcfA;
			public float abcfB;
			public float abcfC;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LOGBRUSH
		{
			public BrushStyle lbStyle;
			public uint lbColor;
			/// <summary>
			/// UIntPtr makes this field pointer-sized, so the struct matches both 32-bit and 64-bit
			/// processes.
			/// </summary>
			public UIntPtr lbHatch;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct BITMAP
		{
			public int bmType;
			public int bmWidth;
			public int bmHeight;
			public int bmWidthBytes;
			public ushort bmPlanes;
			public ushort bmBitsPixel;
			/// <summary>
			/// Because bmBits is pointer-sized, the struct's size depends on process bitness. Pass
			/// Marshal.SizeOf of it to GetObjectBitmap rather than a fixed number.
			/// </summary>
			public IntPtr bmBits;
		}

		public enum TextAligns : uint
		{
			Baseline = 24
		}

		[Flags]
		public enum TextOutOptions : uint
		{
			None = 0,
			Opaque = 2,
			Clipped = 4
		}

		[Flags]
		public enum PenStyle : uint
		{
			Solid = 0,
			Dash = 1,
			Dot = 2,
			DashDot = 3,
			DashDotDot = 4,
			Alternate = 8,
			EndCapFlat = 0x200,
			Geometric = 0x10000
		}

		public enum BrushStyle : uint
		{
			Solid = 0
		}

		public enum StockObjects
		{
			NullBrush = 5,
			NullPen = 8
		}

		public enum BackgroundMode
		{
			Transparent = 1,
			Opaque = 2
		}

		public enum DeviceCap
		{
			LogicalPixelsX = 88,
			LogicalPixelsY = 90
		}

		public enum ClipRegionResult
		{
			Error = 0,
			NullRegion = 1,
			SimpleRegion = 2,
			ComplexRegion = 3
		}

		public enum RasterOperations : uint
		{
			SRCCOPY = 0x00CC0020
		}

		/// <summary>
		/// Gives the COLORREF (0x00BBGGRR) of a colour.
		/// </summary>
		public static int ToRgb(Color color)
		{
			// Alpha is dropped and red lands in the low byte. For example, R 0x12, G 0x34, B 0x56
			// gives 0x00563412.
			return color.R | (color.G << 8) | (color.B << 16);
		}

		public static int SizeOf(object structure)
		{
			return Marshal.SizeOf(structure);
		}

		[DllImport(Gdi)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport(Gdi)]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

		[DllImport(Gdi)]
		public static extern bool DeleteDC(IntPtr hdc);

		/// <summary>
		/// Returns the object previously selected. It must be selected back before the new object
		/// is deleted or the DC is released.
		/// </summary>
		[DllImport(Gdi)]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

		[DllImport(Gdi)]
		public static extern bool DeleteObject(IntPtr obj);

		/// <summary>
		/// The explicit W entry point is needed because gdi32 exports GetObject only as the A and W
		/// variants.
		/// </summary>
		[DllImport(Gdi, EntryPoint = "GetObjectW")]
		public static extern int GetObjectBitmap(IntPtr obj, int size, ref BITMAP bitmap);

		[DllImport(Gdi)]
		public static extern IntPtr GetStockObject(StockObjects obj);

		[DllImport(Gdi)]
		public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap index);

		[DllImport(Gdi)]
		public static extern int SetTextColor(IntPtr hdc, int color);

		[DllImport(Gdi)]
		public static extern uint SetBkColor(IntPtr hdc, int color);

		[DllImport(Gdi)]
		public static extern BackgroundMode SetBkMode(IntPtr hdc, BackgroundMode mode);

		[DllImport(Gdi)]
		public static extern TextAligns GetTextAlign(IntPtr hdc);

		[DllImport(Gdi)]
		public static extern TextAligns SetTextAlign(IntPtr hdc, TextAligns align);

		/// <summary>
		/// length counts UTF-16 characters, matching the W entry point and CharSet.Unicode.
		/// </summary>
		[DllImport(Gdi, EntryPoint = "GetTextExtentPoint32W", CharSet = CharSet.Unicode)]
		public static extern bool GetTextExtentPoint32(IntPtr hdc, string text, int length, out SIZE size);

		[DllImport(Gdi, EntryPoint = "GetCharABCWidthsFloatW")]
		public static extern bool GetCharABCWidthsFloat(IntPtr hdc, uint first, uint last, [Out] ABCFloat[] widths);

		/// <summary>
		/// dx may be null, which uses the font's default advance widths. If it is given, it needs
		/// one entry per character.
		/// </summary>
		[DllImport(Gdi, EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode)]
		public static extern bool ExtTextOut(IntPtr hdc, int x, int y, TextOutOptions options, ref RECT rect,
			string text, int length, int[] dx);

		[DllImport(Gdi)]
		public static extern IntPtr CreatePen(PenStyle style, int width, uint color);

		[DllImport(Gdi)]
		public static extern IntPtr ExtCreatePen(PenStyle style, int width, ref LOGBRUSH brush, int styleCount, uint[] styles);

		[DllImport(Gdi)]
		public static extern IntPtr CreateSolidBrush(uint color);

		/// <summary>
		/// Pass IntPtr.Zero as point when the previous position is not wanted.
		/// </summary>
		[DllImport(Gdi)]
		public static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr point);

		[DllImport(Gdi)]
		public static extern bool LineTo(IntPtr hdc, int x, int y);

		[DllImport(Gdi)]
		public static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

		/// <summary>
		/// count must not exceed points.Length.
		/// </summary>
		[DllImport(Gdi)]
		public static extern bool Polygon(IntPtr hdc, POINT[] points, int count);

		[DllImport(Gdi)]
		public static extern ClipRegionResult GetClipBox(IntPtr hdc, out RECT rect);

		[DllImport(Gdi)]
		public static extern int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom);

		[DllImport(Gdi)]
		public static extern int ExcludeClipRect(IntPtr hdc, int left, int top, int right, int bottom);

		[DllImport(Gdi)]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport(Gdi)]
		public static extern ClipRegionResult SelectClipRgn(IntPtr hdc, IntPtr region);

		/// <summary>
		/// The region handle must already exist, for example from CreateRectRgn. The result is 1
		/// when it was filled, 0 when the DC has no clip region, and -1 on error.
		/// </summary>
		[DllImport(Gdi)]
		public static extern int GetClipRgn(IntPtr hdc, IntPtr region);

		[DllImport(Gdi)]
		public static extern bool BitBlt(IntPtr hdc, int x, int y, int width, int height,
			IntPtr hdcSrc, int xSrc, int ySrc, RasterOperations rop);

		[DllImport(Gdi)]
		public static extern bool StretchBlt(IntPtr hdc, int x, int y, int width, int height,
			IntPtr hdcSrc, int xSrc, int ySrc, int widthSrc, int heightSrc, RasterOperations rop);

		[DllImport(User)]
		public static extern bool ReleaseCapture();

		[DllImport(User, EntryPoint = "SendMessageW")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
	}
}
