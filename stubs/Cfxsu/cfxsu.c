/*
 * Stand-in for CFXSU.dll, the native licence library that Norletia.InstallerForm imports
 * (entry points lf, lg, lh, li). Built as libcfxsu.so and mapped with <dllmap> in
 * Manager-Evbevio.exe.config. It holds no licence data and refuses: every call answers an
 * empty string (malloc'd, the runtime frees it), so no key hash, device query, licence or
 * activation can be had from it.
 */
#include <stdlib.h>

static char *refuse(void) { return calloc(1, 1); }

char *lf(void *deviceCode, void *serviceCode) { return refuse(); }
char *lg(void) { return refuse(); }
char *lh(void) { return refuse(); }
char *li(void) { return refuse(); }
