/* Test double for EasiCamera.exe, put beside the guardian by the tests: appends a line with its
   arguments to calls.txt in its own folder, then stays for the seconds EASICAMERA_DOUBLE_SECONDS
   names (none by default, as the WPF program ends at once here); asked to close meanwhile (SIGTERM,
   which Mono's CloseMainWindow sends), it appends "closed" and ends. */
#include <signal.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

static char calls[4096];

static void append(const char *text)
{
    FILE *file = fopen(calls, "a");
    fputs(text, file);
    fputs("\n", file);
    fclose(file);
}

static void on_close(int signal_number)
{
    append("closed");
    _exit(0);
}

int main(int argc, char **argv)
{
    char line[4096] = "";
    ssize_t length = readlink("/proc/self/exe", calls, sizeof calls - 16);
    calls[length] = 0;
    strcpy(strrchr(calls, '/') + 1, "calls.txt");
    for (int i = 1; i < argc; i++)
    {
        strncat(line, argv[i], sizeof line - strlen(line) - 2);
        if (i < argc - 1) strcat(line, " ");
    }
    signal(SIGTERM, on_close);
    append(line);
    const char *seconds = getenv("EASICAMERA_DOUBLE_SECONDS");
    sleep(seconds ? atoi(seconds) : 0);
    return 0;
}
