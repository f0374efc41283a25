/*
 * Stand-in for the USBXpress driver SiUSBXp.dll together with the HotWire USB adapter behind it,
 * the ESC (speed controller) attached to the adapter and a servo. Built as libSiUSBXp.so and
 * placed beside the managed dll, Mono loads it for DllImport("SiUSBXp.dll").
 *
 * Environment, re-read at every entry point (tests may change it in-process with setenv):
 *   HOTWIRE_COUNT    how many adapters are plugged in (default 1, 0 allowed)
 *   HOTWIRE_ESC      bootloader string of the attached ESC, e.g. "80TM123" (unset/empty = no ESC)
 *   HOTWIRE_VERSION  firmware version of the adapter (default 2005; "none" = no firmware). It is
 *                    taken only when its text differs from the text last seen (another adapter
 *                    was plugged in); otherwise the adapter keeps the version it runs, which an
 *                    INSTALL changes.
 * All adapters share one state. The packet protocol is the one described at the head of
 * CommDevice.cs. The installed version lives in the new image's bytes 0x0000-0x0001
 * (big-endian); 0xFFFF there means no firmware.
 *
 * Reset after INSTALL: the answer is queued first, then the generation counter is bumped, so every
 * handle opened so far is dead. A dead handle refuses Write and Flush (0x01), but Read still
 * drains what was queued before the reset; once its queue is empty, Read gives 0x01 as well.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK 0x00
#define NOT_FOUND 0xFF
#define BAD_HANDLE 0x01
#define BAD_PARAM 0x06
#define BAD_LENGTH 0x07
#define MAX_WRITE 4096
#define HANDLE_BASE 0x1000u

typedef struct { uint8_t *p; size_t len, cap; } Buf;

typedef struct {
    int open, device;
    unsigned gen;
    Buf in, out;
} Handle;

static Handle *handles;             /* handle value h lives at handles[h - HANDLE_BASE] */
static size_t nhandles;
static unsigned generation;         /* bumped by every adapter reset */
static int count = 1;               /* adapters plugged in */
static int version = 2005;          /* running firmware version, negative = none */
static char *version_text;          /* HOTWIRE_VERSION text last seen */
static int version_seen;
static uint8_t image[0x10000], key = 7;
static int servo = -1;              /* byte the servo holds, -1 = none */
static uint8_t leds[64];
static int read_timeout = 1000, write_timeout = 1000;

static void buf_add(Buf *b, const uint8_t *data, size_t n)
{
    if (b->len + n > b->cap) {
        size_t cap = b->cap ? b->cap : 256;
        while (cap < b->len + n)
            cap *= 2;
        uint8_t *p = realloc(b->p, cap);
        if (!p)
            abort();
        b->p = p;
        b->cap = cap;
    }
    if (n)
        memcpy(b->p + b->len, data, n);
    b->len += n;
}

static void buf_free(Buf *b)
{
    free(b->p);
    b->p = NULL;
    b->len = b->cap = 0;
}

static void sync_env(void)
{
    const char *s = getenv("HOTWIRE_COUNT");
    count = (s && *s) ? atoi(s) : 1;
    if (count < 0)
        count = 0;

    s = getenv("HOTWIRE_VERSION");
    const char *text = s ? s : "";
    if (!version_seen)
        memset(image, 0xFF, sizeof image);
    if (!version_seen || strcmp(text, version_text) != 0) {
        char *end;
        long v = strtol(text, &end, 10);
        version = !*text ? 2005 : (end == text || v < 0) ? -1 : (int)(v & 0xFFFF);
        free(version_text);
        version_text = malloc(strlen(text) + 1);
        if (!version_text)
            abort();
        strcpy(version_text, text);
        version_seen = 1;
    }
}

static const char *esc_string(void)
{
    const char *s = getenv("HOTWIRE_ESC");
    return s ? s : "";
}

/* The handle behind h if it is open and still alive, else NULL. */
static Handle *find(uint32_t h, int need_alive)
{
    if (h < HANDLE_BASE || h - HANDLE_BASE >= nhandles)
        return NULL;
    Handle *e = &handles[h - HANDLE_BASE];
    if (!e->open || e->device >= count)
        return NULL;
    if (need_alive && e->gen != generation)
        return NULL;
    return e;
}

static void answer(Handle *e, uint8_t cmd, const uint8_t *payload, size_t n)
{
    uint8_t head[3] = { cmd, (uint8_t)(n >> 8), (uint8_t)n };
    buf_add(&e->out, head, 3);
    buf_add(&e->out, payload, n);
}

