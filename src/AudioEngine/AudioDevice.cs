/*
 * Starts and stops the BASS audio library. Init registers it, opens the current device at 44100 Hz
 * for the given window handle, and then loads the FX and FLAC add-ons. Deinit frees BASS and the
 * FX add-on.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Flac;
using Un4seen.Bass.Misc;

namespace Minolio.SoundProcessor.AudioEngine
{
    public static class AudioDevice
    {
        public static bool Init(IntPtr winHandle)
        {
            BassNet.Registration("registered.user@mail.example", "BASS_REGISTRATION_KEY");

            // The && chain short-circuits, so if the device fails to open the add-ons are never
            // loaded and Init returns false.
            if (Bass.BASS_Init(Bass.BASS_GetDevice(), 44100, BASSInit.BASS_DEVICE_DEFAULT, winHandle) && BassFx.LoadMe() && BassFlac.LoadMe())
            {
                return true;
            }
            return false;
        }

        public static bool Deinit()
        {
            return Bass.BASS_Free() && BassFx.FreeMe();
        }
    }
}
