/*
 * Stand-in for FTDI's D2XX driver library (ftd2xx.dll), which no package registry serves: the driver calls that
 * FTD2XXInterop (MIREVEX) declares, written from those calls. It is built with gcc on Linux for the tests only, as
 * libftd2xx.so (also its soname) beside them, the name under which Mono loads ftd2xx.dll. It lists the docks added
 * by FTD2XX_AddDock, none unless one is added (as the tests do), so on its own it finds no device. A handle is a
 * dock's position in the list plus one. Setting CBUS bit-bang mode selects the bay in the mask's low three bits; the
 * modem status shows DSR while the selected bay holds an instrument; a write goes to the dock's answer function with
 * the selected bay, and the answer waits in the receive queue until read or purged. Line settings, DTR and timeouts
 * are accepted and change nothing. One lock guards the docks, as the program calls from more than one thread.
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>

typedef uint32_t FT_STATUS;
typedef void *FT_HANDLE;

enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2, FT_NOT_SUPPORTED = 17 };

#define FT_BITMODE_CBUS_BITBANG 0x20
#define FT_MODEM_STATUS_DSR 0x20
#define FT_PURGE_RX 1
#define MAX_DOCKS 8

/* What the instrument in a bay answers to the bytes written to it: at most capacity bytes into answer; their count. */
typedef int (*ft_answer)(int bay, const uint8_t *written, uint32_t count, uint8_t *answer, uint32_t capacity);

typedef struct
{
    char serial[16];
    char description[64];
    uint32_t vendor, product, bays;
    ft_answer answer;
    int bay;
    uint32_t queued;
    uint8_t queue[16384];
} dock;

static dock docks[MAX_DOCKS];
static int dock_count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Adds a dock (up to MAX_DOCKS) with its identity; bays has a bit set for each bay that holds an instrument. */
void FTD2XX_AddDock(const char *serial, const char *description, uint32_t vendor, uint32_t product, uint32_t bays, ft_answer answer)
{
    pthread_mutex_lock(&lock);
    if (dock_count < MAX_DOCKS)
    {
        dock *d = &docks[dock_count++];
        memset(d, 0, sizeof *d);
        strncpy(d->serial, serial, sizeof d->serial - 1);
        strncpy(d->description, description, sizeof d->description - 1);
        d->vendor = vendor;
        d->product = product;
        d->bays = bays;
        d->answer = answer;
    }
    pthread_mutex_unlock(&lock);
}

void FTD2XX_RemoveDocks(void)
{
    pthread_mutex_lock(&lock);
    dock_count = 0;
    pthread_mutex_unlock(&lock);
}

/* Takes the lock and finds the dock of a handle (NULL for none); unlock releases it with the call's status. */
static dock *lock_dock(FT_HANDLE handle)
{
    pthread_mutex_lock(&lock);
    intptr_t index = (intptr_t)handle;
    return index > 0 && index <= dock_count ? &docks[index - 1] : NULL;
}

static FT_STATUS unlock(dock *d, FT_STATUS missing)
{
    pthread_mutex_unlock(&lock);
    return d ? FT_OK : missing;
}

FT_STATUS FT_CreateDeviceInfoList(uint32_t *count)
{
    pthread_mutex_lock(&lock);
    *count = dock_count;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_GetDeviceInfoDetail(uint32_t index, uint32_t *flags, uint32_t *type, uint32_t *id, uint32_t *locId, char *serial, char *description, FT_HANDLE *handle)
{
    dock *d = lock_dock((FT_HANDLE)(intptr_t)(index + 1));
    *flags = *type = *id = *locId = 0;
    if (d)
    {
        *id = d->vendor << 16 | d->product;
        *locId = index + 1;
        strcpy(serial, d->serial);
        strcpy(description, d->description);
    }
    return unlock(d, FT_DEVICE_NOT_FOUND);
}

/* Opens the dock of the serial number given. */
FT_STATUS FT_OpenEx(const char *serial, uint32_t flags, FT_HANDLE *handle)
{
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < dock_count && strcmp(docks[i].serial, serial) != 0)
        i++;
    if (i < dock_count)
        *handle = (FT_HANDLE)(intptr_t)(i + 1);
    return unlock(i < dock_count ? &docks[i] : NULL, FT_DEVICE_NOT_FOUND);
}

FT_STATUS FT_Close(FT_HANDLE handle)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

/* EEPROM word 1 is the vendor ID, word 2 the product ID. */
FT_STATUS FT_ReadEE(FT_HANDLE handle, uint32_t wordOffset, uint16_t *value)
{
    dock *d = lock_dock(handle);
    *value = !d ? 0 : wordOffset == 1 ? d->vendor : wordOffset == 2 ? d->product : 0;
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_SetBitMode(FT_HANDLE handle, uint8_t mask, uint8_t mode)
{
    dock *d = lock_dock(handle);
    if (d && mode == FT_BITMODE_CBUS_BITBANG)
        d->bay = mask & 0x07;
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_GetModemStatus(FT_HANDLE handle, uint32_t *modemStatus)
{
    dock *d = lock_dock(handle);
    *modemStatus = d && (d->bays >> d->bay & 1) ? FT_MODEM_STATUS_DSR : 0;
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_SetBaudRate(FT_HANDLE handle, uint32_t baudRate)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_SetDataCharacteristics(FT_HANDLE handle, uint8_t wordLength, uint8_t stopBits, uint8_t parity)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_SetFlowControl(FT_HANDLE handle, uint16_t flowControl, uint8_t xon, uint8_t xoff)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_SetDtr(FT_HANDLE handle)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_ClrDtr(FT_HANDLE handle)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_SetTimeouts(FT_HANDLE handle, uint32_t readTimeout, uint32_t writeTimeout)
{
    return unlock(lock_dock(handle), FT_INVALID_HANDLE);
}

FT_STATUS FT_Purge(FT_HANDLE handle, uint32_t mask)
{
    dock *d = lock_dock(handle);
    if (d && (mask & FT_PURGE_RX))
        d->queued = 0;
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_Write(FT_HANDLE handle, const void *buffer, uint32_t bytesToWrite, uint32_t *bytesWritten)
{
    dock *d = lock_dock(handle);
    if (d)
    {
        *bytesWritten = bytesToWrite;
        if (d->bays >> d->bay & 1)
            d->queued += d->answer(d->bay, buffer, bytesToWrite, d->queue + d->queued, sizeof d->queue - d->queued);
    }
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_Read(FT_HANDLE handle, void *buffer, uint32_t bytesToRead, uint32_t *bytesReturned)
{
    dock *d = lock_dock(handle);
    *bytesReturned = 0;
    if (d)
    {
        *bytesReturned = bytesToRead < d->queued ? bytesToRead : d->queued;
        memcpy(buffer, d->queue, *bytesReturned);
        d->queued -= *bytesReturned;
        memmove(d->queue, d->queue + *bytesReturned, d->queued);
    }
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_GetQueueStatus(FT_HANDLE handle, uint32_t *bytesInQueue)
{
    dock *d = lock_dock(handle);
    *bytesInQueue = d ? d->queued : 0;
    return unlock(d, FT_INVALID_HANDLE);
}

FT_STATUS FT_IoCtl(FT_HANDLE handle, uint32_t ioControlCode, void *inBuffer, uint32_t inBufferSize, void *outBuffer, uint32_t outBufferSize, uint32_t *bytesReturned, void *overlapped)
{
    return FT_NOT_SUPPORTED;
}
