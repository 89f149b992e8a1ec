/*
 * Keeps one BASS dampening effect on the audio source's channel while a file is loaded, rebuilding
 * it from the stored parameters on each load, so a MinLevel set earlier carries over. Setting
 * MinLevel stores the level and pushes the whole parameter set to the current effect handle.
 */
using System;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    /// <summary>
    /// Automatic gain through the BASS_FX dampening effect. It is attached at priority 2 on each
    /// file load, with the parameters set so far, and removed on unload.
    /// </summary>
    internal class AGC
    {
        AudioSource audioSource;
        int fx;
        BASS_BFX_DAMP parameters;

        public float MinLevel
        {
            get
            {
                return parameters.fQuiet;
            }
            set
            {
                // A level of 1 or more assigns the effect to no channel, matching the
                // constructor's starting state; below 1 it covers every channel.
                if (value >= 1)
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE;
                else
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANALL;
                parameters.fQuiet = value;
                Bass.BASS_FXSetParameters(fx, parameters);
            }
        }

        public AGC(AudioSource audioSource)
        {
            this.audioSource = audioSource;
            parameters = new BASS_BFX_DAMP(0.7f, 1f, 0.01f, 1f, 0.02f, BASSFXChan.BASS_BFX_CHANNONE);
            audioSource.LoadFile += (object sender, EventArgs e) =>
            {
                fx = Bass.BASS_ChannelSetFX(audioSource, BASSFXType.BASS_FX_BFX_DAMP, 2);
                Bass.BASS_FXSetParameters(fx, parameters);
            };
            audioSource.UnloadFile += (object sender, EventArgs e) =>
            {
                if (fx != 0)
                {
                    Bass.BASS_ChannelRemoveFX(audioSource, fx);
                    // Zeroing the handle keeps a repeated unload from trying to remove the effect
                    // again.
                    fx = 0;
                }
            };
        }



    }
}
