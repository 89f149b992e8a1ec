using Un4seen.Bass;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Decode-only float stream of a file. Reads go through GettingData, so whoever subscribes
    /// (AudioProcessing) serves them already processed and advances Position.
    /// </summary>
    internal class AudioFileStream : AudioStream
    {
        public AudioFileStream(string path)
            : base(path, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_PRESCAN)
        {
        }

        /// <summary>
        /// Reads up to length samples at Position; returns the samples read, 0 at the end.
        /// </summary>
        public int GetData(float[] data, int length)
        {
            return OnGettingData(data, length);
        }
    }
}
