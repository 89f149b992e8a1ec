/*
 * Assembles an offline processing chain: one audio source built with a false flag, then a filter,
 * equalizer, noise reduction, AGC, compressor, direction control, mixer, writer and speech
 * recognizer, each given that same source, so all of them act on whatever it has loaded.
 */
using Minolio.SoundProcessor.AudioEngine.Components;

namespace Minolio.SoundProcessor.AudioEngine
{
    internal class Offtime
    {
        public readonly AudioSource AudioSource;
        public readonly LPF LowPassFilter;
        public readonly EQ Equalizer;
        public readonly NR NR;
        public readonly AGC AGC;
        public readonly Compressor Compressor;
        public readonly DirectionControl DirectionControl;
        public readonly Mixer Mixer;
        public readonly AudioWriter AudioWriter;
        public readonly SpeechRecognizer SpeechRecognizer;

        /// <summary>
        /// The source is created first because every other component takes it as its constructor
        /// argument; AudioEnvironment.Load fills it from a path only after construction.
        /// </summary>
        internal Offtime()
        {
            AudioSource = new AudioSource(false);
            LowPassFilter = new LPF(AudioSource);
            Equalizer = new EQ(AudioSource);
            NR = new NR(AudioSource);
            AGC = new AGC(AudioSource);
            Compressor = new Compressor(AudioSource);
            DirectionControl = new DirectionControl(AudioSource);
            Mixer = new Mixer(AudioSource);
            AudioWriter = new AudioWriter(AudioSource);
            SpeechRecognizer = new SpeechRecognizer(AudioSource);
        }
    }
}
