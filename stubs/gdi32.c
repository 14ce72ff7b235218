/*
 * A stand-in for the Win32 gdi32.dll and user32.dll calls of MindFusion.Runtime.Interop on Linux,
 * drawing through libgdiplus. App.config maps both DLL names to this library under Mono.
 *
 * The HDC that Mono's Graphics.GetHdc() gives is the libgdiplus GpGraphics itself. While it is
 * held, libgdiplus refuses to draw on it, so each drawing call releases it and takes it again.
 * Font handles are never read (Mono frees them at once): all text is measured and drawn with one
 * fixed font of this library. Pens, brushes, regions, memory DCs and stock objects are this
 * library's own; their handles point into its static tables, so a stale handle from elsewhere
 * is never taken for one of them.
 */
#include <string.h>

typedef unsigned short WCHAR;
typedef struct { float X, Y, Width, Height; } RectF;
typedef struct { int X, Y, Width, Height; } GpRect;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int cx, cy; } SIZE;
typedef struct { int x, y; } POINT;
typedef struct { float a, b, c; } ABCFLOAT;
typedef struct { unsigned style, color; void *hatch; } LOGBRUSH;
typedef struct { int type, width, height, widthBytes; unsigned short planes, bitsPixel; void *bits; } BITMAP;

/* The few libgdiplus functions used (GDI+ flat API). */
int GdipGetDC(void *g, void **hdc);
int GdipReleaseDC(void *g, void *hdc);
int GdipSaveGraphics(void *g, unsigned *state);
int GdipRestoreGraphics(void *g, unsigned state);
int GdipSetSmoothingMode(void *g, int mode);
int GdipSetClipRegion(void *g, void *rgn, int mode);
int GdipSetClipRectI(void *g, int x, int y, int w, int h, int mode);
int GdipGetVisibleClipBoundsI(void *g, GpRect *r);
int GdipCreateRegion(void **rgn);
int GdipCreateRegionRectI(const GpRect *r, void **rgn);
int GdipCombineRegionRectI(void *rgn, const GpRect *r, int mode);
int GdipCombineRegionRegion(void *rgn, void *other, int mode);
int GdipCloneRegion(void *rgn, void **clone);
int GdipDeleteRegion(void *rgn);
int GdipCreateSolidFill(unsigned argb, void **brush);
int GdipDeleteBrush(void *brush);
int GdipCreatePen1(unsigned argb, float width, int unit, void **pen);
int GdipSetPenDashStyle(void *pen, int style);
int GdipDeletePen(void *pen);
int GdipFillRectangleI(void *g, void *brush, int x, int y, int w, int h);
int GdipDrawRectangleI(void *g, void *pen, int x, int y, int w, int h);
int GdipDrawLineI(void *g, void *pen, int x1, int y1, int x2, int y2);
int GdipFillPolygonI(void *g, void *brush, const POINT *p, int n, int fillMode);
int GdipDrawPolygonI(void *g, void *pen, const POINT *p, int n);
int GdipCreateFontFamilyFromName(const WCHAR *name, void *collection, void **family);
int GdipGetGenericFontFamilySansSerif(void **family);
int GdipGetEmHeight(void *family, int style, unsigned short *v);
int GdipGetCellAscent(void *family, int style, unsigned short *v);
int GdipGetLineSpacing(void *family, int style, unsigned short *v);
int GdipCreateFont(void *family, float size, int style, int unit, void **font);
int GdipStringFormatGetGenericTypographic(void **format);
int GdipCloneStringFormat(void *format, void **clone);
int GdipSetStringFormatFlags(void *format, int flags);
int GdipMeasureString(void *g, const WCHAR *s, int n, void *font, const RectF *layout, void *format,
	RectF *box, int *fitted, int *lines);
int GdipDrawString(void *g, const WCHAR *s, int n, void *font, const RectF *layout, void *format, void *brush);
int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, void *scan0, void **bitmap);
int GdipGetImageGraphicsContext(void *image, void **g);
int GdipDeleteGraphics(void *g);
int GdipDisposeImage(void *image);
int GdipGetImageWidth(void *image, unsigned *w);
int GdipGetImageHeight(void *image, unsigned *h);
int GdipDrawImageRectRectI(void *g, void *image, int x, int y, int w, int h, int sx, int sy, int sw, int sh,
	int unit, void *attributes, void *callback, void *data);

