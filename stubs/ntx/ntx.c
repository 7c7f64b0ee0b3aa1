/* Stand-in for INtime's NTX library (ntx) and its real-time nodes, which only an INtime host provides.
 * It keeps real state in this process: nodes, objects, directories, counts and bytes; it runs no RT code.
 * Built by gcc into libntx.so by the INtime project's build (src/c_/INtime.csproj). */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERRORS(X) X(E_OK, 0) X(E_TIME, 1) X(E_MEM, 2) X(E_BUSY, 3) X(E_LIMIT, 4) X(E_CONTEXT, 5) X(E_EXIST, 6) \
    X(E_STATE, 7) X(E_NOT_CONFIGURED, 8) X(E_SLOT, 12) X(E_VMEM, 240) X(E_CANCELLED, 225) X(E_NO_LOCAL_BUFFER, 227) \
    X(E_TYPE, -32766) X(E_PARAM, -32764) X(E_BAD_CALL, -32763) X(E_PROTECTION, -32755) X(E_BAD_ADDR, -32753) \
    X(E_STRING, -32636) X(E_PROTOCOL, -32544) X(E_PORT_ID_USED, -32543) X(E_NUC_BAD_BUF, -32542) \
    X(E_SEND_NOT_COMPLETE, -32541) X(E_ALIGNMENT, -32527) X(E_LOCATION, -28926) X(E_NTX_INTERNAL_ERROR, 4097) \
    X(E_NTX_COMM_FAILURE, 4098) X(E_NTX_KERNEL_FAILURE, 4099) X(E_NTX_DSM_INTERNAL_ERROR, 4100)
#define AS_ENUM(name, code) name = code,
#define AS_ENTRY(name, code) { code, #name },
enum { ERRORS(AS_ENUM) };
static const struct { short code; const char *name; } errors[] = { ERRORS(AS_ENTRY) };

/* One lock guards all state; one condition is broadcast on every change and serves every wait. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static const char *call;                 /* the NTX call being served, under the lock */
static __thread short last_error;
static __thread char last_description[128];

#define NTX_INFINITE 0xFFFFFFFFu
#define VERSION_NUMBER 0x0100           /* 1.0: major version in the high byte, minor in the low */
#define MAX_NODES 16
#define MAX_OBJECTS 0x10000
#define FIRST_HANDLE 0x10000            /* an object's handle is FIRST_HANDLE + its index: its low 16 bits, its RTHANDLE */

/* Object types: INtime.cs's NTX_TYPE_* values, one of the stand-in's own for data queues, and records (type < 0)
 * that are kept in the same table but are not objects: no handle reaches them. */
enum { NTX_TYPE_RT_PROCESS = 1, NTX_TYPE_MAILBOX = 3, NTX_TYPE_RT_SEMAPHORE = 4, NTX_TYPE_RT_SHARED_MEMORY = 6,
    NTX_TYPE_SERVICE = 11, TYPE_RT_QUEUE = 12, DIRECTORY_ENTRY = -1, DEPENDENCY = -2 };

typedef struct
{
    char name[64];
    int running;
    int root;                           /* handle of its root process */
} node_t;

typedef struct
{
    short type;                         /* 0 once deleted */
    int node;                           /* index in nodes */
    char name[64];                      /* directory entry, sponsor, dependency */
    int owner, target;                  /* directory entry: the process whose directory holds it, the handle named */
    unsigned count, limit;              /* mailbox: handles held; semaphore: units and maximum; segment: 0 and size;
                                           data queue: bytes held and room */
    unsigned threshold;                 /* data queue: the longest short message */
    int terminated;                     /* RT process */
    int *handles;                       /* mailbox: the handles sent, oldest first */
    unsigned char *bytes;               /* memory segment */
} object_t;

static node_t nodes[MAX_NODES];
static int node_count;
static object_t objects[MAX_OBJECTS];
static int object_count;

#define NODE_HANDLE(n) ((int)((n) - nodes) + 1)
#define HANDLE(o) (FIRST_HANDLE + (int)((o) - objects))

#define ENTER (pthread_mutex_lock(&lock), call = __func__)

static int leave(int result)
{
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    return result;
}

