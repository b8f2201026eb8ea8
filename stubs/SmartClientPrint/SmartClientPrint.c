/*
 * Stand-in for the native print-system library "SmartClientPrint" that
 * FenriVo.SmartClient.Shared P/Invokes (PrintSystem, Printers, Printer, PrintJobs, PrintJob,
 * PrintJobManager.SpoolFile_Analyze, Infrastructure/Native/Wrapper). Written over libcups:
 * printers are CUPS destinations, jobs are CUPS jobs, pause/resume/release/remove are the IPP
 * operations. Strings cross the boundary as UTF-16 (CharSet.Unicode); every string returned is
 * allocated here and freed by the caller with String_Delete. Errors go into a per-thread slot
 * (Error_*) that the managed side reads after each call. The monitored flag of a printer is an
 * empty file /etc/smartclient/monitored/<printer name>.
 */
#define _GNU_SOURCE
#include <cups/cups.h>
#include <errno.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))
#define MONITORED_DIR "/etc/smartclient/monitored"

enum { NoError, InvalidArgument, OutOfRange, LogicError, RuntimeError, UnknownError };

typedef struct { int unused; } PrintSystem;
typedef struct { char *name; } Printer;
typedef struct { int id; char *printer; char *title; int64_t created; } PrintJob;
typedef struct { unsigned count; Printer **items; } Printers;
typedef struct { char *printer; unsigned count; PrintJob **items; } PrintJobs;

API Printer *Printer_New(const uint16_t *name);

/* ---- UTF-8 <-> UTF-16 ---- */

static uint16_t *to_u16(const char *s)
{
  if (!s) return NULL;
  uint16_t *out = malloc((strlen(s) + 1) * sizeof(uint16_t)), *o = out;
  const unsigned char *p = (const unsigned char *)s;
  while (*p) {
    uint32_t c = *p++;
    int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    if (more) c &= 0x3F >> more;
    while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
    if (c >= 0x10000) { c -= 0x10000; *o++ = 0xD800 | (c >> 10); *o++ = 0xDC00 | (c & 0x3FF); }
    else *o++ = (uint16_t)c;
  }
  *o = 0;
  return out;
}

static char *to_u8(const uint16_t *s)
{
  if (!s) return NULL;
  size_t n = 0;
  while (s[n]) n++;
  char *out = malloc(n * 3 + 1), *o = out;
  for (size_t i = 0; i < n; i++) {
    uint32_t c = s[i];
    if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
      c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
    if (c < 0x80) *o++ = (char)c;
    else if (c < 0x800) { *o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F); }
    else if (c < 0x10000) { *o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    else { *o++ = 0xF0 | (c >> 18); *o++ = 0x80 | ((c >> 12) & 0x3F); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
  }
  *o = 0;
  return out;
}

/* ---- error slot ---- */

static __thread uint32_t error_code;
static __thread char error_message[512];

static void fail(uint32_t code, const char *format, ...)
{
  va_list args;
  va_start(args, format);
  vsnprintf(error_message, sizeof error_message, format, args);
  va_end(args);
  error_code = code;
}

API void Error_Clear(void) { error_code = NoError; error_message[0] = 0; }

API void Error_Set(uint32_t code, const uint16_t *message)
{
  char *m = to_u8(message);
  fail(code, "%s", m ? m : "");
  free(m);
}

API uint32_t Error_GetCode(void) { return error_code; }

API uint16_t *Error_GetMessage(void) { return to_u16(error_message); }

API void String_Delete(uint16_t *str) { free(str); }

/* ---- helpers over CUPS ---- */

static Printer *printer_new(const char *name)
{
  Printer *p = malloc(sizeof *p);
  p->name = strdup(name);
  return p;
}

static PrintJob *job_new(int id, const char *printer, const char *title, int64_t created)
{
  PrintJob *j = malloc(sizeof *j);
  j->id = id;
  j->printer = strdup(printer ? printer : "");
  j->title = strdup(title ? title : "");
  j->created = created;
  return j;
}

static void job_free(PrintJob *j)
{
  if (!j) return;
  free(j->printer);
  free(j->title);
  free(j);
}

/* Sends one IPP request; with keep set the response is returned, else freed. */
static ipp_t *ipp_do(ipp_t *request, const char *resource, bool keep)
{
  ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_NAME, "requesting-user-name", NULL, cupsUser());
  ipp_t *response = cupsDoRequest(CUPS_HTTP_DEFAULT, request, resource);
  if (cupsLastError() > IPP_STATUS_OK_EVENTS_COMPLETE) {
    fail(RuntimeError, "%s", cupsLastErrorString());
    ippDelete(response);
    return NULL;
  }
  if (!keep) { ippDelete(response); return NULL; }
  return response;
}

