/*
 * Base for audio processing stages: subclasses override ProcessData to handle a buffer of float
 * samples and can call OnProcessedData to pass results to ProcessedData subscribers with length
 * and stream position.
 */
using static Minolio.SoundProcessor.Common.Handlers;
using Minolio.SoundProcessor.Model.AudioEngine.Components;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal abstract class AudioProcessor : AudioComponent
    {
        public event StreamDataHandler ProcessedData;

        public bool DisableControlling;
        private bool enable;
        public bool Enable
        {
            get { return enable; }
            set
            {
                // While DisableControlling is true, writes are ignored and enable keeps its last
                // value.
                if (!DisableControlling)
                {
                    enable = value;
                }
            }
        }

        public AudioProcessor(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
        }

        protected virtual void OnProcessedData(float[] data, int dataLength, long streamPosition)
        {
            // With no subscribers, nothing is raised.
            if (ProcessedData != null)
            {
                ProcessedData.Invoke(data, dataLength, streamPosition);
            }
        }

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        public virtual void ProcessData(float[] data, int dataLength, long streamPosition)
        {
        }

        public virtual void Reset()
        {
        }
    }
}
