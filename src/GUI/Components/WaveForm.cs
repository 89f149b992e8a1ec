/*
 * Shows one span of an audio environment's source as a waveform under a time axis, plays that
 * span, and runs one background job at a time on it: building peaks, saving, or speech
 * recognition. DrawWave, SaveWave and RecognizeWave each set one of three flags and start the
 * BackgroundWorker, and DoWork picks the job from the flag combination. A 50 ms timer
 * (updater_Tick) polls the level meters, the auto-pause cycle, the playback position and the job's
 * progress. Once the worker is idle, the timer runs the completion step for the flag still set and
 * clears it. A selection on the wave canvas opens a menu that either raises CopyData for a new
 * form or adds a comment through the main window's comments tool.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Minolio.SoundProcessor.GUI.Templates;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.AudioEngine.Components;
using Minolio.SoundProcessor.Settings;
using System.ComponentModel;

using Un4seen.Bass;

namespace Minolio.SoundProcessor.GUI.Components
{
    /// <summary>
    /// The body panel, buttons, labels and tool strip items used below are inherited from
    /// WaveFormTemplate, and the two canvases are added into body by the constructor.
    /// </summary>
    internal class WaveForm : WaveFormTemplate
    {
        /// <summary>
        /// Raised only from the "open in new form" menu item, with a cloned environment and the
        /// selected span; handlers receive this form as sender.
        /// </summary>
        public event CopyDataEventHandler CopyData;
        /// <summary>
        /// The Runtime side drives playback and the level meters, while the Offtime side supplies
        /// source info and runs the save and recognition jobs.
        /// </summary>
        public readonly AudioEnvironment audioEnvironment;
        public bool OfftimeEdited;
        public bool RuntimeEdited;
        /// <summary>
        /// Start of the shown span in source Position units; the time math divides these by
        /// channels and sample rate, so they count interleaved samples.
        /// </summary>
        private int sourceIndex;
        /// <summary>
        /// Length of the shown span in the same units as sourceIndex.
        /// </summary>
        private int sourceCount;
        private int savingResult;
        /// <summary>
        /// Peak data for the span, built by the drawing job and read by the wave canvas; its
        /// Progress drives the drawing progress bar.
        /// </summary>
        private Peaks peaks;
        /// <summary>
        /// Wall-clock time of the span's first sample: the source's initial time plus startSecond.
        /// </summary>
        public DateTime startDate;
        private DateTime stopDate;
        /// <summary>
        /// Offset of the span from the source start in seconds, and the span's duration in seconds.
        /// </summary>
        private double startSecond;
        private double seconds;
        /// <summary>
        /// Chosen once in the constructor and used for the range label and every stopwatch update.
        /// </summary>
        public string dateFormat;
        private ContextMenuStrip selectionMenu;
        private BackgroundWorker worker;
        private AxisCanvasTemplate axisCanvas;
        private WaveCanvas waveCanvas;
        private Timer updater;
        /// <summary>
        /// At most one of these three flags is set by a start method, and DoWork runs a job only
        /// when its own flag is the only one set.
        /// </summary>
        private bool drawingFlag;
        private bool savingFlag;
        private bool recognitionFlag;
        /// <summary>
        /// Auto-pause counts up to autoPauseSecondsMax times the slider value while playing, then
        /// counts back down; autoPauseUp holds the direction.
        /// </summary>
        private double autoPauseSecondsMax = 10;
        private double autoPauseSeconds;
        private bool autoPauseUp = true;
        /// <summary>
        /// Target path with its extension removed, kept for saving comments after the audio save
        /// completes.
        /// </summary>
        private string savingPath;

        public int SourceIndex
        {
            get
            {
                return sourceIndex;
            }
        }

        public int SourceCount
        {
            get
            {
                return sourceCount;
            }
        }

        /// <summary>
        /// True while the background job runs or its completion step in updater_Tick has not run
        /// yet. Selection, focus handling and new jobs all check it, so only one job runs at a time
        /// and each job's completion step runs before the next job sets its flag.
        /// </summary>
        public bool Blocked
        {
            get
            {
                return worker.IsBusy || drawingFlag || savingFlag || recognitionFlag;
            }
        }

        /// <summary>
        /// tag is stored in Tag; sourceIndex and sourceCount fix the span this form shows for its
        /// whole life.
        /// </summary>
        public WaveForm(AudioEnvironment audioEnvironment, int sourceIndex, int sourceCount, int tag)
        {
            // Registers the environment with the comments tool; Close or the finalizer pairs this
            // with Deactivate.
            Global.MainWindow.commentsTool1.Activate(audioEnvironment);

            // The Fill canvas is added before the Top-docked axis, so WinForms docks the axis
            // first and gives the wave canvas the remaining area.
            waveCanvas = new WaveCanvas();
            waveCanvas.Dock = DockStyle.Fill;
            body.Controls.Add(waveCanvas);

            axisCanvas = new AxisCanvasTemplate();
            axisCanvas.Size = new Size(
                100,
                18
            );
            axisCanvas.Dock = DockStyle.Top;
            body.Controls.Add(axisCanvas);

            Tag = tag;
            this.audioEnvironment = audioEnvironment;
            // The position is assigned and then read back, so the stored index is whatever the
            // source reports after the assignment.
            this.audioEnvironment.Runtime.AudioSource.Position = sourceIndex;
            this.sourceIndex = (int)this.audioEnvironment.Runtime.AudioSource.Position;
            this.sourceCount = sourceCount;
            // Example: index 882000 with 2 channels at 44100 Hz gives 882000 / 2 / 44100 = 10
            // seconds.
            startSecond = ((double)sourceIndex / audioEnvironment.Offtime.AudioSource.Info.Channels
                / audioEnvironment.Offtime.AudioSource.Info.SampleRate);
            // Example: count 2646000 with 2 channels at 44100 Hz gives a 30-second span.
            seconds = ((double)sourceCount / audioEnvironment.Offtime.AudioSource.Info.Channels
                / audioEnvironment.Offtime.AudioSource.Info.SampleRate);

            updater = new Timer();
            // Each tick is 50 ms; the auto-pause counter advances by exactly this interval per
            // tick.
            updater.Interval = 50;
            updater.Tick += new EventHandler(updater_Tick);
            // The menu items are addressed by index 0, 1 and 2 in ItemClicked and
            // RefreshInterface, so their order must stay as added.
            selectionMenu = new ContextMenuStrip();
            selectionMenu.Items.Add("Open in new form", Properties.Resources.Arrowdown16x16);
            selectionMenu.Items.Add("Comment", Properties.Resources.Documentpencil16x16);
            selectionMenu.Items.Add("Cancel", Properties.Resources.Block16x16);
            startDate = audioEnvironment.Offtime.AudioSource.Info.InitialTime + TimeSpan.FromSeconds(startSecond);
            stopDate = audioEnvironment.Offtime.AudioSource.Info.InitialTime + TimeSpan.FromSeconds(startSecond + seconds);
            // A year of 1, as in default(DateTime), is treated as no known date, so only the time
            // of day is shown.
            if (audioEnvironment.Offtime.AudioSource.Info.InitialTime.Year == 1)
            {
                dateFormat = "HH:mm:ss";
            }
            else
            {
                dateFormat = "dd.MM.yyyy HH:mm:ss";
            }
            // Example: a start at 10:00:10 and a span of 30 s without a date gives "10:00:10 -
            // 10:00:40".
            label.Text = startDate.ToString(dateFormat) + " - " + stopDate.ToString(dateFormat);
            stopWatch.Text = startDate.ToString(dateFormat);
            peaks = new Peaks(audioEnvironment, sourceIndex, sourceCount);
            worker = new BackgroundWorker();
            // DoWork runs on a worker thread and touches no controls; progress and results reach
            // the UI only through updater_Tick.
            worker.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    if (drawingFlag && !savingFlag && !recognitionFlag)
                    {
                        peaks.Build();
                    }
                    if (!drawingFlag && savingFlag && !recognitionFlag)
                    {
                        // Save's result is kept for the completion step in updater_Tick, where -1
                        // is reported as insufficient disk space; it stays -1 when Save throws.
                        savingResult = -1;
                        savingResult = audioEnvironment.Offtime.AudioWriter.Save(
                            (string)e.Argument,
                            this.sourceIndex,
                            this.sourceCount,
                            audioEnvironment.Offtime.Mixer.OutputChannels
                        );
                    }
                    if (!drawingFlag && !savingFlag && recognitionFlag)
                    {
                        // The last argument is true only when the current language's name equals
                        // the given string.
                        audioEnvironment.Offtime.SpeechRecognizer.Start(this.sourceIndex, this.sourceCount,
                            Global.Languages[Global.LanguageIndex].Name == "Русский");
                    }
                }
            );
            // axisCanvas.Minimum is later subtracted from player seconds to turn them into an
            // offset from startDate.
            axisCanvas.Init(
                (float)startSecond,
                (float)(startSecond + seconds)
            );
            // Shared by the three seeking handlers, so StopSeeking resumes playback only when
            // StartSeeking was the one that paused it.
            Boolean isPlayerPaused = false;
            axisCanvas.StartSeeking += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    if (audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                    {
                        audioEnvironment.Runtime.AudioPlayer.Pause();
                        isPlayerPaused = true;
                    }
                }
            );
            axisCanvas.Seeking += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    // The player position is moved only while playback is stopped or paused, which
                    // StartSeeking arranges for a playing player.
                    if (!audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                    {
                        audioEnvironment.Runtime.AudioPlayer.Seconds = axisCanvas.Seconds;
                    }
                    // Example: player at 12.5 s with Minimum 10 shows startDate plus 2.5 s.
                    stopWatch.Text = (startDate + TimeSpan.FromSeconds(audioEnvironment.Runtime.AudioPlayer.Seconds - axisCanvas.Minimum)).ToString(dateFormat);
                }
            );
            axisCanvas.StopSeeking += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    if (isPlayerPaused)
                    {
                        audioEnvironment.Runtime.AudioPlayer.Play();
                        isPlayerPaused = false;
                    }
                }
            );
            waveCanvas.Init(peaks);
            MinimumSize = new Size(0, 100);
            // Captured by the selection and menu handlers below to hold the last accepted
            // selection.
            int selectionStart = 0, selectionStop = 0;
            // Selections are only accepted here and are carried to the menu handlers through
            // selectionStart and selectionStop, since the menu is answered later.
            waveCanvas.SelectionChanged += new WaveCanvas.SelectionEventHandler(
                (int startIndex, int stopIndex) =>
                {
                    // Selections shorter than a tenth of a second are dropped. Example: at 44100
                    // Hz stereo, (stop - start) / 2 must reach 4410, so spans under 8820 index
                    // units are reset. Selections are also dropped while a job runs.
                    if ((stopIndex - startIndex) / audioEnvironment.Offtime.AudioSource.Info.Channels <
                        audioEnvironment.Offtime.AudioSource.Info.SampleRate / 10 || Blocked)
                    {
                        waveCanvas.ResetSelection();
                        return;
                    }
                    selectionStart = startIndex;
                    selectionStop = stopIndex;
                    selectionMenu.Show(Control.MousePosition.X, Control.MousePosition.Y);
                }
            );
            // Any close other than clicking an item, such as clicking outside the menu, clears the
            // selection; clicked items are handled in ItemClicked.
            selectionMenu.Closing += new ToolStripDropDownClosingEventHandler(
                (object sender, ToolStripDropDownClosingEventArgs e) =>
                {
                    if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
                    {
                        waveCanvas.ResetSelection();
                    }
                }
            );
            selectionMenu.ItemClicked += new ToolStripItemClickedEventHandler(
                (object sender, ToolStripItemClickedEventArgs e) =>
                {
                    int i = selectionMenu.Items.IndexOf(e.ClickedItem);
                    if (i == 0)
                    {
                        // The environment is cloned so the new form gets its own; the count is
                        // stop minus start in index units.
                        OnCopyData(audioEnvironment.Clone(), selectionStart, selectionStop - selectionStart);
                    }
                    if (i == 1)
                    {
                        // Adds an empty comment over the selection; true here marks it differently
                        // from recognizer comments, which pass false.
                        Global.MainWindow.commentsTool1.AddComment(this.audioEnvironment, "", selectionStart, selectionStop - selectionStart, true);
                    }
                    if (i == 2)
                    {
                        waveCanvas.ResetSelection();
                    }
                }
            );
            playButton.Click += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    if (!audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                    {
                        audioEnvironment.Runtime.AudioPlayer.Play();
                    }
                }
            );
            pauseButton.Click += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    if (audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                    {
                        audioEnvironment.Runtime.AudioPlayer.Pause();
                    }
                }
            );
            stopButton.Click += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    audioEnvironment.Runtime.AudioPlayer.Stop();
                    // Rewinds to the span start given to the constructor, so Play restarts from
                    // the beginning of this form's span.
                    audioEnvironment.Runtime.AudioSource.Position = sourceIndex;
                }
            );
            closeButton.Click += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    Close();
                }
            );
            // The slider starts at the player's current volume and writes every change back to it.
            volumeToolStripItemTemplate.Value = audioEnvironment.Runtime.AudioPlayer.Volume;
            volumeToolStripItemTemplate.ValueChanged += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    audioEnvironment.Runtime.AudioPlayer.Volume = volumeToolStripItemTemplate.Value;
                }
            );
            // The player's end is set to the last index of this span, and on reaching it playback
            // jumps back to the axis minimum.
            this.audioEnvironment.Runtime.AudioPlayer.SetEnd(sourceIndex + sourceCount);
            this.audioEnvironment.Runtime.AudioPlayer.ReachingEnd += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    audioEnvironment.Runtime.AudioPlayer.Seconds = axisCanvas.Minimum;
                }
            );
            RefreshInterface();
            updater.Start();
        }

        /// <summary>
        /// Converts an absolute span into fractions of this form's span. Example: this span
        /// 1000..5000 and a given span 2000 with count 1000 give 0.25 and 0.5.
        /// </summary>
        public void InitExtraSelection(int sourceIndex, int sourceCount)
        {
            var startPos = (float)(sourceIndex - this.sourceIndex) / this.sourceCount;
            var stopPos = (float)(sourceIndex + sourceCount - this.sourceIndex) / this.sourceCount;
            // A span lying partly outside this form clears the extra selection; if this form's
            // count is zero, the fractions are infinite or NaN and fail this test.
            if (startPos >= 0 && startPos <= 1 && stopPos >= 0 && stopPos <= 1)
            {
                waveCanvas.InitExtraSelection(startPos, stopPos);
            }
            else
            {
                waveCanvas.InitExtraSelection(0, 0);
            }
        }

        /// <summary>
        /// Runs every 50 ms on the UI thread. It updates the meters and auto-pause, then either
        /// reports progress of the running job or finishes it once the worker is idle.
        /// </summary>
        private void updater_Tick(object sender, EventArgs e)
        {
            // Ticks can arrive before the environment is assigned or after teardown starts, so
            // they are ignored without one.
            if (audioEnvironment == null)
            {
                return;
            }
            // BASS packs the left level in the low word and the right level in the high word; each
            // is converted and then scaled.
            int level = Bass.BASS_ChannelGetLevel((int)audioEnvironment.Runtime.AudioSource);
            var left = Utils.SampleTo32Bit(Utils.LowWord(level));
            var right = Utils.SampleTo32Bit(Utils.HighWord(level));
            // A negative level while playing is shown as 1.
            if (left < 0 && audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
            {
                left = 1;
            }
            if (right < 0 && audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
            {
                right = 1;
            }

            // The meters show the level after the player's volume is applied.
            left *= audioEnvironment.Runtime.AudioPlayer.Volume;
            right *= audioEnvironment.Runtime.AudioPlayer.Volume;

            volumeToolStripItemTemplate.DrawLevels(left, right);

            // Auto-pause is active only when its limit is at least one second. Example: a slider
            // value of 0.05 gives 0.5 s, which disables it and clears the counter.
            if (autoPauseSecondsMax * autoPauseToolStripItemTemplate.Value >= 1)
            {
                // Counting runs while playing during the up phase; the down phase continues
                // whether or not the player is playing.
                if (audioEnvironment.Runtime.AudioPlayer.ActivePlaying || !autoPauseUp)
                {
                    if (autoPauseUp)
                    {
                        autoPauseSeconds += updater.Interval / 1000.0;
                    }
                    else
                    {
                        autoPauseSeconds -= updater.Interval / 1000.0;
                    }
                    // Example: value 0.3 gives a 3 s limit, so after 60 playing ticks the player
                    // pauses and the down phase takes another 60 ticks.
                    if (autoPauseSeconds >= autoPauseSecondsMax * autoPauseToolStripItemTemplate.Value)
                    {
                        autoPauseUp = false;
                        // The counter is clamped to the limit so overshoot from the last tick does
                        // not lengthen the down phase.
                        autoPauseSeconds = autoPauseSecondsMax * autoPauseToolStripItemTemplate.Value;
                        if (audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                        {
                            audioEnvironment.Runtime.AudioPlayer.Pause();
                        }
                    }
                    if (autoPauseSeconds <= 0)
                    {
                        autoPauseUp = true;
                        autoPauseSeconds = 0;
                        if (!audioEnvironment.Runtime.AudioPlayer.ActivePlaying)
                        {
                            audioEnvironment.Runtime.AudioPlayer.Pause();
                        }
                    }
                    // The bar shows the counter as a fraction of the fixed maximum, for example 3
                    // s / 10 s = 0.3; the flag marks the down phase.
                    autoPauseToolStripItemTemplate.DrawSeconds(
                        (float)(autoPauseSeconds / autoPauseSecondsMax), !autoPauseUp);
                }
                else
                {
                    // Pausing during the up phase restarts the count from zero.
                    autoPauseSeconds = 0;
                    autoPauseToolStripItemTemplate.DrawSeconds(0, false);
                }
            }
            else
            {
                autoPauseSeconds = 0;
                autoPauseToolStripItemTemplate.DrawSeconds(0, false);
            }

            axisCanvas.Seconds = (float)(audioEnvironment.Runtime.AudioPlayer.Seconds);
            stopWatch.Text = (startDate + TimeSpan.FromSeconds(audioEnvironment.Runtime.AudioPlayer.Seconds
                - axisCanvas.Minimum)).ToString(dateFormat);

            // While the worker runs, the selection doubles as a progress bar; once it stops, the
            // completion step for the still-set flag runs exactly once because it clears that
            // flag.
            if (worker.IsBusy)
            {
                if (drawingFlag)
                {
                    // peaks.Progress is used directly as the progress bar's end fraction.
                    waveCanvas.InitSelection(
                        0,
                        peaks.Progress
                    );
                }
                if (savingFlag)
                {
                    // Save progress is the Offtime position's offset into the span. Example:
                    // position 3000 with span 1000 and count 4000 gives 0.5.
                    waveCanvas.InitSelection(
                        0,
                        (float)(peaks.audioEnvironment.Offtime.AudioSource.Position - peaks.SourceIndex) / peaks.SourceCount
                    );
                }
                // The comments list is null while recognition has nothing to deliver, or when it
                // failed, so progress and delivery are skipped then.
                if (recognitionFlag && audioEnvironment.Offtime.SpeechRecognizer.comments != null)
                {
                    waveCanvas.InitSelection(
                        0,
                        (float)(peaks.audioEnvironment.Offtime.AudioSource.Position - peaks.SourceIndex) / peaks.SourceCount
                    );
                    // Recognized comments are moved into the comments tool as they arrive, and the
                    // list is cleared so no comment is added twice. The recognizer adds to the list
                    // under the same lock.
                    lock (audioEnvironment.Offtime.SpeechRecognizer)
                    {
                        if (audioEnvironment.Offtime.SpeechRecognizer.comments.Count != 0)
                        {
                            foreach (var comment in audioEnvironment.Offtime.SpeechRecognizer.comments)
                            {
                                Global.MainWindow.commentsTool1.AddComment(
                                    audioEnvironment,
                                    comment.Comment,
                                    comment.SourceIndex,
                                    comment.SourceCount,
                                    false
                                );
                            }
                            audioEnvironment.Offtime.SpeechRecognizer.comments.Clear();
                        }
                    }
                }
            }
            else
            {
                // Each completion block resets the canvas mode by focus, rewinds the Offtime
                // position moved by the job and clears the status. It re-enables main window
                // controls only if this form is focused; otherwise OnGotFocus enables them later.
                if (drawingFlag)
                {
                    drawingFlag = false;
                    waveCanvas.ResetSelection();
                    waveCanvas.Mode = Focused
                        ? WaveCanvas.WaveCanvasMode.FocusedDefault
                        : WaveCanvas.WaveCanvasMode.UnfocusedDefault;
                    audioEnvironment.Offtime.AudioSource.Position = sourceIndex;
                    icon.Image = Properties.Resources.Tick16x16;
                    statusLabel.Text = "";
                    if (Focused)
                    {
                        Global.MainWindow.processingTool1.Enabled = true;
                        Global.MainWindow.bSave.Enabled = true;
                        Global.MainWindow.bRecognize.Enabled = true;
                        Global.MainWindow.saveToolStripMenuItem.Enabled = true;
                        Global.MainWindow.recognizeToolStripMenuItem.Enabled = true;
                    }
                }
                if (savingFlag)
                {
                    savingFlag = false;
                    waveCanvas.ResetSelection();
                    waveCanvas.Mode = Focused
                        ? WaveCanvas.WaveCanvasMode.FocusedDefault
                        : WaveCanvas.WaveCanvasMode.UnfocusedDefault;
                    audioEnvironment.Offtime.AudioSource.Position = sourceIndex;
                    icon.Image = Properties.Resources.Tick16x16;
                    statusLabel.Text = "";
                    if (Focused)
                    {
                        Global.MainWindow.processingTool1.Enabled = true;
                        Global.MainWindow.bSave.Enabled = true;
                        Global.MainWindow.bRecognize.Enabled = true;
                        Global.MainWindow.saveToolStripMenuItem.Enabled = true;
                        Global.MainWindow.recognizeToolStripMenuItem.Enabled = true;
                    }
                    // -1 means the save failed; otherwise comments are written beside the audio
                    // under the extensionless path, and only when there are any.
                    if (savingResult == -1)
                    {
                        MessageBox.Show(Global.Languages[Global.LanguageIndex].InsufficientDiskSpace, Global.Languages[Global.LanguageIndex].Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                        if (Global.MainWindow.commentsTool1.CommentCount != 0)
                        {
                            Global.MainWindow.commentsTool1.Save(
                                savingPath,
                                sourceIndex,
                                sourceCount
                            );
                        }
                }
                if (recognitionFlag)
                {
                    recognitionFlag = false;
                    waveCanvas.ResetSelection();
                    waveCanvas.Mode = Focused
                        ? WaveCanvas.WaveCanvasMode.FocusedDefault
                        : WaveCanvas.WaveCanvasMode.UnfocusedDefault;
                    audioEnvironment.Offtime.AudioSource.Position = sourceIndex;
                    icon.Image = Properties.Resources.Tick16x16;
                    statusLabel.Text = "";
                    if (Focused)
                    {
                        Global.MainWindow.processingTool1.Enabled = true;
                        Global.MainWindow.bSave.Enabled = true;
                        Global.MainWindow.bRecognize.Enabled = true;
                        Global.MainWindow.saveToolStripMenuItem.Enabled = true;
                        Global.MainWindow.recognizeToolStripMenuItem.Enabled = true;
                    }
                    // A null list after the job ends is reported as a connection failure.
                    if (audioEnvironment.Offtime.SpeechRecognizer.comments == null)
                    {
                        MessageBox.Show(Global.Languages[Global.LanguageIndex].UnableToConnectToTheInternet, Global.Languages[Global.LanguageIndex].Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // Comments delivered after the last progress tick are added here, and the list
                    // is cleared as during the run.
                    if (audioEnvironment.Offtime.SpeechRecognizer.comments != null
                        && audioEnvironment.Offtime.SpeechRecognizer.comments.Count != 0)
                    {
                        foreach (var comment in audioEnvironment.Offtime.SpeechRecognizer.comments)
                        {
                            Global.MainWindow.commentsTool1.AddComment(
                                audioEnvironment,
                                comment.Comment,
                                comment.SourceIndex,
                                comment.SourceCount,
                                false
                            );
                        }
                        audioEnvironment.Offtime.SpeechRecognizer.comments.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the current language's texts to the buttons, labels and menu items.
        /// </summary>
        public void RefreshInterface()
        {
            closeButton.Text = Global.Languages[Global.LanguageIndex].WF_Close;

            playButton.Text = Global.Languages[Global.LanguageIndex].WF_Play;
            pauseButton.Text = Global.Languages[Global.LanguageIndex].WF_Pause;
            stopButton.Text = Global.Languages[Global.LanguageIndex].WF_Stop;

            volumeLabel.Text = Global.Languages[Global.LanguageIndex].WF_Volume + ":";
            autoPauseLabel.Text = Global.Languages[Global.LanguageIndex].WF_AutoPause + ":";

            selectionMenu.Items[0].Text = Global.Languages[Global.LanguageIndex].WF_OpenInNewForm;
            selectionMenu.Items[1].Text = Global.Languages[Global.LanguageIndex].WF_Comment;
            selectionMenu.Items[2].Text = Global.Languages[Global.LanguageIndex].WF_Cancel;
        }

        /// <summary>
        /// Invokes handlers only when at least one is attached.
        /// </summary>
        protected virtual void OnCopyData(AudioEnvironment audioEnvironment, int sourceIndex, int sourceCount)
        {
            if (CopyData != null)
            {
                CopyData(
                    this, audioEnvironment, sourceIndex, sourceCount
                );
            }
        }

        /// <summary>
        /// Main window save and recognize controls follow this form's state: enabled when idle,
        /// disabled with a lock icon while a job runs.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!Blocked)
            {
                icon.Image = Properties.Resources.Tick16x16;
                Global.MainWindow.bSave.Enabled = true;
                Global.MainWindow.bRecognize.Enabled = true;
                Global.MainWindow.saveToolStripMenuItem.Enabled = true;
                Global.MainWindow.recognizeToolStripMenuItem.Enabled = true;
            }
            else
            {
                icon.Image = Properties.Resources.Lock16x16;
                Global.MainWindow.bSave.Enabled = false;
                Global.MainWindow.bRecognize.Enabled = false;
                Global.MainWindow.saveToolStripMenuItem.Enabled = false;
                Global.MainWindow.recognizeToolStripMenuItem.Enabled = false;
            }
            axisCanvas.Focused = true;
            // While blocked, the canvas keeps its job mode (Drawing, Saving or Recognition) so the
            // progress display is not replaced.
            if (!Blocked)
            {
                waveCanvas.Mode = WaveCanvas.WaveCanvasMode.FocusedDefault;
            }
        }

        /// <summary>
        /// The icon is cleared and, when idle, the canvas switches to its unfocused look; a running
        /// job keeps its mode.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            icon.Image = null;
            axisCanvas.Focused = false;
            if (!Blocked)
            {
                waveCanvas.Mode = WaveCanvas.WaveCanvasMode.UnfocusedDefault;
            }
        }

        /// <summary>
        /// Does nothing while blocked. The flag is set before RunWorkerAsync so DoWork sees it, and
        /// the disabled controls stay off until the completion step in updater_Tick.
        /// </summary>
        public void DrawWave()
        {
            if (!Blocked)
            {
                Global.MainWindow.bSave.Enabled = false;
                Global.MainWindow.bRecognize.Enabled = false;
                Global.MainWindow.processingTool1.Enabled = false;
                Global.MainWindow.saveToolStripMenuItem.Enabled = false;
                Global.MainWindow.recognizeToolStripMenuItem.Enabled = false;
                statusLabel.Text = "(" + Global.Languages[Global.LanguageIndex].WF_BuidingPeaks + ")";
                icon.Image = Properties.Resources.Lock16x16;
                savingFlag = false;
                drawingFlag = true;
                waveCanvas.Mode = WaveCanvas.WaveCanvasMode.Drawing;
                worker.RunWorkerAsync();
            }
        }

        public void SaveWave(string path)
        {
            if (!Blocked)
            {
                Global.MainWindow.bSave.Enabled = false;
                Global.MainWindow.bRecognize.Enabled = false;
                Global.MainWindow.processingTool1.Enabled = false;
                Global.MainWindow.saveToolStripMenuItem.Enabled = false;
                Global.MainWindow.recognizeToolStripMenuItem.Enabled = false;
                // Example: a path ending in "take.wav" loses its 4-character extension to end in
                // "take".
                savingPath = path.Remove(path.Length - Path.GetExtension(path).Length);
                statusLabel.Text = "(" + Global.Languages[Global.LanguageIndex].WF_Saving + ")";
                icon.Image = Properties.Resources.Lock16x16;
                drawingFlag = false;
                savingFlag = true;
                waveCanvas.Mode = WaveCanvas.WaveCanvasMode.Saving;
                // The full path, extension included, goes to DoWork as the worker argument.
                worker.RunWorkerAsync(path);
            }
        }

        /// <summary>
        /// Follows the same pattern as DrawWave, starting recognition over this form's span.
        /// </summary>
        public void RecognizeWave()
        {
            if (!Blocked)
            {
                Global.MainWindow.bSave.Enabled = false;
                Global.MainWindow.bRecognize.Enabled = false;
                Global.MainWindow.processingTool1.Enabled = false;
                Global.MainWindow.saveToolStripMenuItem.Enabled = false;
                Global.MainWindow.recognizeToolStripMenuItem.Enabled = false;
                statusLabel.Text = "(" + Global.Languages[Global.LanguageIndex].WF_Recognition + ")";
                icon.Image = Properties.Resources.Lock16x16;
                savingFlag = false;
                drawingFlag = false;
                recognitionFlag = true;
                waveCanvas.Mode = WaveCanvas.WaveCanvasMode.Recognition;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Space calls Pause; Enter stops playback and rewinds to the span start.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space)
            {
                audioEnvironment.Runtime.AudioPlayer.Pause();
            }
            if (e.KeyCode == Keys.Enter)
            {
                audioEnvironment.Runtime.AudioPlayer.Stop();
                audioEnvironment.Runtime.AudioSource.Position = sourceIndex;
            }
        }

        /// <summary>
        /// Stops playback, detaches the form, and asks the running job to stop according to its
        /// flag before the timer halts, the environment is released from the comments tool and the
        /// form is disposed.
        /// </summary>
        public void Close()
        {
            audioEnvironment.Runtime.AudioPlayer.Stop();
            Hide();
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }

            // Each job is asked to stop according to its flag; the worker is not awaited before
            // the form is disposed.
            if (worker.IsBusy)
            {
                if (drawingFlag)
                {
                    peaks.StopBuilding();
                }
                if (savingFlag)
                {
                    audioEnvironment.Offtime.AudioWriter.StopSaving();
                }
                if (recognitionFlag)
                {
                    audioEnvironment.Offtime.SpeechRecognizer.Stop();
                }
            }
            // Once the timer stops, no completion step runs, so flags and main window controls are
            // left as they were.
            updater.Stop();
            // Dispose suppresses the finalizer, so the environment is released here, on the UI thread.
            Global.MainWindow.commentsTool1.Deactivate(audioEnvironment);
            base.Dispose();
        }

        /// <summary>
        /// Releases this environment from the comments tool when a form that was never closed is
        /// finalized.
        /// </summary>
        ~WaveForm()
        {
            // Pairs with the Activate call in the constructor for forms that never went through
            // Close.
            Global.MainWindow.commentsTool1.Deactivate(audioEnvironment);
        }

        /// <summary>
        /// Carries the sender, an environment and a span given as start index and count in source
        /// Position units.
        /// </summary>
        public delegate void CopyDataEventHandler(object sender, AudioEnvironment audioEnvironment, int sourceIndex, int sourceCount);
    }
}
