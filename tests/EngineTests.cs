/*
 * Runs the audio engine on small files written into the test folder. The tests cover format and
 * name-date detection, peaks, saving a region and reading it back, the mixer, auto gain and noise
 * removal in the file chain, and timed playback with pause and stop. Each test starts a
 * component's background work, waits for its Idle flag through Engine.WaitUntil, then compares
 * samples read through the file stream. After changing a processing setting, a test calls
 * BufferedReading.Init before reading again.
 */
using System;
using System.IO;
using System.Linq;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using Xunit;

namespace Minolio.SoundProcessor.Tests {
	public class EngineTests {
		/// <summary>
		/// A 440 Hz sine at an 8000 Hz rate, with a peak of 0.5 and the right channel inverted. For
		/// example, at i = 5 the left channel is 0.5·sin(1.728) ≈ 0.494 and the right channel is
		/// −0.494.
		/// </summary>
		static float Tone(int i, int c) => 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 8000.0) * (c == 0 ? 1 : -1);

		[Fact]
		public void ARecorderFileGivesItsFormatStartDateAndPeaks() {
			var path = Engine.MakeWav("file_1_(231005-141500)_X.wav", 8000, 16, 2, Engine.Signal(8000 * 3, 2, Tone));
			using (var engine = new Engine(path)) {
				var info = engine.Info;
				Assert.Equal(8000, info.SampleRate);
				Assert.Equal(2, info.Channels);
				Assert.Equal(16, info.BitDepth);
				// Length counts floats: 24000 frames × 2 channels = 48000.
				Assert.Equal(8000 * 3 * 2, info.Length);
				Assert.Equal(3.0, info.Duration, 3);
				// The date comes from the file name, as in the CommonTests recorder case.
				Assert.Equal(new DateTime(2023, 10, 5, 14, 15, 0), info.InitialDate);

				engine.Peaks.PerformBuildingPeaks();
				Engine.WaitUntil(() => engine.Peaks.Idle);

				// One peak array per channel.
				Assert.Equal(2, engine.Peaks.Peaks.Count);
				// Each pair holds a step's minimum and maximum: the left channel swings +-0.5.
				var left = engine.Peaks.Peaks[0];
				// Within each min/max pair, odd indices hold maxima and even indices hold minima.
				Assert.InRange(left.Where((v, i) => i % 2 == 1).Max(), 0.49f, 0.51f);
				Assert.InRange(left.Where((v, i) => i % 2 == 0).Min(), -0.51f, -0.49f);
			}
		}

		[Fact]
		public void AStepLongerThanTheReadBufferKeepsThePeaksOfAllItsChunks() {
			// At 1000 Hz the peaks' steps are two seconds long, read as two one-second chunks.
			int steps = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width * 2;
			// Within each 2000-sample step, the first 1000 samples are 0.5 and the rest are 0. For
			// example, a 1920-pixel-wide screen gives 3840 steps and a file of 7,680,000 samples.
			var path = Engine.MakeWav("long steps.wav", 1000, 16, 1, Engine.Signal(steps * 2000, 1, (i, c) => i % 2000 < 1000 ? 0.5f : 0f));
			using (var engine = new Engine(path)) {
				engine.Peaks.PerformBuildingPeaks();
				Engine.WaitUntil(() => engine.Peaks.Idle);

				// Each step's maximum is in its first chunk; its second chunk is silent.
				var maxima = engine.Peaks.Peaks[0].Where((v, i) => i % 2 == 1).ToArray();
				Assert.Equal(steps, maxima.Length);
				// If only a step's last chunk counted, every maximum here would be 0.
				Assert.All(maxima, m => Assert.InRange(m, 0.49f, 0.51f));
			}
		}

		[Fact]
		public void AFileWithNoDateHasNoStartAndAnAiffAndAnExtensibleWavDecode() {
			var aiff = Path.Combine(Engine.Folder, "plain.aiff");
			using (var writer = new NAudio.Wave.AiffFileWriter(aiff, new NAudio.Wave.WaveFormat(8000, 24, 1)))
				writer.WriteSamples(Engine.Signal(8000, 1, Tone), 0, 8000);
			// A WAV over 16 bits as recorders write it: the extensible format tag, PCM inside.
			var extensible = Path.Combine(Engine.Folder, "extensible.wav");
			// WaveFormatExtensible writes the extensible format tag in the header.
			using (var writer = new NAudio.Wave.WaveFileWriter(extensible, new NAudio.Wave.WaveFormatExtensible(8000, 24, 1)))
				writer.WriteSamples(Engine.Signal(8000, 1, Tone), 0, 8000);
			foreach (var path in new[] { aiff, extensible })
			using (var engine = new Engine(path)) {
				Assert.Null(engine.Info.InitialDate);
				Assert.Equal(24, engine.Info.BitDepth);
				// A tolerance of 1e-6 is well above half a 24-bit step (about 6e-8).
				Assert.Equal(Engine.Signal(8000, 1, Tone), engine.ReadRegion(), new Close(1e-6f));
			}
		}

