/*
 * Stand-in for the Windows CE system library coredll.dll (and for the two small device libraries
 * btdrt.dll and WLANMACDLL1.dll) of the tester, for running the program under Mono on Linux.
 * Built by stubs/coredll/build.sh into libcoredll.so, with the links libCoredll.so, libbtdrt.so and
 * libWLANMACDLL1.so, which Mono finds for DllImport("coredll.dll"), ("coredll"), ("Coredll"),
 * ("btdrt.dll") and ("WLANMACDLL1.dll") beside the program or on LD_LIBRARY_PATH.
 * Only the functions the project's code imports are here. Device state that the code reads back
 * lives in files of the stand-in device under /FFSDISK/stubs/:
 *   DIO1.txt        the digital-IO lines of "DIO1:" as one hex byte (bit 6 = mains present, e.g. 40)
 *   clock.txt       seconds the device clock is set off this machine's clock (SetSystemTime)
 *   backlight.txt   the display backlight level last set through ExtEscape (0 bright .. 4095 dark)
 *   btports.txt     the virtual Bluetooth COM ports registered (handle, port, device address, pid of
 *                   the link to the device; bthandle.txt: the last handle given)
 *   power.txt       every SetSystemPowerState request, one line each
 * The storage media (device notifications) are the folders /SDCard and /Hard Disk (see below).
 * Strings come as UTF-8 (Mono's default marshalling) or UTF-16 (MarshalAs LPWStr); both are read.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>
#include <pthread.h>
#include <dirent.h>
#include <fcntl.h>
#include <signal.h>
#include <spawn.h>
#include <sys/wait.h>
#include <sys/sysinfo.h>
#include <sys/time.h>

typedef uint16_t WORD;
typedef uint32_t DWORD;
typedef int32_t BOOL;
typedef void *HANDLE;

#define STATE_DIR "/FFSDISK/stubs/"
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_ALREADY_EXISTS 183
#define ERROR_TIMEOUT 1460
#define WAIT_TIMEOUT 0x102

static __thread DWORD last_error;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Sets the CE last error; Mono reads errno for SetLastError=true imports, so both are set. */
static void set_error(DWORD e) { last_error = e; errno = (int)e; }

DWORD GetLastError(void) { return last_error; }

/* Reads a UTF-8 or UTF-16 string argument into out (ASCII subset, as the device names use). */
static void arg_string(const void *p, char *out, size_t size)
{
    const unsigned char *b = p;
    size_t n = 0;
    if (p == NULL) { out[0] = 0; return; }
    if (b[0] != 0 && b[1] == 0) {
        const uint16_t *w = p;
        while (w[n] != 0 && n + 1 < size) { out[n] = (char)(w[n] < 128 ? w[n] : '?'); n++; }
    } else {
        while (b[n] != 0 && n + 1 < size) { out[n] = (char)b[n]; n++; }
    }
    out[n] = 0;
}

static int read_state(const char *name, char *buf, size_t size)
{
    char path[256];
    FILE *f;
    size_t n;
    snprintf(path, sizeof path, STATE_DIR "%s.txt", name);
    f = fopen(path, "r");
    if (f == NULL) return -1;
    n = fread(buf, 1, size - 1, f);
    buf[n] = 0;
    fclose(f);
    return (int)n;
}

static int write_state(const char *name, const char *mode, const char *text)
{
    char path[256];
    FILE *f;
    snprintf(path, sizeof path, STATE_DIR "%s.txt", name);
    f = fopen(path, mode);
    if (f == NULL) return -1;
    fputs(text, f);
    fclose(f);
    return 0;
}

/* ---- fonts and system parameters ---- */

static int fonts_added;

/* CE has no current directory: a relative path is taken from the root of the file system. */
static void device_path(const void *arg, char *out, size_t size)
{
    char name[512];
    size_t i;
    arg_string(arg, name, sizeof name);
    for (i = 0; name[i]; i++) if (name[i] == '\\') name[i] = '/';
    snprintf(out, size, "%s%s", name[0] == '/' ? "" : "/", name);
}

