/*
 * Builds a waveform outline of the active region on a background thread: one minimum and maximum
 * pair per block of samples, for each output channel. PerformBuildingPeaks starts the thread only
 * when none is running. buildPeaks reads the stream from the region start, fills Peaks, updates
 * Progress, raises Begin first and End on completion. AbortBuildingPeaks sets a flag that is
 * checked once per block, waits for the thread and clears it. An aborted build raises no End and
 * leaves Peaks partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Minolio.SoundProcessor.Common;
using System.Threading;


namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    class PeaksBuilder : AudioComponent
    {
        #region Events

        public event EventHandler Begin;
        public event EventHandler End;

        #endregion

        #region Fields

        /// <summary>
        /// Статус постройки пиков
        /// true - Нечего не происходит
        /// </summary>
        public bool Idle { get { return buildingPeaks == null; } }

        /// <summary>
        /// Процент выполнения операции
        /// </summary>
        public int Progress { get { return progress; } }

        /// <summary>
        /// Возвращает множество пиков видимого региона для всех каналов
        /// </summary>
        public List<float[]> Peaks;

        private int progress;

        private Thread buildingPeaks;
        private bool onAbort;

        #endregion

        #region C-tor

        /// <summary>
        /// Компонент-создатель списка максимумов и минимумов. 
        /// !метод PerformBuildingPeaks в отдельном потоке  
        /// построит список пиков в списке Peaks
        /// </summary>
        /// <param name="info">Параметры аудиоданных</param>
        /// <param name="audioFileStream">строка доступа к аудиоданным</param>
        public PeaksBuilder(AudioInfo info, AudioFileStream audioFileStream)
            : base(info, audioFileStream) { }
        
        #endregion

        #region Methods

        public void PerformBuildingPeaks()
        {
            if (buildingPeaks == null)
            {
                buildingPeaks = new Thread(buildPeaks);
                buildingPeaks.Name = "Building peaks";
                onAbort = false;
                buildingPeaks.Start();
            }
        }

        private void buildPeaks()
        {
            if (Begin != null) Begin(this, EventArgs.Empty);
            this.progress = 0;

            long startPosition = info.ActiveRegionIndex;
            long activeRegionLength = info.ActiveRegionLength;
            // Peaks is replaced at the start of each build, so readers see the new list while it
            // is still being filled.
            Peaks = new List<float[]>();
            int step = info.Channels;

            // Step is counted in interleaved samples and is a whole number of frames, so blocks
            // stay aligned to channels. For example, with 2 channels and 8,000,000 samples on a
            // 1920-pixel screen: 4,000,000 / 3840 = 1041 frames, so step is 2082 samples. That
            // gives ceil(8,000,000 / 2082) = 3843 pairs.
            int screenWidth = SystemInformation.PrimaryMonitorSize.Width;
            if (activeRegionLength / info.Channels > screenWidth)
                step = Math.Max(info.Channels, (int)(activeRegionLength / info.Channels / (screenWidth * 2) * info.Channels));

            int activeRegionWidth = (int)Math.Ceiling((double)activeRegionLength / step);

            for (int i = 0; i < info.OutputChannels; i++)
                Peaks.Add(new float[activeRegionWidth * 2]);

            float[] data = new float[info.Channels * info.SampleRate];
            audioStream.Position = startPosition;
            int dataIndex = 0;
            int totalRead = 0;

            while (totalRead < activeRegionLength)
            {
                if (onAbort)
                {
                    this.onAbort = false;
                    return;
                }
                int needToRead = step;
                // The last block is shortened to the samples left in the region.
                if (totalRead + step >= activeRegionLength) needToRead = (int)(activeRegionLength - totalRead);

                for (int i = 0; i < Peaks.Count; i++)
                {
                    // The minimum goes at the even index and the maximum at the odd one. They
                    // start at 1 and -1, which assumes samples lie in [-1, 1], once per step.
                    Peaks[i][dataIndex] = 1;
                    Peaks[i][dataIndex + 1] = -1;
                }

                while (needToRead > 0)
                {
                    int count = data.Length;
                    if (needToRead < data.Length) count = needToRead;

                    int readCount = ((AudioFileStream)audioStream).GetData(data, count);
                    Utils.CropAudioData(data, readCount);

                    for (int i = 0; i < Peaks.Count; i++)
                    {
                        // Starting at i and stepping by Channels picks channel i's samples out of
                        // the interleaved buffer.
                        for (int j = i; j < readCount; j += info.Channels)
                        {
                            if (data[j] < Peaks[i][dataIndex])
                                Peaks[i][dataIndex] = data[j];
                            if (data[j] > Peaks[i][dataIndex + 1])
                                Peaks[i][dataIndex + 1] = data[j];
                        }
                    }
                    // This subtracts the requested count rather than readCount, so the inner loop
                    // ends even if the stream returns fewer samples.
                    needToRead -= count;
                }
                
                totalRead += step;
                dataIndex += 2;

                // Progress is measured by how far the stream position has moved past the region
                // start.
                progress = (int)Math.Round((float)(audioStream.Position - startPosition) / activeRegionLength * 100);
            }

            // The thread field is cleared before End, so End handlers see Idle as true and can
            // start a new build.
            buildingPeaks = null;
            if (End != null) End(this, EventArgs.Empty);
        }

        public void AbortBuildingPeaks()
        {
            if (buildingPeaks == null || this.onAbort) return;

            // The flag is set before Join, and the worker clears it when it returns on seeing it.
            // The field is cleared here because an aborted run skips the clearing at the end of
            // buildPeaks.
            this.onAbort = true;
            buildingPeaks.Join();
            buildingPeaks = null;
        }

        #endregion
    }
}
