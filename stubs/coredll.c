/*
 * Stand-in for Windows CE's coredll (libcoredll.so, mapped by the dllmap in JalnoNia.exe.config):
 * the calls of the handheld's own system that the program makes.
 *  - PlaySound records the file it is asked to play, with its flags, and a stop on a null name.
 *  - ChangeDisplaySettingsEx keeps the display's orientation: a test call reads it (or the
 *    supported rotations), a reset call sets it.
 *  - SetLocalTime takes the date and time for the handheld's clock and keeps it, without
 *    touching this machine's clock.
 * Every call is written as one line to the log named by $COREDLL_LOG, else coredll.log beside
 * this library (that is, beside the program).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DM_DISPLAYORIENTATION 0x00800000
#define DM_DISPLAYQUERYORIENTATION 0x01000000
#define CDS_TEST 0x00000002
#define CDS_RESET 0x40000000
#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_BADMODE (-2)
#define DMDO_0 0
#define DMDO_90 1
#define DMDO_180 2
#define DMDO_270 4

/* DEVMODE as Mono marshals the program's struct: ANSI strings of 32 bytes. */
typedef struct {
    char dmDeviceName[32];
    short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int dmFields;
    short dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies,
          dmDefaultSource, dmPrintQuality, dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    short dmLogPixels;
    int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency,
        dmDisplayOrientation;
} DEVMODE;

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

static int orientation = DMDO_0;
static SYSTEMTIME clock_set;

static void logline(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
static void logline(const char *fmt, ...)
{
    char path[4096];
    const char *env = getenv("COREDLL_LOG");
    Dl_info info;
    if (env && *env)
        snprintf(path, sizeof path, "%s", env);
    else if (dladdr((void *)logline, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
        snprintf(path, sizeof path, "%.*scoredll.log",
                 (int)(strrchr(info.dli_fname, '/') - info.dli_fname + 1), info.dli_fname);
    else
        snprintf(path, sizeof path, "coredll.log");
    FILE *f = fopen(path, "a");
    if (!f)
        return;
    va_list ap;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}

/* szSound is UTF-16 (the import is CharSet.Unicode). */
int PlaySound(const uint16_t *szSound, void *hMod, uint32_t flags)
{
    char name[4096];
    size_t n = 0;
    (void)hMod;
    if (!szSound) {
        logline("PlaySound stop 0x%x", flags);
        return 1;
    }
    for (; szSound[0] && n + 4 < sizeof name; szSound++) {
        uint32_t c = szSound[0];
        if (c < 0x80) name[n++] = (char)c;
        else if (c < 0x800) { name[n++] = (char)(0xC0 | c >> 6); name[n++] = (char)(0x80 | (c & 0x3F)); }
        else { name[n++] = (char)(0xE0 | c >> 12); name[n++] = (char)(0x80 | (c >> 6 & 0x3F)); name[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    name[n] = 0;
    logline("PlaySound play %s 0x%x", name, flags);
    return 1;
}

int ChangeDisplaySettingsEx(const char *device, DEVMODE *dm, void *hwnd, int flags, void *param)
{
    (void)device; (void)hwnd; (void)param;
    if (!dm)
        return DISP_CHANGE_BADMODE;
    if (dm->dmFields & DM_DISPLAYQUERYORIENTATION) {
        dm->dmDisplayOrientation = DMDO_90 | DMDO_180 | DMDO_270;
        return DISP_CHANGE_SUCCESSFUL;
    }
    if (!(dm->dmFields & DM_DISPLAYORIENTATION))
        return DISP_CHANGE_BADMODE;
    if (flags & CDS_TEST) {
        dm->dmDisplayOrientation = orientation;
        return DISP_CHANGE_SUCCESSFUL;
    }
    switch (dm->dmDisplayOrientation) {
    case DMDO_0: case DMDO_90: case DMDO_180: case DMDO_270:
        orientation = dm->dmDisplayOrientation;
        logline("ChangeDisplaySettingsEx orientation %d", orientation);
        return DISP_CHANGE_SUCCESSFUL;
    }
    return DISP_CHANGE_BADMODE;
}

int SetLocalTime(const SYSTEMTIME *t)
{
    static const int days[] = {31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
    if (!t || t->wYear < 1601 || t->wMonth < 1 || t->wMonth > 12 || t->wDay < 1
        || t->wDay > days[t->wMonth - 1] || (t->wMonth == 2 && t->wDay == 29
        && (t->wYear % 4 || (t->wYear % 100 == 0 && t->wYear % 400)))
        || t->wHour > 23 || t->wMinute > 59 || t->wSecond > 59 || t->wMilliseconds > 999)
        return 0;
    clock_set = *t;
    logline("SetLocalTime %04d-%02d-%02d %02d:%02d:%02d", t->wYear, t->wMonth, t->wDay,
            t->wHour, t->wMinute, t->wSecond);
    return 1;
}
