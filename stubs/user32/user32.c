/* Stands in for the two window-menu calls of Windows' user32.dll that the installer UI (002)
 * makes to take Close off its window menu while a job runs. A window here has no Windows system
 * menu: GetSystemMenu finds none and DeleteMenu removes nothing, as user32 answers for a window
 * without one. Built into bin/libuser32.so, which Mono loads for [DllImport("user32.dll")]. */
#include <stdint.h>

void *GetSystemMenu(void *hwnd, int32_t bRevert)
{
    (void)hwnd;
    (void)bRevert;
    return 0;
}

int32_t DeleteMenu(void *hMenu, uint32_t uPosition, uint32_t uFlags)
{
    (void)hMenu;
    (void)uPosition;
    (void)uFlags;
    return 0;
}