static const char *error_name(short code)
{
    for (size_t i = 0; i < sizeof errors / sizeof errors[0]; i++)
    {
        if (errors[i].code == code)
        {
            return errors[i].name;
        }
    }
    return NULL;
}

/* Records code as the calling thread's last error and returns it. */
static short fail(short code)
{
    last_error = code;
    snprintf(last_description, sizeof last_description, "%s failed with %s.", call, error_name(code));
    return code;
}

static struct timespec deadline_after(unsigned ms)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    t.tv_sec += ms / 1000;
    t.tv_nsec += (long)(ms % 1000) * 1000000;
    if (t.tv_nsec >= 1000000000)
    {
        t.tv_sec++;
        t.tv_nsec -= 1000000000;
    }
    return t;
}

/* Waits for the next change; returns 0 once the deadline has passed. */
static int wait_change(const struct timespec *until, unsigned ms)
{
    if (ms == NTX_INFINITE)
    {
        return pthread_cond_wait(&changed, &lock) == 0;
    }
    return pthread_cond_timedwait(&changed, &lock, until) != ETIMEDOUT;
}

/* Waits up to ms (NTX_INFINITE: for ever) for another thread to make ready hold; its value: whether ready holds. */
#define AWAIT(ready, ms) ({ struct timespec until = deadline_after(ms); \
    while (!(ready) && wait_change(&until, ms)) {} (ready); })

/* The node of handle h, or NULL with E_EXIST when unknown, or E_NTX_COMM_FAILURE when stopped and must_run. */
static node_t *find_node(int h, int must_run)
{
    if (h < 1 || h > node_count)
    {
        return fail(E_EXIST), NULL;
    }
    if (must_run && !nodes[h - 1].running)
    {
        return fail(E_NTX_COMM_FAILURE), NULL;
    }
    return &nodes[h - 1];
}

/* The object of handle h and of type (0: any), or NULL with E_EXIST, E_NTX_COMM_FAILURE or E_TYPE. */
static object_t *find_object(int h, short type)
{
    object_t *o = h >= FIRST_HANDLE && h < FIRST_HANDLE + object_count ? &objects[h - FIRST_HANDLE] : NULL;
    if (o == NULL || o->type <= 0)
    {
        return fail(E_EXIST), NULL;
    }
    if (!nodes[o->node].running)
    {
        return fail(E_NTX_COMM_FAILURE), NULL;
    }
    if (type != 0 && o->type != type)
    {
        return fail(E_TYPE), NULL;
    }
    return o;
}

/* The live object or record of type on node, held by owner (0: none), under name. */
static object_t *find_named(short type, int node, int owner, const char *name)
{
    for (object_t *o = objects; o < objects + object_count; o++)
    {
        if (o->type == type && o->node == node && o->owner == owner && strcmp(o->name, name) == 0)
        {
            return o;
        }
    }
    return NULL;
}

/* A new object or record on node n, or NULL with E_MEM when the table is full. */
static object_t *create(short type, node_t *n, const char *name)
{
    if (object_count == MAX_OBJECTS)
    {
        return fail(E_MEM), NULL;
    }
    object_t *o = &objects[object_count++];
    o->type = type;
    o->node = (int)(n - nodes);
    snprintf(o->name, sizeof o->name, "%s", name ? name : "");
    return o;
}

/* A new object of type on the running node of handle hLoc, or NULL. */
static object_t *create_on(int hLoc, short type)
{
    node_t *n = find_node(hLoc, 1);
    return n ? create(type, n, NULL) : NULL;
}

static short delete(int h, short type)
{
    object_t *o = find_object(h, type);
    if (o == NULL)
    {
        return last_error;
    }
    free(o->handles);
    free(o->bytes);
    memset(o, 0, sizeof *o);
    return E_OK;
}

/* The nodes named in NTX_NODES (comma-separated), all local and running, each with its root process. */
__attribute__((constructor)) static void start_nodes(void)
{
    char list[1024], *save;
    snprintf(list, sizeof list, "%s", getenv("NTX_NODES") ? getenv("NTX_NODES") : "NodeA,NodeB");
    for (char *name = strtok_r(list, ",", &save); name && node_count < MAX_NODES; name = strtok_r(NULL, ",", &save))
    {
        node_t *n = &nodes[node_count++];
        snprintf(n->name, sizeof n->name, "%s", name);
        n->running = 1;
        n->root = HANDLE(create(NTX_TYPE_RT_PROCESS, n, NULL));
    }
}

