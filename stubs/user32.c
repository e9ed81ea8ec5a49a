/* Stand-in for Windows' user32.dll, not Windows: one program window, its rectangle and topmost flag. */
#include <stdio.h>
#include <string.h>

static struct { int left, top, right, bottom, topmost; } window = { 0, 0, 1024, 768, 0 };

void *GetActiveWindow(void) { return &window; }

void *FindWindow(const char *className, const char *title)
{
    return title && strcmp(title, "IRwin Remote Control") == 0 ? &window : NULL;
}

int GetWindowRect(void *hWnd, int *rect) { return memcpy(rect, &window, 4 * sizeof(int)) != NULL; }

long GetWindowLong(void *hWnd, int index) { return index == -20 && window.topmost ? 0x8 : 0; } /* WS_EX_TOPMOST */

/* flags: SWP_NOSIZE 1, SWP_NOMOVE 2, SWP_NOZORDER 4; insertAfter: HWND_TOPMOST -1, HWND_NOTOPMOST -2 */
int SetWindowPos(void *hWnd, long insertAfter, int x, int y, int cx, int cy, unsigned flags)
{
    int width = window.right - window.left, height = window.bottom - window.top, before[5];
    memcpy(before, &window, sizeof window);
    if (!(flags & 2)) window.left = x, window.top = y;
    if (!(flags & 1)) width = cx, height = cy;
    window.right = window.left + width;
    window.bottom = window.top + height;
    if (!(flags & 4)) window.topmost = insertAfter == -1;
    if (memcmp(before, &window, sizeof window))
        printf("window at %d,%d, %d x %d%s\n", window.left, window.top, width, height, window.topmost ? ", always on top" : "");
    return fflush(stdout) == 0;
}
