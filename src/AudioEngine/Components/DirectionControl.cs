/*
 * Steers a multichannel recording by delaying each channel by an amount that grows across the
 * channel index, so channels can be lined up before they are heard. For files with more than two
 * channels, the load handler sizes per-file buffers and installs dspproc at priority 6; unload
 * removes it. Each block is shifted either by the angle in Alpha (Mode 0) or by the angle, from a
 * sweep between -90 and 90 degrees, whose shifted block scores highest in getLevel. alphaToShift
 * turns an angle into frames, and move8, move16 and move32 do the shift, carrying frames pushed
 * past the block end into the next block.
 */
using System;
using Un4seen.Bass;
using System.Runtime.InteropServices;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    class DirectionControl
    {

        AudioSource audioSource;
        /// <summary>
        /// Holds the delegate passed to BASS_ChannelSetDSP so it stays referenced while native code
        /// may call it; a delegate passed only as an argument could be garbage-collected.
        /// </summary>
        DSPPROC processor;
        /// <summary>
        /// Handle returned by BASS_ChannelSetDSP; 0 means no DSP is installed, which the unload
        /// handler checks.
        /// </summary>
        int dsp;

        /// <summary>
        /// Shift used for the current block, in frames per channel step; its sign picks which end
        /// of the channel array gets the longest delay.
        /// </summary>
        double shift = 0;
        int alpha = 0;
        /// <summary>
        /// Angle chosen by the most recent sweep in dspproc.
        /// </summary>
        int optAlpha = 0;

        /// <summary>
        /// Each bit depth has four carry-over arrays. The *Blocks arrays hold interleaved whole
        /// frames pushed past the block end by the whole-frame delay, and the *Block arrays hold
        /// one frame per channel for the fractional step. move* fills last*, and dspproc copies
        /// last* into prev* after the final move of each block, so the next block starts from them.
        /// </summary>
        private byte[] prevBlocks8;
        private byte[] lastBlocks8;
        private byte[] prevBlock8;
        private byte[] lastBlock8;

        private short[] prevBlocks16;
        private short[] lastBlocks16;
        private short[] prevBlock16;
        private short[] lastBlock16;

        private float[] prevBlocks32;
        private float[] lastBlocks32;
        private float[] prevBlock32;
        private float[] lastBlock32;

        private int mode = 0;

        /// <summary>
        /// Steering angle in degrees, used when Mode is 0. Through alphaToShift, 90 gives
        /// -maxShift, -90 gives +maxShift and 0 gives almost no shift.
        /// </summary>
        public int Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
            }
        }

        /// <summary>
        /// Largest shift in frames per channel step: at 44100 Hz it is 44100 / 27500 ≈ 1.604. It
        /// bounds the magnitude of alphaToShift and sizes the carry-over arrays.
        /// </summary>
        double maxShift
        {
            get
            {
                return audioSource.Info.SampleRate / 27500.0;
            }
        }

        /// <summary>
        /// 0 shifts by Alpha; 1, 2 and 3 sweep in steps of 90, 60 and 15 degrees.
        /// </summary>
        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public DirectionControl(AudioSource audioSource)
        {
            this.audioSource = audioSource;
            audioSource.LoadFile += (object sender, EventArgs e) =>
            {
                // Files with two channels or fewer get no DSP and keep their old buffers and
                // settings; dsp stays 0, so their unload does nothing.
                if (audioSource.Info.Channels <= 2)
                    return;
                // Work buffers hold five seconds of interleaved samples; dspproc passes longer
                // blocks through untouched. The sizes are element counts, so the 16- and 32-bit
                // cases compare them against the byte length divided by 2 and 4.
                buffer8 = new byte[audioSource.Info.SampleRate * audioSource.Info.Channels * 5];
                buffer16 = new short[audioSource.Info.SampleRate * audioSource.Info.Channels * 5];
                buffer32 = new float[audioSource.Info.SampleRate * audioSource.Info.Channels * 5];
                // Each multichannel load resets steering, so a new file starts at Alpha 0 in Mode
                // 0.
                shift = 0;
                alpha = 0;
                mode = 0;
                prevBlock8 = new byte[audioSource.Info.Channels];
                lastBlock8 = new byte[audioSource.Info.Channels];
                prevBlock16 = new short[audioSource.Info.Channels];
                lastBlock16 = new short[audioSource.Info.Channels];
                prevBlock32 = new float[audioSource.Info.Channels];
                lastBlock32 = new float[audioSource.Info.Channels];
                // Room for the longest whole-frame delay, that of channel channels-1 at maxShift.
                // With 6 channels at 44100 Hz: (int)(5 × 1.604) = 8 frames, so 48 interleaved
                // samples. Since ix = (int)(c × |shift|) cannot exceed that frame count,
                // lastBlocks indices stay in range; if the product is below 1, the arrays are
                // empty and ix stays 0.
                int blocksLength = audioSource.Info.Channels * (int)((audioSource.Info.Channels - 1) * Math.Abs(maxShift));
                prevBlocks8 = new byte[blocksLength];
                lastBlocks8 = new byte[blocksLength];
                prevBlocks16 = new short[blocksLength];
                lastBlocks16 = new short[blocksLength];
                prevBlocks32 = new float[blocksLength];
                lastBlocks32 = new float[blocksLength];
                processor = dspproc;
                // BASS runs higher priorities first, so this DSP works on the block before the
                // dampening effect that AGC sets at priority 2.
                dsp = Bass.BASS_ChannelSetDSP(audioSource, processor, IntPtr.Zero, 6);
            };
            audioSource.UnloadFile += (object sender, EventArgs e) =>
            {
                if (dsp != 0)
                {
                    Bass.BASS_ChannelRemoveDSP(audioSource, dsp);
                    // Zeroing the handle keeps a repeated unload from removing the DSP again.
                    dsp = 0;
                }
            };
        }

        /// <summary>
        /// BASS DSP callback: length is in bytes, and the block is copied into a work buffer,
        /// processed, and written back in place. The three cases repeat the same steps for bytes,
        /// shorts and floats; any other BitDepth leaves the block unchanged.
        /// </summary>
        public void dspproc(int handle, int channel, IntPtr buffer, int length, IntPtr user)
        {
            switch (audioSource.Info.BitDepth)
            {
                case 8:
                    int dataLength = length;
                    // Oversized blocks are neither shifted nor allowed to advance the carry-over
                    // arrays.
                    if (dataLength > buffer8.Length)
                        return;
                    if (mode != 0)
                    {
                        int step8 = 0;
                        // Mode 1 tries -90, 0 and 90; mode 2 tries -90, -30, 30 and 90; mode 3
                        // tries 13 angles, 15 degrees apart.
                        switch (mode)
                        {
                            case 1:
                                step8 = 90;
                                break;
                            case 2:
                                step8 = 60;
                                break;
                            case 3:
                                step8 = 15;
                                break;
                        }
                        Marshal.Copy(buffer, buffer8, 0, dataLength);
                        int optAlpha = 0;
                        // The first comparable score beats Double.MinValue; later angles replace
                        // it only when strictly higher, so ties keep the more negative angle. A
                        // NaN score never wins, and if every score is NaN, optAlpha stays 0.
                        double optLevel = Double.MinValue;
                        for (int alpha = -90; alpha <= 90; alpha += step8)
                        {
                            // Each trial starts from the untouched native block because move8
                            // rewrites buffer8 in place. Trials read prev* and overwrite last*,
                            // but the final move below overwrites last* again, so the carried
                            // state advances once per block.
                            Marshal.Copy(buffer, buffer8, 0, dataLength);
                            move8(buffer8, dataLength, alphaToShift(alpha));
                            double level = getLevel8(buffer8, dataLength);
                            if (level > optLevel)
                            {
                                optAlpha = alpha;
                                optLevel = level;
                            }
                        }
                        this.optAlpha = optAlpha;
                        shift = alphaToShift(optAlpha);
                    }
                    // In Mode 0 this reads the alpha field; the loop's alpha is a local that
                    // shadows it only inside the sweep.
                    if (mode == 0)
                        shift = alphaToShift(alpha);
                    // Final pass: a fresh copy of the block, shifted by the chosen amount.
                    Marshal.Copy(buffer, buffer8, 0, dataLength);
                    move8(buffer8, dataLength, shift);
                    // Copied only after the final move, so the next block starts with the tails of
                    // the shift actually written out rather than those of a trial.
                    Array.Copy(lastBlock8, prevBlock8, prevBlock8.Length);
                    Array.Copy(lastBlocks8, prevBlocks8, prevBlocks8.Length);
                    Marshal.Copy(buffer8, 0, buffer, dataLength);
                    return;
                case 16:
                    // Two bytes per 16-bit sample, so len16 counts samples across all channels.
                    int len16 = length / 2;
                    if (len16 > buffer16.Length)
                        return;
                    if (mode != 0)
                    {
                        int step16 = 0;
                        switch (mode)
                        {
                            case 1:
                                step16 = 90;
                                break;
                            case 2:
                                step16 = 60;
                                break;
                            case 3:
                                step16 = 15;
                                break;
                        }
                        Marshal.Copy(buffer, buffer16, 0, len16);
                        int optAlpha = 0;
                        double optLevel = Double.MinValue;
                        // Same sweep as the 8-bit case, scored by getLevel16.
                        for (int alpha = -90; alpha <= 90; alpha += step16)
                        {
                            Marshal.Copy(buffer, buffer16, 0, len16);
                            move16(buffer16, len16, alphaToShift(alpha));
                            double level = getLevel16(buffer16, len16);
                            if (level > optLevel)
                            {
                                optAlpha = alpha;
                                optLevel = level;
                            }
                        }
                        this.optAlpha = optAlpha;
                        shift = alphaToShift(optAlpha);
                    }
                    if (mode == 0)
                        shift = alphaToShift(alpha);
                    // Same final pass as the 8-bit case: a fresh copy, the chosen shift, tails
                    // handed on, and len16 shorts written back.
                    Marshal.Copy(buffer, buffer16, 0, len16);
                    move16(buffer16, len16, shift);
                    Array.Copy(lastBlock16, prevBlock16, prevBlock16.Length);
                    Array.Copy(lastBlocks16, prevBlocks16, prevBlocks16.Length);
                    Marshal.Copy(buffer16, 0, buffer, len16);
                    return;
                case 32:
                    // Float samples take four bytes each.
                    int len32 = length / 4;
                    if (len32 > buffer32.Length)
                        return;
                    if (mode != 0)
                    {
                        int step32 = 0;
                        switch (mode)
                        {
                            case 1:
                                step32 = 90;
                                break;
                            case 2:
                                step32 = 60;
                                break;
                            case 3:
                                step32 = 15;
                                break;
                        }
                        Marshal.Copy(buffer, buffer32, 0, len32);
                        int optAlpha = 0;
                        double optLevel = Double.MinValue;
                        // Same sweep again, scored by getLevel32.
                        for (int alpha = -90; alpha <= 90; alpha += step32)
                        {
                            Marshal.Copy(buffer, buffer32, 0, len32);
                            move32(buffer32, len32, alphaToShift(alpha));
                            double level = getLevel32(buffer32, len32);
                            if (level > optLevel)
                            {
                                optAlpha = alpha;
                                optLevel = level;
                            }
                        }
                        this.optAlpha = optAlpha;
                        shift = alphaToShift(optAlpha);
                    }
                    if (mode == 0)
                        shift = alphaToShift(alpha);
                    Marshal.Copy(buffer, buffer32, 0, len32);
                    move32(buffer32, len32, shift);
                    Array.Copy(lastBlock32, prevBlock32, prevBlock32.Length);
                    Array.Copy(lastBlocks32, prevBlocks32, prevBlocks32.Length);
                    Marshal.Copy(buffer32, 0, buffer, len32);
                    return;
            }
        }

        private double alphaToShift(int alpha)
        {
            // cos(270° - alpha) equals -sin(alpha), so the result is -maxShift × sin(alpha). At
            // 44100 Hz, alpha 30 gives about -0.802 and alpha -90 gives about +1.604. For alpha 0,
            // floating-point cos gives a tiny negative value, so move* takes its negative branch
            // with ix 0 and a negligible t.
            return audioSource.Info.SampleRate * Math.Cos((Math.PI / 180.0) * (180 - alpha + 90)) / 27500.0;
        }


        /// <summary>
        /// Working copy of one 8-bit block, allocated on load.
        /// </summary>
        private byte[] buffer8;

        /// <summary>
        /// Mean absolute value of the per-frame channel average, taken over the second half of the
        /// block only, with the 8-bit samples' offset of 128 taken off. Channels that line up add
        /// up, so a better-aligned direction scores higher.
        /// </summary>
        private double getLevel8(byte[] data, int dataLength)
        {
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            double ret = 0;
            for (int i = len / 2; i < len; i++)
            {
                int sum = 0;
                for (int j = 0; j < channels; j++)
                {
                    sum += data[i * channels + j] - 128;
                }
                // Integer division truncates toward zero, so -5 summed over 2 channels gives -2
                // and then 2.
                sum = sum / channels;
                sum = Math.Abs(sum);
                ret += sum;
            }
            // With fewer than two frames, len / 2 is 0, and the double division yields Infinity or
            // NaN instead of a mean.
            ret = ret / (len / 2);
            return ret;
        }

        /// <summary>
        /// Delays each channel by a channel-dependent number of frames. For shift &gt; 0, channel
        /// c is delayed by c * shift. Otherwise it is delayed by (channels - 1 - c) * |shift|,
        /// so the opposite end of the array gets the longest delay. The whole part of the delay
        /// moves frames, and the fractional part t is applied by linear interpolation. Frames
        /// pushed past the block end go to lastBlocks / lastBlock. The start of the block is filled
        /// from prevBlocks / prevBlock, the tail kept from the previous block.
        /// </summary>
        private void move8(byte[] data, int dataLength, double shift)
        {
            int i;
            // Cleared on every call, trials included, so each channel's column holds only what
            // this call pushes past the block end.
            for (i = 0; i < lastBlocks8.Length; i++)
                lastBlocks8[i] = 0;
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            int blockLen = lastBlocks8.Length / channels;
            // This return comes after the clear, so the next block's prevBlocks8 is all zero while
            // prevBlock8 keeps its earlier values.
            if (len <= 1)
                return;
            double t;
            if (shift > 0)
            {
                for (int c = 0; c < channels; c++)
                {
                    // Channel 0 gets x = 0. With shift 0.8, channel 3 gets x = 2.4, so ix = 2
                    // whole frames and t = 2.4 % 2 = 0.4.
                    double x = c * shift;
                    int ix = (int)x;
                    // For ix ≥ 1, x % ix is the fractional part because ix ≤ x < ix + 1; when ix
                    // is 0, x itself is below 1.
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks8[(j + ix) * channels + c] = lastBlocks8[j * channels + c];
                        // Walking backwards reads each frame before the move by ix overwrites it.
                        // The last ix frames land in lastBlocks8 at frames 0 to ix - 1, and the
                        // first ix positions take the previous block's tail once their own frames
                        // have moved on.
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks8[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks8[j * channels + c];
                        }
                    }
                    // Saved before the one-frame step so the last output frame can blend toward
                    // it; dspproc later copies it into prevBlock8 for the next block.
                    lastBlock8[c] = data[(len - 1) * channels + c];
                    // One more frame of delay, using prevBlock for the first frame, followed by
                    // interpolation toward the next frame by 1 - t. Together these give a delay of
                    // ix + t frames.
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] = data[(j - 1) * channels + c];
                    }
                    data[c] = prevBlock8[c];
                    for (int j = 0; j < len - 1; j++)
                    {
                        // Ascending order reads data[j + 1] before it changes, so each output
                        // becomes t × earlier + (1 - t) × later frame; t 0.4 gives 0.4 and 0.6.
                        data[j * channels + c] += (byte)Math.Round((1 - t) * (data[(j + 1) * channels + c] - data[j * channels + c]));
                    }
                    data[(len - 1) * channels + c] += (byte)Math.Round((1 - t) * (lastBlock8[c] - data[(len - 1) * channels + c]));
                }
            }
            else
            {
                for (int c = 0; c < channels; c++)
                {
                    // Mirror of the branch above: channel channels-1 gets x = 0, and channel 0
                    // gets the longest delay. With 6 channels and shift -0.7, channel 0 gets x =
                    // 3.5, so ix = 3 and t = 0.5.
                    double x = Math.Abs(c - (channels - 1)) * -shift;
                    int ix = (int)x;
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks8[(j + ix) * channels + c] = lastBlocks8[j * channels + c];
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks8[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks8[j * channels + c];
                        }
                    }
                    lastBlock8[c] = data[(len - 1) * channels + c];
                    // Walking backwards keeps data[j - 1] unchanged when read, which gives t ×
                    // earlier + (1 - t) × current. This is the same blend the positive branch
                    // reaches with its extra one-frame step.
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] += (byte)Math.Round(t * (data[(j - 1) * channels + c] - data[j * channels + c]));
                    }
                    // The first frame blends toward prevBlock8, the previous block's last frame
                    // after its whole-frame shift.
                    data[c] += (byte)Math.Round(t * (prevBlock8[c] - data[c]));
                }
            }
        }


        /// <summary>
        /// Same score as getLevel8, but 16-bit samples are signed, so no offset is removed; an int
        /// holds the sum of up to 65536 shorts without overflow.
        /// </summary>
        private double getLevel16(short[] data, int dataLength)
        {
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            double ret = 0;
            for (int i = len / 2; i < len; i++)
            {
                int sum = 0;
                for (int j = 0; j < channels; j++)
                {
                    sum += data[i * channels + j];
                }
                sum = sum / channels;
                sum = Math.Abs(sum);
                ret += sum;
            }
            ret = ret / (len / 2);
            return ret;
        }

        private short[] buffer16;

        /// <summary>
        /// Same steps as move8 on 16-bit samples, with each rounded difference cast to short before
        /// it is added.
        /// </summary>
        private void move16(short[] data, int dataLength, double shift)
        {
            int i;
            for (i = 0; i < lastBlocks16.Length; i++)
                lastBlocks16[i] = 0;
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            int blockLen = lastBlocks16.Length / channels;
            // As in move8, a block of one frame or less returns after the clear.
            if (len <= 1)
                return;
            double t;
            if (shift > 0)
            {
                for (int c = 0; c < channels; c++)
                {
                    double x = c * shift;
                    int ix = (int)x;
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks16[(j + ix) * channels + c] = lastBlocks16[j * channels + c];
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks16[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks16[j * channels + c];
                        }
                    }
                    lastBlock16[c] = data[(len - 1) * channels + c];
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] = data[(j - 1) * channels + c];
                    }
                    data[c] = prevBlock16[c];
                    for (int j = 0; j < len - 1; j++)
                    {
                        data[j * channels + c] += (short)Math.Round((1 - t) * (data[(j + 1) * channels + c] - data[j * channels + c]));
                    }
                    // The last frame blends toward lastBlock16, the frame that sat at the end
                    // before the one-frame step.
                    data[(len - 1) * channels + c] += (short)Math.Round((1 - t) * (lastBlock16[c] - data[(len - 1) * channels + c]));
                }
            }
            else
            {
                for (int c = 0; c < channels; c++)
                {
                    double x = Math.Abs(c - (channels - 1)) * -shift;
                    int ix = (int)x;
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks16[(j + ix) * channels + c] = lastBlocks16[j * channels + c];
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks16[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks16[j * channels + c];
                        }
                    }
                    lastBlock16[c] = data[(len - 1) * channels + c];
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] += (short)Math.Round(t * (data[(j - 1) * channels + c] - data[j * channels + c]));
                    }
                    // The first frame blends toward prevBlock16, the previous block's last frame.
                    data[c] += (short)Math.Round(t * (prevBlock16[c] - data[c]));
                }
            }
        }



        /// <summary>
        /// Same score as getLevel16, but summed in double, so the per-frame average keeps its
        /// fraction.
        /// </summary>
        private double getLevel32(float[] data, int dataLength)
        {
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            double ret = 0;
            for (int i = len / 2; i < len; i++)
            {
                double sum = 0;
                for (int j = 0; j < channels; j++)
                {
                    sum += data[i * channels + j];
                }
                sum = sum / channels;
                sum = Math.Abs(sum);
                ret += sum;
            }
            ret = ret / (len / 2);
            return ret;
        }

        private float[] buffer32;

        /// <summary>
        /// Same steps as move8 on float samples; the blends are not rounded, so fractional delays
        /// keep their precision.
        /// </summary>
        private void move32(float[] data, int dataLength, double shift)
        {
            int i;
            for (i = 0; i < lastBlocks32.Length; i++)
                lastBlocks32[i] = 0;
            int channels = audioSource.Info.Channels;
            int len = dataLength / channels;
            int blockLen = lastBlocks32.Length / channels;
            if (len <= 1)
                return;
            double t;
            if (shift > 0)
            {
                for (int c = 0; c < channels; c++)
                {
                    double x = c * shift;
                    int ix = (int)x;
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks32[(j + ix) * channels + c] = lastBlocks32[j * channels + c];
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks32[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks32[j * channels + c];
                        }
                    }
                    lastBlock32[c] = data[(len - 1) * channels + c];
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] = data[(j - 1) * channels + c];
                    }
                    data[c] = prevBlock32[c];
                    for (int j = 0; j < len - 1; j++)
                    {
                        data[j * channels + c] += (float)((1 - t) * (data[(j + 1) * channels + c] - data[j * channels + c]));
                    }
                    // The last frame blends toward lastBlock32, the frame that sat at the end
                    // before the one-frame step.
                    data[(len - 1) * channels + c] += (float)((1 - t) * (lastBlock32[c] - data[(len - 1) * channels + c]));
                }
            }
            else
            {
                for (int c = 0; c < channels; c++)
                {
                    double x = Math.Abs(c - (channels - 1)) * -shift;
                    int ix = (int)x;
                    if (ix != 0)
                        t = x % ix;
                    else
                        t = x;
                    if (ix != 0)
                    {
                        for (int j = blockLen - 1 - ix; j >= 0; j--)
                            lastBlocks32[(j + ix) * channels + c] = lastBlocks32[j * channels + c];
                        for (int j = len - 1; j >= 0; j--)
                        {
                            if (j + ix >= len)
                                lastBlocks32[(j + ix - len) * channels + c] = data[j * channels + c];
                            else
                                data[(j + ix) * channels + c] = data[j * channels + c];
                            if (j < ix)
                                data[j * channels + c] = prevBlocks32[j * channels + c];
                        }
                    }
                    lastBlock32[c] = data[(len - 1) * channels + c];
                    for (int j = len - 1; j > 0; j--)
                    {
                        data[j * channels + c] += (float)(t * (data[(j - 1) * channels + c] - data[j * channels + c]));
                    }
                    // A fraction t of a frame toward prevBlock32, the previous block's last frame,
                    // completes the negative-shift delay.
                    data[c] += (float)(t * (prevBlock32[c] - data[c]));
                }
            }
        }

    }
}
