/*
 * Reads tag and channel data for a stream once, at construction, and rejects streams it can't
 * handle. Channel count must be 1, 2, 4, 6 or 8 and bit depth 8, 16, 24 or 32; then the length is
 * measured in 4-byte values and the stream must be able to seek to its last frame. Any failure in
 * these steps, including the checks, comes out as a FormatException with the cause as inner
 * exception. Each instance gets an ID from a static counter, and most properties read straight
 * from the tag data.
 */
using Minolio.SoundProcessor.Model.AudioEngine;
using Minolio.SoundProcessor.Common;
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Tags;
using Un4seen.Bass.AddOn.Flac;
using System.IO;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class AudioInfo
    {
        /// <summary>
        /// Shared by every instance, so IDs run A1, A2, A3 in construction order.
        /// </summary>
        static int counter = 1;

        public readonly string ID;
        readonly TAG_INFO tags;

        /// <summary>
        /// Starts equal to Channels but, unlike the other values, can be changed after
        /// construction.
        /// </summary>
        public int OutputChannels;
        public readonly long Length;
        public readonly DateTime? InitialDate;
        public readonly long ActiveRegionIndex;
        public readonly long ActiveRegionLength;

        public AudioInfo(AudioStream audioStream)
        {
            ID = "A" + counter.ToString();
            counter++;

            try
            {
                // Tags
                tags = new TAG_INFO();
                BassTags.BASS_TAG_GetFromFile(audioStream, tags);
                // The date comes from the file name without its extension, not from the tag
                // fields.
                InitialDate = Utils.ParseFileName(Path.GetFileNameWithoutExtension(tags.channelinfo.filename));

                // Check
                if (Channels != 1 && Channels != 2 && Channels != 4 && Channels != 6 && Channels != 8)
                    throw new Exception(string.Format("{0} is unexpected number of channels", Channels));
                if (BitDepth != 8 && BitDepth != 16 && BitDepth != 24 && BitDepth != 32)
                    throw new Exception(string.Format("{0} is unexpected bit depth value", BitDepth));

                // Byte length over 4, counted over all channels: one second of stereo at 44100 Hz
                // is 352800 bytes, so Length = 88200.
                Length = Bass.BASS_ChannelGetLength(audioStream) / 4;

                // Seeks to the first value of the last frame (88198 in the stereo example) and
                // reads the position back; a mismatch means the length can't be trusted. The old
                // position is restored afterwards.
                long oldPos = audioStream.Position;
                audioStream.Position = Length - Channels;
                if (audioStream.Position != Length - Channels)
                    throw new Exception(string.Format("{0} is unexpected length(in samples) of file", Length));
                audioStream.Position = oldPos;

                ActiveRegionIndex = 0;
                ActiveRegionLength = Length;

                OutputChannels = Channels;
            }
            catch (Exception ex)
            {
                throw new FormatException("The file format is not supported", ex);
            }
        }

        /// <summary>
        /// The base constructor runs all checks first; an activeRegionLength of 0 means the region
        /// runs to Length.
        /// </summary>
        public AudioInfo(AudioStream audioStream, long activeRegionIndex, long activeRegionLength)
            : this(audioStream)
        {
            ActiveRegionIndex = activeRegionIndex;
            ActiveRegionLength = activeRegionLength != 0 ? activeRegionLength : Length;
        }

        public string Format { get { return Path.GetExtension(tags.channelinfo.filename).Replace(".", "").ToLower(); } }
        public string FileName { get { return tags.channelinfo.filename; } }
        public int SampleRate { get { return tags.channelinfo.freq; } }
        public int BitDepth
        {
            get
            {
                // With no original resolution reported, mp3 gets 16 and any other format 0, which
                // the constructor's bit depth check then rejects.
                if (tags.channelinfo.origres == 0) // if file type is not supported
                    if (Format == "mp3")
                        return 16; // mp3 contain 16 bit samples only
                    else
                        return 0;
                else
                    return tags.channelinfo.origres;
            }
        }
        public int Channels { get { return tags.channelinfo.chans; } }
        public double Duration { get { return tags.duration; } }
        public string Title { get { return tags.title; } }
        public string Artist { get { return tags.artist; } }
        public string Genre { get { return tags.genre; } }
        public string Year { get { return tags.year; } }
        public string Comment { get { return tags.comment; } }
    }
}
