/*
 * Part of the OLOENGINEDLL stand-in (see engine.h): the image-file readers.
 * TiffJpegReader (JSLejiSihI) reads TIFF (libtiff) and JPEG (libjpeg) files; CameraRawReader
 * (KHrDXzJIdX) reads camera raw files through LibRaw, with their embedded preview. Both decode to
 * a linear float HdrImage (RGB 0..1; TIFF/JPEG samples are taken as sRGB-encoded, a raw file comes
 * out white-balanced, in sRGB primaries and upright) and give the file's metadata as a list of
 * EXIF entries: ExifEntryList (DFJAxBZNLi) is the list, ExifEntry (zhCigvooPH) one
 * entry (IFD 0 = image, 1 = Exif; tag; TIFF type; count; value in host byte order, little-endian).
 * Status codes: 0 ok, 1 out of memory, 2 unreadable.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <setjmp.h>
#include <jpeglib.h>
#include <tiffio.h>
#include <libraw/libraw.h>
#include "engine.h"

typedef struct MetaEntry
{
	struct MetaEntry *next;
	int ifd, type, count;
	unsigned short tag;
	unsigned char *value;
} MetaEntry;

typedef struct MetaList
{
	MetaEntry *first, *last;
} MetaList;

static const char out_of_memory[] = "Out of memory in the image reader.";

/* Appends an entry holding a copy of size bytes of value (plus a NUL); 0 when out of memory. */
static int meta_add(MetaList *list, int ifd, unsigned tag, int type, int count, const void *value, size_t size)
{
	MetaEntry *entry = malloc(sizeof *entry + size + 1);
	if (!entry)
		return 0;
	entry->next = NULL;
	entry->ifd = ifd;
	entry->tag = (unsigned short)tag;
	entry->type = type;
	entry->count = count;
	entry->value = (unsigned char *)(entry + 1);
	memcpy(entry->value, value, size);
	entry->value[size] = 0;
	if (list->last)
		list->last->next = entry;
	else
		list->first = entry;
	list->last = entry;
	return 1;
}

static void meta_free(MetaList *list)
{
	while (list && list->first)
	{
		MetaEntry *entry = list->first;
		list->first = entry->next;
		free(entry);
	}
	free(list);
}

void Delete_DFJAxBZNLi(void **error, void *instance) { meta_free(instance); }
void *DFJAxBZNLi_SoeLaumaWW_2(void **error, void *instance) { return ((MetaList *)instance)->first; }
/* An entry is one block with its value; the list frees its own entries, so this serves only an entry held alone. */
void Delete_zhCigvooPH(void **error, void *instance) { free(instance); }
void *zhCigvooPH_IMIvzussBG_2(void **error, void *instance) { return ((MetaEntry *)instance)->next; }

unsigned char *zhCigvooPH_QvSLPdwxLE_3(void **error, void *instance, int *ifd, unsigned short *tag, int *type, int *count)
{
	MetaEntry *entry = instance;
	*ifd = entry->ifd;
	*tag = entry->tag;
	*type = entry->type;
	*count = entry->count;
	return entry->value;
}

/* ---- EXIF: the TIFF structure of a TIFF file or of a JPEG's Exif APP1 segment ---- */

typedef struct TiffSource
{
	FILE *file;
	long base;
	int bigEndian;
} TiffSource;

static unsigned get16(const TiffSource *s, const unsigned char *p)
{
	return s->bigEndian ? (unsigned)(p[0] << 8 | p[1]) : (unsigned)(p[1] << 8 | p[0]);
}

static unsigned get32(const TiffSource *s, const unsigned char *p)
{
	return s->bigEndian ? (unsigned)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3] : (unsigned)p[3] << 24 | p[2] << 16 | p[1] << 8 | p[0];
}

static int read_at(const TiffSource *s, unsigned long offset, void *buffer, size_t size)
{
	return fseek(s->file, s->base + (long)offset, SEEK_SET) == 0 && fread(buffer, 1, size, s->file) == size;
}