short ntxGetLastRtError(void)
{
    return last_error;
}

const char *ntxGetLastRtErrorDescription(void)
{
    return last_description;
}

const char *ntxGetRtErrorName(short code)
{
    ENTER;
    const char *name = error_name(code);
    if (name == NULL)
    {
        fail(E_PARAM);
    }
    leave(0);
    return name;
}

/* Nodes */

int ntxGetFirstLocation(void)
{
    return node_count > 0 ? 1 : 0;
}

int ntxGetNextLocation(int hLoc)
{
    ENTER;
    node_t *n = find_node(hLoc, 0);
    return leave(n == NULL ? -1 : hLoc < node_count ? hLoc + 1 : 0);
}

int ntxGetLocationByName(const char *name)
{
    ENTER;
    for (node_t *n = nodes; n < nodes + node_count; n++)
    {
        if (strcmp(n->name, name) == 0)
        {
            return leave(NODE_HANDLE(n));
        }
    }
    return leave((fail(E_EXIST), -1));
}

const char *ntxGetNameOfLocation(int hLoc)
{
    ENTER;
    node_t *n = find_node(hLoc, 0);
    leave(0);
    return n ? n->name : NULL;
}

static short set_running(int hLoc, int running)
{
    node_t *n = find_node(hLoc, 0);
    if (n != NULL)
    {
        n->running = running;
    }
    return leave(n ? E_OK : last_error);
}

short ntxStartLocalRtNode(int hLoc)
{
    ENTER;
    return set_running(hLoc, 1);
}

short ntxStopLocalRtNode(int hLoc)
{
    ENTER;
    return set_running(hLoc, 0);
}

short ntxGetRtStatus(int hLoc)
{
    ENTER;
    node_t *n = find_node(hLoc, 0);
    return leave(n == NULL ? last_error : n->running ? E_OK : fail(E_NTX_COMM_FAILURE));
}

short ntxWaitForIoService(int hLoc, unsigned flags, unsigned ms)
{
    ENTER;
    node_t *n = find_node(hLoc, 0);
    return leave(n == NULL ? last_error : AWAIT(n->running, ms) ? E_OK : fail(E_TIME));
}

/* Version */

int ntxGetINtimeVersionNumber(void)
{
    return VERSION_NUMBER;
}

int ntxGetINtimeVersion(char *product, unsigned product_size, char *update, unsigned update_size)
{
    snprintf(product, product_size, "INtime NTX stand-in %d.%d", VERSION_NUMBER >> 8, VERSION_NUMBER & 0xFF);
    snprintf(update, update_size, "stand-in, no update");
    return 0;
}

/* Objects and directories */

int ntxGetRootRtProcess(int hLoc)
{
    ENTER;
    node_t *n = find_node(hLoc, 1);
    return leave(n ? n->root : -1);
}

static short catalog(int hProcess, int hObject, const char *name)
{
    object_t *p = find_object(hProcess, NTX_TYPE_RT_PROCESS), *entry;
    if (p == NULL || find_object(hObject, 0) == NULL)
    {
        return last_error;
    }
    if (find_named(DIRECTORY_ENTRY, p->node, hProcess, name) != NULL)
    {
        return fail(E_CONTEXT);
    }
    if ((entry = create(DIRECTORY_ENTRY, &nodes[p->node], name)) == NULL)
    {
        return last_error;
    }
    entry->owner = hProcess;
    entry->target = hObject;
    return E_OK;
}

static int lookup(int hProcess, const char *name, unsigned ms)
{
    object_t *p = find_object(hProcess, NTX_TYPE_RT_PROCESS), *entry = NULL;
    if (p != NULL && !AWAIT((entry = find_named(DIRECTORY_ENTRY, p->node, hProcess, name)) != NULL, ms))
    {
        fail(E_TIME);
    }
    return entry ? entry->target : -1;
}

