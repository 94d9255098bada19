/* Stand-in for the modem control lines of a real serial port.
 * A pseudo-terminal has no DTR, RTS, CTS, DSR or CD lines, so the modem-line
 * ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) fail on it with ENOTTY, and
 * Mono's SerialPort.Open() fails with them. Preloaded (LD_PRELOAD), this library
 * lets those ioctls succeed on a pty and keeps the line state they are given,
 * per file descriptor, as the lines of a real port do. A pty also forces 8 data
 * bits and no parity, and the C library's tcsetattr reports the setting it did
 * not keep as EINVAL; here such a tcsetattr succeeds, as on a real port, when
 * the character size and parity are all that was not kept. Every other call,
 * and these calls on a real port, go to the C library unchanged.
 * Build: gcc -shared -fPIC -o modem-lines.so modem-lines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FDS 4096

static int lines[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS || !isatty(fd))
        return result;

    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; break;
    case TIOCMSET: lines[fd] = *bits; break;
    case TIOCMBIS: lines[fd] |= *bits; break;
    case TIOCMBIC: lines[fd] &= ~*bits; break;
    default: return result;
    }
    errno = 0;
    return 0;
}

int tcsetattr(int fd, int actions, const struct termios *wanted)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios kept;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int result = real_tcsetattr(fd, actions, wanted);
    if (result != -1 || errno != EINVAL || !isatty(fd))
        return result;
    if (tcgetattr(fd, &kept) != 0 || ((kept.c_cflag ^ wanted->c_cflag) & ~(tcflag_t)(CSIZE | PARENB)) != 0) {
        errno = EINVAL;
        return result;
    }
    errno = 0;
    return 0;
}