/* Adds the entries of the IFD at offset, and of the Exif IFD it points to; 0 when out of memory. */
static int parse_ifd(MetaList *list, const TiffSource *s, unsigned long offset, int ifd)
{
	static const unsigned type_size[14] = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8, 4 };
	unsigned char head[12], *value;
	unsigned long exif = 0;
	if (!read_at(s, offset, head, 2))
		return 1;
	for (unsigned i = 0, n = get16(s, head); i < n && read_at(s, offset + 2 + 12 * i, head, 12); i++)
	{
		unsigned tag = get16(s, head), type = get16(s, head + 2), count = get32(s, head + 4);
		if (type < 1 || type > 13 || count < 1 || count > 65536)
			continue;
		size_t size = type_size[type] * count, unit = (type == 5 || type == 10) ? 4 : type_size[type];
		if (!(value = malloc(size)))
			return 0;
		if (size <= 4)
			memcpy(value, head + 8, size);
		else if (!read_at(s, get32(s, head + 8), value, size))
		{
			free(value);
			continue;
		}
		for (size_t k = 0; s->bigEndian && unit > 1 && k < size; k += unit)
			for (size_t a = k, b = k + unit - 1; a < b; a++, b--)
			{
				unsigned char t = value[a];
				value[a] = value[b];
				value[b] = t;
			}
		if (ifd == 0 && tag == 0x8769 && (type == 4 || type == 13))
			memcpy(&exif, value, 4);
		int added = meta_add(list, ifd, tag, (int)type, (int)count, value, size);
		free(value);
		if (!added)
			return 0;
	}
	return exif ? parse_ifd(list, s, exif, 1) : 1;
}

/* The EXIF entries of a TIFF or JPEG file (an empty list when it has none); NULL when out of memory. */
static MetaList *read_exif(const char *path)
{
	MetaList *list = calloc(1, sizeof *list);
	TiffSource s = { fopen(path, "rb"), 0, 0 };
	unsigned char b[10];
	long pos = 2;
	if (!list || !s.file)
		goto done;
	if (fread(b, 1, 2, s.file) == 2 && b[0] == 0xFF && b[1] == 0xD8)
	{
		/* JPEG: walk the segments up to the image data, looking for "Exif\0\0" in an APP1. */
		for (;;)
		{
			if (fseek(s.file, pos, SEEK_SET) || fread(b, 1, 10, s.file) != 10 || b[0] != 0xFF || b[1] == 0xDA || b[1] == 0xD9)
				goto done;
			if (b[1] == 0xE1 && !memcmp(b + 4, "Exif\0\0", 6))
				break;
			pos += 2 + (b[2] << 8 | b[3]);
		}
		s.base = pos + 10;
	}
	if (read_at(&s, 0, b, 8) && (!memcmp(b, "II*\0", 4) || !memcmp(b, "MM\0*", 4)))
	{
		s.bigEndian = b[0] == 'M';
		if (!parse_ifd(list, &s, get32(&s, b + 4), 0))
		{
			meta_free(list);
			list = NULL;
		}
	}
done:
	if (s.file)
		fclose(s.file);
	return list;
}

/* ---- decoding ---- */

/* A table of the linear values of all 2^bits sRGB-encoded samples. */
static float *srgb_table(int bits)
{
	int n = 1 << bits;
	float *table = malloc(n * sizeof *table);
	for (int i = 0; table && i < n; i++)
		table[i] = srgb_decode((float)i / (n - 1));
	return table;
}

typedef struct JpegError
{
	struct jpeg_error_mgr manager;
	jmp_buf jump;
} JpegError;

static void jpeg_fail(j_common_ptr info) { longjmp(((JpegError *)info->err)->jump, 1); }
static void jpeg_quiet(j_common_ptr info) {}

/* Reads a JPEG from file or from memory (data, size): always its size; with image a linear float
 * image, with bitmap an 8-bit BGR bitmap. Returns the status. */
