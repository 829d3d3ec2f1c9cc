/*
 * Part of the OLOENGINEDLL stand-in (see engine.h): the HDR tone-mapping pass of the Edit room.
 * Merges a bracketed set of LDR images into one HDR image, renders an HDR image into an 8-bit or
 * 16-bit bitmap with the renderer's settings (white balance, exposure, global or local compression,
 * contrast, brightness, saturation, curves, duo tone), and gives the statistics the preview needs
 * (log-average luminance, chromaticity at a pixel, histogram picture).
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "engine.h"

#define LUT_SIZE 256

enum { P_GAIN_R, P_GAIN_G, P_GAIN_B, P_EXPOSURE, P_COMPRESSION, P_CONTRAST, P_BRIGHTNESS, P_SATURATION, P_DUOTONE_MIX, P_DUOTONE_1, P_DUOTONE_2 = P_DUOTONE_1 + 3, P_RADIUS = P_DUOTONE_2 + 3 };
enum { C_LL, C_SS, C_HH, C_HS, C_HL };

float srgb_decode(float v)
{
	return v <= 0.04045f ? v / 12.92f : powf((v + 0.055f) / 1.055f, 2.4f);
}

static float srgb_encode(float v)
{
	if (v <= 0.0f)
		return 0.0f;
	if (v >= 1.0f)
		return 1.0f;
	return v <= 0.0031308f ? v * 12.92f : 1.055f * powf(v, 1.0f / 2.4f) - 0.055f;
}

static float clamp01(float v)
{
	return v < 0.0f ? 0.0f : (v > 1.0f ? 1.0f : v);
}

/* The curve tables hold the curve sampled at LUT_SIZE evenly spaced x in [0, 1]. */
static float lut(const float *table, float x)
{
	float p = clamp01(x) * (LUT_SIZE - 1);
	int i = (int)p;
	if (i >= LUT_SIZE - 1)
		return table[LUT_SIZE - 1];
	return table[i] + (table[i + 1] - table[i]) * (p - i);
}

/* Weight of an encoded value in the merge: high in the mid tones, low near black and white. */
static float hat(float v)
{
	float d = 2.0f * v - 1.0f;
	d = d * d;
	return 1.0f - d * d * d + 1e-4f;
}

void *ToneMap_Merge(void **error, int count, void **images, const float *offsets)
{
	HdrImage **in = (HdrImage **)images;
	int i, c;
	long p, n;
	HdrImage *out;
	if (count < 1 || images == NULL || in[0] == NULL) {
		engine_set_error(error, "ToneMap_Merge: no image to merge.");
		return NULL;
	}
	for (i = 1; i < count; i++) {
		if (in[i] == NULL || in[i]->width != in[0]->width || in[i]->height != in[0]->height) {
			engine_set_error(error, "ToneMap_Merge: the images do not have the same size.");
			return NULL;
		}
	}
	out = hdr_image_new(in[0]->width, in[0]->height);
	if (out == NULL) {
		engine_set_error(error, "Out of memory while merging the images.");
		return NULL;
	}
	n = (long)out->width * out->height;
	for (p = 0; p < n; p++) {
		float sum[3] = { 0.0f, 0.0f, 0.0f }, weights = 0.0f;
		for (i = 0; i < count; i++) {
			const float *px = in[i]->pixels + p * 3;
			float m = px[0] > px[1] ? px[0] : px[1];
			float w, scale = exp2f(offsets[i]);
			m = m > px[2] ? m : px[2];
			w = hat(srgb_encode(m));
			for (c = 0; c < 3; c++)
				sum[c] += w * scale * px[c];
			weights += w;
		}
		for (c = 0; c < 3; c++)
			out->pixels[p * 3 + c] = sum[c] / weights;
	}
	return out;
}

