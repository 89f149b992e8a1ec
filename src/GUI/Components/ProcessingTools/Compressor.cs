/*
 * A processing-tool panel that edits the compressor threshold with a track bar and a caption
 * label. Track bar positions are tenths of a decibel with the sign inverted. Sync must be called
 * first to attach the audio environment, and until then track bar changes are ignored. Moving the
 * bar writes the runtime threshold at once. The offtime threshold holds the applied value, and
 * Apply copies the runtime value into it.
 */
using System.Windows.Forms;
using System.Drawing;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    class Compressor : ProcessingTool
    {
        private ColorTrackBar trackBar;
        private Label label;

        private AudioEnvironment audioEnvironment;

        public float Value
        {
            // A position of 125 reads as -12.5 dB.
            get { return -(float)trackBar.Value / 10.0f; }
            // Setting -12.5 gives position 125, and the int cast truncates finer fractions.
            set { trackBar.Value = (int)(-value * 10.0f); }
        }

        public Compressor()
        {
            /* Label */
            label = new Label();
            label.BackColor = Color.Transparent;
            label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Size = new Size(252, 13);
            label.Dock = DockStyle.Top;
            this.Controls.Add(label);

            /* TrackBar */
            trackBar = new ColorTrackBar();
            // 600 tenths gives a range of 0 down to -60 dB.
            trackBar.Maximum = 6 * 10 * 10;
            trackBar.Minimum = 0;
            trackBar.Value = 0;
            trackBar.Orientation = Orientation.Horizontal;
            trackBar.Size = new Size(252, 23);
            trackBar.Dock = DockStyle.Top;
            this.Controls.Add(trackBar);

            trackBar.ValueChanged += (sender, e) =>
            {
                if (audioEnvironment == null)
                    return;

                audioEnvironment.Runtime.Compressor.Threshold = -(float)trackBar.Value / 10.0f;

                label.Text = Global.Languages[Global.LanguageIndex].PT_Threshold + " = " + (-(float)trackBar.Value / 10.0f).ToString() + " " + Global.Languages[Global.LanguageIndex].PT_dB;
                // The caption is enabled only while the runtime threshold differs from the applied
                // one, marking an unapplied change.
                label.Enabled = !(-(float)trackBar.Value / 10.0f == audioEnvironment.Offtime.Compressor.Threshold);

                OnValueChanged();
            };
        }

        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].PT_Compressor;
            label.Text = Global.Languages[Global.LanguageIndex].PT_Threshold + " = " + (-(float)trackBar.Value / 10.0f).ToString() + " " + Global.Languages[Global.LanguageIndex].PT_dB;
        }

        public bool Sync(AudioEnvironment audioEnvironment)
        {
            this.audioEnvironment = audioEnvironment;

            // The field is assigned before the bar moves, so the change handler can write back. A
            // threshold of -7.5 becomes position 75. The method returns true only when the bar
            // sits at 0.
            trackBar.Value = -(int)(audioEnvironment.Runtime.Compressor.Threshold * 10.0f);

            return (trackBar.Value == 0);
        }

        public void Reset()
        {
            // Moving the bar to 0 then sets runtime to 0 through the handler, but only if the
            // position actually changed.
            audioEnvironment.Offtime.Compressor.Threshold = 0;
            trackBar.Value = 0;
        }

        public void Apply()
        {
            audioEnvironment.Offtime.Compressor.Threshold = audioEnvironment.Runtime.Compressor.Threshold;
            label.Enabled = false;
        }
    }
}
