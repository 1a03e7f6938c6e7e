/* Stands in for the Win32 kernel32 profile functions GetPrivateProfileString and
 * WritePrivateProfileString (ANSI forms, which Mono marshals as UTF-8), as the INI class of
 * obmetro_SharedInterfaces declares them with [DllImport("kernel32")]. Mono loads this
 * library as libkernel32.so from beside the assembly. It reads and writes a real INI file:
 * [section] and key=value lines, names compared without regard to case, other lines kept. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key sits in the file text; -1 where not found. */
struct hit { long ins, line_beg, line_end, val_beg, val_end; };

/* The path as given, with Windows backslashes turned into slashes (MONO_IOMAP maps only
 * managed paths, not those passed to native code). */
static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* The whole file as a NUL-terminated text; a missing file reads as empty. */
static char *load(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    char *s;
    *len = 0;
    if (!f)
        return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    s = malloc(*len + 1);
    *len = (long)fread(s, 1, *len, f);
    s[*len] = 0;
    fclose(f);
    return s;
}

static void trim(const char *s, long *b, long *e)
{
    while (*b < *e && isspace((unsigned char)s[*b])) (*b)++;
    while (*e > *b && isspace((unsigned char)s[*e - 1])) (*e)--;
}

static int same(const char *s, long b, long e, const char *name)
{
    return (long)strlen(name) == e - b && strncasecmp(s + b, name, e - b) == 0;
}

/* Finds the key in the first section of that name. ins is where a new key of the section
 * goes: after its last key line (-1 when the section is missing). */
static void find(const char *s, long len, const char *section, const char *key, struct hit *h)
{
    long p = 0, b, e, lb, le, kb, ke;
    const char *c;
    int in = 0;
    h->ins = h->line_beg = -1;
    while (p < len) {
        lb = b = p;
        while (p < len && s[p] != '\n') p++;
        le = e = p;
        if (p < len) p++;
        trim(s, &b, &e);
        if (b < e && s[b] == '[') {
            if (in)
                return;
            if ((c = memchr(s + b, ']', e - b)) != NULL) {
                kb = b + 1; ke = c - s;
                trim(s, &kb, &ke);
                if (same(s, kb, ke, section)) { in = 1; h->ins = p; }
            }
            continue;
        }
        if (!in || b == e || s[b] == ';')
            continue;
        h->ins = p;
        if ((c = memchr(s + b, '=', e - b)) == NULL)
            continue;
        kb = b; ke = c - s;
        trim(s, &kb, &ke);
        if (same(s, kb, ke, key)) {
            h->line_beg = lb;
            h->line_end = le > lb && s[le - 1] == '\r' ? le - 1 : le;
            h->val_beg = c - s + 1; h->val_end = e;
            trim(s, &h->val_beg, &h->val_end);
            return;
        }
    }
}

/* Copies the value of key in section into ret (at most size - 1 bytes and a terminator, not
 * cutting a UTF-8 character), or def when the key is missing; returns the bytes copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *filePath)
{
    char *path = unix_path(filePath), *s;
    const char *v;
    long len, n;
    struct hit h;
    if (size <= 0) { free(path); return 0; }
    s = load(path, &len);
    find(s, len, section, key, &h);
    if (h.line_beg >= 0) { v = s + h.val_beg; n = h.val_end - h.val_beg; }
    else { v = def ? def : ""; n = (long)strlen(v); }
    if (n > size - 1) {
        n = size - 1;
        while (n > 0 && ((unsigned char)v[n] & 0xC0) == 0x80) n--;
    }
    memcpy(ret, v, n);
    ret[n] = 0;
    free(s);
    free(path);
    return (int)n;
}

/* Sets key=val in section, replacing the key's line, adding the key at the end of the
 * section, or adding the section at the end of the file (the file is created if missing).
 * Returns nonzero on success. */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *val,
                                  const char *filePath)
{
    char *path = unix_path(filePath), *s;
    long len, cut, rest;
    struct hit h;
    FILE *f;
    int ok;
    s = load(path, &len);
    find(s, len, section, key, &h);
    f = fopen(path, "wb");
    if (!f) { free(s); free(path); return 0; }
    if (h.line_beg >= 0) { cut = h.line_beg; rest = h.line_end; }
    else { cut = rest = h.ins >= 0 ? h.ins : len; }
    fwrite(s, 1, cut, f);
    if (h.line_beg < 0 && cut > 0 && s[cut - 1] != '\n')
        fputs("\r\n", f);
    if (h.ins < 0)
        fprintf(f, "[%s]\r\n", section);
    fprintf(f, h.line_beg >= 0 ? "%s=%s" : "%s=%s\r\n", key, val ? val : "");
    fwrite(s + rest, 1, len - rest, f);
    ok = fclose(f) == 0;
    free(s);
    free(path);
    return ok;
}
