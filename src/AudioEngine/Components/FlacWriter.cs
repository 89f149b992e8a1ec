/*
 * Converts blocks of interleaved 8-bit unsigned, 16-bit or floating-point samples to signed
 * integers and hands them to a libFLAC stream encoder that writes a FLAC file. The constructor
 * configures and opens the encoder. Each Write overload fills one reusable int buffer and passes
 * it on with its frame count. Close, or Dispose, finishes and frees the encoder. Once the handle
 * is zero, after a failed open or a close, every Write returns false and Close does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    /// <summary>
    /// Encodes interleaved integer samples to a FLAC file through libFLAC; the encoder handle is
    /// kept as a pointer, zero meaning closed.
    /// </summary>
    class FlacWriter : IDisposable
    {
        #region Imports

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_new")]
        private static extern IntPtr FLAC__stream_encoder_new();

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_finish")]
        private static extern bool FLAC__stream_encoder_finish(IntPtr context);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_delete")]
        private static extern bool FLAC__stream_encoder_delete(IntPtr context);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_set_channels")]
        private static extern bool FLAC__stream_encoder_set_channels(IntPtr context, int value);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_set_bits_per_sample")]
        private static extern bool FLAC__stream_encoder_set_bits_per_sample(IntPtr context, int value);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_set_sample_rate")]
        private static extern bool FLAC__stream_encoder_set_sample_rate(IntPtr context, int value);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_set_compression_level")]
        private static extern bool FLAC__stream_encoder_set_compression_level(IntPtr context, int value);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_init_file", CharSet = CharSet.Ansi)]
        private static extern int FLAC__stream_encoder_init_file(IntPtr context, string file, IntPtr progressCallBack, IntPtr userData);

        [DllImport("LibFlac", EntryPoint = "FLAC__stream_encoder_process_interleaved")]
        private static extern bool FLAC__stream_encoder_process_interleaved(IntPtr context, int[] buffer, int samples);

        #endregion

        private IntPtr context;
        private int bitDepth;
        /// <summary>
        /// Used to turn each write's count of interleaved values into the per-channel frame count
        /// that libFLAC expects.
        /// </summary>
        private int channels;
        private int sampleRate;
        /// <summary>
        /// Conversion buffer shared by the Write overloads; it is reallocated only when a call's
        /// length differs from the previous one.
        /// </summary>
        private int[] buffer;

        /// <summary>
        /// Settings must be applied before init_file, since libFLAC accepts them only before
        /// initialisation; their results are not checked. A failed init_file leaves the writer
        /// closed.
        /// </summary>
        public FlacWriter(string path, int channels, int sampleRate, int bitDepth)
        {
            this.bitDepth = bitDepth;
            this.channels = channels;
            this.sampleRate = sampleRate;

            context = FLAC__stream_encoder_new();
            FLAC__stream_encoder_set_channels(context, channels);
            FLAC__stream_encoder_set_bits_per_sample(context, bitDepth);
            FLAC__stream_encoder_set_sample_rate(context, sampleRate);
            // Level 5 on libFLAC's 0 to 8 scale.
            FLAC__stream_encoder_set_compression_level(context, 5);
            // init_file returns 0 on success, and any other status is treated as failure.
            if (FLAC__stream_encoder_init_file(context, path, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                FLAC__stream_encoder_delete(context);
                context = IntPtr.Zero;
            }
        }

        public void Close()
        {
            if (context == IntPtr.Zero) return;
            // finish flushes buffered samples and completes the file before delete releases the
            // encoder, so the file is complete only after Close or Dispose has run.
            FLAC__stream_encoder_finish(context);
            FLAC__stream_encoder_delete(context);
            // Zeroing the handle makes a second Close, and any later Write, a no-op.
            context = IntPtr.Zero;
        }

        public bool Write(byte[] data, int length)
        {
            if (context == IntPtr.Zero) return false;

            if (buffer == null || buffer.Length != length)
            {
                buffer = new int[length];
            }

            for (int i = 0; i < buffer.Length; i++)
            {
                // Shifts unsigned 8-bit samples to signed: 0 becomes -128, 128 becomes 0 and 255
                // becomes 127.
                buffer[i] = (data[i] - 128);
            }

            // libFLAC counts samples per channel, so 4096 interleaved stereo values are 2048
            // frames; a remainder left by the division is not passed to the encoder.
            return FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
        }

        public bool Write(short[] data, int length)
        {
            if (context == IntPtr.Zero) return false;

            if (buffer == null || buffer.Length != length)
            {
                buffer = new int[length];
            }

            // Array.Copy widens each short to int, so 16-bit values pass through unchanged.
            Array.Copy(data, buffer, length);

            return FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
        }

        public bool Write(float[] data, int length)
        {
            if (context == IntPtr.Zero) return false;

            if (buffer == null || buffer.Length != length)
            {
                buffer = new int[length];
            }

            for (int i = 0; i < buffer.Length; i++)
            {
                // Scales by 32767 and truncates toward zero: 1.0 gives 32767, 0.5 gives 16383 and
                // -1.0 gives -32767.
                buffer[i] = (int)(data[i] * 32767f);
            }

            return FLAC__stream_encoder_process_interleaved(context, buffer, length / channels);
        }

        public void Dispose()
        {
            Close();
        }
    }
}