/* Reads one job from the scheduler; the printer name is the last part of job-printer-uri. */
static PrintJob *job_query(int id, int *state)
{
  char uri[HTTP_MAX_URI];
  static const char *const wanted[] = { "job-id", "job-state", "job-name", "time-at-creation", "job-printer-uri" };
  httpAssembleURIf(HTTP_URI_CODING_ALL, uri, sizeof uri, "ipp", NULL, "localhost", ippPort(), "/jobs/%d", id);
  ipp_t *request = ippNewRequest(IPP_OP_GET_JOB_ATTRIBUTES);
  ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_URI, "job-uri", NULL, uri);
  ippAddStrings(request, IPP_TAG_OPERATION, IPP_TAG_KEYWORD, "requested-attributes", 5, NULL, wanted);
  ipp_t *response = ipp_do(request, "/", true);
  if (!response) {
    fail(InvalidArgument, "Print job %d not found: %s", id, cupsLastErrorString());
    return NULL;
  }
  ipp_attribute_t *a = ippFindAttribute(response, "job-printer-uri", IPP_TAG_URI);
  const char *printer_uri = a ? ippGetString(a, 0, NULL) : "";
  const char *printer = strrchr(printer_uri, '/') ? strrchr(printer_uri, '/') + 1 : printer_uri;
  a = ippFindAttribute(response, "job-name", IPP_TAG_NAME);
  const char *title = a ? ippGetString(a, 0, NULL) : "";
  a = ippFindAttribute(response, "time-at-creation", IPP_TAG_INTEGER);
  int64_t created = a ? ippGetInteger(a, 0) : 0;
  a = ippFindAttribute(response, "job-state", IPP_TAG_ENUM);
  if (state) *state = a ? ippGetInteger(a, 0) : 0;
  PrintJob *job = job_new(id, printer, title, created);
  ippDelete(response);
  return job;
}

static void printer_request(const Printer *printer, ipp_op_t op, const char *resource)
{
  char uri[HTTP_MAX_URI];
  httpAssembleURIf(HTTP_URI_CODING_ALL, uri, sizeof uri, "ipp", NULL, "localhost", ippPort(), "/printers/%s", printer->name);
  ipp_t *request = ippNewRequest(op);
  ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_URI, "printer-uri", NULL, uri);
  ipp_do(request, resource, false);
}

static void job_request(const PrintJob *job, ipp_op_t op)
{
  char uri[HTTP_MAX_URI];
  httpAssembleURIf(HTTP_URI_CODING_ALL, uri, sizeof uri, "ipp", NULL, "localhost", ippPort(), "/jobs/%d", job->id);
  ipp_t *request = ippNewRequest(op);
  ippAddString(request, IPP_TAG_OPERATION, IPP_TAG_URI, "job-uri", NULL, uri);
  ipp_do(request, "/jobs", false);
}

static bool printer_exists(const char *name)
{
  cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL);
  cupsFreeDests(dest ? 1 : 0, dest);
  return dest != NULL;
}

static PrintJobs *jobs_of(const Printer *printer, int which)
{
  cups_job_t *jobs;
  int n = cupsGetJobs2(CUPS_HTTP_DEFAULT, &jobs, printer->name, 0, which);
  if (n < 0) {
    fail(RuntimeError, "Cannot list jobs of '%s': %s", printer->name, cupsLastErrorString());
    return NULL;
  }
  PrintJobs *list = malloc(sizeof *list);
  list->printer = strdup(printer->name);
  list->count = (unsigned)n;
  list->items = calloc(n ? n : 1, sizeof *list->items);
  for (int i = 0; i < n; i++)
    list->items[i] = job_new(jobs[i].id, jobs[i].dest, jobs[i].title, jobs[i].creation_time);
  cupsFreeJobs(n, jobs);
  return list;
}

static char *monitored_path(const Printer *printer)
{
  char *path;
  if (asprintf(&path, MONITORED_DIR "/%s", printer->name) < 0) return NULL;
  return path;
}

/* ---- PrintSystem ---- */

API PrintSystem *PrintSystem_New(void) { Error_Clear(); return calloc(1, sizeof(PrintSystem)); }

API void PrintSystem_Delete(PrintSystem *ps) { Error_Clear(); free(ps); }

API Printer *PrintSystem_GetDefaultPrinter(PrintSystem *ps)
{
  (void)ps;
  Error_Clear();
  cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, NULL, NULL);
  if (!dest) return NULL;
  Printer *p = printer_new(dest->name);
  cupsFreeDests(1, dest);
  return p;
}

