/*
 * Stand-in for the sound card's bass enhancer API DLL (CBEAPIDll.dll), device software that is not
 * here. Built by the build with gcc under the DLL's own name, where the code looks for it. It
 * keeps what is set, so that a get returns it; every call but Init fails until Init has run.
 */
static int initialized, lfx, gfx, frequency, thresh, attack, inputLevel, schLevel;

int Init(void) { initialized = 1; return 0; }
void Cleanup(void) { initialized = 0; }

#define GETSET(name, field) \
    int Get##name(int *v) { if (!initialized) return -1; *v = field; return 0; } \
    int Set##name(int v) { if (!initialized) return -1; field = v; return 0; }

int IsLFXEnabled(int *v) { if (!initialized) return -1; *v = lfx; return 0; }
int EnableLFX(int v) { if (!initialized) return -1; lfx = v != 0; return 0; }
int IsGFXEnabled(int *v) { if (!initialized) return -1; *v = gfx; return 0; }
int EnableGFX(int v) { if (!initialized) return -1; gfx = v != 0; return 0; }
GETSET(Frequency, frequency)
GETSET(Thresh, thresh)
GETSET(Attack, attack)
GETSET(InputLevel, inputLevel)
GETSET(SchLevel, schLevel)
