/* Stand-in for mscms.dll, the Windows colour system, which is absent off Windows.
 * Mono loads it as libmscms.so for ICCProfileInstaller. It holds only the call the
 * installer makes: InstallColorProfileW(machine name, profile path). The machine name is not
 * used. It accepts the profile when the named file can be read and is an ICC profile (a full
 * 128-byte header carrying the 'acsp' signature at offset 36); otherwise it fails and leaves the
 * reason in errno, which Mono hands back through Marshal.GetLastWin32Error (SetLastError = true).
 * The DllImport uses CharSet.Unicode, which Mono marshals as a UTF-16 string; the path is turned
 * into UTF-8 before it is opened. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_PROFILE 2011 /* Windows code for a file that is not a usable profile */

/* UTF-16 to a new UTF-8 string (free it); an unpaired surrogate becomes U+FFFD. */
static char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    char *out;

    while (s[n])
        n++;
    if ((out = malloc(n * 3 + 1)) == NULL)
        return NULL;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c <= 0xDFFF)
            c = 0xFFFD;
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800)
        {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

int InstallColorProfileW(const uint16_t *pMachineName, const uint16_t *pProfileName)
{
    unsigned char header[128];
    size_t got;
    char *path;
    FILE *f;
    int err;

    (void)pMachineName;
    if (pProfileName == NULL)
    {
        errno = ENOENT;
        return 0;
    }
    if ((path = utf16_to_utf8(pProfileName)) == NULL)
        return 0; /* errno as malloc left it */
    f = fopen(path, "rb");
    err = errno;
    free(path);
    if (f == NULL)
    {
        errno = err; /* as fopen left it */
        return 0;
    }
    got = fread(header, 1, sizeof header, f);
    fclose(f);
    if (got < sizeof header || memcmp(header + 36, "acsp", 4) != 0)
    {
        errno = ERROR_INVALID_PROFILE;
        return 0;
    }
    errno = 0;
    return 1;
}
