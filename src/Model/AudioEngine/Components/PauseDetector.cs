/*
 * Finds split points in an audio file on a background thread. When no markers exist yet, it steps
 * through the start of the file half a window at a time and measures each window's RMS level. For
 * each fixed-size group of windows it records the quietest one as a pause marker and raises
 * PauseDetected with its samples. Begin and End are raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Minolio.SoundProcessor.Common;


namespace Minolio.SoundProcessor.Model.AudioEngine.Components {
	class PauseDetector : AudioComponent {
		public event EventHandler Begin;
		public event EventHandler End;
		public event Handlers.StreamDataHandler PauseDetected;

		public bool Idle { get { return detectingPauses == null; } }
		public List<long> PauseMarkers;

		int progress;
		public int Progress { get { return progress; } }

		long lastStreamPosition = long.MinValue;
		Thread detectingPauses;
		bool onAbort;


		float min = float.MaxValue;
		long mark = -1;
		int winCounter;


		public PauseDetector(AudioInfo info, AudioFileStream audioStream) : base(info, audioStream) {
			PauseMarkers = new List<long>();
		}

		protected virtual void OnPauseDetected(float[] data, int dataLength, long streamPosition) {
			if (PauseDetected != null) PauseDetected(data, dataLength, streamPosition);
		}

		public void PerformDetectingPauses() {
			// Starts a worker only when none is running; calls made while it is busy do nothing.
			if (detectingPauses == null) {
				detectingPauses = new Thread(detectPauses);
				onAbort = false;
				detectingPauses.Start();
			}
		}

		void detectPauses() {
			if (Begin != null) Begin(this, EventArgs.Empty);

			progress = 0;

			// Existing markers are kept and the scan is skipped, so only Begin and End fire.
			if (PauseMarkers == null || PauseMarkers.Count == 0) {
				var start = 0;
				var stop = info.Length;

				PauseMarkers = new List<long>();

				var winSize = (int)(Constants.FftWinSize * info.Channels);
				float[] window = new float[winSize];
				float[] quietest = new float[winSize];

				float min = float.MaxValue;
				long mark = -1;
				int winCounter = 0;
				// Counts are in half-window steps: at 44100 Hz winLimit is 215 and stepCounter
				// 430, and minimumBlock for stereo is 5,292,000 interleaved samples.
				int winLimit = 5 * info.SampleRate / 1024; // минимальная пауза
				int stepCounter = 10 * info.SampleRate / 1024; // настраиваемая сетка
				var minimumBlock = 60 * info.SampleRate * info.Channels; // размер отрезка в котором ищутся минимумы

				audioStream.Position = start;
				for (long i = 0; i < stop && i < minimumBlock; i += window.Length / 2) {
					if (onAbort) {
						onAbort = false;
						return;
					}

					audioStream.Position = start + i;

					if (((AudioFileStream)audioStream).GetData(window, window.Length) == window.Length) {
						float level = getLevel(window);

						// The first winLimit windows of each group never qualify, so a marker
						// comes only from the later part of the group.
						if (level < min && winCounter >= winLimit) {
							min = level;
							mark = i;
							Array.Copy(window, quietest, window.Length);
						}
						++winCounter;

						if (winCounter == stepCounter) {
							winCounter = 0;

							PauseMarkers.Add(mark);
							OnPauseDetected(quietest, quietest.Length, mark);
							mark = -1;
							min = float.MaxValue;
						}
					}

					progress = (int)Math.Round((float)(audioStream.Position - start) / Math.Min(stop, minimumBlock) * 100f);
				}

				// If the scan ended before any group completed, the quietest window found so far
				// still becomes a marker.
				if (PauseMarkers.Count == 0 && mark >= 0) {
					PauseMarkers.Add(mark);
				}
			}

			// Cleared before End so Idle is already true inside End handlers.
			detectingPauses = null;

			if (End != null) End(this, EventArgs.Empty);
		}

		/// <summary>
		/// Blocks until the worker sees the flag and returns; an aborted scan raises no End.
		/// </summary>
		public void AbortDetectingPauses() {
			if (detectingPauses != null && !onAbort) {
				onAbort = true;
				detectingPauses.Join();
				detectingPauses = null;
			}
		}

		float getLevel(float[] window) {
			double sum = 0;

			for (int i = 0; i < window.Length; ) {
				// RMS of channel-averaged frames: a stereo frame of 0.5 and -0.5 averages to 0 and
				// adds nothing.
				float level = 0;
				for (int j = 0; j < info.Channels; ++j) {
					level += window[i + j];
				}
				level /= info.Channels;
				level *= level;

				sum += level;

				i += info.Channels;
			}

			sum = Math.Sqrt(sum / (window.Length / info.Channels));

			return (float)sum;
		}
	}
}
