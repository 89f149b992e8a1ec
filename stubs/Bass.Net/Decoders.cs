// Part of the stand-in for the BASS audio library (see Bass.cs): the file decoders behind its
// streams. WAV and AIFF go to NAudio, MP3 to NLayer, FLAC to Debian's libFLAC stream decoder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;
using NLayer;

namespace Un4seen.Bass
{
    /// <summary>
    /// Reads a file on demand as interleaved float samples; positions are in frames.
    /// </summary>
    internal abstract class Decoder : IDisposable
    {
        public int Channels;
        public int SampleRate;
        /// <summary>The source's bits per sample, 0 where it has none.</summary>
        public int OriginalBits;
        public long Frames;
        public string Title = "", Artist = "", Genre = "", Year = "", Comment = "";

        public abstract void Seek(long frame);

        /// <summary>Reads up to count floats (whole frames); returns how many were read.</summary>
        public int Read(float[] buffer, int offset, int count)
        {
            int total = 0, read;
            while (total < count && (read = ReadSome(buffer, offset + total, count - total)) > 0)
                total += read;
            return total;
        }

        /// <summary>Reads at least one float unless the file has ended.</summary>
        protected abstract int ReadSome(float[] buffer, int offset, int count);

        public abstract void Dispose();

        /// <summary>Returns a decoder for a WAV, AIFF or MP3 file, or null for any other content.</summary>
        public static Decoder Open(string path)
        {
            var head = new byte[4];
            using (var file = File.OpenRead(path))
                file.Read(head, 0, 4);
            var magic = System.Text.Encoding.ASCII.GetString(head);
            if (magic == "RIFF" || magic == "RF64")
                return new WaveStreamDecoder(new WaveFileReader(path));
            if (magic == "FORM")
                return new WaveStreamDecoder(new AiffFileReader(path));
            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (magic.StartsWith("ID3") || extension == ".mp3" || extension == ".mp2" || extension == ".mp1")
                return new MpegDecoder(path);
            // Any other content gives null here, OGG Vorbis included, while BASS itself decodes
            // OGG files without an add-on.
            return null;
        }
    }

    internal class WaveStreamDecoder : Decoder
    {
        readonly WaveStream reader;
        readonly ISampleProvider samples;

        public WaveStreamDecoder(WaveStream reader)
        {
            this.reader = reader;
            var format = reader.WaveFormat;
            // An extensible header is read as its sub-format, whose GUID starts at byte 6 of the
            // extra data with the plain format tag (PCM or IEEE float).
            if (format.Encoding == WaveFormatEncoding.Extensible)
                format = WaveFormat.CreateCustomFormat((WaveFormatEncoding)BitConverter.ToUInt16(((WaveFormatExtraData)format).ExtraData, 6),
                    format.SampleRate, format.Channels, format.AverageBytesPerSecond, format.BlockAlign, format.BitsPerSample);
            samples = (format == reader.WaveFormat ? reader : new RawSourceWaveStream(reader, format)).ToSampleProvider();
            Channels = reader.WaveFormat.Channels;
            SampleRate = reader.WaveFormat.SampleRate;
            OriginalBits = reader.WaveFormat.BitsPerSample;
            Frames = reader.Length / reader.WaveFormat.BlockAlign;
        }

        public override void Seek(long frame) => reader.Position = frame * reader.WaveFormat.BlockAlign;

        protected override int ReadSome(float[] buffer, int offset, int count) => samples.Read(buffer, offset, count);

        public override void Dispose() => reader.Dispose();
    }

    internal class MpegDecoder : Decoder
    {
        readonly MpegFile file;

        public MpegDecoder(string path)
        {
            file = new MpegFile(path);
            Channels = file.Channels;
            SampleRate = file.SampleRate;
            Frames = file.Length / sizeof(float) / Channels;
            if (Frames <= 0 || SampleRate <= 0)
            {
                file.Dispose();
                throw new InvalidDataException("No MPEG audio frames");
            }
            ReadId3v1(path);
        }

        void ReadId3v1(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                if (stream.Length < 128) return;
                var tag = new byte[128];
                stream.Seek(-128, SeekOrigin.End);
                stream.Read(tag, 0, 128);
                if (tag[0] != 'T' || tag[1] != 'A' || tag[2] != 'G') return;
                Func<int, int, string> text = (start, length) => System.Text.Encoding.GetEncoding(28591).GetString(tag, start, length).TrimEnd('\0', ' ');
                Title = text(3, 30);
                Artist = text(33, 30);
                Year = text(93, 4);
                Comment = text(97, 30);
            }
        }

        public override void Seek(long frame) => file.Position = frame * Channels * sizeof(float);

        protected override int ReadSome(float[] buffer, int offset, int count) => file.ReadSamples(buffer, offset, count);

