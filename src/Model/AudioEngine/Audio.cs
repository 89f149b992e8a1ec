/*
 * Starts the BASS audio library and its FX and FLAC add-ons on the default output device, and
 * shuts them down again.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Flac;
using Minolio.SoundProcessor.Common;
using Minolio.SoundProcessor.Model.Components;

namespace Minolio.SoundProcessor.Model.AudioEngine
{
    /// <summary>
    /// Класс аудиофункций.
    /// </summary>
    static public class Audio
    {
        /// <summary>
        /// Инициализация аудиофункций.
        /// </summary>
        /// <param name="winHandle">Хендл окна главного управляющего окна.</param>
        static public void Init(IntPtr winHandle)
        {
            BassNet.Registration("registered.user@example.com", "REGISTRATION_KEY");

            // Device -1 picks the default output at 44100 Hz; on failure the BASS error code goes
            // into the exception message.
            if(!Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, winHandle))
            {
                throw new AudioDeviceProblemException(string.Format("Can't init audio device. Error code: {0}",
                    Bass.BASS_ErrorGetCode().ToString()));
            }

            // Add-ons load only after the device has started, since a failed init throws first.
            BassFx.LoadMe();
            BassFlac.LoadMe();
        }

        static public void Deinit()
        {
            try
            {
                // Add-ons are freed before the core, the reverse of Init; any exception is
                // swallowed.
                BassFlac.FreeMe();
                BassFx.FreeMe();
                Bass.BASS_Free();
            }
            catch
            {
            }
        }
    }
}