static void rgb_to_hsv(const float *rgb, float *h, float *s, float *v)
{
	float mx = fmaxf(rgb[0], fmaxf(rgb[1], rgb[2])), mn = fminf(rgb[0], fminf(rgb[1], rgb[2])), d = mx - mn;
	*v = mx;
	*s = mx > 0.0f ? d / mx : 0.0f;
	if (d <= 0.0f)
		*h = 0.0f;
	else if (mx == rgb[0])
		*h = (rgb[1] - rgb[2]) / d / 6.0f;
	else if (mx == rgb[1])
		*h = ((rgb[2] - rgb[0]) / d + 2.0f) / 6.0f;
	else
		*h = ((rgb[0] - rgb[1]) / d + 4.0f) / 6.0f;
	*h -= floorf(*h);
}

static void hsv_to_rgb(float h, float s, float v, float *rgb)
{
	float f, p, q, t;
	int i;
	h = (h - floorf(h)) * 6.0f;
	i = (int)h;
	if (i > 5)
		i = 5;
	f = h - i;
	p = v * (1.0f - s);
	q = v * (1.0f - s * f);
	t = v * (1.0f - s * (1.0f - f));
	switch (i) {
	case 0: rgb[0] = v; rgb[1] = t; rgb[2] = p; break;
	case 1: rgb[0] = q; rgb[1] = v; rgb[2] = p; break;
	case 2: rgb[0] = p; rgb[1] = v; rgb[2] = t; break;
	case 3: rgb[0] = p; rgb[1] = q; rgb[2] = v; break;
	case 4: rgb[0] = t; rgb[1] = p; rgb[2] = v; break;
	default: rgb[0] = v; rgb[1] = p; rgb[2] = q; break;
	}
}

/* One pixel from linear scene values to display values in [0, 1]; base is the pixel's local
 * adaptation luminance for a local operator, 0 for a global one. */
static void render_pixel(const float *in, const float *prm, const float *curves, float base, float *out)
{
	const float *ll = curves + C_LL * LUT_SIZE, *ss = curves + C_SS * LUT_SIZE;
	float rgb[3], h, s, v, lum, scale, gamma = exp2f(-prm[P_BRIGHTNESS]);
	int c;
	for (c = 0; c < 3; c++) {
		rgb[c] = in[c] * prm[P_GAIN_R + c] * prm[P_EXPOSURE];
		if (!(rgb[c] > 0.0f))
			rgb[c] = 0.0f;
	}
	/* Local: the base luminance is pulled towards middle grey on the log scale by the strength, the
	 * detail around it (the pixel's ratio to its base) is kept. Global: compression (Reinhard with
	 * white 2) blended with the plain values by its strength. */
	lum = 0.2126f * rgb[0] + 0.7152f * rgb[1] + 0.0722f * rgb[2];
	if (base > 0.0f) {
		scale = powf(0.18f / base, prm[P_COMPRESSION]);
		for (c = 0; c < 3; c++)
			rgb[c] *= scale;
	} else if (lum > 0.0f) {
		float compressed = lum * (1.0f + lum / 4.0f) / (1.0f + lum);
		scale = (1.0f - prm[P_COMPRESSION]) + prm[P_COMPRESSION] * compressed / lum;
		for (c = 0; c < 3; c++)
			rgb[c] *= scale;
	}
	for (c = 0; c < 3; c++) {
		float e = srgb_encode(rgb[c]);
		e = clamp01(0.5f + (e - 0.5f) * (1.0f + prm[P_CONTRAST]));
		e = powf(e, gamma);
		rgb[c] = lut(ll, e);
	}
	rgb_to_hsv(rgb, &h, &s, &v);
	s = lut(ss, clamp01(s * prm[P_SATURATION]));
	s = clamp01(s * 2.0f * lut(curves + C_HS * LUT_SIZE, h));
	v = clamp01(v * 2.0f * lut(curves + C_HL * LUT_SIZE, h));
	h += lut(curves + C_HH * LUT_SIZE, h) - 0.5f;
	hsv_to_rgb(h, s, v, out);
	/* Duo tone: the luminance coloured from the first colour (shadows) to the second (lights). */
	if (prm[P_DUOTONE_MIX] > 0.0f) {
		float y = 0.299f * out[0] + 0.587f * out[1] + 0.114f * out[2], tone[3], ty;
		for (c = 0; c < 3; c++)
			tone[c] = prm[P_DUOTONE_1 + c] + (prm[P_DUOTONE_2 + c] - prm[P_DUOTONE_1 + c]) * y;
		ty = 0.299f * tone[0] + 0.587f * tone[1] + 0.114f * tone[2];
		for (c = 0; c < 3; c++)
			out[c] += (clamp01(tone[c] * y / (ty > 1e-3f ? ty : 1e-3f)) - out[c]) * prm[P_DUOTONE_MIX];
	}
}

