/*
 * Panel hosting the audio-processing controls for one waveform at a time: compressor, low-pass
 * filter, noise reduction, gain control, equalizer, direction control and mixer. The controls are
 * stacked in a scrolling container between a preset bar and an apply/reset bar. Init binds the
 * panel to a waveform's audio environment and must run before any tool event fires, because
 * resetPresetMenu writes the waveform's Tag. The preset menu items, Global.Presets and each
 * waveform's integer Tag share one index, with 0 for the preset matching neutral settings and -1
 * for none. Any manual tool change sets the index to -1, while picking, saving or deleting a
 * preset keeps all three in step.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.GUI.Templates;
using Minolio.SoundProcessor.Settings;

#endregion

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    internal class ProcessingTools : ChildFormTemplate
    {
        /// <summary>
        /// Waveform currently bound by Init; null until then, which the apply and reset handlers
        /// check for.
        /// </summary>
        private WaveForm waveForm;
        private SavePresetDialog savePresetDialog;

        // tools
        private AudioEnvironment audioEnvironment;
        private Compressor compressorTool;
        private LPF lpfTool;
        private NR nrTool;
        private AGC agcTool;
        private EQ eqTool;
        private PresetTool presetTool;
        private ApplyResetPanel arPanel;
        private DirectionControl directionControlTool;
        private Mixer mixerTool;

        public ProcessingTools()
        {
            BorderStyle = BorderStyle.FixedSingle;

            icon.Image = Properties.Resources.Gear16x16;
            label.ForeColor = Color.White;
            title.BackColor = Color.FromArgb(64, 64, 64);

            // Holds every processing tool and scrolls when they do not fit between the preset bar
            // and the apply/reset bar.
            var container = new Panel();
            container.Dock = DockStyle.Fill;
            container.AutoScroll = true;

            // Hides parts that would not fit. With Height 300, a 60-pixel preset bar, a 40-pixel
            // apply bar and a 20-pixel title, 180 pixels remain, above 40, so the container stays
            // visible.
            Resize += delegate
            {
                container.Visible = Height - presetTool.Height - arPanel.Height - title.Height > 40;
                arPanel.Visible = Height - presetTool.Height - title.Height > arPanel.Height;
            };

            // Every tool follows this pattern: any change of its value drops the preset selection,
            // since the settings no longer match a saved preset.
            compressorTool = new Compressor();
            compressorTool.ValueChanged +=
                delegate
                    {
                        resetPresetMenu();
                    };
            compressorTool.Dock = DockStyle.Top;
            container.Controls.Add(compressorTool);

            lpfTool = new LPF();
            lpfTool.ValueChanged +=
                delegate
                    {
                        resetPresetMenu();
                    };
            lpfTool.Dock = DockStyle.Top;
            container.Controls.Add(lpfTool);

            nrTool = new NR();
            nrTool.ValueChanged +=
                delegate
                    {
                        resetPresetMenu();
                    };
            nrTool.Dock = DockStyle.Top;
            container.Controls.Add(nrTool);

            agcTool = new AGC();
            agcTool.ValueChanged +=
                delegate
                    {
                        resetPresetMenu();
                    };
            agcTool.Dock = DockStyle.Top;
            container.Controls.Add(agcTool);

            eqTool = new EQ();
            // The equalizer is given a fixed height of 105 pixels, while the other tools keep
            // their own sizes.
            eqTool.Size = new Size(100, 95 + 10);
            eqTool.ValueChanged +=
                delegate
                {
                    resetPresetMenu();
                };
            eqTool.Dock = DockStyle.Top;
            container.Controls.Add(eqTool);

            presetTool = new PresetTool();
            presetTool.Dock = DockStyle.Top;
            presetTool.PresetMenu.DropDownItemClicked +=
                delegate(object sender, ToolStripItemClickedEventArgs e)
                    {
                        // Each menu item's Tag holds its Preset object, set when items are added
                        // in InitPresetMenu and on save.
                        var preset = (Preset) e.ClickedItem.Tag;
                        loadPreset(preset);
                        // The item's menu position is also its index in Global.Presets, and it is
                        // stored in both the menu and the waveform.
                        var tag = presetTool.PresetMenu.DropDown.Items.IndexOf(e.ClickedItem);
                        presetTool.PresetMenu.Text = e.ClickedItem.Text;
                        presetTool.PresetMenu.Tag = tag;
                        waveForm.Tag = tag;
                        // Index 0 cannot be deleted, so the neutral preset always stays at the
                        // head of the list.
                        presetTool.BDelete.Enabled = tag > 0;
                    };
            presetTool.BSave.Click += 
                (object sender, EventArgs e) =>
                {
                    savePresetDialog.ShowDialog(Global.MainWindow);
                };
            presetTool.BDelete.Click += 
                delegate
                    {
                        // A Tag of -1 means no preset is selected, and 0 is protected, so only
                        // indices above 0 are deleted.
                        var tag = (int) presetTool.PresetMenu.Tag;
                        if (tag > 0)
                        {
                            // The item is removed from the menu and from Global.Presets at the
                            // same index, which keeps the two lists aligned. Waveforms that kept
                            // this preset lose it, and those with a later one follow the shift.
                            presetTool.PresetMenu.DropDown.Items.RemoveAt(tag);
                            Global.Presets.RemoveAt(tag);
                            foreach (Control control in Global.MainWindow.waveFormGroup.Controls)
                            {
                                if (control is WaveForm && (int) control.Tag >= tag)
                                {
                                    // Deleting index 2 sets a waveform holding 2 to -1 and moves
                                    // one holding 3 down to 2.
                                    control.Tag = (int) control.Tag == tag ? -1 : (int) control.Tag - 1;
                                }
                            }
                            resetPresetMenu();
                        }
                    };
            Controls.Add(presetTool);

            arPanel = new ApplyResetPanel();
            arPanel.BReset.Click +=
                delegate
                    {
                        // The buttons do nothing until Init has bound a waveform.
                        if (waveForm == null)
                        {
                            return;
                        }
                        ResetSettings();
                        // If settings had been applied to the audio, the wave is redrawn so it no
                        // longer shows the processed version.
                        if (waveForm.OfftimeEdited)
                        {
                            Enabled = false;
                            waveForm.DrawWave();
                            waveForm.OfftimeEdited = false;
                        }
                    };
            arPanel.BApply.Click +=
                delegate
                    {
                        if (waveForm == null)
                        {
                            return;
                        }
                        // Each tool writes its current value into the audio environment before the
                        // wave is redrawn with them.
                        lpfTool.Apply();
                        eqTool.Apply();
                        nrTool.Apply();
                        agcTool.Apply();
                        compressorTool.Apply();
                        directionControlTool.Apply();
                        mixerTool.Apply();
                        // The panel is disabled while the wave is redrawn with the new settings.
                        Enabled = false;
                        waveForm.DrawWave();
                        waveForm.OfftimeEdited = true;
                        waveForm.RuntimeEdited = false;
                    };
            arPanel.Dock = DockStyle.Bottom;
            Controls.Add(arPanel);

            directionControlTool = new DirectionControl();
            directionControlTool.ValueChanged +=
                delegate
                {
                    resetPresetMenu();
                };
            directionControlTool.Dock = DockStyle.Top;
            container.Controls.Add(directionControlTool);

            mixerTool = new Mixer();
            mixerTool.ValueChanged +=
                delegate
                {
                    resetPresetMenu();
                };
            mixerTool.Dock = DockStyle.Top;
            container.Controls.Add(mixerTool);

            Controls.Add(container);
            // Docked controls are laid out from the highest child index down. The preset bar (2)
            // takes the top, the apply bar (1) the bottom, and the container (0) fills what is
            // left.
            Controls.SetChildIndex(arPanel, 1);
            Controls.SetChildIndex(container, 0);

            // Within the container the same rule puts the top-docked mixer (6) at the top of the
            // stack and the compressor (0) at the bottom.
            container.Controls.SetChildIndex(compressorTool, 0);
            container.Controls.SetChildIndex(agcTool, 1);
            container.Controls.SetChildIndex(eqTool, 2);
            container.Controls.SetChildIndex(lpfTool, 3);
            container.Controls.SetChildIndex(nrTool, 4);
            container.Controls.SetChildIndex(directionControlTool, 5);
            container.Controls.SetChildIndex(mixerTool, 6);

            Controls.SetChildIndex(presetTool, 2);

            savePresetDialog = new SavePresetDialog();
            savePresetDialog.PresetNameOk +=
                (object sender, string presetName) =>
                {
                    // The new preset records the current tool values and the runtime EQ and
                    // direction-control state.
                    var preset = new Preset(presetName);
                    preset.CutOffFruquency = (int) lpfTool.Value;
                    for (var i = 0; i < audioEnvironment.Runtime.EQ.Bands; i++)
                    {
                        // Gains are stored as integers in tenths: a gain of 1.5 is saved as 15,
                        // and loadPreset passes the stored value back to the equalizer tool.
                        preset.Gains.Add((int) (audioEnvironment.Runtime.EQ.GetGain(i)*10));
                    }
                    preset.NRLevel = nrTool.Value;
                    preset.AGCMinLevel = agcTool.Value;
                    preset.CompressorThreshold = compressorTool.Value;
                    preset.DirectionControl = audioEnvironment.Runtime.DirectionControl.Mode;
                    preset.DirectionControlAlpha = audioEnvironment.Runtime.DirectionControl.Alpha;
                    preset.MixerStatus = mixerTool.Value;

                    Global.Presets.Add(preset);
                    presetTool.PresetMenu.Text = preset.Name;
                    presetTool.PresetMenu.DropDown.Items.Add(preset.Name).Tag = preset;
                    // The new preset is appended to both lists, so its index is the last one in
                    // Global.Presets.
                    presetTool.PresetMenu.Tag = Global.Presets.Count - 1;
                };

            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        /// <summary>
        /// The empty override keeps the base class's mouse-down handling from running for this
        /// panel.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Needs at least one preset; Global.Load calls it once after loading. Items are added in
        /// list order, so menu positions equal preset indices.
        /// </summary>
        public void InitPresetMenu()
        {
            presetTool.PresetMenu.Text = Global.Presets[0].Name;
            presetTool.PresetMenu.Tag = 0;
            foreach (var preset in Global.Presets)
            {
                presetTool.PresetMenu.DropDown.Items.Add(preset.Name).Tag = preset;
            }
        }

        /// <summary>
        /// Forwards a wheel step to every control of exactly type ColorTrackBar found two or three
        /// levels below this panel, which reaches the sliders inside the tool panels.
        /// </summary>
        public void MouseWheel(int count)
        {
            foreach (Control c in Controls)
            {
                foreach (Control cc in c.Controls)
                {
                    if (cc.GetType() == typeof (ColorTrackBar))
                    {
                        ((ColorTrackBar) cc).MouseWheel(count);
                    }
                    foreach (Control cont in cc.Controls)
                    {
                        if (cont.GetType() == typeof(ColorTrackBar))
                        {
                            ((ColorTrackBar)cont).MouseWheel(count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the menu and the bound waveform as having no preset (-1) and disables Delete. It
        /// needs waveForm to have been set by Init.
        /// </summary>
        private void resetPresetMenu()
        {
            presetTool.PresetMenu.Text = "";
            presetTool.PresetMenu.Tag = -1;
            waveForm.Tag = -1;
            presetTool.BDelete.Enabled = false;
        }

        /// <summary>
        /// Reads the waveform's saved preset index before touching anything, then syncs every tool
        /// to the waveform's audio environment and picks what the preset menu shows.
        /// </summary>
        public void Init(WaveForm waveForm, int presetIndex)
        {
            var waveFormTag = (int) waveForm.Tag;

            this.waveForm = waveForm;
            audioEnvironment = waveForm.audioEnvironment;
            lpfTool.Sync(audioEnvironment);
            nrTool.Sync(audioEnvironment);
            agcTool.Sync(audioEnvironment);
            compressorTool.Sync(audioEnvironment);
            var equalized = eqTool.Sync(audioEnvironment);
            var xchannelCorrection = directionControlTool.Sync(audioEnvironment);
            var mixedStatus = mixerTool.Sync(audioEnvironment);

            // The filter counts as neutral at half the sample rate minus one, 22049 for 44100 Hz.
            // With that and every other tool neutral, the neutral preset 0 is shown whatever the
            // waveform had saved.
            if (lpfTool.Value == audioEnvironment.Runtime.AudioSource.Info.SampleRate/2 - 1 &&
                equalized && xchannelCorrection && mixedStatus &&
                nrTool.Value == 0 &&
                agcTool.Value == 0 &&
                compressorTool.Value == 0)
            {
                presetTool.PresetMenu.Text = Global.Presets[0].Name;
                presetTool.PresetMenu.Tag = 0;
                waveForm.Tag = 0;
            }
            else if (waveFormTag != -1)
            {
                // The stored index stays valid: deleting a preset updates every waveform's index.
                presetTool.PresetMenu.Text = presetTool.PresetMenu.DropDown.Items[waveFormTag].Text;
                presetTool.PresetMenu.Tag = waveFormTag;
                waveForm.Tag = waveFormTag;
            }
            else
            {
                resetPresetMenu();
            }

            // A blocked waveform leaves the whole panel disabled.
            if (waveForm.Blocked)
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Reapplies the texts of the currently selected language to this panel, each tool and the
        /// save dialog.
        /// </summary>
        public void RefreshInterface()
        {
            label.Text = Global.Languages[Global.LanguageIndex].MF_ProcessingTool;
            presetTool.RefreshInterface();
            eqTool.RefreshInterface();
            lpfTool.RefreshInterface();
            compressorTool.RefreshInterface();
            nrTool.RefreshInterface();
            agcTool.RefreshInterface();
            directionControlTool.RefreshInterface();
            mixerTool.RefreshInterface();
            arPanel.RefreshInterface();
            savePresetDialog.RefreshInterface();
        }

        /// <summary>
        /// Returns every tool to its default and selects preset 0; it does nothing before Init has
        /// set an audio environment.
        /// </summary>
        private void ResetSettings()
        {
            if (audioEnvironment == null)
            {
                return;
            }
            lpfTool.Reset();
            eqTool.Reset();
            nrTool.Reset();
            agcTool.Reset();
            compressorTool.Reset();
            directionControlTool.Reset();
            mixerTool.Reset();
            presetTool.PresetMenu.Text = Global.Presets[0].Name;
            presetTool.PresetMenu.Tag = 0;
            waveForm.Tag = 0;
        }

        /// <summary>
        /// Sets each tool from the preset. preset.Gains must hold at least as many entries as the
        /// runtime equalizer has bands.
        /// </summary>
        private void loadPreset(Preset preset)
        {
            lpfTool.Value = preset.CutOffFruquency;
            nrTool.Value = preset.NRLevel;
            agcTool.Value = preset.AGCMinLevel;
            compressorTool.Value = preset.CompressorThreshold;
            for (var i = 0; i < audioEnvironment.Runtime.EQ.Bands; i++)
            {
                eqTool.SetGain(i, preset.Gains[i]);
            }
            directionControlTool.Mode = preset.DirectionControl;
            directionControlTool.Alpha = preset.DirectionControlAlpha;
            mixerTool.Value = preset.MixerStatus;
        }
    }
}
