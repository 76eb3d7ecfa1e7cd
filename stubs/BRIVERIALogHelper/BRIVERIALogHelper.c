/* Stand-in for BRIVERIALogHelper.dll, the maker's native library that hands BRIVERIAKeyHelper its
   AES key and IV bytes (StringCipher's IV for the stored account values, the log encryption).
   Its values are hidden from a reader and none is made here: every buffer comes back zeroed. */
#include <string.h>

void GetKey(unsigned char *buffer, int bufSize) { memset(buffer, 0, bufSize); }
void GetIV(unsigned char *buffer, int bufSize) { memset(buffer, 0, bufSize); }
void GetStringKey(unsigned char *buffer, int bufSize) { memset(buffer, 0, bufSize); }
