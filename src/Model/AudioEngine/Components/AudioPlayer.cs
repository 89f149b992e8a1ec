using System;
using Un4seen.Bass;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Plays the active region of the output stream: playback starts at the region's start and
    /// stops at its end.
    /// </summary>
    internal class AudioPlayer : AudioComponent
    {
        // Kept in a field so the delegate is not collected while BASS holds the callback.
        readonly SYNCPROC regionEndSync;

        public AudioPlayer(AudioInfo info, AudioOutputStream audioOutputStream)
            : base(info, audioOutputStream)
        {
            regionEndSync = (handle, channel, data, user) => Stop();
            Bass.BASS_ChannelSetSync(audioStream, BASSSync.BASS_SYNC_POS | BASSSync.BASS_SYNC_MIXTIME, 4 * regionEnd, regionEndSync, IntPtr.Zero);
            audioStream.Position = info.ActiveRegionIndex;
        }

        long regionEnd => info.ActiveRegionIndex + info.ActiveRegionLength;

        public bool ActivePlaying => Bass.BASS_ChannelIsActive(audioStream) == BASSActive.BASS_ACTIVE_PLAYING;

        /// <summary>
        /// Position in seconds from the file's start.
        /// </summary>
        public double Seconds
        {
            get
            {
                double result = Bass.BASS_ChannelBytes2Seconds(audioStream, Bass.BASS_ChannelGetPosition(audioStream));
                return result > 0 ? result : 0;
            }
        }

        /// <summary>
        /// 0..1.
        /// </summary>
        public float Volume
        {
            get
            {
                float result = 1f;
                Bass.BASS_ChannelGetAttribute(audioStream, BASSAttribute.BASS_ATTRIB_VOL, ref result);
                return result;
            }
            set
            {
                Bass.BASS_ChannelSetAttribute(audioStream, BASSAttribute.BASS_ATTRIB_VOL, value);
            }
        }

        /// <summary>
        /// Levels 0..1 of what is playing.
        /// </summary>
        public float LeftLevel => level % 65536 / 32768f;

        public float RightLevel => level / 65536 / 32768f;

        /// <summary>
        /// Left in the low word, right in the high word, each 0..32768; 0 on error.
        /// </summary>
        long level
        {
            get
            {
                int packed = Bass.BASS_ChannelGetLevel(audioStream);
                return packed == -1 ? 0 : (uint)packed;
            }
        }

        /// <summary>
        /// Starts at the region's start when the position lies outside the region, or when already
        /// playing.
        /// </summary>
        public void Play()
        {
            long position = audioStream.Position;
            if (ActivePlaying || position < info.ActiveRegionIndex || position >= regionEnd)
                audioStream.Position = info.ActiveRegionIndex;
            Bass.BASS_ChannelPlay(audioStream, false);
        }

        /// <summary>
        /// Pauses while playing, resumes otherwise.
        /// </summary>
        public void Pause()
        {
            if (ActivePlaying)
                Bass.BASS_ChannelStop(audioStream);
            else
                Play();
        }

        public void Stop()
        {
            Bass.BASS_ChannelStop(audioStream);
            audioStream.Position = info.ActiveRegionIndex;
        }
    }
}
