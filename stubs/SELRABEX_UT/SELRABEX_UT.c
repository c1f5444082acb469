/* Stand-in for SELRABEX_UT64.dll, the native SELRABEX trend engine that SELRABEXTrendInd calls once a bar.
   Worked out from its caller: it keeps each series' bars by id, counts the closes that rose, fell or stayed
   over the last UTScope bars before the UTRecent left-out ones, and grades the trend from -10 to 10.
   Inputs: [4..12] open, high, low, close, volume; [14] bar number; [22] UTScope; [24] UTSmooth;
   [28] UTRecent; [34], [36], [38] the up, neutral and down colours. Outputs go into slots 100 to 124. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
	char *id;
	float lastBar;
	int count, capacity;
	float *close, *raw, *dir;
} History;

static History *histories;
static int historyCount;

static History *find(const char *id)
{
	for (int i = 0; i < historyCount; i++)
		if (strcmp(histories[i].id, id) == 0)
			return &histories[i];
	histories = realloc(histories, (historyCount + 1) * sizeof(History));
	History *h = &histories[historyCount++];
	memset(h, 0, sizeof(History));
	h->id = strdup(id);
	return h;
}

static int sign(float value) { return (value > 0) - (value < 0); }

int SELRABEX_UT(const char *text, float *in, char *out)
{
	History *h = find(text);
	if (h->count == 0 || in[14] != h->lastBar) {	/* a new bar; the same bar number again updates it */
		if (h->count == h->capacity) {
			h->capacity = h->capacity ? 2 * h->capacity : 256;
			h->close = realloc(h->close, h->capacity * sizeof(float));
			h->raw = realloc(h->raw, h->capacity * sizeof(float));
			h->dir = realloc(h->dir, h->capacity * sizeof(float));
		}
		h->count++;
	}
	int n = h->count - 1;
	h->lastBar = in[14];
	h->close[n] = in[10];

	int recent = in[28] > 0 ? (int)in[28] : 0, end = h->count - recent, start = end - (int)in[22];
	int up = 0, down = 0, same = 0, smooth = in[24] > 1 ? (int)in[24] : 1;
	if (start < 0)
		start = 0;
	for (int i = start + 1; i < end; i++) {
		if (h->close[i] > h->close[i - 1]) up++;
		else if (h->close[i] < h->close[i - 1]) down++;
		else same++;
	}
	int all = up + down + same;
	float raw = all ? 10.0f * (up - down) / all : 0, sum = 0;
	h->raw[n] = raw;
	if (smooth > h->count)
		smooth = h->count;
	for (int i = h->count - smooth; i < h->count; i++)
		sum += h->raw[i];
	float grade = all ? roundf(sum / smooth) : 0;
	int dir = sign(grade), dirCount = 0;
	h->dir[n] = dir;
	for (int i = n; all && i >= 0 && h->dir[i] == dir; i--)
		dirCount++;

	float figures[13] = { raw, same, all ? sum / smooth : 0, down, up, all, all ? 100.0f * (up - down) / all : 0,
		grade, dir > 0 ? in[34] : dir < 0 ? in[38] : in[36], grade, dirCount, dir, dir };
	int length = 0;
	for (int i = 0; i < 13; i++) {
		in[100 + 2 * i] = figures[i];
		length += sprintf(out + length, i ? ",%.10g" : "%.10g", figures[i]);
	}
	out[length] = '\0';
	return all;
}
