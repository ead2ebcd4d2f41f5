/*
 * Stands in for the modem-control lines of a serial port (RTS, DTR, CTS, DSR, CD, RI) on a
 * pseudo-terminal. A socat pty pair has no such lines, so TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail
 * there with ENOTTY and Mono's SerialPort cannot open it. Loaded with LD_PRELOAD, this answers
 * exactly those four requests for a pty from a per-descriptor value and passes every other ioctl
 * (and those four on a real port) to the C library's ioctl.
 * Build: gcc -shared -fPIC -o libptyioctl.so stubs/ptyioctl/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

#define MAX_FDS 4096

static int s_modemBits[MAX_FDS];
static unsigned char s_used[MAX_FDS];

/* Unix98 pty slaves have majors 136-143; the master multiplexer is /dev/ptmx (5, 2). */
static int is_pty(int fd)
{
    struct stat st;
    if (fd < 0 || fd >= MAX_FDS || fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    unsigned int maj = major(st.st_rdev);
    return (maj >= 136 && maj <= 143) || (maj == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && is_pty(fd))
    {
        int *bits = (int *)arg;
        if (!s_used[fd])
        {
            /* A freshly opened line: the far end is there and ready. */
            s_modemBits[fd] = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
            s_used[fd] = 1;
        }
        if (request == TIOCMGET)
            *bits = s_modemBits[fd];
        else if (request == TIOCMSET)
            s_modemBits[fd] = *bits;
        else if (request == TIOCMBIS)
            s_modemBits[fd] |= *bits;
        else
            s_modemBits[fd] &= ~*bits;
        return 0;
    }

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}
