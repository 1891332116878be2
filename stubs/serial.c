/* Stand-in for a real COM port's modem lines, loaded with LD_PRELOAD into mono: Mono's SerialPort.Open()
   sets DTR/RTS with TIOCMGET/TIOCMSET, which a pty refuses. Every ioctl goes on to the real one; only a
   refused TIOCMGET (reporting no line set) or TIOCMSET succeeds. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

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
    if (r == -1 && req == TIOCMGET)
        *(int *)arg = 0;
    return r == -1 && (req == TIOCMGET || req == TIOCMSET) ? 0 : r;
}
