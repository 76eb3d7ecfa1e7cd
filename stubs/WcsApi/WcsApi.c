/* Stand-in for WcsApi.dll, the Windows colour system, which is absent off Windows.
 * Mono loads it as libWcsApi.so for ICCProfileInstaller. It holds only the call the
 * installer makes: InstallColorProfile(profile path, flags). It accepts the profile when the
 * named file can be read and is an ICC profile (a full 128-byte header carrying the 'acsp'
 * signature at offset 36); otherwise it fails and leaves the reason in errno, which Mono hands
 * back through Marshal.GetLastWin32Error (SetLastError = true).
 * The DllImport uses CharSet.Auto, which Mono on Linux marshals as a UTF-8 (narrow) string. */
#include <errno.h>
#include <stdio.h>
#include <string.h>

#define ERROR_INVALID_PROFILE 2011 /* Windows code for a file that is not a usable profile */

int InstallColorProfile(const char *pProfileName, unsigned int dwFlags)
{
    unsigned char header[128];
    size_t got;
    FILE *f;

    (void)dwFlags;
    if (pProfileName == NULL)
    {
        errno = ENOENT;
        return 0;
    }
    if ((f = fopen(pProfileName, "rb")) == NULL)
        return 0; /* errno as fopen left it */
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
