/* Stands in for kernel32's GetPrivateProfileStringA (reading Windows INI files), built as libkernel32.so for Mono. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Copies the value of key in [section] into ret (size bytes), or def when absent; returns its length. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[4096], *s, *eq;
    int in = 0;
    const char *val = def ? def : "";
    FILE *f = fopen(path, "r");
    if (f)
    {
        while (fgets(line, sizeof line, f))
        {
            s = trim(line);
            if (*s == '[')
            {
                char *end = strchr(s, ']');
                if (end) *end = 0;
                in = strcasecmp(trim(s + 1), section) == 0;
            }
            else if (in && (eq = strchr(s, '=')))
            {
                *eq = 0;
                if (strcasecmp(trim(s), key) == 0) { val = trim(eq + 1); break; }
            }
        }
    }
    if (size > 0) { strncpy(ret, val, size - 1); ret[size - 1] = 0; }
    if (f) fclose(f);
    return size > 0 ? (int)strlen(ret) : 0;
}
