/*
 * Shows a two-position track bar that chooses mono mixing (0) or stereo (1) for the runtime mixer
 * of an audio environment. Sync binds the environment and reads the offtime source's channel
 * count: only a stereo source enables the tool, with stereo as its default. Moving the bar
 * switches the runtime mixer at once, Apply copies that state to the offtime mixer and Reset turns
 * it off; the label stays enabled while the runtime and offtime states differ.
 */
namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
	/// <summary>
	/// Mixer ProcessingTool
	/// </summary>
	internal class Mixer : ProcessingTool
	{
		#region Properties
		private ColorTrackBar trackBar;
		private System.Windows.Forms.Label label;
		private AudioEngine.AudioEnvironment audioEnvironment;
		private int defaultValue;
		/// <summary>
		/// -1(Auto), 0(Mono), 1(Stereo)
		/// </summary>
		public int Value
		{
			get 
			{
				// The default position reads as -1: with a stereo source a bar at 1 gives -1 and a
				// bar at 0 gives 0, and with other sources the bar sits at 0 and gives -1.
				if (trackBar.Value == defaultValue)
					return -1;
				return trackBar.Value;
			}
			set
			{
				if (value == -1)
					trackBar.Value = defaultValue;
				else
					trackBar.Value = value;
			}
		}

		#endregion

		#region Constructors
		public Mixer()
			: base()
		{
			//label
			label = new System.Windows.Forms.Label();
			label.BackColor = System.Drawing.Color.Transparent;
			label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			label.Size = new System.Drawing.Size(252, 13);
			label.Dock = System.Windows.Forms.DockStyle.Top;
			Controls.Add(label);
			//trackBar
			trackBar = new ColorTrackBar();
			trackBar.BackColor = System.Drawing.Color.Transparent;
			trackBar.BarColor1 = System.Drawing.Color.Maroon;
			trackBar.BarColor2 = System.Drawing.Color.FromArgb(255, 128, 128);
			trackBar.SelColor1 = System.Drawing.Color.FromArgb(64, 64, 64);
			trackBar.SelColor2 = System.Drawing.Color.Silver;
			trackBar.Maximum = 1;
			trackBar.Minimum = 0;
			trackBar.Value = 0;
			trackBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
			trackBar.Size = new System.Drawing.Size(252, 23);
			trackBar.Dock = System.Windows.Forms.DockStyle.Top;
			Controls.Add(trackBar);
			trackBar.ValueChanged += delegate(object sender, System.EventArgs e)
			{
				// Until Sync has supplied an environment, bar changes neither touch a mixer nor
				// raise ValueChanged.
				if (audioEnvironment != null)
				{
					//switch mixer state
					audioEnvironment.Runtime.Mixer.Enabled = trackBar.Value == 0;
					//update isEnabled of label
					label.Text = (trackBar.Value == 0 ? Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Mono : Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Stereo);
					label.Enabled = (trackBar.Value == 0 && !audioEnvironment.Offtime.Mixer.Enabled) ||
					(trackBar.Value == 1 && audioEnvironment.Offtime.Mixer.Enabled);
					//Raise ValueChanged
					base.OnValueChanged();
				}
			};
		}
		#endregion

		#region Methods
		public void RefreshInterface()
		{
			Text = Settings.Global.Languages[Settings.Global.LanguageIndex].PT_Mixer;
			label.Text = (trackBar.Value == 0 ? Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Mono : Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Stereo);
		}
		/// <summary>
		/// Syncs Tool with ae.Offtime's info and switches on IsEnabled=0/1
		/// </summary>
		public bool Sync(AudioEngine.AudioEnvironment audioEnvironment)
		{
			// Set before the bar is moved below, so any ValueChanged the bar raises there sees
			// this environment.
			this.audioEnvironment = audioEnvironment;
			// A mono source swaps the bar and selection color pairs set in the constructor.
			if (audioEnvironment.Offtime.AudioSource.Info.Channels == 1)
			{
				trackBar.SelColor1 = System.Drawing.Color.Maroon;
				trackBar.SelColor2 = System.Drawing.Color.FromArgb(255, 128, 128);
				trackBar.BarColor1 = System.Drawing.Color.FromArgb(64, 64, 64);
				trackBar.BarColor2 = System.Drawing.Color.Silver;
			}
			else
			{
				trackBar.BarColor1 = System.Drawing.Color.Maroon;
				trackBar.BarColor2 = System.Drawing.Color.FromArgb(255, 128, 128);
				trackBar.SelColor1 = System.Drawing.Color.FromArgb(64, 64, 64);
				trackBar.SelColor2 = System.Drawing.Color.Silver;
			}
			if (audioEnvironment.Offtime.AudioSource.Info.Channels != 2)
			{
				defaultValue = 0;
				trackBar.Value = defaultValue;
				this.Enabled = false;
			}
			else
			{
				defaultValue = 1;
				trackBar.Value = (audioEnvironment.Runtime.Mixer.Enabled ? 0 : 1);
				this.Enabled = true;
			}
			// True when the bar sits at the default: always for non-stereo sources, and for stereo
			// when the runtime mixer is off.
			return trackBar.Value == defaultValue;
		}
		public void Reset()
		{
			// defaultValue starts at 0, so before the first Sync this returns early and never
			// touches the null environment; Apply does the same.
			if (defaultValue == 0)
				return;
			audioEnvironment.Offtime.Mixer.Enabled = false;
			trackBar.Value = defaultValue;
		}
		public void Apply()
		{
			if (defaultValue == 0)
				return;
			audioEnvironment.Offtime.Mixer.Enabled = audioEnvironment.Runtime.Mixer.Enabled;
			label.Enabled = false;
		}
		#endregion

	}
}
