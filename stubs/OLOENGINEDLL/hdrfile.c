/*
 * Stand-in for the native image engine OLOENGINEDLL: the HDR file readers/writers.
 * OpenEXR (ExrFile) goes through Debian's OpenEXRCore C API: scanline files with any
 * compression the library decodes, R,G,B or Y channels; written as float R,G,B with ZIP compression.
 * Radiance .hdr (RadianceFile) is plain C RGBE: flat and run-length encoded scanlines are
 * read; files are written run-length encoded.
 * Status of the last Read/Write: 0 ok, 1 out of memory, 2 unreadable / corrupt / cannot write.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openexr.h>
#include "engine.h"

typedef struct HdrCodec
{
	int status;
} HdrCodec;

static void *codec_new(void **error)
{
	HdrCodec *codec = calloc(1, sizeof *codec);
	if (!codec)
		engine_set_error(error, "Out of memory in the image engine.");
	return codec;
}

static void report(ProgressHandler progress, int done, int total)
{
	if (progress)
		progress(100.0f * done / total);
}

/* ---- OpenEXR ---- */

static void exr_quiet(exr_const_context_t ctxt, exr_result_t code, const char *msg)
{
}

/* Which float of an R,G,B pixel a channel fills, or -1 for a channel that is not used. */
static int exr_slot(const exr_coding_channel_info_t *ch)
{
	const char *dot = strrchr(ch->channel_name, '.'), *name = dot ? dot + 1 : ch->channel_name;
	if (ch->x_samples != 1 || ch->y_samples != 1 || ch->height == 0)
		return -1;
	return !strcmp(name, "R") || !strcmp(name, "Y") ? 0 : !strcmp(name, "G") ? 1 : !strcmp(name, "B") ? 2 : -1;
}

static HdrImage *exr_read(const char *path, int *status)
{
	exr_context_t ctx;
	exr_context_initializer_t init = EXR_DEFAULT_CONTEXT_INITIALIZER;
	exr_decode_pipeline_t dec = EXR_DECODE_PIPELINE_INITIALIZER;
	exr_storage_t storage;
	exr_attr_box2i_t dw;
	exr_result_t rv;
	int lines, have[3] = { 0, 0, 0 };
	HdrImage *image = NULL;
	init.error_handler_fn = exr_quiet;
	*status = 2;
	if (exr_start_read(&ctx, path, &init) != EXR_ERR_SUCCESS)
		return NULL;
	if (exr_get_storage(ctx, 0, &storage) || storage != EXR_STORAGE_SCANLINE || exr_get_data_window(ctx, 0, &dw) ||
		exr_get_scanlines_per_chunk(ctx, 0, &lines) || lines <= 0)
		goto done;
	int w = dw.max.x - dw.min.x + 1, h = dw.max.y - dw.min.y + 1;
	if (!(image = hdr_image_new(w, h)))
	{
		*status = w > 0 && h > 0 ? 1 : 2;
		goto done;
	}
	for (int y = dw.min.y; y <= dw.max.y; y += lines)
	{
		exr_chunk_info_t ci;
		if ((rv = exr_read_scanline_chunk_info(ctx, 0, y, &ci)) ||
			(rv = y == dw.min.y ? exr_decoding_initialize(ctx, 0, &ci, &dec) : exr_decoding_update(ctx, 0, &ci, &dec)))
			goto fail;
		for (int c = 0; c < dec.channel_count; c++)
		{
			exr_coding_channel_info_t *ch = &dec.channels[c];
			int slot = exr_slot(ch);
			ch->decode_to_ptr = NULL;
			if (slot < 0)
				continue;
			have[slot] = 1;
			ch->user_data_type = EXR_PIXEL_FLOAT;
			ch->user_bytes_per_element = 4;
			ch->user_pixel_stride = 3 * sizeof(float);
			ch->user_line_stride = w * 3 * sizeof(float);
			ch->decode_to_ptr = (uint8_t *)(image->pixels + (size_t)(ci.start_y - dw.min.y) * w * 3 + slot);
		}
		if (!have[0] || (y == dw.min.y && (rv = exr_decoding_choose_default_routines(ctx, 0, &dec))) || (rv = exr_decoding_run(ctx, 0, &dec)))
			goto fail;
	}
	/* a grey (Y) or red-only file fills all three */
	for (size_t i = 0; i < (size_t)w * h; i++)
		for (int c = 1; c < 3; c++)
			if (!have[c])
				image->pixels[i * 3 + c] = image->pixels[i * 3];
	*status = 0;
	goto done;
fail:
	*status = rv == EXR_ERR_OUT_OF_MEMORY ? 1 : 2;
	hdr_image_free(image);
	image = NULL;
done:
	exr_decoding_destroy(ctx, &dec);
	exr_finish(&ctx);
	return image;
}

