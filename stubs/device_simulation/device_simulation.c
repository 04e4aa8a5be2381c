/*
 * Stand-in for the device simulation library device_simulation.dll, which this machine lacks.
 * It is not the device: it keeps the UI config and the icon file system's path that
 * DS_Device_UI_init is given (the other arrays carry no length), holds thread-safe holding and input
 * register arrays for the DS_* register calls, and on DS_LVGL_Flush paints the widgets of the
 * first screen of the UI config (a rectangle each, coloured by widget type) and the last touch
 * into the 320x480 RGB565 frame. DS_LVGL_proccess calls the registered callback.
 * Built by the project's build as libdevice_simulation.so beside DownloadTool.exe.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define W 320
#define H 480

typedef void (*flush_cb)(int);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint16_t holding[65536];
static uint16_t inputs[65536];
static uint16_t *ui_config = NULL;
static int ui_config_len = 0;
static char icons_path[1024];
static int32_t time_offset = 0;
static flush_cb callback = NULL;
static int touch_x = -1, touch_y = -1, touch_down = 0;

void DS_LVGL_init(flush_cb cb) { callback = cb; }

void DS_LVGL_deinit(void) { callback = NULL; }

void DS_LVGL_proccess(void) { if (callback) callback(0); }

void DS_LVGL_SendMouseEvent(int x, int y, int ev)
{
    pthread_mutex_lock(&lock);
    touch_x = x;
    touch_y = y;
    touch_down = ev;
    pthread_mutex_unlock(&lock);
}

/* The UI config carries its own length in word 0; the other arrays are kept by the caller. */
void DS_Device_UI_init(const uint16_t *settings, const uint16_t *user_vars, const uint16_t *ui_cfg,
                       const char *icons_bin_path, const uint16_t *logic)
{
    (void)settings; (void)user_vars; (void)logic;
    pthread_mutex_lock(&lock);
    free(ui_config);
    ui_config = NULL;
    ui_config_len = 0;
    if (ui_cfg)
    {
        ui_config_len = ui_cfg[0] + 1;
        ui_config = malloc(ui_config_len * sizeof(uint16_t));
        memcpy(ui_config, ui_cfg, ui_config_len * sizeof(uint16_t));
    }
    icons_path[0] = 0;
    if (icons_bin_path) strncat(icons_path, icons_bin_path, sizeof(icons_path) - 1);
    pthread_mutex_unlock(&lock);
}

void DS_Device_Close(void)
{
    pthread_mutex_lock(&lock);
    free(ui_config);
    ui_config = NULL;
    ui_config_len = 0;
    touch_x = touch_y = -1;
    pthread_mutex_unlock(&lock);
}

void DS_SetDateTimeOffset(int32_t offset_s) { time_offset = offset_s; }

static void fill(uint16_t *fb, int x, int y, int w, int h, uint16_t c)
{
    for (int j = y < 0 ? 0 : y; j < y + h && j < H; j++)
        for (int i = x < 0 ? 0 : x; i < x + w && i < W; i++)
            fb[j * W + i] = c;
}

/* Walks the first screen: [id][widgets][props][alerts length][alerts...][props...], then per
 * widget [type][id][props][length][x][y][w][h]... and its props (header = type << 8 | length). */
static void paint_first_screen(uint16_t *fb)
{
    static const uint16_t colours[] = { 0x8410, 0x0000, 0x249E, 0xC71F, 0x4D6A, 0xFE00, 0x9936, 0x061A, 0xF206 };
    int p = 2, n = ui_config_len;
    if (n < 2 || ui_config[1] == 0) return;
    if (p + 4 > n) return;
    p++;
    int widgets = ui_config[p++], props = ui_config[p++], alerts = ui_config[p++];
    p += alerts;
    for (int i = 0; i < props && p < n; i++) p += 1 + (ui_config[p] & 0xFF);
    for (int i = 0; i < widgets && p + 8 <= n; i++)
    {
        int type = ui_config[p], wprops = ui_config[p + 2], len = ui_config[p + 3];
        int x = ui_config[p + 4], y = ui_config[p + 5], w = ui_config[p + 6], h = ui_config[p + 7];
        fill(fb, x, y, w, h, colours[type < 9 ? type : 0]);
        p += 4 + len;
        for (int k = 0; k < wprops && p < n; k++) p += 1 + (ui_config[p] & 0xFF);
    }
}

void DS_LVGL_Flush(uint8_t *buf)
{
    uint16_t *fb = malloc(W * H * sizeof(uint16_t));
    pthread_mutex_lock(&lock);
    for (int i = 0; i < W * H; i++) fb[i] = 0xFFFF;
    paint_first_screen(fb);
    if (touch_x >= 0) fill(fb, touch_x - 3, touch_y - 3, 7, 7, touch_down ? 0xF800 : 0x07E0);
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < W * H; i++)
    {
        buf[2 * i] = (uint8_t)fb[i];
        buf[2 * i + 1] = (uint8_t)(fb[i] >> 8);
    }
    free(fb);
}

static void copy_regs(uint16_t *regs, uint16_t start, uint16_t *data, uint16_t len, int write)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < len; i++)
    {
        uint16_t r = (uint16_t)(start + i);
        if (write) regs[r] = data[i]; else data[i] = regs[r];
    }
    pthread_mutex_unlock(&lock);
}

void DS_WriteMultipleHoldingRegs(uint16_t start, uint16_t *data, uint16_t len) { copy_regs(holding, start, data, len, 1); }
void DS_ReadMultipleHoldingRegs(uint16_t start, uint16_t *data, uint16_t len) { copy_regs(holding, start, data, len, 0); }
void DS_WriteSingleHoldingReg(uint16_t reg, uint16_t v) { copy_regs(holding, reg, &v, 1, 1); }
uint16_t DS_ReadSingleHoldingReg(uint16_t reg) { uint16_t v; copy_regs(holding, reg, &v, 1, 0); return v; }
void DS_WriteMultipleInputRegs(uint16_t start, uint16_t *data, uint16_t len) { copy_regs(inputs, start, data, len, 1); }
void DS_ReadMultipleInputRegs(uint16_t start, uint16_t *data, uint16_t len) { copy_regs(inputs, start, data, len, 0); }
void DS_WriteSingleInputReg(uint16_t reg, uint16_t v) { copy_regs(inputs, reg, &v, 1, 1); }
uint16_t DS_ReadSingleInputReg(uint16_t reg) { uint16_t v; copy_regs(inputs, reg, &v, 1, 0); return v; }
