/*
 * Drives playback of one BASS channel, passing the held audio source wherever a channel handle is
 * expected. Play, Pause and Stop start, toggle and rewind it, Seconds and Volume read and write
 * its position and level, and SetEnd installs syncs that raise ReachingEnd. Volume is cached in a
 * field and reapplied on every LoadFile event, so a level set before a file loads carries over to
 * the new stream.
 */
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
	public class AudioPlayer
	{
		public event System.EventHandler ReachingEnd;
		private AudioSource audioSource;
		/// <summary>
		/// Held in a field so the delegate handed to BASS is not collected while the syncs still
		/// refer to it.
		/// </summary>
		private SYNCPROC syncproc;
		private int positionSync, endingSync;
		public bool ActivePlaying
		{
			get
			{
				return Bass.BASS_ChannelIsActive(audioSource) == BASSActive.BASS_ACTIVE_PLAYING;
			}
		}
		public double Seconds
		{
			set
			{
				if (value < 0)
					return;
				Bass.BASS_ChannelSetPosition(audioSource, value);
			}
			get
			{
				// Any result not above zero, such as from a failed position query, is reported as
				// 0.
				double result = Bass.BASS_ChannelBytes2Seconds(audioSource, Bass.BASS_ChannelGetPosition(audioSource));
				if (result > 0)
					return result;
				else
					return 0;
			}
		}
		private float volume = 1.0f;
		public float Volume
		{
			set
			{
				volume = value;
				Bass.BASS_ChannelSetAttribute(audioSource, BASSAttribute.BASS_ATTRIB_VOL, value);
			}
			get
			{
				float result = volume;
				Bass.BASS_ChannelGetAttribute(audioSource, BASSAttribute.BASS_ATTRIB_VOL, ref result);
				volume = result;
				return result;
			}
		}

		internal AudioPlayer(AudioSource audioSource)
		{
			this.audioSource = audioSource;
			syncproc = new SYNCPROC(endSync);
			audioSource.LoadFile += delegate
			{
				Bass.BASS_ChannelSetAttribute(audioSource, BASSAttribute.BASS_ATTRIB_VOL, volume);
			};
		}

		public void SetEnd(int end)
		{
			if (audioSource != null)
			{
				// The syncs of an earlier end are removed, so only the latest end is reported.
				Bass.BASS_ChannelRemoveSync(audioSource, positionSync);
				Bass.BASS_ChannelRemoveSync(audioSource, endingSync);
				// end is scaled by BitDepth / 8 into bytes, so end 1000 at 16 bits sets the sync
				// at byte 2000; MIXTIME syncs call endSync as soon as the mixer reaches that
				// point, on a thread of BASS's own.
				positionSync = Bass.BASS_ChannelSetSync(audioSource, BASSSync.BASS_SYNC_POS | BASSSync.BASS_SYNC_MIXTIME, end * (audioSource.Info.BitDepth / 8), syncproc, System.IntPtr.Zero);
				endingSync = Bass.BASS_ChannelSetSync(audioSource, BASSSync.BASS_SYNC_END | BASSSync.BASS_SYNC_MIXTIME, 0, syncproc, System.IntPtr.Zero);
			}
		}
		private void endSync(int handle, int channel, int data, System.IntPtr user)
		{
			OnReachingEnd();
		}
		protected void OnReachingEnd()
		{
			if (ReachingEnd != null)
				ReachingEnd(this, System.EventArgs.Empty);
		}

		public bool Play()
		{
			if (audioSource == 0)
				return false;

			// Starting reports true; if the channel is already playing it is rewound to 0 and
			// false is returned.
			if (Bass.BASS_ChannelIsActive(audioSource) != BASSActive.BASS_ACTIVE_PLAYING)
			{
				Bass.BASS_ChannelPlay(audioSource, false);
				return true;
			}
			else
				Bass.BASS_ChannelSetPosition(audioSource, 0);
			return false;
		}

		public bool Pause()
		{
			if (audioSource == 0)
				return false;

			if (Bass.BASS_ChannelIsActive(audioSource) == BASSActive.BASS_ACTIVE_PLAYING)
				return Bass.BASS_ChannelStop(audioSource);
			else
				return Bass.BASS_ChannelPlay(audioSource, false);
		}

		public bool Stop()
		{
			Bass.BASS_ChannelStop(audioSource);
			Bass.BASS_ChannelSetPosition(audioSource, 0);
			return true;
		}
	}
}
