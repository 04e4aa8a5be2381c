/*
 * Stand-in for the LVGL renderer library custom_lvgl_app.dll, which this machine lacks.
 * It is not LVGL: it keeps the objects that LVGL_CreateObject makes with their rectangles,
 * colours and texts, and on LVGL_Flush paints them into the 320x480 RGB565 frame (background,
 * border, indicator part, and each character of a text as a small block in the text colour).
 * Text sizes are estimated from the character count and the font size; CustomFormat formats
 * one number with the printf conversion found in the format. An icon is drawn from the BMP file
 * (16, 24 or 32 bits a pixel, uncompressed or 16-bit bit fields) that LVGL_SetIconFromFile names.
 * Built by the project's build as libcustom_lvgl_app.so beside DownloadTool.exe.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define W 320
#define H 480
#define MAX_OBJ 4096
#define TRANSPARENT 4

typedef void (*flush_cb)(int);

typedef struct {
    int used, id, type, x, y, w, h;
    uint16_t bg, text_color, part_color, border_color;
    int font, align, state, vertical, min, max, step, shadow, padding;
    char text[256];
    uint16_t *image;            /* icon pixels, RGB565 */
    int image_w, image_h;
} obj_t;

static obj_t objs[MAX_OBJ];
static int order[MAX_OBJ];      /* drawing order, back to front */
static int count = 0;
static int next_id = 1;
static uint16_t screen_bg = 0xFFFF;
static flush_cb callback = NULL;

static void drop_image(obj_t *o)
{
    free(o->image);
    o->image = NULL;
    o->image_w = o->image_h = 0;
}

static obj_t *find(int id)
{
    for (int i = 0; i < count; i++)
        if (objs[order[i]].id == id) return &objs[order[i]];
    return NULL;
}

static int slot_of(int id)
{
    for (int i = 0; i < count; i++)
        if (objs[order[i]].id == id) return i;
    return -1;
}

void LVGL_init(flush_cb cb) { callback = cb; }

void LVGL_proccess(void) { if (callback) callback(0); }

static void fill(uint16_t *fb, int x, int y, int w, int h, uint16_t c)
{
    if (c == TRANSPARENT) return;
    for (int j = y < 0 ? 0 : y; j < y + h && j < H; j++)
        for (int i = x < 0 ? 0 : x; i < x + w && i < W; i++)
            fb[j * W + i] = c;
}

static void frame(uint16_t *fb, int x, int y, int w, int h, uint16_t c)
{
    fill(fb, x, y, w, 1, c);
    fill(fb, x, y + h - 1, w, 1, c);
    fill(fb, x, y, 1, h, c);
    fill(fb, x + w - 1, y, 1, h, c);
}

static int utf8_len(const char *s)
{
    int n = 0;
    for (; *s; s++) if ((*s & 0xC0) != 0x80) n++;
    return n;
}

static void text(uint16_t *fb, obj_t *o)
{
    int n = utf8_len(o->text);
    if (n == 0 || o->text_color == TRANSPARENT) return;
    int font = o->font > 0 ? o->font : 16;
    int cw = font * 6 / 10, ch = font * 7 / 10;
    int tw = n * cw;
    int x = o->x + o->padding;
    if (o->align == 2) x = o->x + (o->w - tw) / 2;
    else if (o->align == 3) x = o->x + o->w - tw - o->padding;
    else if (o->type == 2 || o->type == 6) x = o->x + (o->w - tw) / 2;
    int y = o->y + (o->h - ch) / 2;
    for (const char *s = o->text; *s; s++)
    {
        if ((*s & 0xC0) == 0x80) continue;
        if (*s != ' ') fill(fb, x + 1, y, cw - 2, ch, o->text_color);
        x += cw;
    }
}

