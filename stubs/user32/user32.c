/*
 * Stand-in for the Windows desktop: the user32 functions that the program calls, done over
 * X11 (Xlib) on real X windows, so that it runs under Mono on Linux. Built as libUser32.so
 * (for [DllImport("User32")]) and libuser32.so (for "user32.dll").
 *
 * A handle is the X id of a top-level client window (one in the root's _NET_CLIENT_LIST);
 * the root window plays the desktop window, which comes last in Z order. Z order is the
 * X server's: the root's children (the window manager's frames) from bottom to top.
 * Window styles are kept in a CARDINAL property of the top-level window, so that what one
 * process stores another reads.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define GWL_HWNDPARENT (-8)
#define GWL_STYLE (-16)
#define GWL_EXSTYLE (-20)
#define GW_HWNDNEXT 2
#define SW_RESTORE 9

static Display *dpy;
static XErrorHandler previousErrorHandler;

/* A handle that is gone by now answers 0, as on Windows, instead of ending the process;
   errors on Mono's own connection still go to its handler. */
static int ignoreOwnErrors(Display *d, XErrorEvent *e)
{
	return d == dpy ? 0 : previousErrorHandler(d, e);
}

static Display *display(void)
{
	if (!dpy) {
		dpy = XOpenDisplay(NULL);
		previousErrorHandler = XSetErrorHandler(ignoreOwnErrors);
	}
	return dpy;
}

static Window root(void)
{
	return DefaultRootWindow(display());
}

static Atom atom(const char *name)
{
	return XInternAtom(display(), name, False);
}

/* The 32-bit items of a property, or NULL; the caller frees them with XFree. */
static unsigned long *readLongs(Window w, const char *name, Atom type, unsigned long *count)
{
	Atom actualType;
	int format;
	unsigned long after;
	unsigned char *data = NULL;
	*count = 0;
	if (XGetWindowProperty(display(), w, atom(name), 0, 1 << 16, False, type, &actualType, &format, count, &after, &data) != Success)
		return NULL;
	if (data && (format != 32 || *count == 0)) {
		XFree(data);
		data = NULL;
		*count = 0;
	}
	return (unsigned long *)data;
}

static unsigned long readLong(Window w, const char *name, Atom type)
{
	unsigned long count, value = 0, *items = readLongs(w, name, type, &count);
	if (items) {
		value = items[0];
		XFree(items);
	}
	return value;
}

static Window *clientList(unsigned long *count)
{
	return (Window *)readLongs(root(), "_NET_CLIENT_LIST", XA_WINDOW, count);
}

static int isClient(Window w)
{
	unsigned long count, i;
	Window *clients = clientList(&count);
	int found = 0;
	for (i = 0; i < count && !found; i++)
		found = clients[i] == w;
	if (clients)
		XFree(clients);
	return found;
}

static Window parentOf(Window w)
{
	Window rootReturn, parent = 0, *children = NULL;
	unsigned int count;
	if (!XQueryTree(display(), w, &rootReturn, &parent, &children, &count))
		return 0;
	if (children)
		XFree(children);
	return parent;
}

/* Whether the application set WM_PROTOCOLS on w, as it does on its own windows and a window
   manager does not on its frames. */
static int hasProtocols(Window w)
{
	Atom *protocols = NULL;
	int count = 0, found = XGetWMProtocols(display(), w, &protocols, &count);
	if (protocols)
		XFree(protocols);
	return found;
}

/* The top-level window that holds w: the client it lies in (Mono's Form.Handle is an inner
   window), or, where no client holds it yet (a form not shown, or one the window manager is
   still taking in), its highest ancestor below the root or the frame. */
static Window topLevel(Window w)
{
	Window parent;
	while (w && w != root() && !isClient(w)) {
		parent = parentOf(w);
		if (parent == root() || parent == 0 || !hasProtocols(parent))
			break;
		w = parent;
	}
	return w;
}

/* The ancestor of w just below the root: the window manager's frame of a client. */
static Window frameOf(Window w)
{
	Window parent;
	while (w && (parent = parentOf(w)) != root() && parent != 0)
		w = parent;
	return w;
}

/* The clients in Z order, from top to bottom. */
static Window *zOrder(unsigned long *count)
{
	Window rootReturn, parent, *frames = NULL, *order;
	unsigned int frameCount, f;
	unsigned long clientCount, c;
	Window *clients = clientList(&clientCount), *clientFrames = malloc((clientCount + 1) * sizeof(Window));
	*count = 0;
	order = malloc((clientCount + 1) * sizeof(Window));
	for (c = 0; c < clientCount; c++)
		clientFrames[c] = frameOf(clients[c]);
	if (clients && XQueryTree(display(), root(), &rootReturn, &parent, &frames, &frameCount)) {
		for (f = frameCount; f-- > 0;)
			for (c = 0; c < clientCount; c++)
				if (clientFrames[c] == frames[f])
					order[(*count)++] = clients[c];
	}
	free(clientFrames);
	if (frames)
		XFree(frames);
	if (clients)
		XFree(clients);
	return order;
}

static int isIconic(Window w)
{
	return readLong(w, "WM_STATE", atom("WM_STATE")) == IconicState;
}

/* The title: _NET_WM_NAME, else WM_NAME; the caller frees it with XFree. */
static char *title(Window w)
{
	Atom actualType;
	int format;
	unsigned long count, after;
	unsigned char *data = NULL;
	char *name = NULL;
	if (XGetWindowProperty(display(), w, atom("_NET_WM_NAME"), 0, 1 << 16, False, AnyPropertyType, &actualType, &format, &count, &after, &data) == Success && data && format == 8 && count)
		return (char *)data;
	if (data)
		XFree(data);
	XFetchName(display(), w, &name);
	return name;
}

