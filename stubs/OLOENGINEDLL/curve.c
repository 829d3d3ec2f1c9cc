/*
 * Stand-in for the native image engine OLOENGINEDLL: the curve model (CurveModel, the
 * managed wrapper) - control points kept sorted by x with their tangents, evaluated as a
 * linear, monotone cubic or periodic (hue) curve through the points.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "engine.h"

static float clamp01(float v)
{
	return v < 0 ? 0 : v > 1 ? 1 : v;
}

/* Slope at point i from its neighbours: 0 at a peak or valley, else the harmonic mean of the two
 * secants (keeps the curve monotone between monotone points). A periodic curve wraps around. */
static float auto_slope(const Curve *c, int i)
{
	const CurvePoint *p = c->points;
	int n = c->count, periodic = c->mode == 3;
	float d0, d1;
	if (i > 0 && i < n - 1)
	{
		d0 = (p[i].y - p[i - 1].y) / fmaxf(p[i].x - p[i - 1].x, 1e-6f);
		d1 = (p[i + 1].y - p[i].y) / fmaxf(p[i + 1].x - p[i].x, 1e-6f);
	}
	else if (periodic && n > 2)
	{
		d0 = (p[n - 1].y - p[n - 2].y) / fmaxf(p[n - 1].x - p[n - 2].x, 1e-6f);
		d1 = (p[1].y - p[0].y) / fmaxf(p[1].x - p[0].x, 1e-6f);
	}
	else
		return i == 0 ? (p[1].y - p[0].y) / fmaxf(p[1].x - p[0].x, 1e-6f) : (p[n - 1].y - p[n - 2].y) / fmaxf(p[n - 1].x - p[n - 2].x, 1e-6f);
	return d0 * d1 <= 0 ? 0 : 2 * d0 * d1 / (d0 + d1);
}

static float curve_evaluate(const Curve *c, float x)
{
	const CurvePoint *p = c->points;
	int n = c->count, i = 0;
	if (c->mode == 3)
		x -= floorf(x);
	if (x <= p[0].x)
		return p[0].y;
	if (x >= p[n - 1].x)
		return p[n - 1].y;
	while (i < n - 2 && x >= p[i + 1].x)
		i++;
	float h = p[i + 1].x - p[i].x, t = h > 0 ? (x - p[i].x) / h : 0;
	if (c->mode == 0)
		return p[i].y + t * (p[i + 1].y - p[i].y);
	/* a tangent set on a point (non-zero x) gives the slope, else it comes from the neighbours */
	float m0 = p[i].outX != 0 ? p[i].outY / p[i].outX : auto_slope(c, i);
	float m1 = p[i + 1].inX != 0 ? p[i + 1].inY / p[i + 1].inX : auto_slope(c, i + 1);
	float t2 = t * t, t3 = t2 * t;
	return clamp01((2 * t3 - 3 * t2 + 1) * p[i].y + (t3 - 2 * t2 + t) * h * m0 + (3 * t2 - 2 * t3) * p[i + 1].y + (t3 - t2) * h * m1);
}

/* Moves point i left or right until the interior points are sorted again; returns its index. */
static int resort(Curve *c, int i)
{
	CurvePoint *p = c->points, t;
	while (i > 1 && p[i].x < p[i - 1].x)
		t = p[i], p[i] = p[i - 1], p[i - 1] = t, i--;
	while (i < c->count - 2 && p[i].x > p[i + 1].x)
		t = p[i], p[i] = p[i + 1], p[i + 1] = t, i++;
	return i;
}

static int compare_x(const void *a, const void *b)
{
	float d = ((const CurvePoint *)a)->x - ((const CurvePoint *)b)->x;
	return d < 0 ? -1 : d > 0;
}

void Delete_fdYHGBgtwT(void **error, void *instance) { free(instance); }

void *New_fdYHGBgtwT_2(void **error)
{
	Curve *c = calloc(1, sizeof *c);
	if (!c)
	{
		engine_set_error(error, "Out of memory in the image engine.");
		return NULL;
	}
	c->mode = 1;
	c->count = 2;
	c->points[1].x = c->points[1].y = 1;
	return c;
}

int fdYHGBgtwT_OHCTuSnEzN_3(void **error, void *instance) { return ((Curve *)instance)->mode; }
void fdYHGBgtwT_WnLguebgtd_4(void **error, void *instance, int mode) { ((Curve *)instance)->mode = mode; }
int fdYHGBgtwT_AxpTCvQqBY_5(void **error, void *instance) { return ((Curve *)instance)->count; }

