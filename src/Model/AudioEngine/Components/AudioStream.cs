/*
 * Wraps a BASS stream opened from a file, trying the general loader first and the FLAC add-on
 * second, and throwing FormatException if both fail. The implicit int conversion lets an instance
 * be passed wherever a BASS handle is expected. Position and DecodingPosition count 4-byte values
 * (bytes / 4) and read as 0 with no handle or a negative result. GettingData and GotData are
 * raised by subclasses. Disposing fires before the handle is freed, so components can still remove
 * their effects and DSPs from a live channel.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Flac;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal abstract class AudioStream : IDisposable
    {
        public delegate int GettingDataEventHandler(float[] data, int dataLength);
        public event GettingDataEventHandler GettingData;

        public delegate void GotDataEventHandler(float[] data, int dataLength);
        public event GotDataEventHandler GotData;

        public event EventHandler Disposing;

        protected int streamHandle;

        /// <summary>
        /// Every Bass call in the components passes the AudioStream object itself through this
        /// conversion.
        /// </summary>
        public static implicit operator int(AudioStream audioStream)
        {
            return audioStream.streamHandle;
        }

        string path;
        BASSFlag flags;
        bool disposed;

        public long Position
        {
            get
            {
                if (streamHandle == 0)
                    return 0;
                // A negative return from BASS, as on error, is reported as 0.
                long pos = Bass.BASS_ChannelGetPosition(streamHandle) / 4;
                if (pos <= 0)
                    return 0;
                return pos;
            }
            set
            {
                if (streamHandle == 0)
                    return;
                if (value < 0)
                    return;
                // Converts back to bytes; negative values and a missing handle are ignored without
                // error.
                Bass.BASS_ChannelSetPosition(streamHandle, 4 * value);
            }
        }

        public long DecodingPosition
        {
            get
            {
                if (streamHandle == 0)
                    return 0;
                // The decode position can run ahead of the playback position that Position
                // reports.
                long pos = Bass.BASS_ChannelGetPosition(streamHandle, BASSMode.BASS_POS_DECODE) / 4;
                if (pos <= 0)
                    return 0;
                return pos;
            }
        }

        public AudioStream(string path, BASSFlag flags)
        {
            this.path = path;
            this.flags = flags;

            try
            {
                streamHandle = Bass.BASS_StreamCreateFile(path, 0, 0, flags);
                if (streamHandle == 0)
                    streamHandle = BassFlac.BASS_FLAC_StreamCreateFile(path, 0, 0, flags);

                if (streamHandle == 0)
                    throw new FormatException("The file format is not supported");

            }
            catch (Exception ex)
            {
                // With no handle yet, Dispose only raises Disposing and marks the object disposed.
                this.Dispose();
                throw ex;
            }
        }

        protected virtual int OnGettingData(float[] data, int dataLength)
        {
            if (GettingData != null)
                return GettingData(data, dataLength);
            else
                return 0;
        }

        protected virtual void OnGotData(float[] data, int dataLength)
        {
            if (GotData != null)
                GotData(data, dataLength);
        }

        protected void OnDisposing()
        {
            if (Disposing != null)
                Disposing(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Guard makes repeated calls do nothing, so Disposing fires once and the handle is
            // freed once.
            if (!disposed)
            {
                OnDisposing();

                if (streamHandle != 0)
                {
                    Bass.BASS_ChannelStop(streamHandle);
                    Bass.BASS_StreamFree(streamHandle);
                }

                disposed = true;
            }
        }
    }
}
