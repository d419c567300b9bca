/*
 * Stand-in for the Windows USB printing API (setupapi and kernel32) with one simulated receipt
 * printer, for running the USB code under Mono on Linux. USB.dll.config maps kernel32.dll and
 * setupapi.dll to this library. It exports only the entry points that USB.Win32API and
 * USB.USBDevice call.
 *
 * Environment:
 *   PRINTER_STANDIN=absent  no printer is present
 *   PRINTER_OUT             file that every written byte is appended to
 *   PRINTER_DPI=300         the DPI query answers 300 dpi (else 203)
 *   PRINTER_SN              the 15-character serial number
 *   PRINTER_REPLY           hex bytes sent back after any write that has no reply of its own
 *
 * Build: gcc -shared -fPIC -o libusbprint.so usbprint.c -lpthread
 */
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

typedef int BOOL;
typedef uint16_t WCHAR;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE ((void *)(intptr_t)-1)

static const char *DEVICE_PATH = "\\\\?\\usb#vid_2e3c&pid_5750#standin#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";
static const unsigned char GUID_USBPRINT[16] = {
    0xad, 0x8f, 0xd7, 0x28, 0x12, 0x5a, 0xd1, 0x11, 0xae, 0x5b, 0x00, 0x00, 0xf8, 0x03, 0xa8, 0xc2 };

enum { KIND_DEVINFO = 1, KIND_DEVICE, KIND_EVENT };

typedef struct { int kind; int count; volatile int cancelled; volatile int closed; } Handle;

typedef struct { int cbSize; unsigned char guid[16]; int flags; void *reserved; } SP_DEVICE_INTERFACE_DATA;

typedef struct { uintptr_t internal; uintptr_t internalHigh; uint32_t offset; uint32_t offsetHigh; void *event; } OVERLAPPED;

/* the printer */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t replied = PTHREAD_COND_INITIALIZER;
static unsigned char pending[8192];
static size_t pendingLength = 0;
static int commandType = 1;
static unsigned char btName[256];
static int btNameLength = 0;

static Handle *new_handle(int kind, int count)
{
    Handle *h = calloc(1, sizeof(Handle));
    h->kind = kind;
    h->count = count;
    return h;
}

static void complete(OVERLAPPED *ov, int ok, int count)
{
    if (ov != NULL)
    {
        ov->internal = ok ? 0 : 995;
        ov->internalHigh = (uintptr_t)count;
    }
}

static int printer_present(void)
{
    const char *s = getenv("PRINTER_STANDIN");
    return s == NULL || strcmp(s, "absent") != 0;
}

static void reply(const unsigned char *data, size_t length)
{
    if (length > sizeof(pending) - pendingLength)
    {
        length = sizeof(pending) - pendingLength;
    }
    memcpy(pending + pendingLength, data, length);
    pendingLength += length;
    pthread_cond_broadcast(&replied);
}