void LVGL_Flush(uint8_t *buf)
{
    uint16_t *fb = malloc(W * H * sizeof(uint16_t));
    for (int i = 0; i < W * H; i++) fb[i] = screen_bg;
    for (int k = 0; k < count; k++)
    {
        obj_t *o = &objs[order[k]];
        fill(fb, o->x, o->y, o->w, o->h, o->bg);
        if (o->part_color != TRANSPARENT && o->max > o->min)
        {
            int len = o->vertical ? o->h / 2 : o->w / 2;
            if (o->vertical) fill(fb, o->x, o->y + o->h - len, o->w, len, o->part_color);
            else fill(fb, o->x, o->y, len, o->h, o->part_color);
        }
        for (int j = 0; o->image && j < o->image_h && j < o->h; j++)
            for (int i = 0; i < o->image_w && i < o->w; i++)
            {
                int x = o->x + i, y = o->y + j;
                if (x >= 0 && x < W && y >= 0 && y < H) fb[y * W + x] = o->image[j * o->image_w + i];
            }
        if (o->border_color != TRANSPARENT) frame(fb, o->x, o->y, o->w, o->h, o->border_color);
        text(fb, o);
    }
    for (int i = 0; i < W * H; i++)
    {
        buf[2 * i] = (uint8_t)fb[i];
        buf[2 * i + 1] = (uint8_t)(fb[i] >> 8);
    }
    free(fb);
}

int LVGL_CreateObject(int type, int x, int y, int w, int h, const char *txt)
{
    if (count >= MAX_OBJ) return -1;
    int slot = 0;
    while (objs[slot].used) slot++;
    obj_t *o = &objs[slot];
    memset(o, 0, sizeof(*o));
    o->used = 1;
    o->id = next_id++;
    o->type = type;
    o->x = x; o->y = y; o->w = w; o->h = h;
    o->bg = o->text_color = o->part_color = o->border_color = TRANSPARENT;
    if (txt) snprintf(o->text, sizeof(o->text), "%s", txt);
    order[count++] = slot;
    return o->id;
}

void LVGL_DeleteObject(int id)
{
    int i = slot_of(id);
    if (i < 0) return;
    objs[order[i]].used = 0;
    drop_image(&objs[order[i]]);
    memmove(&order[i], &order[i + 1], (count - i - 1) * sizeof(int));
    count--;
}

void LVGL_ClearScreen(void)
{
    for (int i = 0; i < count; i++) { objs[order[i]].used = 0; drop_image(&objs[order[i]]); }
    count = 0;
}

void LVGL_ObjMoveForeground(int id)
{
    int i = slot_of(id);
    if (i < 0) return;
    int s = order[i];
    memmove(&order[i], &order[i + 1], (count - i - 1) * sizeof(int));
    order[count - 1] = s;
}

void LVGL_ObjMoveBackground(int id)
{
    int i = slot_of(id);
    if (i < 0) return;
    int s = order[i];
    memmove(&order[1], &order[0], i * sizeof(int));
    order[0] = s;
}

#define SETTER(name, field, type) \
    void name(int id, type v) { obj_t *o = find(id); if (o) o->field = v; }

SETTER(LVGL_ChangeTextColor, text_color, uint16_t)
SETTER(LVGL_ChangeButtonArrayColor, part_color, uint16_t)
SETTER(LVGL_ChangeBgColor, bg, uint16_t)
SETTER(LVGL_ChangeObjectBorderPadding, padding, short)
SETTER(LVGL_ChangeShadowWidth, shadow, int)
SETTER(LVGL_ChangeTextAlignment, align, uint8_t)
SETTER(LVGL_ChangeFontSize, font, uint8_t)
SETTER(LVGL_SetModeVertical, vertical, int)
SETTER(LVGL_ObjSetState, state, int)

void LVGL_ChangeObjectGap(int id, short gap) { (void)id; (void)gap; }

void LVGL_ChangeObjectPosition(int id, int x, int y) { obj_t *o = find(id); if (o) { o->x = x; o->y = y; } }

void LVGL_ChangeObjectSize(int id, int w, int h) { obj_t *o = find(id); if (o) { o->w = w; o->h = h; } }

void LVGL_ChangeText(int id, const char *txt)
{
    obj_t *o = find(id);
    if (o) snprintf(o->text, sizeof(o->text), "%s", txt ? txt : "");
}

/* The main part takes the background colour; the other parts are the indicator or knob. */
void LVGL_ChangeObjectPartColor(int id, uint16_t color, int part)
{
    obj_t *o = find(id);
    if (!o) return;
    if (part == 0) o->bg = color; else o->part_color = color;
}

void LVGL_ChangeObjectBorderColor(int id, uint16_t color, int part) { (void)part; obj_t *o = find(id); if (o) o->border_color = color; }

static uint32_t le(const uint8_t *p, int n)
{
    uint32_t v = 0;
    for (int i = n - 1; i >= 0; i--) v = (v << 8) | p[i];
    return v;
}

