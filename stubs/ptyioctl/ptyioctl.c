/*
 * Stand-in for the modem lines of a real serial port, for Mono's System.IO.Ports.SerialPort on a
 * pseudo-terminal (socat pty): Mono sets DTR/RTS through ioctl(TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC),
 * which a Linux pty refuses with ENOTTY/EINVAL, so SerialPort.Open() throws "Inappropriate ioctl for
 * device". Preloaded (LD_PRELOAD=.../libptyioctl.so), this ioctl passes every call on to the real one
 * and returns its result unchanged, except when one of those four modem-line requests fails with
 * ENOTTY or EINVAL: then it succeeds, and TIOCMGET reports every line set (DSR CTS CD DTR RTS).
 * Build: stubs/ptyioctl/build.sh (stubs/device/env.sh builds it and sets LD_PRELOAD).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real(fd, request, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD | TIOCM_DTR | TIOCM_RTS;
        errno = 0;
        r = 0;
    }
    return r;
}
