/*
 * Hooks a BASS DSP callback onto the stream's channel so GetData subscribers can read and edit
 * each block of audio in place. Each callback copies the native buffer into a new float array,
 * raises GetData with that array, its length and the index of its first value, then copies the
 * array back over the native buffer. The DSP is detached when the stream raises Disposing.
 */
using Minolio.SoundProcessor.Model.AudioEngine;
using static Minolio.SoundProcessor.Common.Handlers;
using System;
using Un4seen.Bass;
using System.Runtime.InteropServices;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class AudioDataFlow : AudioComponent
    {
        
        public delegate void GetDataEventHandler(float[] data, int dataLength, long streamPosition);
        public event GetDataEventHandler GetData;

        /// <summary>
        /// Held in a field so the delegate passed to native code stays reachable for as long as the
        /// DSP is set.
        /// </summary>
        DSPPROC dspProc;
        int dsp;

        protected void OnGetData(float[] data, int dataLength, long streamPosition)
        {
            if (GetData != null)
                GetData(data, dataLength, streamPosition);
        }

        public AudioDataFlow(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
            dspProc = new DSPPROC(dspMethod);
            // Priority 10 for this DSP; a nonzero handle is what the Disposing handler checks
            // before removing it.
            dsp = Bass.BASS_ChannelSetDSP(this.audioStream, dspProc, IntPtr.Zero, 10);
            this.audioStream.Disposing += (sender, e) =>
            {
                if (dsp != 0)
                {
                    Bass.BASS_ChannelRemoveDSP(audioStream, dsp);
                    dsp = 0;
                }
            };
        }

        void dspMethod(int handle, int channel, IntPtr buffer, int length, IntPtr user)
        {
            // Bytes over 4 gives the count of 4-byte float values in the block, across all
            // channels.
            int samplesCount = length / 4;
            // The decode position already points past this block, so subtracting the block's count
            // gives the index of its first value; decode byte 8192 with a 4096-byte block gives
            // 2048 - 1024 = 1024.
            long streamPosition = Bass.BASS_ChannelGetPosition(audioStream, BASSMode.BASS_POS_DECODE) / 4 - samplesCount;

            float[] samples = new float[samplesCount];

            Marshal.Copy(buffer, samples, 0, samplesCount);
            OnGetData(samples, samplesCount, streamPosition);
            // Copying back is what lets handler edits reach the output; without it changes to
            // samples are lost.
            Marshal.Copy(samples, 0, buffer, samplesCount);
        }

        void processData(float[] data)
        {

        }

        void mixData(float[] data)
        {
            for (int i = 0; i < data.Length;)
            {
                float sum = 0;
                for (int j = 0; j < info.Channels; j++)
                    sum += data[i + j];
                sum /= info.Channels;
                data[i] = sum;
                i += info.Channels;
            }
        }
    }
}
