/*
 * Builds a downsampled peak overview of the span of the offline audio source that starts at
 * SourceIndex and runs for SourceCount samples, at roughly the primary monitor's width in
 * resolution. init derives the block size, block count and remainder from the mixer's output
 * channel count and the monitor width. It then allocates, or reuses, the two float arrays held as
 * list entries 0 and 1. Build reruns init, then reads the source block by block, writing level
 * values into both entries and updating Progress. StopBuilding sets a flag that the read loops
 * check before each block, so a running build ends early.
 */
using System;
using System.Collections.Generic;
using Minolio.SoundProcessor.AudioEngine.Components.Processing.Processes;
using Minolio.SoundProcessor.AudioEngine.Components.Processing;
using Un4seen.Bass.AddOn.Mix;
using Un4seen.Bass.AddOn.Fx;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    /// <summary>
    /// Entries 0 and 1 are the two output arrays, each peaksCount * Channels long; init creates
    /// them only while the list is empty.
    /// </summary>
    internal class Peaks : List<float[]>
    {
        /// <summary>
        /// Supplies the mixer's output channel count and the offline AudioSource that both build
        /// methods reposition and read.
        /// </summary>
        public readonly AudioEnvironment audioEnvironment;
        /// <summary>
        /// First source position read by a build, and the offset FractionToSourcePosition adds
        /// back.
        /// </summary>
        public readonly int SourceIndex;
        /// <summary>
        /// Number of samples covered; step, peaksCount and rest are all derived from it in init.
        /// </summary>
        public readonly int SourceCount;
        
        /// <summary>
        /// Set after each full block to (j - 1) / (arrayLength - 1) and to 1 when a build runs to
        /// its end; a stopped build leaves the last partial value.
        /// </summary>
        private float progress;
        public float Progress { get { return progress; } }

        /// <summary>
        /// init runs here so both arrays exist with their final lengths before any Build call.
        /// </summary>
        public Peaks(AudioEnvironment audioEnvironment, int sourceIndex, int sourceCount)
            : base()
        {
            this.audioEnvironment = audioEnvironment;
            this.SourceIndex = sourceIndex;
            this.SourceCount = sourceCount;
            init();
        }

        /// <summary>
        /// Set by init to 1 for a mono mixer output and 2 otherwise; it chooses the build path and
        /// scales the array lengths. Although public, every init overwrites it.
        /// </summary>
        public int Channels;
        /// <summary>
        /// Samples read per block; always a multiple of Channels, so a block holds whole frames.
        /// </summary>
        private int step;
        /// <summary>
        /// Number of blocks, counting a final partial block; each array holds peaksCount * Channels
        /// values.
        /// </summary>
        private int peaksCount;
        /// <summary>
        /// Samples left after the last full block, read by the rest branch of each build case.
        /// </summary>
        private int rest;
        /// <summary>
        /// One read buffer per source bit depth, each step elements long so GetData can fill a
        /// whole block.
        /// </summary>
        private byte[] buffer8;
        private short[] buffer16;
        private float[] buffer32;
        /// <summary>
        /// Set by StopBuilding and cleared by Build and by the loop that honours it, so one request
        /// stops at most one build.
        /// </summary>
        private bool onStop;

        /// <summary>
        /// Worked example: SourceCount 1,000,000, width 1920, Channels 2 gives step 520, peaksCount
        /// 1924, rest 40 and arrays of 3848 values.
        /// </summary>
        private void init()
        {
            if (audioEnvironment.Offtime.Mixer.OutputChannels == 1) { Channels = 1; }
            else { Channels = 2; }

            // When the span, counted in frames, fits within the screen width, each block is one
            // frame: one sample per channel.
            if (SourceCount / Channels <= System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width) step = Channels;
            else
            {
                step = SourceCount / System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width;
                // Rounds down to a multiple of Channels; with the numbers above, 1,000,000 / 1920
                // = 520 and 520 % 2 = 0, so step stays 520.
                step -= step % Channels;
            }
            // The decimal division keeps the fraction so Ceiling counts the partial block:
            // 1,000,000 / 520 = 1923.07 becomes 1924.
            peaksCount = (int)Math.Ceiling((decimal)SourceCount / step);

            // 1,000,000 - 520 * 1923 = 40 samples remain for the rest branch.
            rest = SourceCount % step;

            // Arrays are kept across builds when their length still matches, so any slot a build
            // does not reach keeps its earlier value.
            if (this.Count == 0)
            {
                Add(new float[peaksCount * Channels]);
                Add(new float[peaksCount * Channels]);
            }
            else
                if (this[0].Length != peaksCount * Channels)
                {
                    this[0] = new float[peaksCount * Channels];
                    this[1] = new float[peaksCount * Channels];
                }

            // The buffers are reallocated on each init because step can change with the span or
            // the screen width.
            buffer8 = new byte[step];
            buffer16 = new short[step];
            buffer32 = new float[step];
        }

        /// <summary>
        /// Returns true once a build path has run, including when it was stopped early.
        /// </summary>
        public bool Build()
        {
            // A stop asked for while no build ran does not cut this one short.
            onStop = false;
            // init runs again so step and the arrays follow the current mixer channel count and
            // monitor width.
            init();
            if (Channels.Equals(1)) { buildMono(); return true; }
            if (Channels.Equals(2) || Channels.Equals(4) ||
                Channels.Equals(6) || Channels.Equals(8)) 
            { buildStereo(); return true; }
            return false;
        }

        public void StopBuilding()
        {
            onStop = true;
        }

        /// <summary>
        /// Fills one slot per block in each entry, at index j = sampleCount / step.
        /// </summary>
        private void buildMono()
        {
            // Each build starts reading at SourceIndex, whatever position an earlier read left.
            audioEnvironment.Offtime.AudioSource.Position = SourceIndex;

            int sampleCount = 0;
            int j = 0;
            // Used to compact interleaved multichannel data down to one channel before measuring.
            int sourceChannels = audioEnvironment.Offtime.AudioSource.Info.Channels;

            // A bit depth other than 8, 16 or 32 matches no case: nothing is read or written, and
            // Progress is unchanged.
            switch (audioEnvironment.Offtime.AudioSource.Info.BitDepth)
            {               
                case 8:
                    {
                        // Every full block is read here, the last one too when SourceCount
                        // divides evenly; the rest branch reads what is left after them.
                        while (sampleCount + step <= SourceCount)
                        {
                            // Stopping returns before progress is set to 1, leaving slots from j
                            // onward holding their previous values.
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer8, step);

                            if (!readCount.Equals(0))
                            {
                                // The whole buffer8 is measured as one channel, and the packed
                                // result is split with LowWord and HighWord into the values stored
                                // in entries 0 and 1.
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer8, 1, -1, -1);

                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));

                                sampleCount += step;
                                // j counts completed blocks; after three blocks of 520,
                                // sampleCount is 1560 and j is 3.
                                j = sampleCount / step;
                                // With 1924 slots, the first block gives (1 - 1) / 1923 = 0, and
                                // the last full block gives 1922 / 1923.
                                this.progress = (float)(j - 1) / (this[0].Length - 1);
                           
                            }
                        }
                        // After all full blocks j equals peaksCount - 1, so the partial block
                        // lands in the last slot, e.g. index 1923 of 1924.
                        if (!rest.Equals(0))
                        {
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer8, rest);
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer8, 1, -1, restCount);

                                int levels = Un4seen.Bass.Utils.HighWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                            }
                        }
                        // Reached only when the loop ran to the end without a stop.
                        this.progress = 1f;
                    } break;
                case 16:
                    {
                        while (sampleCount + step <= SourceCount)
                        {
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer16, step);

                            if (!readCount.Equals(0))
                            {
                                // Without compaction all step samples are measured.
                                int measuredCount = buffer16.Length;
                                if (sourceChannels > 1)
                                {
                                    // Keeps the first sample of each frame and moves it to the
                                    // front; the target index i / sourceChannels never exceeds i,
                                    // so no unread sample is overwritten.
                                    for (int i=0; i < buffer16.Length; i += sourceChannels)
                                    {
                                        buffer16[i / sourceChannels] = buffer16[i];
                                    }
                                    // After compacting, only step / sourceChannels values are
                                    // meaningful. Example: step 520 with 2 channels leaves 260.
                                    measuredCount /= sourceChannels;
                                }
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer16, 1, 0, measuredCount);

                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));

                                sampleCount += step;
                                j = sampleCount / step;
                                this.progress = (float)(j - 1) / (this[0].Length - 1);

                            }
                        }
                        if (!rest.Equals(0))
                        {
                            // restCount can be less than rest, so compaction and measurement below
                            // are limited to what was read.
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer16, rest);
                            int measuredCount = restCount;                            
                            if (sourceChannels > 1)
                            {
                                for (int i = 0; i < restCount; i += sourceChannels)
                                {
                                    buffer16[i / sourceChannels] = buffer16[i];
                                }
                                measuredCount /= sourceChannels;
                            }
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer16, 1, -1, measuredCount);

                                int levels = Un4seen.Bass.Utils.HighWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                            }
                        }
                        this.progress = 1f;
                    } break;
                // Same flow as the 16-bit case, over float samples in buffer32.
                case 32:
                    {
                        while (sampleCount + step <= SourceCount)
                        {
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer32, step);

                            if (!readCount.Equals(0))
                            {
                                // measuredCount starts at the full buffer length and shrinks only
                                // when the source has more than one channel.
                                int measuredCount = buffer32.Length;
                                if (sourceChannels > 1)
                                {
                                    for (int i = 0; i < buffer32.Length; i += sourceChannels)
                                    {
                                        buffer32[i / sourceChannels] = buffer32[i];
                                    }
                                    measuredCount /= sourceChannels;
                                }
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer32, 1, 0, measuredCount);

                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));

                                sampleCount += step;
                                j = sampleCount / step;
                                this.progress = (float)(j - 1) / (this[0].Length - 1);

                            }
                        }
                        if (!rest.Equals(0))
                        {
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer32, rest);                            
                            int measuredCount = restCount;
                            if (sourceChannels > 1)
                            {
                                for (int i = 0; i < restCount; i += sourceChannels)
                                {
                                    buffer32[i / sourceChannels] = buffer32[i];
                                }
                                measuredCount /= sourceChannels;
                            }                            
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer32, 1, -1, measuredCount);

                                int levels = Un4seen.Bass.Utils.HighWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                            }
                        }
                        this.progress = 1f;
                    } break;
            }
        }

        /// <summary>
        /// Fills two adjacent slots per block, at j and j + 1, where j = 2 * sampleCount / step, so
        /// block k writes slots 2k and 2k + 1.
        /// </summary>
        private void buildStereo()
        {
            // Like buildMono, reading restarts at SourceIndex on each build.
            audioEnvironment.Offtime.AudioSource.Position = SourceIndex;

            int sampleCount = 0;
            int j = 0;

            switch (audioEnvironment.Offtime.AudioSource.Info.BitDepth)
            {
                case 8:
                    {
                        while (sampleCount + step <= SourceCount)
                        {
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer8, step);

                            if (!readCount.Equals(0))
                            {
                                // Channels is passed as the channel count; the high and low parts
                                // of the packed result each give a pair of values, one for each
                                // slot.
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer8, Channels, -1, -1);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak); 

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));

                                sampleCount += step;
                                // With step 520, after the first block sampleCount is 520 and j
                                // becomes 2, the next free pair.
                                j = 2 * sampleCount / step;
                                // With 3848 slots, the last full block ends with j 3846 and
                                // progress 3845 / 3847.
                                this.progress = (float)(j - 1) / (this[0].Length - 1);
                                
                            }
                        }
                        // After 1923 full blocks j is 3846, so the partial block fills slots 3846
                        // and 3847, the last two of 3848.
                        if (!rest.Equals(0))
                        {
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer8, rest);
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer8, Channels, -1, restCount);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));
                            }
                        }
                        this.progress = 1f;
                    } break;
                // Same flow as the 8-bit stereo case, with 16-bit samples and no channel
                // compaction.
                case 16:
                    {
                        while (sampleCount + step <= SourceCount)
                        {
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer16, step);

                            if (!readCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer16, Channels, -1, -1);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));

                                sampleCount += step;
                                j = 2 * sampleCount / step;
                                this.progress = (float)(j - 1) / (this[0].Length - 1);                                
                            }
                        }
                        if (!rest.Equals(0))
                        {
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer16, rest);
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer16, Channels, -1, restCount);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));
                            }
                        }
                        this.progress = 1f;
                    } break;
                // Same flow again over float samples; as in every case, a stop request is checked
                // before each block.
                case 32:
                    {
                        while (sampleCount + step <= SourceCount)
                        {
                            if (onStop)
                            {
                                onStop = false;
                                return;
                            }
                            int readCount = audioEnvironment.Offtime.AudioSource.GetData(buffer32, step);

                            if (!readCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer32, Channels, -1, -1);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));

                                sampleCount += step;
                                j = 2 * sampleCount / step;
                                this.progress = (float)(j - 1) / (this[0].Length - 1);

                            }
                        }
                        if (!rest.Equals(0))
                        {
                            int restCount = audioEnvironment.Offtime.AudioSource.GetData(buffer32, rest);
                            if (!restCount.Equals(0))
                            {
                                long peak = Un4seen.Bass.Utils.GetLevel2(buffer32, Channels, -1, restCount);

                                int nextLevels = Un4seen.Bass.Utils.HighWord(peak);
                                int levels = Un4seen.Bass.Utils.LowWord(peak);

                                //L
                                this[0][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(levels));
                                //R
                                this[1][j] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(levels));
                                //L
                                this[0][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.LowWord(nextLevels));
                                //R
                                this[1][j + 1] = Un4seen.Bass.Utils.SampleTo32Bit(Un4seen.Bass.Utils.HighWord(nextLevels));
                            }
                        }
                        this.progress = 1f;
                    } break;
            }
        }

        /// <summary>
        /// Maps a fraction of the span back to a source position; the product is truncated and
        /// nothing is clamped, so fractions outside 0 to 1 give positions outside the span.
        /// </summary>
        public int FractionToSourcePosition(float fraction)
        {
            int position = (int)(fraction * SourceCount);
            // Example: fraction 0.25, SourceCount 1,000,000 and SourceIndex 5000 give 250,000 +
            // 5000 = 255,000.
            return position + SourceIndex;
        }
    }
}
