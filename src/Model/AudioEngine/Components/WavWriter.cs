/*
 * Writes float sample buffers to a WAV file through the Bass WaveWriter, converting to 8-bit
 * unsigned or 16-bit signed integers by depth, or passing floats through above 16 bits.
 */
using Un4seen.Bass.Misc;
using System;
using Minolio.SoundProcessor.Model.AudioEngine.Primitives;


namespace Minolio.SoundProcessor.Model.AudioEngine.Components {
	class WavWriter : AudioStreamWriter, IDisposable {
		private WaveWriter waveWriter;
		byte[] buffer8 = null;
		short[] buffer16 = null;
		bool disposed;


		public WavWriter(String path, int channels, int sampleRate, int bitDepth) : base(path, channels, sampleRate, bitDepth) {
			waveWriter = new WaveWriter(path, channels, sampleRate, bitDepth, true);
		}

		void write(byte[] data, int length) {
			waveWriter.Write(data, length);
		}

		void write(short[] data, int length) {
			// The length handed to WaveWriter is in bytes, so sample counts are multiplied by the
			// element size.
			waveWriter.Write(data, length * sizeof(short));
		}

		void write(float[] data, int length) {
			waveWriter.Write(data, length * sizeof(float));
		}

		public override void Write(float[] data, int length) {
			if (bitDepth <= 8) {
				if (buffer8 == null || buffer8.Length != length) buffer8 = new byte[length];
				for (int i = 0; i < length; ++i) {
					// -1..1 maps onto 0..255, with silence at 127.
					buffer8[i] = (byte)((data[i] + 1f) / 2f * 255f);
				}
				write(buffer8, length);
			}
			else if (bitDepth > 8 && bitDepth <= 16) {
				if (buffer16 == null || buffer16.Length != length) buffer16 = new short[length];
				for (int i = 0; i < length; ++i) {
					buffer16[i] = (short)(data[i] * 32767f);
				}
				write(buffer16, length);
			}
			else if (bitDepth > 16) {
				write(data, length);
			}
		}

		public override void Dispose() {
			// The flag lets Dispose run more than once with a single Close.
			if (!disposed) {
				waveWriter.Close();
				disposed = true;
			}
		}
	}
}
