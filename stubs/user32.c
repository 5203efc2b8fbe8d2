/* Stand-in for Windows' user32.dll on this machine (Mono loads it as libuser32.so): SendInput prints
   each key event. As Windows does, it sends nothing and returns 0 when cbSize is not the size of its
   INPUT. */
#include <stdint.h>
#include <stdio.h>

typedef struct { int32_t dx, dy; uint32_t mouseData, dwFlags, time; uintptr_t dwExtraInfo; } MOUSEINPUT;
typedef struct { uint16_t wVk, wScan; uint32_t dwFlags, time; uintptr_t dwExtraInfo; } KEYBDINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; } u; } INPUT;

#define INPUT_KEYBOARD 1
#define KEYEVENTF_KEYUP 0x0002

uint32_t SendInput(uint32_t count, const INPUT *inputs, int32_t size)
{
    if (size != (int32_t)sizeof(INPUT))
        return 0;
    for (uint32_t i = 0; i < count; i++)
        if (inputs[i].type == INPUT_KEYBOARD)
            printf("[user32] key 0x%02X %s\n", inputs[i].u.ki.wVk, inputs[i].u.ki.dwFlags & KEYEVENTF_KEYUP ? "up" : "down");
    fflush(stdout);
    return count;
}
