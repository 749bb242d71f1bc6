/*
 * Stand-in for the sound card's band expander API DLL (SBEAPIDll.dll), device software that is not
 * here. Built by the build with gcc under the DLL's own name, where the code looks for it. It
 * keeps what is set, so that a get returns it; every call but Init fails until Init has run.
 */
static int initialized, lfx, gfx, gain;

int Init(void) { initialized = 1; return 0; }
void Cleanup(void) { initialized = 0; }
void APICleanup(void) { initialized = 0; }

int IsLFXEnabled(int *v) { if (!initialized) return -1; *v = lfx; return 0; }
int EnableLFX(int v) { if (!initialized) return -1; lfx = v != 0; return 0; }
int IsGFXEnabled(int *v) { if (!initialized) return -1; *v = gfx; return 0; }
int EnableGFX(int v) { if (!initialized) return -1; gfx = v != 0; return 0; }
int GetGain(int *v) { if (!initialized) return -1; *v = gain; return 0; }
int SetGain(int v) { if (!initialized) return -1; gain = v; return 0; }
