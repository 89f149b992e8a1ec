using System.Collections.Generic;
using Minolio.SoundProcessor.Common;
using static System.Math;

namespace Minolio.SoundProcessor.Model.AudioEngine.Primitives
{
    /// <summary>
    /// Класс алгоритмов шумоподавления.
    /// </summary>
    class NoiseReduction
    {
        /// <summary>
        /// Число каналов.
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
        /// Массив накапливает сглаживание спектра на разных позициях окна свертки на протяжении обработки всего сигнала.
        /// </summary>
        readonly float[] smoothing;

        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] inr;

        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] ini;

        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] outr;

        /// <summary>
        /// Массив для расчетов.
        /// </summary>
        readonly float[] outi;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="channels">Количество каналов.</param>
        public NoiseReduction(int channels)
        {
            this.channels = channels;

            WinSize = 2048;

            HalfWinSize = WinSize / 2;

            freqCount = HalfWinSize + 1;

            window = new float[WinSize];
            power = new float[freqCount];

            fft = new MindFuckedFFT(WinSize);

            smoothing = new float[freqCount];

            inr = new float[WinSize];
            ini = new float[WinSize];
            outr = new float[WinSize];
            outi = new float[WinSize];
        }

        /// <summary>
        /// Копирует каналы аудиоданных в выходной массив.
        /// </summary>
        /// <param name="buffer">Буфер аудиоданных.</param>
        /// <param name="window">Выходной массив.</param>
        /// <param name="channel">Канал аудио.</param>
        private void copyData(float[] buffer, float[] window, int channel)
        {
            for(int i = 0; i < window.Length; i++)
                window[i] = buffer[i * channels + channel];
        }

        /// <summary>
        /// Обратно копирует каналы из выходного массива в буфер аудиоданных.
        /// </summary>
        /// <param name="window">Выходной массив.</param>
        /// <param name="buffer">Буфер аудиоданных.</param>
        /// <param name="channel">Канал аудио.</param>
        private void copyDataInv(float[] window, float[] buffer, int channel)
        {
            for(int i = 0; i < window.Length; i++)
                buffer[i * channels + channel] = window[i];
        }

        /// <summary>
        /// Сплайсит соседние фрагменты аудио, убирая щелчки между ними.
        /// </summary>
        /// <param name="data1">Первый обрабатываемый фрагмент.</param>
        /// <param name="data2">Второй обрабатываемый фрагмент.</param>
        public void Splice(float[] data1, float[] data2)
        {
            for(int chan = 0; chan < channels; chan++)
                for(int i = 0; i < WinSize / 2; i++)
                {
                    // The last 1024 frames of data1 and the first 1024 of data2 are averaged and
                    // written to both. Each array must hold at least WinSize * channels floats.
                    float mean = (data1[(i + WinSize / 2) * channels + chan] + data2[i * channels + chan]) / 2;
                    data1[(i + WinSize / 2) * channels + chan] = mean;
                    data2[i * channels + chan] = mean;
                }
        }

        /// <summary>
        /// Проводит шумоподавление.
        /// </summary>
        /// <param name="data">Обрабатываемый фрагмент аудио.</param>
        /// <param name="threshold">Чувствительность шумоподавления (чем выше, тем сильнее удаляется шум).</param>
        /// <param name="noiseProfile">Профиль шума.</param>
        /// <param name="outputChannels">Количество выходных каналов (1 – моно, 2 – стерео).</param>
        public void RemoveNoise(float[] data, float threshold, List<float[]> noiseProfile, int outputChannels)
        {
            float distance;

            // работа отдельно по каждому каналу
            for(int i = 0; i < outputChannels; i++)
            {
                // копируем данные
                copyData(data, window, i);
                // The unwindowed copy is transformed here, and its spectrum is what gets filtered
                // and inverted below.
                System.Array.Copy(window, inr, WinSize);
                // проводим свертку
                fft.PerformFFT(0, inr, null, outr, outi);
                // inr is refilled from window so the Hann window is applied to the raw samples,
                // and the windowed copy is used only to measure power.
                System.Array.Copy(window, inr, WinSize);

                // накладываем оконную функцию
                inr[0] *= (float)(0.5 - 0.5 * Cos(2 * PI * 0 / (WinSize - 1)));
                for(int j = 1; j < WinSize; j++)
                    inr[j] *= (float)(0.5 - 0.5 * Cos(2 * PI * j / (WinSize - 1)));

                // получаем спектр мощности
                fft.GetPowerSpectrum(inr, power);

                // работаем по спектру мощности
                for(int j = 0; j < freqCount; j++)
                {
                    // вычисляем логарифм спектра
                    float curNoiseProfile = (float)Log(power[j]);
                    // noiseProfile must have an entry for every output channel. For mono output
                    // from a multi-channel profile, the loudest profile across channels is used
                    // per bin.
                    float profileNoiseProfile = noiseProfile[i][j];

                    // если данные с нескольких каналов сведены в один, берем максимальный профиль шума по каналам
                    if(outputChannels == 1 && outputChannels < noiseProfile.Count)
                        for(int profileChan = 1; profileChan < noiseProfile.Count; profileChan++)
                            if(profileNoiseProfile < noiseProfile[profileChan][j])
                                profileNoiseProfile = noiseProfile[profileChan][j];

                    // At threshold 0.5 the comparison is against the profile itself. Each 0.1 of
                    // threshold shifts it by 0.8 in natural-log power, so threshold 1 allows +4. A
                    // bin below the limit is muted (gain 0). A bin with zero power is kept (gain
                    // 1).
                    if(power[j] != 0 && curNoiseProfile < profileNoiseProfile + (threshold - 0.5f) * 8d)
                        distance = 0;
                    else
                        distance = 1;

                    // The gain is a running average with weight 0.5 that persists across calls and
                    // is shared by all channels. A bin first switched on after being off reaches
                    // 0.5. The following pass zeroes such a bin, at 0.5 to 0.55, when both
                    // neighbours on each side are below 0.1.
                    smoothing[j] = distance * 0.5f + smoothing[j] * 0.5f;
                }

                // проводим дополнительное сглаживание
                for(int j = 2; j < freqCount - 2; j++)
                    if(smoothing[j] >= 0.5 && smoothing[j] <= 0.55 && smoothing[j - 1] < 0.1 && smoothing[j - 2] < 0.1 && smoothing[j + 1] < 0.1 && smoothing[j + 2] < 0.1)
                        smoothing[j] = 0;

                // накладываем наше сглаживание на данные
                outr[0] *= smoothing[0];
                outi[0] *= smoothing[0];
                // Bin 0 and the last bin (1024) have no mirror, so each gets its gain alone.
                outr[freqCount - 1] *= smoothing[freqCount - 1];
                outi[freqCount - 1] *= smoothing[freqCount - 1];
                for(int j = 1; j < freqCount - 1; j++)
                {
                    // Mirror bin k = WinSize - j gets the same gain, e.g. j = 1 pairs with k =
                    // 2047. This keeps the spectrum symmetric so the inverse output stays
                    // real-valued.
                    int k = WinSize - j;
                    float gain = smoothing[j];
                    outr[j] *= gain;
                    outi[j] *= gain;
                    outr[k] *= gain;
                    outi[k] *= gain;
                }

                // выполняем обратное преобразование фурье.
                fft.PerformFFT(1, outr, outi, inr, ini);

                // накладываем оконную функцию
                inr[0] *= (float)(0.5 - 0.5 * Cos(2 * PI * 0 / (WinSize - 1)));
                // The Hann window, 0 at both ends and near 1 in the middle, is applied again after
                // the inverse transform. The edges fade out, and Splice later joins overlapping
                // fragments.
                for(int j = 1; j < WinSize; j++)
                    inr[j] *= (float)(0.5 - 0.5 * Cos(2 * PI * j / (WinSize - 1)));

                // копируем выходные данные в выходной буфер
                System.Array.Copy(inr, window, WinSize);
                // Only the first outputChannels interleaved channels are written back. With mono
                // output only channel 0 changes.
                copyDataInv(window, data, i);
            }
            return;
        }
    }
}
