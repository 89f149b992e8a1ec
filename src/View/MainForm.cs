using System;
using System.Windows.Forms;
using Minolio.SoundProcessor.Properties;
using Minolio.SoundProcessor.View.Components;

namespace Minolio.SoundProcessor.View
{
    /// <summary>
    /// Layout of the main window: menu, playback and processing bars, time axis, waveform and
    /// status bar. View wires them to the model.
    /// </summary>
    internal class MainForm : Primitives.Form
    {
        protected Components.MainMenu mainMenu = new Components.MainMenu();
        protected OpenFileDialog openFileDialog = new OpenFileDialog();
        protected SaveFileDialog saveFileDialog = new SaveFileDialog { OverwritePrompt = false };

        protected Primitives.ToolStrip playbackControl = new Primitives.ToolStrip();
        protected Primitives.ToolStripButton playButton = new Primitives.ToolStripButton { Image = Resources.icon_circleplay_16 };
        protected Primitives.ToolStripButton pauseButton = new Primitives.ToolStripButton { Image = Resources.icon_circlepause_16 };
        protected Primitives.ToolStripButton stopButton = new Primitives.ToolStripButton { Image = Resources.icon_circlestop_16 };
        protected Primitives.ToolStripLabel volumeLabel = new Primitives.ToolStripLabel();
        protected VolumeTrackBar volumeTrackBar = new VolumeTrackBar { Minimum = 0, Maximum = 100, Value = 100 };
        protected Primitives.ToolStripLabel autoPauseLabel = new Primitives.ToolStripLabel();
        protected AutoPauseTrackBar autoPauseTrackBar = new AutoPauseTrackBar { Minimum = 0, Maximum = 100 };
        protected Primitives.ToolStripLabel stopWatchLabel = new Primitives.ToolStripLabel();
        protected Primitives.ToolStripLabel timePositionLabel = new Primitives.ToolStripLabel();

        protected Primitives.ToolStrip processingControl = new Primitives.ToolStrip();
        protected Primitives.ToolStripButton toMonoButton = new Primitives.ToolStripButton { Image = Resources.circle_16 };
        protected Primitives.ToolStripButton nrButton = new Primitives.ToolStripButton { Image = Resources.circle_16 };
        protected Primitives.TrackBar nrTrackBar = new Primitives.TrackBar { Minimum = 0, Maximum = 100, Value = 50 };
        protected Primitives.ToolStripButton nrDisableButton = new Primitives.ToolStripButton { Image = Resources.icon_remove_sign_16 };
        protected Primitives.ToolStripButton agcButton = new Primitives.ToolStripButton { Image = Resources.circle_16 };
        // The gain acts above -Value dB.
        protected Primitives.TrackBar agcTrackBar = new Primitives.TrackBar { Minimum = 0, Maximum = 60, Value = 30 };
        protected Primitives.ToolStripButton agcDisableButton = new Primitives.ToolStripButton { Image = Resources.icon_remove_sign_16 };

        protected AxisCanvas axisCanvas = new AxisCanvas { Dock = DockStyle.Top };
        protected WaveCanvas waveCanvas = new WaveCanvas { Dock = DockStyle.Fill };
        protected ContextMenuStrip selectionMenu = new ContextMenuStrip();
        protected ToolStripMenuItem openInNewWindowItem = new ToolStripMenuItem(Resources.icon_newwindow_16);

        protected StatusStrip statusStrip = new StatusStrip();
        protected ToolStripStatusLabel statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

        /// <summary>
        /// Raised while the left button is pressed or dragged on the time axis, after its cursor
        /// is moved there.
        /// </summary>
        public event EventHandler Seeking;

        /// <summary>
        /// Raised when a left-button drag on the waveform ends, after the range is drawn there.
        /// </summary>
        public event EventHandler FragmentSelection;

        private float selectionBegin;

        public MainForm()
        {
            Icon = Resources.Icon;
            KeyPreview = true;
            MinimumSize = new System.Drawing.Size(500, 400);

            foreach (var trackBar in new Control[] { volumeTrackBar, autoPauseTrackBar, nrTrackBar, agcTrackBar })
                trackBar.Size = new System.Drawing.Size(100, 20);
            playbackControl.Items.AddRange(new ToolStripItem[] {
                playButton, pauseButton, stopButton, new ToolStripSeparator(),
                volumeLabel, new Primitives.ToolStripControlHost(volumeTrackBar),
                autoPauseLabel, new Primitives.ToolStripControlHost(autoPauseTrackBar), new ToolStripSeparator(),
                stopWatchLabel, timePositionLabel });
            processingControl.Items.AddRange(new ToolStripItem[] {
                toMonoButton, new ToolStripSeparator(),
                nrButton, new Primitives.ToolStripControlHost(nrTrackBar), nrDisableButton, new ToolStripSeparator(),
                agcButton, new Primitives.ToolStripControlHost(agcTrackBar), agcDisableButton });
            selectionMenu.Items.Add(openInNewWindowItem);
            statusStrip.Items.Add(statusLabel);

            axisCanvas.MouseDown += axisCanvas_Mouse;
            axisCanvas.MouseMove += axisCanvas_Mouse;

            waveCanvas.MouseDown += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left) selectionBegin = e.X / (float)waveCanvas.Width;
            };
            waveCanvas.MouseMove += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left) waveCanvas.DrawSelection(selectionBegin, e.X / (float)waveCanvas.Width);
            };
            waveCanvas.MouseUp += (sender, e) =>
            {
                if (e.Button != MouseButtons.Left) return;
                waveCanvas.DrawSelection(selectionBegin, e.X / (float)waveCanvas.Width);
                FragmentSelection?.Invoke(this, EventArgs.Empty);
            };

            // Docking goes from the last control added to the first: the menu ends up on top.
            Controls.AddRange(new Control[] { waveCanvas, axisCanvas, processingControl, playbackControl, mainMenu, statusStrip });
            MainMenuStrip = mainMenu;
            // Mono raises Load while it makes the handle, before it knows the window's thread, and
            // runs Invoke calls from the model's thread (started in Load) on that thread. Made here,
            // the handle is there first.
            CreateHandle();
        }

        private void axisCanvas_Mouse(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            axisCanvas.DrawCursor(e.X / (float)(axisCanvas.Width - 1));
            Seeking?.Invoke(this, EventArgs.Empty);
        }
    }
}
