/*
 * STAND-IN for the Windows calls the program makes into kernel32, user32 and dwmapi, for running
 * it under Mono on Linux (Program.exe.config maps those DLL names to this library).
 *
 * kernel32: the three loader calls ThaiOcr makes, over dlopen, dlsym and dlclose.
 * user32 and dwmapi: Windows' window manager isn't here, so the calls answer from the X11
 * display named by DISPLAY, where a Mono Control.Handle is the X11 id of the control's client
 * window. A window's "top-level" is its ancestor that is a child of the root window. Only the
 * calls the program makes are here; X11 has no display affinity, so that call always refuses.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/shape.h>
#include <X11/extensions/XRes.h>

typedef int BOOL;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;
typedef BOOL (*EnumProc)(void *hwnd, void *data);

/* ---- kernel32 ---- */

void *LoadLibraryExW(const uint16_t *path, void *file, uint32_t flags)
{
    /* The UTF-16 path is turned into UTF-8 for dlopen. */
    size_t n = 0;
    while (path[n]) n++;
    char *utf8 = malloc(n * 3 + 1), *o = utf8;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = path[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00); }
        if (c < 0x80) *o++ = c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
        else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 63); *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
    }
    *o = 0;
    void *module = dlopen(utf8, RTLD_NOW | RTLD_GLOBAL);
    free(utf8);
    return module;
}

void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

BOOL FreeLibrary(void *module) { return dlclose(module) == 0; }

/* ---- the X11 display ---- */

static Display *dpy;
static Window root;
static pthread_mutex_t lock;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static int failed;
static int (*previous)(Display *, XErrorEvent *);

/* Errors on this library's own connection are recorded, not fatal; others go on as before. */
static int on_error(Display *d, XErrorEvent *e)
{
    if (d == dpy) { failed = 1; return 0; }
    return previous ? previous(d, e) : 0;
}

static void open_display(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&lock, &a);
    dpy = XOpenDisplay(NULL);
    if (dpy) root = DefaultRootWindow(dpy);
}

/* Every call runs between enter and leave, which hold the lock and clear the error flag. */
static int enter(void)
{
    pthread_once(&once, open_display);
    if (!dpy) return 0;
    pthread_mutex_lock(&lock);
    /* Mono installs its own handler when its windowing starts; ours goes back in front of it. */
    int (*current)(Display *, XErrorEvent *) = XSetErrorHandler(on_error);
    if (current != on_error) previous = current;
    failed = 0;
    return 1;
}

static void leave(void) { XSync(dpy, False); pthread_mutex_unlock(&lock); }

static Window win(void *hwnd) { return (Window)(uintptr_t)hwnd; }

static Window top_level(Window w)
{
    Window r, parent, *kids;
    unsigned int n;
    while (w && w != root) {
        if (!XQueryTree(dpy, w, &r, &parent, &kids, &n)) return 0;
        if (kids) XFree(kids);
        if (parent == root) return w;
        w = parent;
    }
    return 0;
}

static int attributes(Window w, XWindowAttributes *wa)
{
    if (!w) return 0;
    int ok = XGetWindowAttributes(dpy, w, wa);
    XSync(dpy, False);
    return ok && !failed;
}

static Atom atom(const char *name) { return XInternAtom(dpy, name, False); }

/* Reads up to max 32-bit items of a property, from the window or else its top-level. */
static int property(Window w, const char *name, Atom type, long *out, int max)
{
    Window t = top_level(w);
    for (int pass = 0; pass < 2; pass++) {
        Window from = pass ? t : w;
        if (!from || (pass && t == w)) continue;
        Atom got; int format; unsigned long count, after; unsigned char *data = NULL;
        if (XGetWindowProperty(dpy, from, atom(name), 0, max, False, type, &got, &format, &count, &after, &data) == Success && data && count > 0) {
            int n = (int)count < max ? (int)count : max;
            for (int i = 0; i < n; i++) out[i] = ((long *)data)[i];
            XFree(data);
            return n;
        }
        if (data) XFree(data);
    }
    return 0;
}

static int has_state(Window w, const char *state)
{
    long states[32];
    int n = property(w, "_NET_WM_STATE", XA_ATOM, states, 32);
    for (int i = 0; i < n; i++) if ((Atom)states[i] == atom(state)) return 1;
    return 0;
}

/* The window's rectangle on the root window. */
static int screen_rect(Window w, RECT *rect)
{
    XWindowAttributes wa;
    Window child;
    int x, y;
    if (!attributes(w, &wa) || !XTranslateCoordinates(dpy, w, root, 0, 0, &x, &y, &child)) return 0;
    rect->left = x; rect->top = y; rect->right = x + wa.width; rect->bottom = y + wa.height;
    return 1;
}

/* ---- user32 ---- */

