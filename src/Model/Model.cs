/*
 * Coordinates a Form-based listener with the audio engine objects for one opened file. Init loads
 * settings and language tables, picks a culture and starts a background thread. That thread runs
 * startup, then pushes playback, peak and progress data to the window every SyncInterval ms, then
 * tears down and saves settings. LoadFile builds the engine objects around two streams of the same
 * file; pause detection runs first, and its End event starts the peak build. Listener calls go
 * through invoke or beginInvoke, which run them on the window's thread and send their exceptions
 * to unhandledException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Minolio.SoundProcessor.Model.AudioEngine;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using Minolio.SoundProcessor.Model.Components;
using Minolio.SoundProcessor.Model.Primitives;
using Timer = System.Windows.Forms.Timer;
using Utils = Minolio.SoundProcessor.Common.Utils;
using System.Xml;
using Minolio.SoundProcessor.Common;
using System.Globalization;
using log4net;
using log4net.Config;
namespace Minolio.SoundProcessor.Model
{
	internal class Model : IDisposable
	{
		#region Consts

		/// <summary>
		/// Milliseconds the sync loop sleeps between ticks; the same value is passed to
		/// autoPauseControl.UpdateProgress as the time that passed in one tick.
		/// </summary>
		public readonly int SyncInterval = 100;

		#endregion

		#region Attributes

		#region AudioDevice

		/// <summary>
		/// Set only after LoadFile has built every engine object. While it is false, sync,
		/// ShiftPosition and deinit skip all file work; once it is true, a further LoadFile starts
		/// a new process instead.
		/// </summary>
		private bool					fileLoaded;

		/// <summary>
		/// Two streams on the same path: the pause detector, peaks builder and writer read
		/// audioFileStream, while the player reads audioOutputStream, whose Position is the
		/// playback position.
		/// </summary>
		private AudioFileStream			audioFileStream;
		private AudioOutputStream		audioOutputStream;
		private AudioInfo				audioInfo;
		private AudioPlayer				audioPlayer;
		private AutoPauseControl		autoPauseControl;
		private AudioWriter				audioWriter;
		private PeaksBuilder			peaksBuilder;

		/// <summary>
		/// One processing chain per stream; every effect method below gives both chains the same
		/// values.
		/// </summary>
		private AudioProcessing			audioFileStreamProcessing;
		private AudioProcessing			audioOutputStreamProcessing;

		private PauseDetector			pauseDetector;

		#endregion

		#region Threading

		private Thread			backgroundThread;
		/// <summary>
		/// Set by AbortBackgroundThread; the sync loop checks it before each tick and, once it is
		/// true, goes on to deinit.
		/// </summary>
		private bool			onAbortBackgroundThread;

		#endregion

		#region UserInterface

		private IModelListener	listener;
		public  Settings		Settings;
		public Resources		Resources;
		private CultureInfo		culture;

		#endregion

		#region Arguments

		/// <summary>
		/// Parsed from the command line in Init and read later by TryLoadArguments and init;
		/// arg_hideInit skips the startup dialog and both web requests.
		/// </summary>
		private string			arg_filepath;
		private long?			arg_activeRegionIndex;
		private long?			arg_activeRegionLength;
		private List<long>		arg_pauseMarkers;
		private bool			arg_hideInit;
		#endregion

		/// <summary>
		/// Together these limit OnUpdatePeaks in sync to one call per 0.2 s while peaks are still
		/// being built.
		/// </summary>
		private DateTime		previousPeaksUpdateTime = DateTime.Now;
		private TimeSpan		peaksUpdatePeriod = TimeSpan.FromSeconds(0.2);

		/// <summary>
		/// Holds peaksBuilder.Idle from the previous tick, so one more update goes out in the first
		/// tick after the build ends.
		/// </summary>
		private bool			peaksReadyFlag;

		#endregion

		#region Constructors

		/// <summary>
		/// Log lines go to Settings.LogFilePath, the file the About dialog links to. Other
		/// processes of the program ("open in new window") write to it as well.
		/// </summary>
		static Model()
		{
			// MinimalLock opens the file only for each write, so several processes can take turns
			// appending to one log.
			var appender = new log4net.Appender.FileAppender
			{
				File = new Settings().LogFilePath,
				LockingModel = new log4net.Appender.FileAppender.MinimalLock(),
				Layout = new log4net.Layout.PatternLayout("%date [%thread] %-5level %logger %ndc - %message%newline")
			};
			appender.ActivateOptions();
			BasicConfigurator.Configure(appender);
		}

		public Model()
		{
			// Exceptions on the window's thread and on any other thread both end in
			// unhandledException, which logs them and shows a localized error.
			Application.ThreadException				+= (sender, e) => unhandledException(e.Exception);
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => unhandledException((Exception) e.ExceptionObject);
		}

		#endregion

		#region Methods

		public bool FileLoaded => fileLoaded;

		/// <summary>
		/// Must run before the other members: it fills Settings and Resources, which every
		/// localized message reads, and it starts the background thread.
		/// </summary>
		public void Init(IModelListener listener, string[] args)
		{
			Settings  = Settings.Load();
			Resources = new Resources();
			// Each file in the language directory becomes one culture named by the file name
			// without its extension; for example, "de-DE.xml" gives de-DE. A duplicate name makes
			// Add throw, and a name that is no culture makes the CultureInfo constructor throw.
			foreach (var cultureFile in Directory.GetFiles(Settings.LanguageFilesDirectory))
			{
				var culture = new CultureInfo(Path.GetFileNameWithoutExtension(cultureFile));
				var strings = Strings.Open(cultureFile);

				Resources.Cultures.Add(culture.Name, culture);
				Resources.Strings.Add(culture, strings);
			}

			// The listener is set before Culture is assigned, because the Culture setter calls
			// listener.OnChangeCulture.
			this.listener = listener;
			this.listener.SetListener(this);
			
			// An empty saved name means no choice was made. The system culture is used if its file
			// exists; otherwise the first loaded culture with the same two-letter language;
			// otherwise en-US, which then must be loaded. For example, system de-AT with only
			// de-DE loaded matches on "de" and picks de-DE.
			if (Settings.CultureName == "")
			{
				if (Resources.Cultures.ContainsKey(Application.CurrentCulture.Name)) Culture = Resources.Cultures[Application.CurrentCulture.Name];
				else
				{
					foreach (var culture in Resources.Cultures.Values)
					{
						if (culture.TwoLetterISOLanguageName == Application.CurrentCulture.TwoLetterISOLanguageName)
						{
							Culture = culture;
							break;
						}
					}
					if (Culture == null) Culture = Resources.Cultures["en-US"];
				}
			}
			else Culture = Resources.Cultures[Settings.CultureName];

			Utils.StringToArguments(args, out arg_filepath, out arg_activeRegionIndex, out arg_activeRegionLength, out arg_pauseMarkers, out arg_hideInit);

			// The thread starts only after the arguments are parsed, since init reads
			// arg_hideInit.
			StartBackgroundThread();
		}

		/// <summary>
		/// A missing region index or length becomes 0 before LoadFile. With no file argument,
		/// nothing is loaded.
		/// </summary>
		public void TryLoadArguments()
		{
			if (arg_filepath != null) LoadFile(arg_filepath, arg_activeRegionIndex == null ? 0 : arg_activeRegionIndex.Value, arg_activeRegionLength == null ? 0 : arg_activeRegionLength.Value, arg_pauseMarkers);
		}

		/// <summary>
		/// The first call opens path in this window. Every later call starts another process of
		/// this executable with the path, region and pause markers as arguments, so each window
		/// keeps one file.
		/// </summary>
		public void LoadFile(string path, long activeRegionIndex, long activeRegionLength, List<long> pauseMarkers)
		{
			if (fileLoaded)
			{
				new Process
				{
					StartInfo =
					{
						FileName  = Assembly.GetExecutingAssembly().Location,
						Arguments = Utils.ArgumentsToString(path, activeRegionIndex, activeRegionLength, pauseMarkers, true)
					}
				}.Start();
			}
			else
			{
				try
				{
					audioFileStream			= new AudioFileStream(path);
					audioOutputStream		= new AudioOutputStream(path);
					audioInfo				= new AudioInfo(audioFileStream, activeRegionIndex, activeRegionLength);
				}
				catch (FormatException ex)
				{
					// The streams opened before the failure are let go.
					audioFileStream?.Dispose();
					audioOutputStream?.Dispose();
					log.Warn(ex);
					invoke(() => listener.OnWarning(Resources.Strings[Culture].M_FileFormatException));
					return;
				}


				// Engine objects are built only after the streams and AudioInfo exist, because
				// each constructor takes them.
				audioPlayer				= new AudioPlayer(audioInfo, audioOutputStream);
				autoPauseControl		= new AutoPauseControl(audioPlayer);
				audioWriter				= new AudioWriter(audioInfo, audioFileStream);
				peaksBuilder			= new PeaksBuilder(audioInfo, audioFileStream);

				audioFileStreamProcessing = new AudioProcessing(audioInfo, audioFileStream);
				audioOutputStreamProcessing = new AudioProcessing(audioInfo, audioOutputStream);

				pauseDetector			= new PauseDetector(audioInfo, audioFileStream);

				#region EventHandlers
				// Every pause found trains the noise profiles of both chains with the same
				// samples.
				pauseDetector.PauseDetected += (float[] data, int dataLength, long streamPosition) =>
				{
					audioFileStreamProcessing.NR.NoiseProfile.TrainNoiseProfile(data);
					audioOutputStreamProcessing.NR.NoiseProfile.TrainNoiseProfile(data);
				};

				// Analysis begin and end go through invoke, which waits for the window. The peaks
				// and saving events use beginInvoke, which only queues the call.
				pauseDetector.Begin		+= (sender, e) => invoke(listener.OnAnalysisBegin);

				// This chains the jobs: the peak build starts when pause analysis ends.
				pauseDetector.End		+= (sender, e) =>
				{
					invoke(listener.OnAnalysisEnd);
					peaksBuilder.PerformBuildingPeaks();
				};

				peaksBuilder.Begin		+= (sender, e) => beginInvoke(listener.OnBuildingPeaksBegin);

				peaksBuilder.End		+= (sender, e) =>
				{
					// The peaks of this build go to the window's thread; a next build makes a new list.
					var peaks = peaksBuilder.Peaks;
					beginInvoke(() => listener.OnUpdatePeaks(peaks));
					beginInvoke(listener.OnBuildingPeaksEnd);
				};

				audioWriter.Begin		+= (sender, e) => beginInvoke(listener.OnSavingBegin);

				audioWriter.End			+= (sender, e) => beginInvoke(listener.OnSavingEnd);
				#endregion

				// fileLoaded is set only after every object above exists, because sync reads all
				// of them once it is true.
				pauseDetector.PerformDetectingPauses();
				
				fileLoaded = true;

				invoke(() =>
				{
					// Positions count samples across all channels, so SamplesToSeconds needs
					// Channels. For example, index 882000 with 2 channels at 44100 Hz is 10 s.
					double sBegin	= Utils.SamplesToSeconds(audioInfo.ActiveRegionIndex, audioInfo.Channels, audioInfo.SampleRate);
					double sEnd		= Utils.SamplesToSeconds(audioInfo.ActiveRegionIndex + audioInfo.ActiveRegionLength, audioInfo.Channels, audioInfo.SampleRate);
					string nameCaption	= string.Format("\"{0}\" [{1} - {2}]", audioInfo.FileName, Utils.SecondsToRelativeTimeString(sBegin), Utils.SecondsToRelativeTimeString(sEnd));
						
					// Volume is sent as a percent, so 0.75 becomes 75. The last argument tells the
					// window whether the file has one channel.
					listener.OnLoadAudioFile(nameCaption, (float) sBegin, (float) sEnd, (int) (audioPlayer.Volume * 100.0f), audioInfo.Channels == 1);

				});
			}
		}


		/// <summary>
		/// Builds a flat list of alternating label and value entries in the current culture and
		/// hands it to the window synchronously.
		/// </summary>
		public void UpdateFileProperties()
		{
			var fileProperties = new List<string>();

			fileProperties.Add(Resources.Strings[Culture].V_FileName);
			fileProperties.Add(Path.GetFileName(audioInfo.FileName));
			fileProperties.Add(Resources.Strings[Culture].V_FileSize);
			// Size in KiB by integer division: 3,500,000 bytes gives 3417.
			fileProperties.Add(string.Format(Resources.Strings[Culture].F_FileSize, new FileInfo(audioInfo.FileName).Length / 1024));
			fileProperties.Add(Resources.Strings[Culture].V_Duration);
			fileProperties.Add(Utils.SecondsToRelativeTimeString(audioInfo.Duration));
			fileProperties.Add(Resources.Strings[Culture].V_RecordStartDate);
			// Without a record date, both date rows show V_Unknown. Otherwise the start is
			// InitialDate plus 0 s, and the stop is InitialDate plus Duration.
			fileProperties.Add(audioInfo.InitialDate == null ? Resources.Strings[Culture].V_Unknown : Utils.SecondsToAbsoluteTimeString(0, audioInfo.InitialDate, Culture));
			fileProperties.Add(Resources.Strings[Culture].V_RecordStopDate);
			fileProperties.Add(audioInfo.InitialDate == null ? Resources.Strings[Culture].V_Unknown : Utils.SecondsToAbsoluteTimeString(audioInfo.Duration, audioInfo.InitialDate, Culture));
			fileProperties.Add(Resources.Strings[Culture].V_Bitrate);
			// Average bits per second over the whole file, divided by 1000 and rounded: 3,600,000
			// bytes over 60 s gives 480.
			fileProperties.Add(string.Format(Resources.Strings[Culture].F_Bitrate, (int) Math.Round(new FileInfo(audioInfo.FileName).Length * 8 / audioInfo.Duration / 1000)));
			fileProperties.Add(Resources.Strings[Culture].V_SampleRate);
			fileProperties.Add(string.Format(Resources.Strings[Culture].F_SampleRate, audioInfo.SampleRate));
			fileProperties.Add(Resources.Strings[Culture].V_BitDepth);
			fileProperties.Add(string.Format(Resources.Strings[Culture].F_BitDepth, audioInfo.BitDepth));
			fileProperties.Add(Resources.Strings[Culture].V_Channels);
			// One and two channels get words; any other count is shown as its number.
			fileProperties.Add(audioInfo.Channels == 1 ? Resources.Strings[Culture].V_Mono : audioInfo.Channels == 2 ? Resources.Strings[Culture].V_Stereo : audioInfo.Channels.ToString());

			invoke(() => listener.OnUpdateFileProperties(fileProperties));
		}


		/// <summary>
		/// These pass straight to the engine objects, which exist only after LoadFile.
		/// </summary>
		public void Play()							=> audioPlayer.Play();
		public void Pause()							=> audioPlayer.Pause();
		public void Stop()							=> audioPlayer.Stop();
		public void SetVolume(float volume)			=> audioPlayer.Volume = volume;

		public void SetAutoPauseDuration(float autoPauseDuration) => autoPauseControl.AutoPauseDuration = autoPauseDuration;

		public void StartSeeking() {}
		/// <summary>
		/// position is a fraction of the active region. With index 1000 and length 8000, 0.5 puts
		/// the output stream at 5000.
		/// </summary>
		public void Seeking(float position)			=> audioOutputStream.Position = (long) (audioInfo.ActiveRegionIndex + position * audioInfo.ActiveRegionLength);
		public void StopSeeking() {}

		public void ShiftPosition(double shift)
		{
			if (!FileLoaded) return;

			// shift is in seconds: 2.0 s at 44100 Hz stereo moves 176400 samples. The result is
			// clamped to the active region, and a position past the end becomes its last frame.
			long newPosition = audioOutputStream.Position + (int) (shift * audioInfo.SampleRate * audioInfo.Channels);
			if (newPosition < audioInfo.ActiveRegionIndex) newPosition = audioInfo.ActiveRegionIndex;
			if (newPosition >= audioInfo.ActiveRegionIndex + audioInfo.ActiveRegionLength) newPosition = audioInfo.ActiveRegionIndex + audioInfo.ActiveRegionLength - audioInfo.Channels;

			audioOutputStream.Position = newPosition;

		}

		/// <summary>
		/// The selection bounds are fractions of the active region. With noise set, the span may be
		/// at most 3 × SampleRate samples. Otherwise it must exceed 2 × SampleRate × Channels
		/// samples; at 44100 Hz stereo, that means more than 176400.
		/// </summary>
		public bool IsSelectable(float selectionStart, float selectionStop, bool noise)
		{		
			if (noise)
			{
				if ((selectionStop - selectionStart) * audioInfo.ActiveRegionLength <= 3 * audioInfo.SampleRate) return true; 
				return false;
			}
			if ((selectionStop - selectionStart) * audioInfo.ActiveRegionLength > 2 * audioInfo.SampleRate * audioInfo.Channels) return true;
			return false;
		}

		/// <summary>
		/// Turns the selection into a new region and calls LoadFile. Because a file is already
		/// open, this starts a new window for the region and passes the pause markers found so far.
		/// </summary>
		public void LoadSelection(float selectionStart, float selectionStop)
		{
			long newActiveRegionIndex = (long) (audioInfo.ActiveRegionIndex + selectionStart * audioInfo.ActiveRegionLength);
			long newActiveRegionLength = (long) ((selectionStop - selectionStart) * audioInfo.ActiveRegionLength);
			// Regions start and end on whole frames, as stream positions do.
			newActiveRegionIndex -= newActiveRegionIndex % audioInfo.Channels;
			// With 2 channels, an index of 1001 becomes 1000, and a length of 8003 becomes 8002.
			newActiveRegionLength -= newActiveRegionLength % audioInfo.Channels;

			LoadFile(audioInfo.FileName, newActiveRegionIndex, newActiveRegionLength, pauseDetector.PauseMarkers);
		}

		/// <summary>
		/// All four effect methods follow one pattern. Each sets both chains, stops the running
		/// peak build, resets the file-stream chain's processors and builds the peaks again, so the
		/// waveform follows the new settings.
		/// </summary>
		public void RemovingSideTones(bool on)
		{
			audioOutputStreamProcessing.DC.Enable		= on;
			audioFileStreamProcessing.DC.Enable			= on;

			// Output has one channel while DC removal or the mixer is on, and otherwise the source
			// count; ToMonoSideTones applies the same rule.
			audioInfo.OutputChannels = audioOutputStreamProcessing.DC.Enable || audioOutputStreamProcessing.Mixer.Enable ? 1 : audioInfo.Channels;

			peaksBuilder.AbortBuildingPeaks();
			foreach (var audioProcessor in audioFileStreamProcessing.AudioProcessors)
			{
				audioProcessor.Reset();
			}
			peaksBuilder.PerformBuildingPeaks();
		}
		
		public void ToMonoSideTones(bool on)
		{
			audioOutputStreamProcessing.Mixer.Enable	= on;
			audioFileStreamProcessing.Mixer.Enable		= on;

			audioInfo.OutputChannels = audioOutputStreamProcessing.DC.Enable || audioOutputStreamProcessing.Mixer.Enable ? 1 : audioInfo.Channels;

			peaksBuilder.AbortBuildingPeaks();
			foreach (var audioProcessor in audioFileStreamProcessing.AudioProcessors)
			{
				audioProcessor.Reset();
			}
			peaksBuilder.PerformBuildingPeaks();
		}

		public void NoiseRemoval(bool on, float intensity)
		{
			audioOutputStreamProcessing.NR.Enable				= on;
			audioOutputStreamProcessing.NR.Intensity			= intensity;

			audioFileStreamProcessing.NR.Enable					= on;
			audioFileStreamProcessing.NR.Intensity				= intensity;

			peaksBuilder.AbortBuildingPeaks();
			foreach (var audioProcessor in audioFileStreamProcessing.AudioProcessors)
			{
				audioProcessor.Reset();
			}
			peaksBuilder.PerformBuildingPeaks();
		}

		public void AutoGain(bool on, float threshold)
		{
			audioOutputStreamProcessing.AGC.Enable				= on;
			audioOutputStreamProcessing.AGC.Threshold			= threshold;

			audioFileStreamProcessing.AGC.Enable				= on;
			audioFileStreamProcessing.AGC.Threshold				= threshold;

			peaksBuilder.AbortBuildingPeaks();
			foreach (var audioProcessor in audioFileStreamProcessing.AudioProcessors)
			{
				audioProcessor.Reset();
			}
			peaksBuilder.PerformBuildingPeaks();
		}

		/// <summary>
		/// Runs on the window's thread. It stops any save and peak build, resets the file-stream
		/// processors, replaces an existing file at path and starts saving. The three caught
		/// failures become localized warnings, two of them naming the path.
		/// </summary>
		public void SaveFile(string path)
		{
			invoke(() =>
			{
				audioWriter.AbortSaving();
				peaksBuilder.AbortBuildingPeaks();
				foreach (var audioProcessor in audioFileStreamProcessing.AudioProcessors)
				{
					audioProcessor.Reset();
				}

				try
				{
					if (File.Exists(path)) File.Delete(path);
					audioWriter.PerformSaving(path);
				}
				catch (InsufficientDiskSpaceException ex)
				{
					log.Warn(ex);
					invoke(() => listener.OnWarning(string.Format(Resources.Strings[Culture].M_InsufficientDiskSpace, path)));
				}
				catch (IOException ex)
				{
					log.Warn(ex);
					invoke(() => listener.OnWarning(string.Format(Resources.Strings[Culture].M_IOException, path)));
				}
				catch (FileFormatIsNotSupportedException ex)
				{
					log.Warn(ex);
					invoke(() => listener.OnWarning(Resources.Strings[Culture].M_FileFormatException));
				}
			});
		}

		#endregion

		#region Background Thread

		/// <summary>
		/// Starts at most one thread; backgroundThread is cleared again when the thread's method
		/// ends.
		/// </summary>
		public void StartBackgroundThread()
		{
			if (backgroundThread == null)
			{
				backgroundThread = new Thread(backgroundMethod)
				{
					Name = "Model.BackgroundThread"
				};
				backgroundThread.Start();
			}
		}

		/// <summary>
		/// The listener brackets each phase: startup, then the sync loop, then teardown, all on
		/// this thread.
		/// </summary>
		private void backgroundMethod()
		{
			invoke(listener.OnInitStart);

			init();
			
			invoke(listener.OnInitEnd);
			
			using (log4net.NDC.Push("model.sync"))
			{
				log.Debug("Begin");
				while (!onAbortBackgroundThread)
				{
					sync();
					Thread.Sleep(SyncInterval);
				}
				log.Debug("End");
			}

			invoke(listener.OnDeinitStart);
			
			deinit();

			invoke(listener.OnDeinitEnd);

			backgroundThread = null;
		}

		/// <summary>
		/// Only raises the flag. The thread ends its loop after the current sleep and then runs
		/// deinit itself, so teardown happens on the background thread.
		/// </summary>
		public void AbortBackgroundThread()
		{
			if (backgroundThread != null && !onAbortBackgroundThread)
			{
				onAbortBackgroundThread = true;
				backgroundThread = null;
			}
		}
		#endregion
		
		#region UI Methods
		/// <summary>
		/// Every set, including the first one in Init, notifies the window through OnChangeCulture.
		/// </summary>
		public CultureInfo Culture
		{
			set
			{
				culture = value;
				invoke(() => listener.OnChangeCulture(culture));
			}
			get => culture;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Shows startup progress through status messages. The banner and the update check run only
		/// when arg_hideInit is false; a failure in either is only logged.
		/// </summary>
		private void init()
		{
			if (!arg_hideInit) invoke(listener.ShowInitDialog);
			invoke(() => listener.OnUpdateStatusMessage(Resources.Strings[Culture].V_StartingUp + " ..."));

			Thread.Sleep(500);

			#region Update downloading
			bool newVersion = false;
			string newVersionUrl = "";
			if (!arg_hideInit)
			{
				invoke(() => listener.OnUpdateStatusMessage(Resources.Strings[Culture].V_CheckingForUpdates + " ..."));
				using (var webClient = new WebClient())
				{
					try
					{
						var data = webClient.DownloadData("http://www.vendor.example/adv.gif");
						var ms = new MemoryStream(data);
						// The image reads its stream for as long as it lives, so the stream stays open.
						invoke(() => listener.OnGetBanner(Image.FromStream(ms)));
					}
					catch (Exception ex)
					{
						log.Warn(ex);
					}
				}

				using (var webClient = new WebClient())
				{
					try
					{
						string xml = Encoding.UTF8.GetString(webClient.DownloadData("https://vendor.example/products/recorders/sp.xml"));
						XmlDocument doc = new XmlDocument();
						// With no resolver, the parser fetches no external resources named in the
						// document.
						doc.XmlResolver = null;
						doc.LoadXml(xml);
						// Version fields are compared left to right as integers, up to the shorter
						// length, and the first differing field decides. For example, 1.4.2
						// against 1.3.9 reports an update, while 1.2 against 1.2.5 does not.
						string[] newVersionFields = doc.GetElementsByTagName("Version")[0].InnerText.Split('.');
						string[] currentVersionFields = Application.ProductVersion.Split('.');

						for (int i = 0; i < Math.Min(newVersionFields.Length, currentVersionFields.Length); ++i)
						{
							if (Convert.ToInt32(newVersionFields[i]) != Convert.ToInt32(currentVersionFields[i]))
							{
								if (Convert.ToInt32(newVersionFields[i]) > Convert.ToInt32(currentVersionFields[i]))
								{
									newVersionUrl = doc.GetElementsByTagName("Link")[0].InnerText;
									newVersion = true;
								}
								break;
							}
						}
					}
					catch (Exception ex)
					{
						log.Warn(ex);
					}
				}
				Thread.Sleep(3000);
			}
			#endregion



			invoke(() => listener.OnUpdateStatusMessage(Resources.Strings[Culture].V_InitializingAudioDevice + " ..."));

			Thread.Sleep(250);

			// The audio device is opened on the window's thread with the form's handle, so the
			// listener must be a Form. On failure, the dialog is hidden and the exception
			// rethrown; the invoke wrapper then passes it to unhandledException.
			invoke(() =>
			{
				try
				{
					Minolio.SoundProcessor.Model.AudioEngine.Audio.Init(((Form) listener).Handle);
				}
				catch (Exception ex)
				{
					invoke(() => listener.HideInitDialog());
					throw ex;
				}
			});
			
			invoke(() => listener.OnUpdateStatusMessage(""));
			Thread.Sleep(250);

			invoke(() => listener.HideInitDialog());

			// The new-version notice is shown only after the startup dialog is hidden.
			if (newVersion) invoke(()=>listener.OnNewVersionAvailable(newVersionUrl));
		}
		#region Thread-safe GUI Updating
		private void invoke0(Delegate method)		=> listener.Invoke(method, null);
		
		/// <summary>
		/// Blocks until the window's thread has run method. An exception from method goes to
		/// unhandledException instead of the caller.
		/// </summary>
		private void invoke(MethodInvoker method)	=> listener.Invoke(new MethodInvoker(() =>
																{
																	try
																	{
																		method();
																	}
																	catch (Exception ex)
																	{
																		unhandledException(ex);
																	}
																}), null);

		/// <summary>
		/// Queues method on the window's thread and returns at once, so engine events don't wait
		/// for the window; exceptions are handled as in invoke.
		/// </summary>
		private void beginInvoke(MethodInvoker method) => listener.BeginInvoke(new MethodInvoker(() =>
																			{
																				try
																				{
																					method();
																				}
																				catch (Exception ex)
																				{
																					unhandledException(ex);
																				}
																			}), null);
		#endregion

		/// <summary>
		/// One tick, run on the window's thread; nothing happens before a file is loaded.
		/// </summary>
		private void sync()
		{
			invoke(() =>
			{
				if (!fileLoaded) return;

				autoPauseControl.UpdateProgress(SyncInterval);

				// Fraction of the active region already played. With index 1000, length 8000 and
				// position 3000, it gives 0.25.
				float positionInProgress = (audioOutputStream.Position - audioInfo.ActiveRegionIndex) / (float) audioInfo.ActiveRegionLength;

				listener.OnUpdatePlaybackData(
					audioInfo.InitialDate == null ? "" : Utils.SecondsToAbsoluteTimeString(audioPlayer.Seconds, audioInfo.InitialDate, Culture),
					Utils.SecondsToRelativeTimeString(audioPlayer.Seconds),
					positionInProgress,
					audioPlayer.LeftLevel,
					audioPlayer.RightLevel,
					autoPauseControl.Progress,
					autoPauseControl.Paused,
					audioPlayer.ActivePlaying
				);

				if (!peaksReadyFlag && (DateTime.Now - previousPeaksUpdateTime) > peaksUpdatePeriod)
				{
					listener.OnUpdatePeaks(peaksBuilder.Peaks);
					previousPeaksUpdateTime = DateTime.Now;
				}
				peaksReadyFlag = peaksBuilder.Idle;

				// Only one status is shown, chosen in this order: analysis, then peak building,
				// then saving; with none running, the message is cleared.
				if (!pauseDetector.Idle)		listener.OnUpdateStatusMessage(string.Format("{0} {1}%",					Resources.Strings[Culture].V_FileAnalysis,	pauseDetector.Progress.ToString()));
				else if (!peaksBuilder.Idle)	listener.OnUpdateStatusMessage(string.Format("{0} {1}%",					Resources.Strings[Culture].V_BuildingPeaks,	peaksBuilder.Progress.ToString()));
				else if (!audioWriter.Idle)		listener.OnUpdateStatusMessage(string.Format("{0} {1}%",					Resources.Strings[Culture].V_SavingFile,	audioWriter.Progress.ToString()));
				else							listener.OnUpdateStatusMessage("");
			});
		}

		/// <summary>
		/// Stops the three jobs and closes both streams if a file is open, then saves settings and
		/// marks the model disposed.
		/// </summary>
		private void deinit()
		{
			if (fileLoaded)
			{
				pauseDetector.AbortDetectingPauses();
				peaksBuilder.AbortBuildingPeaks();
				audioWriter.AbortSaving();

				audioFileStream.Dispose();
				audioOutputStream.Dispose();
			}

			Settings.Save();

			disposed = true;
		}

		/// <summary>
		/// Logs on the calling thread. The exception is rethrown inside the window-thread call only
		/// so that catch can pick the message by type: audio-device problems get their own text,
		/// and everything else gets the general one.
		/// </summary>
		private void unhandledException(Exception e)
		{
			log.Error("Unhandled Exception",e);
			invoke(() =>
			{
				try
				{
					throw e;
				}
				catch (AudioDeviceProblemException)
				{
					listener.OnError(Resources.Strings[Culture].M_AudioDeviceProblem);
				}
				catch (Exception)
				{
					listener.OnError(Resources.Strings[Culture].M_UnhandledException);
				}
			});
		}

		#endregion

		#region Disposing

		private bool disposing;
		private bool disposed;

		public bool Disposing => disposing;

		public bool Disposed => disposed;

		/// <summary>
		/// Only begins shutdown. Disposed turns true once deinit has run on the background thread.
		/// </summary>
		public void Dispose()
		{
			if (disposed || disposing) return;
			disposing = true;
			AbortBackgroundThread();
	
		}

		#endregion

		#region LOGGING
		static readonly ILog log = LogManager.GetLogger("Model");

		#endregion
	}
}
