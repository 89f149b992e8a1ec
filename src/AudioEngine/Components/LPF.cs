/*
 * Attaches a BASS_FX low-pass filter to the source's channel when a file loads and removes it on
 * unload. The cutoff property reads and writes that filter, and does nothing while the handle fx
 * is zero.
 */
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    internal class LPF
    {
        private AudioSource audioSource;

        private int fx;
        private BASS_BFX_LPF parameters;

        public float CutOffFruquency
        {
            get
            {
                // With no filter attached, the getter reports 1.0 instead of a stored cutoff.
                if (fx == 0)
                    return 1.0f;
                
                return parameters.fCutOffFreq;
            }

            set
            {
                if (audioSource == null)
                    return;

                // Cutoffs above half the sample rate minus one are ignored, so for 44100 Hz the
                // ceiling is 22049.
                if (value > audioSource.Info.SampleRate / 2 - 1 || fx == 0)
                    return;

                parameters = new BASS_BFX_LPF();
                parameters.fCutOffFreq = value;
                
                // At exactly the ceiling the filter is assigned to no channels and passes sound
                // unchanged, and the load handler starts there. Any lower cutoff applies to all
                // channels.
                if (value != audioSource.Info.SampleRate / 2 - 1)
                {
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE | BASSFXChan.BASS_BFX_CHANALL;
                }
                else
                {
                    parameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE;
                }
                parameters.fResonance = 1.0f;
                Bass.BASS_FXSetParameters(fx, parameters);
            }
        }

        public LPF(AudioSource audioSource)
        {
            this.audioSource = audioSource;

            // инициализация ресурсов и параметров
            audioSource.LoadFile += delegate (object sender, System.EventArgs e)
            {
                // fx must be stored before the next line, because the setter ignores values while
                // fx is zero. If attaching returns zero, the cutoff stays unset.
                fx = Bass.BASS_ChannelSetFX((int)audioSource, BASSFXType.BASS_FX_BFX_LPF, 4);
                CutOffFruquency = audioSource.Info.SampleRate / 2 - 1;
            };

            // освобождение ресурсов и параметров
            audioSource.UnloadFile += delegate (object sender, System.EventArgs e)
            {
                if (fx == 0)
                    return;
                
                Bass.BASS_ChannelRemoveFX((int)audioSource, fx); 
                // Zeroing the handle makes later getter and setter calls inert until the next
                // load.
                fx = 0;
            };
        }
    }
}