enum { UnitPixel = 2, Intersect = 1, Exclude = 4, SmoothingNone = 3 };
enum { PS_NULL = 5, PS_ALTERNATE = 8, BS_NULL = 1, OPAQUE = 2, TA_BASELINE = 24, ETO_OPAQUE = 2, ETO_CLIPPED = 4 };
enum { PEN = 1, BRUSH, RGN, FONT, BMP };

/* The fixed font: DejaVu Sans Mono at 13 pixels, the size of the viewer's default 10 pt font. */
#define FONT_PX 13
static const WCHAR FontName[] = { 'D','e','j','a','V','u',' ','S','a','n','s',' ','M','o','n','o',0 };

typedef struct { int type, style, width; unsigned color; void *rgn; } Obj;

/* A DC's state. hdc is the GpGraphics of a window DC, NULL for a memory DC, whose graphics g is
   made over the bitmap selected into it. */
typedef struct {
	void *hdc, *g, *font, *bmp, *clip;
	Obj *pen, *brush;
	unsigned text, bk;
	int used, bkmode, align, x, y, busy;
} DC;

static Obj objs[512];
static Obj stock[15] = {
	[0] = { BRUSH, 0, 0, 0xFFFFFF }, [5] = { BRUSH, BS_NULL }, [7] = { PEN, 0, 1, 0 }, [8] = { PEN, PS_NULL },
	[13] = { FONT }, [14] = { BMP }	/* 14: the default bitmap of a memory DC */
};
static DC mem[16], win[16];
static int nextWin;
static void *images[256];	/* libgdiplus images handed out as bitmaps */

static void *mg, *font, *format;
static int ascent, lineHeight;

static void init(void)
{
	void *family, *bitmap;
	unsigned short em, cellAscent, spacing;
	if (font)
		return;
	if (GdipCreateFontFamilyFromName(FontName, 0, &family))
		GdipGetGenericFontFamilySansSerif(&family);
	GdipGetEmHeight(family, 0, &em);
	GdipGetCellAscent(family, 0, &cellAscent);
	GdipGetLineSpacing(family, 0, &spacing);
	ascent = (int)(FONT_PX * cellAscent / (float)em + 0.5f);
	lineHeight = (int)(FONT_PX * spacing / (float)em + 0.5f);
	GdipCreateFont(family, FONT_PX, 0, UnitPixel, &font);
	/* no wrap, no clip, trailing spaces measured */
	GdipStringFormatGetGenericTypographic(&format);
	GdipCloneStringFormat(format, &format);
	GdipSetStringFormatFlags(format, 0x1000 | 0x4000 | 0x800);
	GdipCreateBitmapFromScan0(1, 1, 0, 0x26200A, 0, &bitmap);
	GdipGetImageGraphicsContext(bitmap, &mg);
}

static Obj *own(void *h)
{
	Obj *o = h;
	if ((o >= objs && o < objs + 512) || (o >= stock && o < stock + 15))
		return o;
	return 0;
}

static void **image(void *h)
{
	for (int i = 0; i < 256; i++)
		if (h && images[i] == h)
			return &images[i];
	return 0;
}

static void addImage(void *h)
{
	for (int i = 0; i < 256 && h && !image(h); i++)
		if (!images[i])
			images[i] = h;
}

static void reset(DC *d, void *hdc)
{
	memset(d, 0, sizeof *d);
	d->used = 1;
	d->hdc = hdc;
	d->bk = 0xFFFFFF;
	d->bkmode = OPAQUE;
	d->pen = &stock[7];
	d->brush = &stock[0];
	d->font = &stock[13];
	d->bmp = &stock[14];
}

/* The state of a DC: a memory DC is its own handle; a window DC's state is kept by its GpGraphics. */
static DC *dcOf(void *h)
{
	DC *d = h;
	init();
	if (d >= mem && d < mem + 16)
		return d;
	for (int i = 0; i < 16; i++)
		if (win[i].used && win[i].hdc == h)
			return &win[i];
	d = &win[nextWin++ % 16];
	if (d->clip)
		GdipDeleteRegion(d->clip);
	reset(d, h);
	return d;
}

static unsigned argb(unsigned rgb)
{
	return 0xFF000000 | (rgb & 0xFF) << 16 | (rgb & 0xFF00) | (rgb >> 16 & 0xFF);
}

