/*
 * Stand-in for the scanner SDK native libraries ScanPack.dll and LaserLib.dll / LaserLIB.dll
 * (named by ScanPackHelper ScanPackHelper's DllImports). It exports only the calls that BelneDex BelneDex's
 * LaserDiscoveryCtrl makes through ScanPackHelper, with the C# signatures' layouts.
 *
 * The scanners it reports are named by the environment variable SCANPACK_SCANNERS, a comma
 * separated list (e.g. SCANPACK_SCANNERS="scanner-1,scanner-2"). A scanner's sync domain
 * handle is its position in that list plus one. Lock state is held here, per process.
 * Return codes are ScanPackHelper's SPK_RC values.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define SPK_OPERATION_OK                0
#define SPK_DEVICE_LOCK_ERROR           8
#define SPK_DEVICE_UNLOCK_ERROR         9
#define SPK_WRONG_DEVICE_INDEX          1006
#define SPK_BUFFER_PROVIDED_TOO_SMALL   1031
#define SPK_SYNC_DOMAIN_NOT_AVAILABLE   1033

#define CONNECTION_AVAILABLE 1
#define CONNECTION_BUSY      2

#define NAME_SIZE    80   /* ByValTStr SizeConst of SyncDomainNames.name */
#define MAX_SCANNERS 256  /* SyncDomainNamesBag.Size */

typedef struct {           /* ScanPackLib.SyncDomainNames */
    char     name[NAME_SIZE];
    uint32_t ConnectionStatus;
    uint32_t ResvA, ResvB, ResvC, ResvD;
} SyncDomainNames;

typedef struct {           /* ScanPackLib.SyncDomainInformation */
    char m_LaserIpaddress[40];
    char m_LaserFileHostname[40];
    char m_LaserFileIpaddress[40];
    char m_LaserPathConfiguration[40];
    char m_LaserPathHome[40];
    char m_LaserPathVersion[40];
    char m_LaserUsername[40];
} SyncDomainInformation;

static char     names[MAX_SCANNERS][NAME_SIZE];
static uint32_t lock_owner[MAX_SCANNERS];   /* pid of the locking process, 0 = not locked */
static uint32_t count = 0;
static int      loaded = 0;

static void load_names(void)
{
    const char *env = getenv("SCANPACK_SCANNERS");
    loaded = 1;
    if (env == NULL)
        return;
    while (*env != '\0' && count < MAX_SCANNERS) {
        size_t len = strcspn(env, ",");
        if (len > 0) {
            snprintf(names[count], NAME_SIZE, "%.*s", (int)len, env);
            count++;
        }
        env += len;
        if (*env == ',')
            env++;
    }
}

static int find(const char *name)
{
    uint32_t i;
    if (!loaded)
        load_names();
    for (i = 0; name != NULL && i < count; i++)
        if (strcmp(names[i], name) == 0)
            return (int)i;
    return -1;
}

/* handle -> index, or -1 */
static int index_of(uint32_t handle)
{
    if (!loaded)
        load_names();
    return (handle >= 1 && handle <= count) ? (int)handle - 1 : -1;
}

uint32_t spk_get_sync_domain_names(SyncDomainNames *bag, uint32_t length, uint32_t *num)
{
    uint32_t i;
    if (!loaded)
        load_names();
    if (length < count)
        return SPK_BUFFER_PROVIDED_TOO_SMALL;
    for (i = 0; i < count; i++) {
        memset(&bag[i], 0, sizeof(bag[i]));
        strcpy(bag[i].name, names[i]);
        bag[i].ConnectionStatus = lock_owner[i] ? CONNECTION_BUSY : CONNECTION_AVAILABLE;
    }
    *num = count;
    return SPK_OPERATION_OK;
}

/* status bit 0x1: the scanner is locked */
uint32_t CheckScanner(const char *name, uint32_t *status)
{
    int i = find(name);
    *status = 0;
    if (i < 0)
        return SPK_SYNC_DOMAIN_NOT_AVAILABLE;
    if (lock_owner[i])
        *status |= 0x1u;
    return SPK_OPERATION_OK;
}

uint32_t spk_get_sync_domain(const char *name, uint32_t *handle)
{
    int i = find(name);
    if (i < 0)
        return SPK_SYNC_DOMAIN_NOT_AVAILABLE;
    *handle = (uint32_t)i + 1;
    return SPK_OPERATION_OK;
}

uint32_t spk_lock_sync_domain(uint32_t handle)
{
    int i = index_of(handle);
    if (i < 0)
        return SPK_WRONG_DEVICE_INDEX;
    if (lock_owner[i])
        return SPK_DEVICE_LOCK_ERROR;
    lock_owner[i] = (uint32_t)getpid();
    return SPK_OPERATION_OK;
}

uint32_t spk_unlock_sync_domain(uint32_t handle)
{
    int i = index_of(handle);
    if (i < 0)
        return SPK_WRONG_DEVICE_INDEX;
    if (!lock_owner[i])
        return SPK_DEVICE_UNLOCK_ERROR;
    lock_owner[i] = 0;
    return SPK_OPERATION_OK;
}

uint32_t spk_close_sync_domain(uint32_t handle)
{
    return index_of(handle) < 0 ? SPK_WRONG_DEVICE_INDEX : SPK_OPERATION_OK;
}

/* Only the host name is known here: the scanner's name. */
uint32_t spk_get_sync_domain_info(uint32_t handle, SyncDomainInformation *info)
{
    int i = index_of(handle);
    if (i < 0)
        return SPK_WRONG_DEVICE_INDEX;
    memset(info, 0, sizeof(*info));
    snprintf(info->m_LaserFileHostname, sizeof(info->m_LaserFileHostname), "%s", names[i]);
    return SPK_OPERATION_OK;
}

/* bag is ScanPackLib.MessageBag, an inline char buffer of max_length bytes */
uint32_t spk_get_lock_owner(uint32_t handle, char *bag, uint32_t max_length)
{
    int i = index_of(handle);
    if (i < 0)
        return SPK_WRONG_DEVICE_INDEX;
    if (max_length == 0)
        return SPK_BUFFER_PROVIDED_TOO_SMALL;
    if (lock_owner[i])
        snprintf(bag, max_length, "process %u", lock_owner[i]);
    else
        bag[0] = '\0';
    return SPK_OPERATION_OK;
}
