/*
 * Builds, for one audio file, the same set of engine components the program uses. A file stream
 * feeds an AudioInfo, and the writer, peaks builder, pause detector and one processing chain read
 * through that stream. A second stream on the same path feeds the player and the other processing
 * chain. Each detected pause trains the noise profiles of both chains. Static helpers write test
 * WAV files into a shared temporary folder, build interleaved signals and poll for conditions.
 */
using System;
using System.IO;
using System.Threading;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using NAudio.Wave;

namespace Minolio.SoundProcessor.Tests {
	/// <summary>
	/// The engine's parts for one file, joined as Model.LoadFile joins them.
	/// </summary>
	sealed class Engine : IDisposable {
		public readonly AudioFileStream FileStream;
		public readonly AudioOutputStream OutputStream;
		public readonly AudioInfo Info;
		public readonly AudioPlayer Player;
		public readonly AudioWriter Writer;
		public readonly PeaksBuilder Peaks;
		public readonly AudioProcessing FileProcessing;
		public readonly AudioProcessing OutputProcessing;
		public readonly PauseDetector PauseDetector;

		public Engine(string path, long activeRegionIndex = 0, long activeRegionLength = 0) {
			FileStream = new AudioFileStream(path);
			// A second stream object on the same file, so the player's position moves apart from
			// the reads made through the file stream.
			OutputStream = new AudioOutputStream(path);
			Info = new AudioInfo(FileStream, activeRegionIndex, activeRegionLength);
			Player = new AudioPlayer(Info, OutputStream);
			Writer = new AudioWriter(Info, FileStream);
			Peaks = new PeaksBuilder(Info, FileStream);
			FileProcessing = new AudioProcessing(Info, FileStream);
			OutputProcessing = new AudioProcessing(Info, OutputStream);
			PauseDetector = new PauseDetector(Info, FileStream);
			// Both chains get the same training data, so noise removal has a profile whichever
			// stream it runs on.
			PauseDetector.PauseDetected += (data, dataLength, streamPosition) => {
				FileProcessing.NR.NoiseProfile.TrainNoiseProfile(data);
				OutputProcessing.NR.NoiseProfile.TrainNoiseProfile(data);
			};
		}

		/// <summary>
		/// Reads the whole active region through the file stream, as the writer and peaks do.
		/// </summary>
		public float[] ReadRegion() {
			// The region index and length count interleaved floats, not frames. For example,
			// Engine(path, 16000, 24000) on a stereo file reads 24000 floats starting at float
			// 16000.
			var result = new float[Info.ActiveRegionLength];
			var block = new float[4096];
			FileStream.Position = Info.ActiveRegionIndex;
			int total = 0, read;
			// Math.Min keeps the last read inside the region, and the loop stops early when
			// GetData returns 0.
			while (total < result.Length && (read = FileStream.GetData(block, Math.Min(block.Length, result.Length - total))) > 0) {
				Array.Copy(block, 0, result, total, read);
				total += read;
			}
			// If the stream ended before the region did, the array is cut to what was actually
			// read.
			Array.Resize(ref result, total);
			return result;
		}

		public static void WaitUntil(Func<bool> done, int seconds = 30) {
			// Polls every 20 ms and throws TimeoutException once the given number of seconds has
			// passed without done returning true.
			var until = DateTime.Now.AddSeconds(seconds);
			while (!done()) {
				if (DateTime.Now > until) throw new TimeoutException();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Writes a WAV file of the given samples (interleaved) into the test folder.
		/// </summary>
		public static string MakeWav(string name, int rate, int bits, int channels, float[] samples) {
			var path = Path.Combine(Folder, name);
			// The format is PCM at the given bit depth, so WriteSamples quantises the floats to
			// that depth.
			using (var writer = new WaveFileWriter(path, new WaveFormat(rate, bits, channels)))
				writer.WriteSamples(samples, 0, samples.Length);
			return path;
		}

		/// <summary>
		/// Interleaved samples where channel c of frame i is f(i, c).
		/// </summary>
		public static float[] Signal(int frames, int channels, Func<int, int, float> f) {
			var samples = new float[frames * channels];
			for (int i = 0; i < frames; i++)
				for (int c = 0; c < channels; c++)
					samples[i * channels + c] = f(i, c);
			return samples;
		}

		/// <summary>
		/// The folder is created on first use of Engine and shared by all tests, which overwrite
		/// files of the same name.
		/// </summary>
		public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SoundProcessor.Tests")).FullName;

		public void Dispose() {
			// Playback is stopped before the streams it reads from are disposed.
			Player.Stop();
			FileStream.Dispose();
			OutputStream.Dispose();
		}
	}
}
