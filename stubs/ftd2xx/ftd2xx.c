/*
 * Stand-in for FTDI's D2XX library FTD2XX.dll, through which the program reaches the EV adapter
 * MA-EV1 on USB (009 MAEV1Communication/MAEV1communication.cs and MAEV1Bootloader.cs).
 * It is not the driver: it exports the FT_* functions those files import (written from their
 * DllImport declarations) and forwards the bytes to the simulated adapter (stubs/maev1-sim) on a
 * TCP port of 127.0.0.1: FT_Open/FT_OpenEx connect, FT_Write sends, FT_Read receives with the read
 * timeout set by FT_SetTimeouts, FT_GetQueueStatus/FT_GetStatus count the waiting bytes, FT_Purge
 * drops them, FT_Close disconnects. Line settings (baud rate, parity) are passed on to the adapter
 * as a line of their own ("\xFF" escape, see send_line) so that it can tell application framing
 * (115200 8N1) from bootloader framing (8E1); every other call answers FT_OK.
 * Port: environment RENRIDOR_MAEV1_PORT, default 9997. No adapter listening = FT_DEVICE_NOT_FOUND.
 * Build: stubs/ftd2xx/build.sh (libFTD2XX.so; Mono maps "FTD2XX.dll" to it).
 */
#include <arpa/inet.h>
#include <errno.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef uint32_t FT_HANDLE;  /* the program keeps handles in a uint */
enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2, FT_IO_ERROR = 4, FT_INVALID_PARAMETER = 6 };
#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_LIST_BY_INDEX 0x40000000u
#define DESCRIPTION "MA EV 1"
#define MAXH 8

static struct { int fd; DWORD rd_timeout; } dev[MAXH];
/* escape byte of a line-settings message: 0xFF 'B' baud(4 LE) / 0xFF 'D' bits stop parity;
   a data byte 0xFF is sent twice */
#define ESC 0xFF

static int port(void)
{
    const char *p = getenv("RENRIDOR_MAEV1_PORT");
    return p && *p ? atoi(p) : 9997;
}

static int slot(FT_HANDLE h)
{
    return (h >= 1 && h <= MAXH && dev[h - 1].fd > 0) ? (int)h - 1 : -1;
}

static int open_dev(FT_HANDLE *h)
{
    struct sockaddr_in a;
    int i, fd, one = 1;
    for (i = 0; i < MAXH && dev[i].fd > 0; i++)
        ;
    if (i == MAXH)
        return FT_DEVICE_NOT_FOUND;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0)
        return FT_DEVICE_NOT_FOUND;
    memset(&a, 0, sizeof a);
    a.sin_family = AF_INET;
    a.sin_port = htons((uint16_t)port());
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (connect(fd, (struct sockaddr *)&a, sizeof a) != 0) {
        close(fd);
        errno = 0;
        return FT_DEVICE_NOT_FOUND;
    }
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    dev[i].fd = fd;
    dev[i].rd_timeout = 0;
    *h = (FT_HANDLE)(i + 1);
    errno = 0;
    return FT_OK;
}

static int send_all(int fd, const unsigned char *b, size_t n)
{
    while (n > 0) {
        ssize_t w = send(fd, b, n, MSG_NOSIGNAL);
        if (w <= 0)
            return -1;
        b += w;
        n -= (size_t)w;
    }
    return 0;
}

static int send_line(FT_HANDLE h, unsigned char kind, const unsigned char *v, int n)
{
    unsigned char m[8];
    int s = slot(h);
    if (s < 0)
        return FT_INVALID_HANDLE;
    m[0] = ESC;
    m[1] = kind;
    memcpy(m + 2, v, (size_t)n);
    return send_all(dev[s].fd, m, (size_t)n + 2) == 0 ? FT_OK : FT_IO_ERROR;
}

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000L;
}

static DWORD queued(int fd)
{
    int n = 0;
    struct pollfd p = { fd, POLLIN, 0 };
    poll(&p, 1, 0);
    if (ioctl(fd, FIONREAD, &n) != 0)
        n = 0;
    return (DWORD)n;
}

int FT_Open(DWORD index, FT_HANDLE *h)
{
    (void)index;
    return open_dev(h);
}

int FT_OpenEx(void *arg, DWORD flags, FT_HANDLE *h)
{
    (void)arg;
    (void)flags;
    return open_dev(h);
}

int FT_Close(FT_HANDLE h)
{
    int s = slot(h);
    if (s < 0)
        return FT_INVALID_HANDLE;
    close(dev[s].fd);
    dev[s].fd = 0;
    return FT_OK;
}

/* One adapter at most: it is "present" when the simulated adapter accepts a connection. */
int FT_ListDevices(void *arg1, void *arg2, DWORD flags)
{
    FT_HANDLE h;
    DWORD n = 0;
    if (open_dev(&h) == FT_OK) {
        FT_Close(h);
        n = 1;
    }
    if (flags & FT_LIST_NUMBER_ONLY) {
        if (arg1)
            *(DWORD *)arg1 = n;
        return FT_OK;
    }
    if ((flags & FT_LIST_BY_INDEX) && arg2) {
        if ((uintptr_t)arg1 >= n)
            return FT_DEVICE_NOT_FOUND;
        strcpy((char *)arg2, DESCRIPTION);
        return FT_OK;
    }
    return n ? FT_OK : FT_DEVICE_NOT_FOUND;
}

int FT_Write(FT_HANDLE h, void *buf, DWORD n, DWORD *written)
{
    int s = slot(h);
    DWORD i;
    unsigned char *b = buf, esc[2] = { ESC, ESC };
    if (written)
        *written = 0;
    if (s < 0)
        return FT_INVALID_HANDLE;
    for (i = 0; i < n; i++) {
        if (b[i] == ESC ? send_all(dev[s].fd, esc, 2) : send_all(dev[s].fd, b + i, 1))
            return FT_IO_ERROR;
    }
    if (written)
        *written = n;
    return FT_OK;
}