static const char *styleProperty(int index)
{
	return index == GWL_STYLE ? "_USER32_STYLE" : index == GWL_EXSTYLE ? "_USER32_EXSTYLE" : NULL;
}

static uint32_t windowLong(Window w, int index)
{
	Window owner = 0;
	if (index == GWL_HWNDPARENT)
		return XGetTransientForHint(display(), w, &owner) ? (uint32_t)owner : 0;
	return styleProperty(index) ? (uint32_t)readLong(w, styleProperty(index), XA_CARDINAL) : 0;
}

static void activate(Window w)
{
	XEvent event;
	memset(&event, 0, sizeof event);
	event.xclient.type = ClientMessage;
	event.xclient.window = w;
	event.xclient.message_type = atom("_NET_ACTIVE_WINDOW");
	event.xclient.format = 32;
	event.xclient.data.l[0] = 2; /* source: a pager, which the window manager obeys */
	XSendEvent(display(), root(), False, SubstructureRedirectMask | SubstructureNotifyMask, &event);
	XFlush(display());
}

int GetWindowLong(void *hwnd, int index)
{
	return (int)windowLong(topLevel((Window)hwnd), index);
}

uint32_t GetWindowLongA(uint32_t hwnd, int index)
{
	return windowLong(topLevel(hwnd), index);
}

int SetWindowLong(void *hwnd, int index, int value)
{
	Window w = topLevel((Window)hwnd);
	int previous;
	unsigned long stored = (uint32_t)value;
	if (!styleProperty(index))
		return 0;
	previous = (int)windowLong(w, index);
	XChangeProperty(display(), w, atom(styleProperty(index)), XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&stored, 1);
	XFlush(display());
	return previous;
}

uint32_t GetForegroundWindow(void)
{
	return (uint32_t)readLong(root(), "_NET_ACTIVE_WINDOW", XA_WINDOW);
}

/* A client by class (WM_CLASS) and title, either of them NULL for any; the panel (a dock)
   answers to the taskbar's class, Shell_TrayWnd. */
int FindWindow(const char *className, const char *windowName)
{
	unsigned long count, i;
	Window *clients = clientList(&count), found = 0;
	for (i = 0; i < count && !found; i++) {
		XClassHint hint = { NULL, NULL };
		char *name = title(clients[i]);
		int classMatches = !className
			|| (XGetClassHint(display(), clients[i], &hint) && (!strcmp(hint.res_class, className) || !strcmp(hint.res_name, className)))
			|| (!strcmp(className, "Shell_TrayWnd") && readLong(clients[i], "_NET_WM_WINDOW_TYPE", XA_ATOM) == atom("_NET_WM_WINDOW_TYPE_DOCK"));
		if (classMatches && (!windowName || (name && !strcmp(name, windowName))))
			found = clients[i];
		if (hint.res_name)
			XFree(hint.res_name);
		if (hint.res_class)
			XFree(hint.res_class);
		if (name)
			XFree(name);
	}
	if (clients)
		XFree(clients);
	return (int)found;
}

/* The top child of the desktop: the top-most client, or the desktop itself where none is. */
uint32_t GetTopWindow(uint32_t hwnd)
{
	unsigned long count;
	Window *order = zOrder(&count), top = count ? order[0] : root();
	free(order);
	return (uint32_t)top;
}

/* GW_HWNDNEXT: the client just below hwnd; the desktop below the bottom-most one. */
uint32_t GetWindow(uint32_t hwnd, uint32_t flags)
{
	unsigned long count, i;
	Window *order, next = 0;
	if (flags != GW_HWNDNEXT || hwnd == root())
		return 0;
	order = zOrder(&count);
	for (i = 0; i < count; i++)
		if (order[i] == hwnd)
			next = i + 1 < count ? order[i + 1] : root();
	free(order);
	return (uint32_t)next;
}

/* Viewable, or minimized: Windows keeps a minimized window visible. */
uint32_t IsWindowVisible(uint32_t hwnd)
{
	XWindowAttributes attributes;
	if (!XGetWindowAttributes(display(), hwnd, &attributes))
		return 0;
	return attributes.map_state == IsViewable || isIconic(hwnd);
}

uint32_t GetParent(uint32_t hwnd)
{
	return hwnd == root() || isClient(hwnd) ? 0 : (uint32_t)parentOf(hwnd);
}

/* Copies at most cch - 1 bytes of the title and a NUL, and never more than the title. */
uint32_t GetWindowTextA(uint32_t hwnd, char *buffer, uint32_t cch)
{
	char *name = title(hwnd);
	size_t length = name ? strlen(name) : 0;
	if (length > cch - 1)
		length = cch - 1;
	if (cch) {
		memcpy(buffer, name ? name : "", length);
		buffer[length] = '\0';
	}
	if (name)
		XFree(name);
	return cch ? (uint32_t)length : 0;
}

uint32_t IsIconic(uint32_t hwnd)
{
	return isIconic(hwnd);
}

/* As on Windows, a minimized window is not restored by this; the window manager would. */
uint32_t SetForegroundWindow(uint32_t hwnd)
{
	if (!isIconic(hwnd))
		activate(hwnd);
	return 1;
}

/* SW_RESTORE maps a minimized window again and activates it; returns whether it was visible. */
uint32_t ShowWindow(uint32_t hwnd, int command)
{
	uint32_t wasVisible = IsWindowVisible(hwnd);
	if (command == SW_RESTORE) {
		XMapWindow(display(), hwnd);
		activate(hwnd);
	}
	return wasVisible;
}