API Printers *PrintSystem_GetPrinters(PrintSystem *ps)
{
  (void)ps;
  Error_Clear();
  cups_dest_t *dests;
  int n = cupsGetDests2(CUPS_HTTP_DEFAULT, &dests);
  Printers *list = malloc(sizeof *list);
  list->count = 0;
  list->items = calloc(n ? n : 1, sizeof *list->items);
  for (int i = 0; i < n; i++)
    if (!dests[i].instance)
      list->items[list->count++] = printer_new(dests[i].name);
  cupsFreeDests(n, dests);
  return list;
}

API Printer *PrintSystem_GetPrinter(PrintSystem *ps, const uint16_t *name)
{
  (void)ps;
  return Printer_New(name);
}

API PrintJob *PrintSystem_GetPrintJob(PrintSystem *ps, uint32_t id)
{
  (void)ps;
  Error_Clear();
  return job_query((int)id, NULL);
}

/* ---- Printers ---- */

API void *Printers_Delete(Printers *list)
{
  Error_Clear();
  if (list) {
    for (unsigned i = 0; i < list->count; i++) { free(list->items[i]->name); free(list->items[i]); }
    free(list->items);
    free(list);
  }
  return NULL;
}

API uint32_t Printers_GetCount(Printers *list) { Error_Clear(); return list->count; }

/* Returns a new handle that the caller frees with Printer_Delete. */
API Printer *Printers_GetPrinter(Printers *list, uint32_t index)
{
  Error_Clear();
  if (index >= list->count) { fail(OutOfRange, "Printer index %u out of range", index); return NULL; }
  return printer_new(list->items[index]->name);
}

/* ---- Printer ---- */

API Printer *Printer_New(const uint16_t *name)
{
  Error_Clear();
  char *n = to_u8(name);
  Printer *p = NULL;
  if (!n || !*n) fail(InvalidArgument, "Printer name is empty");
  else if (!printer_exists(n)) fail(InvalidArgument, "No printer named '%s'", n);
  else p = printer_new(n);
  free(n);
  return p;
}

API Printer *Printer_Clone(Printer *p) { Error_Clear(); return printer_new(p->name); }

API void Printer_Delete(Printer *p)
{
  Error_Clear();
  if (p) { free(p->name); free(p); }
}

API uint16_t *Printer_GetName(Printer *p) { Error_Clear(); return to_u16(p->name); }

/* The CUPS printer-info; NULL when it is absent or empty, so callers fall back to the name. */
API uint16_t *Printer_GetDescription(Printer *p)
{
  Error_Clear();
  cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL);
  if (!dest) { fail(RuntimeError, "No printer named '%s'", p->name); return NULL; }
  const char *info = cupsGetOption("printer-info", dest->num_options, dest->options);
  uint16_t *result = info && *info ? to_u16(info) : NULL;
  cupsFreeDests(1, dest);
  return result;
}

API bool Printer_IsMonitored(Printer *p)
{
  Error_Clear();
  char *path = monitored_path(p);
  bool monitored = path && access(path, F_OK) == 0;
  free(path);
  return monitored;
}

API void Printer_EnableMonitoring(Printer *p)
{
  Error_Clear();
  char *path = monitored_path(p);
  mkdir(MONITORED_DIR, 0777);
  FILE *f = path ? fopen(path, "w") : NULL;
  if (f) fclose(f);
  else fail(RuntimeError, "Cannot write %s: %s", path ? path : MONITORED_DIR, strerror(errno));
  free(path);
}

API void Printer_DisableMonitoring(Printer *p)
{
  Error_Clear();
  char *path = monitored_path(p);
  if (path && unlink(path) != 0 && errno != ENOENT)
    fail(RuntimeError, "Cannot remove %s: %s", path, strerror(errno));
  free(path);
}

API void Printer_Pause(Printer *p) { Error_Clear(); printer_request(p, IPP_OP_PAUSE_PRINTER, "/admin/"); }

API void Printer_Resume(Printer *p) { Error_Clear(); printer_request(p, IPP_OP_RESUME_PRINTER, "/admin/"); }

API PrintJobs *Printer_GetAllJobs(Printer *p) { Error_Clear(); return jobs_of(p, CUPS_WHICHJOBS_ALL); }

API PrintJobs *Printer_GetActiveJobs(Printer *p) { Error_Clear(); return jobs_of(p, CUPS_WHICHJOBS_ACTIVE); }