/* Makes the DC's graphics drawable, with the DC's clip region; NULL when it has none. */
static void *begin(DC *d, unsigned *state)
{
	void *g = d->hdc ? d->hdc : d->g;
	if (!g)
		return 0;
	d->busy = d->hdc && GdipReleaseDC(g, g) == 0;
	GdipSaveGraphics(g, state);
	GdipSetSmoothingMode(g, SmoothingNone);
	if (d->clip)
		GdipSetClipRegion(g, d->clip, Intersect);
	return g;
}

static void end(DC *d, void *g, unsigned state)
{
	void *hdc;
	GdipRestoreGraphics(g, state);
	if (d->busy)
		GdipGetDC(g, &hdc);
}

static void fill(void *g, unsigned rgb, int x, int y, int w, int h)
{
	void *brush;
	GdipCreateSolidFill(argb(rgb), &brush);
	GdipFillRectangleI(g, brush, x, y, w, h);
	GdipDeleteBrush(brush);
}

static void *makePen(Obj *p)
{
	void *pen;
	if (p->style == PS_NULL)
		return 0;
	GdipCreatePen1(argb(p->color), p->width < 1 ? 1 : p->width, UnitPixel, &pen);
	/* PS_DASH..PS_DASHDOTDOT have the GDI+ dash style numbers; PS_ALTERNATE dots every other pixel */
	GdipSetPenDashStyle(pen, p->style == PS_ALTERNATE ? 2 : p->style);
	return pen;
}

static Obj *newObj(int type)
{
	for (int i = 0; i < 512; i++)
		if (!objs[i].type) {
			memset(&objs[i], 0, sizeof(Obj));
			objs[i].type = type;
			return &objs[i];
		}
	return 0;
}

static float measure(const WCHAR *s, int n)
{
	RectF layout = { 0 }, box = { 0 };
	init();
	if (n > 0)
		GdipMeasureString(mg, s, n, font, &layout, format, &box, 0, 0);
	return box.Width;
}

void *CreateCompatibleDC(void *hdc)
{
	init();
	for (int i = 0; i < 16; i++)
		if (!mem[i].used) {
			reset(&mem[i], 0);
			return &mem[i];
		}
	return 0;
}

int DeleteDC(void *h)
{
	DC *d = dcOf(h);
	if (d->hdc)
		return 1;
	if (d->g)
		GdipDeleteGraphics(d->g);
	if (d->clip)
		GdipDeleteRegion(d->clip);
	d->used = 0;
	return 1;
}

void *CreateCompatibleBitmap(void *hdc, int w, int h)
{
	void *bitmap = 0;
	GdipCreateBitmapFromScan0(w, h, 0, 0x26200A, 0, &bitmap);
	addImage(bitmap);
	return bitmap;
}

/* Only bitmaps are asked about: the handle is a libgdiplus image (CreateCompatibleBitmap or
   Bitmap.GetHbitmap) and is known as one from now on, so DeleteObject disposes it. */
int GetObjectW(void *h, int size, BITMAP *bm)
{
	unsigned w = 0, ht = 0;
	addImage(h);
	GdipGetImageWidth(h, &w);
	GdipGetImageHeight(h, &ht);
	memset(bm, 0, sizeof *bm);
	bm->width = w;
	bm->height = ht;
	bm->widthBytes = w * 4;
	bm->planes = 1;
	bm->bitsPixel = 32;
	return sizeof *bm;
}

/* Pens and brushes go to their slots; other handles are fonts (never read), or bitmaps when
   selected into a memory DC. */
void *SelectObject(void *h, void *o)
{
	DC *d = dcOf(h);
	Obj *p = own(o);
	void *old;
	if (p && p->type == PEN) {
		old = d->pen;
		d->pen = p;
	} else if (p && p->type == BRUSH) {
		old = d->brush;
		d->brush = p;
	} else if (d->hdc || (p && p->type == FONT)) {
		old = d->font;
		d->font = o;
	} else {
		old = d->bmp;
		d->bmp = o;
		if (d->g)
			GdipDeleteGraphics(d->g);
		d->g = 0;
		if (image(o))
			GdipGetImageGraphicsContext(o, &d->g);
	}
	return old;
}

