/*
 * Runs each job through the real main window, driven by the App and Engine harness: a test starts
 * App with command-line arguments, waits for the program to go idle, then acts on controls and
 * reads them back on the window's thread through On and Do. Model parts are reached by name
 * through Part, private fields through Field, and dialog internals through DialogPart. Modal
 * dialogs are opened with BeginInvoke so the test thread is not blocked and can find and click
 * them with WaitForDialog. Most tests load Recording, a twelve-second, 8000 Hz, 16-bit stereo WAV
 * whose expected sample counts and times come from those numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using Minolio.SoundProcessor.Model.Components;
using Minolio.SoundProcessor.View.Components;
using Xunit;

namespace Minolio.SoundProcessor.Tests {
	/// <summary>
	/// Each job run from the window, with the program joined as Program.Main joins it.
	/// </summary>
	[Collection("Settings")]
	public class ViewTests {
		/// <summary>
		/// A 300 Hz sine at amplitude 0.5, sampled at 8000 Hz, which is why a channel's peak should
		/// come out near 0.5. The channel argument is unused and is there only to fit the generator
		/// signature.
		/// </summary>
		static float Tone(int i, int c) => 0.5f * (float)Math.Sin(2 * Math.PI * 300 * i / 8000.0);

		// Twelve seconds of a tone on the left channel only.
		static readonly string Recording = Engine.MakeWav("file_2_(231005-141500)_X.wav", 8000, 16, 2, Engine.Signal(8000 * 12, 2, (i, c) => c == 0 ? Tone(i, c) : 0));

		static string Status(App app) => app.On(() => app.Get<ToolStripStatusLabel>("statusLabel").Text);

		static AudioOutputStream Output(App app) => app.Part<AudioOutputStream>("audioOutputStream");

		static AudioPlayer Player(App app) => app.Part<AudioPlayer>("audioPlayer");

		/// <summary>
		/// Only this test starts without "--hideInit", so the init dialog appears while the App
		/// constructor runs.
		/// </summary>
		[Fact]
		public void StartShowsTheInitDialogWithItsStatusMessages() {
			var seen = new List<string>();
			var polling = true;
			// Samples the open forms every 10 ms from a separate thread and keeps each distinct
			// status text in the order it is first seen.
			var poller = new Thread(() => {
				while (polling) {
					try {
						var dialog = Application.OpenForms.OfType<InitDialog>().FirstOrDefault();
						if (dialog != null && dialog.Visible && !seen.Contains(dialog.StatusMessage ?? "")) seen.Add(dialog.StatusMessage ?? "");
					}
					catch (InvalidOperationException) {
					}
					Thread.Sleep(10);
				}
			});
			poller.Start();
			using (var app = new App(new string[0])) {
				// The constructor has returned, so startup is over and sampling can stop.
				polling = false;
				poller.Join();
				Assert.False(app.On(() => app.Get<InitDialog>("initDialog").Visible));
				Assert.Equal("Minolio Sound Processor", app.On(() => app.View.Text));
			}
			// Empty statuses are filtered out, so only the three real messages, in this order,
			// must have appeared.
			Assert.Equal(new[] { "Starting up ...", "Checking for updates ...", "Initializing the audio device ..." }, seen.Where(m => m != ""));
		}

		[Fact]
		public void APathOnTheCommandLineIsLoadedAndDrawnWithoutTheInitDialog() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				Assert.False(app.On(() => app.Get<InitDialog>("initDialog").Visible));
				// The title carries the quoted path and the time span; 8000 × 12 frames at 8000 Hz
				// gives 00:00:12.
				Assert.StartsWith("\"" + Recording + "\" [00:00:00 - 00:00:12]", app.On(() => app.View.Text));
				Assert.True(app.On(() => app.Get<Control>("playbackControl").Enabled && app.Get<Control>("processingControl").Enabled));
				// The waveform shows the peaks the model built: a tone on the left, silence on the right.
				var peaks = App.Field<List<float[]>>(app.Get<WaveCanvas>("waveCanvas"), "peaks");
				// The canvas must hold the very list the builder produced, not a copy.
				Assert.Same(app.Part<PeaksBuilder>("peaksBuilder").Peaks, peaks);
				Assert.InRange(peaks[0].Max(), 0.49f, 0.51f);
				// The right channel is silent, so its peak is 0 to three decimals.
				Assert.Equal(0, peaks[1].Max(), 3);
				// The status text clears once loading ends; the test waits up to two seconds for
				// that.
				Engine.WaitUntil(() => Status(app) == "", 2);
			}
		}

		[Fact]
		public void ADroppedFileLoadsAndTheStatusBarShowsItsProgress() {
			using (var app = new App("--hideInit")) {
				// The built peaks reach the waveform on the window's thread.
				var window = app.On(() => Thread.CurrentThread);
				var elsewhere = false;
				// Records whether any redraw of the canvas ran off the window thread; |= keeps the
				// flag set once it turns true.
				app.Do(() => app.Get<WaveCanvas>("waveCanvas").Invalidated += (sender, e) => elsewhere |= Thread.CurrentThread != window);
				app.Drop(Recording);
				app.WaitIdle();
				Assert.StartsWith("\"" + Recording + "\" [00:00:00 - 00:00:12]", app.On(() => app.View.Text));
				Assert.False(elsewhere);

				// A rebuild of the peaks is held at its start until the status bar has shown its progress.
				var shown = new ManualResetEvent(false);
				app.Do(() => app.Get<ToolStripStatusLabel>("statusLabel").TextChanged += (sender, e) => {
					var status = ((ToolStripItem)sender).Text;
					if (status.StartsWith("Building peaks ") && status.EndsWith("%")) shown.Set();
				});
				// Blocks the builder at its start for up to ten seconds. If progress were only
				// shown after the build, the event would never be set and the check below would
				// fail.
				app.Part<PeaksBuilder>("peaksBuilder").Begin += (sender, e) => shown.WaitOne(10000);
				// Switching AGC on is what starts the rebuild here.
				app.Click("agcButton");
				app.WaitIdle();
				Assert.True(shown.WaitOne(0));
			}
		}

		[Fact]
		public void FileOpenLoadsTheChosenFile() {
			using (var app = new App("--hideInit")) {
				var dialog = app.Get<OpenFileDialog>("openFileDialog");
				app.Open(app.Menu.OpenFileItem);
				// A fresh open dialog offers the combined filter first.
				Assert.Equal("All supported files", app.On(() => App.DialogPart<ComboBox>(dialog, "fileTypeComboBox").Text));

				app.Do(() => {
					App.DialogPart<ComboBox>(dialog, "fileNameComboBox").Text = Recording;
					App.DialogPart<Button>(dialog, "openSaveButton").PerformClick();
				});
				app.WaitIdle();

				Assert.StartsWith("\"" + Recording + "\"", app.On(() => app.View.Text));
			}
		}

		[Fact]
		public void AnUnsupportedFileGivesItsWarning() {
			var text = Path.Combine(Engine.Folder, "readme.wav");
			File.WriteAllText(text, "not audio");
			using (var app = new App("--hideInit")) {
				// The drop is posted with BeginInvoke so that Do returns before the modal warning
				// blocks the window thread.
				app.Do(() => app.View.BeginInvoke(new Action(() => app.Drop(text))));
				var warning = app.WaitForDialog();
				Assert.Equal("The file format is not supported.", app.TextOf(warning));
				app.Click(warning, "OK");

				// After the warning no file is loaded, and the next drop shows the window still
				// accepts files.
				Assert.False(app.Model.FileLoaded);
				app.Drop(Recording);
				app.WaitIdle();
			}
		}

		[Fact]
		public void TheLanguageMenuSwitchesEveryText() {
			using (var app = new App("--hideInit")) {
				var items = app.On(() => app.Menu.LanguageMenu.DropDownItems.Cast<ToolStripMenuItem>().ToList());
				Assert.Equal(new[] { "en-US", "ru-RU" }, items.Select(i => i.Name).OrderBy(n => n));
				var english = items.First(i => i.Name == "en-US");
				var russian = items.First(i => i.Name == "ru-RU");
				// The current language is checked and disabled so it cannot be picked again.
				Assert.True(english.Checked && !english.Enabled);

				app.Do(() => russian.PerformClick());

				Assert.Equal("ru-RU", app.Model.Culture.Name);
				Assert.True(russian.Checked && !russian.Enabled);
				Assert.True(!english.Checked && english.Enabled);
				Assert.Equal("Воспроизведение", app.On(() => app.Get<ToolStripItem>("playButton").Text));
				Assert.Equal("Файл", app.On(() => app.Menu.FileMenu.Text));
			}
		}

		[Fact]
		public void PlayPauseStopAndTheKeys() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				app.Click("playButton");
				Engine.WaitUntil(() => app.On(() => app.Get<ToolStripButton>("playButton").Checked), 2);

				app.Key(Keys.Space);
				Engine.WaitUntil(() => app.On(() => app.Get<ToolStripButton>("pauseButton").Checked), 2);
				// Positions count samples over both channels, so five seconds is 5 × 8000 × 2 =
				// 80000.
				var paused = Output(app).Position;

				app.Key(Keys.Right);
				Assert.Equal(paused + 5 * 8000 * 2, Output(app).Position);
				app.Key(Keys.Left);
				app.Key(Keys.Left);
				// Right and then two Lefts come to five seconds back, held at zero. For example,
				// paused at 16000 gives 96000, then 16000, then max(0, −64000) = 0.
				Assert.Equal(Math.Max(0, paused - 5 * 8000 * 2), Output(app).Position);

				app.Key(Keys.Space);
				Engine.WaitUntil(() => app.On(() => app.Get<ToolStripButton>("playButton").Checked), 2);
				app.Click("stopButton");
				Engine.WaitUntil(() => app.On(() => app.Get<ToolStripButton>("stopButton").Checked), 2);
				Assert.Equal(0, Output(app).Position);
				Assert.Equal("00:00:00", app.On(() => app.Get<ToolStripItem>("stopWatchLabel").Text));
				// Stop returns the position label to the start time parsed from the file name.
				Assert.Equal("14:15:00 05 October 2023", app.On(() => app.Get<ToolStripItem>("timePositionLabel").Text));
			}
		}

		[Fact]
		public void TheVolumeSliderSetsTheVolumeAndItsMetersShowTheLevels() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var volume = app.Get<VolumeTrackBar>("volumeTrackBar");
				Assert.Equal(100, app.On(() => volume.Value));

				app.Drag(volume, app.On(() => volume.Width - 1) / 4);
				// A quarter of the usable width sets the volume to 0.25, to one decimal place.
				Assert.Equal(0.25f, Player(app).Volume, 1);

				app.Click("playButton");
				// The left meter follows the tone, the right one the silence.
				Engine.WaitUntil(() => App.Field<int>(volume, "leftLevel") > 0, 2);
				Assert.Equal(0, App.Field<int>(volume, "rightLevel"));
			}
		}

		[Fact]
		public void AutoPausePausesAfterItsDurationAndResumes() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var autoPause = app.Get<AutoPauseTrackBar>("autoPauseTrackBar");
				// A fifth of the bar: two seconds of playing, then two of pause.
				app.Drag(autoPause, app.On(() => autoPause.Width - 1) / 5);
				var control = app.Part<AutoPauseControl>("autoPauseControl");
				Assert.Equal(0.2f, control.AutoPauseDuration, 1);

				app.Click("playButton");
				// Each wait allows four seconds, time for the two-second phase plus slack.
				Engine.WaitUntil(() => control.Paused, 4);
				Assert.False(Player(app).ActivePlaying);
				Engine.WaitUntil(() => !control.Paused, 4);
				Assert.True(Player(app).ActivePlaying);
			}
		}

		[Fact]
		public void ClickingTheTimeAxisSeeks() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var axis = app.Get<AxisCanvas>("axisCanvas");
				app.Mouse(axis, "OnMouseDown", app.On(() => axis.Width - 1) / 2);

				Assert.Equal(0.5f, app.On(() => axis.CursorPosition), 2);
				// Half of the twelve-second recording is six seconds.
				Assert.Equal(6.0, Player(app).Seconds, 1);
			}
		}

		[Fact]
		public void ASelectedFragmentOpensInANewWindow() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var wave = app.Get<WaveCanvas>("waveCanvas");
				int width = app.On(() => wave.Width);

				// A fragment shorter than two seconds is not offered.
				app.Mouse(wave, "OnMouseDown", width / 2);
				// A one-pixel drag covers about 12/width seconds, far less than two seconds, so no
				// selection remains.
				app.Mouse(wave, "OnMouseUp", width / 2 + 1);
				Assert.Equal(0, app.On(() => wave.SelectionStop));
				Assert.False(app.On(() => app.Get<ContextMenuStrip>("selectionMenu").Visible));

				// A start that falls inside a stereo frame.
				int from = Enumerable.Range(width / 4, width / 4).First(x => (long)(x / (float)width * (8000L * 12 * 2)) % 2 == 1);
				app.Mouse(wave, "OnMouseDown", from);
				app.Mouse(wave, "OnMouseMove", width / 2);
				app.Mouse(wave, "OnMouseUp", width * 3 / 4);
				Assert.Equal(from / (float)width, app.On(() => wave.SelectionStart));
				Assert.Equal(0.75f, app.On(() => wave.SelectionStop), 2);
				Assert.True(app.On(() => app.Get<ContextMenuStrip>("selectionMenu").Visible));

				var start = app.On(() => wave.SelectionStart);
				var before = Children();
				app.Click("openInNewWindowItem");
				Process child = null;
				// A new child process is found by comparing process ids before and after the
				// click, for up to five seconds.
				Engine.WaitUntil(() => (child = Children().FirstOrDefault(p => !before.ContainsKey(p.Key)).Value) != null, 5);
				try {
					// On Linux /proc/<id>/cmdline holds the arguments separated by NUL characters.
					var arguments = File.ReadAllText("/proc/" + child.Id + "/cmdline").Split('\0');
					Assert.Contains("--hideInit", arguments);
					Assert.Equal(Recording, arguments[Array.IndexOf(arguments, "-filepath") + 1]);
					// The region starts on a whole stereo frame.
					Assert.Equal((long)(start * (8000L * 12 * 2)) - 1, long.Parse(arguments[Array.IndexOf(arguments, "-activeRegionIndex") + 1]));
					// The second process is still running with its window after a while.
					Thread.Sleep(3000);
					Assert.False(child.HasExited);
				}
				finally {
					// The child is killed even when an assertion fails, so no window is left
					// running.
					child.Kill();
				}
				// Opening the fragment clears the selection.
				Assert.Equal(0, app.On(() => wave.SelectionStop));
			}
		}

		/// <summary>Processes of the program started by this test run, by id.</summary>
		static Dictionary<int, Process> Children() =>
			Process.GetProcesses().Where(p => {
				// Matches processes whose first argument after the executable is "-filepath".
				// Processes that end or cannot be read throw here and are left out.
				try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("Minolio.SoundProcessor.exe\0-filepath"); }
				catch (Exception) { return false; }
			}).ToDictionary(p => p.Id);

		[Fact]
		public void MixAllChannelsAveragesThemIntoOne() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				Assert.True(app.On(() => app.Get<ToolStripItem>("toMonoButton").Enabled));
				app.Click("toMonoButton");
				app.WaitIdle();

				var peaks = app.Part<PeaksBuilder>("peaksBuilder").Peaks;
				Assert.Single(peaks);
				// The left tone and the silent right channel average to half the tone.
				Assert.InRange(peaks[0].Max(), 0.24f, 0.26f);
				Assert.True(app.Part<AudioProcessing>("audioOutputStreamProcessing").Mixer.Enable);

				// A second click undoes the mix, and both channels' peaks come back.
				app.Click("toMonoButton");
				app.WaitIdle();
				Assert.Equal(2, app.Part<PeaksBuilder>("peaksBuilder").Peaks.Count);
			}
		}

		[Fact]
		public void MixingIsNotOfferedForMono() {
			// Three seconds of the tone on a single channel.
			var mono = Engine.MakeWav("mono.wav", 8000, 16, 1, Engine.Signal(8000 * 3, 1, Tone));
			using (var app = new App(mono, "--hideInit")) {
				app.WaitIdle();
				Assert.False(app.On(() => app.Get<ToolStripItem>("toMonoButton").Enabled));
			}
		}

		[Fact]
		public void NoiseRemovalAndAutoGainFollowTheirButtonsAndSliders() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				// Both the playback chain and the file chain must follow every control.
				var output = app.Part<AudioProcessing>("audioOutputStreamProcessing");
				var file = app.Part<AudioProcessing>("audioFileStreamProcessing");
				var nrSlider = app.Get<View.Primitives.TrackBar>("nrTrackBar");
				var agcSlider = app.Get<View.Primitives.TrackBar>("agcTrackBar");

				// A slider moved while its processing is off does not turn it on.
				app.Drag(nrSlider, app.On(() => nrSlider.Width - 1));
				Assert.False(output.NR.Enable);

				app.Click("nrButton");
				Assert.True(output.NR.Enable && file.NR.Enable);
				Assert.Equal(1f, output.NR.Intensity);
				// Moving the slider to zero switches NR off, and moving it off zero switches NR
				// back on.
				app.Drag(nrSlider, 0);
				Assert.False(output.NR.Enable);
				app.Drag(nrSlider, app.On(() => nrSlider.Width - 1) / 2);
				Assert.True(output.NR.Enable);
				Assert.Equal(0.5f, output.NR.Intensity, 1);
				app.Click("nrDisableButton");
				Assert.False(output.NR.Enable || file.NR.Enable);

				app.Click("agcButton");
				Assert.True(output.AGC.Enable && file.AGC.Enable);
				Assert.Equal(-30f, output.AGC.Threshold);
				app.Drag(agcSlider, app.On(() => agcSlider.Width - 1));
				// The full slider sets a threshold of −60 dB on the file chain too.
				Assert.Equal(-60f, file.AGC.Threshold);
				app.Click("agcDisableButton");
				Assert.False(output.AGC.Enable || file.AGC.Enable);
				// Disabling AGC also resets its threshold to 0.
				Assert.Equal(0f, output.AGC.Threshold);
				// Waits for the rebuilds these clicks started before the app is disposed.
				app.WaitIdle();
			}
		}

		[Theory]
		[InlineData(".wav")]
		[InlineData(".flac")]
		public void SavingWritesTheFileAndAsksBeforeOverwriting(string extension) {
			var path = Path.Combine(Engine.Folder, "saved from window" + extension);
			// A file already at the path forces the overwrite question.
			File.WriteAllText(path, "old");
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var dialog = app.Get<SaveFileDialog>("saveFileDialog");
				var saving = app.Open(app.Menu.SaveFileItem);
				// Fills in the path and clicks Save on the window thread, then waits for a visible
				// modal form other than the save dialog and the main window, which is the
				// question.
				Func<Form> choose = () => {
					app.View.BeginInvoke(new Action(() => {
						App.DialogPart<ComboBox>(dialog, "fileNameComboBox").Text = path;
						App.DialogPart<Button>(dialog, "openSaveButton").PerformClick();
					}));
					Form question = null;
					Engine.WaitUntil(() => (question = app.On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != saving && f != app.View && f.Visible && f.Modal))) != null);
					return question;
				};

				// Cancel keeps the save dialog open and the old file as it was.
				var overwrite = choose();
				Assert.Equal("The file \"" + path + "\" already exists. Overwrite it?", app.TextOf(overwrite));
				app.Click(overwrite, "Cancel");
				Engine.WaitUntil(() => !app.On(() => overwrite.Visible));
				Assert.True(app.On(() => saving.Visible));
				Assert.Equal("old", File.ReadAllText(path));

				app.Click(choose(), "OK");
				Engine.WaitUntil(() => !app.On(() => saving.Visible));
				// Saving has finished once the writer is idle and the Save item is enabled again.
				Engine.WaitUntil(() => app.Part<AudioWriter>("audioWriter").Idle && app.On(() => app.Menu.SaveFileItem.Enabled));
			}
			using (var engine = new Engine(path)) {
				// The reloaded file must hold all 8000 × 12 × 2 samples at the same bit depth.
				Assert.Equal(8000 * 12 * 2, engine.Info.Length);
				Assert.Equal(16, engine.Info.BitDepth);
			}
		}

		[Fact]
		public void ASaveThatCannotStartWarnsAndTheNextSaveWorks() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				// Each case pairs a path with its expected warning; string.Format puts the path
				// into the text that has a placeholder.
				var cases = new[] {
					new[] { Path.Combine(Engine.Folder, "no such folder", "saved.flac"), "The file \"{0}\" cannot be written." },
					new[] { Path.Combine(Engine.Folder, "saved.mp3"), "The file format is not supported." },
				};
				foreach (var c in cases) {
					app.Do(() => app.View.BeginInvoke(new Action(() => app.Model.SaveFile(c[0]))));
					var warning = app.WaitForDialog();
					Assert.Equal(string.Format(c[1], c[0]), app.TextOf(warning));
					app.Click(warning, "OK");
				}

				var saved = Path.Combine(Engine.Folder, "saved after a warning.wav");
				File.Delete(saved);
				app.Model.SaveFile(saved);
				Engine.WaitUntil(() => app.Part<AudioWriter>("audioWriter").Idle && app.On(() => app.Menu.SaveFileItem.Enabled));
				// Sample data alone is 8000 × 12 × 2 samples × 2 bytes = 384000 bytes, so a larger
				// file holds the data plus a header.
				Assert.True(new FileInfo(saved).Length > 8000 * 12 * 4);
			}
		}

		[Fact]
		public void FilePropertiesListTheRecording() {
			using (var app = new App(Recording, "--hideInit")) {
				app.WaitIdle();
				var dialog = app.Open(app.Menu.FilePropertiesItem);
				// Maps each row's name to its value column.
				var rows = app.On(() => app.Get<PropertyDialog>("propertyDialog").Table.Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text));
				app.Do(() => dialog.Close());

				Assert.Equal("file_2_(231005-141500)_X.wav", rows["File name"]);
				Assert.Equal("00:00:12", rows["Duration"]);
				Assert.Equal("14:15:00 05 October 2023", rows["Recording start"]);
				Assert.Equal("14:15:12 05 October 2023", rows["Recording end"]);
				Assert.Equal("8000 Hz", rows["Sample rate"]);
				Assert.Equal("16 bit", rows["Bit depth"]);
				Assert.Equal("Stereo", rows["Channels"]);
			}
		}

		[Fact]
		public void AboutLinksTheLogFileAndTheLinksKeepTheWindowOpen() {
			using (var app = new App("--hideInit")) {
				var dialog = app.Open(app.Menu.AboutItem);
				var links = app.On(() => app.Get<AboutDialog>("aboutDialog").Links);
				// The first link carries the log file path as its data.
				var log = (string)app.On(() => links.Links[0].LinkData);
				app.Do(() => dialog.Close());

				Assert.Equal("Open log file", app.On(() => links.Text));
				Assert.Equal(app.Model.Settings.LogFilePath, log);
				Assert.Contains("View.SetListener() - Begin", ReadShared(log));

				// Opening the site can fail on a machine without a browser; the window stays.
				app.Do(() => app.Menu.OfficialSiteItem.PerformClick());
				Assert.True(app.On(() => app.View.Visible));
			}
		}

		/// <summary>
		/// The running program keeps the log open for writing, so it is opened here with
		/// FileShare.ReadWrite to read it alongside.
		/// </summary>
		static string ReadShared(string path) {
			using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd();
		}

		[Fact]
		public void ExitSavesTheWindowGeometryAndLanguage() {
			using (var app = new App("--hideInit")) {
				app.Do(() => {
					app.Menu.LanguageMenu.DropDownItems.Cast<ToolStripItem>().First(i => i.Name == "ru-RU").PerformClick();
					app.View.WindowState = FormWindowState.Normal;
					app.View.Bounds = new System.Drawing.Rectangle(30, 40, 640, 480);
				});
				app.Do(() => app.Menu.ExitItem.PerformClick());
				// Settings are saved during shutdown, so the test waits for the model to be
				// disposed before reading them.
				Engine.WaitUntil(() => app.Model.Disposed);
			}

			var settings = Settings.Load();
			Assert.Equal("ru-RU", settings.CultureName);
			Assert.Equal(FormWindowState.Normal, settings.MainFormState);
			Assert.Equal(640, settings.MainFormWidth);
			Assert.Equal(480, settings.MainFormHeight);

			using (var app = new App(true, "--hideInit")) {
				Assert.Equal("ru-RU", app.Model.Culture.Name);
				Assert.Equal(new System.Drawing.Size(640, 480), app.On(() => app.View.Size));
				// Started at that size, the window takes the clicks and keys that Mono's X11 driver hands it.
				var isEnabled = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("IsEnabled", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
				Assert.True((bool)app.On(() => isEnabled.Invoke(null, new object[] { app.View.Handle })));
			}
		}
	}
}
