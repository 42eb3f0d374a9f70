/*
 * Stand-in for rfid.dll, the reader's native driver, and for the UHF RFID reader behind it. It is
 * not the real driver: no serial port is opened. The "port" given to rfidOpen is the path of a text
 * file that describes the reader and the tags in its field (format in README.md). Settings are kept
 * per port for the life of the process. Built with gcc -shared -fPIC into librfid.dll.so, the name
 * under which .NET on Linux resolves DllImport("rfid.dll").
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* RESPONSE_ERRCODE and SERIAL_IO_STATUS */
enum { Success = 0, Busy = 1, Invalidparam = 2, Incorrlen = 0x81, Incorrcrc = 0x82 };
enum { IoSuccess = 0, IoFailed = -1 };
/* DataReplyTagAccessErrorCode */
enum { NoTagFound = 1, TagActionNotReply = 3, InvalidPassword = 4, ZeroKillPassword = 5 };
/* LockState: Lock and PermaLock (3) lock a bank; NoChanged leaves it. */
enum { Lock = 2, NoChanged = 4 };

#define ANTENNAS 4
#define PINS 4
#define MAX_FREQ 50
#define MAX_CHUNK 1024
#define MAX_READERS 32
#define MAX_HANDLES 32
#define MAX_TAGS 64
#define MAX_WORDS 128
#define MAX_FILTERS 8

#pragma pack(push, 1)
typedef struct { uint8_t selected, session, target; } QueryGroupParms;
typedef struct { uint8_t algorithm, initQ, minQ, maxQ, dualTarget; } AlgorithmParms;
typedef struct { uint8_t antennaId, state; } AntennaStateParms;
typedef struct { uint8_t antennaId; uint16_t dwellTime, powerLevel; } AntennaSettingParms;
typedef struct { uint8_t number; uint32_t frequency[MAX_FREQ]; } FixedFreqParms;
typedef struct { uint8_t revision, build, minor, major; } VersionInfoParms;
typedef struct { uint8_t antennaId; uint16_t powerLevel; uint32_t frequency; } CWParms;
typedef struct { CWParms cw; uint32_t duration; } TxRandDataParms;

/* Replies go through the caller's callback, during the call, with the parms' custom pointer. */
typedef int (*ReplyCallback)(uint16_t cmdId, uint8_t *buffer, uint32_t length, void *custom);
typedef struct { ReplyCallback callback; void *custom; } InventoryParms;
typedef struct {
    uint32_t accessPassword;
    uint8_t memoryBank;
    uint16_t startAddress;
    uint8_t wordLength;
    ReplyCallback callback;
    void *custom;
} ReadParms; /* also UserInventoryParms */
typedef struct {
    uint32_t accessPassword;
    uint8_t memoryBank;
    uint16_t startAddress;
    uint8_t wordLength;
    uint16_t *memoryData;
    ReplyCallback callback;
    void *custom;
} WriteParms;
typedef struct { uint32_t killPassword; ReplyCallback callback; void *custom; } KillParms;
/* actions: kill password, access password, EPC, TID, User */
typedef struct { uint32_t accessPassword; uint8_t actions[5]; ReplyCallback callback; void *custom; } LockParms;
typedef struct {
    uint8_t mode, target, action, truncate, memoryBank;
    uint16_t startAddress;
    uint8_t bitLength;
    uint8_t *memoryData;
} SelectParms;
#pragma pack(pop)

/* The settings a reader starts with, and returns to on a factory reset. */
typedef struct {
    QueryGroupParms queryGroup;
    AlgorithmParms algorithm;
    uint8_t antennaState[ANTENNAS];
    uint16_t dwellTime[ANTENNAS], powerLevel[ANTENNAS];
    uint8_t region, lbt, tagFocus, fastId, biStatic, operationMode;
    uint8_t gpioDirection[PINS], gpioState[PINS];
    uint16_t rfMode, lbtThreshold, ambientThreshold, paThreshold, tempProtMode;
    FixedFreqParms fixedFreq;
    uint16_t txOnTime, txOffTime, antennaSwitchMode, freqSwitchMode, powerSaveMode, cfgStorageMode;
    uint8_t notifyAntenna, notifyLbt;
} Settings;

