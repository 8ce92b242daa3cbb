/* Stand-in for the native offline stores (niskyline_testmon_store.dll, niskyline_file_store.dll):
 * what both keep in common. Everything lives under $PROGRAMDATA/National Instruments/Skyline/Store,
 * as readable JSON records. The structs are laid out as NativeMethods marshals them. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/stat.h>

typedef struct { const char *Key; const char *Value; } SharedProperty;
typedef struct { SharedProperty *Properties; uint64_t PropertiesLength; } SharedProperties;

typedef struct { char dir[4096]; } Store;

static void make_dirs(const char *path)
{
    char buffer[4096];
    snprintf(buffer, sizeof buffer, "%s", path);
    for (char *p = buffer + 1; *p; p++) {
        if (*p == '/') { *p = 0; mkdir(buffer, 0755); *p = '/'; }
    }
    mkdir(buffer, 0755);
}

/* The store folder, with the given sub-folder made. */
static Store *store_create(const char *sub)
{
    const char *root = getenv("PROGRAMDATA");
    Store *store = calloc(1, sizeof(Store));
    snprintf(store->dir, sizeof store->dir, "%s/National Instruments/Skyline/Store/%s", root ? root : "/usr/share", sub);
    make_dirs(store->dir);
    return store;
}

/* A new id: time, process and a counter, so that ids from several runs don't meet. */
static void new_id(char *id, const char *prefix)
{
    static unsigned counter;
    snprintf(id, 64, "%s-%lx-%x-%u", prefix, (unsigned long)time(NULL), (unsigned)getpid(), ++counter);
}

static void put_string(FILE *f, const char *s)
{
    if (!s) { fputs("null", f); return; }
    fputc('"', f);
    for (; *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') fprintf(f, "\\%c", c);
        else if (c < 0x20) fprintf(f, "\\u%04x", c);
        else fputc(c, f);
    }
    fputc('"', f);
}

static void put_field(FILE *f, const char *name, const char *value)
{
    fprintf(f, "\"%s\":", name);
    put_string(f, value);
    fputc(',', f);
}

/* A field whose value is already JSON text (a list, a value): written as it is. */
static void put_raw(FILE *f, const char *name, const char *json)
{
    fprintf(f, "\"%s\":%s,", name, json ? json : "null");
}

static void put_properties(FILE *f, const SharedProperties *properties)
{
    fputc('{', f);
    for (uint64_t i = 0; i < properties->PropertiesLength; i++) {
        if (i) fputc(',', f);
        put_string(f, properties->Properties[i].Key);
        fputc(':', f);
        put_string(f, properties->Properties[i].Value);
    }
    fputc('}', f);
}

/* Opens dir/name for appending (mode "a") or writing (mode "w"). */
static FILE *open_record(const Store *store, const char *sub, const char *name, const char *mode)
{
    char path[8192];
    snprintf(path, sizeof path, "%s/%s", store->dir, sub);
    make_dirs(path);
    snprintf(path, sizeof path, "%s/%s/%s", store->dir, sub, name);
    return fopen(path, mode);
}
