/* Stand-in for the native licence library EnBaseM.dll (built to libEnBaseM.so, which Mono
 * loads for it). It gives a registration code derived from this machine and refuses every
 * licence: nothing here accepts a key. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

static char code[64];

const char *GetRegistrationCode(void)
{
    char host[256] = "";
    unsigned long h = 5381;
    FILE *f = fopen("/etc/machine-id", "r");
    if (f) { if (!fgets(host, sizeof host, f)) host[0] = 0; fclose(f); }
    if (!host[0]) gethostname(host, sizeof host - 1);
    for (const char *p = host; *p && *p != '\n'; p++) h = h * 33 + (unsigned char)*p;
    snprintf(code, sizeof code, "%08lX-%08lX", (h >> 32) & 0xFFFFFFFFUL, h & 0xFFFFFFFFUL);
    return code;
}

int KeyWordLicenseCode(const char *key) { (void)key; return 0; }

int KeyWordLicense(void) { return 0; }
