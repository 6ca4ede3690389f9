/*
 * Stand-in for RpcClient.dll, the product's client of its Windows service (which talks to the
 * mice and keyboards). Neither can be had here, so this library keeps the service's state in
 * memory: devices and their hosts, crossing, synergy, DPI, firmware, layout, auto start and
 * privacy. It exports the functions src/Utils/LoadDll.cs calls, with the same C types
 * (P/Invoke bool = 4-byte int), and a few Stub* functions through which a test sets the state.
 * Events go to the registered callbacks from the thread that runs RpcRegisterEvent.
 * It is not signed, so App.CheckDllSignature refuses it.
 *
 * Build: gcc -shared -fPIC -o RpcClient.dll RpcClient.c -lpthread
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define MAX_DEVICES 16
#define MAX_HOSTS 4
#define NAME_LEN 64
#define MAX_EVENTS 32
#define EVENT_DELAY_US 500000

#define SERVICE_READY 2
#define SW_VERSION 0x0110

/* Models.CrossAppEvent */
enum { TP_CROSS_OPERATOR_PLUG = 0, TP_CROSS_HOST_UPDATE = 7 };

/* Models.DeviceInfo */
typedef struct {
    uint32_t deviceId;
    int32_t deviceType;
    int32_t deviceColor;
    uint16_t deviceName[NAME_LEN];
    int32_t onlineStatus;
    int32_t crossEnable;
    int32_t synergyEnable;
} DeviceInfo;

/* Models.HostInfo */
typedef struct {
    uint16_t name[NAME_LEN];
    int32_t type;
    uint8_t index;
    int32_t position;
    int32_t isLocalHost;
    int32_t layoutCaseId;
    int32_t isShow;
} HostInfo;

typedef struct {
    DeviceInfo info;
    int32_t dpiMode;
    int32_t dpiGear;
    int32_t fwVersion;
    int32_t needUpgrade;
    uint8_t layoutCase;
    HostInfo hosts[MAX_HOSTS];
    int32_t removed[MAX_HOSTS];
    int hostCount;
} Device;

typedef void (*Callback)(int32_t type, uint32_t deviceId, uint32_t parameter);

typedef struct {
    int isDevice;
    int32_t type;
    uint32_t deviceId;
    uint32_t parameter;
} Event;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t eventReady = PTHREAD_COND_INITIALIZER;

static uint32_t serviceStatus = SERVICE_READY;
static Device devices[MAX_DEVICES];
static int deviceCount;
static uint32_t activeDeviceId;
static int32_t autoStart;
static int32_t privacy;
static uint32_t callCount;

static Callback deviceCallback;
static Callback commonCallback;
static Event events[MAX_EVENTS];
static int eventHead, eventTail, listening, loops;

/* Call with lock held. */
static Device *lookup(uint32_t deviceId)
{
    for (int i = 0; i < deviceCount; i++)
        if (devices[i].info.deviceId == deviceId)
            return &devices[i];
    return NULL;
}

/* A service call about one device. Call with lock held. */
static Device *find_device(uint32_t deviceId)
{
    callCount++;
    return lookup(deviceId);
}

/* The layout the service gives hosts it has not been told where to put: a row, the shown hosts
 * at positions 1..n in their present order. */
static void set_row_layout(Device *d)
{
    int shown = 0, position[MAX_HOSTS];
    for (int i = 0; i < d->hostCount; i++) {
        position[i] = 1;
        for (int j = 0; j < d->hostCount; j++)
            position[i] += !d->removed[j] && (d->hosts[j].position < d->hosts[i].position
                                              || (d->hosts[j].position == d->hosts[i].position && j < i));
        shown += !d->removed[i];
    }
    for (int i = 0; i < d->hostCount; i++)
        if (!d->removed[i])
            d->hosts[i].position = position[i];
    d->layoutCase = shown <= 1 ? 0 : shown == 2 ? 1 : 3;
}

/* Call with lock held. */
static void post_event(int isDevice, int32_t type, uint32_t deviceId, uint32_t parameter)
{
    int next = (eventTail + 1) % MAX_EVENTS;
    if (next == eventHead)
        return;
    events[eventTail] = (Event){ isDevice, type, deviceId, parameter };
    eventTail = next;
    pthread_cond_broadcast(&eventReady);
}

static void copy_name(uint16_t *to, const uint16_t *from)
{
    int i = 0;
    for (; from && from[i] && i < NAME_LEN - 1; i++)
        to[i] = from[i];
    to[i] = 0;
}

int64_t RpcClientInitialize(void) { return 0; }

uint32_t RpcGetServiceStatus(void)
{
    pthread_mutex_lock(&lock);
    uint32_t status = serviceStatus;
    pthread_mutex_unlock(&lock);
    return status;
}

