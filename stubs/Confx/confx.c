/*
 * Stand-in for Confx.dll, the native text and number formatting library that
 * Iris.InvoicePrintService imports. Built as libConfx.so and mapped with <dllmap> in
 * Manager-Evbevio.exe.config. Strings come in as BSTR (UTF-16, NUL-terminated) and go back as
 * malloc'd UTF-8 (the runtime frees them); decimals travel as the 16-byte DECIMAL; the
 * object argument of the cursor functions comes as the UTF-16 invariant text that the
 * Norletia.NorletiaCur marshaler writes ("0.1").
 *
 *   FormatCursor(x)      x with 2 decimals and '.', no grouping        12.5   -> "12.50"
 *   ReadCursorText(x)    x with 1 to 3 decimals                        2      -> "2.0"
 *   ExportCursor(x)      x with 3 decimals                             2      -> "2.000"
 *   FormatCurrency(d)    d in hundredths, digits only (implied point)  23.2   -> "2320"
 *   FormatAmount(d)      d in thousandths, digits only                 2      -> "2000"
 *   FormatAmountPlain(d) d in ten-thousandths, digits only             1.25   -> "12500"
 *   ParseDecimalText(s)  "12.50" or "12,50" -> 12.50
 *   PadTextWithChar(s,n,c)  s left-aligned, padded with c to n characters
 *   TruncateText(s,n)    s right-aligned in n characters (spaces), cut to n
 *   FitText(s,n)         s right-aligned in n characters with zeros, keeping its last n
 *   FormatIntPadded(i,n) i with leading zeros to n digits
 *   NormalizeDateText(s,n)  a date d/M/yyyy [H:mm[:ss]] written as dd/MM/yyyy HH:mm[:ss]; any
 *                        text with line breaks and tabs as spaces; cut to n characters
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>

typedef struct { uint16_t reserved; uint8_t scale; uint8_t sign; uint32_t hi; uint64_t lo; } DECIMAL;

/* UTF-16 to malloc'd UTF-8 */
static char *utf8(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    if (!s) return strdup("");
    while (s[n]) n++;
    char *r = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00); r = realloc(r, n * 4 + 1); }
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = 0xC0 | (c >> 6); r[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { r[o++] = 0xE0 | (c >> 12); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
        else { r[o++] = 0xF0 | (c >> 18); r[o++] = 0x80 | ((c >> 12) & 0x3F); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

/* number of characters (code points) of UTF-8 text, and the byte offset of character k */
static size_t chars(const char *s) { size_t n = 0; for (; *s; s++) if ((*s & 0xC0) != 0x80) n++; return n; }
static size_t offset(const char *s, size_t k) { size_t i = 0; while (s[i] && k) { i++; while ((s[i] & 0xC0) == 0x80) i++; k--; } return i; }

/* DECIMAL -> digits of |d| scaled to `decimals` places (rounded half away from zero), no point */
static void scaled(DECIMAL d, int decimals, char *out)
{
    unsigned __int128 v = ((unsigned __int128)d.hi << 64) | d.lo;
    int scale = d.scale;
    while (scale > decimals) { unsigned rem = (unsigned)(v % 10); v /= 10; scale--; if (scale == decimals && rem >= 5) v++; }
    while (scale < decimals) { v *= 10; scale++; }
    char tmp[64]; int n = 0;
    do { tmp[n++] = '0' + (int)(v % 10); v /= 10; } while (v);
    int o = 0;
    if ((d.sign & 0x80) && !(n == 1 && tmp[0] == '0')) out[o++] = '-';
    while (n) out[o++] = tmp[--n];
    out[o] = 0;
}

/* digits with a decimal point before the last `decimals` digits */
static char *pointed(const char *digits, int decimals)
{
    int neg = digits[0] == '-';
    const char *d = digits + neg;
    size_t n = strlen(d);
    char *r = malloc(n + decimals + 4), *p = r;
    if (neg) *p++ = '-';
    if ((int)n <= decimals) { *p++ = '0'; *p++ = '.'; for (int i = 0; i < decimals - (int)n; i++) *p++ = '0'; strcpy(p, d); return r; }
    memcpy(p, d, n - decimals); p += n - decimals;
    if (decimals) { *p++ = '.'; strcpy(p, d + n - decimals); } else *p = 0;
    return r;
}

/* invariant text of the cursor marshaler -> DECIMAL */
static DECIMAL parse(const char *s)
{
    DECIMAL d = {0, 0, 0, 0, 0};
    unsigned __int128 v = 0;
    int seen = 0;
    while (*s == ' ') s++;
    if (*s == '-') { d.sign = 0x80; s++; }
    for (; *s; s++) {
        if (*s >= '0' && *s <= '9') { if (d.scale < 28) { v = v * 10 + (*s - '0'); if (seen) d.scale++; } }
        else if ((*s == '.' || *s == ',') && !seen) seen = 1;
        else if (*s == 'E' || *s == 'e' || *s == ' ') break;
    }
    d.hi = (uint32_t)(v >> 64); d.lo = (uint64_t)v;
    return d;
}

static char *amount(const uint16_t *text, int decimals)
{
    char *s = utf8(text), digits[64];
    DECIMAL d = parse(s);
    free(s);
    scaled(d, decimals, digits);
    return pointed(digits, decimals);
}

char *FormatCursor(const uint16_t *value) { return amount(value, 2); }
char *ExportCursor(const uint16_t *value) { return amount(value, 3); }

char *ReadCursorText(const uint16_t *value)
{
    char *r = amount(value, 3);
    size_t n = strlen(r);
    while (n > 0 && r[n - 1] == '0' && r[n - 2] != '.') r[--n] = 0;
    return r;
}

static char *implied(DECIMAL d, int decimals) { char digits[64]; scaled(d, decimals, digits); return strdup(digits); }
char *FormatCurrency(DECIMAL d) { return implied(d, 2); }
char *FormatAmount(DECIMAL d) { return implied(d, 3); }
char *FormatAmountPlain(DECIMAL d) { return implied(d, 4); }

DECIMAL ParseDecimalText(const uint16_t *text) { char *s = utf8(text); DECIMAL d = parse(s); free(s); return d; }

char *PadTextWithChar(const uint16_t *text, int size, const uint16_t *pad)
{
    char *s = utf8(text), *c = utf8(pad);
    size_t n = chars(s), cl = strlen(c);
    if (size < 0) size = 0;
    if (n >= (size_t)size) { s[offset(s, size)] = 0; free(c); return s; }
    char *r = malloc(strlen(s) + (size - n) * (cl ? cl : 1) + 1);
    strcpy(r, s);
    for (size_t i = n; i < (size_t)size; i++) strcat(r, cl ? c : " ");
    free(s); free(c);
    return r;
}

static char *align(const uint16_t *text, int size, char fill, int keepEnd)
{
    char *s = utf8(text);
    size_t n = chars(s);
    if (size < 0) size = 0;
    if (n >= (size_t)size) {
        if (keepEnd) { char *r = strdup(s + offset(s, n - size)); free(s); return r; }
        s[offset(s, size)] = 0; return s;
    }
    char *r = malloc(strlen(s) + size - n + 1);
    memset(r, fill, size - n);
    strcpy(r + size - n, s);
    free(s);
    return r;
}

char *TruncateText(const uint16_t *text, int size) { return align(text, size, ' ', 0); }
char *FitText(const uint16_t *text, int size) { return align(text, size, '0', 1); }

char *FormatIntPadded(int value, int size) { char b[32]; snprintf(b, sizeof b, "%0*d", size, value); return strdup(b); }
char *FormatUIntPadded(uint32_t value, int size) { char b[32]; snprintf(b, sizeof b, "%0*u", size, value); return strdup(b); }

char *NormalizeDateText(const uint16_t *text, int size)
{
    char *s = utf8(text), *p;
    int d, m, y, h, mi, se, used = 0;
    for (p = s; *p; p++) if (*p == '\r' || *p == '\n' || *p == '\t') *p = ' ';
    if (sscanf(s, "%d/%d/%d %d:%d:%d%n", &d, &m, &y, &h, &mi, &se, &used) == 6 && (size_t)used == strlen(s)) {
        free(s); s = malloc(32); snprintf(s, 32, "%02d/%02d/%04d %02d:%02d:%02d", d, m, y, h, mi, se);
    } else if ((used = 0, sscanf(s, "%d/%d/%d %d:%d%n", &d, &m, &y, &h, &mi, &used)) == 5 && (size_t)used == strlen(s)) {
        free(s); s = malloc(32); snprintf(s, 32, "%02d/%02d/%04d %02d:%02d", d, m, y, h, mi);
    } else if ((used = 0, sscanf(s, "%d/%d/%d%n", &d, &m, &y, &used)) == 3 && (size_t)used == strlen(s)) {
        free(s); s = malloc(32); snprintf(s, 32, "%02d/%02d/%04d", d, m, y);
    }
    if (size < 0) size = 0;
    s[offset(s, size)] = 0;
    return s;
}

void ResetPrinter(void) { }
char *GetPrinterStatus(void) { return strdup("0"); }
void SetWindowOwner(void *hwnd, int handle) { (void)hwnd; (void)handle; }
