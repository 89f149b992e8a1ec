/*
 * A processing-tool panel that edits two direction settings of an AudioEnvironment: a mode from 0
 * to 3 and an angle from -90 to +90 degrees. Moving either track bar writes its value into the
 * Runtime settings and updates its label. The label is left enabled only while that value differs
 * from the Offtime value, and the move raises OnValueChanged. Both handlers do nothing until Sync
 * supplies an environment. Apply copies Runtime into Offtime, and Reset zeroes Offtime and both
 * bars.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;

using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools {
	internal class DirectionControl : ProcessingTool {
		
		private ColorTrackBar trackBar;
		private ColorTrackBar trackBarAlpha;
		private Label label;
		private Label labelAlpha;
		
		/// <summary>
		/// Reads and writes the mode bar directly, so setting it goes through the bar's
		/// ValueChanged handler rather than touching the environment itself.
		/// </summary>
		public int Mode {
			get {
				return this.trackBar.Value;
			}
			set {
				this.trackBar.Value = value;
			}
		}
		public int Alpha {
			get {
				return this.trackBarAlpha.Value;
			}
			set {
				this.trackBarAlpha.Value = value;
			}
		}
		
		private AudioEnvironment audioEnvironment;
		
		private int counter = 0;
		private int sum = 0;
		private int optAlpha = 0;
		
		public DirectionControl() {
			this.labelAlpha = new Label();
			this.labelAlpha.BackColor = Color.Transparent;
			this.labelAlpha.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.labelAlpha.TextAlign = ContentAlignment.MiddleCenter;
			this.labelAlpha.Size = new Size(252, 13);
			this.labelAlpha.Dock = DockStyle.Top;
			this.Controls.Add(this.labelAlpha);
			
			this.trackBarAlpha = new ColorTrackBar();
			this.trackBarAlpha.Maximum = +90;
			this.trackBarAlpha.Minimum = -90;
			this.trackBarAlpha.Value = 0;
			this.trackBarAlpha.Orientation = Orientation.Horizontal;
			this.trackBarAlpha.Size = new Size(252, 23);
			this.trackBarAlpha.Dock = DockStyle.Top;
			this.Controls.Add(this.trackBarAlpha);
			
			this.trackBarAlpha.ValueChanged += delegate(object sender, EventArgs e) {
				if (this.audioEnvironment == null) { return; }
				
				this.audioEnvironment.Runtime.DirectionControl.Alpha = this.trackBarAlpha.Value;
				
				// The text uses the Runtime value just written, so it shows the angle actually
				// stored, with a degree sign.
				this.labelAlpha.Text = Global.Languages[Global.LanguageIndex].PT_Direction + " = " + this.audioEnvironment.Runtime.DirectionControl.Alpha.ToString() + "°";
				// An enabled label marks an unapplied change: with Offtime alpha 0 and the bar
				// moved to 30, the label is enabled; moving back to 0 greys it again.
				this.labelAlpha.Enabled = (this.trackBarAlpha.Value != this.audioEnvironment.Offtime.DirectionControl.Alpha);
				
				this.OnValueChanged();
			};
			
			
			this.label = new Label();
			this.label.BackColor = Color.Transparent;
			this.label.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.label.TextAlign = ContentAlignment.MiddleCenter;
			this.label.Size = new Size(252, 26);
			this.label.Dock = DockStyle.Top;
			this.Controls.Add(label);
			
			this.trackBar = new ColorTrackBar();
			this.trackBar.Maximum = 3;
			this.trackBar.Minimum = 0;
			this.trackBar.Value = 0;
			this.trackBar.Orientation = Orientation.Horizontal;
			this.trackBar.Size = new Size(252, 23);
			this.trackBar.Dock = DockStyle.Top;
			this.Controls.Add(this.trackBar);
			
			this.trackBar.ValueChanged += delegate(object sender, EventArgs e) {
				if (this.audioEnvironment == null) { return; }
				
				this.audioEnvironment.Runtime.DirectionControl.Mode = this.trackBar.Value;
				
				this.refreshLabel();
				this.label.Enabled = (this.trackBar.Value != this.audioEnvironment.Offtime.DirectionControl.Mode);
				// A manual angle only makes sense in mode 0, so any automatic mode (1 to 3)
				// disables the alpha bar.
				this.trackBarAlpha.Enabled = (this.audioEnvironment.Runtime.DirectionControl.Mode == 0);
				
				this.OnValueChanged();
			};
		}
		
		private void refreshLabel() {
			if (this.audioEnvironment == null) { return; }
			
			// A mode outside 0 to 3 matches no case and leaves the label text as it was.
			switch (this.audioEnvironment.Runtime.DirectionControl.Mode) {
				case 0:
					this.label.Text = Global.Languages[Global.LanguageIndex].PT_DirectionControlManual;
					break;
				case 1:
					this.label.Text = Global.Languages[Global.LanguageIndex].PT_DirectionControlAuto + " (" + Global.Languages[Global.LanguageIndex].PT_DirectionControlFast + "/" + Global.Languages[Global.LanguageIndex].PT_DirectionControlLowQuality + ")";
					break;
				case 2:
					this.label.Text = Global.Languages[Global.LanguageIndex].PT_DirectionControlAuto + " (" + Global.Languages[Global.LanguageIndex].PT_DirectionControlMediumSpeed + "/" + Global.Languages[Global.LanguageIndex].PT_DirectionControlMediumQuality + ")";
					break;
				case 3:
					this.label.Text = Global.Languages[Global.LanguageIndex].PT_DirectionControlAuto + " (" + Global.Languages[Global.LanguageIndex].PT_DirectionControlSlowly + "/" + Global.Languages[Global.LanguageIndex].PT_DirectionControlHighQuality + ")";
					break;
			}
		}
		
		public void RefreshInterface() {
			// The title is set even before Sync, so a language change can be shown on an unsynced
			// panel.
			this.Text = Global.Languages[Global.LanguageIndex].PT_DirectionControl;
			
			if (this.audioEnvironment == null) { return; }
			
			this.labelAlpha.Text = Global.Languages[Global.LanguageIndex].PT_Direction + " = " + this.audioEnvironment.Runtime.DirectionControl.Alpha.ToString() + "°";
			
			this.refreshLabel();
		}
		
		
		public bool Sync(AudioEnvironment audioEnvironment) {
			this.audioEnvironment = audioEnvironment;
			
			// The panel is usable only for sources with more than two channels; for example, a
			// six-channel source enables it, while a stereo source disables it.
			if (audioEnvironment.Offtime.AudioSource.Info.Channels > 2) {
				this.Enabled = true;
			}
			else {
				this.Enabled = false;
			}
			
			// These assignments can run the handlers above, which write the same values back to
			// Runtime, refresh the labels and raise OnValueChanged.
			this.trackBar.Value = audioEnvironment.Runtime.DirectionControl.Mode;
			this.trackBarAlpha.Value = audioEnvironment.Runtime.DirectionControl.Alpha;
			
			// True means both settings are at their neutral value of zero.
			return (this.trackBar.Value == 0) && (this.trackBarAlpha.Value == 0);
		}
		
		public void Reset() {
			// Requires a prior Sync. Offtime is zeroed before the bars, so the handlers compare
			// the new zero values against zero and grey both labels.
			this.audioEnvironment.Offtime.DirectionControl.Mode = 0;
			this.audioEnvironment.Offtime.DirectionControl.Alpha = 0;
			
			this.trackBar.Value = 0;
			this.trackBarAlpha.Value = 0;
		}
		
		public void Apply() {
			// After this, Offtime equals Runtime, so both labels stay greyed until the user moves
			// a bar again.
			this.audioEnvironment.Offtime.DirectionControl.Mode = this.audioEnvironment.Runtime.DirectionControl.Mode;
			this.label.Enabled = false;
			
			this.audioEnvironment.Offtime.DirectionControl.Alpha = this.audioEnvironment.Runtime.DirectionControl.Alpha;
			this.labelAlpha.Enabled = false;
		}
	}
}