		[Fact]
		public void ThreeChannelsAndUnknownFormatsAreRefused() {
			// Three silent channels of 800 frames each.
			var threeChannels = Engine.MakeWav("three.wav", 8000, 16, 3, new float[3 * 800]);
			var text = Path.Combine(Engine.Folder, "notes.wav");
			File.WriteAllText(text, "not audio at all");

			// The stream itself opens the three-channel file; AudioInfo is what refuses it, with
			// the reason in the inner exception.
			var refused = Assert.Throws<FormatException>(() => new AudioInfo(new AudioFileStream(threeChannels)));
			Assert.Contains("channels", refused.InnerException.Message);
			// Text with a .wav name is refused by the stream constructor already.
			Assert.Throws<FormatException>(() => new AudioFileStream(text));
		}

		[Theory]
		[InlineData(".wav", 16)]
		[InlineData(".wav", 24)]
		[InlineData(".flac", 16)]
		[InlineData(".flac", 24)]
		public void ARegionSavedReadsBackTheSameSamples(string extension, int bits) {
			var source = Engine.MakeWav("source" + bits + ".wav", 8000, bits, 2, Engine.Signal(8000 * 3, 2, Tone));
			var saved = Path.Combine(Engine.Folder, "saved" + bits + extension);
			// Removes any earlier run's output so that a failed save cannot pass by reading an old
			// file.
			File.Delete(saved);
			float[] expected;
			// The region starts at float 16000 (1 s) and spans 24000 floats (1.5 s) of the 3 s
			// stereo source.
			using (var engine = new Engine(source, 2 * 8000, 2 * 12000)) {
				expected = engine.ReadRegion();
				engine.Writer.PerformSaving(saved);
				Engine.WaitUntil(() => engine.Writer.Idle);
			}

			using (var engine = new Engine(saved)) {
				Assert.Equal(bits, engine.Info.BitDepth);
				Assert.Equal(2 * 12000, engine.Info.Length);
				// A tolerance of 1e-4 covers a few 16-bit steps (2^-15 ≈ 3.1e-5).
				Assert.Equal(expected, engine.ReadRegion(), new Close(bits == 16 ? 1e-4f : 1e-6f));
			}
		}

		[Fact]
		public void MixerAndAutoGainChangeTheDataOnlyWhenEnabled() {
			// Left carries a quiet tone, right is silent.
			var path = Engine.MakeWav("mix.wav", 8000, 16, 2, Engine.Signal(8000 * 2, 2, (i, c) => c == 0 ? Tone(i, c) / 10 : 0));
			using (var engine = new Engine(path)) {
				var original = engine.ReadRegion();

				engine.FileProcessing.Mixer.Enable = true;
				engine.FileProcessing.BufferedReading.Init(8000 * 2, 2048);
				var mixed = engine.ReadRegion();
				for (int i = 0; i < mixed.Length; i += 2) {
					// Left 0.04 with a silent right channel mixes to 0.02 on both channels.
					Assert.Equal(original[i] / 2, mixed[i], 4);
					Assert.Equal(mixed[i], mixed[i + 1]);
				}

				engine.FileProcessing.Mixer.Enable = false;
				engine.FileProcessing.AGC.Threshold = -40;
				engine.FileProcessing.AGC.Enable = true;
				engine.FileProcessing.BufferedReading.Init(8000 * 2, 2048);
				var louder = engine.ReadRegion();
				// Past the gain's glide the tone sits near the target level, far above its own.
				Assert.True(Rms(louder, 8000, 16000) > 4 * Rms(original, 8000, 16000));

				engine.FileProcessing.AGC.Enable = false;
				engine.FileProcessing.BufferedReading.Init(8000 * 2, 2048);
				// With both effects off, the output must match the original exactly, not just
				// within a tolerance.
				Assert.Equal(original, engine.ReadRegion());
			}
		}

		[Fact]
		public void AutoGainDoesNotRaiseWhatIsBelowItsThreshold() {
			// The peak of 0.0005 is about −66 dB, far below the −40 threshold.
			var path = Engine.MakeWav("hiss.wav", 8000, 16, 1, Engine.Signal(8000, 1, (i, c) => Tone(i, c) / 1000));
			using (var engine = new Engine(path)) {
				var original = engine.ReadRegion();
				engine.FileProcessing.AGC.Threshold = -40;
				engine.FileProcessing.AGC.Enable = true;
				engine.FileProcessing.BufferedReading.Init(8000, 2048);
				Assert.Equal(original, engine.ReadRegion());
			}
		}

