/*
 * Shared constant: the per-channel FFT window length in sample frames.
 */
namespace Minolio.SoundProcessor.Common {
	static class Constants {
		public const int FftWinSize = 2048;

	}
}
