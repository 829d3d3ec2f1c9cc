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

/* Colour space of a bitmap (cColorSpace): a standard space by index, 0 = sRGB, 1 and 2 wider ones. */
typedef struct ColorProfile
{
	int index;
} ColorProfile;

/* Curve control point (ControlPointValues on the managed side): position and in/out tangent vectors. */
typedef struct CurvePoint
{
	float x, y, inX, inY, outX, outY;
} CurvePoint;

#define CURVE_MAX_POINTS 32

/* Tone/hue curve (CurveModel); points sorted by x, the first at x 0 and the last at x 1.
 * mode 0 linear, 1 and 2 smooth (monotone cubic), 3 smooth and periodic (hue curves). */
typedef struct Curve
{
	int mode;
	int count;
	CurvePoint points[CURVE_MAX_POINTS];
} Curve;

typedef void (*ProgressHandler)(float percent);
typedef unsigned char (*CancelQuery)(void);

/* Helpers shared by the stand-in's files; hidden, so the library exports only the entry points. */
#define ENGINE_HELPER __attribute__((visibility("hidden")))
ENGINE_HELPER void engine_set_error(void **error, const char *message);
ENGINE_HELPER HdrImage *hdr_image_new(int width, int height);
ENGINE_HELPER void hdr_image_free(HdrImage *image);
ENGINE_HELPER LdrBitmap *ldr_bitmap_new(int bits, int width, int height);
ENGINE_HELPER void ldr_bitmap_free(LdrBitmap *bitmap);
ENGINE_HELPER float srgb_decode(float v);

/* Entry points that other files of the stand-in call as well. */
void ToneMap_Render(void **error, void *image, void *bitmap, const float *params, const float *curves);
unsigned char ToneMap_Chromaticity(void **error, void *image, int x, int y, float *cx, float *cy);
/* the HDR image's in-place orientation operations */
void crfZhwlSad_CEDAzkGQon_15(void **error, void *instance);
void crfZhwlSad_KQDRQpwwoJ_16(void **error, void *instance);
void crfZhwlSad_LuXsuRqmfp_17(void **error, void *instance);
void crfZhwlSad_ZeOIJkwTKQ_18(void **error, void *instance);

#endif