void *GetForegroundWindow(void)
{
    if (!enter()) return 0;
    long active = 0;
    Window w;
    int revert;
    if (!property(root, "_NET_ACTIVE_WINDOW", XA_WINDOW, &active, 1) || !active) {
        XGetInputFocus(dpy, &w, &revert);
        active = w > PointerRoot ? (long)w : 0;
    }
    leave();
    return (void *)(uintptr_t)active;
}

BOOL SetForegroundWindow(void *hwnd)
{
    if (!enter()) return 0;
    Window w = win(hwnd), t = top_level(w);
    if (t) XRaiseWindow(dpy, t);
    XSetInputFocus(dpy, w, RevertToParent, CurrentTime);
    XSync(dpy, False);
    BOOL ok = t && !failed;
    leave();
    return ok;
}

BOOL IsWindow(void *hwnd)
{
    if (!enter()) return 0;
    XWindowAttributes wa;
    BOOL ok = attributes(win(hwnd), &wa);
    leave();
    return ok;
}

BOOL IsWindowVisible(void *hwnd)
{
    if (!enter()) return 0;
    XWindowAttributes wa;
    BOOL ok = attributes(win(hwnd), &wa) && wa.map_state == IsViewable;
    leave();
    return ok;
}

BOOL IsIconic(void *hwnd)
{
    if (!enter()) return 0;
    long state = 0;
    /* WM_STATE 3 is IconicState. */
    BOOL iconic = property(win(hwnd), "WM_STATE", AnyPropertyType, &state, 1) && state == 3;
    leave();
    return iconic;
}

/* 0 hides; any other value shows, and 9 (restore) also raises. Answers whether it was visible. */
BOOL ShowWindow(void *hwnd, int how)
{
    if (!enter()) return 0;
    Window w = win(hwnd);
    XWindowAttributes wa;
    BOOL was = attributes(w, &wa) && wa.map_state == IsViewable;
    if (how == 0) XUnmapWindow(dpy, w);
    else if (how == 9) XMapRaised(dpy, w);
    else XMapWindow(dpy, w);
    leave();
    return was;
}

BOOL GetClientRect(void *hwnd, RECT *rect)
{
    if (!enter()) return 0;
    XWindowAttributes wa;
    BOOL ok = attributes(win(hwnd), &wa);
    if (ok) { rect->left = rect->top = 0; rect->right = wa.width; rect->bottom = wa.height; }
    leave();
    return ok;
}

BOOL ClientToScreen(void *hwnd, POINT *p)
{
    if (!enter()) return 0;
    Window child;
    int x, y;
    BOOL ok = XTranslateCoordinates(dpy, win(hwnd), root, p->x, p->y, &x, &y, &child);
    XSync(dpy, False);
    ok = ok && !failed;
    if (ok) { p->x = x; p->y = y; }
    leave();
    return ok;
}

/* The outer rectangle: that of the top-level that holds the window. */
BOOL GetWindowRect(void *hwnd, RECT *rect)
{
    if (!enter()) return 0;
    BOOL ok = screen_rect(top_level(win(hwnd)), rect);
    leave();
    return ok;
}

uint32_t GetWindowThreadProcessId(void *hwnd, uint32_t *pid)
{
    *pid = 0;
    if (!enter()) return 0;
    long value = 0;
    Window w = win(hwnd);
    if (property(w, "_NET_WM_PID", XA_CARDINAL, &value, 1)) *pid = (uint32_t)value;
    else {
        /* No _NET_WM_PID: ask the X-Resource extension which client made the window. */
        XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
        long count = 0;
        XResClientIdValue *ids = NULL;
        if (XResQueryClientIds(dpy, 1, &spec, &count, &ids) == Success) {
            for (long i = 0; i < count; i++) {
                pid_t p = XResGetClientPid(&ids[i]);
                if (p > 0) *pid = (uint32_t)p;
            }
            XResClientIdsDestroy(count, ids);
        }
    }
    leave();
    return *pid;
}

/* The top-level windows, topmost first, as Windows enumerates them. */
BOOL EnumWindows(EnumProc each, void *data)
{
    if (!enter()) return 0;
    Window r, parent, *kids = NULL;
    unsigned int n = 0;
    XQueryTree(dpy, root, &r, &parent, &kids, &n);
    leave();
    /* The lock is let go before calling back, so the callback may make calls of its own. */
    for (unsigned int i = n; i-- > 0;)
        if (!each((void *)(uintptr_t)kids[i], data)) break;
    if (kids) XFree(kids);
    return 1;
}

/* Only 3 (GW_HWNDPREV): the top-level just above the window's top-level, or 0 at the top. */
void *GetWindow(void *hwnd, uint32_t command)
{
    if (command != 3 || !enter()) return 0;
    Window t = top_level(win(hwnd)), r, parent, *kids = NULL, above = 0;
    unsigned int n = 0;
    if (t && XQueryTree(dpy, root, &r, &parent, &kids, &n))
        for (unsigned int i = 0; i + 1 < n; i++) if (kids[i] == t) { above = kids[i + 1]; break; }
    if (kids) XFree(kids);
    leave();
    return (void *)(uintptr_t)above;
}

