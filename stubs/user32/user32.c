/* Stand-in for the Windows user32.dll calls the console makes, answered by the X server.
   Built as libuser32.so, which Mono loads for [DllImport("user32.dll")]. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <stdint.h>
#include <string.h>

typedef struct { int left, top, right, bottom; } RECT;

static Display *display(void)
{
    static Display *d;
    if (!d)
        d = XOpenDisplay(NULL);
    return d;
}

/* While VK_CONTROL (0x11) or VK_MENU (0x12) is held down: 0x8001 at the first query since it
   went down, 0x8000 after that; else 0. */
short GetAsyncKeyState(int vk)
{
    static int queried[2];
    KeySym syms[2];
    char keys[32];
    int i;
    if (vk == 0x11) { syms[0] = XK_Control_L; syms[1] = XK_Control_R; }
    else if (vk == 0x12) { syms[0] = XK_Alt_L; syms[1] = XK_Alt_R; }
    else return 0;
    XQueryKeymap(display(), keys);
    for (i = 0; i < 2; i++) {
        KeyCode kc = XKeysymToKeycode(display(), syms[i]);
        if (kc && (keys[kc / 8] & (1 << (kc % 8)))) {
            short state = queried[vk - 0x11] ? (short)0x8000 : (short)0x8001;
            queried[vk - 0x11] = 1;
            return state;
        }
    }
    queried[vk - 0x11] = 0;
    return 0;
}

static Window find(Window w, const char *title)
{
    Window root, parent, *children, found = 0;
    unsigned int n, i;
    char *name = NULL;
    if (XFetchName(display(), w, &name) && name) {
        if (strcmp(name, title) == 0)
            found = w;
        XFree(name);
    }
    if (!found && XQueryTree(display(), w, &root, &parent, &children, &n)) {
        for (i = 0; i < n && !found; i++)
            found = find(children[i], title);
        if (children)
            XFree(children);
    }
    return found;
}

/* The first window named title; the class is ignored. */
void *FindWindow(const char *cls, const char *title)
{
    (void)cls;
    return (void *)(uintptr_t)find(DefaultRootWindow(display()), title);
}

int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned int flags)
{
    Window w = (Window)(uintptr_t)hwnd;
    (void)after;
    XMoveWindow(display(), w, x, y);
    if (!(flags & 0x1)) /* SWP_NOSIZE */
        XResizeWindow(display(), w, cx, cy);
    XFlush(display());
    return 1;
}

int GetWindowRect(void *hwnd, RECT *r)
{
    Window w = (Window)(uintptr_t)hwnd, child;
    XWindowAttributes a;
    if (!XGetWindowAttributes(display(), w, &a))
        return 0;
    XTranslateCoordinates(display(), w, a.root, 0, 0, &r->left, &r->top, &child);
    r->right = r->left + a.width;
    r->bottom = r->top + a.height;
    return 1;
}
