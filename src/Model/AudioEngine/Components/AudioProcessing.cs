/*
 * Builds the processing chain for a stream: the stream's GettingData requests are answered by a
 * BufferedReading, which refills a large buffer from a second stream on the same file. On each
 * refill the whole buffer passes through DC, Mixer, NR and AGC in that order, so processing runs
 * once per refill rather than once per requested block. The four processors are also kept in
 * AudioProcessors.
 */
using System.Collections.Generic;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using Minolio.SoundProcessor.Model.AudioEngine;
using System.Windows.Forms;
using Minolio.SoundProcessor.Model;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class AudioProcessing : AudioComponent
    {
        public readonly List<AudioProcessor> AudioProcessors;
        public readonly BufferedReading BufferedReading;
        public readonly DC DC;
        public readonly Mixer Mixer;
        public readonly NR NR;
        public readonly AGC AGC;

        public AudioProcessing(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
            AudioProcessors = new List<AudioProcessor>();
            this.audioStream.GettingData += audioStream_GettingData;

            BufferedReading = new BufferedReading(this.info, this.audioStream);
            // Buffer of 5 seconds of frames, rounded down to a multiple of 2048, times channels;
            // padding is 1024 frames. At 44100 Hz stereo: 220500 / 2048 = 107, 107 * 2048 * 2 =
            // 438272 values, padding 2048.
            BufferedReading.Init(5 * this.info.SampleRate / 2048 * 2048 * this.info.Channels, 2048 * this.info.Channels / 2);

            DC = new DC(this.info, this.audioStream);
            AudioProcessors.Add(DC);

            Mixer = new Mixer(this.info, this.audioStream);
            AudioProcessors.Add(Mixer);

            NR = new NR(this.info, this.audioStream);
            AudioProcessors.Add(NR);

            AGC = new AGC(this.info, this.audioStream);
            AudioProcessors.Add(AGC);

            // Subscribed after all four processors exist, since the handler calls each of them.
            BufferedReading.UpdatedBuffer += BufferedReading_UpdatedBuffer;
        }

        private void BufferedReading_UpdatedBuffer(float[] data, int dataLength, long streamPosition)
        {
            DC.ProcessData(data, dataLength, streamPosition);
            Mixer.ProcessData(data, dataLength, streamPosition);
            NR.ProcessData(data, dataLength, streamPosition);
            AGC.ProcessData(data, dataLength, streamPosition);
            // Only for output streams with more than one channel: DC zeroes every channel but 0,
            // so when DC or Mixer is on, channel 0 is copied into channel 1 of each frame across
            // the whole buffer.
            if (audioStream.GetType() == typeof(AudioOutputStream) && info.Channels > 1)
            {
                if (DC.Enable || Mixer.Enable)
                    for (int i = 0; i < data.Length; )
                    {
                        data[i + 1] = data[i];
                        i += info.Channels;
                    }
            }
        }

        /// <summary>
        /// Returns the number of values copied, which BufferedReading limits to what its buffer
        /// holds.
        /// </summary>
        int audioStream_GettingData(float[] data, int dataLength)
        {
            return BufferedReading.ReadData(data, dataLength);
        }
    }
}
