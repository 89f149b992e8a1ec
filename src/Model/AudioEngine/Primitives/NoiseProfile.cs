using System.Collections.Generic;
using Minolio.SoundProcessor.Common;
using static System.Math;

namespace Minolio.SoundProcessor.Model.AudioEngine.Primitives
{
    /// <summary>
    /// Класс профиля шума. Объявляет и обучает его.
    /// </summary>
    class NoiseProfile
    {
        /// <summary>
        /// Количество каналов в профиле.
        /// </summary>
        readonly int channels;

        /// <summary>
        /// Размер окна свертки.
        /// </summary>
        public readonly int WinSize;

        /// <summary>
        /// Половина размера окна свертки.
        /// </summary>
        readonly int HalfWinSize;

        /// <summary>
        /// Количество частот в спектре сигнала = половина размера окна свертки + 1.
        /// </summary>
        readonly int freqCount;
        
        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] window;

        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] power;

        /// <summary>
        /// Объект FFT.
        /// </summary>
        readonly MindFuckedFFT fft;

        /// <summary>
        /// Количество объектов данных, усреднением которых обучается профиль шума
        /// </summary>
        int noiseProfileMainCounter = 0;

        /// <summary>
        /// Набор массивов накопления энергии шума по каналам.
        /// </summary>
        readonly List<float[]> noiseProfileSums;

        /// <summary>
        /// Число накоплений энергии шума по каналам.
        /// </summary>
        readonly List<int[]> noiseProfileCounters;

        /// <summary>
        /// Набор массивов профилей шума по каналам.
        /// </summary>
        readonly List<float[]> noiseProfileData;

        /// <summary>
        /// Получает массив профилей шума.
        /// </summary>
        public List<float[]> NoiseProfileData { get { return noiseProfileData; } }

        /// <summary>
        /// Существует ли профиль шума.
        /// </summary>
        public bool NoiseProfileExist => (noiseProfileMainCounter != 0);

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="channels">Количество каналов.</param>
        public NoiseProfile(int channels)
        {
            // The channel count fixes the interleave stride for every read, so it must match the
            // layout of the data passed in.
            this.channels = channels;

            // WinSize 2048 gives freqCount = 1024 + 1 = 1025 spectrum bins per channel.
            WinSize = 2048;

            HalfWinSize = WinSize / 2;

            freqCount = HalfWinSize + 1;

            window = new float[WinSize];
            power = new float[freqCount];

            fft = new MindFuckedFFT(WinSize);

            noiseProfileSums = new List<float[]>();
            noiseProfileCounters = new List<int[]>();
            noiseProfileData = new List<float[]>();

            for(int i = 0; i < channels; i++)
            {
                noiseProfileSums.Add(new float[freqCount]);
                noiseProfileCounters.Add(new int[freqCount]);
                noiseProfileData.Add(new float[freqCount]);
            }
        }

        /// <summary>
        /// Создает клон.
        /// </summary>
        /// <returns>Клон.</returns>
        public NoiseProfile Clone()
        {
            // Element-wise copies give the clone its own arrays, so later training or a reset of
            // either object does not affect the other.
            NoiseProfile noiseProfile = new NoiseProfile(channels)
            {
                noiseProfileMainCounter = noiseProfileMainCounter
            };

            for(int x = 0; x < noiseProfileSums.Count; x++)
                for(int y = 0; y < noiseProfile.noiseProfileSums[x].Length; y++)
                    noiseProfile.noiseProfileSums[x][y] = noiseProfileSums[x][y];

            for(int x = 0; x < noiseProfileCounters.Count; x++)
                for(int y = 0; y < noiseProfile.noiseProfileCounters[x].Length; y++)
                    noiseProfile.noiseProfileCounters[x][y] = noiseProfileCounters[x][y];

            for(int x = 0; x < noiseProfileData.Count; x++)
                for(int y = 0; y < noiseProfile.noiseProfileData[x].Length; y++)
                    noiseProfile.noiseProfileData[x][y] = noiseProfileData[x][y];

            return noiseProfile;
        }

        /// <summary>
        /// Копирует каналы аудиоданных в выходной массив.
        /// </summary>
        /// <param name="buffer">Буфер аудиоданных.</param>
        /// <param name="window">Выходной массив.</param>
        /// <param name="channel">Канал аудио.</param>
        private void copyData(float[] buffer, float[] window, int channel)
        {
            // Reads WinSize interleaved frames for one channel. The buffer must hold at least
            // WinSize * channels floats, e.g. 4096 for stereo. Only the first 2048 frames of the
            // data are used per call.
            for(int i = 0; i < window.Length; i++)
                window[i] = buffer[i * channels + channel];
        }

        /// <summary>
        /// Обучает профиль шума.
        /// </summary>
        /// <param name="data">Массив данных, по которым обучается профиль шума.</param>
        public void TrainNoiseProfile(float[] data)
        {
            for(int chan = 0; chan < channels; chan++)
            {
                copyData(data, window, chan);
                fft.GetPowerSpectrum(window, power);

                for(int i = 0; i < freqCount; i++)
                {
                    // Bins with zero power are skipped because Log(0) is negative infinity.
                    // Counting per bin means each average covers only its non-zero samples.
                    if(power[i] > 0)
                    {
                        // Log power is summed, so the profile is the mean log power. For example,
                        // powers 1 and e² give logs 0 and 2, so the profile is 1.
                        noiseProfileSums[chan][i] += (float)Log(power[i]);
                        noiseProfileCounters[chan][i]++;
                    }
                }
            }

            for(int chan = 0; chan < channels; chan++)
                for(int i = 0; i < freqCount; i++)
                    noiseProfileData[chan][i] = (noiseProfileCounters[chan][i] != 0) ? noiseProfileSums[chan][i] / noiseProfileCounters[chan][i] : 0;

            // This counts training calls. NoiseProfileExist becomes true after the first call.
            noiseProfileMainCounter++;
        }

        /// <summary>
        /// Сбрасывает профиль шума.
        /// </summary>
        public void ResetNoiseProfile()
        {
            // Arrays are zeroed in place, so a list already obtained from NoiseProfileData stays
            // the same object and reads zeros.
            noiseProfileMainCounter = 0;

            for(int chan = 0; chan < channels; chan++)
                for(int i = 0; i < freqCount; i++)
                {
                    noiseProfileSums[chan][i] = 0;
                    noiseProfileCounters[chan][i] = 0;
                    noiseProfileData[chan][i] = 0;
                }
        }
    }
} 
