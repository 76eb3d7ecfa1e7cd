/*
 * Stand-in for the native head-tracking (ADT) library that IMUControlService calls through
 * AdtNativeMethods (AdtPipeline.dll). Written from those calls: a poll thread takes each new
 * pose from the registered source, remaps the axes, subtracts the recentre pose, applies the
 * sensitivity/inversion correction and the registered filter, and hands the raw and processed
 * pose to every enabled output. Prediction settings are kept but not applied; no neck model.
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define OK 0
#define ERR_NOT_INITIALIZED -1
#define ERR_ALREADY_INITIALIZED -2
#define ERR_ALREADY_RUNNING -3
#define ERR_NOT_RUNNING -4
#define ERR_INVALID_PARAM -5
#define MAX_OUTPUTS 8

typedef struct { float v[6]; uint64_t timestamp; } Pose; /* X, Y, Z, Pitch, Roll, Yaw */
typedef uint8_t (*DataFn)(void *, Pose *);
typedef void (*VoidFn)(void *);
typedef uint8_t (*IsRunningFn)(void *);
typedef void (*UpdateFn)(void *, Pose *, Pose *);
typedef void (*WarmStartFn)(void *, Pose *);
typedef struct { int32_t size; void *ctx; DataFn data; VoidFn start; VoidFn stop; IsRunningFn is_running; } SourceVTable;
typedef struct { int32_t size; void *ctx; UpdateFn update; IsRunningFn is_running; VoidFn start; VoidFn stop; } OutputVTable;
typedef struct { int32_t size; void *ctx; UpdateFn process; VoidFn reset; WarmStartFn warm_start; } FilterVTable;
typedef struct { int32_t neck_enabled; float neck_height_mm; float sensitivity[6]; int32_t invert[6]; } CorrectionConfig;
typedef struct { int32_t source_axis[6]; int32_t enabled[6]; } AxisRemapConfig;
typedef struct { int used; int enabled; char id[64]; OutputVTable vt; } Output;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t thread;
static volatile int initialized, running;
static int has_source, has_filter, has_center, has_last;
static SourceVTable source;
static FilterVTable filter;
static Output outputs[MAX_OUTPUTS];
static CorrectionConfig correction;
static AxisRemapConfig remap;
static Pose center, last;
static uint32_t poll_us = 8333, sample_count = 4;
static uint64_t horizon_ns;

static void defaults(void)
{
    memset(&correction, 0, sizeof correction);
    correction.neck_height_mm = 170.0f;
    for (int i = 0; i < 6; i++) {
        correction.sensitivity[i] = 1.0f;
        remap.source_axis[i] = i;
        remap.enabled[i] = i >= 3;
    }
    has_source = has_filter = has_center = has_last = 0;
    memset(outputs, 0, sizeof outputs);
}

static void publish(Pose *raw, Pose *processed)
{
    for (int i = 0; i < MAX_OUTPUTS; i++)
        if (outputs[i].used && outputs[i].enabled && outputs[i].vt.update)
            outputs[i].vt.update(outputs[i].vt.ctx, raw, processed);
}

static void process(Pose *raw)
{
    Pose p = { { 0 }, raw->timestamp }, out;
    for (int i = 0; i < 6; i++)
        p.v[i] = remap.enabled[i] ? raw->v[remap.source_axis[i]] : 0.0f;
    last = p;
    has_last = 1;
    for (int i = 0; i < 6; i++) {
        if (has_center) p.v[i] -= center.v[i];
        p.v[i] *= correction.sensitivity[i];
        if (correction.invert[i]) p.v[i] = -p.v[i];
    }
    out = p;
    if (has_filter && filter.process) filter.process(filter.ctx, &p, &out);
    publish(raw, &out);
}

static void *loop(void *arg)
{
    (void)arg;
    while (running) {
        Pose pose;
        pthread_mutex_lock(&lock);
        if (has_source && source.data && source.data(source.ctx, &pose)) process(&pose);
        pthread_mutex_unlock(&lock);
        usleep(poll_us);
    }
    return 0;
}

int ADT_Initialize(void)
{
    if (initialized) return ERR_ALREADY_INITIALIZED;
    defaults();
    initialized = 1;
    return OK;
}