#define WS_EX_TOPMOST 0x8
#define WS_EX_TRANSPARENT 0x20

/* Only -20, the extended style: WS_EX_TOPMOST from _NET_WM_STATE_ABOVE, WS_EX_TRANSPARENT from an
 * empty input shape. */
int32_t GetWindowLong(void *hwnd, int index)
{
    if (index != -20 || !enter()) return 0;
    Window w = win(hwnd);
    int32_t style = has_state(w, "_NET_WM_STATE_ABOVE") ? WS_EX_TOPMOST : 0;
    int count = -1, ordering;
    XRectangle *rects = XShapeGetRectangles(dpy, w, ShapeInput, &count, &ordering);
    if (rects) XFree(rects);
    if (count == 0) style |= WS_EX_TRANSPARENT;
    leave();
    return style;
}

static void set_above(Window w, int on)
{
    Atom state = atom("_NET_WM_STATE"), above = atom("_NET_WM_STATE_ABOVE");
    long states[32];
    int n = property(w, "_NET_WM_STATE", XA_ATOM, states, 31), m = 0;
    for (int i = 0; i < n; i++) if ((Atom)states[i] != above) states[m++] = states[i];
    if (on) states[m++] = (long)above;
    XChangeProperty(dpy, w, state, XA_ATOM, 32, PropModeReplace, (unsigned char *)states, m);
    /* A running window manager learns of it by the standard request too. */
    XEvent e = { 0 };
    e.xclient.type = ClientMessage; e.xclient.window = w; e.xclient.message_type = state; e.xclient.format = 32;
    e.xclient.data.l[0] = on ? 1 : 0; e.xclient.data.l[1] = (long)above; e.xclient.data.l[3] = 1;
    XSendEvent(dpy, root, False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
}

/* Only -20. WS_EX_TRANSPARENT empties the input shape of the window and its top-level, so clicks
 * fall through to what lies below; clearing it gives them back their whole shape. WS_EX_TOPMOST
 * sets _NET_WM_STATE_ABOVE. Answers the style it had. */
int32_t SetWindowLong(void *hwnd, int index, int32_t value)
{
    int32_t was = GetWindowLong(hwnd, index);
    if (index != -20 || !enter()) return 0;
    Window w = win(hwnd), t = top_level(w);
    Window both[2] = { w, t };
    for (int i = 0; i < 2; i++) {
        if (!both[i] || (i == 1 && t == w)) continue;
        if (value & WS_EX_TRANSPARENT) XShapeCombineRectangles(dpy, both[i], ShapeInput, 0, 0, NULL, 0, ShapeSet, Unsorted);
        else XShapeCombineMask(dpy, both[i], ShapeInput, 0, 0, None, ShapeSet);
    }
    if (t && ((value ^ was) & WS_EX_TOPMOST)) set_above(t, value & WS_EX_TOPMOST);
    leave();
    return was;
}

/* HWND_TOPMOST (-1) raises the top-level and keeps _NET_WM_STATE_ABOVE on it; HWND_NOTOPMOST (-2)
 * takes that off. Flags 1 (no size) and 2 (no move) leave the geometry as it is. */
BOOL SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, uint32_t flags)
{
    if (!enter()) return 0;
    Window t = top_level(win(hwnd));
    if (t) {
        if ((intptr_t)after == -1 || (intptr_t)after == -2) set_above(t, (intptr_t)after == -1);
        if ((intptr_t)after == -1) XRaiseWindow(dpy, t);
        if (!(flags & 2)) XMoveWindow(dpy, t, x, y);
        if (!(flags & 1)) XResizeWindow(dpy, t, cx, cy);
        XSync(dpy, False);
    }
    BOOL ok = t && !failed;
    leave();
    return ok;
}

/* The window's pixels as they stand on the screen, drawn into the HDC, which under Mono is the
 * libgdiplus Graphics pointer. */
