/* Stand-in for the Windows window calls the documentation package (054) makes to place its popups (user32
   GetCaretPos, ClientToScreen, GetWindowRect, SetWindowLong), which Mono does not provide off Windows.
   DocComments.dll.config maps the imports here. The Visual Studio stand-in shows no editor window: there is no
   caret, client points stay as they are, a window's bounds are empty and no window long is set. */
#include <stdint.h>

typedef struct { int32_t x, y; } point_t;
typedef struct { int32_t left, top, right, bottom; } rect_t;

int GetCaretPos(point_t *point)
{
    point->x = 0;
    point->y = 0;
    return 0;
}

int ClientToScreen(void *hwnd, point_t *point)
{
    (void)point;
    return hwnd != 0;
}

int GetWindowRect(void *hwnd, rect_t *rect)
{
    rect->left = rect->top = rect->right = rect->bottom = 0;
    return hwnd != 0;
}

void *SetWindowLong(void *hwnd, int index, void *value)
{
    (void)hwnd;
    (void)index;
    (void)value;
    return 0;
}