int DeleteObject(void *o)
{
	Obj *p = own(o);
	void **img = image(o);
	if (p && p >= objs && p < objs + 512) {
		if (p->rgn)
			GdipDeleteRegion(p->rgn);
		p->type = 0;
	} else if (img) {
		GdipDisposeImage(o);
		*img = 0;
	}
	return 1;
}

void *GetStockObject(int i)
{
	return i >= 0 && i < 14 ? &stock[i] : 0;
}

int GetDeviceCaps(void *h, int index)
{
	return index == 88 || index == 90 ? 96 : 0;
}

unsigned SetTextColor(void *h, unsigned c)
{
	DC *d = dcOf(h);
	unsigned old = d->text;
	d->text = c;
	return old;
}

unsigned SetBkColor(void *h, unsigned c)
{
	DC *d = dcOf(h);
	unsigned old = d->bk;
	d->bk = c;
	return old;
}

int SetBkMode(void *h, int mode)
{
	DC *d = dcOf(h);
	int old = d->bkmode;
	d->bkmode = mode;
	return old;
}

unsigned GetTextAlign(void *h)
{
	return dcOf(h)->align;
}

unsigned SetTextAlign(void *h, unsigned align)
{
	DC *d = dcOf(h);
	unsigned old = d->align;
	d->align = align;
	return old;
}

int GetTextExtentPoint32W(void *h, const WCHAR *s, int n, SIZE *size)
{
	size->cx = (int)(measure(s, n) + 0.5f);
	size->cy = lineHeight;
	return 1;
}

int GetCharABCWidthsFloatW(void *h, unsigned first, unsigned last, ABCFLOAT *abc)
{
	for (unsigned c = first; c <= last; c++) {
		WCHAR ch = (WCHAR)c;
		abc[c - first].a = abc[c - first].c = 0;
		abc[c - first].b = (int)(measure(&ch, 1) + 0.5f);
	}
	return 1;
}

int ExtTextOutW(void *h, int x, int y, unsigned options, const RECT *r, const WCHAR *s, unsigned n, const int *dx)
{
	DC *d = dcOf(h);
	unsigned state;
	void *g = begin(d, &state), *brush;
	if (!g)
		return 1;
	if (r && (options & ETO_CLIPPED))
		GdipSetClipRectI(g, r->left, r->top, r->right - r->left, r->bottom - r->top, Intersect);
	if (r && (options & ETO_OPAQUE))
		fill(g, d->bk, r->left, r->top, r->right - r->left, r->bottom - r->top);
	if (s && n) {
		RectF layout = { x, (d->align & TA_BASELINE) == TA_BASELINE ? y - ascent : y, 0, 0 };
		if (d->bkmode == OPAQUE && !(options & ETO_OPAQUE))
			fill(g, d->bk, x, layout.Y, (int)(measure(s, n) + 0.5f), lineHeight);
		GdipCreateSolidFill(argb(d->text), &brush);
		GdipDrawString(g, s, n, font, &layout, format, brush);
		GdipDeleteBrush(brush);
	}
	end(d, g, state);
	return 1;
}

void *CreatePen(unsigned style, int width, unsigned color)
{
	Obj *p = newObj(PEN);
	p->style = style & 0xF;
	p->width = width;
	p->color = color;
	return p;
}

void *ExtCreatePen(unsigned style, int width, const LOGBRUSH *lb, int count, const unsigned *styles)
{
	return CreatePen(style, width, lb->color);
}

void *CreateSolidBrush(unsigned color)
{
	Obj *p = newObj(BRUSH);
	p->color = color;
	return p;
}

int MoveToEx(void *h, int x, int y, POINT *old)
{
	DC *d = dcOf(h);
	if (old) {
		old->x = d->x;
		old->y = d->y;
	}
	d->x = x;
	d->y = y;
	return 1;
}

/* As in GDI, the line ends one pixel short of (x, y). */
int LineTo(void *h, int x, int y)
{
	DC *d = dcOf(h);
	unsigned state;
	void *g = begin(d, &state), *pen;
	int dx = x - d->x, dy = y - d->y;
	if (g && (pen = makePen(d->pen))) {
		if (dx * dx >= dy * dy)
			GdipDrawLineI(g, pen, d->x, d->y, x - (dx > 0) + (dx < 0), y);
		else
			GdipDrawLineI(g, pen, d->x, d->y, x, y - (dy > 0) + (dy < 0));
		GdipDeletePen(pen);
	}
	if (g)
		end(d, g, state);
	d->x = x;
	d->y = y;
	return 1;
}

