using Un4seen.Bass;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Playable float stream of a file. Each block just decoded is replaced, through GettingData,
    /// by what the subscriber (AudioProcessing) serves for its position, so processing is heard.
    /// </summary>
    internal class AudioOutputStream : AudioStream
    {
        readonly AudioDataFlow dataFlow;

        public AudioOutputStream(string path)
            : base(path, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_PRESCAN)
        {
            dataFlow = new AudioDataFlow(null, this);
            dataFlow.GetData += (data, dataLength, streamPosition) => OnGettingData(data, dataLength);
        }
    }
}