static const Settings defaults = {
    .queryGroup = { 1 /* All */, 0 /* S0 */, 0 /* A */ },
    .algorithm = { 1 /* DynamicQ */, 4, 0, 15, 0 },
    .antennaState = { 1, 0, 0, 0 },
    .dwellTime = { 2000, 2000, 2000, 2000 },
    .powerLevel = { 300, 300, 300, 300 },
    .region = 0 /* FCC */,
    .operationMode = 1 /* NonContinuous */,
    .rfMode = 244,
    .lbtThreshold = 0xFFB0,
    .ambientThreshold = 70,
    .paThreshold = 85,
    .tempProtMode = 1,
    .fixedFreq = { 1, { 915250 } },
    .txOnTime = 200,
    .powerSaveMode = 1 /* PowerOnMode */,
};

static const uint16_t rfModes[] = { 103, 302, 120, 323, 202, 345, 344, 223, 222, 241, 244, 285, 203, 226, 225 };

/* Gen2 memory, one bank each: Reserved, EPC, TID, User. */
typedef struct { uint16_t w[MAX_WORDS]; int n; } Bank;
typedef struct { Bank bank[4]; uint8_t lock[5]; int16_t rssi; int killed; } Tag;

/* A select filter: the parms as given, with a copy of the mask. */
typedef struct { SelectParms p; uint8_t mask[32]; } Filter;

typedef struct {
    char *port;
    char model[100], serial[100];
    VersionInfoParms version;
    uint8_t sku;
    uint16_t ambientTemp, paTemp;
    Tag tags[MAX_TAGS];
    int tagCount;
    Settings s;
    uint32_t baudRate;
    int cw, fwActive, fwSize, fwReceived;
    Filter filters[MAX_FILTERS];
    int filterCount;
} Reader;

typedef struct { Reader *reader; uint32_t baudRate; int open; volatile int cancel; } Handle;

static Reader readers[MAX_READERS];
static int readerCount;
static Handle handles[MAX_HANDLES];

/* A handle is its slot number plus one. */
static Handle *handleOf(void *h)
{
    intptr_t i = (intptr_t)h - 1;
    return i >= 0 && i < MAX_HANDLES && handles[i].open ? &handles[i] : NULL;
}

/* Every reader command starts here: a handle that is not open is Invalidparam, and while the
   handle's baud rate is not the reader's, the reader's answers fail their check. */
#define READER(h) \
    Handle *hd = handleOf(h); \
    if (!hd) return Invalidparam; \
    if (hd->baudRate != hd->reader->baudRate) return Incorrcrc; \
    Reader *r = hd->reader

/* Up to max words from hex text, 4 digits a word; "-" gives none. */
static int hexWords(const char *hex, uint16_t *w, int max)
{
    char digits[5] = { 0 };
    int n = 0;
    for (; n < max && strlen(hex) >= 4 * (size_t)(n + 1); n++) {
        memcpy(digits, hex + 4 * n, 4);
        w[n] = (uint16_t)strtoul(digits, NULL, 16);
    }
    return n;
}

/* The EPC bank's first word: the Gen2 CRC-16 of the words after it. */
static void storeCrc(Bank *epc)
{
    uint16_t crc = 0xFFFF;
    for (int i = 1; i < epc->n; i++)
        for (int bit = 15; bit >= 0; bit--)
            crc = (crc << 1) ^ ((((crc >> 15) ^ (epc->w[i] >> bit)) & 1) ? 0x1021 : 0);
    epc->w[0] = ~crc;
}

static void loadField(Reader *r, FILE *f)
{
    char line[2048], epc[600], tid[600], user[600];
    unsigned major, minor, build, revision, sku, ambient, pa, access, kill;
    int rssi;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "reader %99s %99s %u.%u.%u.%u %u", r->model, r->serial, &major, &minor, &build, &revision, &sku) == 7) {
            r->version = (VersionInfoParms){ revision, build, minor, major };
            r->sku = sku;
        } else if (sscanf(line, "temp %u %u", &ambient, &pa) == 2) {
            r->ambientTemp = ambient;
            r->paTemp = pa;
        } else if (r->tagCount < MAX_TAGS && sscanf(line, "tag %599s %599s %599s %x %x %d", epc, tid, user, &access, &kill, &rssi) == 6) {
            Tag *t = &r->tags[r->tagCount++];
            Bank *b = t->bank;
            b[0].n = 4;
            b[0].w[0] = kill >> 16; b[0].w[1] = kill;
            b[0].w[2] = access >> 16; b[0].w[3] = access;
            b[1].n = 2 + hexWords(epc, b[1].w + 2, 31);
            b[1].w[1] = (b[1].n - 2) << 11;
            storeCrc(b + 1);
            b[2].n = hexWords(tid, b[2].w, MAX_WORDS);
            b[3].n = hexWords(user, b[3].w, MAX_WORDS);
            t->rssi = rssi;
        }
    }
}