/* As in GDI, the outline covers left..right-1 and top..bottom-1. */
int Rectangle(void *h, int left, int top, int right, int bottom)
{
	DC *d = dcOf(h);
	unsigned state;
	void *g = begin(d, &state), *pen;
	if (!g)
		return 1;
	if (d->brush->style != BS_NULL)
		fill(g, d->brush->color, left, top, right - left, bottom - top);
	if ((pen = makePen(d->pen))) {
		GdipDrawRectangleI(g, pen, left, top, right - left - 1, bottom - top - 1);
		GdipDeletePen(pen);
	}
	end(d, g, state);
	return 1;
}

int Polygon(void *h, const POINT *points, int n)
{
	DC *d = dcOf(h);
	unsigned state;
	void *g = begin(d, &state), *brush, *pen;
	if (!g)
		return 1;
	if (d->brush->style != BS_NULL) {
		GdipCreateSolidFill(argb(d->brush->color), &brush);
		GdipFillPolygonI(g, brush, points, n, 0);
		GdipDeleteBrush(brush);
	}
	if ((pen = makePen(d->pen))) {
		GdipDrawPolygonI(g, pen, points, n);
		GdipDeletePen(pen);
	}
	end(d, g, state);
	return 1;
}

int GetClipBox(void *h, RECT *r)
{
	DC *d = dcOf(h);
	unsigned state;
	void *g = begin(d, &state);
	GpRect v = { 0 };
	if (g) {
		GdipGetVisibleClipBoundsI(g, &v);
		end(d, g, state);
	}
	r->left = v.X;
	r->top = v.Y;
	r->right = v.X + v.Width;
	r->bottom = v.Y + v.Height;
	return v.Width > 0 && v.Height > 0 ? 2 : 1;
}

int IntersectClipRect(void *h, int left, int top, int right, int bottom)
{
	DC *d = dcOf(h);
	GpRect r = { left, top, right - left, bottom - top };
	if (d->clip)
		GdipCombineRegionRectI(d->clip, &r, Intersect);
	else
		GdipCreateRegionRectI(&r, &d->clip);
	return 2;
}

int ExcludeClipRect(void *h, int left, int top, int right, int bottom)
{
	DC *d = dcOf(h);
	GpRect r = { left, top, right - left, bottom - top };
	if (!d->clip)
		GdipCreateRegion(&d->clip);
	GdipCombineRegionRectI(d->clip, &r, Exclude);
	return 3;
}

void *CreateRectRgn(int left, int top, int right, int bottom)
{
	Obj *p = newObj(RGN);
	GpRect r = { left, top, right - left, bottom - top };
	GdipCreateRegionRectI(&r, &p->rgn);
	return p;
}

/* The region is copied; NULL removes the clipping. */
int SelectClipRgn(void *h, void *rgn)
{
	DC *d = dcOf(h);
	if (d->clip)
		GdipDeleteRegion(d->clip);
	d->clip = 0;
	if (rgn)
		GdipCloneRegion(((Obj *)rgn)->rgn, &d->clip);
	return 2;
}

int GetClipRgn(void *h, void *rgn)
{
	DC *d = dcOf(h);
	if (!d->clip)
		return 0;
	GdipCombineRegionRegion(((Obj *)rgn)->rgn, d->clip, 0);
	return 1;
}

int StretchBlt(void *h, int x, int y, int w, int ht, void *src, int sx, int sy, int sw, int sh, unsigned rop)
{
	DC *d = dcOf(h), *s = dcOf(src);
	unsigned state;
	void *g;
	if (!image(s->bmp) || !(g = begin(d, &state)))
		return 1;
	GdipDrawImageRectRectI(g, s->bmp, x, y, w, ht, sx, sy, sw, sh, UnitPixel, 0, 0, 0);
	end(d, g, state);
	return 1;
}

int BitBlt(void *h, int x, int y, int w, int ht, void *src, int sx, int sy, unsigned rop)
{
	return StretchBlt(h, x, y, w, ht, src, sx, sy, w, ht, rop);
}

int ReleaseCapture(void)
{
	return 1;
}

void *SendMessageW(void *hwnd, int msg, int wParam, int lParam)
{
	return 0;
}
