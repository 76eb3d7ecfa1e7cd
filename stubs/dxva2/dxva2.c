/*
 * Stand-in for dxva2.dll (Windows monitor configuration API, DDC/CI) so that the program's own
 * monitor code (DDCMethods, VCPAPI, DisplayManager) runs where no monitor answers DDC/CI.
 * Built as libdxva2.so, which Mono loads for DllImport("dxva2.dll").
 *
 * It plays a group of physical monitors behind any non-null HMONITOR. Each monitor keeps a
 * table of VCP registers (current and maximum value) and a capabilities string. A set
 * capabilities string also decides which VCP codes the monitor answers: the top-level codes of
 * its vcp(...) list. The capabilities string and any preset registers come from the caller
 * through the Stub* exports at the end of this file (tests call them); nothing is built in.
 *
 * Strings follow the C# declarations: the description in PHYSICAL_MONITOR is 128 UTF-16 units
 * (CharSet.Unicode), the capabilities string is ASCII (LPStr).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#define MAX_MONITORS 8
#define HANDLE_BASE 0x1000

typedef int BOOL;
typedef uint32_t DWORD;

typedef struct {
    void *hPhysicalMonitor;
    uint16_t szPhysicalMonitorDescription[128];
} PHYSICAL_MONITOR;

typedef struct {
    int open;
    char *caps;
    unsigned char listed[256];   /* codes named in vcp(...); all codes when no caps are set */
    DWORD current[256];
    DWORD maximum[256];
} Monitor;

static Monitor monitors[MAX_MONITORS];
static int monitor_count = 0;

static Monitor *from_handle(void *h)
{
    uintptr_t v = (uintptr_t)h;
    if (v < HANDLE_BASE || v >= HANDLE_BASE + (uintptr_t)monitor_count)
        return NULL;
    Monitor *m = &monitors[v - HANDLE_BASE];
    return m->open ? m : NULL;
}

static void list_codes(Monitor *m)
{
    const char *p = m->caps ? strstr(m->caps, "vcp(") : NULL;
    memset(m->listed, p ? 0 : 1, sizeof m->listed);
    if (!p)
        return;
    int depth = 1;
    for (p += 4; *p && depth > 0; p++) {
        if (*p == '(') depth++;
        else if (*p == ')') depth--;
        else if (depth == 1 && isxdigit((unsigned char)p[0]) && isxdigit((unsigned char)p[1])
                 && !isxdigit((unsigned char)p[2])) {
            char hex[3] = { p[0], p[1], 0 };
            m->listed[strtoul(hex, NULL, 16)] = 1;
            p++;
        }
    }
}

BOOL GetNumberOfPhysicalMonitorsFromHMONITOR(void *hMonitor, DWORD *count)
{
    if (!hMonitor || !count)
        return 0;
    *count = (DWORD)monitor_count;
    return 1;
}

BOOL GetPhysicalMonitorsFromHMONITOR(void *hMonitor, DWORD size, PHYSICAL_MONITOR *array)
{
    static const char desc[] = "Generic PnP Monitor";
    if (!hMonitor || !array || size != (DWORD)monitor_count)
        return 0;
    for (DWORD i = 0; i < size; i++) {
        monitors[i].open = 1;
        array[i].hPhysicalMonitor = (void *)(uintptr_t)(HANDLE_BASE + i);
        memset(array[i].szPhysicalMonitorDescription, 0, sizeof array[i].szPhysicalMonitorDescription);
        for (size_t c = 0; c < sizeof desc - 1; c++)
            array[i].szPhysicalMonitorDescription[c] = (uint16_t)desc[c];
    }
    return 1;
}

BOOL DestroyPhysicalMonitors(DWORD size, PHYSICAL_MONITOR *array)
{
    BOOL ok = 1;
    for (DWORD i = 0; array && i < size; i++) {
        Monitor *m = from_handle(array[i].hPhysicalMonitor);
        if (m) m->open = 0; else ok = 0;
    }
    return ok;
}

BOOL GetCapabilitiesStringLength(void *h, DWORD *length)
{
    Monitor *m = from_handle(h);
    if (!m || !m->caps || !length)
        return 0;
    *length = (DWORD)strlen(m->caps) + 1;   /* counts the terminating null, as dxva2 does */
    return 1;
}

BOOL CapabilitiesRequestAndCapabilitiesReply(void *h, char *buffer, DWORD length)
{
    Monitor *m = from_handle(h);
    if (!m || !m->caps || !buffer || length < strlen(m->caps) + 1)
        return 0;
    memcpy(buffer, m->caps, strlen(m->caps) + 1);
    return 1;
}

BOOL GetVCPFeatureAndVCPFeatureReply(void *h, DWORD code, int *pvct, DWORD *current, DWORD *maximum)
{
    Monitor *m = from_handle(h);
    if (!m || code > 0xFF || !m->listed[code] || !current || !maximum)
        return 0;
    if (pvct)
        *pvct = 1;   /* MC_SET_PARAMETER */
    *current = m->current[code];
    *maximum = m->maximum[code];
    return 1;
}

BOOL SetVCPFeature(void *h, DWORD code, DWORD value)
{
    Monitor *m = from_handle(h);
    if (!m || code > 0xFF || !m->listed[code])
        return 0;
    m->current[code] = value;
    return 1;
}

/* ---- Set-up for tests: not part of dxva2 ---- */

/* Replaces the monitors with `count` new ones: no capabilities, every register 0. */
void StubSetMonitorCount(int count)
{
    for (int i = 0; i < MAX_MONITORS; i++) {
        free(monitors[i].caps);
        memset(&monitors[i], 0, sizeof monitors[i]);
        list_codes(&monitors[i]);
    }
    monitor_count = count < 0 ? 0 : count > MAX_MONITORS ? MAX_MONITORS : count;
}

/* The capabilities string monitor `index` reports; NULL makes it answer no request for it. */
void StubSetCapabilities(int index, const char *caps)
{
    if (index < 0 || index >= MAX_MONITORS)
        return;
    free(monitors[index].caps);
    monitors[index].caps = caps ? strdup(caps) : NULL;
    list_codes(&monitors[index]);
}

/* Presets one register of monitor `index`. */
void StubSetVCPFeature(int index, DWORD code, DWORD current, DWORD maximum)
{
    if (index < 0 || index >= MAX_MONITORS || code > 0xFF)
        return;
    monitors[index].current[code] = current;
    monitors[index].maximum[code] = maximum;
}
