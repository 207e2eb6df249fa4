/* Stand-in for the Windows screen device-context calls the screens make (user32 GetDC/ReleaseDC,
   gdi32 GetDeviceCaps), which Mono does not provide off Windows. TalreLio.dll.config maps the
   imports here. A screen DC reports the logical resolution Windows gives at 100% scaling.
   Also user32 LockWindowUpdate (below). */
#include <stdint.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

static int screen_dc;

void *GetDC(void *hwnd)
{
    (void)hwnd;
    return &screen_dc;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    (void)hwnd;
    return hdc == &screen_dc;
}

int GetDeviceCaps(void *hdc, int index)
{
    if (hdc != &screen_dc)
        return 0;
    return (index == LOGPIXELSX || index == LOGPIXELSY) ? 96 : 0;
}

/* user32 LockWindowUpdate: the rule designer holds back a window's redraw while it rebuilds a tree.
   Mono's windows repaint when they are next painted anyway, so nothing is held back; it succeeds. */
int LockWindowUpdate(void *hwnd)
{
    (void)hwnd;
    return 1;
}
