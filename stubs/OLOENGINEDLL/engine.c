/*
 * Stand-in for the native image engine OLOENGINEDLL: the shared helpers, the HDR float image
 * (HdrImage), the 8-bit BGR and 16-bit RGB bitmaps (Bitmap8, Bitmap16), the standard colour
 * spaces (DisplayColorProfile), the EXIF orientation arithmetic (OrientationMapper) and the
 * release entries of the wrappers that own no other entry here.
 */
#include <stdlib.h>
#include <string.h>
#include "engine.h"

static __thread char error_text[256];

void engine_set_error(void **error, const char *message)
{
	strncpy(error_text, message, sizeof error_text - 1);
	if (error)
		*error = error_text;
}

HdrImage *hdr_image_new(int width, int height)
{
	HdrImage *image;
	if (width <= 0 || height <= 0 || !(image = malloc(sizeof *image)))
		return NULL;
	image->width = width;
	image->height = height;
	if (!(image->pixels = calloc((size_t)width * height * 3, sizeof(float))))
	{
		free(image);
		return NULL;
	}
	return image;
}

void hdr_image_free(HdrImage *image)
{
	if (image)
		free(image->pixels);
	free(image);
}

LdrBitmap *ldr_bitmap_new(int bits, int width, int height)
{
	LdrBitmap *bitmap;
	if (width <= 0 || height <= 0 || !(bitmap = calloc(1, sizeof *bitmap)))
		return NULL;
	bitmap->bits = bits;
	bitmap->width = width;
	bitmap->height = height;
	bitmap->stride = (width * 3 * (bits / 8) + 3) & ~3;
	if (!(bitmap->data = calloc((size_t)bitmap->stride, height)))
	{
		free(bitmap);
		return NULL;
	}
	return bitmap;
}

void ldr_bitmap_free(LdrBitmap *bitmap)
{
	if (bitmap)
		free(bitmap->data);
	free(bitmap);
}

static const char out_of_memory[] = "Out of memory in the image engine.";

/* ---- HdrImage: the HDR float image ---- */

void Delete_crfZhwlSad(void **error, void *instance)
{
	hdr_image_free(instance);
}

void *New_crfZhwlSad_2(void **error, int width, int height)
{
	HdrImage *image = hdr_image_new(width, height);
	if (!image)
		engine_set_error(error, width > 0 && height > 0 ? out_of_memory : "Invalid image size.");
	return image;
}

int crfZhwlSad_gvUuCazYwf_4(void **error, void *instance)
{
	return ((HdrImage *)instance)->width;
}

int crfZhwlSad_RkVKAJYkBV_5(void **error, void *instance)
{
	return ((HdrImage *)instance)->height;
}

/* A new image of width x height; with quality set each pixel is the mean of the source pixels it
 * covers (box filter), else the nearest source pixel. */
void *crfZhwlSad_kVSREIXhlG_11(void **error, void *instance, int width, int height, unsigned char quality)
{
	HdrImage *src = instance, *dst = hdr_image_new(width, height);
	if (!dst)
	{
		engine_set_error(error, width > 0 && height > 0 ? out_of_memory : "Invalid image size.");
		return NULL;
	}
	for (int y = 0; y < height; y++)
	{
		int y0 = (int)((long long)y * src->height / height), y1 = (int)((long long)(y + 1) * src->height / height);
		if (!quality)
			y0 = (int)(((long long)y * 2 + 1) * src->height / (2 * height)), y1 = y0 + 1;
		if (y1 <= y0)
			y1 = y0 + 1;
		for (int x = 0; x < width; x++)
		{
			int x0 = (int)((long long)x * src->width / width), x1 = (int)((long long)(x + 1) * src->width / width);
			if (!quality)
				x0 = (int)(((long long)x * 2 + 1) * src->width / (2 * width)), x1 = x0 + 1;
			if (x1 <= x0)
				x1 = x0 + 1;
			float sum[3] = { 0, 0, 0 };
			for (int sy = y0; sy < y1; sy++)
				for (int sx = x0; sx < x1; sx++)
					for (int c = 0; c < 3; c++)
						sum[c] += src->pixels[((size_t)sy * src->width + sx) * 3 + c];
			for (int c = 0; c < 3; c++)
				dst->pixels[((size_t)y * width + x) * 3 + c] = sum[c] / ((y1 - y0) * (x1 - x0));
		}
	}
	return dst;
}