/* Replaces all points (count 2..CURVE_MAX_POINTS) and the mode. */
void fdYHGBgtwT_RqxdzWcXkS_6(void **error, void *instance, int count, int mode, CurvePoint *points)
{
	Curve *c = instance;
	if (count < 2 || count > CURVE_MAX_POINTS || !points)
	{
		engine_set_error(error, "Invalid curve point count.");
		return;
	}
	memcpy(c->points, points, count * sizeof *points);
	qsort(c->points, count, sizeof *points, compare_x);
	c->count = count;
	c->mode = mode;
}

/* A copy of the points, freed by the caller with fdYHGBgtwT_NSWNuxlZqL_17. */
CurvePoint *fdYHGBgtwT_TeVfsSsSnC_7(void **error, void *instance)
{
	Curve *c = instance;
	CurvePoint *copy = malloc(c->count * sizeof *copy);
	if (!copy)
		engine_set_error(error, "Out of memory in the image engine.");
	else
		memcpy(copy, c->points, c->count * sizeof *copy);
	return copy;
}

/* Inserts a point between the end points; returns its index, or -1 when the curve is full. */
int fdYHGBgtwT_zaZstrrJrY_8(void **error, void *instance, float x, float y)
{
	Curve *c = instance;
	int i = 1;
	if (c->count >= CURVE_MAX_POINTS)
		return -1;
	x = clamp01(x);
	while (i < c->count - 1 && c->points[i].x <= x)
		i++;
	memmove(c->points + i + 1, c->points + i, (c->count - i) * sizeof *c->points);
	memset(c->points + i, 0, sizeof *c->points);
	c->points[i].x = x;
	c->points[i].y = clamp01(y);
	c->count++;
	return i;
}

/* Removes an interior point; the end points and the last two points stay. */
void fdYHGBgtwT_cWcAVFPHGy_9(void **error, void *instance, int index)
{
	Curve *c = instance;
	if (index <= 0 || index >= c->count - 1)
		return;
	memmove(c->points + index, c->points + index + 1, (c->count - index - 1) * sizeof *c->points);
	c->count--;
}

/* Moves a point; the end points keep x 0 and 1 (and, on a periodic curve, share their y).
 * Returns the point's index after sorting. */
int fdYHGBgtwT_bdWBjvCjBK_10(void **error, void *instance, int index, float x, float y)
{
	Curve *c = instance;
	int last = c->count - 1;
	if (index < 0 || index > last)
	{
		engine_set_error(error, "Curve point index out of range.");
		return -1;
	}
	c->points[index].y = clamp01(y);
	if (index == 0 || index == last)
	{
		if (c->mode == 3)
			c->points[0].y = c->points[last].y = clamp01(y);
		return index;
	}
	c->points[index].x = clamp01(x);
	return resort(c, index);
}

static void set_tangent(void **error, Curve *c, int index, float x, float y, int out)
{
	if (index < 0 || index >= c->count)
	{
		engine_set_error(error, "Curve point index out of range.");
		return;
	}
	if (out)
		c->points[index].outX = x, c->points[index].outY = y;
	else
		c->points[index].inX = x, c->points[index].inY = y;
}

void fdYHGBgtwT_dXdZyRqeKi_11(void **error, void *instance, int index, float x, float y) { set_tangent(error, instance, index, x, y, 0); }
void fdYHGBgtwT_FtGlPWcukN_12(void **error, void *instance, int index, float x, float y) { set_tangent(error, instance, index, x, y, 1); }
float fdYHGBgtwT_dLlOBweyiX_13(void **error, void *instance, float x) { return curve_evaluate(instance, x); }
/* the end points stay at x 0 and 1 */
unsigned char fdYHGBgtwT_OhiHVeTdbd_14(void **error, void *instance) { return 1; }
/* the end points of a periodic curve are locked to one y */
unsigned char fdYHGBgtwT_oKWxSHxKLn_15(void **error, void *instance) { return ((Curve *)instance)->mode == 3; }

CurvePoint *fdYHGBgtwT_thZOHrLoxc_16(void **error, int count)
{
	CurvePoint *points = calloc(count > 0 ? count : 1, sizeof *points);
	if (!points)
		engine_set_error(error, "Out of memory in the image engine.");
	return points;
}

void fdYHGBgtwT_NSWNuxlZqL_17(void **error, CurvePoint *points) { free(points); }