int32_t RpcGetDeviceCount(void)
{
    pthread_mutex_lock(&lock);
    callCount++;
    int32_t count = deviceCount;
    pthread_mutex_unlock(&lock);
    return count;
}

int32_t RpcGetDeviceList(DeviceInfo *list, int32_t count)
{
    pthread_mutex_lock(&lock);
    callCount++;
    for (int i = 0; i < deviceCount && i < count; i++)
        list[i] = devices[i].info;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The service looks for hosts again and reports the result as a host update. */
int32_t RpcUpdateList(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d)
        post_event(0, TP_CROSS_HOST_UPDATE, deviceId, 0);
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

int32_t RpcEnableCross(uint32_t deviceId, int32_t enable)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d) {
        d->info.crossEnable = enable != 0;
        if (enable)
            activeDeviceId = deviceId;
        else if (activeDeviceId == deviceId)
            activeDeviceId = 0;
    }
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

int32_t RpcEnableSynergy(uint32_t deviceId, int32_t enable)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d)
        d->info.synergyEnable = enable != 0;
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

/* The device has the focus while crossing runs through it. */
int32_t RpcHasFocus(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    find_device(deviceId);
    int32_t focus = deviceId != 0 && activeDeviceId == deviceId;
    pthread_mutex_unlock(&lock);
    return focus;
}

uint32_t RpcGetActiveDeviceId(void)
{
    pthread_mutex_lock(&lock);
    callCount++;
    uint32_t id = activeDeviceId;
    pthread_mutex_unlock(&lock);
    return id;
}

void RpcEnableDPI(uint32_t deviceId, int32_t enable)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d)
        d->dpiMode = enable != 0;
    pthread_mutex_unlock(&lock);
}

int32_t RPCQueryDPIStatus(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int32_t mode = d ? d->dpiMode : 0;
    pthread_mutex_unlock(&lock);
    return mode;
}

void RpcSetDPIValue(uint32_t deviceId, int32_t gear)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d)
        d->dpiGear = gear;
    pthread_mutex_unlock(&lock);
}

int32_t RpcGetDPIValue(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int32_t gear = d ? d->dpiGear : 0;
    pthread_mutex_unlock(&lock);
    return gear;
}

int32_t RpcGetFWVersion(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int32_t version = d ? d->fwVersion : 0;
    pthread_mutex_unlock(&lock);
    return version;
}

int32_t RpcNeedUpgrade(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int32_t need = d ? d->needUpgrade : 0;
    pthread_mutex_unlock(&lock);
    return need;
}

uint32_t RpcGetSWVersion(void) { return SW_VERSION; }

int32_t RpcGetHostCount(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int32_t count = 0;
    for (int i = 0; d && i < d->hostCount; i++)
        count += !d->removed[i];
    pthread_mutex_unlock(&lock);
    return count;
}

int32_t RpcGetHostList(uint32_t deviceId, HostInfo *list, int32_t count)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    int n = 0;
    for (int i = 0; d && i < d->hostCount && n < count; i++) {
        if (d->removed[i])
            continue;
        list[n] = d->hosts[i];
        list[n++].layoutCaseId = d->layoutCase;
    }
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

/* pos1Index..pos3Index name the host channel at layout position 1..3; a slot the layout does not
 * use repeats a channel, so a host takes the first slot that names it. */
void RpcSetLayoutInfo(uint32_t deviceId, uint8_t caseId, uint8_t pos1Index, uint8_t pos2Index, uint8_t pos3Index)
{
    uint8_t slots[3] = { pos1Index, pos2Index, pos3Index };
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d) {
        d->layoutCase = caseId;
        for (int i = 0; i < d->hostCount; i++)
            for (int p = 0; p < 3; p++)
                if (d->hosts[i].index == slots[p]) {
                    d->hosts[i].position = p + 1;
                    break;
                }
    }
    pthread_mutex_unlock(&lock);
}

int32_t RpcRemoveHost(uint32_t deviceId, uint8_t index)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    for (int i = 0; d && i < d->hostCount; i++) {
        if (d->hosts[i].index == index && !d->removed[i]) {
            d->removed[i] = 1;
            found = 1;
        }
    }
    if (found)
        set_row_layout(d);
    pthread_mutex_unlock(&lock);
    return found;
}

/* Brings back the hosts the user removed. */
void RpcResetHostList(uint32_t deviceId)
{
    pthread_mutex_lock(&lock);
    Device *d = find_device(deviceId);
    if (d) {
        memset(d->removed, 0, sizeof d->removed);
        set_row_layout(d);
    }
    pthread_mutex_unlock(&lock);
}

