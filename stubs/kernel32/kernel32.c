/*
 * Stand-in for Windows' kernel32.dll under Mono on Linux: the three functions that PCSystemTime
 * (IxmebexTime) and GenerateTimeProvider (Generate2) import. The performance counter is the real monotonic
 * clock in nanoseconds; SetSystemTime never changes this machine's clock and reports failure,
 * as Windows does without the privilege to set the time.
 * Build: gcc -shared -fPIC -o libKernel32.so stubs/kernel32/kernel32.c
 * Mapped by <dllmap dll="i:kernel32.dll" target="libKernel32.so" os="!windows"/>.
 */
#include <stdint.h>
#include <time.h>

/* BOOL QueryPerformanceCounter(LARGE_INTEGER *count): the monotonic clock in nanoseconds. */
int QueryPerformanceCounter(int64_t *count)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
        return 0;
    *count = (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
    return 1;
}

/* BOOL QueryPerformanceFrequency(LARGE_INTEGER *frequency): counts per second. */
int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

/* BOOL SetSystemTime(const SYSTEMTIME *st): leaves the clock alone and fails. */
int SetSystemTime(const void *st)
{
    (void)st;
    return 0;
}