/* Cancels every job of the printer (Purge-Jobs with purge-jobs=false). */
API void Printer_RemoveJobs(Printer *p)
{
  Error_Clear();
  if (cupsCancelJob2(CUPS_HTTP_DEFAULT, p->name, CUPS_JOBID_ALL, 0) > IPP_STATUS_OK_EVENTS_COMPLETE)
    fail(RuntimeError, "Cannot remove jobs of '%s': %s", p->name, cupsLastErrorString());
}

API PrintJob *Printer_GetJob(Printer *p, uint32_t id)
{
  Error_Clear();
  PrintJob *job = job_query((int)id, NULL);
  if (job && strcmp(job->printer, p->name) != 0) {
    fail(InvalidArgument, "Print job %u is not on printer '%s'", id, p->name);
    job_free(job);
    return NULL;
  }
  return job;
}

/* ---- PrintJobs ---- */

API void *PrintJobs_Delete(PrintJobs *list)
{
  Error_Clear();
  if (list) {
    for (unsigned i = 0; i < list->count; i++) job_free(list->items[i]);
    free(list->items);
    free(list->printer);
    free(list);
  }
  return NULL;
}

API Printer *PrintJobs_GetPrinter(PrintJobs *list) { Error_Clear(); return printer_new(list->printer); }

API uint32_t PrintJobs_GetCount(PrintJobs *list) { Error_Clear(); return list->count; }

/* Returns a new handle that the caller frees with PrintJob_Delete. */
API PrintJob *PrintJobs_GetPrintJob(PrintJobs *list, uint32_t index)
{
  Error_Clear();
  if (index >= list->count) { fail(OutOfRange, "Print job index %u out of range", index); return NULL; }
  PrintJob *j = list->items[index];
  return job_new(j->id, j->printer, j->title, j->created);
}

/* ---- PrintJob ---- */

API PrintJob *PrintJob_Clone(PrintJob *j) { Error_Clear(); return job_new(j->id, j->printer, j->title, j->created); }

API void PrintJob_Delete(PrintJob *j) { Error_Clear(); job_free(j); }

API Printer *PrintJob_GetPrinter(PrintJob *j) { Error_Clear(); return printer_new(j->printer); }

API uint32_t PrintJob_GetId(PrintJob *j) { Error_Clear(); return (uint32_t)j->id; }

API int64_t PrintJob_GetCreationTime(PrintJob *j) { Error_Clear(); return j->created; }

API uint16_t *PrintJob_GetTitle(PrintJob *j) { Error_Clear(); return to_u16(j->title); }

/* Read live; IPP job-state 3..9 (pending..completed) becomes PrintJobStatus 1..7. */
API uint32_t PrintJob_GetStatus(PrintJob *j)
{
  Error_Clear();
  int state = 0;
  job_free(job_query(j->id, &state));
  return state >= IPP_JSTATE_PENDING ? (uint32_t)(state - 2) : 0;
}

/*
 * Lets a held job go back to the scheduler (Release-Job). A job still processing (its backend
 * has not yet answered) is waited for a few seconds first; a pending job needs nothing.
 */
API void PrintJob_Release(PrintJob *j)
{
  Error_Clear();
  int state = 0;
  for (int i = 0; i < 50; i++) {
    PrintJob *live = job_query(j->id, &state);
    if (!live) return;
    job_free(live);
    if (state != IPP_JSTATE_PROCESSING) break;
    usleep(100000);
  }
  if (state == IPP_JSTATE_HELD) job_request(j, IPP_OP_RELEASE_JOB);
}

/* Cancels the job (Cancel-Job); a job already finished needs nothing. */
API void PrintJob_Remove(PrintJob *j)
{
  Error_Clear();
  int state = 0;
  PrintJob *live = job_query(j->id, &state);
  if (!live) return;
  job_free(live);
  if (state < IPP_JSTATE_CANCELED) job_request(j, IPP_OP_CANCEL_JOB);
}

/* ---- SpoolFile ---- */

static const struct { const char *name; int w, h; } sizes[] = {
  { "A3", 842, 1191 }, { "A4", 595, 842 }, { "A5", 420, 595 },
  { "Letter", 612, 792 }, { "Legal", 612, 1008 }, { "Tabloid", 792, 1224 },
};

static const char *size_name(double w, double h)
{
  if (w > h) { double t = w; w = h; h = t; }
  for (size_t i = 0; i < sizeof sizes / sizeof *sizes; i++)
    if (w > sizes[i].w - 3 && w < sizes[i].w + 3 && h > sizes[i].h - 3 && h < sizes[i].h + 3)
      return sizes[i].name;
  return "Custom";
}