static int exr_write(const char *path, const HdrImage *image, ProgressHandler progress)
{
	exr_context_t ctx;
	exr_context_initializer_t init = EXR_DEFAULT_CONTEXT_INITIALIZER;
	exr_encode_pipeline_t enc = EXR_ENCODE_PIPELINE_INITIALIZER;
	exr_result_t rv;
	int part, lines, w = image->width, h = image->height;
	init.error_handler_fn = exr_quiet;
	if (exr_start_write(&ctx, path, EXR_WRITE_FILE_DIRECTLY, &init) != EXR_ERR_SUCCESS)
		return 2;
	if ((rv = exr_add_part(ctx, "main", EXR_STORAGE_SCANLINE, &part)) ||
		(rv = exr_initialize_required_attr_simple(ctx, part, w, h, EXR_COMPRESSION_ZIP)) ||
		(rv = exr_add_channel(ctx, part, "B", EXR_PIXEL_FLOAT, EXR_PERCEPTUALLY_LOGARITHMIC, 1, 1)) ||
		(rv = exr_add_channel(ctx, part, "G", EXR_PIXEL_FLOAT, EXR_PERCEPTUALLY_LOGARITHMIC, 1, 1)) ||
		(rv = exr_add_channel(ctx, part, "R", EXR_PIXEL_FLOAT, EXR_PERCEPTUALLY_LOGARITHMIC, 1, 1)) ||
		(rv = exr_write_header(ctx)) || (rv = exr_get_scanlines_per_chunk(ctx, part, &lines)))
		goto done;
	for (int y = 0; y < h; y += lines)
	{
		exr_chunk_info_t ci;
		if ((rv = exr_write_scanline_chunk_info(ctx, part, y, &ci)) ||
			(rv = y == 0 ? exr_encoding_initialize(ctx, part, &ci, &enc) : exr_encoding_update(ctx, part, &ci, &enc)))
			goto done;
		for (int c = 0; c < enc.channel_count; c++)
		{
			exr_coding_channel_info_t *ch = &enc.channels[c];
			ch->user_data_type = EXR_PIXEL_FLOAT;
			ch->user_bytes_per_element = 4;
			ch->user_pixel_stride = 3 * sizeof(float);
			ch->user_line_stride = w * 3 * sizeof(float);
			ch->encode_from_ptr = (const uint8_t *)(image->pixels + (size_t)y * w * 3 + exr_slot(ch));
		}
		if ((y == 0 && (rv = exr_encoding_choose_default_routines(ctx, part, &enc))) || (rv = exr_encoding_run(ctx, part, &enc)))
			goto done;
		report(progress, y + ci.height, h);
	}
done:
	exr_encoding_destroy(ctx, &enc);
	if (exr_finish(&ctx) && !rv)
		rv = EXR_ERR_FILE_ACCESS;
	return rv == EXR_ERR_SUCCESS ? 0 : rv == EXR_ERR_OUT_OF_MEMORY ? 1 : 2;
}

void Delete_UOjrLDcJii(void **error, void *instance) { free(instance); }
void *New_UOjrLDcJii_2(void **error) { return codec_new(error); }
void *UOjrLDcJii_OkPIqqmJYv_3(void **error, void *instance, const char *path) { return exr_read(path, &((HdrCodec *)instance)->status); }
int UOjrLDcJii_bRCIoZzltM_4(void **error, void *instance) { return ((HdrCodec *)instance)->status; }

void UOjrLDcJii_zfFPmmWGqr_5(void **error, void *instance, const char *path, void *image, ProgressHandler progress)
{
	((HdrCodec *)instance)->status = exr_write(path, image, progress);
}

/* ---- Radiance RGBE ---- */

static void rgbe_to_float(const unsigned char *rgbe, float *rgb)
{
	float f = rgbe[3] ? ldexpf(1.0f, rgbe[3] - (128 + 8)) : 0;
	for (int c = 0; c < 3; c++)
		rgb[c] = rgbe[3] ? (rgbe[c] + 0.5f) * f : 0;
}

static void float_to_rgbe(const float *rgb, unsigned char *rgbe)
{
	float v = fmaxf(fmaxf(rgb[0], rgb[1]), rgb[2]);
	int e;
	if (!(v > 1e-32f))
	{
		memset(rgbe, 0, 4);
		return;
	}
	v = frexpf(v, &e) * 256.0f / v;
	for (int c = 0; c < 3; c++)
		rgbe[c] = rgb[c] > 0 ? (unsigned char)(rgb[c] * v) : 0;
	rgbe[3] = (unsigned char)(e + 128);
}