int32_t RpcGetAutoStartFlag(void)
{
    pthread_mutex_lock(&lock);
    callCount++;
    int32_t flag = autoStart;
    pthread_mutex_unlock(&lock);
    return flag;
}

void RpcSetAutoStartFlag(int32_t flag)
{
    pthread_mutex_lock(&lock);
    callCount++;
    autoStart = flag != 0;
    pthread_mutex_unlock(&lock);
}

void RpcSetPrivacy(int32_t granted)
{
    pthread_mutex_lock(&lock);
    callCount++;
    privacy = granted != 0;
    pthread_mutex_unlock(&lock);
}

void RpcSetDeviceCallback(Callback cb)
{
    pthread_mutex_lock(&lock);
    deviceCallback = cb;
    pthread_mutex_unlock(&lock);
}

void RpcSetCallback(Callback cb)
{
    pthread_mutex_lock(&lock);
    commonCallback = cb;
    pthread_mutex_unlock(&lock);
}

/* Runs on the caller's thread and hands each event to its callback until RpcUnregisterEvent,
 * RpcClientClose or a later RpcRegisterEvent. */
void RpcRegisterEvent(void)
{
    pthread_mutex_lock(&lock);
    int me = listening = ++loops;
    while (listening == me) {
        if (eventHead == eventTail) {
            pthread_cond_wait(&eventReady, &lock);
            continue;
        }
        Event ev = events[eventHead];
        eventHead = (eventHead + 1) % MAX_EVENTS;
        pthread_mutex_unlock(&lock);
        usleep(EVENT_DELAY_US);
        pthread_mutex_lock(&lock);
        if (listening != me)
            break;
        Callback cb = ev.isDevice ? deviceCallback : commonCallback;
        pthread_mutex_unlock(&lock);
        if (cb)
            cb(ev.type, ev.deviceId, ev.parameter);
        pthread_mutex_lock(&lock);
    }
    pthread_mutex_unlock(&lock);
}

void RpcUnregisterEvent(void)
{
    pthread_mutex_lock(&lock);
    listening = 0;
    pthread_cond_broadcast(&eventReady);
    pthread_mutex_unlock(&lock);
}

/* Closing the connection ends the event loop too. */
void RpcClientClose(void) { RpcUnregisterEvent(); }

/* ---- Set up by tests ---- */

void StubReset(void)
{
    pthread_mutex_lock(&lock);
    memset(devices, 0, sizeof devices);
    deviceCount = 0;
    activeDeviceId = 0;
    eventHead = eventTail = 0;
    autoStart = privacy = 0;
    serviceStatus = SERVICE_READY;
    pthread_mutex_unlock(&lock);
}

void StubSetServiceStatus(uint32_t status)
{
    pthread_mutex_lock(&lock);
    serviceStatus = status;
    pthread_mutex_unlock(&lock);
}

/* The device is plugged in. */
void StubAddDevice(uint32_t deviceId, int32_t deviceType, int32_t deviceColor, const uint16_t *name,
                   int32_t online, int32_t crossEnable, int32_t synergyEnable, int32_t fwVersion, int32_t needUpgrade)
{
    pthread_mutex_lock(&lock);
    if (deviceCount < MAX_DEVICES) {
        Device *d = &devices[deviceCount++];
        memset(d, 0, sizeof *d);
        d->info = (DeviceInfo){ deviceId, deviceType, deviceColor, { 0 }, online, crossEnable, synergyEnable };
        copy_name(d->info.deviceName, name);
        d->fwVersion = fwVersion;
        d->needUpgrade = needUpgrade;
        if (crossEnable)
            activeDeviceId = deviceId;
        post_event(1, TP_CROSS_OPERATOR_PLUG, deviceId, (uint32_t)deviceType);
    }
    pthread_mutex_unlock(&lock);
}

/* A host found around the device. */
void StubAddHost(uint32_t deviceId, const uint16_t *name, int32_t type, uint8_t index, int32_t position, int32_t isLocalHost)
{
    pthread_mutex_lock(&lock);
    Device *d = lookup(deviceId);
    if (d && d->hostCount < MAX_HOSTS) {
        HostInfo *h = &d->hosts[d->hostCount++];
        memset(h, 0, sizeof *h);
        copy_name(h->name, name);
        h->type = type;
        h->index = index;
        h->position = position;
        h->isLocalHost = isLocalHost;
        h->isShow = 1;
        set_row_layout(d);
    }
    pthread_mutex_unlock(&lock);
}

/* How many service calls reached the stand-in (RpcGetServiceStatus aside). */
uint32_t StubCallCount(void)
{
    pthread_mutex_lock(&lock);
    uint32_t count = callCount;
    pthread_mutex_unlock(&lock);
    return count;
}