static int hex_digit(char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

static void reply_hex(const char *hex)
{
    unsigned char bytes[4096];
    size_t n = 0;
    int high = -1;
    for (; *hex != '\0' && n < sizeof(bytes); hex++)
    {
        int d = hex_digit(*hex);
        if (d < 0) continue;
        if (high < 0) { high = d; }
        else { bytes[n++] = (unsigned char)(high << 4 | d); high = -1; }
    }
    reply(bytes, n);
}

static int is(const unsigned char *data, int length, const unsigned char *command, int commandLength)
{
    return length == commandLength && memcmp(data, command, commandLength) == 0;
}

/* called with the lock held */
static void handle_command(const unsigned char *data, int length)
{
    static const unsigned char SELECT_TYPE[] = { 0x1F, 0x1B, 0x1F, 0xFF };
    static const unsigned char LABEL_MODE[] = { 0x1F, 0x1B, 0x1F, 0xFC };
    static const unsigned char RECEIPT_MODE[] = { 0x1F, 0x1B, 0x1F, 0xFE };
    static const unsigned char SET_NAME[] = { 0x1F, 0x1B, 0x1F, 0x1C };
    static const unsigned char SELECT_NAME[] = { 0x1F, 0x1B, 0x1F, 0x1D };
    static const unsigned char SELECT_DPI[] = { 0x1F, 0x1B, 0x1F, 0x20 };
    static const unsigned char TEST_CONNECT[] = { 0x1F, 0x1B, 0x1F, 0x21 };
    static const unsigned char SELECT_SN[] = { 0x1F, 0x11, 0x09 };
    unsigned char out[300];

    if (is(data, length, SELECT_TYPE, 4))
    {
        memcpy(out, SELECT_TYPE, 4);
        out[4] = (unsigned char)commandType;
        reply(out, 5);
    }
    else if (is(data, length, LABEL_MODE, 4))
    {
        commandType = 0;
    }
    else if (is(data, length, RECEIPT_MODE, 4))
    {
        commandType = 1;
    }
    else if (length >= 5 && memcmp(data, SET_NAME, 4) == 0 && length == 5 + data[4])
    {
        btNameLength = data[4];
        memcpy(btName, data + 5, btNameLength);
    }
    else if (is(data, length, SELECT_NAME, 4))
    {
        memcpy(out, SELECT_NAME, 4);
        out[4] = (unsigned char)btNameLength;
        memcpy(out + 5, btName, btNameLength);
        reply(out, 5 + btNameLength);
    }
    else if (is(data, length, SELECT_DPI, 4))
    {
        const char *dpi = getenv("PRINTER_DPI");
        memcpy(out, SELECT_DPI, 4);
        out[4] = dpi != NULL && strcmp(dpi, "300") == 0 ? 0x01 : 0x00;
        reply(out, 5);
    }
    else if (is(data, length, TEST_CONNECT, 4))
    {
        memcpy(out, TEST_CONNECT, 4);
        out[4] = 0xFF;
        reply(out, 5);
    }
    else if (is(data, length, SELECT_SN, 3))
    {
        const char *sn = getenv("PRINTER_SN");
        size_t n = sn == NULL ? 0 : strlen(sn);
        if (n > sizeof(out) - 2) n = sizeof(out) - 2;
        out[0] = 0x1A;
        out[1] = 0x08;
        if (n > 0) memcpy(out + 2, sn, n);
        reply(out, 2 + n);
    }
    else if (getenv("PRINTER_REPLY") != NULL)
    {
        reply_hex(getenv("PRINTER_REPLY"));
    }
}

void *SetupDiGetClassDevsW(const unsigned char *guid, const WCHAR *enumerator, void *hwnd, int flags)
{
    (void)enumerator; (void)hwnd; (void)flags;
    int same = guid != NULL && memcmp(guid, GUID_USBPRINT, 16) == 0;
    return new_handle(KIND_DEVINFO, same && printer_present() ? 1 : 0);
}

BOOL SetupDiEnumDeviceInterfaces(Handle *set, void *devInfo, const unsigned char *guid, int index, SP_DEVICE_INTERFACE_DATA *data)
{
    (void)devInfo;
    if (set == NULL || set->kind != KIND_DEVINFO || index < 0 || index >= set->count)
    {
        errno = 259; /* ERROR_NO_MORE_ITEMS */
        return FALSE;
    }
    memcpy(data->guid, guid, 16);
    data->flags = 1;
    return TRUE;
}

BOOL SetupDiGetDeviceInterfaceDetailW(Handle *set, SP_DEVICE_INTERFACE_DATA *data, unsigned char *detail, int size, int *required, void *devInfo)
{
    (void)data; (void)devInfo;
    int length = (int)strlen(DEVICE_PATH);
    int need = 4 + (length + 1) * (int)sizeof(WCHAR);
    if (required != NULL) *required = need;
    if (set == NULL || set->kind != KIND_DEVINFO || detail == NULL || size < need)
    {
        errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
        return FALSE;
    }
    int cbSize;
    memcpy(&cbSize, detail, 4);
    if (cbSize != (sizeof(void *) == 8 ? 8 : 6))
    {
        errno = 1784; /* ERROR_INVALID_USER_BUFFER */
        return FALSE;
    }
    WCHAR *path = (WCHAR *)(detail + 4);
    for (int i = 0; i <= length; i++)
    {
        path[i] = (WCHAR)(unsigned char)DEVICE_PATH[i];
    }
    return TRUE;
}

BOOL SetupDiDestroyDeviceInfoList(Handle *set)
{
    if (set == NULL || set->kind != KIND_DEVINFO) return FALSE;
    free(set);
    return TRUE;
}

void *CreateFileW(const WCHAR *name, uint32_t access, uint32_t share, void *security, uint32_t creation, uint32_t flags, void *templateFile)
{
    (void)access; (void)share; (void)security; (void)creation; (void)flags; (void)templateFile;
    size_t length = strlen(DEVICE_PATH);
    size_t i = 0;
    for (; name != NULL && name[i] != 0 && i < length; i++)
    {
        if (name[i] > 0x7F || tolower((unsigned char)name[i]) != tolower((unsigned char)DEVICE_PATH[i])) break;
    }
    if (name == NULL || i != length || name[i] != 0 || !printer_present())
    {
        errno = 2; /* ERROR_FILE_NOT_FOUND */
        return INVALID_HANDLE;
    }
    pthread_mutex_lock(&lock);
    pendingLength = 0;
    pthread_mutex_unlock(&lock);
    return new_handle(KIND_DEVICE, 0);
}

BOOL WriteFile(Handle *h, const unsigned char *buffer, int count, int *written, OVERLAPPED *ov)
{
    if (h == NULL || h == INVALID_HANDLE || h->kind != KIND_DEVICE || h->closed)
    {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return FALSE;
    }
    const char *outPath = getenv("PRINTER_OUT");
    if (outPath != NULL && count > 0)
    {
        FILE *f = fopen(outPath, "ab");
        if (f != NULL)
        {
            fwrite(buffer, 1, (size_t)count, f);
            fclose(f);
        }
    }
    pthread_mutex_lock(&lock);
    handle_command(buffer, count);
    pthread_mutex_unlock(&lock);
    if (written != NULL) *written = count;
    complete(ov, 1, count);
    return TRUE;
}

BOOL ReadFile(Handle *h, unsigned char *buffer, int count, int *read, OVERLAPPED *ov)
{
    if (h == NULL || h == INVALID_HANDLE || h->kind != KIND_DEVICE)
    {
        errno = 6;
        return FALSE;
    }
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_nsec += 100 * 1000000L;
    if (until.tv_nsec >= 1000000000L)
    {
        until.tv_sec++;
        until.tv_nsec -= 1000000000L;
    }
    pthread_mutex_lock(&lock);
    while (pendingLength == 0 && !h->cancelled && !h->closed)
    {
        if (pthread_cond_timedwait(&replied, &lock, &until) != 0) break;
    }
    if (h->cancelled || h->closed)
    {
        pthread_mutex_unlock(&lock);
        complete(ov, 0, 0);
        errno = 995; /* ERROR_OPERATION_ABORTED */
        return FALSE;
    }
    int n = (int)pendingLength < count ? (int)pendingLength : count;
    memcpy(buffer, pending, (size_t)n);
    memmove(pending, pending + n, pendingLength - (size_t)n);
    pendingLength -= (size_t)n;
    pthread_mutex_unlock(&lock);
    if (read != NULL) *read = n;
    complete(ov, 1, n);
    return TRUE;
}

BOOL GetOverlappedResult(Handle *h, OVERLAPPED *ov, int *transferred, BOOL wait)
{
    (void)h; (void)wait;
    if (ov == NULL) return FALSE;
    if (transferred != NULL) *transferred = (int)ov->internalHigh;
    return ov->internal == 0;
}

void *CreateEventW(void *attributes, BOOL manualReset, BOOL initialState, const WCHAR *name)
{
    (void)attributes; (void)manualReset; (void)initialState; (void)name;
    return new_handle(KIND_EVENT, 0);
}

BOOL CancelIoEx(Handle *h, OVERLAPPED *ov)
{
    (void)ov;
    if (h == NULL || h == INVALID_HANDLE || h->kind != KIND_DEVICE) return FALSE;
    pthread_mutex_lock(&lock);
    h->cancelled = 1;
    pthread_cond_broadcast(&replied);
    pthread_mutex_unlock(&lock);
    return TRUE;
}

BOOL CloseHandle(Handle *h)
{
    if (h == NULL || h == INVALID_HANDLE) return FALSE;
    if (h->kind == KIND_DEVICE)
    {
        /* not freed: a reader that has not returned yet may still look at it */
        pthread_mutex_lock(&lock);
        h->closed = 1;
        pthread_cond_broadcast(&replied);
        pthread_mutex_unlock(&lock);
        return TRUE;
    }
    free(h);
    return TRUE;
}