/* Reads one scanline of w RGBE pixels, new-style run-length encoded or flat. */
static int hdr_read_line(FILE *f, unsigned char *line, int w)
{
	unsigned char head[4];
	if (fread(head, 1, 4, f) != 4)
		return 0;
	if (w < 8 || w > 32767 || head[0] != 2 || head[1] != 2 || ((head[2] << 8) | head[3]) != w)
	{
		memcpy(line, head, 4);
		return fread(line + 4, 4, w - 1, f) == (size_t)(w - 1);
	}
	for (int c = 0; c < 4; c++)
		for (int x = 0; x < w;)
		{
			int n = getc(f), v;
			if (n == EOF || n == 0 || x + (n > 128 ? n - 128 : n) > w)
				return 0;
			if (n > 128)
			{
				if ((v = getc(f)) == EOF)
					return 0;
				for (n -= 128; n > 0; n--)
					line[(x++) * 4 + c] = (unsigned char)v;
			}
			else
				for (; n > 0; n--)
				{
					if ((v = getc(f)) == EOF)
						return 0;
					line[(x++) * 4 + c] = (unsigned char)v;
				}
		}
	return 1;
}

static HdrImage *hdr_read(const char *path, int *status)
{
	char text[256];
	int w, h;
	FILE *f = fopen(path, "rb");
	HdrImage *image = NULL;
	unsigned char *line = NULL;
	*status = 2;
	if (!f)
		return NULL;
	if (!fgets(text, sizeof text, f) || strncmp(text, "#?", 2))
		goto done;
	while (fgets(text, sizeof text, f) && strcmp(text, "\n"))
		if (!strncmp(text, "FORMAT=", 7) && strcmp(text, "FORMAT=32-bit_rle_rgbe\n"))
			goto done;
	if (!fgets(text, sizeof text, f) || sscanf(text, "-Y %d +X %d", &h, &w) != 2 || w <= 0 || h <= 0)
		goto done;
	if (!(image = hdr_image_new(w, h)) || !(line = malloc((size_t)w * 4)))
	{
		*status = 1;
		goto done;
	}
	for (int y = 0; y < h; y++)
	{
		if (!hdr_read_line(f, line, w))
			goto done;
		for (int x = 0; x < w; x++)
			rgbe_to_float(line + x * 4, image->pixels + ((size_t)y * w + x) * 3);
	}
	*status = 0;
done:
	if (*status)
	{
		hdr_image_free(image);
		image = NULL;
	}
	free(line);
	fclose(f);
	return image;
}

/* Writes one component of a scanline run-length encoded: runs of 4 or more equal bytes as
 * (128 + n, byte), the bytes between them as (n, bytes...). */
static void hdr_write_component(FILE *f, const unsigned char *line, int w, int c)
{
	for (int x = 0; x < w;)
	{
		int run = 1, lit = 0;
		while (x + run < w && run < 127 && line[(x + run) * 4 + c] == line[x * 4 + c])
			run++;
		if (run >= 4)
		{
			putc(128 + run, f);
			putc(line[x * 4 + c], f);
			x += run;
			continue;
		}
		/* literal bytes up to the next run of 4 */
		while (x + lit < w && lit < 128)
		{
			int r = 1;
			while (x + lit + r < w && r < 4 && line[(x + lit + r) * 4 + c] == line[(x + lit) * 4 + c])
				r++;
			if (r >= 4)
				break;
			lit++;
		}
		putc(lit, f);
		for (; lit > 0; lit--, x++)
			putc(line[x * 4 + c], f);
	}
}

static int hdr_write(const char *path, const HdrImage *image, ProgressHandler progress)
{
	int w = image->width, h = image->height, rle = w >= 8 && w <= 32767;
	unsigned char *line = malloc((size_t)w * 4);
	FILE *f;
	if (!line)
		return 1;
	if (!(f = fopen(path, "wb")))
	{
		free(line);
		return 2;
	}
	fprintf(f, "#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y %d +X %d\n", h, w);
	for (int y = 0; y < h; y++)
	{
		for (int x = 0; x < w; x++)
			float_to_rgbe(image->pixels + ((size_t)y * w + x) * 3, line + x * 4);
		if (!rle)
			fwrite(line, 4, w, f);
		else
		{
			unsigned char head[4] = { 2, 2, (unsigned char)(w >> 8), (unsigned char)w };
			fwrite(head, 1, 4, f);
			for (int c = 0; c < 4; c++)
				hdr_write_component(f, line, w, c);
		}
		if (y % 64 == 63)
			report(progress, y + 1, h);
	}
	report(progress, h, h);
	free(line);
	int failed = ferror(f);
	return fclose(f) || failed ? 2 : 0;
}

void Delete_MvrXNIGclT(void **error, void *instance) { free(instance); }
void *New_MvrXNIGclT_2(void **error) { return codec_new(error); }
void *MvrXNIGclT_OkPIqqmJYv_3(void **error, void *instance, const char *path) { return hdr_read(path, &((HdrCodec *)instance)->status); }
int MvrXNIGclT_bRCIoZzltM_4(void **error, void *instance) { return ((HdrCodec *)instance)->status; }

void MvrXNIGclT_zfFPmmWGqr_5(void **error, void *instance, const char *path, void *image, ProgressHandler progress)
{
	((HdrCodec *)instance)->status = hdr_write(path, image, progress);
}
