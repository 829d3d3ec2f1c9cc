/*
 * Part of the OLOENGINEDLL stand-in (see engine.h): the ReLight render engine (class zFhWdqfZgc,
 * managed wrapper RelightEngine). It mixes the images of up to six light groups of one
 * scene, each with its own intensity (in EV) and colour: as the average of the lights, or, when
 * one image is named the ambient light, as that image plus what each other image adds to it.
 * The mix is graded into 8-bit or 16-bit bitmaps by the tone-mapping pass (tonemap.c).
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "engine.h"

#define LIGHTS 6
#define LUT_SIZE 256
#define SETTINGS 32

typedef struct Relight
{
	HdrImage *src[LIGHTS];
	unsigned char owned[LIGHTS];
	float gain[LIGHTS][3];
	int ambient;
	/* ToneMap_Render's settings (the first eight as given to _11, no duo tone) and its five curves */
	float settings[SETTINGS];
	float curves[5 * LUT_SIZE];
	HdrImage *mix;
} Relight;

static Relight *engine_of(void **error, void *instance)
{
	if (!instance)
		engine_set_error(error, "ReLight engine: null instance");
	return (Relight *)instance;
}

static const HdrImage *first_light(const Relight *e)
{
	for (int k = 0; k < LIGHTS; k++)
		if (e->src[k])
			return e->src[k];
	return NULL;
}

/* identity curves: LL and SS map x to x, the hue curves stay at their neutral 0.5 */
static void identity_curves(float *curves)
{
	for (int i = 0; i < LUT_SIZE; i++)
	{
		curves[i] = curves[LUT_SIZE + i] = (float)i / (LUT_SIZE - 1);
		curves[2 * LUT_SIZE + i] = curves[3 * LUT_SIZE + i] = curves[4 * LUT_SIZE + i] = 0.5f;
	}
}

/* linear sRGB of the chromaticity x, y at luminance 1 */
static void xy_to_rgb(float x, float y, float rgb[3])
{
	if (y < 0.0001f)
		y = 0.0001f;
	float X = x / y, Z = (1.0f - x - y) / y;
	rgb[0] = 3.2406f * X - 1.5372f - 0.4986f * Z;
	rgb[1] = -0.9689f * X + 1.8758f + 0.0415f * Z;
	rgb[2] = 0.0557f * X - 0.2040f + 1.0570f * Z;
	for (int c = 0; c < 3; c++)
		if (rgb[c] < 0.001f)
			rgb[c] = 0.001f;
}

/* (Re)makes the mix of the lights; it has the size of the light images. */
static int mix_lights(void **error, Relight *e)
{
	const HdrImage *first = first_light(e);
	if (!first)
	{
		engine_set_error(error, "ReLight engine: no light image");
		return 0;
	}
	for (int k = 0; k < LIGHTS; k++)
		if (e->src[k] && (e->src[k]->width != first->width || e->src[k]->height != first->height))
		{
			engine_set_error(error, "ReLight engine: the light images differ in size");
			return 0;
		}
	if (e->mix && (e->mix->width != first->width || e->mix->height != first->height))
	{
		hdr_image_free(e->mix);
		e->mix = NULL;
	}
	if (!e->mix && !(e->mix = hdr_image_new(first->width, first->height)))
	{
		engine_set_error(error, "Out of memory while mixing the lights");
		return 0;
	}
	const HdrImage *ambient = (e->ambient >= 0 && e->ambient < LIGHTS) ? e->src[e->ambient] : NULL;
	int used = 0;
	for (int k = 0; k < LIGHTS; k++)
		used += e->src[k] != NULL;
	size_t n = (size_t)first->width * first->height;
	for (size_t i = 0; i < 3 * n; i += 3)
	{
		float *out = e->mix->pixels + i;
		const float *base = ambient ? ambient->pixels + i : NULL;
		out[0] = out[1] = out[2] = 0.0f;
		for (int k = 0; k < LIGHTS; k++)
		{
			if (!e->src[k])
				continue;
			const float *p = e->src[k]->pixels + i;
			for (int c = 0; c < 3; c++)
			{
				float v = (base && k != e->ambient) ? p[c] - base[c] : p[c];
				out[c] += e->gain[k][c] * (v > 0.0f ? v : 0.0f);
			}
		}
		if (!ambient && used > 1)
			for (int c = 0; c < 3; c++)
				out[c] /= (float)used;
	}
	return 1;
}

static void render(void **error, void *instance, void *bitmap, int bits)
{
	Relight *e = engine_of(error, instance);
	LdrBitmap *b = (LdrBitmap *)bitmap;
	if (!e)
		return;
	if (!b || b->bits != bits)
	{
		engine_set_error(error, "ReLight engine: wrong bitmap");
		return;
	}
	if (mix_lights(error, e))
		ToneMap_Render(error, e->mix, b, e->settings, e->curves);
}

static void drop_lights(Relight *e)
{
	for (int i = 0; i < LIGHTS; i++)
	{
		if (e->owned[i])
			hdr_image_free(e->src[i]);
		e->src[i] = NULL;
		e->owned[i] = 0;
	}
	hdr_image_free(e->mix);
	e->mix = NULL;
}

void Delete_zFhWdqfZgc(void **error, void *instance)
{
	(void)error;
	if (instance)
	{
		drop_lights((Relight *)instance);
		free(instance);
	}
}

