/*
 * Stand-in for the sound card's Andrea filters DLL (AECLCom.dll / AECLCo64.dll), device software
 * that is not here. Built by the build with gcc under the DLL's own name, where the code looks
 * for it. It keeps each filter's state, so that a get returns what was set, and calls the
 * registered notification callback with the filter and its new value on every change.
 */
typedef int BOOL;
typedef void (*Callback)(int type, int value, void *context);

enum { PURE_AUDIO = 1, ECHO_STOP, DSDA2, DSDA3, RENDER_PURE_AUDIO, EQ_ENABLED };

static int state[EQ_ENABLED + 1];
static float eq[10];
static Callback callback;
static void *callbackContext;

static int set(int type, BOOL value)
{
    state[type] = value != 0;
    if (callback) callback(type, state[type], callbackContext);
    return 0;
}

int AEGetVersion(void) { return 2; }
BOOL AEIsAPODisabled(void) { return 0; }

BOOL AEIsRenderPureAudioAvailable(void) { return 1; }
BOOL AEGetRenderPureAudio(void) { return state[RENDER_PURE_AUDIO]; }
int AESetRenderPureAudio(BOOL v) { return set(RENDER_PURE_AUDIO, v); }

BOOL AEIsPureAudioAvailable(void) { return 1; }
BOOL AEGetPureAudio(void) { return state[PURE_AUDIO]; }
int AESetPureAudio(BOOL v) { return set(PURE_AUDIO, v); }

BOOL AEIsEchoStopAvailable(void) { return 1; }
BOOL AEGetEchoStop(void) { return state[ECHO_STOP]; }
int AESetEchoStop(BOOL v) { return set(ECHO_STOP, v); }

BOOL AEIsDSDA2Available(void) { return 1; }
BOOL AEGetDSDA2(void) { return state[DSDA2]; }
int AESetDSDA2(BOOL v) { return set(DSDA2, v); }

BOOL AEIsDSDA3Available(void) { return 1; }
BOOL AEGetDSDA3(void) { return state[DSDA3]; }
int AESetDSDA3(BOOL v) { return set(DSDA3, v); }

BOOL AEIsEQAvailable(void) { return 1; }
BOOL AEGetEQEnabled(void) { return state[EQ_ENABLED]; }
int AESetEQEnabled(BOOL v) { return set(EQ_ENABLED, v); }

int AEGetEQValues(float *values)
{
    for (int i = 0; i < 10; i++) values[i] = eq[i];
    return 0;
}

int AESetEQValues(const float *values)
{
    for (int i = 0; i < 10; i++) eq[i] = values[i];
    return 0;
}

int AERegisterNotificationCallback(Callback fn, void *context)
{
    callback = fn;
    callbackContext = context;
    return 0;
}

int AEUnregisterNotificationCallback(Callback fn)
{
    if (callback != fn) return 1;
    callback = 0;
    return 0;
}
