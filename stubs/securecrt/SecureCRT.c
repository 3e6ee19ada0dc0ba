/* Stand-in for the SecureCRT terminal program. Built by run-tests into stubs/securecrt/SecureCRT.
 * It records its arguments, one run a line separated by spaces, in the file named by SECURECRT_LOG
 * (default ~/securecrt-args.log), then stays open for SECURECRT_SESSION_SECONDS seconds (default
 * 5), as the program stays open while its session runs. */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char path[4096];
    const char *log = getenv("SECURECRT_LOG");
    const char *seconds = getenv("SECURECRT_SESSION_SECONDS");

    if (log == NULL) {
        snprintf(path, sizeof path, "%s/securecrt-args.log", getenv("HOME"));
        log = path;
    }

    FILE *file = fopen(log, "a");
    if (file == NULL) {
        return 1;
    }

    for (int i = 1; i < argc; i++) {
        fprintf(file, i > 1 ? " %s" : "%s", argv[i]);
    }

    fputc('\n', file);
    fclose(file);
    sleep(seconds == NULL ? 5 : atoi(seconds));
    return 0;
}
