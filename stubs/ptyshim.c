/*
 * Stand-in support for the serial ports of a PC: an LD_PRELOAD library for Mono, whose SerialPort
 * sets the modem lines (DTR, RTS) with ioctls that a pseudo-terminal refuses. When a pty refuses
 * one of those ioctls, this keeps the lines' bits per descriptor itself and reports success, so
 * the program can open the socat port pairs that stand in for the controller and the inverter.
 * Build: gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int fake[1024]; /* the modem-line bits of each descriptor */

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, req, arg);
    if (r == -1 && (errno == ENOTTY || errno == EINVAL) && fd >= 0 && fd < 1024 &&
        (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
        int *p = (int *)arg;
        if (req == TIOCMGET) *p = fake[fd];
        else if (req == TIOCMSET) fake[fd] = *p;
        else if (req == TIOCMBIS) fake[fd] |= *p;
        else fake[fd] &= ~*p;
        errno = 0;
        return 0;
    }
    return r;
}
