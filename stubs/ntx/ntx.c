/* Stand-in for INtime's NTX library (ntx) and its real-time nodes, which only an INtime host provides.
 * It keeps real state in this process: nodes, objects, directories, counts and bytes; it runs no RT code.
 * Built by gcc into libntx.so by the INtime project's build (src/c_/INtime.csproj). */
#include <errno.h>
#include <pthread.h>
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