int AddFontResource(const void *file)
{
    char path[520];
    device_path(file, path, sizeof path);
    if (access(path, R_OK) != 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    pthread_mutex_lock(&lock); fonts_added++; pthread_mutex_unlock(&lock);
    set_error(ERROR_SUCCESS);
    return 1;
}

int RemoveFontResource(const void *file)
{
    char path[520];
    int ok;
    device_path(file, path, sizeof path);
    pthread_mutex_lock(&lock);
    ok = fonts_added > 0 && access(path, R_OK) == 0;
    if (ok) fonts_added--;
    pthread_mutex_unlock(&lock);
    set_error(ok ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND);
    return ok;
}

#define SPI_SETFONTSMOOTHING 0x004b
#define SPI_SETFONTSMOOTHINGTYPE 0x2003
static DWORD font_smoothing, font_smoothing_type;

BOOL SystemParametersInfo(DWORD action, DWORD param, void *pv, DWORD winini)
{
    (void)pv; (void)winini;
    if (action == SPI_SETFONTSMOOTHING) font_smoothing = param;
    else if (action == SPI_SETFONTSMOOTHINGTYPE) font_smoothing_type = param;
    else { set_error(ERROR_INVALID_PARAMETER); return 0; }
    set_error(ERROR_SUCCESS);
    return 1;
}

/* ---- windows, input, keyboard hooks ---- */

/* The program's windows are X11 windows under Mono; there are no CE windows to find. */
HANDLE FindWindow(const void *cls, const void *title) { (void)cls; (void)title; return NULL; }

BOOL SetForegroundWindow(HANDLE h) { return h != NULL; }

int SendMessage(HANDLE h, int msg, BOOL wparam, int lparam)
{
    (void)h; (void)msg; (void)wparam; (void)lparam;
    return 0;
}

void mouse_event(DWORD flags, DWORD dx, DWORD dy, DWORD buttons, DWORD extra)
{
    (void)flags; (void)dx; (void)dy; (void)buttons; (void)extra;
}

void keybd_event(uint8_t vk, uint8_t scan, DWORD flags, int32_t extra)
{
    (void)vk; (void)scan; (void)flags; (void)extra;
}

#define MAX_HOOKS 8
static void *hooks[MAX_HOOKS];

HANDLE SetWindowsHookEx(int id, void *proc, HANDLE module, DWORD thread)
{
    int i;
    (void)id; (void)module; (void)thread;
    if (proc == NULL) { set_error(ERROR_INVALID_PARAMETER); return NULL; }
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HOOKS && hooks[i] != NULL; i++) ;
    if (i < MAX_HOOKS) hooks[i] = proc;
    pthread_mutex_unlock(&lock);
    if (i == MAX_HOOKS) { set_error(ERROR_NOT_SUPPORTED); return NULL; }
    return (HANDLE)(intptr_t)(0x4000 + i);
}

BOOL UnhookWindowsHookEx(HANDLE h)
{
    intptr_t i = (intptr_t)h - 0x4000;
    int ok;
    pthread_mutex_lock(&lock);
    ok = i >= 0 && i < MAX_HOOKS && hooks[i] != NULL;
    if (ok) hooks[i] = NULL;
    pthread_mutex_unlock(&lock);
    return ok;
}

int CallNextHookEx(HANDLE h, int code, int wparam, void *lparam)
{
    (void)h; (void)code; (void)wparam; (void)lparam;
    return 0;
}

/* The libraries this stand-in answers for count as loaded; anything else is not on the device. */
HANDLE LoadLibrary(const void *file)
{
    char name[256];
    arg_string(file, name, sizeof name);
    if (strcasecmp(name, "coredll.dll") == 0 || strcasecmp(name, "coredll") == 0) return (HANDLE)0x5001;
    if (strcasecmp(name, "btdrt.dll") == 0) return (HANDLE)0x5002;
    set_error(ERROR_MOD_NOT_FOUND);
    return NULL;
}

static unsigned long keyboard_layout;

/* Returns the layout handle (the layout id read from the hex string) and makes it current. */
int64_t LoadKeyboardLayout(const void *klid, DWORD flags)
{
    char text[32], *end;
    unsigned long id;
    (void)flags;
    arg_string(klid, text, sizeof text);
    id = strtoul(text, &end, 16);
    if (text[0] == 0 || *end != 0 || id == 0) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    keyboard_layout = id;
    set_error(ERROR_SUCCESS);
    return (int64_t)id;
}