static short uncatalog(int hProcess, const char *name)
{
    object_t *p = find_object(hProcess, NTX_TYPE_RT_PROCESS), *entry;
    if (p == NULL)
    {
        return last_error;
    }
    if ((entry = find_named(DIRECTORY_ENTRY, p->node, hProcess, name)) == NULL)
    {
        return fail(E_EXIST);
    }
    entry->type = 0;
    return E_OK;
}

short ntxCatalogNtxHandle(int hProcess, int hObject, const char *name)
{
    ENTER;
    return leave(catalog(hProcess, hObject, name));
}

int ntxLookupNtxhandle(int hProcess, const char *name, unsigned ms)
{
    ENTER;
    return leave(lookup(hProcess, name, ms));
}

short ntxUncatalogNtxHandle(int hProcess, int hObject, const char *name)
{
    ENTER;
    return leave(uncatalog(hProcess, name));
}

unsigned short ntxGetType(int hObject)
{
    ENTER;
    object_t *o = find_object(hObject, 0);
    return leave(o ? o->type : 0xFFFF);
}

int ntxGetLocationOfRtObject(int hObject)
{
    ENTER;
    object_t *o = find_object(hObject, 0);
    return leave(o ? NODE_HANDLE(&nodes[o->node]) : -1);
}

int ntxImportRthandle(short rtHandle, int hObjectSource)
{
    ENTER;
    int h = FIRST_HANDLE + (unsigned short)rtHandle;
    object_t *source = find_object(hObjectSource, 0), *o = source ? find_object(h, 0) : NULL;
    if (o != NULL && o->node != source->node)
    {
        o = (fail(E_EXIST), NULL);
    }
    return leave(o ? h : -1);
}

/* Mailboxes */

int ntxCreateRtMailbox(int hLoc, unsigned flags)
{
    ENTER;
    object_t *m = create_on(hLoc, NTX_TYPE_MAILBOX);
    return leave(m ? HANDLE(m) : -1);
}

short ntxSendRtHandle(int hMailbox, int hObject, int hResponse)
{
    ENTER;
    object_t *m = find_object(hMailbox, NTX_TYPE_MAILBOX);
    if (m == NULL || find_object(hObject, 0) == NULL)
    {
        return leave(last_error);
    }
    int *held = realloc(m->handles, (m->count + 1) * sizeof *held);
    if (held == NULL)
    {
        return leave(fail(E_MEM));
    }
    m->handles = held;
    held[m->count++] = hObject;
    return leave(E_OK);
}

int ntxReceiveRtHandle(int hMailbox, unsigned ms, void *reserved)
{
    ENTER;
    object_t *m = find_object(hMailbox, NTX_TYPE_MAILBOX);
    if (m == NULL)
    {
        return leave(-1);
    }
    if (!AWAIT(m->count > 0, ms))
    {
        return leave((fail(E_TIME), -1));
    }
    int h = m->handles[0];
    memmove(m->handles, m->handles + 1, --m->count * sizeof *m->handles);
    return leave(h);
}

short ntxDeleteRtMailbox(int hMailbox)
{
    ENTER;
    return leave(delete(hMailbox, NTX_TYPE_MAILBOX));
}

/* Semaphores */

int ntxCreateRtSemaphore(int hLoc, unsigned initCount, unsigned maxCount, unsigned flags)
{
    ENTER;
    object_t *s = create_on(hLoc, NTX_TYPE_RT_SEMAPHORE);
    if (s != NULL)
    {
        s->count = initCount;
        s->limit = maxCount;
    }
    return leave(s ? HANDLE(s) : -1);
}

unsigned short ntxWaitForRtSemaphore(int hSemaphore, unsigned short units, unsigned ms)
{
    ENTER;
    object_t *s = find_object(hSemaphore, NTX_TYPE_RT_SEMAPHORE);
    if (s == NULL)
    {
        return leave(-1);
    }
    if (!AWAIT(s->count >= units, ms))
    {
        return leave((fail(E_TIME), -1));
    }
    s->count -= units;
    return leave(s->count);
}