static int read_jpeg(FILE *file, const unsigned char *data, unsigned long size, int *width, int *height, HdrImage **image, LdrBitmap **bitmap)
{
	struct jpeg_decompress_struct info;
	JpegError error;
	unsigned char *volatile row = NULL;
	float *volatile table = NULL;
	volatile int status = 2;
	info.err = jpeg_std_error(&error.manager);
	error.manager.error_exit = jpeg_fail;
	error.manager.output_message = jpeg_quiet;
	if (setjmp(error.jump))
		goto done;
	jpeg_create_decompress(&info);
	if (file)
		jpeg_stdio_src(&info, file);
	else
		jpeg_mem_src(&info, data, size);
	jpeg_read_header(&info, TRUE);
	*width = (int)info.image_width;
	*height = (int)info.image_height;
	if (image || bitmap)
	{
		info.out_color_space = JCS_RGB;
		jpeg_start_decompress(&info);
		int w = (int)info.output_width, h = (int)info.output_height;
		status = 1;
		if (!(row = malloc((size_t)w * 3)) || (image && (!(table = srgb_table(8)) || !(*image = hdr_image_new(w, h)))) || (bitmap && !(*bitmap = ldr_bitmap_new(8, w, h))))
			goto done;
		status = 2;
		while (info.output_scanline < info.output_height)
		{
			int y = (int)info.output_scanline;
			JSAMPROW rows[1] = { row };
			jpeg_read_scanlines(&info, rows, 1);
			for (int i = 0; i < w * 3; i++)
				if (image)
					(*image)->pixels[(size_t)y * w * 3 + i] = table[row[i]];
				else
					(*bitmap)->data[(size_t)y * (*bitmap)->stride + i] = row[i - i % 3 + 2 - i % 3];
		}
		jpeg_finish_decompress(&info);
	}
	status = 0;
done:
	jpeg_destroy_decompress(&info);
	free(row);
	free(table);
	if (status)
	{
		if (image)
			hdr_image_free(*image), *image = NULL;
		if (bitmap)
			ldr_bitmap_free(*bitmap), *bitmap = NULL;
	}
	return status;
}

/* Reads a TIFF's size and, with image, its pixels in stored order (8/16-bit RGB or grey strips
 * directly, anything else libtiff's RGBA interface reads at 8 bits). Returns the status. */
static int read_tiff(const char *path, int *width, int *height, HdrImage **image)
{
	uint32_t w = 0, h = 0;
	uint16_t bits = 8, spp = 1, planar = 1, format = 1, photometric = 0, orientation = 1;
	float *table = NULL;
	void *buffer = NULL;
	int status = 2;
	TIFF *tiff = TIFFOpen(path, "r");
	if (!tiff)
		return 2;
	TIFFGetField(tiff, TIFFTAG_IMAGEWIDTH, &w);
	TIFFGetField(tiff, TIFFTAG_IMAGELENGTH, &h);
	*width = (int)w;
	*height = (int)h;
	if (!image)
	{
		TIFFClose(tiff);
		return w && h ? 0 : 2;
	}
	TIFFGetFieldDefaulted(tiff, TIFFTAG_BITSPERSAMPLE, &bits);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_SAMPLESPERPIXEL, &spp);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_PLANARCONFIG, &planar);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_SAMPLEFORMAT, &format);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_ORIENTATION, &orientation);
	TIFFGetField(tiff, TIFFTAG_PHOTOMETRIC, &photometric);
	int rgb = photometric == PHOTOMETRIC_RGB && spp >= 3, grey = photometric == PHOTOMETRIC_MINISBLACK;
	int direct = !TIFFIsTiled(tiff) && planar == PLANARCONFIG_CONTIG && format == SAMPLEFORMAT_UINT && (bits == 8 || bits == 16) && (rgb || grey);
	if (!(*image = hdr_image_new((int)w, (int)h)) || !(table = srgb_table(direct ? bits : 8))
		|| !(buffer = direct ? _TIFFmalloc(TIFFScanlineSize(tiff)) : _TIFFmalloc((tmsize_t)w * h * 4)))
	{
		status = 1;
		goto done;
	}
	float *out = (*image)->pixels;
	if (direct)
	{
		for (uint32_t y = 0; y < h; y++)
		{
			if (TIFFReadScanline(tiff, buffer, y, 0) < 0)
				goto done;
			for (uint32_t x = 0; x < w; x++)
				for (int c = 0; c < 3; c++)
				{
					size_t i = (size_t)x * spp + (rgb ? c : 0);
					*out++ = table[bits == 8 ? ((uint8_t *)buffer)[i] : ((uint16_t *)buffer)[i]];
				}
		}
	}
	else
	{
		/* Asking for the file's own orientation keeps the stored order, as the direct path does. */
		if (!TIFFReadRGBAImageOriented(tiff, w, h, buffer, orientation, 0))
			goto done;
		for (size_t i = 0; i < (size_t)w * h; i++)
		{
			uint32_t p = ((uint32_t *)buffer)[i];
			*out++ = table[TIFFGetR(p)];
			*out++ = table[TIFFGetG(p)];
			*out++ = table[TIFFGetB(p)];
		}
	}
	status = 0;
