/*
 * Stand-in for the program's native image engine OLOENGINEDLL (a Windows DLL that cannot be had).
 * Built with gcc into libOLOENGINEDLL.so, which Mono loads for [DllImport("OLOENGINEDLL.dll")].
 * It exports only the entry points the program calls and does plain but real work on real pixels.
 * This header holds what the stand-in's files share.
 *
 * Conventions: every entry takes `void **error` first. On success it leaves *error alone; on a
 * programming error or an allocation failure it stores a message owned by the library (never
 * freed by the caller) and returns 0/NULL. A message starting with "Out of memory" means out of
 * memory. File readers and writers report expected failures through a status code instead
 * (0 = ok, 1 = out of memory, 2 and above = unreadable / corrupt / cannot write).
 */
#ifndef OLOENGINE_H
#define OLOENGINE_H

#include <stdint.h>

/* HDR float image: linear RGB, 3 floats per pixel, rows top-down. */
typedef struct HdrImage
{
	int width;
	int height;
	float *pixels;
} HdrImage;

/* 8- or 16-bit display/export bitmap; the upcast to the cBitmapLDR base returns the same pointer.
 * bits 8: B,G,R bytes; bits 16: R,G,B unsigned shorts. Rows top-down, stride a multiple of 4. */
typedef struct LdrBitmap
{
	int bits;
	int width;
	int height;
	int stride;
	unsigned char *data;
	void *colorspace;
} LdrBitmap;

typedef void (*ProgressHandler)(float percent);
typedef unsigned char (*CancelQuery)(void);

void engine_set_error(void **error, const char *message);
HdrImage *hdr_image_new(int width, int height);
void hdr_image_free(HdrImage *image);
LdrBitmap *ldr_bitmap_new(int bits, int width, int height);
void ldr_bitmap_free(LdrBitmap *bitmap);

#endif