/* Blocks until n bytes are read or the read timeout passes (0 = wait for ever), as D2XX does. */
int FT_Read(FT_HANDLE h, void *buf, DWORD n, DWORD *got)
{
    int s = slot(h);
    DWORD have = 0;
    long end;
    if (got)
        *got = 0;
    if (s < 0)
        return FT_INVALID_HANDLE;
    end = now_ms() + dev[s].rd_timeout;
    while (have < n) {
        struct pollfd p = { dev[s].fd, POLLIN, 0 };
        long left = dev[s].rd_timeout ? end - now_ms() : -1;
        ssize_t r;
        if (dev[s].rd_timeout && left <= 0)
            break;
        if (poll(&p, 1, (int)left) <= 0)
            break;
        r = recv(dev[s].fd, (char *)buf + have, n - have, 0);
        if (r <= 0)
            return FT_IO_ERROR;
        have += (DWORD)r;
    }
    if (got)
        *got = have;
    return FT_OK;
}

int FT_GetQueueStatus(FT_HANDLE h, DWORD *rx)
{
    int s = slot(h);
    if (s < 0)
        return FT_INVALID_HANDLE;
    if (rx)
        *rx = queued(dev[s].fd);
    return FT_OK;
}

int FT_GetStatus(FT_HANDLE h, DWORD *rx, DWORD *tx, DWORD *events)
{
    int s = slot(h);
    if (s < 0)
        return FT_INVALID_HANDLE;
    if (rx)
        *rx = queued(dev[s].fd);
    if (tx)
        *tx = 0;
    if (events)
        *events = 0;
    return FT_OK;
}

int FT_Purge(FT_HANDLE h, DWORD mask)
{
    int s = slot(h);
    char junk[256];
    if (s < 0)
        return FT_INVALID_HANDLE;
    if (mask & 1)
        while (queued(dev[s].fd) > 0 && recv(dev[s].fd, junk, sizeof junk, MSG_DONTWAIT) > 0)
            ;
    return FT_OK;
}

int FT_SetTimeouts(FT_HANDLE h, DWORD rd, DWORD wr)
{
    int s = slot(h);
    (void)wr;
    if (s < 0)
        return FT_INVALID_HANDLE;
    dev[s].rd_timeout = rd;
    return FT_OK;
}

int FT_SetBaudRate(FT_HANDLE h, DWORD baud)
{
    unsigned char v[4] = { (unsigned char)baud, (unsigned char)(baud >> 8), (unsigned char)(baud >> 16), (unsigned char)(baud >> 24) };
    return send_line(h, 'B', v, 4);
}

int FT_SetDataCharacteristics(FT_HANDLE h, unsigned char bits, unsigned char stop, unsigned char parity)
{
    unsigned char v[3] = { bits, stop, parity };
    return send_line(h, 'D', v, 3);
}

int FT_GetModemStatus(FT_HANDLE h, DWORD *status)
{
    if (slot(h) < 0)
        return FT_INVALID_HANDLE;
    if (status)
        *status = 0x30; /* CTS | DSR */
    return FT_OK;
}

int FT_GetLatencyTimer(FT_HANDLE h, unsigned char *t)
{
    if (slot(h) < 0)
        return FT_INVALID_HANDLE;
    if (t)
        *t = 16;
    return FT_OK;
}

int FT_GetBitMode(FT_HANDLE h, unsigned char *m)
{
    if (slot(h) < 0)
        return FT_INVALID_HANDLE;
    if (m)
        *m = 0;
    return FT_OK;
}

/* Settings without effect on a TCP link: accepted on an open handle. */
#define ACCEPT(decl) int decl { return slot(h) < 0 ? FT_INVALID_HANDLE : FT_OK; }
ACCEPT(FT_SetFlowControl(FT_HANDLE h, uint16_t flow, unsigned char xon, unsigned char xoff))
ACCEPT(FT_SetDtr(FT_HANDLE h))
ACCEPT(FT_ClrDtr(FT_HANDLE h))
ACCEPT(FT_SetRts(FT_HANDLE h))
ACCEPT(FT_ClrRts(FT_HANDLE h))
ACCEPT(FT_SetChars(FT_HANDLE h, unsigned char ev, unsigned char even, unsigned char er, unsigned char eren))
ACCEPT(FT_SetBreakOn(FT_HANDLE h))
ACCEPT(FT_SetBreakOff(FT_HANDLE h))
ACCEPT(FT_SetEventNotification(FT_HANDLE h, DWORD mask, void *arg))
ACCEPT(FT_ResetDevice(FT_HANDLE h))
ACCEPT(FT_SetDivisor(FT_HANDLE h, uint16_t div))
ACCEPT(FT_SetLatencyTimer(FT_HANDLE h, unsigned char t))
ACCEPT(FT_SetBitMode(FT_HANDLE h, unsigned char mask, unsigned char enable))
ACCEPT(FT_SetUSBParameters(FT_HANDLE h, DWORD in, DWORD out))
ACCEPT(FT_ResetPort(FT_HANDLE h))
ACCEPT(FT_CyclePort(FT_HANDLE h))
ACCEPT(FT_RestartInTask(FT_HANDLE h))
ACCEPT(FT_StopInTask(FT_HANDLE h))
ACCEPT(FT_SetResetPipeRetryCount(FT_HANDLE h, DWORD count))

int FT_Reload(uint16_t vid, uint16_t pid)
{
    (void)vid;
    (void)pid;
    return FT_OK;
}
