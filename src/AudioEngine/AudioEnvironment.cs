namespace Minolio.SoundProcessor.AudioEngine
{
    /// <summary>
    /// Holds one live chain and one offline chain, each with its own AudioSource.
    /// </summary>
    internal class AudioEnvironment
    {
        public readonly Runtime Runtime;
        public readonly Offtime Offtime;

        public AudioEnvironment()
        {
            Runtime = new Runtime();
            Offtime = new Offtime();
        }

        /// <summary>
        /// The offline source loads first. If it fails, the live source is left untouched. If the
        /// live load then fails, the offline source stays loaded and false is returned.
        /// </summary>
        public bool Load(string path)
        {
            bool status = Offtime.AudioSource.Load(path);

            if (!status)
            {
                return status;
            }

            status = Runtime.AudioSource.Load(path);

            return status;
        }

        /// <summary>
        /// Builds a fresh environment and copies the file and each stage setting one by one. The
        /// Load results are not checked. A stage setting not copied here keeps the clone's default,
        /// so new settings must be added here to survive cloning.
        /// </summary>
        public AudioEnvironment Clone()
        {
            AudioEnvironment clone = new AudioEnvironment();

            clone.Runtime.AudioSource.Load(Runtime.AudioSource.Info.FileName); // runtime audio source
            clone.Offtime.AudioSource.Load(Offtime.AudioSource.Info.FileName); // offtime audio source
            clone.Runtime.LPF.CutOffFruquency = Runtime.LPF.CutOffFruquency; // runtime filter
            
            for (int i = 0; i < Runtime.EQ.Bands; i++) // runtime gains
            {
                clone.Runtime.EQ.SetGain(i, Runtime.EQ.GetGain(i)); 
            }

            clone.Runtime.NR.Level = Runtime.NR.Level; // runtime noise reduction
            clone.Runtime.AGC.MinLevel = Runtime.AGC.MinLevel; // runtime agc minlevel
            clone.Runtime.Compressor.Threshold = Runtime.Compressor.Threshold; // runtime compressor threshold
            clone.Runtime.DirectionControl.Mode = Runtime.DirectionControl.Mode; // runtime direction control mode
            clone.Runtime.DirectionControl.Alpha = Runtime.DirectionControl.Alpha; // runtime direction control alpha
            clone.Runtime.Mixer.Enabled = Runtime.Mixer.Enabled; // runtime mixer
            clone.Offtime.LowPassFilter.CutOffFruquency = Offtime.LowPassFilter.CutOffFruquency; // offtime filter

            for (int i = 0; i < Offtime.Equalizer.Bands; i++) // offtime gains
            {
                clone.Offtime.Equalizer.SetGain(i, Offtime.Equalizer.GetGain(i));
            }

            clone.Offtime.NR.Level = Offtime.NR.Level; // offtime noise reduction
            clone.Offtime.AGC.MinLevel = Offtime.AGC.MinLevel; // offtime agc minlevel 
            clone.Offtime.Compressor.Threshold = Offtime.Compressor.Threshold; // offtime compressor threshold
            clone.Offtime.DirectionControl.Mode = Offtime.DirectionControl.Mode; // offtime direction control mode
            clone.Offtime.DirectionControl.Alpha = Offtime.DirectionControl.Alpha; // offtime direction control alpha
            clone.Offtime.Mixer.Enabled = Offtime.Mixer.Enabled; // offtime mixer

            return clone;
        }
    }
}
