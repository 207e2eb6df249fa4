/* Stand-in for kernel32 CreateFile, which the core's file service calls to open a file as a handle
   (FileUtilityService.GetFileHandle: the rule update's data file, the page cache). Mono has no
   kernel32 off Windows, and a FileStream over a handle takes only handles its own runtime opened, so
   the file is opened by the runtime's own file call (System.IO.MonoIO.Open, through the runtime's
   embedding API: this library is loaded into the Mono process). The Windows values map one to one:
   the creation disposition to FileMode, GENERIC_READ/GENERIC_WRITE to FileAccess, the share bits to
   FileShare and the flags to FileOptions. A failure gives INVALID_HANDLE_VALUE.
   Built into libwin32standin.so with win32.c; TalreLio.dll.config maps the import here. */
#include <stdint.h>

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u

void *mono_get_corlib(void);
void *mono_class_from_name(void *image, const char *name_space, const char *name);
void *mono_method_desc_new(const char *name, int include_namespace);
void *mono_method_desc_search_in_class(void *desc, void *klass);
void mono_method_desc_free(void *desc);
void *mono_domain_get(void);
void *mono_string_new_utf16(void *domain, const uint16_t *text, int32_t len);
void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
void *mono_object_unbox(void *obj);

intptr_t CreateFile(const uint16_t *file_name, uint32_t desired_access, uint32_t share_mode,
                    uint32_t security_attributes, uint32_t creation_disposition,
                    uint32_t flags_and_attributes, void *template_file)
{
    static void *open_method;
    int32_t length = 0, mode = (int32_t)creation_disposition, share = (int32_t)share_mode;
    int32_t access = ((desired_access & GENERIC_READ) ? 1 : 0) | ((desired_access & GENERIC_WRITE) ? 2 : 0);
    int32_t options = (int32_t)flags_and_attributes, error = 0;
    void *args[6], *exception = 0, *result;
    (void)security_attributes;
    (void)template_file;

    if (!open_method) {
        void *desc = mono_method_desc_new(
            ":Open(string,System.IO.FileMode,System.IO.FileAccess,System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1);
        open_method = mono_method_desc_search_in_class(desc, mono_class_from_name(mono_get_corlib(), "System.IO", "MonoIO"));
        mono_method_desc_free(desc);
    }
    if (!open_method || !file_name)
        return -1;

    while (file_name[length])
        length++;
    args[0] = mono_string_new_utf16(mono_domain_get(), file_name, length);
    args[1] = &mode;
    args[2] = &access;
    args[3] = &share;
    args[4] = &options;
    args[5] = &error;
    result = mono_runtime_invoke(open_method, 0, args, &exception);
    if (exception || !result)
        return -1;
    return *(intptr_t *)mono_object_unbox(result);
}
