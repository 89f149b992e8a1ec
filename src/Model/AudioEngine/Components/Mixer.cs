namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Компонент-микшер, смешивает каналы аудиоданных. (на текущий момент поддерживает только моно звук с 2-мя одинаковыми каналами)
    /// </summary>
    class Mixer : AudioProcessor
    {
        /// <summary>
        /// Компонент-микшер, смешивает каналы аудиоданных.
        /// </summary>
        /// <param name="info">Параметры аудиоданных</param>
        /// <param name="audioFileStream">строка доступа к аудиоданным</param>
        public Mixer(AudioInfo info, AudioStream audioFileStream)
            : base(info, audioFileStream) { }

        public override void ProcessData(float[] data, int dataLength, long streamPosition)
        {
            // Disabled or mono input leaves the data unchanged.
            if (!Enable || info.Channels <= 1) return;

            for (int i = 0; i + info.Channels <= dataLength; i += info.Channels)
            {
                float sum = 0;
                for(int j = 0; j < info.Channels; j++)
                {
                    sum += data[i + j];
                    data[i + j] = 0;
                }
                // Put the average of all channels into the first two slots of each frame; the
                // other channels stay zero. Example: 0.6, 0.3, 0.0 becomes 0.3, 0.3, 0.
                sum /= info.Channels;
                data[i] = sum;
                data[i + 1] = sum;
            }
        }
    }
}
