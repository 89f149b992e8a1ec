/*
 * Keeps one BASS_FX compressor on the audio source's channel: the effect is added on each LoadFile
 * and removed on UnloadFile, and the parameters live in a field so they survive between loads.
 */
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
	internal class Compressor
	{
		private AudioSource audioSource;

		private int fx;
		private BASS_BFX_COMPRESSOR2 parameters;
		public float Threshold
		{
			set
			{
				// Only a negative threshold turns the effect on, for all channels; 0 or above sets
				// lChannel to 0, leaving it on none.
				if (value >= 0)
				{
					parameters.lChannel = 0;
				}
				else
				{
					parameters.lChannel = BASSFXChan.BASS_BFX_CHANALL;
				}
				parameters.fThreshold = value;
				Bass.BASS_FXSetParameters(fx, parameters);
			}
			get
			{
				return parameters.fThreshold;
			}
		}

		public Compressor(AudioSource audioSource)
		{
			this.audioSource = audioSource;
			// Each load applies the threshold set so far to the new stream's effect.
			parameters = new BASS_BFX_COMPRESSOR2(0, 0, 3, 10, 200, BASSFXChan.BASS_BFX_CHANNONE);
			audioSource.LoadFile += delegate
			{
				fx = Bass.BASS_ChannelSetFX(audioSource, BASSFXType.BASS_FX_BFX_COMPRESSOR2, 1);
				Bass.BASS_FXSetParameters(fx, parameters);
			};
			audioSource.UnloadFile += delegate
			{
				if (fx != 0)
				{
					Bass.BASS_ChannelRemoveFX(audioSource, fx);
					fx = 0;
				}
			};
		}
	}
}
