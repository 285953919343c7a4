/*
 * Stand-in for BemaFi32.dll, the native library of the Bematech fiscal printers that
 * 002_FiscalPrinterBematech/BemaFI32.cs imports; built as libbemafi32.so and mapped with <dllmap>
 * in Manager-Evbevio.exe.config. Only the functions BematechPrinter calls. It acts as a plain
 * fiscal printer: keeps the open receipt, adds up items and payments, numbers receipts and
 * credit notes, counts X and Z reports, and appends every call to the journal ($FISCAL_JOURNAL,
 * or fiscal-journal.txt in the working directory). While fiscal-error.txt lies beside the journal,
 * an error that speaks of the port fails every call, any other only what prints (opening a
 * receipt or report, and every call while one is open); a failed call answers 0 and
 * RetornoImpresora reports "Fin de Papel" when the text speaks of paper, else "Impresora en
 * ERROR". Calls answer 1 when they worked.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static int open_kind = -1;            /* -1 none, 0 receipt, 1 credit note, 2 management report */
static int last_receipt, last_credit, reductions, readings;
static double total, paid;
static char error[256];

static const char *journal(void) { const char *p = getenv("FISCAL_JOURNAL"); return p && *p ? p : "fiscal-journal.txt"; }

static int printing(const char *name)
{
    static const char *calls[] = { "AbreComprobanteDeVentaEx", "AbreNotaDeCredito", "ImprimeInformeGerencialMFD", "LecturaX", "ReduccionZ", 0 };
    for (int i = 0; calls[i]; i++) if (!strcmp(name, calls[i])) return 1;
    return open_kind >= 0;
}

static int call(const char *name, const char *fmt, ...)
{
    char path[1024], args[2048] = "";
    const char *j = journal(), *slash = strrchr(j, '/');
    snprintf(path, sizeof path, "%.*sfiscal-error.txt", slash ? (int)(slash - j + 1) : 0, j);
    error[0] = 0;
    FILE *e = fopen(path, "r");
    if (e) { if (!fgets(error, sizeof error, e)) strcpy(error, "error"); fclose(e); error[strcspn(error, "\r\n")] = 0; if (!error[0]) strcpy(error, "error"); }
    if (error[0] && !strstr(error, "port") && !strstr(error, "Port") && !printing(name)) error[0] = 0;
    va_list ap; va_start(ap, fmt); vsnprintf(args, sizeof args, fmt, ap); va_end(ap);
    FILE *f = fopen(j, "a");
    if (f) {
        time_t t = time(NULL); char stamp[32]; strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&t));
        fprintf(f, "%s BemaFi32 %s(%s)%s%s\r\n", stamp, name, args, error[0] ? " -> ERROR " : "", error);
        fclose(f);
    }
    return error[0] ? 0 : 1;
}

static double number(const char *s) { char b[64]; size_t i; snprintf(b, sizeof b, "%s", s ? s : ""); for (i = 0; b[i]; i++) if (b[i] == ',') b[i] = '.'; return atof(b); }

/* writes a number into the caller's buffer (VBByRefStr), right-aligned with zeros, within its length */
static void put(char *buffer, long value)
{
    size_t n = strlen(buffer); char b[32];
    if (!n) return;
    snprintf(b, sizeof b, "%0*ld", (int)(n > 20 ? 20 : n), value);
    memcpy(buffer, b + (strlen(b) > n ? strlen(b) - n : 0), strlen(b) > n ? n : strlen(b));
}

static void put_text(char *buffer, const char *text) { size_t n = strlen(buffer), m = strlen(text); memset(buffer, ' ', n); memcpy(buffer, text, m < n ? m : n); }

static void open_doc(int kind) { open_kind = kind; total = paid = 0; }
static void close_doc(void) { if (open_kind == 0) last_receipt++; if (open_kind == 1) last_credit++; open_kind = -1; }

int Bematech_FI_AbrePuertaSerial(void) { return call("AbrePuertaSerial", ""); }
int Bematech_FI_CierraPuertaSerial(void) { return call("CierraPuertaSerial", ""); }
int Bematech_FI_AccionaGaveta(void) { return call("AccionaGaveta", ""); }
int Bematech_FI_AnulaCupon(void) { int r = call("AnulaCupon", ""); if (r) open_kind = -1; return r; }
int Bematech_FI_NumeroSerie(char *result) { int r = call("NumeroSerie", ""); if (r) put_text(result, "STANDIN0001"); return r; }
int Bematech_FI_CNPJMFD(char *result) { int r = call("CNPJMFD", ""); if (r) put_text(result, "J-00000000-0"); return r; }

