// Stand-in for the BASS audio library's .NET wrapper, written for this program from the calls its
// audio engine makes. It decodes real files (see Decoders.cs) and runs DSP callbacks on real
// samples, but drives no sound device: "playing" is a background thread that takes the next block
// at the stream's position in real time, runs the stream's DSP callbacks on it, measures its levels
// and advances the position. No sound is produced.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Un4seen.Bass
{
    public delegate void DSPPROC(int handle, int channel, IntPtr buffer, int length, IntPtr user);
    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);

    [Flags]
    public enum BASSFlag { BASS_DEFAULT = 0, BASS_SAMPLE_FLOAT = 0x100, BASS_STREAM_PRESCAN = 0x20000, BASS_STREAM_DECODE = 0x200000 }
    public enum BASSInit { BASS_DEVICE_DEFAULT = 0 }
    public enum BASSMode { BASS_POS_BYTE = 0, BASS_POS_DECODE = 0x10000000 }
    public enum BASSError { BASS_OK, BASS_ERROR_FILEOPEN, BASS_ERROR_HANDLE, BASS_ERROR_FILEFORM, BASS_ERROR_POSITION, BASS_ERROR_DECODE, BASS_ERROR_ENDED }
    public enum BASSActive { BASS_ACTIVE_STOPPED, BASS_ACTIVE_PLAYING }
    public enum BASSAttribute { BASS_ATTRIB_VOL }
    [Flags]
    public enum BASSSync { BASS_SYNC_POS = 0, BASS_SYNC_MIXTIME = 0x40000000 }

    public static class BassNet
    {
        public static void Registration(string email, string key) { }
    }

    /// <summary>
    /// One stream: a decoder, a position in floats (interleaved samples), its DSPs and syncs.
    /// </summary>
    internal class Channel
    {
        const int BlockMilliseconds = 20;

        public readonly object Lock = new object();
        public readonly Decoder Decoder;
        public readonly bool DecodeOnly;
        public readonly string File;
        public long Position;
        long decoderPosition = -1;
        public float Volume = 1f;
        public float LeftLevel, RightLevel;
        public readonly List<Tuple<int, DSPPROC, IntPtr, int>> Dsps = new List<Tuple<int, DSPPROC, IntPtr, int>>();
        public readonly List<Tuple<long, SYNCPROC, IntPtr, int>> Syncs = new List<Tuple<long, SYNCPROC, IntPtr, int>>();
        Thread player;
        volatile bool playing;

        public Channel(Decoder decoder, string file, BASSFlag flags)
        {
            Decoder = decoder;
            File = file;
            DecodeOnly = (flags & BASSFlag.BASS_STREAM_DECODE) != 0;
        }

        public long Length => Decoder.Frames * Decoder.Channels;
        public bool Playing => playing;

        /// <summary>
        /// Decodes up to count floats at the position, runs the DSPs on them and advances; called
        /// with Lock held. Returns the floats taken, 0 at the end.
        /// </summary>
        public int Take(float[] buffer, int count, int handle)
        {
            count -= count % Decoder.Channels;
            if (decoderPosition != Position)
                Decoder.Seek(Position / Decoder.Channels);
            int read = Position >= Length ? 0 : Decoder.Read(buffer, 0, (int)Math.Min(count, Length - Position));
            Position += read;
            decoderPosition = Position;
            if (read > 0 && Dsps.Count > 0)
            {
                IntPtr memory = Marshal.AllocHGlobal(read * sizeof(float));
                try
                {
                    Marshal.Copy(buffer, 0, memory, read);
                    foreach (var dsp in Dsps.OrderByDescending(d => d.Item4).ToList())
                        dsp.Item2(dsp.Item1, handle, memory, read * sizeof(float), dsp.Item3);
                    Marshal.Copy(memory, buffer, 0, read);
                }
                finally
                {
                    Marshal.FreeHGlobal(memory);
                }
            }
            return read;
        }

        public void Play(int handle)
        {
            if (playing) return;
            playing = true;
            player = new Thread(() => playLoop(handle)) { IsBackground = true, Name = "Stand-in playback" };
            player.Start();
        }

        public void Stop()
        {
            playing = false;
            var thread = player;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
        }

        void playLoop(int handle)
        {
            int channels = Decoder.Channels;
            var block = new float[Decoder.SampleRate * BlockMilliseconds / 1000 * channels];
            var clock = Stopwatch.StartNew();
            long framesPlayed = 0;
            while (playing)
            {
                var fired = new List<Tuple<long, SYNCPROC, IntPtr, int>>();
                lock (Lock)
                {
                    long start = Position;
                    // A block ends at the next sync position, so a sync fires exactly there.
                    long end = Syncs.Select(s => s.Item1).Where(p => p > start).DefaultIfEmpty(long.MaxValue).Min();
                    int read = Take(block, (int)Math.Min(block.Length, end - start), handle);
                    if (read == 0)
                    {
                        playing = false;
                        break;
                    }
                    float left = 0, right = 0;
                    for (int i = 0; i < read; i += channels)
                    {
                        left = Math.Max(left, Math.Abs(block[i]));
                        right = Math.Max(right, Math.Abs(block[i + (channels > 1 ? 1 : 0)]));
                    }
                    LeftLevel = Math.Min(left, 1f);
                    RightLevel = Math.Min(right, 1f);
                    framesPlayed += read / channels;
                    fired.AddRange(Syncs.Where(s => s.Item1 > start && s.Item1 <= Position));
                }
                foreach (var sync in fired)
                    sync.Item2(sync.Item4, handle, 0, sync.Item3);
                long due = framesPlayed * 1000 / Decoder.SampleRate - clock.ElapsedMilliseconds;
                if (due > 0) Thread.Sleep((int)due);
            }
        }
    }

    public static class Bass
    {
        static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        static int nextHandle = 0x10000;
        static BASSError lastError;

        static Channel get(int handle)
        {
            lock (channels)
            {
                Channel channel;
                lastError = channels.TryGetValue(handle, out channel) ? BASSError.BASS_OK : BASSError.BASS_ERROR_HANDLE;
                return channel;
            }
        }

        internal static int Add(Decoder decoder, string file, BASSFlag flags)
        {
            lock (channels)
            {
                int handle = nextHandle++;
                channels[handle] = new Channel(decoder, file, flags);
                return handle;
            }
        }

        internal static Channel Get(int handle) => get(handle);

        /// <summary>
        /// Always succeeds and opens no device in this stub, whereas BASS_Init in BASS initializes
        /// an output device and fails with an error code when it cannot.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win) => true;

        public static bool BASS_Free() => true;

        /// <summary>
        /// The code is one static value shared by all threads here, so a call on another thread can
        /// overwrite it, whereas BASS keeps the last error code for each thread.
        /// </summary>
        public static BASSError BASS_ErrorGetCode() => lastError;

        /// <summary>
        /// The offset and length arguments are ignored here and the whole file is opened, unlike
        /// BASS, which reads only the given part of the file when length is not 0.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            try
            {
                var decoder = Decoder.Open(file);
                if (decoder != null) return Add(decoder, file, flags);
                lastError = BASSError.BASS_ERROR_FILEFORM;
            }
            catch (Exception)
            {
                lastError = BASSError.BASS_ERROR_FILEOPEN;
            }
            return 0;
        }

        public static bool BASS_StreamFree(int handle)
        {
            var channel = get(handle);
            if (channel == null) return false;
            channel.Stop();
            lock (channels) channels.Remove(handle);
            lock (channel.Lock) channel.Decoder.Dispose();
            return true;
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            var channel = get(handle);
            return channel == null ? -1 : channel.Length * sizeof(float);
        }

        public static long BASS_ChannelGetPosition(int handle) => BASS_ChannelGetPosition(handle, BASSMode.BASS_POS_BYTE);

        public static long BASS_ChannelGetPosition(int handle, BASSMode mode)
        {
            var channel = get(handle);
            if (channel == null) return -1;
            lock (channel.Lock) return channel.Position * sizeof(float);
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos)
        {
            var channel = get(handle);
            if (channel == null) return false;
            long samples = pos / sizeof(float);
            samples -= samples % channel.Decoder.Channels;
            if (samples < 0 || samples > channel.Length)
            {
                lastError = BASSError.BASS_ERROR_POSITION;
                return false;
            }
            lock (channel.Lock) channel.Position = samples;
            return true;
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            var channel = get(handle);
            return channel == null ? -1 : (double)pos / sizeof(float) / channel.Decoder.Channels / channel.Decoder.SampleRate;
        }

        public static int BASS_ChannelGetData(int handle, float[] buffer, int length)
        {
            var channel = get(handle);
            if (channel == null) return -1;
            lock (channel.Lock)
            {
                int read = channel.Take(buffer, Math.Min(length / sizeof(float), buffer.Length), handle);
                if (read > 0) return read * sizeof(float);
                lastError = BASSError.BASS_ERROR_ENDED;
                return -1;
            }
        }

        public static int BASS_ChannelSetDSP(int handle, DSPPROC proc, IntPtr user, int priority)
        {
            var channel = get(handle);
            if (channel == null) return 0;
            lock (channel.Lock)
            {
                int dsp = Interlocked.Increment(ref nextHandle);
                channel.Dsps.Add(Tuple.Create(dsp, proc, user, priority));
                return dsp;
            }
        }

        public static bool BASS_ChannelRemoveDSP(int handle, int dsp)
        {
            var channel = get(handle);
            if (channel == null) return false;
            lock (channel.Lock) return channel.Dsps.RemoveAll(d => d.Item1 == dsp) > 0;
        }

        /// <summary>
        /// Only position syncs: proc is called from the playing thread once playback reaches pos
        /// (bytes).
        /// </summary>
        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            var channel = get(handle);
            if (channel == null) return 0;
            lock (channel.Lock)
            {
                int sync = Interlocked.Increment(ref nextHandle);
                long position = param / sizeof(float);
                channel.Syncs.Add(Tuple.Create(position - position % channel.Decoder.Channels, proc, user, sync));
                return sync;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var channel = get(handle);
            if (channel == null) return false;
            if (channel.DecodeOnly)
            {
                lastError = BASSError.BASS_ERROR_DECODE;
                return false;
            }
            if (restart) BASS_ChannelSetPosition(handle, 0);
            channel.Play(handle);
            return true;
        }

        public static bool BASS_ChannelStop(int handle)
        {
            var channel = get(handle);
            if (channel == null) return false;
            channel.Stop();
            return true;
        }

        /// <summary>
        /// A decoding channel always reports stopped here, whereas BASS reports a decoding channel
        /// as playing until all its data has been decoded.
        /// </summary>
        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            var channel = get(handle);
            return channel != null && channel.Playing ? BASSActive.BASS_ACTIVE_PLAYING : BASSActive.BASS_ACTIVE_STOPPED;
        }

        /// <summary>
        /// The attribute argument is ignored and the value is only stored: the play loop never
        /// scales samples by it, while BASS applies the volume to what the channel plays.
        /// </summary>
        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attribute, float value)
        {
            var channel = get(handle);
            if (channel == null) return false;
            channel.Volume = Math.Max(0f, value);
            return true;
        }

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attribute, ref float value)
        {
            var channel = get(handle);
            if (channel == null) return false;
            value = channel.Volume;
            return true;
        }

        /// <summary>
        /// Peak levels of the block last played: low word left, high word right, 0..32768.
        /// </summary>
        public static int BASS_ChannelGetLevel(int handle)
        {
            var channel = get(handle);
            if (channel == null) return -1;
            if (!channel.Playing) return 0;
            return (int)(channel.LeftLevel * 32768) | ((int)(channel.RightLevel * 32768) << 16);
        }
    }
}
