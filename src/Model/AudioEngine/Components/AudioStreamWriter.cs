/*
 * Abstract base for sinks that take blocks of float samples; it keeps channel count, sample rate
 * and bit depth for subclasses, which implement Write and Dispose.
 */
namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal abstract class AudioStreamWriter
    {
        protected int bitDepth;
        protected int channels;
        protected int sampleRate;

        public AudioStreamWriter(string path, int channels, int sampleRate, int bitDepth)
        {
            this.bitDepth = bitDepth;
            this.channels = channels;
            this.sampleRate = sampleRate;
        }

        public abstract void Write(float[] data, int length);
        public abstract void Dispose();
    }
}
