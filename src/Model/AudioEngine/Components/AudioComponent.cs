/*
 * Base for audio parts: each keeps the shared AudioInfo and AudioStream, and DisableControlling is
 * checked by subclass setters that ignore changes while set.
 */
namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal abstract class AudioComponent
    {
        protected AudioInfo info;
        protected AudioStream audioStream;

        public bool DisableControlling;

        public AudioComponent(AudioInfo info, AudioStream audioStream)
        {
            this.info = info;
            this.audioStream = audioStream;
        }
    }
}
