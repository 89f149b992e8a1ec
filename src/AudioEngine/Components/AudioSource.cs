/*
 * Wraps one BASS stream handle for a single audio file. Load opens the file through the generic
 * loader or the FLAC add-on, reads its format into Info, rejects unsupported bit depths and
 * channel counts, and reopens 32-bit files as float streams. The handle drives Loaded, Position
 * and the typed GetData readers. It also converts implicitly to int. LoadFile is raised after a
 * successful load, and UnloadFile when a supported stream is released.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Flac;
using Xmc.Framework;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    /// <summary>
    /// AudioSource
    /// Simple access(load/unload) for audio source basing on Bass audio system library
    /// </summary>
    internal class AudioSource
    {
        private Un4seen.Bass.BASSFlag flag;
        /// <summary>
        /// Zero means no stream is open; Loaded, Position and unload all test it.
        /// </summary>
        private int streamHandle;
        public readonly AudioInfo Info;

        public event EventHandler LoadFile;
        public event EventHandler UnloadFile;

        public bool Loaded { get { return streamHandle != 0; } }
        public long Position 
        {
            get
            {
                if (streamHandle == 0) 
                    return 0;
                    
                // BASS reports the position in bytes, so dividing by bytes per sample gives a
                // sample count over all channels. For example, byte 4000 of a 16-bit stream is
                // sample 2000.
                long position = Bass.BASS_ChannelGetPosition(streamHandle) / 
                    (Info.BitDepth / 8);

                // BASS signals an error with a negative result, which is reported as 0.
                if (position < 0)
                    return 0;
                
                return position;
            }

            set
            {
                if (streamHandle == 0) return;
                if (value < 0) return;

                Bass.BASS_ChannelSetPosition(streamHandle, 
                    Info.BitDepth / 8 * value);
            }
        }

        public static implicit operator int(AudioSource audioSource)
        {
            return audioSource.streamHandle;
        }
        
        internal AudioSource(bool isRuntimeSource)
		{
			// A runtime source gets a playable stream. Any other source is created as a prescanned
			// decoding channel, which is read through GetData rather than played.
			flag = isRuntimeSource ? BASSFlag.BASS_DEFAULT :
			    BASSFlag.BASS_DEFAULT | BASSFlag.BASS_STREAM_PRESCAN | 
			    BASSFlag.BASS_STREAM_DECODE;

            Info = new AudioInfo();
        }

        protected virtual void OnLoadFile()
        {
            if (LoadFile != null)
                LoadFile(this, EventArgs.Empty);
        }

        protected virtual void OnUnloadFile()
        {
            if (UnloadFile != null)
                UnloadFile(this, EventArgs.Empty);
        }

        public bool Load(string path)
        {
            if (streamHandle != 0)
                unload();
            
            // Tries the generic loader first and the FLAC add-on second. The float flag of an earlier
            // 32-bit file is dropped first.
            flag &= ~BASSFlag.BASS_SAMPLE_FLOAT;
            streamHandle = Bass.BASS_StreamCreateFile(path, 0, 0, flag);
            
            if (streamHandle == 0) 
                streamHandle = BassFlac.BASS_FLAC_StreamCreateFile(path, 0, 0, flag);
            
            if (streamHandle == 0) 
                return false;
                
            Info.Load(this);
            
            int channels = Info.Channels;
            
            if ((Info.BitDepth != 8 && Info.BitDepth != 16 && Info.BitDepth != 32) ||
                (channels != 1 && channels != 2 && channels != 4 &&  channels != 6 && channels != 8))
            {
                // Info still describes the rejected format here, so unload frees the stream
                // without raising UnloadFile.
                unload();
                return false;
            }
            
            // A 32-bit file is opened again as a float stream.
            if (Info.BitDepth == 32)
            {
                // This unload raises UnloadFile for the valid 32-bit stream before LoadFile is
                // raised for the float one. If the reopen fails, Load returns false with no stream
                // open.
                unload();
            
                flag |= BASSFlag.BASS_SAMPLE_FLOAT;
                
                streamHandle = Bass.BASS_StreamCreateFile(path, 0, 0, flag);
                
                if (streamHandle == 0) 
                    streamHandle = BassFlac.BASS_FLAC_StreamCreateFile(path, 0, 0, flag);
                
                if (streamHandle == 0) 
                    return false;
                    
                Info.Load(this);
            }
            
            OnLoadFile();

            return true;
        }

        public int GetData(byte[] data, int length)
        {
            if (Info.BitDepth != 8)
                return 0;
                
            // At 8 bits bytes and samples are the same, so the byte count from BASS is returned
            // unchanged, including -1 on error.
            int position = Bass.BASS_ChannelGetData(streamHandle, data, length);
            
            return position;
        }

        public int GetData(short[] data, int length)
        {
            if (Info.BitDepth != 16)
                return 0;
                
            // length counts 16-bit samples while BASS counts bytes, so it is doubled going in and
            // halved coming out. An error result of -1 becomes 0 after the integer division.
            int position = Bass.BASS_ChannelGetData(streamHandle, data, length * 2);
            
            return position / 2;
        }

        public int GetData(float[] data, int length)
        {
            if (Info.BitDepth != 32)
                return 0;
                
            int position = Bass.BASS_ChannelGetData(streamHandle, data, length * 4);
            
            return position / 4;
        }

        private bool unload()
        {
            if (streamHandle == 0) return false;
                
            // Errors from BASS while stopping or freeing are swallowed, so the state below is
            // still reset.
            try
            {
                Bass.BASS_ChannelStop(streamHandle);
                Bass.BASS_StreamFree(streamHandle);
            }
            
            catch (Exception) {}

            // UnloadFile is raised only for a stream whose format passed the check in Load.
            // Listeners are therefore never told about unloading a file they were never told was
            // loaded.
            bool raiseEvent = true;

            int channels = Info.Channels;
            
            if ((Info.BitDepth != 8 && Info.BitDepth != 16 && Info.BitDepth != 32) ||
                (channels != 1 && channels != 2 && channels != 4 &&  channels != 6 && channels != 8))
            {
                raiseEvent = false;
            }
            
            Info.Reset();
            streamHandle = 0;
            
            if (raiseEvent) OnUnloadFile();
            
            return true;
        }

        /// <summary>
        /// Releases the stream if the object is collected while still loaded; UnloadFile may then
        /// be raised on the finalizer thread.
        /// </summary>
        ~AudioSource()
        {
            unload();
        }
    }
}