enum { ROTATE_CW, ROTATE_CCW, FLIP_X, FLIP_Y };

/* Turns or mirrors the image in place; a rotation swaps width and height. */
static void hdr_transform(void **error, HdrImage *image, int op)
{
	int w = image->width, h = image->height;
	float *src = image->pixels, *dst;
	if (error && *error)
		return;
	if (op == FLIP_X || op == FLIP_Y)
	{
		for (int y = 0; y < (op == FLIP_Y ? h / 2 : h); y++)
			for (int x = 0; x < (op == FLIP_X ? w / 2 : w); x++)
			{
				float *a = src + ((size_t)y * w + x) * 3;
				float *b = op == FLIP_X ? src + ((size_t)y * w + (w - 1 - x)) * 3 : src + ((size_t)(h - 1 - y) * w + x) * 3;
				for (int c = 0; c < 3; c++)
				{
					float t = a[c];
					a[c] = b[c];
					b[c] = t;
				}
			}
		return;
	}
	if (!(dst = malloc((size_t)w * h * 3 * sizeof(float))))
	{
		engine_set_error(error, out_of_memory);
		return;
	}
	/* the new image is h wide and w high */
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++)
		{
			size_t to = op == ROTATE_CW ? (size_t)x * h + (h - 1 - y) : (size_t)(w - 1 - x) * h + y;
			memcpy(dst + to * 3, src + ((size_t)y * w + x) * 3, 3 * sizeof(float));
		}
	free(src);
	image->pixels = dst;
	image->width = h;
	image->height = w;
}

/* Applies an EXIF orientation (1..8; 0 means unknown, taken as 1): the stored image is turned the
 * way the orientation says it is shown. */
void crfZhwlSad_HRPwaOEiWE_12(void **error, void *instance, int orientation)
{
	switch (orientation)
	{
	case 2: hdr_transform(error, instance, FLIP_X); break;
	case 3: hdr_transform(error, instance, FLIP_X); hdr_transform(error, instance, FLIP_Y); break;
	case 4: hdr_transform(error, instance, FLIP_Y); break;
	case 5: hdr_transform(error, instance, ROTATE_CW); hdr_transform(error, instance, FLIP_X); break;
	case 6: hdr_transform(error, instance, ROTATE_CW); break;
	case 7: hdr_transform(error, instance, ROTATE_CCW); hdr_transform(error, instance, FLIP_X); break;
	case 8: hdr_transform(error, instance, ROTATE_CCW); break;
	}
}

void crfZhwlSad_CEDAzkGQon_15(void **error, void *instance) { hdr_transform(error, instance, ROTATE_CW); }
void crfZhwlSad_KQDRQpwwoJ_16(void **error, void *instance) { hdr_transform(error, instance, ROTATE_CCW); }
void crfZhwlSad_LuXsuRqmfp_17(void **error, void *instance) { hdr_transform(error, instance, FLIP_X); }
void crfZhwlSad_ZeOIJkwTKQ_18(void **error, void *instance) { hdr_transform(error, instance, FLIP_Y); }

/* ---- Bitmap8 (8-bit B,G,R) and Bitmap16 (16-bit R,G,B) ---- */

static ColorProfile standard_profiles[3] = { { 0 }, { 1 }, { 2 } };

static void *bitmap_new(void **error, int bits, int width, int height, void *colorspace)
{
	LdrBitmap *bitmap = ldr_bitmap_new(bits, width, height);
	if (!bitmap)
		engine_set_error(error, width > 0 && height > 0 ? out_of_memory : "Invalid image size.");
	else
		bitmap->colorspace = colorspace ? colorspace : &standard_profiles[0];
	return bitmap;
}

