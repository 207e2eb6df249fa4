/* Stand-in for the two Windows calls the action proxy (part 002) imports to split its command line:
   shell32's CommandLineToArgvW and kernel32's LocalFree (Windows only; no registry serves them).
   Built beside the proxy as libshell32standin.so; the proxy's config maps both imports to it under Mono.
   Splits as Windows does: the program name runs to the next quote or blank; in the other arguments
   2n backslashes before a quote give n and the quote opens or closes quoting, 2n+1 give n and a
   literal quote, other backslashes stay; inside quotes "" gives a literal quote. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

static int blank(wchar16 c) { return c == ' ' || c == '\t'; }

/* Splits line into out (when not NULL); returns the count of arguments, sets *chars to the text size. */
static int split(const wchar16 *line, wchar16 **argv, wchar16 *out, size_t *chars)
{
    const wchar16 *p = line;
    size_t n = 0;
    int argc = 0;
    if (argv) argv[argc] = out + n;
    if (*p == '"') {
        for (p++; *p && *p != '"'; p++) { if (out) out[n] = *p; n++; }
        if (*p) p++;
    } else {
        for (; *p && !blank(*p); p++) { if (out) out[n] = *p; n++; }
    }
    if (out) out[n] = 0;
    n++; argc++;
    for (;;) {
        while (blank(*p)) p++;
        if (!*p) break;
        if (argv) argv[argc] = out + n;
        int quoted = 0;
        while (*p && (quoted || !blank(*p))) {
            if (*p == '\\') {
                size_t slashes = 0;
                while (*p == '\\') { slashes++; p++; }
                if (*p == '"') {
                    for (size_t i = 0; i < slashes / 2; i++) { if (out) out[n] = '\\'; n++; }
                    if (slashes % 2) { if (out) out[n] = '"'; n++; p++; }
                } else {
                    for (size_t i = 0; i < slashes; i++) { if (out) out[n] = '\\'; n++; }
                }
            } else if (*p == '"') {
                p++;
                if (quoted && *p == '"') { if (out) out[n] = '"'; n++; p++; }
                else quoted = !quoted;
            } else {
                if (out) out[n] = *p;
                n++; p++;
            }
        }
        if (out) out[n] = 0;
        n++; argc++;
    }
    *chars = n;
    return argc;
}

wchar16 **CommandLineToArgvW(const wchar16 *line, int *numArgs)
{
    size_t chars;
    if (!line || !numArgs) return NULL;
    int argc = split(line, NULL, NULL, &chars);
    wchar16 **argv = malloc((argc + 1) * sizeof(wchar16 *) + chars * sizeof(wchar16));
    if (!argv) return NULL;
    split(line, argv, (wchar16 *)(argv + argc + 1), &chars);
    argv[argc] = NULL;
    *numArgs = argc;
    return argv;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
