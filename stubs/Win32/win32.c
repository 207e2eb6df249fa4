/* Stand-in for the Windows screen device-context calls the screens make (user32 GetDC/ReleaseDC,
   gdi32 GetDeviceCaps), which Mono does not provide off Windows. TalreLio.dll.config maps the
   imports here. A screen DC reports the logical resolution Windows gives at 100% scaling.
   Also the console calls of the command line's quiet mode (kernel32 GetConsoleWindow/FreeConsole,
   user32 CloseWindow), mapped by its App.config: a process here has no console window to close, and
   detaching from the console leaves its standard handles on the null device. Also user32
   LockWindowUpdate (below). */
#include <stdint.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/sysinfo.h>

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

void *GetConsoleWindow(void)
{
    return 0;
}

int FreeConsole(void)
{
    int null_device = open("/dev/null", O_RDWR);
    if (null_device < 0)
        return 0;
    dup2(null_device, 0);
    dup2(null_device, 1);
    dup2(null_device, 2);
    close(null_device);
    return 1;
}

int CloseWindow(void *hwnd)
{
    return hwnd != 0;
}

/* user32 LockWindowUpdate: the rule designer holds back a window's redraw while it rebuilds a tree.
   Mono's windows repaint when they are next painted anyway, so nothing is held back; it succeeds. */
int LockWindowUpdate(void *hwnd)
{
    (void)hwnd;
    return 1;
}

/* user32 SendMessage (tree scrolling, list-view item rectangles, tool tips): Mono's controls have no
   native window procedure to receive a message, so none is delivered and the result is 0. Mono's own
   user32 support aborts the process instead. */
intptr_t SendMessage(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}

/* user32 SetParent: the analysis window's pane puts its window in the IDE's document frame. The stand-in IDE's frame is
   a managed form that takes the pane's control itself, so the window is not moved here; no previous parent (0). */
void *SetParent(void *child, void *parent)
{
    (void)child; (void)parent;
    return 0;
}

/* kernel32 GlobalMemoryStatus: the core's error log writes the machine's memory with each entry. The figures come from
   sysinfo; as on Windows, the six figures after the load are pointer-sized, and in a 32-bit process a figure above
   4 GB reads 4 GB - 1. */
typedef struct { uint32_t length, memory_load; size_t total_physical, available_physical, total_page_file, available_page_file, total_virtual, available_virtual; } memory_status_t;

static size_t clip(unsigned long long bytes)
{
    return bytes > (size_t)-1 ? (size_t)-1 : (size_t)bytes;
}

void GlobalMemoryStatus(memory_status_t *status)
{
    struct sysinfo info;
    unsigned long long unit, total, free;
    sysinfo(&info);
    unit = info.mem_unit;
    total = info.totalram * unit;
    free = info.freeram * unit;
    status->length = sizeof(*status);
    status->memory_load = total ? (uint32_t)(100 - free * 100 / total) : 0;
    status->total_physical = clip(total);
    status->available_physical = clip(free);
    status->total_page_file = clip(total + info.totalswap * unit);
    status->available_page_file = clip(free + info.freeswap * unit);
    status->total_virtual = sizeof(size_t) > 4 ? (size_t)0x7FFFFFFE0000ull : 0x7FFE0000u;
    status->available_virtual = status->total_virtual;
}