done:
	if (buffer)
		_TIFFfree(buffer);
	free(table);
	TIFFClose(tiff);
	if (status)
		hdr_image_free(*image), *image = NULL;
	return status;
}

/* ---- the readers: both keep only the path ---- */

static void *reader_new(void **error, const char *path)
{
	char *copy = path ? strdup(path) : NULL;
	if (!copy)
		engine_set_error(error, path ? out_of_memory : "The reader's path is null.");
	return copy;
}

static int is_jpeg(const char *path)
{
	unsigned char b[2] = { 0, 0 };
	FILE *file = fopen(path, "rb");
	if (file)
	{
		if (fread(b, 1, 2, file) != 2)
			b[0] = 0;
		fclose(file);
	}
	return b[0] == 0xFF && b[1] == 0xD8;
}

static int read_ldr(const char *path, int *width, int *height, HdrImage **image)
{
	if (!is_jpeg(path))
		return read_tiff(path, width, height, image);
	FILE *file = fopen(path, "rb");
	int status = file ? read_jpeg(file, NULL, 0, width, height, image, NULL) : 2;
	if (file)
		fclose(file);
	return status;
}

void Delete_JSLejiSihI(void **error, void *instance) { free(instance); }
void *New_JSLejiSihI_2(void **error, const char *path) { return reader_new(error, path); }

void *JSLejiSihI_yxcBovlFao_3(void **error, void *instance, int *status)
{
	HdrImage *image = NULL;
	int width, height;
	*status = read_ldr(instance, &width, &height, &image);
	return image;
}

void *JSLejiSihI_eySVqkFQZp_5(void **error, void *instance)
{
	MetaList *list = read_exif(instance);
	if (!list)
		engine_set_error(error, out_of_memory);
	return list;
}

int JSLejiSihI_qjLyMbZBYN_6(void **error, const char *path, int *width, int *height)
{
	return read_ldr(path, width, height, NULL);
}

/* ---- camera raw through LibRaw ---- */

static libraw_data_t *raw_open(const char *path, int *status)
{
	libraw_data_t *raw = libraw_init(LIBRAW_OPIONS_NO_MEMERR_CALLBACK | LIBRAW_OPIONS_NO_DATAERR_CALLBACK);
	int result = raw ? libraw_open_file(raw, path) : LIBRAW_UNSUFFICIENT_MEMORY;
	*status = result == LIBRAW_SUCCESS ? 0 : (result == LIBRAW_UNSUFFICIENT_MEMORY ? 1 : 2);
	if (result != LIBRAW_SUCCESS && raw)
		libraw_close(raw), raw = NULL;
	return raw;
}

void Delete_KHrDXzJIdX(void **error, void *instance) { free(instance); }
void *New_KHrDXzJIdX_2(void **error, const char *path) { return reader_new(error, path); }

/* The embedded preview as an 8-bit BGR bitmap (LdrBitmap), in the sensor's orientation. */
void *KHrDXzJIdX_RvUPbcaSZU_3(void **error, void *instance, int *status)
{
	LdrBitmap *bitmap = NULL;
	libraw_processed_image_t *thumb = NULL;
	int result, width, height;
	libraw_data_t *raw = raw_open(instance, status);
	if (!raw)
		return NULL;
	if (libraw_unpack_thumb(raw) != LIBRAW_SUCCESS || !(thumb = libraw_dcraw_make_mem_thumb(raw, &result)))
		*status = 2;
	else if (thumb->type == LIBRAW_IMAGE_JPEG)
		*status = read_jpeg(NULL, thumb->data, thumb->data_size, &width, &height, NULL, &bitmap);
	else if (thumb->colors != 3 || thumb->bits != 8)
		*status = 2;
	else if (!(bitmap = ldr_bitmap_new(8, thumb->width, thumb->height)))
		*status = 1;
	else
		for (int y = 0; y < thumb->height; y++)
			for (int i = 0; i < thumb->width * 3; i++)
				bitmap->data[(size_t)y * bitmap->stride + i] = thumb->data[((size_t)y * thumb->width * 3) + i - i % 3 + 2 - i % 3];
	if (thumb)
		libraw_dcraw_clear_mem(thumb);
	libraw_close(raw);
	return bitmap;
}