int Bematech_FI_AbreComprobanteDeVentaEx(const char *rif, const char *name, const char *address)
{ int r = call("AbreComprobanteDeVentaEx", "%s, %s, %s", rif, name, address); if (r) open_doc(0); return r; }

int Bematech_FI_AbreNotaDeCredito(const char *name, const char *serial, const char *rif, const char *d, const char *m, const char *y, const char *h, const char *mi, const char *s, const char *coo, const char *message)
{ int r = call("AbreNotaDeCredito", "%s, %s, %s, %s/%s/%s %s:%s:%s, %s, %s", name, serial, rif, d, m, y, h, mi, s, coo, message); if (r) open_doc(1); return r; }

int Bematech_FI_ExtenderDescripcionArticulo(const char *text) { return call("ExtenderDescripcionArticulo", "%s", text); }

int Bematech_FI_VendeArticulo(const char *code, const char *description, const char *rate, const char *quantityKind, const char *quantity, int decimals, const char *price, const char *discountKind, const char *discount)
{
    int r = call("VendeArticulo", "%s, %s, %s, %s, %s, %d, %s, %s, %s", code, description, rate, quantityKind, quantity, decimals, price, discountKind, discount);
    if (r) { if (open_kind < 0) open_doc(0); total += number(quantity) * number(price) - number(discount); }
    return r;
}

int Bematech_FI_IniciaCierreCupon(const char *kind, const char *valueKind, const char *value)
{ int r = call("IniciaCierreCupon", "%s, %s, %s", kind, valueKind, value); if (r) total -= number(value); return r; }
int Bematech_FI_IniciaCierreCuponIGTF(const char *value) { return call("IniciaCierreCuponIGTF", "%s", value); }
int Bematech_FI_SubTotalizaCuponMFD(void) { return call("SubTotalizaCuponMFD", ""); }
int Bematech_FI_EfectuaFormaPago(const char *kind, const char *value) { int r = call("EfectuaFormaPago", "%s, %s", kind, value); if (r) paid += number(value); return r; }

int Bematech_FI_FinalizaCierreCuponCodigoBarrasMFD(const char *message, const char *type, const char *code, int a, int b, int c, int d, int e, int f, int g)
{ int r = call("FinalizaCierreCuponCodigoBarrasMFD", "%s, %s, %s, %d, %d, %d, %d, %d, %d, %d", message, type, code, a, b, c, d, e, f, g); if (r) close_doc(); return r; }

int Bematech_FI_CierraCupon(const char *kind, const char *a, const char *b, const char *c, const char *value, const char *message)
{ int r = call("CierraCupon", "%s, %s, %s, %s, %s, %s", kind, a, b, c, value, message); if (r) close_doc(); return r; }

int Bematech_FI_NumeroComprobanteFiscal(char *result) { int r = call("NumeroComprobanteFiscal", ""); if (r) put(result, last_receipt); return r; }
int Bematech_FI_ContadorNotaDeCreditoMFD(char *result) { int r = call("ContadorNotaDeCreditoMFD", ""); if (r) put(result, last_credit); return r; }
int Bematech_FI_NumeroReducciones(char *result) { int r = call("NumeroReducciones", ""); if (r) put(result, reductions); return r; }
int Bematech_FI_ImpresionCintaDetalle(const char *kind, const char *from, const char *to, const char *user) { return call("ImpresionCintaDetalle", "%s, %s, %s, %s", kind, from, to, user); }
int Bematech_FI_ImprimeInformeGerencialMFD(const char *text) { int r = call("ImprimeInformeGerencialMFD", "%s", text); if (r) open_kind = 2; return r; }
int Bematech_FI_CierraInformeGerencial(void) { int r = call("CierraInformeGerencial", ""); if (r) open_kind = -1; return r; }
int Bematech_FI_LecturaX(void) { int r = call("LecturaX", ""); if (r) readings++; return r; }
int Bematech_FI_ReduccionZ(const char *date, const char *hour) { int r = call("ReduccionZ", "%s, %s", date, hour); if (r) reductions++; return r; }

int Bematech_FI_RetornoImpresora(int *ack, int *st1, int *st2)
{
    *ack = 6; *st1 = 0; *st2 = 0;
    if (error[0]) *st1 = strstr(error, "pap") || strstr(error, "Pap") ? 128 : 16;
    return 1;
}
