/* Stand-in for MFWavSink.dll's SamplingRateChangeTo44100 (Music/File/RateChangeStream.cs): it
   resamples one block of 16-bit little-endian PCM to 44100 Hz by linear interpolation.
   type 0/1: 32000 Hz mono/stereo, 320 frames in, 441 out; type 2/3: 48000 Hz mono/stereo,
   320 frames in, 294 out. Returns 0, or 1 when the type or the buffer sizes don't fit. */

#define IN_FRAMES 320

static int sample(const unsigned char *p, int frame, int ch, int channels)
{
	const unsigned char *s = p + (frame * channels + ch) * 2;
	return (short)(s[0] | s[1] << 8);
}

int SamplingRateChangeTo44100(int type, unsigned char *pOut, int cbOut, const unsigned char *pIn, int cbIn)
{
	int channels = type % 2 + 1, outFrames = type < 2 ? 441 : 294, i, ch;
	if (type < 0 || type > 3 || cbIn != IN_FRAMES * channels * 2 || cbOut != outFrames * channels * 2)
		return 1;
	for (i = 0; i < outFrames; i++) {
		double x = (double)i * IN_FRAMES / outFrames, frac;
		int i0 = (int)x, i1 = i0 + 1 < IN_FRAMES ? i0 + 1 : IN_FRAMES - 1;
		frac = x - i0;
		for (ch = 0; ch < channels; ch++) {
			double v = sample(pIn, i0, ch, channels) * (1 - frac) + sample(pIn, i1, ch, channels) * frac;
			int s = (int)(v < 0 ? v - 0.5 : v + 0.5);
			unsigned char *o = pOut + (i * channels + ch) * 2;
			o[0] = s & 255;
			o[1] = (s >> 8) & 255;
		}
	}
	return 0;
}
