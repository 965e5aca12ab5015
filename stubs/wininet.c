/* Stand-in for Windows' wininet.dll under Mono: the one export mrhyde.exe calls.
   It only reports each option it is handed and says it succeeded. */
#include <stdio.h>

int InternetSetOption(void *hInternet, int dwOption, void *lpBuffer, int dwBufferLength)
{
    fprintf(stderr, "wininet stand-in: InternetSetOption option %d\n", dwOption);
    return 1;
}