/* The reader kept for a port, made from the field file the first time the port is opened. */
static Reader *readerFor(const char *port, FILE *f)
{
    for (int i = 0; i < readerCount; i++)
        if (strcmp(readers[i].port, port) == 0) return &readers[i];
    if (readerCount == MAX_READERS) return NULL;
    Reader *r = &readers[readerCount++];
    r->port = strdup(port);
    r->s = defaults;
    r->baudRate = 115200;
    loadField(r, f);
    return r;
}

int rfidOpen(void **handle, const char *port, uint32_t baudRate)
{
    *handle = NULL;
    FILE *f = fopen(port, "r");
    if (!f) return IoFailed;
    Reader *r = readerFor(port, f);
    fclose(f);
    if (!r) return IoFailed;
    int free = -1;
    for (int i = MAX_HANDLES - 1; i >= 0; i--) {
        if (handles[i].open && handles[i].reader == r) return IoFailed;
        if (!handles[i].open) free = i;
    }
    if (free < 0) return IoFailed;
    handles[free] = (Handle){ r, baudRate, 1, 0 };
    *handle = (void *)(intptr_t)(free + 1);
    return IoSuccess;
}

int rfidClose(void *h)
{
    Handle *hd = handleOf(h);
    if (!hd) return IoFailed;
    hd->open = 0;
    return IoSuccess;
}

int rfidResetDevice(void *h, uint8_t flags)
{
    READER(h);
    if (flags > 1) return Invalidparam;
    if (flags == 1) r->s = defaults;
    return Success;
}

/* Identity, from the field file */
int rfidReadFirmwareVersion(void *h, VersionInfoParms *v) { READER(h); *v = r->version; return Success; }
int rfidReadModelName(void *h, char *name) { READER(h); strcpy(name, r->model); return Success; }
int rfidReadSerialNumber(void *h, char *serial) { READER(h); strcpy(serial, r->serial); return Success; }
int rfidReadSkuId(void *h, uint8_t *sku) { READER(h); *sku = r->sku; return Success; }
int rfidReadAmbientTemp(void *h, uint16_t *temp) { READER(h); *temp = r->ambientTemp; return Success; }
int rfidReadPATemp(void *h, uint16_t *temp) { READER(h); *temp = r->paTemp; return Success; }
int rfidReadSdkVersion(char *version) { strcpy(version, "rfid stand-in 1.0"); return Success; }

/* Settings that are stored as given: a Get and a Set each. */
#define SETTING(name, type, field) \
    int rfidGet##name(void *h, type *v) { READER(h); *v = r->s.field; return Success; } \
    int rfidSet##name(void *h, type v) { READER(h); r->s.field = v; return Success; }

SETTING(Lbt, uint8_t, lbt)
SETTING(TagFocus, uint8_t, tagFocus)
SETTING(FastId, uint8_t, fastId)
SETTING(BiStaticAntenna, uint8_t, biStatic)
SETTING(OperationMode, uint8_t, operationMode)
SETTING(AmbientTempProtection, uint16_t, ambientThreshold)
SETTING(PATempProtection, uint16_t, paThreshold)
SETTING(TempProtMode, uint16_t, tempProtMode)
SETTING(AntennaSwitchMode, uint16_t, antennaSwitchMode)
SETTING(FreqSwitchMode, uint16_t, freqSwitchMode)
SETTING(PowerSaveMode, uint16_t, powerSaveMode)
SETTING(CfgStorageMode, uint16_t, cfgStorageMode)
SETTING(LbtCfgSetting, uint16_t, lbtThreshold)

int rfidGetQueryGroup(void *h, QueryGroupParms *p) { READER(h); *p = r->s.queryGroup; return Success; }
int rfidSetQueryGroup(void *h, QueryGroupParms *p) { READER(h); r->s.queryGroup = *p; return Success; }
int rfidGetAlgorithm(void *h, AlgorithmParms *p) { READER(h); *p = r->s.algorithm; return Success; }
int rfidSetAlgorithm(void *h, AlgorithmParms *p) { READER(h); r->s.algorithm = *p; return Success; }

int rfidGetAntennaState(void *h, AntennaStateParms *p)
{
    READER(h);
    if (p->antennaId >= ANTENNAS) return Invalidparam;
    p->state = r->s.antennaState[p->antennaId];
    return Success;
}