void Delete_HwzzWnfxYQ(void **error, void *instance) { ldr_bitmap_free(instance); }
void *New_HwzzWnfxYQ_3(void **error, int width, int height, void *colorspace) { return bitmap_new(error, 8, width, height, colorspace); }
void *HwzzWnfxYQ_lswTLPGtuT_cBitmapLDR_5(void **error, void *instance) { return instance; }
int HwzzWnfxYQ_gvUuCazYwf_6(void **error, void *instance) { return ((LdrBitmap *)instance)->width; }
int HwzzWnfxYQ_RkVKAJYkBV_7(void **error, void *instance) { return ((LdrBitmap *)instance)->height; }
int HwzzWnfxYQ_qUwnzcloTy_8(void **error, void *instance) { return ((LdrBitmap *)instance)->stride; }
unsigned char *HwzzWnfxYQ_XTaYQjXJqB_9(void **error, void *instance) { return ((LdrBitmap *)instance)->data; }

void Delete_GfboKxAHUb(void **error, void *instance) { ldr_bitmap_free(instance); }

void *New_GfboKxAHUb_2(void **error, int width, int height, int colorspace)
{
	return bitmap_new(error, 16, width, height, &standard_profiles[colorspace >= 0 && colorspace < 3 ? colorspace : 0]);
}

void *GfboKxAHUb_lswTLPGtuT_cBitmapLDR_4(void **error, void *instance) { return instance; }

/* ---- DisplayColorProfile: a standard colour space by index ---- */

void Delete_ZeDLTzjYDP(void **error, void *instance) { free(instance); }

void *ZeDLTzjYDP_UNkrQGzZkx_2(void **error, int index)
{
	ColorProfile *profile;
	if (index < 0 || index > 2)
	{
		engine_set_error(error, "Unknown standard colour space.");
		return NULL;
	}
	if (!(profile = malloc(sizeof *profile)))
		engine_set_error(error, out_of_memory);
	else
		profile->index = index;
	return profile;
}

/* ---- OrientationMapper: the EXIF orientation after turning an image of orientation o (0 = 1) ---- */

static int orientation_after(void **error, int o, const int table[9])
{
	if (o < 0 || o > 8)
	{
		engine_set_error(error, "Unknown orientation.");
		return 0;
	}
	return table[o];
}

static const int flip_x[9] = { 2, 2, 1, 4, 3, 6, 5, 8, 7 };
static const int flip_y[9] = { 4, 4, 3, 2, 1, 8, 7, 6, 5 };
static const int rotate_cw[9] = { 6, 6, 7, 8, 5, 2, 3, 4, 1 };
static const int rotate_ccw[9] = { 8, 8, 5, 6, 7, 4, 1, 2, 3 };

int CSjoxupGUE_zQKUPaQNyz_2(void **error, int o) { return orientation_after(error, o, flip_x); }
int CSjoxupGUE_VlMjhuVEPj_3(void **error, int o) { return orientation_after(error, o, flip_y); }
int CSjoxupGUE_AYdhVvQMss_4(void **error, int o) { return orientation_after(error, o, rotate_cw); }
int CSjoxupGUE_heJGEktHDS_5(void **error, int o) { return orientation_after(error, o, rotate_ccw); }

/* ---- release entries of wrappers whose objects this stand-in never creates ---- */

#define PLAIN_DELETE(name) \
	void name(void **error, void *instance) { free(instance); }

PLAIN_DELETE(Delete_CSjoxupGUE)
PLAIN_DELETE(Delete_urobUaNoLX)
PLAIN_DELETE(Delete_BsbkZoFqNE)
PLAIN_DELETE(Delete_ZTBMtEpFAv)
PLAIN_DELETE(Delete_KbXKiqVUvS)
PLAIN_DELETE(Delete_dYsgysONWT)
PLAIN_DELETE(Delete_sFFZqwOjdv)
PLAIN_DELETE(Delete_DFRFLgIuTo)
PLAIN_DELETE(Delete_SCLxeRQlSB)
PLAIN_DELETE(Delete_PZtFmvacTW)