/* The demosaiced image: linear (gamma 1), camera white balance, sRGB primaries, no auto-brightening. */
void *KHrDXzJIdX_yxcBovlFao_5(void **error, void *instance, int *status)
{
	HdrImage *image = NULL;
	libraw_processed_image_t *out = NULL;
	int result = LIBRAW_SUCCESS;
	libraw_data_t *raw = raw_open(instance, status);
	if (!raw)
		return NULL;
	libraw_set_output_bps(raw, 16);
	libraw_set_gamma(raw, 0, 1.0f);
	libraw_set_gamma(raw, 1, 1.0f);
	libraw_set_no_auto_bright(raw, 1);
	libraw_set_output_color(raw, 1);
	raw->params.use_camera_wb = 1;
	if ((result = libraw_unpack(raw)) != LIBRAW_SUCCESS || (result = libraw_dcraw_process(raw)) != LIBRAW_SUCCESS || !(out = libraw_dcraw_make_mem_image(raw, &result)))
		*status = result == LIBRAW_UNSUFFICIENT_MEMORY ? 1 : 2;
	else if (!(image = hdr_image_new(out->width, out->height)))
		*status = 1;
	else
		for (size_t i = 0, n = (size_t)out->width * out->height * 3; i < n; i++)
			image->pixels[i] = ((unsigned short *)out->data)[out->colors == 3 ? i : i / 3] / 65535.0f;
	if (out)
		libraw_dcraw_clear_mem(out);
	libraw_close(raw);
	return image;
}

/* The raw file's EXIF as entries: make, model, orientation, exposure time, f-number, ISO, date,
 * size of the decoded (upright) image. NULL when the file cannot be read as a raw file. */
void *KHrDXzJIdX_eySVqkFQZp_6(void **error, void *instance)
{
	static const unsigned short exif_orientation[8] = { 1, 1, 1, 3, 1, 8, 6, 1 };
	int status, ok;
	libraw_data_t *raw = raw_open(instance, &status);
	MetaList *list = raw ? calloc(1, sizeof *list) : NULL;
	if (!list)
	{
		if (raw || status == 1)
			engine_set_error(error, out_of_memory);
		if (raw)
			libraw_close(raw);
		return NULL;
	}
	libraw_iparams_t *id = &raw->idata;
	libraw_imgother_t *other = &raw->other;
	unsigned short orientation = exif_orientation[raw->sizes.flip & 7];
	unsigned size[2] = { raw->sizes.width, raw->sizes.height };
	double exposure[3] = { other->shutter, other->aperture, other->iso_speed };
	static const unsigned short exposure_tags[3] = { 0x829A, 0x829D, 0x8827 };
	char date[20];
	struct tm local;
	if (raw->sizes.flip & 4)
		size[0] = raw->sizes.height, size[1] = raw->sizes.width;
	ok = meta_add(list, 0, 0x010F, 2, (int)strlen(id->make) + 1, id->make, strlen(id->make))
		&& meta_add(list, 0, 0x0110, 2, (int)strlen(id->model) + 1, id->model, strlen(id->model))
		&& meta_add(list, 0, 0x0112, 3, 1, &orientation, 2)
		&& meta_add(list, 1, 0xA002, 4, 1, &size[0], 4)
		&& meta_add(list, 1, 0xA003, 4, 1, &size[1], 4);
	for (int i = 0; i < 3; i++)
		if (ok && exposure[i] > 0)
			ok = meta_add(list, 1, exposure_tags[i], 12, 1, &exposure[i], 8);
	if (ok && other->timestamp && localtime_r(&other->timestamp, &local) && strftime(date, sizeof date, "%Y:%m:%d %H:%M:%S", &local))
		ok = meta_add(list, 1, 0x9003, 2, 20, date, 19);
	libraw_close(raw);
	if (!ok)
	{
		meta_free(list);
		engine_set_error(error, out_of_memory);
		return NULL;
	}
	return list;
}