int rfidSetAntennaState(void *h, AntennaStateParms *p)
{
    READER(h);
    if (p->antennaId >= ANTENNAS) return Invalidparam;
    r->s.antennaState[p->antennaId] = p->state;
    return Success;
}

int rfidGetAntennaSetting(void *h, AntennaSettingParms *p)
{
    READER(h);
    if (p->antennaId >= ANTENNAS) return Invalidparam;
    p->dwellTime = r->s.dwellTime[p->antennaId];
    p->powerLevel = r->s.powerLevel[p->antennaId];
    return Success;
}

int rfidSetAntennaSetting(void *h, AntennaSettingParms *p)
{
    READER(h);
    if (p->antennaId >= ANTENNAS) return Invalidparam;
    r->s.dwellTime[p->antennaId] = p->dwellTime;
    r->s.powerLevel[p->antennaId] = p->powerLevel;
    return Success;
}

int rfidGetRegion(void *h, uint8_t *region) { READER(h); *region = r->s.region; return Success; }

int rfidSetRegion(void *h, uint8_t region)
{
    READER(h);
    if (region > 3 /* Taiwan */) return Invalidparam;
    r->s.region = region;
    return Success;
}

int rfidGetRFMode(void *h, uint16_t *mode) { READER(h); *mode = r->s.rfMode; return Success; }

int rfidSetRFMode(void *h, uint16_t mode)
{
    READER(h);
    for (size_t i = 0; i < sizeof rfModes / sizeof rfModes[0]; i++)
        if (rfModes[i] == mode) {
            r->s.rfMode = mode;
            return Success;
        }
    return Invalidparam;
}

int rfidGetUartBaudRate(void *h, uint32_t *baudRate) { READER(h); *baudRate = r->baudRate; return Success; }
int rfidSetUartBaudRate(void *h, uint32_t baudRate) { READER(h); r->baudRate = baudRate; return Success; }

/* GPIO pin settings, one value a pin. */
#define PIN_SETTING(name, field) \
    int rfidGet##name(void *h, uint8_t pin, uint8_t *v) \
    { READER(h); if (pin >= PINS) return Invalidparam; *v = r->s.field[pin]; return Success; } \
    int rfidSet##name(void *h, uint8_t pin, uint8_t v) \
    { READER(h); if (pin >= PINS) return Invalidparam; r->s.field[pin] = v; return Success; }

PIN_SETTING(GpioPinsConfig, gpioDirection)
PIN_SETTING(GpioPinsState, gpioState)

int rfidGetFixedFreq(void *h, FixedFreqParms *p) { READER(h); *p = r->s.fixedFreq; return Success; }

int rfidSetFixedFreq(void *h, FixedFreqParms *p)
{
    READER(h);
    if (p->number > MAX_FREQ) return Invalidparam;
    r->s.fixedFreq = *p;
    return Success;
}

int rfidGetTxOnOffTime(void *h, uint16_t *on, uint16_t *off)
{
    READER(h);
    *on = r->s.txOnTime;
    *off = r->s.txOffTime;
    return Success;
}

int rfidSetTxOnOffTime(void *h, uint16_t on, uint16_t off)
{
    READER(h);
    r->s.txOnTime = on;
    r->s.txOffTime = off;
    return Success;
}

int rfidEventNotify(void *h, uint8_t id, uint8_t setting)
{
    READER(h);
    if (id == 0xE0 /* AntennaBeginEnd */) r->s.notifyAntenna = setting;
    else if (id == 0xE1 /* LbtStatus */) r->s.notifyLbt = setting;
    else return Invalidparam;
    return Success;
}

/* RF tests */
int rfidCWOn(void *h, CWParms *p)
{
    READER(h);
    if (p->antennaId >= ANTENNAS) return Invalidparam;
    r->cw = 1;
    return Success;
}

int rfidCWOff(void *h) { READER(h); r->cw = 0; return Success; }

int rfidTxRandomData(void *h, TxRandDataParms *p)
{
    READER(h);
    return p->cw.antennaId >= ANTENNAS ? Invalidparam : Success;
}

/* Firmware update: announce, send the chunks, start. */
int rfidStartFwFileTransfer(void *h, const char *filename, int fileSize)
{
    READER(h);
    r->fwActive = 1;
    r->fwSize = fileSize;
    r->fwReceived = 0;
    return Success;
}

