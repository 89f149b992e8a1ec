using System;
using System.IO;
using System.Linq;
using System.Threading;
using Minolio.SoundProcessor.Common;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    /// <summary>
    /// Компонент экспорта аудиоданных в wav или flac файл.
    /// </summary>
    class AudioWriter : AudioComponent
    {
        #region Events

        /// <summary>
        /// Событие вызывается при начале экспорта
        /// </summary>
        public event EventHandler Begin;

        /// <summary>
        /// Событие вызывается при успешном завершении экспорта
        /// </summary>
        public event EventHandler End;

        #endregion

        #region Fields

        /// <summary>
        /// Возвращает статус сохранения.
        /// true - в данный момент ничего не сохраняется.
        /// </summary>
        public bool Idle { get { return saving == null; } }

        /// <summary>
        /// Возвращает значение сохраняемых данных в процентном соотношении
        /// </summary>
        public int Progress { get { return progress; } }

        private int progress;
        private Thread saving;
        private bool onAbort;

        #endregion

        #region C-tor

        /// <summary>
        /// Компонент экспорта аудиоданных в wav или flac файл.
        /// </summary>
        /// <param name="info">Параметры аудиоданных</param>
        /// <param name="audioFileStream">строка доступа к аудиоданным, должна размещать внутри 
        /// выделенного региона выбранных данных</param>
        public AudioWriter(AudioInfo info, AudioFileStream audioFileStream)
            : base(info, audioFileStream) { }

        #endregion

        #region Methods

        /// <summary>
        /// starts new thread for saving data. 
        /// </summary>
        /// <param name="path">Path to file for saving <example>"C:\audiodata.wav"</example> </param>
        public void PerformSaving(string path)
        {
            // Only one save runs at a time. A call made while a save is running is ignored.
            if (saving != null) return;

            // The checks below and the writer's creation run on the caller's thread, so their
            // exceptions reach the caller.
            long activeRegionLength = info.ActiveRegionLength;

            // проверить необходимое колво памяти и доступное на диске
            long availableFreeSpace = new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace;
            // Example: 88200 values, 16 bits, 2 output channels: 88200 * 16 / 8 * 2 + 1000000 =
            // 1352800 bytes. The 1000000 is extra headroom.
            long neededSpace = activeRegionLength * info.BitDepth / 8
                             * info.OutputChannels + 1000000;

            // This check runs before any writer is created.
            if (neededSpace > availableFreeSpace)
                throw new InsufficientDiskSpaceException(String.Format("Insufficient disk space (free space - {0} Bytes, needed space - {1} Bytes)", availableFreeSpace.ToString(), neededSpace.ToString()));

            AudioStreamWriter writer;
            // The extension is lower-cased, so ".WAV" and ".wav" pick the same writer.
            string format = Path.GetExtension(path).ToLower();

            switch (format)
            {
                case ".wav":    writer = new WavWriter(path, info.OutputChannels, info.SampleRate, info.BitDepth); break;
                case ".flac":   writer = new FlacWriter(path, info.OutputChannels, info.SampleRate, info.BitDepth); break;
                default: throw new FileFormatIsNotSupportedException(String.Format("Can't save \"{0}\" file. Extension \"{1}\" is unknown.", path, format));
            }

            saving = new Thread(save);
            saving.Name = "AudioSaving";
            // Clear any old abort request so it cannot stop the new save.
            this.onAbort = false;
            saving.Start(writer);
        }

        void save(object audioStreamWriter)
        {
            // Begin, End and the exceptions below all occur on the saving thread, not the UI
            // thread.
            if (Begin != null) Begin(this, EventArgs.Empty);

            this.progress = 0;
            long startPosition = info.ActiveRegionIndex;
            long activeRegionLength = info.ActiveRegionLength;
            var writer = (AudioStreamWriter)audioStreamWriter;

            audioStream.Position = startPosition;
            int totallyWritten = 0;
            // Each buffer holds one second of interleaved samples.
            float[] data = new float[info.SampleRate * info.Channels];
            float[] outputData = new float[info.SampleRate * info.OutputChannels];

            // The writer is closed and a new save can start also when reading or writing throws.
            try
            {
                while (totallyWritten < activeRegionLength)
                {
                    // An abort returns without raising End; the writer is closed below.
                    if (onAbort)
                    {
                        this.onAbort = false;
                        return;
                    }

                    int readCount = ((AudioFileStream)audioStream).GetData(data, data.Length);
                    Utils.CropAudioData(data, readCount);

                    // Zero means the stream ended before the end of the selection.
                    if (readCount == 0) break;

                    // Shorten the last block so nothing past the selection is written.
                    if (totallyWritten + readCount >= activeRegionLength) readCount = (int)(activeRegionLength - totallyWritten);
                    if (readCount <= 0) break;
            
            
                    // Keep only the first channel of each frame, plus the second if the output is
                    // stereo. Example: 88200 values from 2 channels become 44100 mono values.
                    if (info.Channels != info.OutputChannels)
                    {
                        for (int i = 0, k = 0; i < readCount; i += info.Channels, k += info.OutputChannels)
                        {
                            outputData[k] = data[i];
                            if (info.OutputChannels == 2) outputData[k + 1] = data[i + 1];
                        }
                        writer.Write(outputData, readCount / info.Channels * info.OutputChannels);
                    }
                    else 
                        writer.Write(data, readCount);

                    totallyWritten += readCount;

                    // Progress is measured from the selection start and runs 0 to 100.
                    progress = (int)Math.Round((float)(audioStream.Position - info.ActiveRegionIndex) / info.ActiveRegionLength * 100);
                }
            }
            finally
            {
                writer.Dispose();
                saving = null;
            }
            if (End != null) End(this, EventArgs.Empty);
        }


        public void AbortSaving()
        {
            // Does nothing if no save is running or an abort is already pending. The thread is
            // taken once, since a save that ends meanwhile clears the field.
            var thread = saving;
            if (thread == null || this.onAbort) return;

            this.onAbort = true;
            // Blocks the caller until the saving thread sees the flag at its next block.
            thread.Join();
            saving = null;
        }

        #endregion
    }
}