static const char *find(const char *from, const char *end, const char *what)
{
  size_t n = strlen(what);
  for (const char *p = from; p + n <= end; p++)
    if (*p == *what && memcmp(p, what, n) == 0) return p;
  return NULL;
}

static bool is_delim(char c) { return strchr(" \t\r\n/<>[]()", c) != NULL; }

/* Page objects are "/Type /Page" not followed by a name character (that is not "/Pages"). */
static unsigned pdf_pages(const char *data, const char *end, double *w, double *h)
{
  unsigned pages = 0, count = 0;
  for (const char *p = data; (p = find(p, end, "/Type")) != NULL; p += 5) {
    const char *q = p + 5;
    while (q < end && strchr(" \t\r\n", *q)) q++;
    if (q + 5 <= end && memcmp(q, "/Page", 5) == 0 && (q + 5 == end || is_delim(q[5]))) pages++;
  }
  /* Pages kept in compressed object streams are not visible: use the largest /Count then. */
  for (const char *p = data; !pages && (p = find(p, end, "/Count")) != NULL; p += 6) {
    unsigned c = (unsigned)strtoul(p + 6, NULL, 10);
    if (c > count) count = c;
  }
  const char *box = find(data, end, "/MediaBox");
  if (box) {
    double x0, y0, x1, y1;
    const char *b = box + 9;
    while (b < end && strchr(" \t\r\n[", *b)) b++;
    if (sscanf(b, "%lf %lf %lf %lf", &x0, &y0, &x1, &y1) == 4) { *w = x1 - x0; *h = y1 - y0; }
  }
  return pages ? pages : count;
}

/* "%%Pages: N" (the last numeric one, so a trailer after "(atend)" wins), else "%%Page:" lines. */
static unsigned ps_pages(const char *data, const char *end, double *w, double *h)
{
  unsigned pages = 0, page_lines = 0;
  bool have_total = false;
  for (const char *p = data; p < end; ) {
    const char *nl = memchr(p, '\n', end - p);
    const char *eol = nl ? nl : end;
    unsigned n;
    double x0, y0, x1, y1;
    char line[256];
    size_t len = (size_t)(eol - p) < sizeof line - 1 ? (size_t)(eol - p) : sizeof line - 1;
    if (len > 2 && p[0] == '%' && p[1] == '%') {
      memcpy(line, p, len);
      line[len] = 0;
      if (sscanf(line, "%%%%Pages: %u", &n) == 1) { pages = n; have_total = true; }
      else if (strncmp(line, "%%Page:", 7) == 0) page_lines++;
      else if (*w == 0 && sscanf(line, "%%%%BoundingBox: %lf %lf %lf %lf", &x0, &y0, &x1, &y1) == 4) { *w = x1 - x0; *h = y1 - y0; }
    }
    p = eol + 1;
  }
  return have_total ? pages : page_lines;
}

/*
 * Counts the pages of a PDF or PostScript spool file and returns the analysis JSON
 * (AnalysisResult): copies 1, page size from the first MediaBox/BoundingBox, no colour, no
 * finishing, no service usage. Another format gives 0 pages.
 */
API uint16_t *SpoolFile_Analyze(const uint16_t *path)
{
  Error_Clear();
  char *file = to_u8(path);
  FILE *f = file ? fopen(file, "rb") : NULL;
  if (!f) {
    fail(InvalidArgument, "Cannot open spool file '%s': %s", file ? file : "", strerror(errno));
    free(file);
    return NULL;
  }
  free(file);
  fseek(f, 0, SEEK_END);
  long size = ftell(f);
  fseek(f, 0, SEEK_SET);
  char *data = malloc(size > 0 ? size : 1);
  size = (long)fread(data, 1, size > 0 ? size : 0, f);
  fclose(f);

  const char *end = data + size;
  double w = 0, h = 0;
  unsigned pages = 0;
  const char *head_end = size < 1024 ? end : data + 1024;
  if (find(data, head_end, "%PDF-")) pages = pdf_pages(data, end, &w, &h);
  else if (find(data, head_end, "%!PS")) pages = ps_pages(data, end, &w, &h);
  free(data);

  char json[512];
  snprintf(json, sizeof json,
           "{\"Copies\":1,\"Pages\":%u,\"ResultContainer\":{\"ServicesUsage\":[]},"
           "\"SizeName\":\"%s\",\"Colored\":false,\"FinishingOptions\":\"0x0000000000000000\"}",
           pages, w > 0 && h > 0 ? size_name(w, h) : "Unknown");
  return to_u16(json);
}
