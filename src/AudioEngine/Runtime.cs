/*
 * Assembles the live playback chain: one audio source built with a true flag, a player, and a
 * filter, equalizer, noise reduction, AGC, compressor, direction control and mixer, each
 * constructed over that same shared source.
 */
using System.IO;

using Minolio.SoundProcessor.AudioEngine.Components;

namespace Minolio.SoundProcessor.AudioEngine
{
    internal class Runtime
    {
        public readonly AudioPlayer AudioPlayer;
        public readonly AudioSource AudioSource;
        public readonly LPF LPF;
        public readonly EQ EQ;
        public readonly NR NR;
        public readonly AGC AGC;
        public readonly Compressor Compressor;
        public readonly DirectionControl DirectionControl;
        public readonly Mixer Mixer;

        private string currentDir;

        internal Runtime()
        {
            // Reads the full path of the process's main executable and keeps only its directory
            // part, once per instance.
            currentDir = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            AudioSource = new AudioSource(true);
            AudioPlayer = new AudioPlayer(AudioSource);
            LPF = new LPF(AudioSource);
            EQ = new EQ(AudioSource);
            NR = new NR(AudioSource);
            AGC = new AGC(AudioSource);
            Compressor = new Compressor(AudioSource);
            DirectionControl = new DirectionControl(AudioSource);
            Mixer = new Mixer(AudioSource);
        }
    }
}
