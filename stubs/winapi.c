/*
 * Stand-in for the Windows host's user32.dll and shell32.dll, so that the tray's option
 * clicks can run under Mono; it is not a part of the program. Built twice, as
 * libuser32.so and libshell32.so, beside the test assemblies, where Mono finds them for
 * DllImport("user32.dll") and DllImport("shell32.dll"). There is no shell to notify here,
 * so both calls only report success.
 */
#include <stdint.h>

intptr_t SendMessageTimeout(intptr_t hWnd, uint32_t msg, uintptr_t wParam, int32_t lParam,
                            uint32_t flags, uint32_t timeout, uintptr_t *result)
{
    *result = 0;
    return 1;
}

void SHChangeNotify(int32_t eventId, uint32_t flags, intptr_t item1, intptr_t item2)
{
}
