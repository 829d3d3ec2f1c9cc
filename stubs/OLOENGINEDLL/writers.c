/*
 * Stand-in for the native image engine OLOENGINEDLL: the TIFF writer (NativeCallbackHandle, via
 * libtiff: 8 or 16 bits per sample RGB, LZW or no compression, an optional reduced-size thumbnail
 * as second directory) and the JPEG writer (NativeSceneObject, via libjpeg with the given quality).
 * Both take the bitmap to write as its cBitmapLDR base (an LdrBitmap). The TIFF writer stores the
 * text tags, date and resolution it is given, the JPEG writer the resolution; the colour space and
 * the EXIF exposure values are accepted and left out (no ICC profile, no EXIF block). Save reports progress, polls cancel and returns 0 ok, 1 out of memory, 2 cannot
 * write, 3 cancelled (the partial file is removed).
 */
#include <setjmp.h>
#include <stdio.h>
#include <stdlib.h>
#include <jpeglib.h>
#include <string.h>
#include <tiffio.h>
#include <unistd.h>
#include "engine.h"

typedef struct Writer
{
	char *path;
	LdrBitmap *image;
	int compression, unit;
	float quality, resolution;
	char *make, *model, *software, *artist, *copyright;
	int datetime[6];
	unsigned char *thumb;
	int thumb_width, thumb_height;
} Writer;

static char *copy_text(char *old, const char *text)
{
	free(old);
	return text ? strdup(text) : NULL;
}

static Writer *writer_new(void **error, const char *path, void *image)
{
	Writer *w = calloc(1, sizeof *w);
	if (!path || !image)
	{
		free(w);
		engine_set_error(error, "The writer needs a path and an image.");
		return NULL;
	}
	if (!w || !(w->path = strdup(path)))
	{
		free(w);
		engine_set_error(error, "Out of memory in the image engine.");
		return NULL;
	}
	w->image = image;
	return w;
}

static void writer_free(Writer *w)
{
	if (!w)
		return;
	free(w->path), free(w->make), free(w->model), free(w->software), free(w->artist), free(w->copyright), free(w->thumb);
	free(w);
}

/* Row y of the bitmap as R,G,B samples of `bits` bits (8 or 16). */
static void bitmap_row(const LdrBitmap *b, int y, void *out, int bits)
{
	const unsigned char *row = b->data + (size_t)y * b->stride;
	for (int x = 0; x < b->width * 3; x++)
	{
		unsigned v = b->bits == 16 ? ((const unsigned short *)row)[x] : row[x - x % 3 + 2 - x % 3] * 257u;
		if (bits == 16)
			((unsigned short *)out)[x] = (unsigned short)v;
		else
			((unsigned char *)out)[x] = (unsigned char)(v >> 8);
	}
}

/* After row y of h: progress from..to, and 1 when cancel (asked every 16 rows) says stop. */
static int step(CancelQuery cancel, ProgressHandler progress, float from, float to, int y, int h)
{
	if (progress && (y % 32 == 0 || y == h))
		progress(from + (to - from) * y / h);
	return cancel && y % 16 == 1 && cancel();
}