/* Loads the BMP named after the drive prefix ("A:") into the object's RGB565 pixels. */
void LVGL_SetIconFromFile(int id, const char *file)
{
    obj_t *o = find(id);
    if (!o || !file) return;
    drop_image(o);
    const char *path = strchr(file, ':') ? strchr(file, ':') + 1 : file;
    FILE *f = fopen(path, "rb");
    if (!f) return;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    uint8_t *d = malloc(size);
    if (fread(d, 1, size, f) != (size_t)size || size < 54 || d[0] != 'B' || d[1] != 'M') { fclose(f); free(d); return; }
    fclose(f);
    uint32_t off = le(d + 10, 4), compression = le(d + 30, 4);
    int w = (int)le(d + 18, 4), h = (int)(int32_t)le(d + 22, 4), bpp = (int)le(d + 28, 2);
    int top_down = h < 0;
    if (top_down) h = -h;
    int stride = ((w * bpp + 31) / 32) * 4;
    int rgb565 = bpp == 16 && compression == 3 && le(d + 54, 4) == 0xF800;
    if (w <= 0 || h <= 0 || w > W || h > H || (bpp != 16 && bpp != 24 && bpp != 32) || off + (long)stride * h > size) { free(d); return; }
    o->image = malloc(w * h * sizeof(uint16_t));
    o->image_w = w;
    o->image_h = h;
    for (int y = 0; y < h; y++)
    {
        const uint8_t *row = d + off + (long)stride * (top_down ? y : h - 1 - y);
        for (int x = 0; x < w; x++)
        {
            uint16_t c;
            if (bpp == 16)
            {
                uint16_t v = (uint16_t)le(row + 2 * x, 2);
                c = rgb565 ? v : (uint16_t)(((v & 0x7C00) << 1) | ((v & 0x03E0) << 1) | (v & 0x1F));
            }
            else
            {
                const uint8_t *p = row + x * (bpp / 8);
                c = (uint16_t)(((p[2] >> 3) << 11) | ((p[1] >> 2) << 5) | (p[0] >> 3));
            }
            o->image[y * w + x] = c;
        }
    }
    free(d);
}

void LVGL_SetRange(int id, int min, int max, int step) { obj_t *o = find(id); if (o) { o->min = min; o->max = max; o->step = step; } }

/* The material palette's main colours, RGB565. */
uint16_t LVLG_Get_Palette_Color(int palette)
{
    static const uint16_t pal[] = { 0xF206, 0xE8EC, 0x9936, 0x61F6, 0x3A96, 0x249E, 0x04FF, 0x061A,
                                    0x04B1, 0x4D6A, 0x8E29, 0xCF27, 0xFF46, 0xFE00, 0xFCC0, 0xFAA4,
                                    0x7A69, 0x5C2E, 0x9CD3 };
    return palette >= 0 && palette < 19 ? pal[palette] : 0;
}

void LVGL_GetTextSize(const char *txt, uint8_t font, short *height, short *width)
{
    int f = font ? font : 16;
    *height = (short)(f * 5 / 4);
    *width = (short)(utf8_len(txt ? txt : "") * f * 6 / 10);
}

void LVGL_SetScreenBgColor(uint16_t color) { screen_bg = color == TRANSPARENT ? 0xFFFF : color; }

/* Formats val with the first printf conversion of fmt; text around it is kept. */
void CustomFormat(const char *fmt, float val, char *out)
{
    const int size = 100;
    const char *p = fmt;
    while ((p = strchr(p, '%')) != NULL && p[1] == '%') p += 2;
    if (!p) { snprintf(out, size, "%s", fmt); return; }
    const char *e = p + 1;
    while (*e && strchr("-+ #0123456789.", *e)) e++;
    char spec[32];
    int n = (int)(e - p) + 1;
    if (n >= (int)sizeof(spec) || !*e) { snprintf(out, size, "%s", fmt); return; }
    memcpy(spec, p, n);
    spec[n] = 0;
    char head[100], tail[100], mid[64];
    snprintf(head, sizeof(head), "%.*s", (int)(p - fmt), fmt);
    snprintf(tail, sizeof(tail), "%s", e + 1);
    if (strchr("dixXuo", *e)) snprintf(mid, sizeof(mid), spec, (int)val);
    else if (strchr("fFeEgG", *e)) snprintf(mid, sizeof(mid), spec, (double)val);
    else snprintf(mid, sizeof(mid), "%s", spec);
    snprintf(out, size, "%s%s%s", head, mid, tail);
}