short ntxReleaseRtSemaphore(int hSemaphore, unsigned short units)
{
    ENTER;
    object_t *s = find_object(hSemaphore, NTX_TYPE_RT_SEMAPHORE);
    if (s == NULL || s->count + units > s->limit)
    {
        return leave(s ? fail(E_LIMIT) : last_error);
    }
    s->count += units;
    return leave(E_OK);
}

short ntxDeleteRtSemaphore(int hSemaphore)
{
    ENTER;
    return leave(delete(hSemaphore, NTX_TYPE_RT_SEMAPHORE));
}

/* RT processes: the stand-in loads and runs no RT code */

int ntxCreateRtProcess(int hLoc, const char *fileName, const char *args, void *attributes, unsigned flags)
{
    ENTER;
    FILE *file = fopen(fileName, "r");
    if (file == NULL)
    {
        return leave((fail(E_EXIST), -1));
    }
    fclose(file);
    object_t *p = create_on(hLoc, NTX_TYPE_RT_PROCESS);
    return leave(p ? HANDLE(p) : -1);
}

short ntxTerminateRtProcess(int hProcess)
{
    ENTER;
    object_t *p = find_object(hProcess, NTX_TYPE_RT_PROCESS);
    if (p == NULL || p->terminated)
    {
        return leave(p ? fail(E_STATE) : last_error);
    }
    p->terminated = 1;
    return leave(E_OK);
}

short ntxDeleteRtProcess(int hProcess)
{
    ENTER;
    return leave(delete(hProcess, NTX_TYPE_RT_PROCESS));
}

/* RT memory */

/* The stand-in's own call, outside NTX: it plays the RT application that makes a zero-filled memory segment of
 * size bytes on a node. */
int stubCreateRtSegment(int hLoc, unsigned size)
{
    ENTER;
    object_t *s = create_on(hLoc, NTX_TYPE_RT_SHARED_MEMORY);
    if (s != NULL)
    {
        s->bytes = calloc(size + 1, 1);
        s->limit = size;
    }
    return leave(s ? HANDLE(s) : -1);
}

/* Where len bytes at p are: a local address when h is 0, else the offset in p's low 32 bits into segment h. */
static unsigned char *address(int h, void *p, unsigned len)
{
    if (h == 0)
    {
        return p;
    }
    object_t *s = find_object(h, NTX_TYPE_RT_SHARED_MEMORY);
    unsigned offset = (unsigned)(uintptr_t)p;
    if (s != NULL && (unsigned long long)offset + len > s->limit)
    {
        return fail(E_BAD_ADDR), NULL;
    }
    return s ? s->bytes + offset : NULL;
}

short ntxCopyRtData(int hSrc, void *pSrc, int hDst, void *pDst, unsigned len)
{
    ENTER;
    unsigned char *src = address(hSrc, pSrc, len), *dst = src ? address(hDst, pDst, len) : NULL;
    if (dst != NULL)
    {
        memmove(dst, src, len);
    }
    return leave(dst ? E_OK : last_error);
}

unsigned ntxGetRtSize(int hObject)
{
    ENTER;
    object_t *s = find_object(hObject, NTX_TYPE_RT_SHARED_MEMORY);
    return leave(s ? (int)s->limit : -1);
}

/* Sponsors and dependencies */

short ntxRegisterSponsor(const char *name)
{
    ENTER;
    if (find_named(NTX_TYPE_SERVICE, 0, 0, name) != NULL)
    {
        return leave(fail(E_CONTEXT));
    }
    return leave(create(NTX_TYPE_SERVICE, nodes, name) ? E_OK : last_error);
}

short ntxUnregisterSponsor(const char *name)
{
    ENTER;
    object_t *sponsor = find_named(NTX_TYPE_SERVICE, 0, 0, name);
    return leave(sponsor ? delete(HANDLE(sponsor), NTX_TYPE_SERVICE) : fail(E_EXIST));
}

int ntxFindSponsor(int hLoc, const char *name, unsigned flags)
{
    ENTER;
    node_t *n = find_node(hLoc, 1);
    if (n == NULL)
    {
        return leave(-1);
    }
    object_t *sponsor = find_named(NTX_TYPE_SERVICE, (int)(n - nodes), 0, name);
    return leave(sponsor ? HANDLE(sponsor) : (fail(E_EXIST), -1));
}

