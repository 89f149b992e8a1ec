/*
 * Adds a BASS compressor effect with priority 1, set at first to no channels so it has no effect.
 * Setting Threshold below zero applies it to all channels; zero or above sets it back to none. The
 * effect is removed when the stream disposes.
 */
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass;
using Minolio.SoundProcessor.Model.AudioEngine;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class Compressor : AudioComponent
    {
        AudioInfo audioInfo;
        int fx;
        BASS_BFX_COMPRESSOR2 parameters;

        public Compressor(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
            fx = Bass.BASS_ChannelSetFX(audioStream, BASSFXType.BASS_FX_BFX_COMPRESSOR2, 1);

            // Threshold starts at 0, matching the inactive channel setting.
            parameters = new BASS_BFX_COMPRESSOR2(0, 0, 3, 10, 200, BASSFXChan.BASS_BFX_CHANNONE);
            Bass.BASS_FXSetParameters(fx, parameters);

            audioStream.Disposing += (sender, e) =>
            {
                if (fx != 0)
                {
                    Bass.BASS_ChannelRemoveFX(audioStream, fx);
                    fx = 0;
                }
            };
        }

        public float Threshold
        {
            get { return parameters.fThreshold; }
            set
            {
                if (DisableControlling)
                    return;
                if (value >= 0)
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE;
                else
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANALL;
                parameters.fThreshold = value;
                // The threshold is stored even while the effect is off, so the getter reports the
                // last value set.
                Bass.BASS_FXSetParameters(fx, parameters);
            }
        }
    }
}
