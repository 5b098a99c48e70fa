/* Stand-in for the Windows shell's folder dialog (shell32.dll): the dialog's title goes to standard
   error and the chosen folder is one line read from standard input, a byte at a time so that the
   rest of the input is left to the program. An empty line cancels. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

struct browse_info { void *hwndOwner, *pidlRoot; char *pszDisplayName, *lpszTitle; };

static char chosen[4096];

void *SHBrowseForFolder(struct browse_info *info)
{
    size_t n = 0;
    char c;
    fprintf(stderr, "%s\n", info->lpszTitle);
    while (n < sizeof chosen - 1 && read(0, &c, 1) == 1 && c != '\n') chosen[n++] = c;
    chosen[n] = 0;
    return n ? chosen : NULL;
}

int SHGetPathFromIDList(const char *pidl, char *path)
{
    if (!pidl) return 0;
    strcpy(path, pidl);
    return 1;
}
