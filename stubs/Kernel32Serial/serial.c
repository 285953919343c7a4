/*
 * Stand-in for the kernel32.dll serial-port calls of 002 EpsonFiscal (CreateFileA on "ComN",
 * SetCommState, SetupComm, ClearCommError, SetCommTimeouts, PurgeComm, WriteFile, ReadFile,
 * CloseHandle); built as libkernel32serial.so and mapped with <dllmap> in EpsonFiscal.exe.config.
 * The port is a plain fiscal printer: each frame written to it (STX, sequence, command, fields
 * separated by FS, ETX, checksum) goes to the journal ($FISCAL_JOURNAL, or fiscal-journal.txt in
 * the working directory) and is answered, on the next read, with ACK and a frame carrying the
 * same sequence and command and the status fields 0000 0000. While fiscal-error.txt lies beside
 * the journal, the port does not open.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static char port_name[32];
static unsigned char reply[64];
static uint32_t reply_length;
static int frames;

static const char *journal(void) { const char *p = getenv("FISCAL_JOURNAL"); return p && *p ? p : "fiscal-journal.txt"; }

static void log_line(const char *text)
{
    FILE *f = fopen(journal(), "a");
    if (!f) return;
    time_t t = time(NULL); char stamp[32]; strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&t));
    fprintf(f, "%s %s %s\r\n", stamp, port_name, text);
    fclose(f);
}

static int failing(void)
{
    char path[1024]; const char *j = journal(), *slash = strrchr(j, '/');
    snprintf(path, sizeof path, "%.*sfiscal-error.txt", slash ? (int)(slash - j + 1) : 0, j);
    FILE *e = fopen(path, "r");
    if (e) fclose(e);
    return e != NULL;
}

uint32_t CreateFileA(const char *name, uint32_t access, uint32_t share, uint32_t security, uint32_t disposition, uint32_t flags, uint32_t template_file)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)template_file;
    snprintf(port_name, sizeof port_name, "%s", name);
    if (failing()) { log_line("CreateFileA -> ERROR port closed"); return 0; }
    log_line("CreateFileA");
    return 4;
}

int SetCommState(uint32_t handle, void *dcb) { (void)dcb; return handle != 0; }
int SetupComm(uint32_t handle, uint32_t in, uint32_t out) { (void)in; (void)out; return handle != 0; }
int ClearCommError(uint32_t handle, uint32_t *errors, uint32_t *stat) { *errors = 0; memset(stat, 0, 12); return handle != 0; }
int SetCommTimeouts(uint32_t handle, void *timeouts) { (void)timeouts; return handle != 0; }
int PurgeComm(uint32_t handle, uint32_t flags) { if (flags & 0x8) reply_length = 0; return handle != 0; }

int WriteFile(uint32_t handle, const unsigned char *buffer, uint32_t length, uint32_t *written, void *overlapped)
{
    (void)overlapped;
    *written = 0;
    if (!handle) return 0;
    char text[4096]; size_t o = 0;
    if (length == 1 && buffer[0] == 0x06) {
        log_line("ACK");
    } else if (length >= 4 && buffer[0] == 0x02) {
        frames++;
        o += snprintf(text + o, sizeof text - o, "frame %d: seq %02X cmd %02X %02X fields", frames, buffer[1], buffer[2], buffer[3]);
        uint32_t i = 4;
        while (i < length && buffer[i] != 0x03) {
            if (buffer[i] == 0x1C) { o += snprintf(text + o, sizeof text - o, " |"); i++; continue; }
            if (buffer[i] >= 0x20 && buffer[i] < 0x7F) text[o++] = buffer[i]; else o += snprintf(text + o, sizeof text - o, "<%02X>", buffer[i]);
            if (o > sizeof text - 16) break;
            i++;
        }
        text[o] = 0;
        if (i < length) { strncat(text, " check ", sizeof text - strlen(text) - 1); strncat(text, (const char *)buffer + i + 1, length - i - 1 < 8 ? length - i - 1 : 8); }
        log_line(text);
        unsigned char r[] = { 0x06, 0x02, buffer[1], buffer[2], buffer[3], 0x1C, '0', '0', '0', '0', 0x1C, '0', '0', '0', '0', 0x03 };
        memcpy(reply, r, sizeof r); reply_length = sizeof r;
    }
    *written = length;
    return 1;
}

int ReadFile(uint32_t handle, unsigned char *buffer, uint32_t length, uint32_t *read, void *overlapped)
{
    (void)overlapped;
    *read = 0;
    if (!handle) return 0;
    *read = reply_length < length ? reply_length : length;
    memcpy(buffer, reply, *read);
    reply_length = 0;
    return 1;
}

int CloseHandle(uint32_t handle) { if (handle) log_line("CloseHandle"); return handle != 0; }
