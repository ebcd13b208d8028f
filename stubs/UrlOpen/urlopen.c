/*
 * Stand-in for the Windows shell's handing of a URL to the system browser, which Mono 6.8 lacks:
 * its Process.Start(url) looks for an executable named like the URL and, finding none, never
 * reaches its xdg-open fallback. Loaded with LD_PRELOAD into mono (start.sh, test.sh), this makes
 * such a URL path look like an executable and runs xdg-open with the URL in its place.
 * Build: gcc -shared -fPIC -o liburlopen.so urlopen.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

static const char *url_in(const char *path)
{
    const char *scheme = path ? strstr(path, "://") : NULL;
    if (scheme == NULL)
        return NULL;
    while (scheme > path && scheme[-1] != '/')
        scheme--;
    return scheme;
}

int access(const char *path, int mode)
{
    static int (*real)(const char *, int);
    if (url_in(path))
        return 0;
    if (!real)
        real = dlsym(RTLD_NEXT, "access");
    return real(path, mode);
}

int stat(const char *path, struct stat *buf)
{
    static int (*real)(const char *, struct stat *);
    if (url_in(path)) {
        memset(buf, 0, sizeof *buf);
        buf->st_mode = S_IFREG | 0755;
        return 0;
    }
    if (!real)
        real = dlsym(RTLD_NEXT, "stat");
    return real(path, buf);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real)(const char *, char *const[], char *const[]);
    const char *url = url_in(path);
    if (!real)
        real = dlsym(RTLD_NEXT, "execve");
    if (url) {
        char *const args[] = { "xdg-open", (char *)url, NULL };
        return real("/usr/bin/xdg-open", args, envp);
    }
    return real(path, argv, envp);
}
