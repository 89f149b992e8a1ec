/*
 * Serves a stream's reads from a large float buffer filled by a second AudioFileStream on the same
 * file. When a request falls outside the buffer minus bufferPadding at either end, the buffer is
 * refilled starting bufferPadding before the request. UpdatedBuffer subscribers get the new buffer
 * and may change it before any value is copied out. For an AudioOutputStream the request starts at
 * the decode position minus its length; for an AudioFileStream it starts at the stream's Position,
 * which is moved past the copied values.
 */
using Minolio.SoundProcessor.Model.AudioEngine;
using static Minolio.SoundProcessor.Common.Handlers;
using System;
using Un4seen.Bass;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class BufferedReading : AudioComponent
    {

        readonly AudioFileStream backgroundAudioFileStream;

        float[] buffer;
        int bufferDataLength;
        long bufferDataPosition;
        int bufferPadding;

        public event StreamDataHandler UpdatedBuffer;
        protected virtual void OnUpdatedBuffer(float[] data, int dataLength, long streamPosition)
        {
            if (UpdatedBuffer != null)
                UpdatedBuffer(data, dataLength, streamPosition);
        }

        public BufferedReading(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
            backgroundAudioFileStream = new AudioFileStream(this.info.FileName);
            this.audioStream.Disposing += (sender, e) =>
            {
                backgroundAudioFileStream.Dispose();
            };
            // Default of 5 seconds of frames, replaced by Init.
            buffer = new float[5 * this.info.SampleRate * this.info.Channels];
        }

        /// <summary>
        /// Sets the real buffer size and padding; until it is called the padding is 0.
        /// </summary>
        public void Init(int bufferSize, int bufferPadding)
        {
            buffer = new float[bufferSize];
            this.bufferPadding = bufferPadding;
        }

        public int ReadData(float[] data, int dataLength)
        {
            long currentPosition = 0;
            if (audioStream.GetType() == typeof(AudioOutputStream))
                currentPosition = audioStream.DecodingPosition - dataLength;
            if (audioStream.GetType() == typeof(AudioFileStream))
                currentPosition = audioStream.Position;

            // The first read at position 0 with padding 2048 finds 0 < 2048 and refills from
            // -2048.
            if (currentPosition < bufferDataPosition + bufferPadding ||
       currentPosition + dataLength > bufferDataPosition + bufferDataLength - bufferPadding)
            {
                bufferDataPosition = currentPosition - bufferPadding;
                // A negative start can't be read, so reading begins at 0 and the buffer is shifted
                // below.
                backgroundAudioFileStream.Position = bufferDataPosition < 0 ? 0 : bufferDataPosition;
                bufferDataLength = Bass.BASS_ChannelGetData(backgroundAudioFileStream, buffer, buffer.Length * 4) / 4;

                int paddingSum = 0;
                // Moves the read values right by bufferPadding and zeroes the front. With 10000
                // values read and padding 2048, slots 0 to 2047 become zero and 2048 to 9999 hold
                // read values 0 to 7951. The last 2048 read values fall off the end, and the
                // counted length drops to 7952.
                if (bufferDataPosition < 0)
                {
                    for (int i = bufferDataLength - 1; i >= 0; i--)
                    {
                        if (i >= bufferPadding)
                        {
                            buffer[i] = buffer[i - bufferPadding];
                            if (bufferDataLength - i <= bufferPadding)
                                paddingSum++;
                        }
                        else
                            buffer[i] = 0;
                    }
                    bufferDataLength -= paddingSum;
                }

                OnUpdatedBuffer(buffer, bufferDataLength, bufferDataPosition);
            }

            // Values buffered from currentPosition on, capped at the request: buffer at -2048
            // holding 7952 values with a request at 0 gives start 5904, then min(5904,
            // dataLength).
            int start = (int)(bufferDataPosition + bufferDataLength - currentPosition);
            if (start < 0)
                start = 0;
            int length = start < dataLength ? start : dataLength;
            // The source offset is the request's distance into the buffer, bufferPadding right
            // after a refill.
            Array.Copy(buffer, currentPosition - bufferDataPosition, data, 0, length);

            // Advances the file stream by what was copied, so the next read carries on from there.
            if (audioStream.GetType() == typeof(AudioFileStream))
                audioStream.Position = currentPosition + length;

            // Can be less than dataLength near the end of the data, and 0 past it.
            return length;
        }
    }
}
