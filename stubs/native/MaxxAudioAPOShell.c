/*
 * Stand-in for the sound card's Waves engine DLL (MaxxAudioAPOShell.dll / MaxxAudioAPOShell64.dll),
 * device software that is not here. Built by the build with gcc as libMaxxAudioAPOShell64.so.
 * Every handle opened for one endpoint (the part of the effect name after ';') shares that
 * endpoint's preset database: the active preset, preset types, names and parameters, the live
 * parameters and the registered files. A change calls the callbacks registered on every open
 * handle of that database; Uninitialize drops the handle's callbacks.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef void (*PresetChanged)(int out, int snd, void *user);
typedef void (*ParameterChanged)(unsigned id, double value, void *user);

#define MAX_DB 32
#define MAX_VALUES 512
#define MAX_NAMES 64
#define MAX_FILES 16
#define MAX_HANDLES 32
#define LIVE (-2)

typedef struct { unsigned id; int out, snd; double value; } Value;
typedef struct { int out, snd; unsigned type; uint16_t name[64]; } Preset;

typedef struct {
    PresetChanged presetCb; void *presetUser;
    ParameterChanged paramCb; void *paramUser;
    struct Database *db;
} Handle;

typedef struct Database {
    char endpoint[256];
    int out, snd, outCount, sndCount;
    Value values[MAX_VALUES]; int valueCount;
    Preset presets[MAX_NAMES]; int presetCount;
    char files[MAX_FILES][260]; int fileCount;
    Handle *handles[MAX_HANDLES]; int handleCount;
} Database;

static Database databases[MAX_DB];
static int databaseCount;

static Database *db_of(void *h) { return h ? ((Handle *)h)->db : NULL; }

static void resolve(Database *db, int *out, int *snd)
{
    if (*out < 0) *out = db->out;
    if (*snd < 0) *snd = db->snd;
}

static Value *value_at(Database *db, unsigned id, int out, int snd, int create)
{
    for (int i = 0; i < db->valueCount; i++)
        if (db->values[i].id == id && db->values[i].out == out && db->values[i].snd == snd) return &db->values[i];
    if (!create || db->valueCount == MAX_VALUES) return NULL;
    Value *v = &db->values[db->valueCount++];
    v->id = id; v->out = out; v->snd = snd; v->value = 0;
    return v;
}

static Preset *preset_at(Database *db, int out, int snd, int create)
{
    resolve(db, &out, &snd);
    for (int i = 0; i < db->presetCount; i++)
        if (db->presets[i].out == out && db->presets[i].snd == snd) return &db->presets[i];
    if (!create || db->presetCount == MAX_NAMES) return NULL;
    Preset *p = &db->presets[db->presetCount++];
    memset(p, 0, sizeof *p);
    p->out = out; p->snd = snd;
    return p;
}

static void preset_changed(Database *db, int out, int snd)
{
    resolve(db, &out, &snd);
    for (int i = 0; i < db->handleCount; i++)
        if (db->handles[i]->presetCb) db->handles[i]->presetCb(out, snd, db->handles[i]->presetUser);
}

static void parameter_changed(Database *db, unsigned id, double value)
{
    for (int i = 0; i < db->handleCount; i++)
        if (db->handles[i]->paramCb) db->handles[i]->paramCb(id, value, db->handles[i]->paramUser);
}

void *WavesFX_Initialize(const char *effect, unsigned idx, const char *path)
{
    const char *sep = effect ? strchr(effect, ';') : NULL;
    const char *endpoint = sep ? sep + 1 : "";
    Database *db = NULL;
    (void)idx; (void)path;
    for (int i = 0; i < databaseCount; i++)
        if (strcmp(databases[i].endpoint, endpoint) == 0) db = &databases[i];
    if (!db) {
        if (databaseCount == MAX_DB) return NULL;
        db = &databases[databaseCount++];
        strncpy(db->endpoint, endpoint, sizeof db->endpoint - 1);
        db->outCount = 3;
        db->sndCount = 4;
    }
    if (db->handleCount == MAX_HANDLES) return NULL;
    Handle *h = calloc(1, sizeof *h);
    h->db = db;
    db->handles[db->handleCount++] = h;
    return h;
}

BOOL WavesFX_Uninitialize(void *h)
{
    Database *db = db_of(h);
    if (!db) return 0;
    for (int i = 0; i < db->handleCount; i++)
        if (db->handles[i] == h) db->handles[i--] = db->handles[--db->handleCount];
    free(h);
    return 1;
}
BOOL WavesFX_IsConnectionActive(void *h) { return h != NULL; }

BOOL WavesFX_SetParameter(void *h, unsigned id, double v)
{
    Database *db = db_of(h);
    if (!db) return 0;
    value_at(db, id, LIVE, LIVE, 1)->value = v;
    parameter_changed(db, id, v);
    return 1;
}

BOOL WavesFX_GetParameter(void *h, unsigned id, double *v)
{
    Database *db = db_of(h);
    Value *value = db ? value_at(db, id, LIVE, LIVE, 0) : NULL;
    if (!db || !v) return 0;
    *v = value ? value->value : 0;
    return 1;
}

BOOL WavesFX_SetParametersArray(void *h, const int *ids, const double *vals, int n)
{
    for (int i = 0; i < n; i++) if (!WavesFX_SetParameter(h, (unsigned)ids[i], vals[i])) return 0;
    return 1;
}

BOOL WavesFX_GetParametersArray(void *h, const unsigned *ids, double *vals, unsigned n)
{
    for (unsigned i = 0; i < n; i++) if (!WavesFX_GetParameter(h, ids[i], &vals[i])) return 0;
    return 1;
}

BOOL WavesFX_RegisterChangeNotification(void *h, unsigned future, ParameterChanged cb, void *user)
{
    (void)future;
    if (!h || !cb) return 0;
    ((Handle *)h)->paramCb = cb;
    ((Handle *)h)->paramUser = user;
    return 1;
}

BOOL WavesFX_Preset_RegisterChangeNotification(void *h, PresetChanged cb, void *user)
{
    if (!h || !cb) return 0;
    ((Handle *)h)->presetCb = cb;
    ((Handle *)h)->presetUser = user;
    return 1;
}

BOOL WavesFX_Preset_GetCount(void *h, int *outCount, int *sndCount)
{
    Database *db = db_of(h);
    if (!db) return 0;
    if (outCount) *outCount = db->outCount;
    if (sndCount) *sndCount = db->sndCount;
    return 1;
}

BOOL WavesFX_Preset_GetActive(void *h, int *out, int *snd)
{
    Database *db = db_of(h);
    if (!db) return 0;
    if (out) *out = db->out;
    if (snd) *snd = db->snd;
    return 1;
}

BOOL WavesFX_Preset_SetActive(void *h, int out, int snd)
{
    Database *db = db_of(h);
    if (!db) return 0;
    resolve(db, &out, &snd);
    if (out >= db->outCount || snd >= db->sndCount) return 0;
    db->out = out;
    db->snd = snd;
    preset_changed(db, out, snd);
    return 1;
}

BOOL WavesFX_Preset_GetType(void *h, int out, int snd, unsigned *type)
{
    Database *db = db_of(h);
    Preset *p = db ? preset_at(db, out, snd, 0) : NULL;
    if (!db || !type) return 0;
    *type = p ? p->type : 0;
    return 1;
}

BOOL WavesFX_Preset_SetType(void *h, int out, int snd, unsigned type)
{
    Database *db = db_of(h);
    if (!db) return 0;
    preset_at(db, out, snd, 1)->type = type;
    preset_changed(db, out, snd);
    return 1;
}

BOOL WavesFX_Preset_SetParameter(void *h, unsigned id, double v, int out, int snd)
{
    Database *db = db_of(h);
    if (!db) return 0;
    resolve(db, &out, &snd);
    value_at(db, id, out, snd, 1)->value = v;
    preset_changed(db, out, snd);
    return 1;
}

BOOL WavesFX_Preset_GetParameter(void *h, unsigned id, double *v, int out, int snd)
{
    Database *db = db_of(h);
    if (!db || !v) return 0;
    resolve(db, &out, &snd);
    Value *value = value_at(db, id, out, snd, 0);
    *v = value ? value->value : 0;
    return 1;
}

BOOL WavesFX_Preset_SetParametersArray(void *h, const unsigned *ids, const double *vals, unsigned n, int out, int snd, unsigned type)
{
    (void)type;
    for (unsigned i = 0; i < n; i++) if (!WavesFX_Preset_SetParameter(h, ids[i], vals[i], out, snd)) return 0;
    return 1;
}

BOOL WavesFX_Preset_GetParametersArray(void *h, const unsigned *ids, double *vals, unsigned n, int out, int snd, unsigned type)
{
    (void)type;
    for (unsigned i = 0; i < n; i++) if (!WavesFX_Preset_GetParameter(h, ids[i], &vals[i], out, snd)) return 0;
    return 1;
}

BOOL WavesFX_Preset_GetNameW(void *h, uint16_t *buf, int size, int out, int snd, unsigned type)
{
    Database *db = db_of(h);
    Preset *p = db ? preset_at(db, out, snd, 0) : NULL;
    int i = 0;
    (void)type;
    if (!db || !buf || size <= 0) return 0;
    for (; p && i < size - 1 && i < 63 && p->name[i]; i++) buf[i] = p->name[i];
    buf[i] = 0;
    return 1;
}

BOOL WavesFX_Preset_GetName(void *h, char *buf, int size, int out, int snd, unsigned type)
{
    uint16_t wide[64];
    int i = 0;
    if (!buf || size <= 0 || !WavesFX_Preset_GetNameW(h, wide, 64, out, snd, type)) return 0;
    for (; i < size - 1 && wide[i]; i++) buf[i] = (char)wide[i];
    buf[i] = 0;
    return 1;
}

BOOL WavesFX_Preset_SetNameW(void *h, const uint16_t *name, int out, int snd, unsigned type)
{
    Database *db = db_of(h);
    Preset *p;
    int i = 0;
    (void)type;
    if (!db || !name) return 0;
    p = preset_at(db, out, snd, 1);
    for (; i < 63 && name[i]; i++) p->name[i] = name[i];
    p->name[i] = 0;
    preset_changed(db, out, snd);
    return 1;
}

BOOL WavesFX_Preset_Add(void *h, int out, int snd, unsigned type)
{
    Database *db = db_of(h);
    (void)out; (void)snd; (void)type;
    if (!db) return 0;
    db->sndCount++;
    return 1;
}

BOOL WavesFX_Preset_Delete(void *h, int out, int snd, unsigned type)
{
    Database *db = db_of(h);
    (void)out; (void)snd; (void)type;
    if (!db || db->sndCount == 0) return 0;
    db->sndCount--;
    return 1;
}

BOOL WavesFX_Preset_RevertToDefault(void *h, int out, int snd)
{
    Database *db = db_of(h);
    int kept = 0;
    if (!db) return 0;
    resolve(db, &out, &snd);
    for (int i = 0; i < db->valueCount; i++)
        if (db->values[i].out != out || db->values[i].snd != snd) db->values[kept++] = db->values[i];
    db->valueCount = kept;
    preset_changed(db, out, snd);
    return 1;
}

static BOOL add_file(void *h, const char *path)
{
    Database *db = db_of(h);
    if (!db || !path || db->fileCount == MAX_FILES) return 0;
    strncpy(db->files[db->fileCount++], path, 259);
    return 1;
}

BOOL WavesFX_Preset_RegisterFile(void *h, const char *path, const char *tag, unsigned future)
{
    (void)tag; (void)future;
    return add_file(h, path);
}

BOOL WavesFX_Preset_RegisterMem(void *h, const void *data, unsigned size, const char *tag, unsigned future)
{
    (void)tag; (void)future;
    return data && size ? add_file(h, "(memory)") : 0;
}

BOOL WavesFX_Preset_SaveDefault(void *h, const char *path)
{
    return add_file(h, path);
}