        public override void Dispose() => file.Dispose();
    }

    /// <summary>
    /// FLAC through libFLAC's stream decoder: each decoded block lands in a queue that Read drains.
    /// </summary>
    internal class FlacDecoder : Decoder
    {
        const string LibFlac = "libFLAC.so.12";
        const int EndOfStream = 4;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int WriteCallback(IntPtr decoder, IntPtr frame, IntPtr buffer, IntPtr client);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void MetadataCallback(IntPtr decoder, IntPtr metadata, IntPtr client);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void ErrorCallback(IntPtr decoder, int status, IntPtr client);

        [DllImport(LibFlac)] static extern IntPtr FLAC__stream_decoder_new();
        [DllImport(LibFlac)] static extern int FLAC__stream_decoder_init_file(IntPtr decoder, string file, WriteCallback write, MetadataCallback metadata, ErrorCallback error, IntPtr client);
        [DllImport(LibFlac)] static extern bool FLAC__stream_decoder_process_until_end_of_metadata(IntPtr decoder);
        [DllImport(LibFlac)] static extern bool FLAC__stream_decoder_process_single(IntPtr decoder);
        [DllImport(LibFlac)] static extern bool FLAC__stream_decoder_seek_absolute(IntPtr decoder, ulong sample);
        [DllImport(LibFlac)] static extern bool FLAC__stream_decoder_flush(IntPtr decoder);
        [DllImport(LibFlac)] static extern int FLAC__stream_decoder_get_state(IntPtr decoder);
        [DllImport(LibFlac)] static extern bool FLAC__stream_decoder_finish(IntPtr decoder);
        [DllImport(LibFlac)] static extern void FLAC__stream_decoder_delete(IntPtr decoder);

        IntPtr decoder;
        // Kept in fields so the delegates live as long as the native decoder.
        readonly WriteCallback write;
        readonly MetadataCallback metadata;
        readonly ErrorCallback error;
        readonly Queue<float> pending = new Queue<float>();
        bool ended;

        public FlacDecoder(string path)
        {
            write = onWrite;
            metadata = onMetadata;
            error = (d, status, c) => { };
            decoder = FLAC__stream_decoder_new();
            if (FLAC__stream_decoder_init_file(decoder, path, write, metadata, error, IntPtr.Zero) != 0
                || !FLAC__stream_decoder_process_until_end_of_metadata(decoder) || Channels == 0 || Frames == 0)
            {
                Dispose();
                throw new InvalidDataException("Not a FLAC file");
            }
        }

        void onMetadata(IntPtr d, IntPtr block, IntPtr client)
        {
            // FLAC__StreamMetadata: type, is_last, length, then the STREAMINFO fields.
            if (Marshal.ReadInt32(block, 0) != 0) return;
            SampleRate = Marshal.ReadInt32(block, 32);
            Channels = Marshal.ReadInt32(block, 36);
            OriginalBits = Marshal.ReadInt32(block, 40);
            Frames = Marshal.ReadInt64(block, 48);
        }

        int onWrite(IntPtr d, IntPtr frame, IntPtr buffer, IntPtr client)
        {
            // FLAC__FrameHeader: blocksize, sample_rate, channels, channel_assignment, bits_per_sample.
            int blockSize = Marshal.ReadInt32(frame, 0);
            int channels = Marshal.ReadInt32(frame, 8);
            float scale = 1f / (1L << (Marshal.ReadInt32(frame, 16) - 1));
            var planes = new int[channels][];
            for (int c = 0; c < channels; c++)
            {
                planes[c] = new int[blockSize];
                Marshal.Copy(Marshal.ReadIntPtr(buffer, c * IntPtr.Size), planes[c], 0, blockSize);
            }
            for (int i = 0; i < blockSize; i++)
                for (int c = 0; c < channels; c++)
                    pending.Enqueue(planes[c][i] * scale);
            return 0;
        }

        public override void Seek(long frame)
        {
            pending.Clear();
            ended = frame >= Frames;
            if (ended) return;
            if (!FLAC__stream_decoder_seek_absolute(decoder, (ulong)frame))
            {
                FLAC__stream_decoder_flush(decoder);
                ended = true;
            }
        }

        protected override int ReadSome(float[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                if (pending.Count == 0)
                {
                    if (ended || FLAC__stream_decoder_get_state(decoder) == EndOfStream || !FLAC__stream_decoder_process_single(decoder))
                        break;
                    continue;
                }
                buffer[offset + total++] = pending.Dequeue();
            }
            return total;
        }

        public override void Dispose()
        {
            if (decoder == IntPtr.Zero) return;
            FLAC__stream_decoder_finish(decoder);
            FLAC__stream_decoder_delete(decoder);
            decoder = IntPtr.Zero;
        }
    }
}
