/*
 * Stand-in for the Windows desktop (user32.dll) under X11: the calls that EasyTime's recorder
 * makes, answered from the X server named by DISPLAY. Built as libuser32.so, which Mono loads for
 * "user32.dll". A window handle is the X id of a top-level window.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/extensions/scrnsaver.h>

#define SPI_GETSCREENSAVERRUNNING 0x0072

typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;

static Display *display(void) {
    static Display *d;
    if (!d) d = XOpenDisplay(NULL);
    return d;
}

/* The top-level window that holds the input focus: the focused window or its nearest ancestor that
 * a window manager marked with WM_STATE, else its ancestor just below the root. */
void *GetForegroundWindow(void) {
    Display *d = display();
    Window focus, root, parent, *children;
    unsigned int count;
    int revert, properties;
    Atom wmState;
    if (!d) return NULL;
    wmState = XInternAtom(d, "WM_STATE", False);
    XGetInputFocus(d, &focus, &revert);
    if (focus == None || focus == PointerRoot) return NULL;
    for (;;) {
        Atom *names = XListProperties(d, focus, &properties);
        for (int i = 0; i < properties; i++) {
            if (names[i] == wmState) {
                XFree(names);
                return (void *)(uintptr_t)focus;
            }
        }
        if (names) XFree(names);
        if (!XQueryTree(d, focus, &root, &parent, &children, &count)) return NULL;
        if (children) XFree(children);
        if (focus == root) return NULL;
        if (parent == root) return (void *)(uintptr_t)focus;
        focus = parent;
    }
}

/* The window's _NET_WM_NAME, else its WM_NAME, as UTF-8; returns its length. */
int GetWindowText(void *hWnd, char *text, int maxCount) {
    Display *d = display();
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *name = NULL;
    XTextProperty property;
    if (!d || !hWnd || maxCount < 1) return 0;
    text[0] = '\0';
    if (XGetWindowProperty(d, (Window)(uintptr_t)hWnd, XInternAtom(d, "_NET_WM_NAME", False), 0, 1024,
                           False, XInternAtom(d, "UTF8_STRING", False), &type, &format, &count, &after, &name) == Success
        && name && count > 0) {
        strncat(text, (char *)name, maxCount - 1);
    } else if (XGetWMName(d, (Window)(uintptr_t)hWnd, &property) && property.value) {
        strncat(text, (char *)property.value, maxCount - 1);
        XFree(property.value);
    }
    if (name) XFree(name);
    return (int)strlen(text);
}

/* The window's _NET_WM_PID as the process id; returns 0, the thread id being unknown. */
uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *processId) {
    Display *d = display();
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *pid = NULL;
    *processId = 0;
    if (d && hWnd && XGetWindowProperty(d, (Window)(uintptr_t)hWnd, XInternAtom(d, "_NET_WM_PID", False), 0, 1,
                                        False, XA_CARDINAL, &type, &format, &count, &after, &pid) == Success
        && pid && count > 0) {
        *processId = (uint32_t)*(unsigned long *)pid;
    }
    if (pid) XFree(pid);
    return 0;
}

static XScreenSaverInfo *saver_info(void) {
    static XScreenSaverInfo *info;
    Display *d = display();
    int event, error;
    if (!d || !XScreenSaverQueryExtension(d, &event, &error)) return NULL;
    if (!info) info = XScreenSaverAllocInfo();
    return XScreenSaverQueryInfo(d, DefaultRootWindow(d), info) ? info : NULL;
}

/* The time of the last input, in the milliseconds since boot that Environment.TickCount counts. */
int GetLastInputInfo(LASTINPUTINFO *lastInput) {
    XScreenSaverInfo *info = saver_info();
    struct timespec now;
    if (!info) return 0;
    clock_gettime(CLOCK_MONOTONIC, &now);
    lastInput->dwTime = (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000 - info->idle);
    return 1;
}

/* Only SPI_GETSCREENSAVERRUNNING: whether the X screen saver is on. */
int SystemParametersInfo(uint32_t action, uint32_t param, int *value, uint32_t winIni) {
    XScreenSaverInfo *info;
    if (action != SPI_GETSCREENSAVERRUNNING || !(info = saver_info())) return 0;
    *value = info->state == ScreenSaverOn;
    return 1;
}
