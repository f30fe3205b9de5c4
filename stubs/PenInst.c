/* Stand-in for PenInst.dll, the native Windows device installer that Setup.exe calls through DllImport.
   It can't be had off Windows: this plain replacement installs no driver and keeps no state. It only
   checks what the real one is handed, and answers with Win32-style codes, 0 for success. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define ERROR_FILE_NOT_FOUND 2u
#define ERROR_NO_SUCH_DEVINST 0xE000020Bu

static int isIdChar(char c)
{
    return isalnum((unsigned char)c) || c == '\\' || c == '&' || c == '_';
}

/* 0 when the INF can be opened and names hardwareID, compared without regard to case. */
static unsigned int findDevice(const char *hardwareID, const char *infFile)
{
    char line[1024];
    size_t length = strlen(hardwareID);
    unsigned int status = ERROR_NO_SUCH_DEVINST;
    FILE *inf = fopen(infFile, "r");

    if (inf == NULL)
        return ERROR_FILE_NOT_FOUND;
    while (length > 0 && status != 0 && fgets(line, sizeof line, inf) != NULL)
    {
        for (const char *p = line; *p != '\0' && status != 0; p++)
        {
            if ((p == line || !isIdChar(p[-1])) && strncasecmp(p, hardwareID, length) == 0 && !isIdChar(p[length]))
                status = 0;
        }
    }
    fclose(inf);
    return status;
}

unsigned int DevInstall(const char *hardwareID, const char *infFile)
{
    return findDevice(hardwareID, infFile);
}

unsigned int DevUpdate(const char *hardwareID, const char *infFile)
{
    return findDevice(hardwareID, infFile);
}

unsigned int DevRemove(const char *hardwareID)
{
    return hardwareID[0] == '\0' ? ERROR_NO_SUCH_DEVINST : 0;
}