/* ---- display backlight ---- */

#define CONTRASTCOMMAND 0x1805

HANDLE GetDC(HANDLE hwnd) { (void)hwnd; set_error(ERROR_SUCCESS); return (HANDLE)0x6001; }

int ExtEscape(HANDLE hdc, int escape, int cbin, const uint8_t *in, int cbout, void *out)
{
    char text[32];
    (void)cbout; (void)out;
    if (hdc == NULL || escape != CONTRASTCOMMAND || in == NULL || cbin < 6) { set_error(ERROR_NOT_SUPPORTED); return 0; }
    if (in[0] == 1) {                              /* ContrastSet: value in bytes 4..5 */
        snprintf(text, sizeof text, "%d\n", in[4] | in[5] << 8);
        if (write_state("backlight", "w", text) != 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
        set_error(ERROR_SUCCESS);
        return 1;
    }
    if (in[0] == 0) {                              /* ContrastGet */
        if (read_state("backlight", text, sizeof text) < 0) return 0;
        set_error(ERROR_SUCCESS);
        return atoi(text);
    }
    set_error(ERROR_NOT_SUPPORTED);
    return 0;
}

/* ---- memory ---- */

typedef struct {
    DWORD dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile,
          dwTotalVirtual, dwAvailVirtual;
} MEMORYSTATUS;

static DWORD clamp32(unsigned long long v) { return v > 0x7fffffffULL ? 0x7fffffff : (DWORD)v; }

void GlobalMemoryStatus(MEMORYSTATUS *m)
{
    struct sysinfo si;
    unsigned long long total, avail;
    if (m == NULL || sysinfo(&si) != 0) return;
    total = (unsigned long long)si.totalram * si.mem_unit;
    avail = (unsigned long long)(si.freeram + si.bufferram) * si.mem_unit;
    m->dwMemoryLoad = total ? (DWORD)(100 - avail * 100 / total) : 0;
    m->dwTotalPhys = clamp32(total);
    m->dwAvailPhys = clamp32(avail);
    m->dwTotalPageFile = clamp32((unsigned long long)si.totalswap * si.mem_unit);
    m->dwAvailPageFile = clamp32((unsigned long long)si.freeswap * si.mem_unit);
    m->dwTotalVirtual = 0x7fffffff;
    m->dwAvailVirtual = clamp32(0x7fffffffULL > total - avail ? 0x7fffffffULL - (total - avail) : 0);
}

/* ---- clock and time zone ---- */

typedef struct { WORD wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

typedef struct {
    int32_t Bias;
    uint16_t StandardName[32];
    SYSTEMTIME StandardDate;
    int32_t StandardBias;
    uint16_t DaylightName[32];
    SYSTEMTIME DaylightDate;
    int32_t DaylightBias;
} TIME_ZONE_INFORMATION;

/* The device clock is this machine's clock plus the offset last set (kept in the device's clock.txt). */
static long long clock_offset(void)
{
    char text[32];
    return read_state("clock", text, sizeof text) > 0 ? atoll(text) : 0;
}

static void device_now(struct timeval *tv)
{
    gettimeofday(tv, NULL);
    tv->tv_sec += (time_t)clock_offset();
}

static void to_systemtime(const struct tm *t, long usec, SYSTEMTIME *st)
{
    st->wYear = (WORD)(t->tm_year + 1900); st->wMonth = (WORD)(t->tm_mon + 1);
    st->wDayOfWeek = (WORD)t->tm_wday; st->wDay = (WORD)t->tm_mday;
    st->wHour = (WORD)t->tm_hour; st->wMinute = (WORD)t->tm_min; st->wSecond = (WORD)t->tm_sec;
    st->wMilliseconds = (WORD)(usec / 1000);
}

static int from_systemtime(const SYSTEMTIME *st, struct tm *t)
{
    if (st->wMonth < 1 || st->wMonth > 12 || st->wDay < 1 || st->wDay > 31 || st->wHour > 23
        || st->wMinute > 59 || st->wSecond > 59 || st->wYear < 1970) return 0;
    memset(t, 0, sizeof *t);
    t->tm_year = st->wYear - 1900; t->tm_mon = st->wMonth - 1; t->tm_mday = st->wDay;
    t->tm_hour = st->wHour; t->tm_min = st->wMinute; t->tm_sec = st->wSecond;
    t->tm_isdst = -1;
    return 1;
}

void GetSystemTime(SYSTEMTIME *st)
{
    struct timeval tv; struct tm t;
    if (st == NULL) return;
    device_now(&tv);
    gmtime_r(&tv.tv_sec, &t);
    to_systemtime(&t, tv.tv_usec, st);
}

void GetLocalTime(SYSTEMTIME *st)
{
    struct timeval tv; struct tm t;
    if (st == NULL) return;
    device_now(&tv);
    localtime_r(&tv.tv_sec, &t);
    to_systemtime(&t, tv.tv_usec, st);
}

static DWORD set_clock(time_t wanted)
{
    char text[32];
    snprintf(text, sizeof text, "%lld\n", (long long)wanted - (long long)time(NULL));
    if (write_state("clock", "w", text) != 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    set_error(ERROR_SUCCESS);
    return 1;
}

DWORD SetSystemTime(const SYSTEMTIME *st)
{
    struct tm t;
    if (st == NULL || !from_systemtime(st, &t)) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    return set_clock(timegm(&t));
}

DWORD SetLocalTime(const SYSTEMTIME *st)
{
    struct tm t;
    if (st == NULL || !from_systemtime(st, &t)) { set_error(ERROR_INVALID_PARAMETER); return 0; }
    return set_clock(mktime(&t));
}

static TIME_ZONE_INFORMATION zone;
static int zone_set;

int GetTimeZoneInformation(TIME_ZONE_INFORMATION *tz)
{
    time_t now = time(NULL);
    struct tm t;
    int i;
    if (tz == NULL) return -1;
    pthread_mutex_lock(&lock);
    if (zone_set) { *tz = zone; pthread_mutex_unlock(&lock); return 0; }
    pthread_mutex_unlock(&lock);
    localtime_r(&now, &t);
    memset(tz, 0, sizeof *tz);
    tz->Bias = (int32_t)(-t.tm_gmtoff / 60) + (t.tm_isdst > 0 ? 60 : 0);
    tz->DaylightBias = -60;
    for (i = 0; i < 31 && tzname[0][i]; i++) tz->StandardName[i] = (uint16_t)tzname[0][i];
    for (i = 0; i < 31 && tzname[1][i]; i++) tz->DaylightName[i] = (uint16_t)tzname[1][i];
    return t.tm_isdst > 0 ? 2 : 1;
}

BOOL SetTimeZoneInformation(const TIME_ZONE_INFORMATION *tz)
{
    if (tz == NULL) return 0;
    pthread_mutex_lock(&lock);
    zone = *tz; zone_set = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* ---- power ---- */

DWORD SetSystemPowerState(const void *state, DWORD flags, DWORD options)
{
    char name[64], line[160];
    struct timeval tv;
    arg_string(state, name, sizeof name);
    device_now(&tv);
    snprintf(line, sizeof line, "%lld state=%s flags=0x%x options=0x%x\n", (long long)tv.tv_sec, name, flags, options);
    write_state("power", "a", line);
    set_error(ERROR_SUCCESS);
    return ERROR_SUCCESS;
}

/* ---- the digital-IO stream devices "DIOn:" ---- */

#define MAX_FILES 16
#define HANDLE_BASE 0x100
static struct { int used; char dev[8]; long pos; } files[MAX_FILES];

static int file_index(HANDLE h)
{
    intptr_t i = (intptr_t)h - HANDLE_BASE;
    return i >= 0 && i < MAX_FILES && files[i].used ? (int)i : -1;
}

HANDLE CreateFile(const void *name, DWORD access_, DWORD share, void *sa, DWORD disposition, DWORD flags, HANDLE tmpl)
{
    char dev[64], text[16];
    size_t len;
    int i;
    (void)access_; (void)share; (void)sa; (void)disposition; (void)flags; (void)tmpl;
    arg_string(name, dev, sizeof dev);
    len = strlen(dev);
    /* Only the stream devices the device has (a state file DIOn.txt of the stand-in) can be opened. */
    if (len < 5 || len > 6 || strncmp(dev, "DIO", 3) != 0 || dev[len - 1] != ':') { set_error(ERROR_FILE_NOT_FOUND); return INVALID_HANDLE_VALUE; }
    dev[len - 1] = 0;
    if (read_state(dev, text, sizeof text) < 0) { set_error(ERROR_FILE_NOT_FOUND); return INVALID_HANDLE_VALUE; }
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_FILES && files[i].used; i++) ;
    if (i < MAX_FILES) { files[i].used = 1; strcpy(files[i].dev, dev); files[i].pos = 0; }
    pthread_mutex_unlock(&lock);
    if (i == MAX_FILES) { set_error(ERROR_NOT_SUPPORTED); return INVALID_HANDLE_VALUE; }
    set_error(ERROR_SUCCESS);
    return (HANDLE)(intptr_t)(HANDLE_BASE + i);
}

/* Selects the line the driver is addressed with; the lines byte is read and written whole. */
DWORD SetFilePointer(HANDLE h, int32_t distance, int32_t *high, DWORD method)
{
    int i = file_index(h);
    (void)high;
    if (i < 0) { set_error(ERROR_INVALID_HANDLE); return 0xFFFFFFFF; }
    if (method == 0) files[i].pos = distance;
    else if (method == 1) files[i].pos += distance;
    else { set_error(ERROR_INVALID_PARAMETER); return 0xFFFFFFFF; }
    set_error(ERROR_SUCCESS);
    return (DWORD)files[i].pos;
}

BOOL ReadFile(HANDLE h, int8_t *buffer, DWORD count, DWORD *read, void *overlapped)
{
    char text[16];
    unsigned long lines;
    DWORD n;
    int i = file_index(h);
    (void)overlapped;
    if (read) *read = 0;
    if (i < 0 || buffer == NULL) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (read_state(files[i].dev, text, sizeof text) < 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    lines = strtoul(text, NULL, 16);
    for (n = 0; n < count; n++) buffer[n] = (int8_t)(lines & 0xFF);
    if (read) *read = count;
    set_error(ERROR_SUCCESS);
    return 1;
}

BOOL WriteFile(HANDLE h, const int8_t *buffer, DWORD count, DWORD *written, void *overlapped)
{
    char text[16];
    int i = file_index(h);
    (void)overlapped;
    if (written) *written = 0;
    if (i < 0 || buffer == NULL) { set_error(ERROR_INVALID_HANDLE); return 0; }
    if (count == 0) { set_error(ERROR_SUCCESS); return 1; }
    snprintf(text, sizeof text, "%02X\n", (unsigned char)buffer[count - 1]);
    if (write_state(files[i].dev, "w", text) != 0) { set_error(ERROR_FILE_NOT_FOUND); return 0; }
    if (written) *written = count;
    set_error(ERROR_SUCCESS);
    return 1;
}

BOOL CloseHandle(HANDLE h)
{
    int i;
    pthread_mutex_lock(&lock);
    i = file_index(h);
    if (i >= 0) files[i].used = 0;
    pthread_mutex_unlock(&lock);
    set_error(i >= 0 ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return i >= 0;
}

/* ---- device notifications (SD card, USB stick) ----
 * The storage media of the stand-in device are the folders the program reads them under: the SD
 * card is /SDCard, the USB stick /Hard Disk (a test inserts a medium by making the folder, e.g. a
 * link to a folder of the stand-in device, and removes it by taking it away). A queue asked for
 * device notifications reports each medium present at the request as attached, then every change:
 * a DEVDETAIL message (device class GUID, reserved, fAttached at byte 20, name length at 24, UTF-16
 * name at 28) named "SDCard" for the card and "DSK1:" for the stick, as the CE storage drivers do. */

#define MAX_QUEUES 256
#define QUEUE_BASE 0x7000
#define NOTIFY_OFFSET 0x800
#define WAIT_OBJECT_0 0
#define WAIT_FAILED 0xFFFFFFFF
static const struct { const char *folder, *name; } media[] = { { "/SDCard", "SDCard" }, { "/Hard Disk", "DSK1:" } };
#define MEDIA (int)(sizeof media / sizeof media[0])
static struct { int used, requested; int known[MEDIA]; } queues[MAX_QUEUES];

static int queue_index(HANDLE h)
{
    intptr_t i = (intptr_t)h - QUEUE_BASE;
    return i >= 0 && i < MAX_QUEUES && queues[i].used ? (int)i : -1;
}

static int medium_present(int m)
{
    return access(media[m].folder, F_OK) == 0;
}

/* The first medium whose presence differs from what the queue reported last, or -1. */
static int pending_change(int q)
{
    int m;
    if (!queues[q].requested) return -1;
    for (m = 0; m < MEDIA; m++) if (medium_present(m) != queues[q].known[m]) return m;
    return -1;
}

HANDLE CreateMsgQueue(const void *name, void *options)
{
    int i;
    (void)name;
    if (options == NULL) { set_error(ERROR_INVALID_PARAMETER); return NULL; }
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_QUEUES && queues[i].used; i++) ;
    if (i < MAX_QUEUES) { memset(&queues[i], 0, sizeof queues[i]); queues[i].used = 1; }
    pthread_mutex_unlock(&lock);
    if (i == MAX_QUEUES) { set_error(ERROR_NOT_SUPPORTED); return NULL; }
    set_error(ERROR_SUCCESS);
    return (HANDLE)(intptr_t)(QUEUE_BASE + i);
}

BOOL CloseMsgQueue(HANDLE h)
{
    int i;
    pthread_mutex_lock(&lock);
    i = queue_index(h);
    if (i >= 0) queues[i].used = 0;
    pthread_mutex_unlock(&lock);
    set_error(i >= 0 ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return i >= 0;
}

/* Every medium then present counts as not yet reported, so the first reads announce it. */
HANDLE RequestDeviceNotifications(const uint8_t *devclass, HANDLE queue, BOOL all)
{
    int i;
    (void)devclass; (void)all;
    pthread_mutex_lock(&lock);
    i = queue_index(queue);
    if (i >= 0) { queues[i].requested = 1; memset(queues[i].known, 0, sizeof queues[i].known); }
    pthread_mutex_unlock(&lock);
    if (i < 0) { set_error(ERROR_INVALID_HANDLE); return NULL; }
    set_error(ERROR_SUCCESS);
    return (HANDLE)((intptr_t)queue + NOTIFY_OFFSET);
}

BOOL StopDeviceNotifications(HANDLE h)
{
    int i;
    pthread_mutex_lock(&lock);
    i = queue_index((HANDLE)((intptr_t)h - NOTIFY_OFFSET));
    if (i >= 0) queues[i].requested = 0;
    pthread_mutex_unlock(&lock);
    set_error(i >= 0 ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return i >= 0;
}

static void wait_ms(int32_t ms)
{
    struct timespec ts;
    ts.tv_sec = ms / 1000; ts.tv_nsec = (long)(ms % 1000) * 1000000L;
    while (nanosleep(&ts, &ts) != 0 && errno == EINTR) ;
}

/* A queue is signalled while a change is waiting in it; the folders are looked at every 50 ms. */
DWORD WaitForSingleObject(HANDLE h, int32_t ms)
{
    int32_t waited = 0;
    for (;;) {
        int q, change;
        pthread_mutex_lock(&lock);
        q = queue_index(h);
        change = q >= 0 ? pending_change(q) : -1;
        pthread_mutex_unlock(&lock);
        if (q < 0) { set_error(ERROR_INVALID_HANDLE); return WAIT_FAILED; }
        if (change >= 0) { set_error(ERROR_SUCCESS); return WAIT_OBJECT_0; }
        if (ms >= 0 && waited >= ms) { set_error(ERROR_SUCCESS); return WAIT_TIMEOUT; }
        wait_ms(50);
        waited += 50;
    }
}

BOOL ReadMsgQueue(HANDLE h, void *buffer, DWORD size, DWORD *read, int32_t ms, DWORD *flags)
{
    uint8_t *b = buffer;
    int q, m;
    size_t n, len;
    if (read) *read = 0;
    if (flags) *flags = 0;
    if (WaitForSingleObject(h, ms) != WAIT_OBJECT_0) {
        set_error(queue_index(h) < 0 ? ERROR_INVALID_HANDLE : ERROR_TIMEOUT);
        return 0;
    }
    pthread_mutex_lock(&lock);
    q = queue_index(h);
    m = q >= 0 ? pending_change(q) : -1;
    len = m >= 0 ? strlen(media[m].name) : 0;
    if (m < 0 || buffer == NULL || size < 28 + 2 * (len + 1)) {
        pthread_mutex_unlock(&lock);
        set_error(m < 0 ? ERROR_TIMEOUT : ERROR_INVALID_PARAMETER);
        return 0;
    }
    queues[q].known[m] = !queues[q].known[m];
    memset(b, 0, 28 + 2 * (len + 1));
    b[20] = (uint8_t)queues[q].known[m];
    b[24] = (uint8_t)(2 * (len + 1));
    for (n = 0; n < len; n++) b[28 + 2 * n] = (uint8_t)media[m].name[n];
    pthread_mutex_unlock(&lock);
    if (read) *read = (DWORD)(28 + 2 * (len + 1));
    set_error(ERROR_SUCCESS);
    return 1;
}

/* ---- Bluetooth virtual COM ports ---- */

typedef struct {
    int32_t channel, flocal;
    int64_t device;
    int32_t imtu, iminmtu, imaxmtu, isendquota, irecvquota;
    uint8_t uuidService[16];
    int32_t uiportflags;
} PORTEMUPortParams;

/* The TCP port on 127.0.0.1 that plays the device's serial service, from the Bluetooth stand-in's
   device list bluetooth.txt ("address;name;class;port;..."); 0 when it has none. */
static int device_port(unsigned long long device)
{
    char text[4096], *p, *save;
    unsigned long long address;
    int port;
    if (read_state("bluetooth", text, sizeof text) < 0) return 0;
    for (p = strtok_r(text, "\n", &save); p != NULL; p = strtok_r(NULL, "\n", &save))
        if (sscanf(p, " %llx ;%*[^;];%*[^;];%d", &address, &port) == 2 && address == device) return port;
    return 0;
}

/* The link of a registered port to its device: socat connects to the device's TCP port and makes a
   pseudo-terminal named like the port (e.g. COM7) in the current folder, where Mono opens it. It
   ends, and the name goes, when the port is deregistered or the device ends the connection. */
static pid_t link_port(const char *name, int tcp)
{
    extern char **environ;
    char device[48], pty[64];
    char *argv[] = { "socat", device, pty, NULL };
    posix_spawn_file_actions_t actions;
    pid_t pid;
    int i;
    snprintf(device, sizeof device, "tcp:127.0.0.1:%d", tcp);
    snprintf(pty, sizeof pty, "pty,raw,echo=0,link=%s", name);
    posix_spawn_file_actions_init(&actions);
    for (i = 0; i < 3; i++) posix_spawn_file_actions_addopen(&actions, i, "/dev/null", O_RDWR, 0);
    posix_spawn_file_actions_addclosefrom_np(&actions, 3);
    if (posix_spawnp(&pid, "socat", &actions, NULL, argv, environ) != 0) pid = 0;
    posix_spawn_file_actions_destroy(&actions);
    for (i = 0; pid > 0 && i < 40 && access(name, F_OK) != 0 && waitpid(pid, NULL, WNOHANG) == 0; i++) usleep(50000);
    return pid;
}

/* Ends the link of a deregistered port, if it still runs (it may be left from an earlier program). */
static void unlink_port(pid_t pid)
{
    char path[32], comm[16] = "";
    FILE *f;
    snprintf(path, sizeof path, "/proc/%d/comm", (int)pid);
    f = fopen(path, "r");
    if (f == NULL) return;
    if (fgets(comm, sizeof comm, f) == NULL) comm[0] = 0;
    fclose(f);
    if (strcmp(comm, "socat\n") == 0 && kill(pid, SIGTERM) == 0) waitpid(pid, NULL, 0);
}

/* A registration lasts until it is deregistered, also across program restarts (as on the device),
   so it is kept in the device's btports.txt: "<handle> <port> <address> <pid>" per line. A handle is
   not given twice, so a stale handle a program kept never meets another registration. A device with
   a TCP port in bluetooth.txt is linked to the port's name (link_port). */
HANDLE RegisterBluetoothCOMPort(const void *type, int32_t index, const PORTEMUPortParams *pep)
{
    char prefix[16], name[20], port[24], text[4096], line[96], *p;
    long handle, max = 0x9000;
    unsigned long long device;
    int tcp;
    pid_t pid = 0;
    if (pep == NULL || index < 0 || index > 9) { set_error(ERROR_INVALID_PARAMETER); return NULL; }
    arg_string(type, prefix, sizeof prefix);
    snprintf(name, sizeof name, "%s%d", prefix, index);
    snprintf(port, sizeof port, "%s:", name);
    device = (unsigned long long)pep->device & 0xFFFFFFFFFFFFULL;
    pthread_mutex_lock(&lock);
    if (read_state("btports", text, sizeof text) < 0) text[0] = 0;
    for (p = strtok(text, "\n"); p != NULL; p = strtok(NULL, "\n")) {
        char other[24];
        if (sscanf(p, "%ld %23s", &handle, other) != 2) continue;
        if (strcmp(other, port) == 0) { pthread_mutex_unlock(&lock); set_error(ERROR_ALREADY_EXISTS); return NULL; }
        if (handle > max) max = handle;
    }
    if (read_state("bthandle", line, sizeof line) > 0 && atol(line) > max) max = atol(line);
    tcp = device_port(device);
    if (tcp > 0) pid = link_port(name, tcp);
    snprintf(line, sizeof line, "%ld %s %012llX %d\n", max + 1, port, device, (int)pid);
    if (write_state("btports", "a", line) != 0) { pthread_mutex_unlock(&lock); set_error(ERROR_FILE_NOT_FOUND); return NULL; }
    snprintf(line, sizeof line, "%ld\n", max + 1);
    write_state("bthandle", "w", line);
    pthread_mutex_unlock(&lock);
    set_error(ERROR_SUCCESS);
    return (HANDLE)(intptr_t)(max + 1);
}

HANDLE DeregisterBluetoothCOMPort(HANDLE h)
{
    char text[4096], rest[4096], *p;
    long handle;
    int found = 0, pid = 0;
    pthread_mutex_lock(&lock);
    if (read_state("btports", text, sizeof text) < 0) text[0] = 0;
    rest[0] = 0;
    for (p = strtok(text, "\n"); p != NULL; p = strtok(NULL, "\n")) {
        if (sscanf(p, "%ld", &handle) == 1 && handle == (long)(intptr_t)h) {
            found = 1;
            if (sscanf(p, "%*s %*s %*s %d", &pid) == 1 && pid > 0) unlink_port(pid);
            continue;
        }
        strncat(rest, p, sizeof rest - strlen(rest) - 2);
        strcat(rest, "\n");
    }
    if (found) write_state("btports", "w", rest);
    pthread_mutex_unlock(&lock);
    set_error(found ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return (HANDLE)(intptr_t)found;
}

/* ---- btdrt.dll ---- */

int BthTerminateIdleConnections(void) { set_error(ERROR_SUCCESS); return ERROR_SUCCESS; }

/* ---- WLANMACDLL1.dll: the MAC address of the WLAN adapter, one byte per int ---- */

int getAdaptMAC(int32_t *mac)
{
    DIR *d;
    struct dirent *e;
    char path[300], text[64];
    unsigned int b[6];
    int i, found = 0;
    if (mac == NULL) return -1;
    for (i = 0; i < 6; i++) mac[i] = 0;
    d = opendir("/sys/class/net");
    if (d == NULL) return -1;
    while (!found && (e = readdir(d)) != NULL) {
        FILE *f;
        if (e->d_name[0] == '.') continue;
        snprintf(path, sizeof path, "/sys/class/net/%s/wireless", e->d_name);
        if (access(path, F_OK) != 0) continue;
        snprintf(path, sizeof path, "/sys/class/net/%s/address", e->d_name);
        f = fopen(path, "r");
        if (f == NULL) continue;
        if (fgets(text, sizeof text, f) && sscanf(text, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6) {
            for (i = 0; i < 6; i++) mac[i] = (int32_t)b[i];
            found = 1;
        }
        fclose(f);
    }
    closedir(d);
    return found ? 0 : -1;
}
