/*
 * Time-aligns channels by delaying each one in proportion to its index, using linear interpolation
 * for fractional delays, then keeps only channel 0 and zeroes the rest. The delay step comes from
 * an angle alpha: at 44100 Hz, -90 gives +1.6036 samples per channel step and 90 gives -1.6036.
 * With mode 0 alpha is used as set. Modes 1, 2 and 3 try angles 90, 60 or 15 degrees apart and
 * pick the one whose mixed level is highest. Arrays of carried-over samples keep each channel's
 * delayed tail between calls, so consecutive buffers join without gaps.
 */
using Minolio.SoundProcessor.Model.AudioEngine;
using Un4seen.Bass;
using System;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class DC : AudioProcessor
    {
        /// <summary>
        /// Samples of delay per channel step used by the last processed block.
        /// </summary>
        double shift;

        int alpha;
        public int Alpha
        {
            get { return alpha; }
            set
            {
                if (DisableControlling)
                    return;
                alpha = value;
            }
        }
        int optAlpha;

        /// <summary>
        /// Largest delay per channel step: 44100 / 27500 = 1.6036 samples.
        /// </summary>
        double maxShift { get { return info.SampleRate / 27500.0; } }

        /// <summary>
        /// Whole-sample overflow per channel: lastBlocks32 is written by the current move32 and
        /// copied into prevBlocks32 for the next call.
        /// </summary>
        float[] prevBlocks32;
        float[] lastBlocks32;

        /// <summary>
        /// One sample per channel: each channel's last value before the extra one-sample delay,
        /// carried to the next call.
        /// </summary>
        float[] prevBlock32;
        float[] lastBlock32;

        int mode;
        public int Mode
        {
            get { return mode; }
            set
            {
                if (DisableControlling)
                    return;
                mode = value;
            }
        }

        float[] buffer32;

        public DC(AudioInfo info, AudioStream audioFileStream)
            : base(info, audioFileStream)
        {
            // Five seconds of frames; AudioProcessing's buffer is rounded down from five seconds,
            // so it always fits.
            buffer32 = new float[info.SampleRate * info.Channels * 5];

            shift = 0;
            alpha = 0;
            mode = 0;

            prevBlock32 = new float[info.Channels];
            lastBlock32 = new float[info.Channels];
            // Whole frames of carry-over history per channel times channels. Stereo at 44100 Hz:
            // 1*(int)1.6036 = 1, so blocksLength = 2. Four channels at 48000 Hz:
            // (int)(3*1.745) = 5, so blocksLength = 20.
            int blocksLength = info.Channels * (int)((info.Channels - 1) * Math.Abs(maxShift));
            prevBlocks32 = new float[blocksLength];
            lastBlocks32 = new float[blocksLength];
        }

        public override void ProcessData(float[] data, int dataLength, long streamPosition)
        {
            // When disabled the data is left exactly as it came.
            if (!Enable)
                return;

            int length = dataLength;
            // A block larger than the work buffer is passed through unprocessed.
            if (length > buffer32.Length)
                return;

            if (mode != 0)
            {
                int step = 0;
                switch (mode)
                {
                    case 1: step = 90; break;
                    case 2: step = 60; break;
                    case 3: step = 15; break;
                }

                Array.Copy(data, 0, buffer32, 0, length);

                int bestAlpha = 0;
                double maxLevel = double.MinValue;
                // Step 90 tries -90, 0, 90; step 60 tries -90, -30, 30, 90; step 15 tries 13
                // angles.
                for (int trialAlpha = -90; trialAlpha <= 90; trialAlpha += step)
                {
                    // Each trial starts again from the untouched input, and all trials share the
                    // same prev history, so they differ only in the shift.
                    Array.Copy(data, 0, buffer32, 0, length);
                    move32(buffer32, length, alphaToShift(trialAlpha));
                    double level = getLevel32(buffer32, length);
                    if (level > maxLevel)
                    {
                        bestAlpha = trialAlpha;
                        maxLevel = level;
                    }
                }

                optAlpha = bestAlpha;
                shift = alphaToShift(bestAlpha);
            }

            if (mode == 0)
            {
                shift = alphaToShift(alpha);
            }

            Array.Copy(data, 0, buffer32, 0, length);
            // Final pass with the chosen shift; it rewrites the last arrays that the trials also
            // wrote.
            move32(buffer32, length, shift);

            // Rolled over only after the final move32, so the next call continues from the chosen
            // shift's tail and not from a trial's.
            Array.Copy(lastBlock32, prevBlock32, prevBlock32.Length);
            Array.Copy(lastBlocks32, prevBlocks32, prevBlocks32.Length);
            Array.Copy(buffer32, 0, data, 0, length);

            // Channels 1 and up are zeroed in every frame of the whole array; AudioProcessing
            // copies channel 0 back into channel 1 for output.
            if (info.Channels > 1)
                for (int i = 0; i < data.Length;)
                {
                    for (int j = 1; j < info.Channels; j++)
                        data[i + j] = 0;
                    i += info.Channels;
                }
        }

        double alphaToShift(int alpha)
        {
            // cos((270 - alpha) degrees) equals -sin(alpha), so the shift is -SampleRate *
            // sin(alpha) / 27500. At 44100 Hz, alpha 30 gives -0.8018, and alpha 0 gives about 0.
            return info.SampleRate * Math.Cos((180 - alpha + 90) * (Math.PI / 180)) / 27500;
        }

        double getLevel32(float[] data, int dataLength)
        {
            int channels = info.Channels;
            int count = dataLength / channels;
            double shiftLevel = 0;
            // Mean absolute value of the channel average over the second half of frames; with 1000
            // frames it sums frames 500 to 999 and divides by 500.
            for (int i = count / 2; i < count; i++)
            {
                double sampleLevel = 0;
                for (int j = 0; j < channels; j++)
                    sampleLevel += data[i * channels + j];
                sampleLevel /= channels;
                sampleLevel = Math.Abs(sampleLevel);
                shiftLevel += sampleLevel;
            }
            shiftLevel /= count / 2;
            return shiftLevel;
        }

        void move32(float[] data, int dataLength, double shift)
        {
            // Cleared on every call, so overflow reflects only this call.
            for (int i = 0; i < lastBlocks32.Length; i++)
                lastBlocks32[i] = 0;

            int channels = info.Channels;
            int length = dataLength / channels;
            int globalLength = lastBlocks32.Length / channels;

            // Zero or one frame leaves the data unchanged.
            if (length <= 1)
                return;

            if (shift > 0)
            {
                for (int c = 0; c < channels; c++)
                {
                    // Channel c is delayed by c * shift. In stereo at 1.6036, channel 0 gets 0 and
                    // channel 1 gets blockShift 1, fraction 0.6036.
                    double delay = c * shift;
                    int blockShift = (int)delay;
                    double fraction;
                    if (blockShift != 0)
                        fraction = delay % blockShift;
                    else
                        fraction = delay;

                    if (blockShift != 0)
                    {
                        for (int i = globalLength - 1 - blockShift; i >= 0; i--)
                            lastBlocks32[(i + blockShift) * channels + c] = lastBlocks32[i * channels + c];

                        // Runs backward so each source value is read before a later slot
                        // overwrites it. Values pushed past the block go to lastBlocks32, and the
                        // first blockShift slots take the previous call's overflow.
                        for (int i = length - 1; i >= 0; i--)
                        {
                            if (i + blockShift >= length)
                                lastBlocks32[(i + blockShift - length) * channels + c] = data[i * channels + c];
                            else
                                data[(i + blockShift) * channels + c] = data[i * channels + c];
                            if (i < blockShift)
                                data[i * channels + c] = prevBlocks32[i * channels + c];
                        }
                    }

                    // Adds one more sample of delay: the last value is saved for the next call and
                    // the first slot takes the previous call's last value.
                    lastBlock32[c] = data[(length - 1) * channels + c];
                    for (int i = length - 1; i > 0; i--)
                        data[i * channels + c] = data[(i - 1) * channels + c];
                    data[0 * channels + c] = prevBlock32[c];

                    // Blends each sample toward its successor by one less the fractional delay, so
                    // with the one-sample delay the channel is delayed by blockShift + fraction.
                    for (int i = 0; i < length - 1; i++)
                    {
                        data[i * channels + c] += (float)((1 - fraction) * (data[(i + 1) * channels + c] - data[i * channels + c]));
                    }
                    // The last sample blends toward the value saved before the one-sample delay.
                    data[(length - 1) * channels + c] += (float)((1 - fraction) * (lastBlock32[c] - data[(length - 1) * channels + c]));
                }
            }
            else
            {
                for (int c = 0; c < channels; c++)
                {
                    // Mirrored for negative shifts: the last channel is undelayed and channel c
                    // gets (channels - 1 - c) times the shift's size.
                    double delay = (channels - 1 - c) * (-shift);
                    int blockShift = (int)delay;
                    double fraction;
                    if (blockShift != 0)
                        fraction = delay % blockShift;
                    else
                        fraction = delay;

                    if (blockShift != 0)
                    {
                        for (int i = globalLength - 1 - blockShift; i >= 0; i--)
                            lastBlocks32[(i + blockShift) * channels + c] = lastBlocks32[i * channels + c];

                        for (int i = length - 1; i >= 0; i--)
                        {
                            if (i + blockShift >= length)
                                lastBlocks32[(i + blockShift - length) * channels + c] = data[i * channels + c];
                            else
                                data[(i + blockShift) * channels + c] = data[i * channels + c];
                            if (i < blockShift)
                                data[i * channels + c] = prevBlocks32[i * channels + c];
                        }
                    }

                    lastBlock32[c] = data[(length - 1) * channels + c];
                    // No extra one-sample delay here: each sample moves toward its predecessor by
                    // fraction, and the loop runs backward so data[i - 1] is still unchanged when
                    // read.
                    for (int i = length - 1; i > 0; i--)
                        data[i * channels + c] += (float)(fraction * (data[(i - 1) * channels + c] - data[i * channels + c]));
                    // The first sample blends toward the previous call's last value of this
                    // channel.
                    data[0 * channels + c] += (float)(fraction * (prevBlock32[c] - data[0 * channels + c]));
                }
            }
        }
    }
}