int rfidSendFwFileData(void *h, const uint8_t *data, int dataSize)
{
    READER(h);
    if (!r->fwActive || dataSize < 0 || dataSize > MAX_CHUNK || r->fwReceived + dataSize > r->fwSize) return Invalidparam;
    r->fwReceived += dataSize;
    return Success;
}

int rfidStartFwUpdate(void *h, uint8_t mode)
{
    READER(h);
    if (!r->fwActive || r->fwReceived != r->fwSize) return Incorrlen;
    if (mode > 1 /* YModemUpdateMode */) return Invalidparam;
    r->fwActive = 0;
    return Success;
}

/* Tag operations */

static int bitOf(const Bank *b, int i) { return (b->w[i / 16] >> (15 - i % 16)) & 1; }

/* A tag answers when it is not killed and, for every select filter, its bank's bits from the
   filter's bit address equal the mask (MSB first). */
static int answers(const Reader *r, const Tag *t)
{
    if (t->killed) return 0;
    for (int f = 0; f < r->filterCount; f++) {
        const SelectParms *p = &r->filters[f].p;
        const Bank *b = &t->bank[p->memoryBank];
        if (p->startAddress + p->bitLength > b->n * 16) return 0;
        for (int i = 0; i < p->bitLength; i++)
            if (bitOf(b, p->startAddress + i) != ((r->filters[f].mask[i / 8] >> (7 - i % 8)) & 1)) return 0;
    }
    return 1;
}

/* Words big-endian into a packet; returns the byte count. */
static int putWords(uint8_t *out, const uint16_t *w, int n)
{
    for (int i = 0; i < n; i++) {
        out[2 * i] = w[i] >> 8;
        out[2 * i + 1] = (uint8_t)w[i];
    }
    return 2 * n;
}

/* One inventory: rounds over the antenna ports that are on, until the round of a NonContinuous
   inventory ends or a Continuous one is cancelled, then InventoryStatus. With bank < 0 tags are
   reported as InventoryData (with the TID when FastId is on), else with that bank's words. */
static int inventory(void *h, ReplyCallback callback, void *custom, int bank, int start, int words)
{
    READER(h);
    uint8_t packet[1024] = { 0 };
    hd->cancel = 0;
    if (r->s.tempProtMode && (r->ambientTemp >= r->s.ambientThreshold || r->paTemp >= r->s.paThreshold)) {
        packet[0] = 1; /* OverTemperatureError */
        callback(0xD1, packet, 1, custom);
    } else do {
        for (uint8_t a = 0; a < ANTENNAS; a++) {
            if (!r->s.antennaState[a]) continue;
            if (r->s.notifyAntenna) callback(0xE0, (uint8_t[8]){ a, 0 /* Begin */ }, 2, custom);
            for (int i = 0; i < r->tagCount; i++) {
                Tag *t = &r->tags[i];
                const Bank *epc = &t->bank[1];
                int epcWords = epc->w[1] >> 11, length;
                uint16_t cmdId = 0xC0;
                if (!answers(r, t)) continue;
                if (epcWords > epc->n - 2) epcWords = epc->n - 2;
                packet[0] = a;
                packet[1] = (uint16_t)t->rssi >> 8;
                packet[2] = (uint8_t)t->rssi;
                length = 3 + putWords(packet + 3, epc->w + 1, 1 + epcWords);
                if (bank >= 0) {
                    if (start + words > t->bank[bank].n) continue;
                    length += putWords(packet + length, t->bank[bank].w + start, words);
                    cmdId = 0xC2;
                } else if (r->s.fastId) {
                    length += putWords(packet + length, t->bank[2].w, t->bank[2].n);
                    cmdId = 0xC1;
                }
                callback(cmdId, packet, length, custom);
            }
            if (r->s.notifyAntenna) callback(0xE0, (uint8_t[8]){ a, 1 /* End */ }, 2, custom);
        }
        if (r->s.lbt && r->s.notifyLbt) {
            uint8_t lbt[8] = { 0 /* NoInterferer */ };
            memcpy(lbt + 3, &r->s.fixedFreq.frequency[0], 4);
            callback(0xE1, lbt, 7, custom);
        }
        if (r->s.operationMode == 0) usleep(20000);
    } while (r->s.operationMode == 0 /* Continuous */ && !hd->cancel);
    packet[0] = 0; /* InventoryDone */
    callback(0xC7, packet, 1, custom);
    return Success;
}

