/* Stand-in for the Windows path call the analysis package makes (shlwapi PathCompactPathEx), which Mono does not
   provide off Windows; TalreLio.dll.config maps the import here (built into libwin32standin.so). A path longer than
   the count allows keeps its start and its file name with "..." between them, as Windows shows it. */
#include <string.h>

int PathCompactPathEx(char *out, const char *path, unsigned int max, unsigned long flags)
{
    size_t len = strlen(path), keep, name_len;
    const char *name = path + len;
    (void)flags;
    if (out == NULL || max == 0)
        return 0;
    if (len < max) {
        strcpy(out, path);
        return 1;
    }
    while (name > path && name[-1] != '/' && name[-1] != '\\')
        name--;
    name_len = strlen(name);
    if (name_len + 3 >= max - 1) {
        /* Only part of the file name fits. */
        keep = max > 4 ? max - 4 : 0;
        memcpy(out, name, keep);
        strcpy(out + keep, max > 3 ? "..." : "");
        return 1;
    }
    keep = max - 1 - 3 - name_len;
    memcpy(out, path, keep);
    strcpy(out + keep, "...");
    strcpy(out + keep + 3, name);
    return 1;
}