static int tiff_save(Writer *w, CancelQuery cancel, ProgressHandler progress, float from, float to)
{
	LdrBitmap *b = w->image;
	TIFF *t = TIFFOpen(w->path, "w");
	unsigned char *row = malloc((size_t)b->width * 3 * (b->bits / 8) + (size_t)w->thumb_width * 3);
	char date[32];
	int status = 0;
	if (!t || !row)
	{
		if (t)
			TIFFClose(t);
		free(row);
		return t ? 1 : 2;
	}
	TIFFSetField(t, TIFFTAG_IMAGEWIDTH, b->width);
	TIFFSetField(t, TIFFTAG_IMAGELENGTH, b->height);
	TIFFSetField(t, TIFFTAG_BITSPERSAMPLE, b->bits);
	TIFFSetField(t, TIFFTAG_SAMPLESPERPIXEL, 3);
	TIFFSetField(t, TIFFTAG_PHOTOMETRIC, PHOTOMETRIC_RGB);
	TIFFSetField(t, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
	TIFFSetField(t, TIFFTAG_ORIENTATION, ORIENTATION_TOPLEFT);
	TIFFSetField(t, TIFFTAG_COMPRESSION, w->compression ? COMPRESSION_LZW : COMPRESSION_NONE);
	TIFFSetField(t, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(t, 0));
	if (w->resolution > 0)
	{
		TIFFSetField(t, TIFFTAG_XRESOLUTION, w->resolution);
		TIFFSetField(t, TIFFTAG_YRESOLUTION, w->resolution);
		TIFFSetField(t, TIFFTAG_RESOLUTIONUNIT, w->unit == 3 ? RESUNIT_CENTIMETER : RESUNIT_INCH);
	}
	const char *texts[5] = { w->make, w->model, w->software, w->artist, w->copyright };
	const int tags[5] = { TIFFTAG_MAKE, TIFFTAG_MODEL, TIFFTAG_SOFTWARE, TIFFTAG_ARTIST, TIFFTAG_COPYRIGHT };
	for (int i = 0; i < 5; i++)
		if (texts[i] && *texts[i])
			TIFFSetField(t, tags[i], texts[i]);
	if (w->datetime[0] > 0)
	{
		snprintf(date, sizeof date, "%04d:%02d:%02d %02d:%02d:%02d", w->datetime[0], w->datetime[1], w->datetime[2], w->datetime[3], w->datetime[4], w->datetime[5]);
		TIFFSetField(t, TIFFTAG_DATETIME, date);
	}
	for (int y = 0; y < b->height && !status; y++)
	{
		bitmap_row(b, y, row, b->bits);
		if (TIFFWriteScanline(t, row, y, 0) < 0)
			status = 2;
		else if (step(cancel, progress, from, to, y + 1, b->height))
			status = 3;
	}
	if (!status && w->thumb)
	{
		if (!TIFFWriteDirectory(t))
			status = 2;
		TIFFSetField(t, TIFFTAG_SUBFILETYPE, FILETYPE_REDUCEDIMAGE);
		TIFFSetField(t, TIFFTAG_IMAGEWIDTH, w->thumb_width);
		TIFFSetField(t, TIFFTAG_IMAGELENGTH, w->thumb_height);
		TIFFSetField(t, TIFFTAG_BITSPERSAMPLE, 8);
		TIFFSetField(t, TIFFTAG_SAMPLESPERPIXEL, 3);
		TIFFSetField(t, TIFFTAG_PHOTOMETRIC, PHOTOMETRIC_RGB);
		TIFFSetField(t, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
		TIFFSetField(t, TIFFTAG_COMPRESSION, COMPRESSION_NONE);
		for (int y = 0; y < w->thumb_height && !status; y++)
			if (TIFFWriteScanline(t, w->thumb + (size_t)y * w->thumb_width * 3, y, 0) < 0)
				status = 2;
	}
	TIFFClose(t);
	free(row);
	if (status)
		unlink(w->path);
	return status;
}

struct jpeg_failure
{
	struct jpeg_error_mgr manager;
	jmp_buf jump;
};

static void jpeg_fail(j_common_ptr cinfo)
{
	longjmp(((struct jpeg_failure *)cinfo->err)->jump, 1);
}

static int jpeg_save(Writer *w, CancelQuery cancel, ProgressHandler progress, float from, float to)
{
	LdrBitmap *b = w->image;
	struct jpeg_compress_struct cinfo;
	struct jpeg_failure failure;
	FILE *f = fopen(w->path, "wb");
	JSAMPROW row = malloc((size_t)b->width * 3);
	volatile int status = 2;
	if (!f || !row)
	{
		if (f)
			fclose(f), unlink(w->path);
		free(row);
		return f ? 1 : 2;
	}
	cinfo.err = jpeg_std_error(&failure.manager);
	failure.manager.error_exit = jpeg_fail;
	if (setjmp(failure.jump))
	{
		jpeg_destroy_compress(&cinfo);
		fclose(f);
		unlink(w->path);
		free(row);
		return status;
	}
	jpeg_create_compress(&cinfo);
	jpeg_stdio_dest(&cinfo, f);
	cinfo.image_width = b->width;
	cinfo.image_height = b->height;
	cinfo.input_components = 3;
	cinfo.in_color_space = JCS_RGB;
	jpeg_set_defaults(&cinfo);
	jpeg_set_quality(&cinfo, (int)(w->quality + 0.5f), TRUE);
	if (w->resolution > 0)
	{
		cinfo.density_unit = w->unit == 3 ? 2 : 1;
		cinfo.X_density = cinfo.Y_density = (UINT16)(w->resolution + 0.5f);
	}
	jpeg_start_compress(&cinfo, TRUE);
	while (cinfo.next_scanline < cinfo.image_height)
	{
		bitmap_row(b, cinfo.next_scanline, row, 8);
		jpeg_write_scanlines(&cinfo, &row, 1);
		if (step(cancel, progress, from, to, cinfo.next_scanline, b->height))
		{
			status = 3;
			longjmp(failure.jump, 1);
		}
	}
	jpeg_finish_compress(&cinfo);
	jpeg_destroy_compress(&cinfo);
	free(row);
	if (ferror(f) | fclose(f))
	{
		unlink(w->path);
		return 2;
	}
	return 0;
}

/* ---- the setters both writers share ---- */

static void set_thumbnail(Writer *w, const unsigned char *data, int width, int height, int stride)
{
	free(w->thumb);
	w->thumb = data && width > 0 && height > 0 ? malloc((size_t)width * height * 3) : NULL;
	if (!w->thumb)
		return;
	w->thumb_width = width;
	w->thumb_height = height;
	for (int y = 0; y < height; y++)
		for (int x = 0; x < width * 3; x++)
			w->thumb[(size_t)y * width * 3 + x] = data[(size_t)y * stride + x - x % 3 + 2 - x % 3];
}

#define W(instance) ((Writer *)(instance))
#define SETTERS(cls, cs, res, cam, sw, dt, art, copy, exp, fn, iso, bias, orig) \
	void cls##_JQqJrVUCYN_##cs(void **error, void *instance, int value) { } \
	void cls##_XIajwRAeOf_##res(void **error, void *instance, float value, int unit) { W(instance)->resolution = value, W(instance)->unit = unit; } \
	void cls##_FkQOHIkmlu_##cam(void **error, void *instance, const char *make, const char *model) { W(instance)->make = copy_text(W(instance)->make, make), W(instance)->model = copy_text(W(instance)->model, model); } \
	void cls##_PxYsgyZekZ_##sw(void **error, void *instance, const char *text) { W(instance)->software = copy_text(W(instance)->software, text); } \
	void cls##_dCjXONgVTi_##dt(void **error, void *instance, int y, int mo, int d, int h, int mi, int s) { memcpy(W(instance)->datetime, (int[6]){ y, mo, d, h, mi, s }, sizeof(int[6])); } \
	void cls##_RhZMoYrkxg_##art(void **error, void *instance, const char *text) { W(instance)->artist = copy_text(W(instance)->artist, text); } \
	void cls##_ACFguQVXsC_##copy(void **error, void *instance, const char *text) { W(instance)->copyright = copy_text(W(instance)->copyright, text); } \
	void cls##_YrgiJpwJOb_##exp(void **error, void *instance, double value) { } \
	void cls##_upKypgpgZc_##fn(void **error, void *instance, double value) { } \
	void cls##_DcukrPotpC_##iso(void **error, void *instance, int value) { } \
	void cls##_mWEWPwRFRF_##bias(void **error, void *instance, double value) { } \
	void cls##_zyQsRrVPNX_##orig(void **error, void *instance, int y, int mo, int d, int h, int mi, int s) { }

/* ---- TIFF writer ---- */

void Delete_ppOBVXfiKL(void **error, void *instance) { writer_free(instance); }

void *New_ppOBVXfiKL_2(void **error, const char *path, void *image, int compression)
{
	Writer *w = writer_new(error, path, image);
	if (w)
		w->compression = compression;
	return w;
}

void ppOBVXfiKL_vhfpZfFuhX_3(void **error, void *instance, unsigned char *data, int width, int height, int stride) { set_thumbnail(instance, data, width, height, stride); }
SETTERS(ppOBVXfiKL, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15)
int ppOBVXfiKL_FAFbrzaCcI_16(void **error, void *instance, CancelQuery cancel, ProgressHandler progress, float from, float to) { return tiff_save(instance, cancel, progress, from, to); }

/* ---- JPEG writer ---- */

void Delete_IlMYLGhIvY(void **error, void *instance) { writer_free(instance); }

void *New_IlMYLGhIvY_2(void **error, const char *path, void *image, float quality)
{
	Writer *w = writer_new(error, path, image);
	if (w)
		w->quality = quality;
	return w;
}

SETTERS(IlMYLGhIvY, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14)
int IlMYLGhIvY_FAFbrzaCcI_15(void **error, void *instance, CancelQuery cancel, ProgressHandler progress, float from, float to) { return jpeg_save(instance, cancel, progress, from, to); }
