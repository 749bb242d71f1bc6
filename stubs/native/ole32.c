/*
 * Stand-in for Windows' ole32.dll, the host's COM runtime, of which the program only sets up and
 * tears down its apartment. Built by the build with gcc as libole32.so. It counts the
 * initializations of the process as COM does: S_OK for the first, S_FALSE after.
 */
static int initialized;

int CoInitializeEx(void *reserved, unsigned coInit)
{
    (void)reserved; (void)coInit;
    return initialized++ == 0 ? 0 : 1;
}

void CoUninitialize(void)
{
    if (initialized > 0) initialized--;
}
