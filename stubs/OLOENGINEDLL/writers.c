/*
 * Stand-in for the native image engine OLOENGINEDLL: the TIFF writer (TiffWriter, via
 * libtiff: 8 or 16 bits per sample RGB, LZW or no compression, an optional reduced-size thumbnail
 * as second directory) and the JPEG writer (JpegWriter, via libjpeg with the given quality).
 * Both take the bitmap to write as its cBitmapLDR base (an LdrBitmap) and store the tags they are
 * given: camera, software, date, artist and copyright as image tags, the exposure values, the date
 * taken and the colour space (EXIF ColorSpace: sRGB or uncalibrated; no ICC profile) in an EXIF
 * IFD; the TIFF writer through libtiff, the JPEG writer in an APP1 Exif segment built here, with
 * the resolution in its JFIF header. Save reports progress, polls cancel and returns 0 ok, 1 out
 * of memory, 2 cannot write, 3 cancelled (the partial file is removed).
 */
#include <setjmp.h>
#include <stdio.h>
#include <stdlib.h>
#include <jpeglib.h>
#include <math.h>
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
	int datetime[6], original[6];
	int colorspace, iso, has; /* has: the EXIF values set, HAS_* bits */
	double exposure, fnumber, bias;
	unsigned char *thumb;
	int thumb_width, thumb_height;
} Writer;

enum { HAS_EXPOSURE = 1, HAS_FNUMBER = 2, HAS_ISO = 4, HAS_BIAS = 8 };

/* d as an EXIF date "YYYY:MM:DD hh:mm:ss", or NULL when not set. */
static const char *format_date(char out[32], const int d[6])
{
	if (d[0] <= 0)
		return NULL;
	snprintf(out, 32, "%04d:%02d:%02d %02d:%02d:%02d", d[0], d[1], d[2], d[3], d[4], d[5]);
	return out;
}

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
	/* The EXIF IFD is written first, so the image's directory can point to it. */
	unsigned short iso = (unsigned short)w->iso;
	toff_t exif = 0;
	if (TIFFCreateEXIFDirectory(t))
		status = 2;
	TIFFSetField(t, EXIFTAG_COLORSPACE, w->colorspace ? 0xFFFF : 1);
	if (w->has & HAS_EXPOSURE)
		TIFFSetField(t, EXIFTAG_EXPOSURETIME, w->exposure);
	if (w->has & HAS_FNUMBER)
		TIFFSetField(t, EXIFTAG_FNUMBER, w->fnumber);
	if (w->has & HAS_ISO)
		TIFFSetField(t, EXIFTAG_ISOSPEEDRATINGS, 1, &iso);
	if (w->has & HAS_BIAS)
		TIFFSetField(t, EXIFTAG_EXPOSUREBIASVALUE, w->bias);
	if (format_date(date, w->original))
		TIFFSetField(t, EXIFTAG_DATETIMEORIGINAL, date);
	if (status || !TIFFWriteCustomDirectory(t, &exif) || TIFFCreateDirectory(t))
		status = 2;
	TIFFSetField(t, TIFFTAG_EXIFIFD, exif);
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
	if (format_date(date, w->datetime))
		TIFFSetField(t, TIFFTAG_DATETIME, date);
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

/* ---- the JPEG's APP1 Exif segment: "Exif\0\0" and a little-endian TIFF structure, IFD0 and its EXIF IFD ---- */

typedef struct Tag
{
	uint16_t tag, type;
	uint32_t count;
	const void *value; /* count values of the TIFF type, in the host's (little-endian) order */
} Tag;

static const int type_size[11] = { 0, 1, 1, 2, 4, 8, 0, 0, 0, 0, 8 };

/* Puts the IFD of the n tags at offset at of tiff, the values longer than 4 bytes after it; returns the end. */
static uint32_t put_ifd(unsigned char *tiff, uint32_t at, const Tag *tags, uint16_t n)
{
	uint32_t end = at + 6 + 12 * n;
	memcpy(tiff + at, &n, 2);
	for (int i = 0; i < n; i++)
	{
		unsigned char *entry = tiff + at + 2 + 12 * i;
		uint32_t size = type_size[tags[i].type] * tags[i].count;
		memcpy(entry, &tags[i].tag, 2), memcpy(entry + 2, &tags[i].type, 2), memcpy(entry + 4, &tags[i].count, 4);
		if (size <= 4)
			memcpy(entry + 8, tags[i].value, size);
		else
			memcpy(entry + 8, &end, 4), memcpy(tiff + end, tags[i].value, size), end += size + (size & 1);
	}
	return end;
}

/* v as a rational in millionths, reduced. */
static void rational(double v, int32_t out[2])
{
	long long n = llround(v * 1e6), d = 1000000, a = llabs(n), b = d;
	while (b)
	{
		long long r = a % b;
		a = b, b = r;
	}
	out[0] = (int32_t)(n / a), out[1] = (int32_t)(d / a);
}

