/* A stand-in for Windows' user32 on Linux/X11: the two functions Form1 calls, built as libuser32.so.
 * mouse_event presses and releases the left button on the X display ($DISPLAY) through XTest;
 * GetAsyncKeyState tells whether a function key (VK_F1 0x70 to VK_F24 0x87) is down right now. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004
#define VK_F1 0x70
#define VK_F24 0x87

static Display *display;

static Display *open_display(void)
{
	if (!display)
		display = XOpenDisplay(NULL);
	return display;
}

void mouse_event(unsigned int dwflags, unsigned int dx, unsigned int dy, unsigned int cbuttons, unsigned long dwExtraInfo)
{
	Display *d = open_display();
	if (!d)
		return;
	if (dwflags & MOUSEEVENTF_LEFTDOWN)
		XTestFakeButtonEvent(d, Button1, True, CurrentTime);
	if (dwflags & MOUSEEVENTF_LEFTUP)
		XTestFakeButtonEvent(d, Button1, False, CurrentTime);
	XFlush(d);
}

int GetAsyncKeyState(int vKey)
{
	Display *d = open_display();
	char keys[32];
	KeyCode code;
	if (!d || vKey < VK_F1 || vKey > VK_F24)
		return 0;
	code = XKeysymToKeycode(d, XK_F1 + (vKey - VK_F1));
	if (!code)
		return 0;
	XQueryKeymap(d, keys);
	return (keys[code / 8] & (1 << (code % 8))) ? 0x8000 : 0;
}
