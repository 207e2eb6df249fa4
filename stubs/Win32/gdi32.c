/* Stand-in for the gdi32 text calls HyperLabel draws and measures with (011's Gdi: SelectObject,
   SetTextColor, SetBkMode, TextOut, GetTextExtentPoint32, DeleteObject), which Mono maps to libgdiplus,
   where they are missing. Under Mono a device context is the GDI+ graphics it was taken from
   (Graphics.GetHdc) and a font handle is the Font's own GDI+ font (Font.ToHfont): the DC keeps the
   selected font, text colour and background mode, and the text is drawn and measured by Mono's GDI+
   on a graphics made from the DC (GdipCreateFromHDC, as Graphics.FromHdc does), with the typographic
   format. Only transparent text is drawn (the mode HyperLabel sets). DeleteObject deletes nothing:
   the font belongs to its Font, which frees it. The screens draw on one DC at a time (the UI thread).
   Built into libwin32standin.so with win32.c; TalreLio.dll.config maps the imports here. */
#include <stdint.h>

typedef struct { float x, y, width, height; } rect_f;
typedef struct { int32_t cx, cy; } size_l;

int GdipCreateFromHDC(void *hdc, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipCreateSolidFill(uint32_t argb, void **brush);
int GdipDeleteBrush(void *brush);
int GdipStringFormatGetGenericTypographic(void **format);
int GdipDrawString(void *graphics, const uint16_t *text, int length, void *font, const rect_f *layout, void *format, void *brush);
int GdipMeasureString(void *graphics, const uint16_t *text, int length, void *font, const rect_f *layout, void *format, rect_f *bounds, int *fitted, int *lines);

static void *dc_font;
static uint32_t dc_text_color;
static int dc_bk_mode = 2; /* OPAQUE, a new DC's mode */

void *SelectObject(void *hdc, void *object)
{
    void *previous = dc_font;
    (void)hdc;
    dc_font = object;
    return previous;
}

uint32_t SetTextColor(void *hdc, uint32_t color)
{
    uint32_t previous = dc_text_color;
    (void)hdc;
    dc_text_color = color;
    return previous;
}

int SetBkMode(void *hdc, int mode)
{
    int previous = dc_bk_mode;
    (void)hdc;
    dc_bk_mode = mode;
    return previous;
}

int TextOut(void *hdc, int x, int y, const uint16_t *text, int length)
{
    void *graphics, *brush, *format;
    rect_f layout = { (float)x, (float)y, 0, 0 };
    int status;
    if (GdipCreateFromHDC(hdc, &graphics) != 0)
        return 0;
    /* COLORREF 0x00BBGGRR to an opaque ARGB 0xFFRRGGBB */
    GdipCreateSolidFill(0xFF000000u | (dc_text_color & 0xFFu) << 16 | (dc_text_color & 0xFF00u) | (dc_text_color >> 16 & 0xFFu), &brush);
    GdipStringFormatGetGenericTypographic(&format);
    status = GdipDrawString(graphics, text, length, dc_font, &layout, format, brush);
    GdipDeleteBrush(brush);
    GdipDeleteGraphics(graphics);
    return status == 0;
}

int GetTextExtentPoint32(void *hdc, const uint16_t *text, int length, size_l *size)
{
    void *graphics, *format;
    rect_f layout = { 0, 0, 0, 0 }, bounds = { 0, 0, 0, 0 };
    int fitted, lines, status;
    if (GdipCreateFromHDC(hdc, &graphics) != 0)
        return 0;
    GdipStringFormatGetGenericTypographic(&format);
    status = GdipMeasureString(graphics, text, length, dc_font, &layout, format, &bounds, &fitted, &lines);
    GdipDeleteGraphics(graphics);
    size->cx = (int32_t)(bounds.width + 0.5f);
    size->cy = (int32_t)(bounds.height + 0.5f);
    return status == 0;
}

int DeleteObject(void *object)
{
    return object != 0;
}