/* The segment's data (after its marker and length), of *length bytes; NULL when out of memory. */
static unsigned char *exif_segment(const Writer *w, unsigned *length)
{
	char date[32], original[32];
	const char *texts[6] = { w->make, w->model, w->software, format_date(date, w->datetime), w->artist, w->copyright };
	const uint16_t text_tags[6] = { 0x010F, 0x0110, 0x0131, 0x0132, 0x013B, 0x8298 };
	int32_t exposure[2], fnumber[2], bias[2];
	uint16_t iso = (uint16_t)w->iso, colorspace = w->colorspace ? 0xFFFF : 1;
	uint32_t exif = 0;
	Tag ifd0[7], ifd1[6];
	uint16_t n0 = 0, n1 = 0;
	size_t size = 64;
	for (int i = 0; i < 6; i++)
		if (texts[i] && *texts[i])
			ifd0[n0++] = (Tag){ text_tags[i], 2, strlen(texts[i]) + 1, texts[i] }, size += strlen(texts[i]) + 2;
	ifd0[n0++] = (Tag){ 0x8769, 4, 1, &exif };
	if (w->has & HAS_EXPOSURE)
		rational(w->exposure, exposure), ifd1[n1++] = (Tag){ 0x829A, 5, 1, exposure };
	if (w->has & HAS_FNUMBER)
		rational(w->fnumber, fnumber), ifd1[n1++] = (Tag){ 0x829D, 5, 1, fnumber };
	if (w->has & HAS_ISO)
		ifd1[n1++] = (Tag){ 0x8827, 3, 1, &iso };
	if (format_date(original, w->original))
		ifd1[n1++] = (Tag){ 0x9003, 2, 20, original };
	if (w->has & HAS_BIAS)
		rational(w->bias, bias), ifd1[n1++] = (Tag){ 0x9204, 10, 1, bias };
	ifd1[n1++] = (Tag){ 0xA001, 3, 1, &colorspace };
	unsigned char *segment = calloc(1, size + 12 * (n0 + n1) + 3 * 8 + 20);
	if (!segment)
		return NULL;
	memcpy(segment, "Exif\0\0II*\0\x08\0\0\0", 14);
	/* The EXIF IFD follows IFD0; its offset is IFD0's last entry's value. */
	exif = put_ifd(segment + 6, 8, ifd0, n0);
	memcpy(segment + 6 + 8 + 2 + 12 * (n0 - 1) + 8, &exif, 4);
	*length = 6 + put_ifd(segment + 6, exif, ifd1, n1);
	return segment;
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
	unsigned char *volatile exif = NULL;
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
		free(row), free(exif);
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
	unsigned length;
	if (!(exif = exif_segment(w, &length)))
	{
		status = 1;
		longjmp(failure.jump, 1);
	}
	jpeg_write_marker(&cinfo, JPEG_APP0 + 1, exif, length);
	free(exif);
	exif = NULL;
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
#define SETTERS(cls, cs, res, cam, sw, dt, art, copy, exp, fn, is, bi, orig) \
	void cls##_JQqJrVUCYN_##cs(void **error, void *instance, int value) { W(instance)->colorspace = value; } \
	void cls##_XIajwRAeOf_##res(void **error, void *instance, float value, int unit) { W(instance)->resolution = value, W(instance)->unit = unit; } \
	void cls##_FkQOHIkmlu_##cam(void **error, void *instance, const char *make, const char *model) { W(instance)->make = copy_text(W(instance)->make, make), W(instance)->model = copy_text(W(instance)->model, model); } \
	void cls##_PxYsgyZekZ_##sw(void **error, void *instance, const char *text) { W(instance)->software = copy_text(W(instance)->software, text); } \
	void cls##_dCjXONgVTi_##dt(void **error, void *instance, int y, int mo, int d, int h, int mi, int s) { memcpy(W(instance)->datetime, (int[6]){ y, mo, d, h, mi, s }, sizeof(int[6])); } \
	void cls##_RhZMoYrkxg_##art(void **error, void *instance, const char *text) { W(instance)->artist = copy_text(W(instance)->artist, text); } \
	void cls##_ACFguQVXsC_##copy(void **error, void *instance, const char *text) { W(instance)->copyright = copy_text(W(instance)->copyright, text); } \
	void cls##_YrgiJpwJOb_##exp(void **error, void *instance, double value) { W(instance)->exposure = value, W(instance)->has |= HAS_EXPOSURE; } \
	void cls##_upKypgpgZc_##fn(void **error, void *instance, double value) { W(instance)->fnumber = value, W(instance)->has |= HAS_FNUMBER; } \
	void cls##_DcukrPotpC_##is(void **error, void *instance, int value) { W(instance)->iso = value, W(instance)->has |= HAS_ISO; } \
	void cls##_mWEWPwRFRF_##bi(void **error, void *instance, double value) { W(instance)->bias = value, W(instance)->has |= HAS_BIAS; } \
	void cls##_zyQsRrVPNX_##orig(void **error, void *instance, int y, int mo, int d, int h, int mi, int s) { memcpy(W(instance)->original, (int[6]){ y, mo, d, h, mi, s }, sizeof(int[6])); }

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
