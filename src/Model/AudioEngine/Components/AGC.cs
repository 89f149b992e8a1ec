using System;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Automatic gain: blocks louder than Threshold are brought toward one target level; quieter
    /// blocks (pauses, noise) are not raised.
    /// </summary>
    internal class AGC : AudioProcessor
    {
        /// <summary>
        /// RMS level, about -12 dB, that loud parts are brought toward.
        /// </summary>
        const float TargetLevel = 0.25f;
        const int BlockFrames = 1024;
        /// <summary>
        /// Share of the way to the new gain taken per block, so the gain glides rather than jumps.
        /// </summary>
        const float Attack = 0.3f;

        /// <summary>
        /// In dB, negative: the level above which the gain acts.
        /// </summary>
        public float Threshold;

        float gain = 1f;

        public AGC(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
        }

        public override void ProcessData(float[] data, int dataLength, long streamPosition)
        {
            if (!Enable) return;

            int channels = info.Channels;
            float threshold = (float)Math.Pow(10, Threshold / 20);
            for (int start = 0; start < dataLength; start += BlockFrames * channels)
            {
                int end = Math.Min(dataLength, start + BlockFrames * channels);
                // The level counts only the channels that reach the output.
                double sum = 0;
                int count = 0;
                for (int i = start; i < end; i += channels)
                    for (int c = 0; c < info.OutputChannels; c++, count++)
                        sum += data[i + c] * data[i + c];
                float level = (float)Math.Sqrt(sum / Math.Max(1, count));
                float wanted = level > threshold ? TargetLevel / level : 1f;
                float newGain = gain + (wanted - gain) * Attack;

                // The gain ramps across the block from the old value to the new one.
                for (int i = start; i < end; i++)
                    data[i] *= gain + (newGain - gain) * (i - start) / (end - start);
                gain = newGain;
            }
        }

        public override void Reset()
        {
            gain = 1f;
        }
    }
}