/* Box blur of a w x h plane in place (rows, then columns), the window clamped at the edges. */
static void box_blur(float *a, float *t, double *sums, int w, int h, int r)
{
	int x, y;
	for (y = 0; y < h; y++) {
		for (x = 0, sums[0] = 0.0; x < w; x++)
			sums[x + 1] = sums[x] + a[(long)y * w + x];
		for (x = 0; x < w; x++) {
			int lo = x > r ? x - r : 0, hi = x + r < w ? x + r : w - 1;
			t[(long)y * w + x] = (float)((sums[hi + 1] - sums[lo]) / (hi - lo + 1));
		}
	}
	for (x = 0; x < w; x++) {
		for (y = 0, sums[0] = 0.0; y < h; y++)
			sums[y + 1] = sums[y] + t[(long)y * w + x];
		for (y = 0; y < h; y++) {
			int lo = y > r ? y - r : 0, hi = y + r < h ? y + r : h - 1;
			a[(long)y * w + x] = (float)((sums[hi + 1] - sums[lo]) / (hi - lo + 1));
		}
	}
}

/* The local operators' adaptation luminance: the exposed log luminance blurred over a radius of
 * P_RADIUS times the larger side (twice, close to a Gaussian). NULL when out of memory. */
static float *local_base(const HdrImage *src, const float *prm)
{
	int w = src->width, h = src->height, r = (int)(prm[P_RADIUS] * (w > h ? w : h)) + 1, c;
	long p, n = (long)w * h;
	float *base = malloc(n * sizeof(float)), *tmp = malloc(n * sizeof(float));
	double *sums = malloc(((w > h ? w : h) + 1) * sizeof(double));
	if (base && tmp && sums) {
		for (p = 0; p < n; p++) {
			float lum = 0.0f, k[3] = { 0.2126f, 0.7152f, 0.0722f };
			for (c = 0; c < 3; c++)
				lum += k[c] * src->pixels[p * 3 + c] * prm[P_GAIN_R + c] * prm[P_EXPOSURE];
			base[p] = logf(1e-6f + (lum > 0.0f ? lum : 0.0f));
		}
		box_blur(base, tmp, sums, w, h, r);
		box_blur(base, tmp, sums, w, h, r);
		for (p = 0; p < n; p++)
			base[p] = expf(base[p]);
	} else {
		free(base);
		base = NULL;
	}
	free(tmp);
	free(sums);
	return base;
}

void ToneMap_Render(void **error, void *image, void *bitmap, const float *params, const float *curves)
{
	HdrImage *src = (HdrImage *)image;
	LdrBitmap *dst = (LdrBitmap *)bitmap;
	float *base = NULL;
	int x, y;
	if (src == NULL || dst == NULL || src->width != dst->width || src->height != dst->height) {
		engine_set_error(error, "ToneMap_Render: the image and the bitmap do not match.");
		return;
	}
	if (params[P_RADIUS] > 0.0f && params[P_COMPRESSION] > 0.0f && !(base = local_base(src, params))) {
		engine_set_error(error, "Out of memory while tone mapping the image.");
		return;
	}
	for (y = 0; y < dst->height; y++) {
		unsigned char *row = dst->data + (long)y * dst->stride;
		for (x = 0; x < dst->width; x++) {
			float rgb[3];
			render_pixel(src->pixels + ((long)y * src->width + x) * 3, params, curves, base ? base[(long)y * src->width + x] : 0.0f, rgb);
			if (dst->bits == 16) {
				unsigned short *px = (unsigned short *)row + x * 3;
				px[0] = (unsigned short)(rgb[0] * 65535.0f + 0.5f);
				px[1] = (unsigned short)(rgb[1] * 65535.0f + 0.5f);
				px[2] = (unsigned short)(rgb[2] * 65535.0f + 0.5f);
			} else {
				unsigned char *px = row + x * 3;
				px[0] = (unsigned char)(rgb[2] * 255.0f + 0.5f);
				px[1] = (unsigned char)(rgb[1] * 255.0f + 0.5f);
				px[2] = (unsigned char)(rgb[0] * 255.0f + 0.5f);
			}
		}
	}
	free(base);
}

