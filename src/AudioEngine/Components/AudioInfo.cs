using System;
using System.IO;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Tags;
using Minolio.SoundProcessor.AudioEngine;
using System.Globalization;

namespace Minolio.SoundProcessor.AudioEngine.Components {
	/// <summary>
	/// Implements methods for retrieving audio file information.
	/// </summary>
	internal class AudioInfo {
		private int bitDepth;
		private long length;
		private String ext;
		private TAG_INFO tags;
		private DateTime initialTime;

		/// <summary>
		/// Retrieves an audio format name.
		/// </summary>
		public String Format {
			get { return ext; }
		}
		/// <summary>
		/// Retrieves an audio file name.
		/// </summary>
		public String FileName {
			get { return tags.channelinfo.filename; }
		}
		/// <summary>
		/// Retrieves a samplerate.
		/// </summary>
		public Int32 SampleRate {
			get { return tags.channelinfo.freq; }
		}
		/// <summary>
		/// Retrieves a bit depth.
		/// </summary>
		public Int32 BitDepth {
			get { return bitDepth; }
		}
		/// <summary>
		/// Retrieves a number of channels.
		/// </summary>
		public Int32 Channels {
			get { return tags.channelinfo.chans; }
		}
		/// <summary>
		/// Retrieves a duration in seconds.
		/// </summary>
		public Double Duration {
			get { return tags.duration; }
		}
		/// <summary>
		/// Retrieves a duration in samples.
		/// </summary>
		public Int64 Length {
			get { return length; }
		}
		/// <summary>
		/// Retrieves a track title.
		/// </summary>
		public String Title {
			get { return tags.title; }
		}
		/// <summary>
		/// Retrieves an artist name.
		/// </summary>
		public String Artist {
			get { return tags.artist; }
		}
		/// <summary>
		/// Retrieves a track genre.
		/// </summary>
		public String Genre {
			get { return tags.genre; }
		}
		/// <summary>
		/// Gets a number of recording year.
		/// </summary>
		public String Year {
			get { return tags.year; }
		}
		/// <summary>
		/// Gets a comment.
		/// </summary>
		public String Comment {
			get { return tags.comment; }
		}
		/// <summary>
		/// Retrieves an initial time.
		/// </summary>
		public DateTime InitialTime {
			get { return initialTime; }
		}

		/// <summary>
		/// Initializes a new instance of the AudioInfo class with default parameters.
		/// </summary>
		internal AudioInfo() {
			Reset();
		}

		/// <summary>
		/// Resets audio information to default values.
		/// </summary>
		internal void Reset() {
			tags = new TAG_INFO();
			bitDepth = 0;
			length = 0;
			ext = "";
		}

		/// <summary>
		/// Loads audio information from a BASS audio object.
		/// </summary>
		/// <param name="audioSource">A BASS.NET audio object.</param>
		internal void Load(AudioSource audioSource) {
			BassTags.BASS_TAG_GetFromFile((int)audioSource, tags);
			bitDepth = tags.channelinfo.origres;

			// When the tag reports no original resolution, the depth is taken from the channel's
			// sample format flags.
			if (tags.channelinfo.origres == 0) {
				if (!tags.channelinfo.Is8bit&!tags.channelinfo.Is32bit) {
					bitDepth = 16;//for all formats except 8 and 32 bit
				}
				if (tags.channelinfo.Is8bit) {
					bitDepth = 8;
				}
				if (tags.channelinfo.Is32bit) {
					bitDepth = 32;
				}
			}

			// Below 8 bits, bitDepth / 8 would be zero, so the division is skipped and length
			// keeps its current value.
			if (bitDepth >= 8) {
				// BASS_ChannelGetLength returns bytes, so dividing by bytes per sample gives
				// samples counted across all channels. For example, 16-bit audio of 1,000,000
				// bytes gives 500,000.
				length = Bass.BASS_ChannelGetLength((int)audioSource) / (bitDepth / 8);
			}

			ext = Path.GetExtension(tags.channelinfo.filename);
			if (ext.Length != 0) {
				// Drops the leading dot, so ".wav" becomes "wav".
				ext = ext.Remove(0, 1);
			}
			else {
				ext = "";
			}

            initialTime = ParseFileName(Path.GetFileNameWithoutExtension(tags.channelinfo.filename));
		}

        /// <summary>
        /// Parses file name and returns date from this name.
        /// </summary>
        /// <param name="name">file name</param>
        /// <returns>Parsed date or DateTime.MinValue in case of error.</returns>
        private DateTime ParseFileName(String name)
        {
            // A default DateTime equals DateTime.MinValue, which is returned on every failure.
            DateTime result = new DateTime();

            char[] separators = new char[2] { '(', ')' };

            //Search end of date.
            int endIndex = name.LastIndexOf(')');
            // This also rejects a name whose only ')' is its first character.
            if (endIndex <= 0)
            {
                return result;
            }
            // Cutting at the last ')' means only a stamp in the final parentheses counts, as in
            // "name (yyyy_MM_dd-HH_mm_ss)".
            name = name.Remove(endIndex);

            String[] tokens = name.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length < 1)
            {
                return result;
            }

            String dateString = tokens[tokens.Length - 1];//last string
            // The match must be exact, with no spaces inside the parentheses. On failure, result
            // becomes DateTime.MinValue.
            DateTime.TryParseExact(dateString,"yyyy_MM_dd-HH_mm_ss",null,DateTimeStyles.None,out result);

            return result;
        }
    }
}
