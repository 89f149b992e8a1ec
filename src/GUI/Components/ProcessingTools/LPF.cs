/*
 * Lets the user set the runtime low-pass cutoff frequency with a track bar and shows the value in
 * a localized label. Sync must come first: it stores the audio environment and caps the bar just
 * below half the sample rate. Until Sync runs, the bar's change handler does nothing. Moving the
 * bar writes the runtime cutoff at once and raises ValueChanged. Apply copies the runtime cutoff
 * into the offtime settings, and Reset sets both the offtime cutoff and the bar to the maximum.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Xmc.Gui;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.Settings;
using Minolio.SoundProcessor.Engines;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    internal class LPF: ProcessingTool
    {
        private Label label;
        private ColorTrackBar trackBar;
        private AudioEnvironment audioEnvironment;
        
        public float Value
        {
            get
            {
                return trackBar.Value;
            }

            set
            {
                // Values below 1 or above Maximum set the bar to Maximum, so 0 means the highest
                // cutoff.
                if (value < 1 || value > trackBar.Maximum)
                    trackBar.Value = trackBar.Maximum;
                
                else 
                    trackBar.Value = (int)value;
            }
        }
        
        public LPF(): base()
		{
            // 
            // label
            // 
            label = new Label();
            label.BackColor = Color.Transparent;
            label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
                System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label.Size = new System.Drawing.Size(252, 13);
            label.Dock = DockStyle.Top;
            Controls.Add(label);

            // 
            // trackBar
            // 
            trackBar = new ColorTrackBar();
            trackBar.BackColor = Color.Transparent;
            trackBar.BarColor1 = Color.Maroon;
            trackBar.BarColor2 = Color.FromArgb(255, 128, 128);
            trackBar.SelColor1 = Color.FromArgb(64, 64, 64);
            trackBar.SelColor2 = Color.Silver;
            trackBar.Maximum = 100;
            trackBar.Minimum = 1;
            trackBar.Value = 1;
            trackBar.Orientation = Orientation.Horizontal;
            trackBar.Size = new Size(252, 23);
            trackBar.Dock = DockStyle.Top;
            Controls.Add(trackBar);
            trackBar.ValueChanged +=
			    delegate(System.Object sender, EventArgs e) 
			    { 
					// Changes made before Sync, such as those during construction, are ignored.
					if (null == audioEnvironment)
						return;
						
					audioEnvironment.Runtime.LPF.CutOffFruquency = trackBar.Value;
					
					label.Text = Global.Languages[Global.LanguageIndex].PT_Threshold + " = " +
						trackBar.Value.ToString() + " " + Global.Languages[Global.LanguageIndex].PT_Hz;

                    // The label stays enabled only while the runtime cutoff differs from the
                    // applied offtime one, which marks an unapplied change. Apply disables it
                    // again.
                    label.Enabled = trackBar.Value != audioEnvironment.Offtime.LowPassFilter.CutOffFruquency;

                    OnValueChanged();
			    };
		}

        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].PT_LowPassFilter;
            label.Text = Global.Languages[Global.LanguageIndex].PT_Threshold + " = " +
                        trackBar.Value.ToString() + " " + Global.Languages[Global.LanguageIndex].PT_Hz;
        }
		
		public bool Sync(AudioEnvironment audioEnvironment)
		{
			this.audioEnvironment = audioEnvironment;
			
			// Keeps the cutoff below the Nyquist frequency. For example, a 44100 Hz source gives a
			// maximum of 22049 Hz.
			trackBar.Maximum = audioEnvironment.Runtime.AudioSource.Info.SampleRate / 2 - 1;
            trackBar.Value = (int)audioEnvironment.Runtime.LPF.CutOffFruquency;

			// True when the cutoff sits at the top of the bar's range.
			return trackBar.Value == trackBar.Maximum;
		}
		
		public void Reset()
		{
			// Dereferences the stored environment, so Sync must have run before this.
			audioEnvironment.Offtime.LowPassFilter.CutOffFruquency = trackBar.Maximum;
			
			trackBar.Value = trackBar.Maximum;
		}
		
		public void Apply()
		{
			audioEnvironment.Offtime.LowPassFilter.CutOffFruquency = audioEnvironment.Runtime.LPF.CutOffFruquency;
			
			label.Enabled = false;
		}
    }
}