void *New_zFhWdqfZgc_2(void **error)
{
	Relight *e = (Relight *)calloc(1, sizeof(Relight));
	if (!e)
	{
		engine_set_error(error, "Out of memory creating the ReLight engine");
		return NULL;
	}
	e->ambient = -1;
	for (int i = 0; i < LIGHTS; i++)
		e->gain[i][0] = e->gain[i][1] = e->gain[i][2] = 1.0f;
	/* white balance gains, exposure gain and saturation 1; no compression, contrast or brightness */
	e->settings[0] = e->settings[1] = e->settings[2] = e->settings[3] = e->settings[7] = 1.0f;
	identity_curves(e->curves);
	return e;
}

/* Sets the image of light `index` (NULL removes it); copy = keep a copy, else only refer to the
 * caller's image, which must then live until it is replaced or the lights are dropped. */
void zFhWdqfZgc_jdvgsQCfEW_4(void **error, void *instance, void *image, int index, unsigned char copy)
{
	Relight *e = engine_of(error, instance);
	HdrImage *img = (HdrImage *)image;
	if (!e)
		return;
	if (index < 0 || index >= LIGHTS)
	{
		engine_set_error(error, "ReLight engine: light index out of range");
		return;
	}
	if (e->owned[index])
		hdr_image_free(e->src[index]);
	e->src[index] = NULL;
	e->owned[index] = 0;
	if (img && copy)
	{
		HdrImage *c = hdr_image_new(img->width, img->height);
		if (!c)
		{
			engine_set_error(error, "Out of memory copying a light image");
			return;
		}
		memcpy(c->pixels, img->pixels, sizeof(float) * 3 * (size_t)img->width * img->height);
		e->src[index] = c;
		e->owned[index] = 1;
	}
	else
		e->src[index] = img;
}

/* renders the graded mix into an 8-bit (_5) or 16-bit (_6) bitmap of the light images' size */
void zFhWdqfZgc_aoaXKURhdE_5(void **error, void *instance, void *bitmap) { render(error, instance, bitmap, 8); }
void zFhWdqfZgc_aoaXKURhdE_6(void **error, void *instance, void *bitmap) { render(error, instance, bitmap, 16); }

/* drops every light image and the mix */
void zFhWdqfZgc_PVmDigeNcX_7(void **error, void *instance)
{
	Relight *e = engine_of(error, instance);
	if (e)
		drop_lights(e);
}

/* the light whose image is the ambient light, -1 for none */
void zFhWdqfZgc_pQGpTwoYCd_8(void **error, void *instance, int index)
{
	Relight *e = engine_of(error, instance);
	if (e)
		e->ambient = index;
}

/* light `index`: intensity in EV and colour (x, y), seen against the white (whiteX, whiteY) */
void zFhWdqfZgc_xPIjIwkaDm_9(void **error, void *instance, int index, float intensity, float x, float y, float whiteX, float whiteY)
{
	Relight *e = engine_of(error, instance);
	float c[3], w[3], *g;
	if (!e)
		return;
	if (index < 0 || index >= LIGHTS)
	{
		engine_set_error(error, "ReLight engine: light index out of range");
		return;
	}
	xy_to_rgb(x, y, c);
	xy_to_rgb(whiteX, whiteY, w);
	g = e->gain[index];
	for (int k = 0; k < 3; k++)
		g[k] = c[k] / w[k];
	float lum = 0.2126f * g[0] + 0.7152f * g[1] + 0.0722f * g[2];
	float scale = exp2f(intensity) / lum;
	for (int k = 0; k < 3; k++)
		g[k] *= scale;
}

/* Grading, as ToneMap_Render takes it: white-balance gains (r, g, b), exposure gain, compression,
 * contrast, brightness, saturation; curves = the LL, SS, HH, HS and HL curves (256 samples each)
 * or NULL for none; rawLinear = keep the values linear (no compression). */
void zFhWdqfZgc_OaujbkKTak_11(void **error, void *instance, float gainR, float gainG, float gainB, float exposure,
	float compression, float contrast, float brightness, float saturation, void *curves, unsigned char rawLinear)
{
	Relight *e = engine_of(error, instance);
	if (!e)
		return;
	float s[8] = { gainR, gainG, gainB, exposure, rawLinear ? 0.0f : compression, contrast, brightness, saturation };
	memcpy(e->settings, s, sizeof(s));
	if (curves)
		memcpy(e->curves, curves, sizeof(e->curves));
	else
		identity_curves(e->curves);
}

/* CIE xy chromaticity of the last mix at pixel (x, y) */
void zFhWdqfZgc_JGzvetxfmV_13(void **error, void *instance, int x, int y, float *cx, float *cy, unsigned char *ok)
{
	Relight *e = engine_of(error, instance);
	*ok = e && e->mix && ToneMap_Chromaticity(error, e->mix, x, y, cx, cy);
}

static void orient_all(void **error, void *instance, void (*op)(void **, void *))
{
	Relight *e = engine_of(error, instance);
	for (int k = 0; e && k < LIGHTS; k++)
		if (e->src[k])
			op(error, e->src[k]);
}

/* turns every light image: 90 degrees clockwise, counter-clockwise, mirrored horizontally, vertically */
void zFhWdqfZgc_MyYRnIFJoB_14(void **error, void *instance) { orient_all(error, instance, crfZhwlSad_CEDAzkGQon_15); }
void zFhWdqfZgc_viHOyRDnRP_15(void **error, void *instance) { orient_all(error, instance, crfZhwlSad_KQDRQpwwoJ_16); }
void zFhWdqfZgc_diwexyMWIi_16(void **error, void *instance) { orient_all(error, instance, crfZhwlSad_LuXsuRqmfp_17); }
void zFhWdqfZgc_xZbkySLkLR_17(void **error, void *instance) { orient_all(error, instance, crfZhwlSad_ZeOIJkwTKQ_18); }
