/*
 * A stand-in for the Windows Mobile phone, not the project's code: the native side of the phone
 * (coredll.dll and aygshell.dll), built as libcoredll.so and libaygshell.so. It keeps the phone's
 * state, does each call's work on it and prints each change to standard error.
 */
#include <stdint.h>
#include <stdio.h>

#define WH_KEYBOARD_LL 20
#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101

typedef int (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

typedef struct
{
	int32_t vkCode, scanCode, flags, time;
	intptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

typedef struct
{
	int32_t Left, Top, Right, Bottom;
} RECT;

typedef struct
{
	int32_t LedNum, OffOnBlink, TotalCycleTime, OnTime, OffTime, MetaCycleOn, MetaCycleOff;
} NLED_SETTINGS_INFO;

typedef struct
{
	uint16_t szPathName[260];
	uint16_t szDisplayName[260];
	int32_t sstType;
} SNDFILEINFO;

#define WINDOWS 256

static HOOKPROC hook;
static struct
{
	intptr_t hwnd;
	int index, value;
} longs[WINDOWS];
static int windows;
static int shell;
/* The same level, 128, as the SavedVolume in registry/. */
static uint32_t wave_volume = 0x8080;

static int *window_long(intptr_t hwnd, int index)
{
	int i;
	for (i = 0; i < windows; i++)
		if (longs[i].hwnd == hwnd && longs[i].index == index)
			return &longs[i].value;
	if (windows == WINDOWS)
		return NULL;
	longs[windows].hwnd = hwnd;
	longs[windows].index = index;
	return &longs[windows++].value;
}

int SetWindowsHookExW(int idHook, HOOKPROC lpfn, intptr_t hMod, int dwThreadId)
{
	if (idHook != WH_KEYBOARD_LL)
		return 0;
	hook = lpfn;
	fprintf(stderr, "phone: keyboard hook installed\n");
	return 1;
}

int UnhookWindowsHookEx(int hhk)
{
	if (hook == NULL)
		return 0;
	hook = NULL;
	fprintf(stderr, "phone: keyboard hook removed\n");
	return 1;
}

int CallNextHookEx(int hhk, int nCode, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

/* The phone's hardware: a press of a key runs the keyboard hook with its key-down and key-up. */
void PressHardwareKey(int vk)
{
	KBDLLHOOKSTRUCT k = { vk, 0, 0, 0, 0 };
	fprintf(stderr, "phone: key 0x%x pressed\n", vk);
	if (hook == NULL)
		return;
	hook(0, WM_KEYDOWN, (intptr_t)&k);
	k.flags = 0x80;
	hook(0, WM_KEYUP, (intptr_t)&k);
}

int GetWindowLongW(intptr_t hWnd, int nIndex)
{
	int *value = window_long(hWnd, nIndex);
	return value ? *value : 0;
}

int SetWindowLongW(intptr_t hWnd, int nIndex, int dwNewLong)
{
	int *value = window_long(hWnd, nIndex);
	int old;
	if (value == NULL)
		return 0;
	old = *value;
	*value = dwNewLong;
	fprintf(stderr, "phone: window 0x%lx long %d = 0x%x\n", (long)hWnd, nIndex, dwNewLong);
	return old;
}

int UnregisterFunc1(int fsModifiers, int id)
{
	return 1;
}

intptr_t GetModuleHandleW(const uint16_t *lpModuleName)
{
	return 1;
}

intptr_t GetForegroundWindow(void)
{
	return 0;
}

/* The phone knows no window of its own here, so this fails and leaves the rectangle empty. */
int GetWindowRect(intptr_t hWnd, RECT *lpRect)
{
	lpRect->Left = lpRect->Top = lpRect->Right = lpRect->Bottom = 0;
	return 0;
}

int waveOutGetVolume(intptr_t hwo, uint32_t *pdwVolume)
{
	*pdwVolume = wave_volume;
	return 0;
}

int waveOutSetVolume(intptr_t hwo, uint32_t dwVolume)
{
	wave_volume = dwVolume;
	fprintf(stderr, "phone: waveOutSetVolume 0x%x\n", dwVolume);
	return 0;
}

void AudioUpdateFromRegistry(void)
{
	fprintf(stderr, "phone: audio settings reloaded from the registry\n");
}

/* LED 1 is the vibrator. */
int NLedSetDevice(int nDeviceId, NLED_SETTINGS_INFO *pInput)
{
	if (pInput->LedNum == 1)
		fprintf(stderr, "phone: vibrator %s\n", pInput->OffOnBlink ? "on" : "off");
	return 1;
}

int SHFullScreen(intptr_t hwndRequester, int dwState)
{
	/* Each SHOW flag is the HIDE flag below it: taskbar 0x1/0x2, SIP button 0x4/0x8, Start icon 0x10/0x20. */
	shell = (shell | (dwState & 0x2a)) & ~((dwState & 0x15) << 1);
	fprintf(stderr, "phone: taskbar %s, SIP button %s, Start icon %s\n", shell & 0x2 ? "hidden" : "shown",
		shell & 0x8 ? "hidden" : "shown", shell & 0x20 ? "hidden" : "shown");
	return 1;
}

int SndSetSound(int seSoundEvent, SNDFILEINFO *pSoundFileInfo, int fSuppressUI)
{
	static const char *types[] = { "on", "file", "vibrate", "none" };
	int type = pSoundFileInfo->sstType;
	fprintf(stderr, "phone: sound profile of event %d %s\n", seSoundEvent, type >= 0 && type < 4 ? types[type] : "unknown");
	return 0;
}