BOOL PrintWindow(void *hwnd, void *hdc, uint32_t flags)
{
    static int (*from_scan0)(int, int, int, int, unsigned char *, void **);
    static int (*draw)(void *, void *, int, int);
    static int (*dispose)(void *);
    static int (*release_dc)(void *, void *);
    static int (*get_dc)(void *, void **);
    if (!from_scan0) {
        void *gdip = dlopen("libgdiplus.so.0", RTLD_NOW);
        if (!gdip) return 0;
        release_dc = (int (*)(void *, void *))dlsym(gdip, "GdipReleaseDC");
        get_dc = (int (*)(void *, void **))dlsym(gdip, "GdipGetDC");
        dispose = (int (*)(void *))dlsym(gdip, "GdipDisposeImage");
        draw = (int (*)(void *, void *, int, int))dlsym(gdip, "GdipDrawImageI");
        from_scan0 = (int (*)(int, int, int, int, unsigned char *, void **))dlsym(gdip, "GdipCreateBitmapFromScan0");
    }
    if (!from_scan0 || !draw || !dispose || !release_dc || !get_dc || !enter()) return 0;
    XWindowAttributes wa;
    XImage *image = NULL;
    Window w = win(hwnd);
    if (attributes(w, &wa) && wa.map_state == IsViewable) {
        image = XGetImage(dpy, w, 0, 0, wa.width, wa.height, AllPlanes, ZPixmap);
        XSync(dpy, False);
    }
    leave();
    if (!image) return 0;
    BOOL ok = 0;
    if (image->bits_per_pixel == 32) {
        void *bitmap = NULL;
        /* X stores blue, green, red and an unused byte; with that byte made opaque the rows are
         * PixelFormat32bppARGB (0x26200A). */
        for (int y = 0; y < image->height; y++)
            for (int x = 0; x < image->width; x++) image->data[y * image->bytes_per_line + x * 4 + 3] = (char)0xFF;
        if (from_scan0(image->width, image->height, image->bytes_per_line, 0x26200A, (unsigned char *)image->data, &bitmap) == 0) {
            /* The Graphics is busy while its HDC is out: it is let go for the drawing and
             * taken again, so the caller's ReleaseHdc still finds it out. */
            void *again;
            release_dc(hdc, hdc);
            ok = draw(hdc, bitmap, 0, 0) == 0;
            get_dc(hdc, &again);
            dispose(bitmap);
        }
    }
    XDestroyImage(image);
    return ok;
}

/* X11 has nothing that keeps a window out of screen captures. */
BOOL SetWindowDisplayAffinity(void *hwnd, uint32_t affinity) { return 0; }

BOOL SetProcessDPIAware(void) { return 1; }

/* Mouse buttons from the pointer, keys from the keymap; the high bit is set while down. */
int16_t GetAsyncKeyState(int key)
{
    if (!enter()) return 0;
    int down = 0;
    if (key == 1 || key == 2 || key == 4 || key == 5 || key == 6) {
        Window r, c; int rx, ry, x, y; unsigned int mask = 0;
        XQueryPointer(dpy, root, &r, &c, &rx, &ry, &x, &y, &mask);
        unsigned int button = key == 1 ? Button1Mask : key == 2 ? Button3Mask : key == 4 ? Button2Mask : key == 5 ? Button4Mask : Button5Mask;
        down = (mask & button) != 0;
    } else {
        KeySym sym = 0;
        if ((key >= '0' && key <= '9') || (key >= 'A' && key <= 'Z')) sym = key >= 'A' ? XK_a + (key - 'A') : XK_0 + (key - '0');
        else if (key >= 0x70 && key <= 0x87) sym = XK_F1 + (key - 0x70);
        else switch (key) {
            case 0x08: sym = XK_BackSpace; break; case 0x09: sym = XK_Tab; break; case 0x0D: sym = XK_Return; break;
            case 0x10: case 0xA0: sym = XK_Shift_L; break; case 0xA1: sym = XK_Shift_R; break;
            case 0x11: case 0xA2: sym = XK_Control_L; break; case 0xA3: sym = XK_Control_R; break;
            case 0x12: case 0xA4: sym = XK_Alt_L; break; case 0xA5: sym = XK_Alt_R; break;
            case 0x1B: sym = XK_Escape; break; case 0x20: sym = XK_space; break;
            case 0x25: sym = XK_Left; break; case 0x26: sym = XK_Up; break; case 0x27: sym = XK_Right; break; case 0x28: sym = XK_Down; break;
            case 0x2E: sym = XK_Delete; break;
        }
        KeyCode code = sym ? XKeysymToKeycode(dpy, sym) : 0;
        char keys[32];
        if (code) { XQueryKeymap(dpy, keys); down = (keys[code / 8] >> (code % 8)) & 1; }
    }
    leave();
    return down ? (int16_t)0x8000 : 0;
}

/* ---- dwmapi ---- */

/* 14 (DWMWA_CLOAKED): never cloaked. 9 (DWMWA_EXTENDED_FRAME_BOUNDS): the outer rectangle. */
int32_t DwmGetWindowAttribute(void *hwnd, int attribute, void *value, int size)
{
    if (attribute == 14 && size >= 4) { *(int32_t *)value = 0; return 0; }
    if (attribute == 9 && size >= (int)sizeof(RECT)) return GetWindowRect(hwnd, (RECT *)value) ? 0 : (int32_t)0x80004005;
    return (int32_t)0x80070057;
}
