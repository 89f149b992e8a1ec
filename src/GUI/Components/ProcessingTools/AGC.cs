/*
 * Binds a 0 to 1000 track bar to an environment's AGC minimum level, the bar showing depth as 1
 * minus the level in thousandths. Moving the bar writes the Runtime level live and shows a depth
 * label that stays enabled while Runtime differs from Offtime; Apply copies Runtime into Offtime
 * and Reset puts Offtime back to level 1. Reset and Apply need Sync to have stored an environment
 * first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Un4seen.Bass.AddOn.Fx;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    internal class AGC : ProcessingTool
    {
        private ColorTrackBar trackBar;
        private Label label;

        private AudioEnvironment audioEnvironment;

        /// <summary>
        /// Bar 250 gives 1 - 0.25 = 0.75; setting 0.75 puts the bar back at 250.
        /// </summary>
        public float Value
        {
            get
            {
                return 1f - trackBar.Value / 1000f;
            }
            set
            {
                trackBar.Value = (int)((1f - value) * 1000f);
            }
        }

        public AGC()
        {
            label = new Label();
            label.BackColor = Color.Transparent;
            label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold,
                GraphicsUnit.Point, ((byte)(204)));
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Size = new System.Drawing.Size(252, 13);
            label.Dock = DockStyle.Top;
            Controls.Add(label);

            trackBar = new ColorTrackBar();
            trackBar.Maximum = 1000;
            trackBar.Minimum = 0;
            trackBar.Value = 0;
            trackBar.Orientation = Orientation.Horizontal;
            trackBar.Size = new System.Drawing.Size(252, 23);
            trackBar.Dock = DockStyle.Top;
            Controls.Add(trackBar);

            trackBar.ValueChanged += new EventHandler(delegate(Object sender, EventArgs e)
            {
                if (audioEnvironment == null) return;

                audioEnvironment.Runtime.AGC.MinLevel = 1f - trackBar.Value / 1000f;
                // Depth reads in tenths of a percent: bar 255 shows 25.5 %.
                label.Text = Global.Languages[Global.LanguageIndex].PT_Depth + " = " + ((float)trackBar.Value / 10).ToString() + " %";
                // Truncates the Offtime level the same way Sync places the bar, so an applied
                // level compares equal.
                label.Enabled = trackBar.Value != (int)((1f - audioEnvironment.Offtime.AGC.MinLevel) * 1000f);

                OnValueChanged();
            });
        }

        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].PT_AutomaticGainControl;
            label.Text = Global.Languages[Global.LanguageIndex].PT_Depth + " = " + ((float)trackBar.Value / 10).ToString() + " %";
        }

        public Boolean Sync(AudioEnvironment audioEnvironment)
        {
            this.audioEnvironment = audioEnvironment;
            trackBar.Value = (int)((1f - audioEnvironment.Runtime.AGC.MinLevel) * 1000f);

            // True when the bar sits at 0, i.e. the Runtime level is within a thousandth of 1 and
            // there is no depth.
            return trackBar.Value == 0;
        }

        public void Reset()
        {
            audioEnvironment.Offtime.AGC.MinLevel = 1f;
            trackBar.Value = 0;
        }

        public void Apply()
        {
            audioEnvironment.Offtime.AGC.MinLevel = audioEnvironment.Runtime.AGC.MinLevel;
            label.Enabled = false;
        }
    }
}