static short register_dependency(const char *name, unsigned ms, int hLoc)
{
    node_t *n = find_node(hLoc, 1);
    if (n == NULL)
    {
        return last_error;
    }
    if (!AWAIT(find_named(NTX_TYPE_SERVICE, (int)(n - nodes), 0, name) != NULL, ms))
    {
        return fail(E_TIME);
    }
    return create(DEPENDENCY, n, name) ? E_OK : last_error;
}

static short unregister_dependency(const char *name, int hLoc)
{
    node_t *n = find_node(hLoc, 1);
    object_t *dependency = n ? find_named(DEPENDENCY, (int)(n - nodes), 0, name) : NULL;
    if (dependency == NULL)
    {
        return n ? fail(E_EXIST) : last_error;
    }
    dependency->type = 0;
    return E_OK;
}

short ntxRegisterDependency(const char *name, unsigned ms)
{
    ENTER;
    return leave(register_dependency(name, ms, 1));
}

short ntxUnregisterDependency(const char *name)
{
    ENTER;
    return leave(unregister_dependency(name, 1));
}

short ntxRegisterDependencyEx(const char *name, unsigned ms, int hLoc)
{
    ENTER;
    return leave(register_dependency(name, ms, hLoc));
}

short ntxUnregisterDependencyEx(const char *name, int hLoc)
{
    ENTER;
    return leave(unregister_dependency(name, hLoc));
}

/* Data queues: every message sent takes its length of the queue's room until a flush */

int ntxCreateRtQueue(int hLoc, unsigned queueSize, unsigned msgThreshold, unsigned flags)
{
    ENTER;
    object_t *q = create_on(hLoc, TYPE_RT_QUEUE);
    if (q != NULL)
    {
        q->limit = queueSize;
        q->threshold = msgThreshold;
    }
    return leave(q ? HANDLE(q) : -1);
}

unsigned char ntxSendRtShortDataMessage(int hQueue, const void *msg, unsigned length)
{
    ENTER;
    object_t *q = find_object(hQueue, TYPE_RT_QUEUE);
    if (q == NULL)
    {
        return leave(0);
    }
    if (length > q->threshold || q->count + length > q->limit)
    {
        return leave((fail(length > q->threshold ? E_PARAM : E_LIMIT), 0));
    }
    q->count += length;
    return leave(1);
}

unsigned char ntxSendRtLongDataMessage(int hQueue, const void *msg, unsigned length, unsigned ms)
{
    ENTER;
    object_t *q = find_object(hQueue, TYPE_RT_QUEUE);
    if (q == NULL)
    {
        return leave(0);
    }
    if (!AWAIT(q->count + length <= q->limit, ms))
    {
        return leave((fail(E_TIME), 0));
    }
    q->count += length;
    return leave(1);
}

unsigned char ntxFlushRtQueue(int hQueue)
{
    ENTER;
    object_t *q = find_object(hQueue, TYPE_RT_QUEUE);
    if (q != NULL)
    {
        q->count = 0;
    }
    return leave(q != NULL);
}

/* A queue is named in its node's root directory */
unsigned char ntxCatalogRtQueueHandle(int hQueue, const char *name)
{
    ENTER;
    object_t *q = find_object(hQueue, TYPE_RT_QUEUE);
    return leave(q && catalog(nodes[q->node].root, hQueue, name) == E_OK);
}

int ntxLookupRtQueueHandle(int hLoc, const char *name, unsigned ms)
{
    ENTER;
    node_t *n = find_node(hLoc, 1);
    return leave(n ? lookup(n->root, name, ms) : -1);
}

unsigned char ntxUncatalogRtQueueHandle(int hQueue, const char *name)
{
    ENTER;
    object_t *q = find_object(hQueue, TYPE_RT_QUEUE);
    return leave(q && uncatalog(nodes[q->node].root, name) == E_OK);
}

unsigned char ntxDeleteRtQueue(int hQueue)
{
    ENTER;
    return leave(delete(hQueue, TYPE_RT_QUEUE) == E_OK);
}