int ADT_StopPipeline(void)
{
    if (!running) return ERR_NOT_RUNNING;
    running = 0;
    pthread_join(thread, 0);
    pthread_mutex_lock(&lock);
    if (has_source && source.stop) source.stop(source.ctx);
    for (int i = 0; i < MAX_OUTPUTS; i++)
        if (outputs[i].used && outputs[i].vt.stop) outputs[i].vt.stop(outputs[i].vt.ctx);
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_Shutdown(void)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    ADT_StopPipeline();
    pthread_mutex_lock(&lock);
    defaults();
    initialized = 0;
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_StartPipeline(void)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (running) return ERR_ALREADY_RUNNING;
    pthread_mutex_lock(&lock);
    if (has_source && source.start) source.start(source.ctx);
    for (int i = 0; i < MAX_OUTPUTS; i++)
        if (outputs[i].used && outputs[i].vt.start) outputs[i].vt.start(outputs[i].vt.ctx);
    pthread_mutex_unlock(&lock);
    running = 1;
    if (pthread_create(&thread, 0, loop, 0) != 0) { running = 0; return ERR_INVALID_PARAM; }
    return OK;
}

int ADT_SetSource(SourceVTable *vt)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!vt || !vt->data) return ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    source = *vt;
    has_source = 1;
    pthread_mutex_unlock(&lock);
    return OK;
}

static int find(const char *id)
{
    for (int i = 0; i < MAX_OUTPUTS; i++)
        if (outputs[i].used && strcmp(outputs[i].id, id) == 0) return i;
    return -1;
}

int ADT_AddOutput(const char *id, OutputVTable *vt)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!id || !vt || !vt->update || strlen(id) >= sizeof outputs[0].id) return ERR_INVALID_PARAM;
    int rc = ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    if (find(id) < 0)
        for (int i = 0; i < MAX_OUTPUTS; i++)
            if (!outputs[i].used) {
                outputs[i].used = outputs[i].enabled = 1;
                strcpy(outputs[i].id, id);
                outputs[i].vt = *vt;
                if (running && vt->start) vt->start(vt->ctx);
                rc = OK;
                break;
            }
    pthread_mutex_unlock(&lock);
    return rc;
}

int ADT_RemoveOutput(const char *id)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    pthread_mutex_lock(&lock);
    int i = id ? find(id) : -1;
    if (i >= 0) {
        if (running && outputs[i].vt.stop) outputs[i].vt.stop(outputs[i].vt.ctx);
        outputs[i].used = 0;
    }
    pthread_mutex_unlock(&lock);
    return i >= 0 ? OK : ERR_INVALID_PARAM;
}

int ADT_SetOutputEnabled(const char *id, int enabled)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    pthread_mutex_lock(&lock);
    int i = id ? find(id) : -1;
    if (i >= 0) outputs[i].enabled = enabled != 0;
    pthread_mutex_unlock(&lock);
    return i >= 0 ? OK : ERR_INVALID_PARAM;
}

/* A null filter clears it. */
int ADT_SetFilter(FilterVTable *vt)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (vt && !vt->process) return ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    has_filter = vt != 0;
    if (vt) {
        filter = *vt;
        if (filter.reset) filter.reset(filter.ctx);
    }
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_SetPollInterval(uint32_t interval_us)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (interval_us == 0) return ERR_INVALID_PARAM;
    poll_us = interval_us;
    return OK;
}

int ADT_SetPredictionHorizon(uint64_t ns)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    horizon_ns = ns;
    return OK;
}

int ADT_SetPredictorSampleCount(uint32_t count)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (count < 2 || count > 8) return ERR_INVALID_PARAM;
    sample_count = count;
    return OK;
}

int ADT_GetCorrectionConfig(CorrectionConfig *out)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!out) return ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    *out = correction;
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_SetCorrectionConfig(CorrectionConfig *cfg)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!cfg) return ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    correction = *cfg;
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_SetAxisRemapConfig(AxisRemapConfig *cfg)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!cfg) return ERR_INVALID_PARAM;
    for (int i = 0; i < 6; i++)
        if (cfg->source_axis[i] < 0 || cfg->source_axis[i] > 5) return ERR_INVALID_PARAM;
    pthread_mutex_lock(&lock);
    remap = *cfg;
    pthread_mutex_unlock(&lock);
    return OK;
}

/* The last remapped pose becomes the centre, and the filter starts over from it. */
int ADT_RecenterPose(void)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!running) return ERR_NOT_RUNNING;
    pthread_mutex_lock(&lock);
    if (has_last) { center = last; has_center = 1; }
    if (has_filter && filter.reset) filter.reset(filter.ctx);
    pthread_mutex_unlock(&lock);
    return OK;
}

int ADT_EmitZeroPose(void)
{
    if (!initialized) return ERR_NOT_INITIALIZED;
    if (!running) return ERR_NOT_RUNNING;
    Pose zero;
    memset(&zero, 0, sizeof zero);
    pthread_mutex_lock(&lock);
    publish(&zero, &zero);
    pthread_mutex_unlock(&lock);
    return OK;
}