int rfidTagInventory(void *h, InventoryParms *p) { return inventory(h, p->callback, p->custom, -1, 0, 0); }

int rfidTagInventoryUserSpecify(void *h, ReadParms *p)
{
    if (p->memoryBank > 3) return Invalidparam;
    return inventory(h, p->callback, p->custom, p->memoryBank, p->startAddress, p->wordLength);
}

int rfidCancelOperation(void *h) { READER(h); hd->cancel = 1; return Success; }

int rfidTagSelect(void *h, SelectParms *p)
{
    READER(h);
    if (p->mode > 2 || p->memoryBank > 3) return Invalidparam;
    if (p->mode != 1 /* Add */) r->filterCount = 0;
    if (p->mode == 0 /* Clear */) return Success;
    if (r->filterCount == MAX_FILTERS) return Invalidparam;
    Filter *f = &r->filters[r->filterCount++];
    f->p = *p;
    memcpy(f->mask, p->memoryData, (p->bitLength + 7) / 8);
    return Success;
}

/* The 32-bit password at word 0 (kill) or 2 (access) of the Reserved bank. */
static uint32_t password(const Tag *t, int word) { return (uint32_t)t->bank[0].w[word] << 16 | t->bank[0].w[word + 1]; }

/* The tag an access acts on, and the error it meets before acting: no tag, a wrong access
   password, a range past the end of the bank. */
static int target(Reader *r, uint32_t accessPassword, int bank, int start, int words, Tag **tag)
{
    *tag = NULL;
    for (int i = 0; i < r->tagCount && !*tag; i++)
        if (answers(r, &r->tags[i])) *tag = &r->tags[i];
    if (!*tag) return NoTagFound;
    if (accessPassword && accessPassword != password(*tag, 2)) return InvalidPassword;
    if (bank > 3 || start + words > (*tag)->bank[bank].n) return TagActionNotReply;
    return 0;
}

/* One TagAccessData reply: the operation ID big-endian, the error code, the words read. */
static int accessReply(ReplyCallback callback, void *custom, uint16_t operation, int error, const uint16_t *words, int n)
{
    uint8_t packet[600] = { operation >> 8, (uint8_t)operation, error };
    callback(0xC8, packet, 3 + putWords(packet + 3, words, n), custom);
    return Success;
}

int rfidTagRead(void *h, ReadParms *p)
{
    READER(h);
    Tag *t;
    int error = target(r, p->accessPassword, p->memoryBank, p->startAddress, p->wordLength, &t);
    return accessReply(p->callback, p->custom, 0x82, error, error ? NULL : t->bank[p->memoryBank].w + p->startAddress, error ? 0 : p->wordLength);
}

static int writeWords(void *h, WriteParms *p, uint16_t operation)
{
    READER(h);
    Tag *t;
    int error = target(r, p->accessPassword, p->memoryBank, p->startAddress, p->wordLength, &t);
    /* The Reserved bank holds the kill password (lock 0), then the access password (lock 1). */
    int lock = p->memoryBank == 0 ? p->startAddress >= 2 : p->memoryBank + 1;
    if (!error && t->lock[lock] >= Lock && p->accessPassword != password(t, 2)) error = InvalidPassword;
    if (!error) {
        memcpy(t->bank[p->memoryBank].w + p->startAddress, p->memoryData, 2 * p->wordLength);
        if (p->memoryBank == 1) storeCrc(&t->bank[1]);
    }
    return accessReply(p->callback, p->custom, operation, error, NULL, 0);
}

int rfidTagWrite(void *h, WriteParms *p) { return writeWords(h, p, 0x83); }
int rfidTagBlockWrite(void *h, WriteParms *p) { return writeWords(h, p, 0x86); }

int rfidTagLock(void *h, LockParms *p)
{
    READER(h);
    Tag *t;
    int error = target(r, p->accessPassword, 0, 0, 0, &t);
    for (int i = 0; !error && i < 5; i++)
        if (p->actions[i] != NoChanged) t->lock[i] = p->actions[i];
    return accessReply(p->callback, p->custom, 0x84, error, NULL, 0);
}

int rfidTagKill(void *h, KillParms *p)
{
    READER(h);
    Tag *t;
    int error = target(r, 0, 0, 0, 0, &t);
    if (!error) error = !password(t, 0) ? ZeroKillPassword : p->killPassword != password(t, 0) ? InvalidPassword : 0;
    if (!error) t->killed = 1;
    return accessReply(p->callback, p->custom, 0x85, error, NULL, 0);
}
