/*
 * Reduces noise in interleaved float buffers using overlapping windows with a half-window hop.
 * NoiseReduction cleans each full window using the current intensity and noise profile. Each
 * half-window of output is the current window's first half added to the previous window's second
 * half.
 */
using System;
using Minolio.SoundProcessor.Common;
using Minolio.SoundProcessor.Model.AudioEngine.Primitives;


namespace Minolio.SoundProcessor.Model.AudioEngine.Components {
	class NR : AudioProcessor {
		public readonly int WinSize;
		public NoiseProfile NoiseProfile;
		private NoiseReduction noiseReduction;
		private float[] window;
		private float[] prevWindow;
		public float Intensity;


		public NR(AudioInfo info, AudioStream audioStream)
			: base(info, audioStream) {

			NoiseProfile = new NoiseProfile(info.Channels);
			noiseReduction = new NoiseReduction(info.Channels);
			WinSize = noiseReduction.WinSize * info.Channels;

			window = new float[WinSize];
			prevWindow = new float[WinSize];

			Intensity = 0f;
		}

		public override void ProcessData(float[] data, int dataLength, long streamPosition) {
			if (!Enable) return;

			// Overlap state is reset on each call, so each buffer is processed on its own.
			for (int i = 0; i < prevWindow.Length; ++i) prevWindow[i] = 0f;

			for (int i = 0; i < dataLength; ) {
				// A tail shorter than a window gets only the last processed window's second half,
				// then zeros.
				if (dataLength - i < window.Length) {
					for (int j = i; j < dataLength; ++j) {
						if (j - i < window.Length / 2) {
							data[j] = prevWindow[j - i + window.Length / 2];
						}
						else {
							data[j] = 0;
						}
					}
					break; // просто выходим из цикла                              
				}
				else {
					Array.Copy(data, i, window, 0, window.Length);

					noiseReduction.RemoveNoise(window, Intensity, NoiseProfile.NoiseProfileData, info.OutputChannels);

					for (int j = 0; j < window.Length / 2; ++j) {
						data[i + j] = prevWindow[window.Length / 2 + j] + window[j];
					}

					Array.Copy(window, prevWindow, window.Length);
				}
				i += window.Length / 2;
			}
		}
	}
}
