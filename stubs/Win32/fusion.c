/* Stand-in for fusion.dll CreateAssemblyCache, the Windows assembly cache the core asks for the file of
   a reference given by name only (AssemblyCacheLookup.GetAssemblyPath: "System, processorArchitecture=MSIL").
   Mono has no fusion.dll off Windows; its own assembly cache answers instead: the cache object's
   QueryAssemblyInfo hands the display name to the runtime's loader (mono_assembly_load_with_partial_name,
   through the embedding API of the Mono process this library is loaded into), which finds the assembly in
   Mono's GAC as the Windows cache finds it in its own, and writes the file's path into the caller's
   ASSEMBLY_INFO buffer. A name the runtime cannot find gives the Windows "file not found" HRESULT.
   The cache's other calls (install, uninstall, cache items, scavenger) are not made by this program.
   Built into libwin32standin.so with win32.c; TalreLio.dll.config maps the import here. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_NOTIMPL ((int32_t)0x80004001)
#define E_POINTER ((int32_t)0x80004003)
#define HRESULT_FILE_NOT_FOUND ((int32_t)0x80070002)
#define HRESULT_INSUFFICIENT_BUFFER ((int32_t)0x8007007A)

void *mono_assembly_load_with_partial_name(const char *name, int *status);
void *mono_assembly_get_image(void *assembly);
const char *mono_image_get_filename(void *image);

typedef struct {
    uint32_t cbAssemblyInfo;
    uint32_t dwAssemblyFlags;
    uint64_t uliAssemblySizeInKB;
    uint16_t *pszCurrentAssemblyPathBuf;
    uint32_t cchBuf;
} ASSEMBLY_INFO;

typedef struct AssemblyCache {
    void **vtable;
} AssemblyCache;

static const uint8_t IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
/* e707dcde-d1cd-11d2-bab9-00c04f8eceae, as laid out in memory */
static const uint8_t IID_IAssemblyCache[16] = { 0xde, 0xdc, 0x07, 0xe7, 0xcd, 0xd1, 0xd2, 0x11, 0xba, 0xb9, 0x00, 0xc0, 0x4f, 0x8e, 0xce, 0xae };

static int32_t QueryInterface(AssemblyCache *self, const uint8_t *iid, void **result)
{
    if (!result)
        return E_POINTER;
    if (memcmp(iid, IID_IUnknown, 16) == 0 || memcmp(iid, IID_IAssemblyCache, 16) == 0) {
        *result = self;
        return S_OK;
    }
    *result = 0;
    return E_NOINTERFACE;
}

/* One cache object serves the process, as the Windows cache does; it is never freed. */
static uint32_t AddRef(AssemblyCache *self) { (void)self; return 1; }
static uint32_t Release(AssemblyCache *self) { (void)self; return 1; }

static int32_t NotMade(void) { return E_NOTIMPL; }

static int32_t QueryAssemblyInfo(AssemblyCache *self, uint32_t flags, const uint16_t *name, ASSEMBLY_INFO *info)
{
    char *utf8;
    size_t length = 0, i;
    int status = 0;
    void *assembly;
    const char *path;
    (void)self;
    (void)flags;

    if (!name)
        return E_POINTER;
    while (name[length])
        length++;
    utf8 = malloc(length + 1);
    if (!utf8)
        return HRESULT_FILE_NOT_FOUND;
    /* Display names are ASCII. */
    for (i = 0; i < length; i++)
        utf8[i] = (char)name[i];
    utf8[length] = 0;
    assembly = mono_assembly_load_with_partial_name(utf8, &status);
    free(utf8);
    if (!assembly || !(path = mono_image_get_filename(mono_assembly_get_image(assembly))))
        return HRESULT_FILE_NOT_FOUND;
    if (!info)
        return S_OK;
    length = strlen(path);
    if (!info->pszCurrentAssemblyPathBuf || info->cchBuf < length + 1) {
        info->cchBuf = (uint32_t)length + 1;
        return HRESULT_INSUFFICIENT_BUFFER;
    }
    for (i = 0; i <= length; i++)
        info->pszCurrentAssemblyPathBuf[i] = (uint8_t)path[i];
    return S_OK;
}

/* IAssemblyCache's slots after IUnknown's: UninstallAssembly, QueryAssemblyInfo, CreateAssemblyCacheItem,
   CreateAssemblyScavenger, InstallAssembly. */
static void *assembly_cache_vtable[] = {
    (void *)QueryInterface, (void *)AddRef, (void *)Release,
    (void *)NotMade, (void *)QueryAssemblyInfo, (void *)NotMade, (void *)NotMade, (void *)NotMade
};

static AssemblyCache assembly_cache = { assembly_cache_vtable };

int32_t CreateAssemblyCache(AssemblyCache **result, uint32_t reserved)
{
    (void)reserved;
    if (!result)
        return E_POINTER;
    *result = &assembly_cache;
    return S_OK;
}
