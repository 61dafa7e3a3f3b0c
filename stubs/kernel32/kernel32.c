/* Stands in for kernel32's GetPrivateProfileStringA / WritePrivateProfileStringA (Windows INI files), built as libkernel32.so for Mono. */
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

/* Sets key=value in [section] (adding either when missing); a NULL value removes the key. Returns 1, or 0 on failure. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    static char buf[1 << 16];
    char line[4096], tmp[4096], *s, *eq;
    size_t n = 0;
    int in = 0, done = 0;
    FILE *f = fopen(path, "r");
    buf[0] = 0;
    if (f)
    {
        while (fgets(line, sizeof line, f))
        {
            strcpy(tmp, line);
            s = trim(tmp);
            if (*s == '[')
            {
                if (in && !done && value) { n += snprintf(buf + n, sizeof buf - n, "%s=%s\n", key, value); done = 1; }
                char *end = strchr(s, ']');
                if (end) *end = 0;
                in = strcasecmp(trim(s + 1), section) == 0;
            }
            else if (in && !done && (eq = strchr(s, '=')))
            {
                *eq = 0;
                if (strcasecmp(trim(s), key) == 0)
                {
                    done = 1;
                    if (value) n += snprintf(buf + n, sizeof buf - n, "%s=%s\n", key, value);
                    continue;
                }
            }
            n += snprintf(buf + n, sizeof buf - n, "%s", line);
        }
        fclose(f);
    }
    if (!done && value)
    {
        if (n > 0 && buf[n - 1] != '\n') buf[n++] = '\n';
        if (!in) n += snprintf(buf + n, sizeof buf - n, "[%s]\n", section);
        n += snprintf(buf + n, sizeof buf - n, "%s=%s\n", key, value);
    }
    if (n >= sizeof buf || !(f = fopen(path, "w"))) return 0;
    fputs(buf, f);
    fclose(f);
    return 1;
}
