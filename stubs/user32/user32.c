/*
 * Stand-in for user32.dll (Windows desktop window manager): the cursor and monitor calls the
 * program uses to find the monitor under the cursor (GetCursorPos, MonitorFromPoint,
 * MonitorFromWindow). Built as libuser32.so, which Mono loads for DllImport("user32.dll").
 *
 * It plays a desktop of one monitor, HMONITOR 1, covering (0,0)-(1920,1080), with the cursor at
 * its centre. StubSetCursorPos (called by tests) moves the cursor; a point off the desktop has no
 * monitor unless the caller asks for the nearest or the primary one.
 */
#include <stdint.h>

typedef int BOOL;
typedef uint32_t DWORD;

typedef struct {
    int32_t x;
    int32_t y;
} POINT;

#define MONITOR_DEFAULTTONULL 0
#define DESKTOP_WIDTH 1920
#define DESKTOP_HEIGHT 1080

static POINT cursor = { DESKTOP_WIDTH / 2, DESKTOP_HEIGHT / 2 };

void StubSetCursorPos(int32_t x, int32_t y)
{
    cursor.x = x;
    cursor.y = y;
}

BOOL GetCursorPos(POINT *point)
{
    if (!point)
        return 0;
    *point = cursor;
    return 1;
}

void *MonitorFromPoint(POINT point, DWORD flags)
{
    int inside = point.x >= 0 && point.y >= 0 && point.x < DESKTOP_WIDTH && point.y < DESKTOP_HEIGHT;
    return (inside || flags != MONITOR_DEFAULTTONULL) ? (void *)(uintptr_t)1 : (void *)0;
}

void *MonitorFromWindow(void *hwnd, DWORD flags)
{
    return (hwnd || flags != MONITOR_DEFAULTTONULL) ? (void *)(uintptr_t)1 : (void *)0;
}
