/* Stand-in for jksne.dll, the SoundNavigator analysis engine (Music/Analyze/SoundNavigator.cs).
   It measures the 16-bit PCM it is fed: loudness, brightness (zero-crossing rate) and dynamics
   choose a mood category 1..13 (SoundNavigator.CategoryID), and the climax is the start, in
   milliseconds, of the loudest stretch (the loudest 5 seconds, moved back to where that loud
   part begins). One analysis at a time, as the callers do. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define BLOCK_MS 100
#define WINDOW_BLOCKS 50 /* 5 s */

static int rate, channels, blockFrames, prepared, result1, result2;
static double *blocks;      /* energy (mean square) of each finished block */
static int nBlocks, capBlocks;
static double acc, total;   /* running block sum, sum of all squares */
static long accFrames, frames, crossings;
static int lastSign;

void freeAnalyzer(void)
{
	free(blocks);
	blocks = NULL;
	nBlocks = capBlocks = prepared = 0;
}

int prepareAnalysis(int songDuration, int originalSampleRate, int bufferSampleRate, short bufferChannels,
	const unsigned short *genre, unsigned int *pStatus)
{
	freeAnalyzer();
	result1 = 0;
	result2 = -1;
	if (originalSampleRate != 22050 && originalSampleRate != 32000 && originalSampleRate != 44100 && originalSampleRate != 48000) {
		*pStatus = 1; return 0;
	}
	if (bufferChannels != 1 && bufferChannels != 2) { *pStatus = 2; return 0; }
	if (songDuration <= 0 || bufferSampleRate <= 0) { *pStatus = 3; return 0; }
	rate = bufferSampleRate;
	channels = bufferChannels;
	blockFrames = rate * BLOCK_MS / 1000;
	acc = total = 0;
	accFrames = frames = crossings = 0;
	lastSign = 0;
	prepared = 1;
	*pStatus = 0;
	return 1;
}

static void endBlock(void)
{
	if (nBlocks == capBlocks) {
		capBlocks = capBlocks ? capBlocks * 2 : 1024;
		blocks = realloc(blocks, capBlocks * sizeof(double));
	}
	blocks[nBlocks++] = acc / accFrames;
	acc = 0;
	accFrames = 0;
}

int feedSoundData(const unsigned char *pBuffer, int bufSize, unsigned int *pStatus)
{
	const short *s = (const short *)pBuffer;
	int n = bufSize / 2 / channels, i, c;
	if (!prepared || bufSize < 0) { *pStatus = 0xffffffffu; return 0; }
	for (i = 0; i < n; i++) {
		double v = 0;
		int sign;
		for (c = 0; c < channels; c++) v += s[i * channels + c];
		v /= channels * 32768.0;
		acc += v * v;
		total += v * v;
		sign = v > 0 ? 1 : (v < 0 ? -1 : 0);
		if (sign && lastSign && sign != lastSign) crossings++;
		if (sign) lastSign = sign;
		frames++;
		if (++accFrames == blockFrames) endBlock();
	}
	*pStatus = 0;
	return 1;
}

static double clamp01(double x) { return x < 0 ? 0 : (x > 1 ? 1 : x); }

int finalizeAnalysis(void)
{
	double rmsDb, zcr, mean = 0, var = 0, best = -1, sum = 0, L, B, D, score;
	int i, loud = 0, window, bestStart = 0, cat;
	if (!prepared || frames == 0) return 0;
	if (accFrames > 0) endBlock();
	prepared = 0;
	rmsDb = 10 * log10(total / frames + 1e-12);
	zcr = (double)crossings / frames;
	/* dynamics: spread of block levels (in dB) over the blocks that are not silent */
	for (i = 0; i < nBlocks; i++) if (blocks[i] > 1e-6) { mean += 10 * log10(blocks[i]); loud++; }
	if (loud) {
		mean /= loud;
		for (i = 0; i < nBlocks; i++) if (blocks[i] > 1e-6) { double d = 10 * log10(blocks[i]) - mean; var += d * d; }
		var /= loud;
	}
	if (rmsDb < -45) {
		cat = 1; /* Silent */
	} else {
		L = clamp01((rmsDb + 45) / 39);
		B = clamp01(zcr * 8);
		D = clamp01(sqrt(var) / 20);
		score = 0.55 * L + 0.35 * B + 0.10 * D;
		cat = 2 + (int)(score * 12);
		if (cat > 13) cat = 13;
	}
	/* climax: first start of the loudest stretch of WINDOW_BLOCKS blocks */
	window = nBlocks < WINDOW_BLOCKS ? nBlocks : WINDOW_BLOCKS;
	for (i = 0; i < nBlocks; i++) {
		sum += blocks[i];
		if (i >= window) sum -= blocks[i - window];
		if (i >= window - 1 && sum > best * (1 + 1e-9)) { best = sum; bestStart = i - window + 1; }
	}
	/* back to where that stretch begins: preceding blocks at least half as loud, for up to one window */
	for (i = 0; i < window && bestStart > 0 && blocks[bestStart - 1] >= best / window / 2; i++) bestStart--;
	result1 = cat;
	result2 = bestStart * BLOCK_MS;
	return 1;
}

int getResult1(void) { return result1; }

int getResult2(void) { return result2; }
