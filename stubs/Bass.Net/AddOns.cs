// Part of the stand-in for the BASS audio library (see Bass.cs): its effects, FLAC and tags
// add-ons and its WAV writer.
using System;
using NAudio.Wave;

namespace Un4seen.Bass.AddOn.Fx
{
    /// <summary>The effects add-on: nothing to load, the stand-in has no effects.</summary>
    public static class BassFx
    {
        public static bool LoadMe() => true;
        public static bool FreeMe() => true;
    }
}

namespace Un4seen.Bass.AddOn.Flac
{
    public static class BassFlac
    {
        public static bool LoadMe() => true;
        public static bool FreeMe() => true;

        /// <summary>
        /// Offset and length are ignored here and the whole file is opened, unlike BASS, which
        /// streams only that part of the file. A failure here also sets no error code for
        /// BASS_ErrorGetCode.
        /// </summary>
        public static int BASS_FLAC_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            try
            {
                return Bass.Add(new FlacDecoder(file), file, flags);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}

namespace Un4seen.Bass.AddOn.Tags
{
    public class BASS_CHANNELINFO
    {
        public string filename = "";
        public int freq;
        public int chans;
        public int origres;
    }

    public class TAG_INFO
    {
        public BASS_CHANNELINFO channelinfo = new BASS_CHANNELINFO();
        public double duration;
        public string title = "", artist = "", genre = "", year = "", comment = "";
    }

    public static class BassTags
    {
        public static bool BASS_TAG_GetFromFile(int stream, TAG_INFO tags)
        {
            var channel = Bass.Get(stream);
            if (channel == null || tags == null) return false;
            var decoder = channel.Decoder;
            tags.channelinfo.filename = channel.File;
            tags.channelinfo.freq = decoder.SampleRate;
            tags.channelinfo.chans = decoder.Channels;
            tags.channelinfo.origres = decoder.OriginalBits;
            tags.duration = (double)decoder.Frames / decoder.SampleRate;
            tags.title = decoder.Title;
            tags.artist = decoder.Artist;
            tags.genre = decoder.Genre;
            tags.year = decoder.Year;
            tags.comment = decoder.Comment;
            return true;
        }
    }
}

namespace Un4seen.Bass.Misc
{
    /// <summary>
    /// Writes a WAV file: 8-bit unsigned, 16-bit and 24-bit PCM, or 32-bit IEEE float.
    /// </summary>
    public class WaveWriter
    {
        readonly WaveFileWriter writer;

        public WaveWriter(string file, int chans, int rate, int bitsPerSample, bool rewrite)
        {
            var format = bitsPerSample == 32 ? WaveFormat.CreateIeeeFloatWaveFormat(rate, chans) : new WaveFormat(rate, bitsPerSample, chans);
            writer = new WaveFileWriter(file, format);
        }

        public bool Write(byte[] buffer, int length)
        {
            writer.Write(buffer, 0, length);
            return true;
        }

        public bool Write(short[] buffer, int length)
        {
            writer.WriteSamples(buffer, 0, length / sizeof(short));
            return true;
        }

        /// <summary>Floats are converted to the file's bits per sample.</summary>
        public bool Write(float[] buffer, int length)
        {
            writer.WriteSamples(buffer, 0, length / sizeof(float));
            return true;
        }

        public void Close() => writer.Dispose();
    }
}