/* The firmware: handles one request packet, queues its answer on the handle. */
static void handle_packet(Handle *e, uint8_t cmd, const uint8_t *p, size_t n)
{
    uint8_t a[8] = { 0 };
    const char *esc = esc_string();

    switch (cmd) {
    case 0x01:
        a[0] = (uint8_t)(version >> 8);
        a[1] = (uint8_t)version;
        answer(e, cmd, a, version < 0 ? 0 : 2);
        break;
    case 0x02:
        memset(image, 0xFF, sizeof image);
        key = 7;
        answer(e, cmd, NULL, 0);
        break;
    case 0x03:
        if (n >= 3 && p[2] == 0) {
            unsigned addr = ((unsigned)p[0] << 8) | p[1];
            for (size_t i = 3; i < n; i++) {
                image[(addr + i - 3) & 0xFFFF] = p[i] ^ key;
                key = (uint8_t)(key + 0x0D);
            }
        }
        answer(e, cmd, NULL, 0);
        break;
    case 0x04:
        version = (image[0] == 0xFF && image[1] == 0xFF) ? -1 : (image[0] << 8) | image[1];
        answer(e, cmd, NULL, 0);
        generation++;                       /* reset: every handle opened so far dies */
        break;
    case 0x05:
        a[0] = *esc ? 1 : 0;
        answer(e, cmd, a, 1);
        break;
    case 0x06:
        answer(e, cmd, (const uint8_t *)esc, strlen(esc) > 255 ? 255 : strlen(esc));
        break;
    case 0x07:
        if (n > 2)
            memcpy(leds, p + 2, n - 2 > sizeof leds ? sizeof leds : n - 2);
        answer(e, cmd, NULL, 0);
        break;
    case 0x08:
        a[0] = servo < 0 ? 0xFF : (uint8_t)servo;
        answer(e, cmd, a, 1);
        break;
    case 0x09:
        if (n >= 1)
            servo = p[0];
        answer(e, cmd, NULL, 0);
        break;
    case 0x0A:
        a[0] = servo < 0 ? 0xFF : (uint8_t)servo;
        answer(e, cmd, a, 8);
        break;
    default:
        answer(e, 0xEE, NULL, 0);
        break;
    }
}

int SI_GetNumDevices(int *num)
{
    sync_env();
    if (!num)
        return BAD_PARAM;
    *num = count;
    return OK;
}

int SI_GetProductString(int deviceNum, char *out, int options)
{
    sync_env();
    if (deviceNum < 0 || deviceNum >= count)
        return NOT_FOUND;
    if (!out)
        return BAD_PARAM;
    if (options == 1)
        strcpy(out, "HotWire");
    else if (options == 0)
        snprintf(out, 17, "HW%04d", (deviceNum + 1) % 10000);
    else
        return BAD_PARAM;
    return OK;
}

int SI_Open(int deviceNum, uint32_t *handle)
{
    sync_env();
    if (deviceNum < 0 || deviceNum >= count)
        return NOT_FOUND;
    if (!handle)
        return BAD_PARAM;
    Handle *grown = realloc(handles, (nhandles + 1) * sizeof *handles);
    if (!grown)
        abort();
    handles = grown;
    memset(&handles[nhandles], 0, sizeof *handles);
    handles[nhandles].open = 1;
    handles[nhandles].device = deviceNum;
    handles[nhandles].gen = generation;
    *handle = HANDLE_BASE + (uint32_t)nhandles++;
    return OK;
}

int SI_Close(uint32_t handle)
{
    sync_env();
    if (handle < HANDLE_BASE || handle - HANDLE_BASE >= nhandles || !handles[handle - HANDLE_BASE].open)
        return BAD_HANDLE;
    Handle *e = &handles[handle - HANDLE_BASE];
    e->open = 0;
    buf_free(&e->in);
    buf_free(&e->out);
    return OK;
}

int SI_Read(uint32_t handle, uint8_t *buf, int toRead, int *returned, int overlapped)
{
    (void)overlapped;
    sync_env();
    Handle *e = find(handle, 0);
    if (!e || (e->gen != generation && e->out.len == 0))
        return BAD_HANDLE;
    if (!buf || !returned || toRead < 0)
        return BAD_PARAM;
    size_t n = e->out.len < (size_t)toRead ? e->out.len : (size_t)toRead;
    memcpy(buf, e->out.p, n);
    memmove(e->out.p, e->out.p + n, e->out.len - n);
    e->out.len -= n;
    *returned = (int)n;
    return OK;
}

int SI_Write(uint32_t handle, uint8_t *buf, int toWrite, int *written, int overlapped)
{
    (void)overlapped;
    sync_env();
    Handle *e = find(handle, 1);
    if (!e)
        return BAD_HANDLE;
    if (toWrite < 0 || toWrite > MAX_WRITE)
        return BAD_LENGTH;
    if ((!buf && toWrite > 0) || !written)
        return BAD_PARAM;
    buf_add(&e->in, buf, (size_t)toWrite);
    *written = toWrite;

    size_t pos = 0;
    while (e->in.len - pos >= 3) {
        const uint8_t *pk = e->in.p + pos;
        size_t n = ((size_t)pk[1] << 8) | pk[2];
        if (e->in.len - pos < 3 + n)
            break;
        handle_packet(e, pk[0], pk + 3, n);
        pos += 3 + n;
        if (e->gen != generation) {         /* INSTALL reset the adapter: drop the rest */
            pos = e->in.len;
            break;
        }
    }
    memmove(e->in.p, e->in.p + pos, e->in.len - pos);
    e->in.len -= pos;
    return OK;
}

int SI_FlushBuffers(uint32_t handle, uint8_t flushTransmit, uint8_t flushReceive)
{
    sync_env();
    Handle *e = find(handle, 1);
    if (!e)
        return BAD_HANDLE;
    if (flushTransmit)
        e->in.len = 0;
    if (flushReceive)
        e->out.len = 0;
    return OK;
}

int SI_SetTimeouts(int readTimeout, int writeTimeout)
{
    sync_env();
    read_timeout = readTimeout;
    write_timeout = writeTimeout;
    return OK;
}

int SI_GetTimeouts(int *readTimeout, int *writeTimeout)
{
    sync_env();
    if (!readTimeout || !writeTimeout)
        return BAD_PARAM;
    *readTimeout = read_timeout;
    *writeTimeout = write_timeout;
    return OK;
}
