/*
 * STAND-IN for the FTDI D2XX driver with a synthesizer behind it (a device, so it is not rebuilt).
 * Built with gcc into libftd2xx.so; it exports only the calls that src/FTD2XX_NET makes.
 *
 * It lists one unit for each serial number in the environment variable FTD2XX_STUB_SERIALS
 * (separated by spaces or commas; no unit when it is unset), opens them by serial number, accepts
 * any baud rate and timeouts, and answers each line it is sent (ended by a carriage return) with
 * that line echoed, an empty line (which ends a list) and the prompt "-0->".
 */
#include <stdlib.h>
#include <string.h>

typedef unsigned int DWORD;
typedef DWORD FT_STATUS;
typedef void *FT_HANDLE;

enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2, FT_INVALID_PARAMETER = 6 };

#define MAX_UNITS 8
#define FT_OPEN_BY_SERIAL_NUMBER 1

typedef struct {
    char line[256];     /* what has been sent since the last carriage return */
    size_t lineLength;
    char reply[4096];   /* what waits to be read */
    size_t replyLength;
} Unit;

static char serials[MAX_UNITS][16];
static DWORD unitCount = 0;

FT_STATUS FT_CreateDeviceInfoList(DWORD *numDevs)
{
    const char *list = getenv("FTD2XX_STUB_SERIALS");
    char copy[256];
    unitCount = 0;
    if (list != NULL) {
        strncpy(copy, list, sizeof copy - 1);
        copy[sizeof copy - 1] = '\0';
        for (char *word = strtok(copy, " ,"); word != NULL && unitCount < MAX_UNITS; word = strtok(NULL, " ,")) {
            strncpy(serials[unitCount], word, 15);
            serials[unitCount][15] = '\0';
            unitCount++;
        }
    }
    *numDevs = unitCount;
    return FT_OK;
}

FT_STATUS FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *locId,
                                 char *serialNumber, char *description, FT_HANDLE *handle)
{
    if (index >= unitCount)
        return FT_DEVICE_NOT_FOUND;
    *flags = 0;
    *type = 5;                      /* an FT232R */
    *id = 0x04036001;
    *locId = 0x100 + index;
    strncpy(serialNumber, serials[index], 16);
    strncpy(description, "Stand-in synthesizer", 64);
    *handle = NULL;
    return FT_OK;
}

FT_STATUS FT_OpenEx(void *arg, DWORD flags, FT_HANDLE *handle)
{
    if (flags != FT_OPEN_BY_SERIAL_NUMBER || arg == NULL)
        return FT_INVALID_PARAMETER;
    for (DWORD i = 0; i < unitCount; i++) {
        if (strcmp(serials[i], (const char *)arg) == 0) {
            *handle = calloc(1, sizeof(Unit));
            return FT_OK;
        }
    }
    return FT_DEVICE_NOT_FOUND;
}

FT_STATUS FT_SetTimeouts(FT_HANDLE handle, DWORD readMs, DWORD writeMs)
{
    (void)readMs; (void)writeMs;
    return handle ? FT_OK : FT_INVALID_HANDLE;
}

FT_STATUS FT_SetBaudRate(FT_HANDLE handle, DWORD baud)
{
    (void)baud;
    return handle ? FT_OK : FT_INVALID_HANDLE;
}

FT_STATUS FT_GetQueueStatus(FT_HANDLE handle, DWORD *bytesInRxQueue)
{
    if (!handle)
        return FT_INVALID_HANDLE;
    *bytesInRxQueue = (DWORD)((Unit *)handle)->replyLength;
    return FT_OK;
}

FT_STATUS FT_Read(FT_HANDLE handle, void *buffer, DWORD toRead, DWORD *read)
{
    Unit *unit = handle;
    if (!unit)
        return FT_INVALID_HANDLE;
    size_t n = toRead < unit->replyLength ? toRead : unit->replyLength;
    memcpy(buffer, unit->reply, n);
    memmove(unit->reply, unit->reply + n, unit->replyLength - n);
    unit->replyLength -= n;
    *read = (DWORD)n;
    return FT_OK;
}

/* Queues text to be read, dropping what does not fit. */
static void answer(Unit *unit, const char *text, size_t length)
{
    size_t room = sizeof unit->reply - unit->replyLength;
    if (length > room)
        length = room;
    memcpy(unit->reply + unit->replyLength, text, length);
    unit->replyLength += length;
}

FT_STATUS FT_Write(FT_HANDLE handle, void *buffer, DWORD toWrite, DWORD *written)
{
    Unit *unit = handle;
    const char *bytes = buffer;
    if (!unit)
        return FT_INVALID_HANDLE;
    for (DWORD i = 0; i < toWrite; i++) {
        if (bytes[i] == '\r') {
            answer(unit, unit->line, unit->lineLength);
            answer(unit, "\r\n\r\n-0->", 8);
            unit->lineLength = 0;
        } else if (unit->lineLength < sizeof unit->line) {
            unit->line[unit->lineLength++] = bytes[i];
        }
    }
    *written = toWrite;
    return FT_OK;
}

FT_STATUS FT_Close(FT_HANDLE handle)
{
    if (!handle)
        return FT_INVALID_HANDLE;
    free(handle);
    return FT_OK;
}
