/*
 * Stand-in for the display maker's native math library BriveriaDisplayMath_x86.dll, which can't be
 * had. It holds the one function DisplayWidgetCenter.CalibrationReport calls:
 *
 *   double getCoveragePercentage(double standard[][2], int standardPointsCount,
 *                                double sample[][2], int samplePointsCount)
 *
 * Each array is rows of CIE 1931 chromaticity x, y (the polygon's vertices, in order). The result
 * is the share of the standard polygon's area that the sample polygon covers, as a fraction from
 * 0 to 1 (the caller compares it with 0.99). The sample is clipped to the standard, which must be
 * convex (a gamut triangle is), by Sutherland-Hodgman; the clipped area is over the standard's.
 * Built as libBriveriaDisplayMath_x86.so, where Mono looks for BriveriaDisplayMath_x86.dll.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef struct { double x, y; } point;

static double signed_area(const point *p, int n)
{
    double a = 0;
    for (int i = 0; i < n; i++) {
        const point *q = &p[(i + 1) % n];
        a += p[i].x * q->y - q->x * p[i].y;
    }
    return a / 2;
}

/* Positive when c lies to the left of the directed edge a->b. */
static double side(point a, point b, point c)
{
    return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
}

static point crossing(point a, point b, point e1, point e2)
{
    double da = side(e1, e2, a), db = side(e1, e2, b);
    double t = da / (da - db);
    point r = { a.x + t * (b.x - a.x), a.y + t * (b.y - a.y) };
    return r;
}

double getCoveragePercentage(const double *standard, int standardPointsCount,
                             const double *sample, int samplePointsCount)
{
    if (standardPointsCount < 3 || samplePointsCount < 3)
        return 0;
    double standardArea = signed_area((const point *)standard, standardPointsCount);
    if (standardArea == 0)
        return 0;
    /* Inside is left of each edge for a counter-clockwise standard, right for a clockwise one. */
    double orientation = standardArea > 0 ? 1 : -1;

    /* Each clip edge adds at most one vertex. */
    int capacity = samplePointsCount + standardPointsCount + 1;
    point *in = malloc(sizeof(point) * capacity);
    point *out = malloc(sizeof(point) * capacity);
    int n = samplePointsCount;
    memcpy(in, sample, sizeof(point) * n);

    const point *clip = (const point *)standard;
    for (int e = 0; e < standardPointsCount && n > 0; e++) {
        point e1 = clip[e], e2 = clip[(e + 1) % standardPointsCount];
        int m = 0;
        for (int i = 0; i < n; i++) {
            point cur = in[i], prev = in[(i + n - 1) % n];
            int curIn = orientation * side(e1, e2, cur) >= 0;
            int prevIn = orientation * side(e1, e2, prev) >= 0;
            if (curIn) {
                if (!prevIn)
                    out[m++] = crossing(prev, cur, e1, e2);
                out[m++] = cur;
            } else if (prevIn) {
                out[m++] = crossing(prev, cur, e1, e2);
            }
        }
        point *swap = in; in = out; out = swap;
        n = m;
    }

    double covered = n >= 3 ? fabs(signed_area(in, n)) : 0;
    free(in);
    free(out);
    return covered / fabs(standardArea);
}