/* Geometric mean of the luminance (the key of the scene), on at most about 65536 samples. */
float ToneMap_LogAverage(void **error, void *image)
{
	HdrImage *src = (HdrImage *)image;
	long n, p, step, count = 0;
	double sum = 0.0;
	if (src == NULL) {
		engine_set_error(error, "ToneMap_LogAverage: no image.");
		return 0.0f;
	}
	n = (long)src->width * src->height;
	step = n / 65536 + 1;
	for (p = 0; p < n; p += step) {
		const float *px = src->pixels + p * 3;
		float lum = 0.2126f * px[0] + 0.7152f * px[1] + 0.0722f * px[2];
		sum += log(1e-4 + (lum > 0.0f ? lum : 0.0f));
		count++;
	}
	return count > 0 ? (float)exp(sum / count) : 0.0f;
}

/* CIE xy of the scene colour at (x, y), averaged over its 3x3 neighbourhood. */
unsigned char ToneMap_Chromaticity(void **error, void *image, int x, int y, float *cx, float *cy)
{
	HdrImage *src = (HdrImage *)image;
	double r = 0.0, g = 0.0, b = 0.0, X, Y, Z;
	int i, j;
	if (src == NULL) {
		engine_set_error(error, "ToneMap_Chromaticity: no image.");
		return 0;
	}
	if (x < 0 || y < 0 || x >= src->width || y >= src->height)
		return 0;
	for (j = y - 1; j <= y + 1; j++)
		for (i = x - 1; i <= x + 1; i++)
			if (i >= 0 && j >= 0 && i < src->width && j < src->height) {
				const float *px = src->pixels + ((long)j * src->width + i) * 3;
				r += px[0];
				g += px[1];
				b += px[2];
			}
	X = 0.4124564 * r + 0.3575761 * g + 0.1804375 * b;
	Y = 0.2126729 * r + 0.7151522 * g + 0.0721750 * b;
	Z = 0.0193339 * r + 0.1191920 * g + 0.9503041 * b;
	if (!(X + Y + Z > 0.0))
		return 0;
	*cx = (float)(X / (X + Y + Z));
	*cy = (float)(Y / (X + Y + Z));
	return 1;
}

/* Draws the R, G and B histograms of an 8-bit bitmap into another 8-bit bitmap (one column per
 * level when it is 256 wide), each channel lighting its own colour on a dark ground. */
void ToneMap_Histogram(void **error, void *bitmap, void *histogram)
{
	LdrBitmap *src = (LdrBitmap *)bitmap, *dst = (LdrBitmap *)histogram;
	long counts[3][256], top = 1;
	int x, y, c;
	if (src == NULL || dst == NULL || src->bits != 8 || dst->bits != 8) {
		engine_set_error(error, "ToneMap_Histogram: 8-bit bitmaps expected.");
		return;
	}
	memset(counts, 0, sizeof(counts));
	for (y = 0; y < src->height; y++)
		for (x = 0; x < src->width; x++)
			for (c = 0; c < 3; c++)
				counts[c][src->data[(long)y * src->stride + x * 3 + c]]++;
	/* The extreme bins are left out of the scale, so clipped pixels do not flatten the rest. */
	for (c = 0; c < 3; c++)
		for (x = 1; x < 255; x++)
			if (counts[c][x] > top)
				top = counts[c][x];
	for (y = 0; y < dst->height; y++) {
		unsigned char *row = dst->data + (long)y * dst->stride;
		for (x = 0; x < dst->width; x++) {
			int level = x * 256 / dst->width;
			for (c = 0; c < 3; c++) {
				long height = counts[c][level] * dst->height / top;
				row[x * 3 + c] = (dst->height - y <= height) ? 200 : 40;
			}
		}
	}
}
