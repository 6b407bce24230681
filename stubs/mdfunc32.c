/*
 * Stand-in for the CC-Link board's driver library MDFUNC32, for machines
 * without the board. Written from the callers of Garretor.Comms.CCLink.Mdfunc32:
 * one board on channel 151, with B (bit) and W (word) device memory held in
 * this process. Built into libMDFUNC32.so by Mdfunc32.targets.
 */
#include <stdint.h>
#include <string.h>

#define CHANNEL 151
#define DEV_B 23
#define DEV_W 24
#define B_WORDS 512   /* 8192 bits */
#define W_WORDS 8192
#define LED_RUN 0x0001

#define ERR_CHANNEL 1   /* no board on the channel */
#define ERR_OPENED 66   /* channel already open */
#define ERR_PATH -1     /* path not open */
#define ERR_DEVICE -3   /* unknown device type */
#define ERR_RANGE -5    /* device number or size past the memory */

static int32_t open_path;   /* 0 while closed */
static int16_t b_mem[B_WORDS];
static int16_t w_mem[W_WORDS];

static int is_open(int32_t path)
{
    return open_path != 0 && path == open_path;
}

/* Words from the one holding device devNo; NULL with *err set when out of reach. */
static int16_t *words_at(int32_t path, int32_t devType, int32_t devNo, int32_t size, int32_t *err)
{
    int32_t first, count;
    int16_t *mem;
    if (!is_open(path)) { *err = ERR_PATH; return NULL; }
    if (devType == DEV_B) { mem = b_mem; count = B_WORDS; first = devNo < 0 ? -1 : devNo / 16; }
    else if (devType == DEV_W) { mem = w_mem; count = W_WORDS; first = devNo; }
    else { *err = ERR_DEVICE; return NULL; }
    if (first < 0 || first >= count || size < 0 || size > (count - first) * 2) { *err = ERR_RANGE; return NULL; }
    *err = 0;
    return mem + first;
}

int16_t mdOpen(int16_t chan, int16_t mode, int32_t *path)
{
    (void)mode;
    if (chan != CHANNEL) return ERR_CHANNEL;
    *path = chan;
    if (open_path != 0) return ERR_OPENED;
    open_path = chan;
    return 0;
}

int16_t mdClose(int32_t path)
{
    if (!is_open(path)) return ERR_PATH;
    open_path = 0;
    return 0;
}

/* Copies size bytes to (send) or from the memory of devNo. */
static int32_t transfer(int32_t path, int32_t devType, int32_t devNo, int32_t size, int16_t *data, int send)
{
    int32_t err;
    int16_t *mem = words_at(path, devType, devNo, size, &err);
    if (mem && send) memcpy(mem, data, (size_t)size);
    else if (mem) memcpy(data, mem, (size_t)size);
    return err;
}

int32_t mdSendEx(int32_t path, int32_t netNo, int32_t stNo, int32_t devType, int32_t devNo, int32_t *size, int16_t *data)
{
    (void)netNo; (void)stNo;
    return transfer(path, devType, devNo, *size, data, 1);
}

int32_t mdReceiveEx(int32_t path, int32_t netNo, int32_t stNo, int32_t devType, int32_t devNo, int32_t *size, int16_t *data)
{
    (void)netNo; (void)stNo;
    return transfer(path, devType, devNo, *size, data, 0);
}

/* Sets or clears bit devNo of B. */
static int32_t set_bit(int32_t path, int32_t devType, int32_t devNo, int on)
{
    int32_t err;
    int16_t *word = words_at(path, devType, devNo, 2, &err);
    if (!word) return err;
    if (devType != DEV_B) return ERR_DEVICE;
    if (on) *word = (int16_t)(*word | (1 << (devNo % 16)));
    else *word = (int16_t)(*word & ~(1 << (devNo % 16)));
    return 0;
}

int32_t mdDevSetEx(int32_t path, int32_t netNo, int32_t stNo, int32_t devType, int32_t devNo)
{
    (void)netNo; (void)stNo;
    return set_bit(path, devType, devNo, 1);
}

int32_t mdDevRstEx(int32_t path, int32_t netNo, int32_t stNo, int32_t devType, int32_t devNo)
{
    (void)netNo; (void)stNo;
    return set_bit(path, devType, devNo, 0);
}

int16_t mdBdLedRead(int32_t path, int16_t *data)
{
    if (!is_open(path)) return ERR_PATH;
    *data = LED_RUN;
    return 0;
}
