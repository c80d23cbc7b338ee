/*
 * Stand-in for the handheld's display backlight driver (libbacklight.so, beside the program):
 * it keeps the backlight level in percent, 0..100 (a level above 100 gives full light), and
 * shows it, as a Linux backlight shows its brightness, in the file backlight.level beside this
 * library (or the file named by $BACKLIGHT_LEVEL).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int level = 100;

/* Sets the level and returns the level now kept. */
int BacklightSetLevel(int percent)
{
    char path[4096];
    const char *env = getenv("BACKLIGHT_LEVEL");
    Dl_info info;
    level = percent < 0 ? 0 : percent > 100 ? 100 : percent;
    if (env && *env)
        snprintf(path, sizeof path, "%s", env);
    else if (dladdr((void *)BacklightSetLevel, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
        snprintf(path, sizeof path, "%.*sbacklight.level",
                 (int)(strrchr(info.dli_fname, '/') - info.dli_fname + 1), info.dli_fname);
    else
        snprintf(path, sizeof path, "backlight.level");
    FILE *f = fopen(path, "w");
    if (f) {
        fprintf(f, "%d\n", level);
        fclose(f);
    }
    return level;
}
