/*
 * Attaches a BASS_FX mix effect to the audio source each time a file loads and removes it on
 * unload. The mix is switched on by itself for sources with more than two channels, folding the
 * inputs into the first one or two outputs, and OutputChannels then reports 1.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    internal class Mixer
    {
        private AudioSource audioSource;
        /// <summary>
        /// Handle of the attached mix effect; 0 means none is attached, which the unload handler
        /// checks.
        /// </summary>
        private Int32 fx;
        private Boolean enabled;

        public Int32 OutputChannels
        {
            get
            {
                if (enabled) return 1; else return audioSource.Info.Channels;
            }
        }

        public Boolean Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (audioSource == null) return;

                enabled = value;

                if (value)
                {
                    BASS_BFX_MIX mix = new BASS_BFX_MIX(audioSource.Info.Channels);
                    for (Int32 i = 0; i < mix.lChannel.Length; i++)
                        mix.lChannel[i] = 0;

                    // -1 sets every bit of the channel mask, so the first one or two outputs take
                    // all input channels while the zeroed outputs take none.
                    mix.lChannel[0] = (BASSFXChan)(-1);
                    if (mix.lChannel.Length > 1)
                        mix.lChannel[1] = (BASSFXChan)(-1);

                    Bass.BASS_FXSetParameters(fx, mix);
                }
                else
                    Bass.BASS_FXSetParameters(fx, new BASS_BFX_MIX(audioSource.Info.Channels));
            }
        }

        public Mixer(AudioSource audioSource)
        {
            this.audioSource = audioSource;

            audioSource.LoadFile += new EventHandler(delegate(Object sender, EventArgs e)
            {
                fx = Bass.BASS_ChannelSetFX(audioSource, BASSFXType.BASS_FX_BFX_MIX, 7);
                Enabled = audioSource.Info.Channels > 2;
            });

            audioSource.UnloadFile += new EventHandler(delegate(Object sender, EventArgs e)
            {
                if (fx == 0) return;

                Bass.BASS_ChannelRemoveFX(audioSource, fx);
                fx = 0;
            });
        }

    }
}
