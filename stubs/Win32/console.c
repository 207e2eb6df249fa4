/* Stand-in for the Windows console calls the command-line program (part 013) makes for /quiet:
   kernel32 GetConsoleWindow/FreeConsole and user32 CloseWindow, which Mono does not provide off
   Windows. TalreLio.CodeItRight.Cmd.exe.config maps the imports here. There is no console window
   off Windows; detaching from the console points standard output and error at /dev/null, so
   nothing the program writes afterwards shows, as on Windows. */
#include <fcntl.h>
#include <stddef.h>
#include <unistd.h>

void *GetConsoleWindow(void)
{
    return NULL;
}

int FreeConsole(void)
{
    int fd = open("/dev/null", O_WRONLY);
    if (fd < 0)
        return 0;
    dup2(fd, 1);
    dup2(fd, 2);
    close(fd);
    return 1;
}

int CloseWindow(void *hwnd)
{
    return hwnd != NULL;
}
