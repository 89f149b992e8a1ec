/*
 * Encodes float sample buffers to a FLAC file through native libFLAC calls. The constructor
 * creates and configures an encoder and opens the output file. Write converts each buffer to
 * integers at the configured depth and feeds it as interleaved frames. Dispose finishes and frees
 * the encoder. A zero context means the encoder is gone, and every write path then does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components {
	class FlacWriter : AudioStreamWriter, IDisposable {
		/// <summary>
		/// Native encoder handle; IntPtr.Zero once it has been freed.
		/// </summary>
		IntPtr context;
		/// <summary>
		/// Conversion buffers are reused while the buffer length stays the same and reallocated
		/// when it changes.
		/// </summary>
		int[] buffer = null;
		byte[] buffer8 = null;
		short[] buffer16 = null;

		#region flac
		[DllImport("LibFlac")]
		private static extern IntPtr FLAC__stream_encoder_new();

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_finish(IntPtr context);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_delete(IntPtr context);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_set_channels(IntPtr context, int value);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_set_bits_per_sample(IntPtr context, int value);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_set_sample_rate(IntPtr context, int value);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_set_compression_level(IntPtr context, int value);

		[DllImport("LibFlac", CharSet = CharSet.Ansi)]
		private static extern int FLAC__stream_encoder_init_file(IntPtr context, [MarshalAs(UnmanagedType.LPStr)] string file, IntPtr progressCallBack, IntPtr userData);

		[DllImport("LibFlac")]
		private static extern bool FLAC__stream_encoder_process_interleaved(IntPtr context, int[] buffer, int samples);
		#endregion


		public FlacWriter(String path, int channels, int sampleRate, int bitDepth) : base(path, channels, sampleRate, bitDepth) {
			context = FLAC__stream_encoder_new();
			FLAC__stream_encoder_set_channels(context, channels);
			FLAC__stream_encoder_set_bits_per_sample(context, bitDepth);
			FLAC__stream_encoder_set_sample_rate(context, sampleRate);
			FLAC__stream_encoder_set_compression_level(context, 5);
			// A file that can't be created fails like a WAV file that can't be: with an IOException.
			if (FLAC__stream_encoder_init_file(context, path, IntPtr.Zero, IntPtr.Zero) != 0) {
				FLAC__stream_encoder_delete(context);
				context = IntPtr.Zero;
				throw new System.IO.IOException(String.Format("Can't create \"{0}\".", path));
			}
		}

		void write(byte[] data, int length) {
			if (context == IntPtr.Zero) return;

			if (buffer == null || buffer.Length != length) buffer = new int[length];
			for (int i = 0; i < buffer.Length; ++i) {
				// Unsigned 8-bit values are shifted to signed around zero: 0 becomes -128 and 255
				// becomes 127.
				buffer[i] = (int)data[i] - 128;
			}
			// libFLAC counts samples per channel, so 4096 interleaved stereo values are passed as
			// 2048.
			FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
		}

		void write(short[] data, int length) {
			if (context == IntPtr.Zero) return;

			if (buffer == null || buffer.Length != length) buffer = new int[length];
			Array.Copy(data, buffer, length);
			FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
		}

		public override void Write(float[] data, int length) {
			if (context == IntPtr.Zero) return;

			if (bitDepth <= 8) {
				if (buffer8 == null || buffer8.Length != length) buffer8 = new byte[length];
				for (int i = 0; i < length; ++i) {
					// Maps -1..1 onto 0..255: -1 gives 0, 1 gives 255, and silence gives 127
					// because 127.5 truncates.
					buffer8[i] = (byte)((data[i] + 1f) / 2f * 255f);
				}
				write(buffer8, length);
			}
			else if (bitDepth > 16) {
				// Deeper samples go to the encoder at their own depth: -1..1 scales to its full range.
				if (buffer == null || buffer.Length != length) buffer = new int[length];
				// For 24 bits this is (1 << 23) - 1 = 8388607, so 1.0 becomes the largest positive
				// 24-bit value.
				double scale = (1L << (bitDepth - 1)) - 1;
				for (int i = 0; i < length; ++i) buffer[i] = (int)(data[i] * scale);
				FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
			}
			else {
				if (buffer16 == null || buffer16.Length != length) buffer16 = new short[length];
				for (int i = 0; i < length; ++i) {
					buffer16[i] = (short)(data[i] * 32767f);
				}
				write(buffer16, length);
			}
		}

		public override void Dispose() {
			if (context == IntPtr.Zero) return;
			// Finish flushes remaining data and closes the file before the encoder is deleted;
			// zeroing the handle makes a second Dispose and any later Write do nothing.
			FLAC__stream_encoder_finish(context);
			FLAC__stream_encoder_delete(context);
			context = IntPtr.Zero;
		}
	}
}