		[Fact]
		public void NoiseRemovalTrainedOnPausesQuietsTheNoiseAndKeepsTheTone() {
			// A fixed seed makes the noise the same on every run.
			var random = new Random(1);
			// A tone from 6 s to 10.5 s sounds over the end of the pause search's first step (10 s).
			var path = Engine.MakeWav("noise.wav", 8000, 16, 1, Engine.Signal(8000 * 12, 1, (i, c) =>
				0.05f * (float)(random.NextDouble() - 0.5) + (i >= 48000 && i < 84000 ? Tone(i, c) / 2 : 0)));
			using (var engine = new Engine(path)) {
				engine.PauseDetector.PerformDetectingPauses();
				Engine.WaitUntil(() => engine.PauseDetector.Idle);
				// Training happens through the PauseDetected handler that Engine attaches.
				Assert.True(engine.FileProcessing.NR.NoiseProfile.NoiseProfileExist);
				var original = engine.ReadRegion();

				engine.FileProcessing.NR.Intensity = 1;
				engine.FileProcessing.NR.Enable = true;
				engine.FileProcessing.BufferedReading.Init(8000 * 5, 2048);
				var cleaned = engine.ReadRegion();

				// Samples 8000 to 40000 (1–5 s) hold only noise and must drop below a quarter of
				// their RMS; samples 56000 to 72000 (7–9 s) hold the tone and must keep over half
				// of theirs.
				Assert.True(Rms(cleaned, 8000, 40000) < Rms(original, 8000, 40000) / 4);
				Assert.True(Rms(cleaned, 56000, 72000) > Rms(original, 56000, 72000) / 2);
			}
		}

		[Fact]
		public void ThePlayerPlaysItsRegionInRealTimeAndStopsAtItsEnd() {
			var path = Engine.MakeWav("play.wav", 8000, 16, 2, Engine.Signal(8000 * 4, 2, Tone));
			// The region is the second second of the file.
			using (var engine = new Engine(path, 8000 * 2, 8000 * 2)) {
				engine.Player.Play();
				System.Threading.Thread.Sleep(500);

				Assert.True(engine.Player.ActivePlaying);
				// Seconds appears to count from the file start: 1 s of region start plus 0.5 s
				// played gives about 1.5.
				Assert.InRange(engine.Player.Seconds, 1.3, 1.7);
				// The level should sit near the tone's 0.5 peak.
				Assert.InRange(engine.Player.LeftLevel, 0.45f, 0.51f);

				// About 0.5 s of the region remains, so 3 s is ample.
				Engine.WaitUntil(() => !engine.Player.ActivePlaying, 3);
				Assert.Equal(8000 * 2, engine.OutputStream.Position);
			}
		}

		[Fact]
		public void PauseTogglesAndStopGoesBackToTheRegionStart() {
			var path = Engine.MakeWav("pause.wav", 8000, 16, 1, Engine.Signal(8000 * 4, 1, Tone));
			using (var engine = new Engine(path, 8000, 8000 * 2)) {
				engine.Player.Play();
				System.Threading.Thread.Sleep(300);
				engine.Player.Pause();
				var paused = engine.OutputStream.Position;
				System.Threading.Thread.Sleep(200);

				Assert.False(engine.Player.ActivePlaying);
				Assert.Equal(paused, engine.OutputStream.Position);
				// 300 ms at 8000 Hz is about 2400 samples past the start at 8000; the range allows
				// for timing slack.
				Assert.InRange(paused, 8000 + 1600, 8000 + 4000);

				engine.Player.Pause();
				Assert.True(engine.Player.ActivePlaying);
				engine.Player.Stop();

				Assert.False(engine.Player.ActivePlaying);
				// Stop returns to the region start, not to the file start.
				Assert.Equal(8000, engine.OutputStream.Position);
			}
		}

		static double Rms(float[] data, int from, int to) {
			double sum = 0;
			for (int i = from; i < to; i++) sum += data[i] * data[i];
			// RMS over the half-open range [from, to) of the flat sample array.
			return Math.Sqrt(sum / (to - from));
		}

		class Close : System.Collections.Generic.IEqualityComparer<float> {
			readonly float tolerance;
			public Close(float tolerance) { this.tolerance = tolerance; }
			public bool Equals(float x, float y) => Math.Abs(x - y) <= tolerance;
			/// <summary>
			/// A constant hash sends every pair to Equals, so values that are close but have
			/// different bits still compare as equal.
			/// </summary>
			public int GetHashCode(float obj) => 0;
		}
	}
}
