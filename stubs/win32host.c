/* Stand-in for the Windows host entries the program calls through Zalnodor.Win32.Win32API from user32.dll
   and comctl32.dll (and AutoScroller's SendMessage), for running under Mono on Linux. Mapped from those
   DLL names by <dllmap> in MusicEditorVx4.exe.config. (The kernel32 volume and file calls are answered by
   the player's-drive stand-in, PlayerDrive/winvolume.c.)

   user32:   the window messages go through Mono's own WinForms message queue: each call is handed to the
             internal System.Windows.Forms.XplatUI through the Mono embedding API (this library runs inside
             the mono process, whose runtime exports those functions).
   comctl32: the ImageList drag image calls succeed and keep the drag state; no image is drawn. */
#include <stdint.h>
#include <stdlib.h>

typedef int BOOL;

/* ---- Mono embedding API (resolved from the running mono process) ---- */
typedef struct _MonoObject MonoObject;
typedef struct _MonoDomain MonoDomain;
typedef struct _MonoImage MonoImage;
typedef struct _MonoClass MonoClass;
typedef struct _MonoMethod MonoMethod;
typedef struct _MonoClassField MonoClassField;
extern MonoDomain *mono_domain_get(void);
extern MonoImage *mono_image_loaded(const char *name);
extern MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
extern MonoMethod *mono_class_get_method_from_name(MonoClass *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
extern void *mono_object_unbox(MonoObject *obj);
extern MonoObject *mono_object_new(MonoDomain *domain, MonoClass *klass);
extern MonoClassField *mono_class_get_field_from_name(MonoClass *klass, const char *name);
extern void mono_field_get_value(MonoObject *obj, MonoClassField *field, void *value);
extern void mono_field_set_value(MonoObject *obj, MonoClassField *field, void *value);
extern MonoObject *mono_thread_current(void);
extern uint32_t mono_gchandle_new(MonoObject *obj, int pinned);
extern MonoObject *mono_gchandle_get_target(uint32_t gchandle);
extern void mono_gchandle_free(uint32_t gchandle);
extern void *mono_threads_enter_gc_unsafe_region(void **stackdata);
extern void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

static MonoClass *xplatui, *msg_class;

static MonoMethod *xplat(const char *name, int nparams)
{
	if (!xplatui) {
		MonoImage *swf = mono_image_loaded("System.Windows.Forms");
		if (!swf)
			return NULL;
		xplatui = mono_class_from_name(swf, "System.Windows.Forms", "XplatUI");
		msg_class = mono_class_from_name(swf, "System.Windows.Forms", "MSG");
		if (!xplatui || !msg_class) {
			xplatui = NULL;
			return NULL;
		}
	}
	return mono_class_get_method_from_name(xplatui, name, nparams);
}

/* Calls a static XplatUI method; NULL when it is missing or threw. */
static MonoObject *xcall(const char *name, int nparams, void **args, int *ok)
{
	MonoObject *exc = NULL, *ret;
	MonoMethod *m = xplat(name, nparams);
	*ok = 0;
	if (!m)
		return NULL;
	ret = mono_runtime_invoke(m, NULL, args, &exc);
	*ok = (exc == NULL);
	return exc ? NULL : ret;
}

/* ---- user32 ---- */

/* Win32API.MSG */
typedef struct {
	intptr_t hwnd;
	uint32_t message;
	intptr_t wParam;
	intptr_t lParam;
	uint32_t time;
	int32_t x, y;
} WIN32_MSG;

/* wParam and lParam are read as 32-bit values: the callers pass int (or small IntPtr values). */
intptr_t SendMessage(intptr_t hWnd, int32_t msg, int32_t wParam, int32_t lParam)
{
	intptr_t w = wParam, l = lParam;
	void *args[] = { &hWnd, &msg, &w, &l };
	int ok;
	MonoObject *ret = xcall("SendMessage", 4, args, &ok);
	return ret ? *(intptr_t *)mono_object_unbox(ret) : 0;
}

BOOL PostMessage(intptr_t hWnd, int32_t msg, int32_t wParam, int32_t lParam)
{
	intptr_t w = wParam, l = lParam;
	void *args[] = { &hWnd, &msg, &w, &l };
	int ok;
	MonoObject *ret = xcall("PostMessage", 4, args, &ok);
	return ret ? *(uint8_t *)mono_object_unbox(ret) : 0;
}

static uint32_t last_msg;	/* GC handle of the last message PeekMessage took, with its refobject */

static void msg_field(MonoObject *m, const char *name, void *value, int set)
{
	MonoClassField *f = mono_class_get_field_from_name(msg_class, name);
	if (set)
		mono_field_set_value(m, f, value);
	else
		mono_field_get_value(m, f, value);
}

/* Messages outside the caller's filter, held until the queue is drained and then posted again, so they
   reach the normal message loop later in their own order (Mono's X11 queue can't be peeked by number). */
static uint32_t *held;
static size_t nheld, cheld;

static void repost_held(void)
{
	size_t i;
	int ok;
	for (i = 0; i < nheld; i++) {
		MonoObject *m = mono_gchandle_get_target(held[i]);
		void *args[] = { mono_object_unbox(m) };
		xcall("PostMessage", 1, args, &ok);
		mono_gchandle_free(held[i]);
	}
	nheld = 0;
}

static BOOL peek_message(WIN32_MSG *lpMsg, intptr_t hWnd, uint32_t wMsgFilterMin, uint32_t wMsgFilterMax, uint32_t wRemoveMsg);

/* Takes the next message of this thread's queue whose number lies in [wMsgFilterMin, wMsgFilterMax]
   (0, 0: any). The P/Invoke call leaves the thread GC-safe; the runtime calls (mono_thread_current takes
   runtime locks) run GC-unsafe, as mono's embedding rules ask. */
BOOL PeekMessage(WIN32_MSG *lpMsg, intptr_t hWnd, uint32_t wMsgFilterMin, uint32_t wMsgFilterMax, uint32_t wRemoveMsg)
{
	void *stackdata, *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
	BOOL ret = peek_message(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, wRemoveMsg);
	mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
	return ret;
}

static BOOL peek_message(WIN32_MSG *lpMsg, intptr_t hWnd, uint32_t wMsgFilterMin, uint32_t wMsgFilterMax, uint32_t wRemoveMsg)
{
	int ok;
	int32_t min = wMsgFilterMin, max = wMsgFilterMax, message;
	MonoObject *thread = mono_thread_current(), *queue, *msg, *ret;
	void *loop_args[] = { thread };
	if (!xplat("PeekMessage", 6) || !(queue = xcall("StartLoop", 1, loop_args, &ok)))
		return 0;
	for (;;) {
		msg = mono_object_new(mono_domain_get(), msg_class);
		{
			void *args[] = { queue, mono_object_unbox(msg), &hWnd, &min, &max, &wRemoveMsg };
			ret = xcall("PeekMessage", 6, args, &ok);
		}
		if (!ret || !*(uint8_t *)mono_object_unbox(ret)) {
			repost_held();
			return 0;
		}
		msg_field(msg, "message", &message, 0);
		if ((wMsgFilterMin == 0 && wMsgFilterMax == 0) || ((uint32_t)message >= wMsgFilterMin && (uint32_t)message <= wMsgFilterMax))
			break;
		if (message == 0)	/* WM_NULL: an event the queue handled itself */
			continue;
		if (nheld == cheld)
			held = realloc(held, (cheld = cheld ? cheld * 2 : 16) * sizeof(uint32_t));
		held[nheld++] = mono_gchandle_new(msg, 0);
	}
	{
		int32_t pt[2];
		msg_field(msg, "hwnd", &lpMsg->hwnd, 0);
		msg_field(msg, "wParam", &lpMsg->wParam, 0);
		msg_field(msg, "lParam", &lpMsg->lParam, 0);
		msg_field(msg, "time", &lpMsg->time, 0);
		msg_field(msg, "pt", pt, 0);
		lpMsg->message = message;
		lpMsg->x = pt[0];
		lpMsg->y = pt[1];
	}
	if (last_msg)
		mono_gchandle_free(last_msg);
	last_msg = mono_gchandle_new(msg, 0);
	return 1;
}

intptr_t DispatchMessage(const WIN32_MSG *lpMsg)
{
	int ok;
	MonoObject *msg = last_msg ? mono_gchandle_get_target(last_msg) : NULL, *ret;
	intptr_t hwnd = 0, w = 0, l = 0;
	int32_t message = 0;
	if (msg) {
		msg_field(msg, "hwnd", &hwnd, 0);
		msg_field(msg, "message", &message, 0);
		msg_field(msg, "wParam", &w, 0);
		msg_field(msg, "lParam", &l, 0);
	}
	/* A message that did not come from PeekMessage is built from the caller's fields. */
	if (!msg || hwnd != lpMsg->hwnd || (uint32_t)message != lpMsg->message || w != lpMsg->wParam || l != lpMsg->lParam) {
		int32_t pt[2] = { lpMsg->x, lpMsg->y };
		if (!xplat("DispatchMessage", 1))
			return 0;
		msg = mono_object_new(mono_domain_get(), msg_class);
		message = lpMsg->message;
		msg_field(msg, "hwnd", (void *)&lpMsg->hwnd, 1);
		msg_field(msg, "message", &message, 1);
		msg_field(msg, "wParam", (void *)&lpMsg->wParam, 1);
		msg_field(msg, "lParam", (void *)&lpMsg->lParam, 1);
		msg_field(msg, "time", (void *)&lpMsg->time, 1);
		msg_field(msg, "pt", pt, 1);
	}
	{
		void *args[] = { mono_object_unbox(msg) };
		ret = xcall("DispatchMessage", 1, args, &ok);
	}
	return ret ? *(intptr_t *)mono_object_unbox(ret) : 0;
}

BOOL IsIconic(intptr_t hWnd)
{
	void *args[] = { &hWnd };
	int ok;
	MonoObject *ret = xcall("GetWindowState", 1, args, &ok);
	return ret && *(int32_t *)mono_object_unbox(ret) == 1;	/* FormWindowState.Minimized */
}

/* Only SW_RESTORE, the one command the program sends. */
BOOL ShowWindowAsync(intptr_t hWnd, int32_t nCmdShow)
{
	int32_t normal = 0;	/* FormWindowState.Normal */
	void *args[] = { &hWnd, &normal };
	int ok;
	if (nCmdShow != 9)
		return 0;
	xcall("SetWindowState", 2, args, &ok);
	return ok;
}

BOOL SetForegroundWindow(intptr_t hWnd)
{
	void *args[] = { &hWnd };
	int ok;
	xcall("SetForegroundWindow", 1, args, &ok);
	return ok;
}

/* ---- comctl32: ImageList drag image ---- */

static struct {
	int dragging, shown;
	int x, y;
} drag;

BOOL ImageList_BeginDrag(intptr_t himlTrack, int32_t iTrack, int32_t dxHotspot, int32_t dyHotspot)
{
	drag.dragging = 1;
	drag.shown = 0;
	return 1;
}

BOOL ImageList_DragEnter(intptr_t hwndLock, int32_t x, int32_t y)
{
	drag.shown = drag.dragging;
	drag.x = x;
	drag.y = y;
	return drag.dragging;
}

BOOL ImageList_DragMove(int32_t x, int32_t y)
{
	drag.x = x;
	drag.y = y;
	return drag.dragging;
}

BOOL ImageList_DragShowNolock(BOOL fShow)
{
	drag.shown = drag.dragging && fShow;
	return drag.dragging;
}

void ImageList_EndDrag(void)
{
	drag.dragging = drag.shown = 0;
}
