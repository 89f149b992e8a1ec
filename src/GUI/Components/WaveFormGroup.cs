/*
 * A top-down panel of WaveForm controls for one loaded audio file and the copies made from it.
 * CreateWaveForm closes the current WaveForms, clears the comments tool, loads the file into a new
 * AudioEnvironment and adds one WaveForm spanning the whole source. It then opens a comments file
 * that sits beside the audio file. Each added WaveForm is wired so that focus drives the extra
 * selection shown in every WaveForm and the processing tool, and so that a copy event adds another
 * WaveForm. The save, recognize and start-time methods act only on the focused WaveForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI.Components
{
    public class WaveFormGroup : FlowLayoutPanel
    {
        Color[] colors = null;

        public WaveFormGroup()
        {
            BackColor = Color.LightGray;

            FlowDirection = FlowDirection.TopDown;

            Padding = new Padding(5);
            Margin = new Padding(0);
        }
        public void RefreshInterface()
        {
            foreach (Control control in Controls)
            {
                if (control.GetType() == typeof(WaveForm))
                {
                    WaveForm waveForm = (WaveForm)control;
                    waveForm.RefreshInterface();
                }
            }
        }
        /// <summary>
        /// Forwards wheel scrolling only while the pointer lies within the panel's own bounds.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.X >= 0 && e.X < Width && e.Y >= 0 && e.Y < Height)
            {
                base.OnMouseWheel(e);
            }
        }
        protected override void OnResize(EventArgs e)
        {
            // Skips relayout while either side is under 10 pixels.
            if (Height < 10 || Width < 10) return;

            foreach (Control control in Controls)
            {
                // Stretches every child to the client width minus the 5-pixel padding on each
                // side.
                control.Width = ClientSize.Width - Padding.Left - Padding.Right;
            }

            PerformLayout();
        }
        

        public void CreateWaveForm(string path)
        {
            if (Controls.Count != 0)
            {
                for (int i = Controls.Count - 1; i >= 0; i--)
                {
                    // Only WaveForm children are closed, and any other control is left in place.
                    if (Controls[i].GetType() == typeof(WaveForm))
                    {
                        ((WaveForm)Controls[i]).Close();
                    }
                }
            }

            Global.MainWindow.commentsTool1.ClearComments();

            // Collects, waits for finalizers, then collects again, so objects released by
            // finalizers of the closed waveforms are also reclaimed before the new file is loaded.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            AudioEnvironment audioEnv = new AudioEnvironment();

            

            // If loading fails, a localized warning is shown and the method returns before any
            // WaveForm or comments are added.
            if (!audioEnv.Load(path))
            {
                MessageBox.Show(Global.Languages[Global.LanguageIndex].FileFormatIsNotSupported, Global.Languages[Global.LanguageIndex].Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The first WaveForm covers the whole source from index 0, with tag 0 and both edit
            // flags false.
            int sourceCount = (int)audioEnv.Offtime.AudioSource.Info.Length;

            add(audioEnv, 0, sourceCount, 0, false, false);

            // Swaps the extension for ".cmnt", so "rec/take.wav" becomes "rec/take.cmnt".
            string commentsPath = path.Remove(path.Length - System.IO.Path.GetExtension(path).Length) + ".cmnt";

            Global.MainWindow.commentsTool1.Open(audioEnv, commentsPath);
        }
        /// <summary>
        /// The foreach casts every child to WaveForm, so the group must contain only WaveForms or
        /// the cast throws.
        /// </summary>
        public void InitSelection(int sourceIndex, int sourceCount)
        {
            foreach (WaveForm waveForm in Controls)
            {
                waveForm.InitExtraSelection(sourceIndex, sourceCount);
            }
        }
        /// <summary>
        /// Creates a WaveForm for the given range, hands it to the processing tool, attaches the
        /// focus and copy handlers, then sizes, draws, adds and focuses it, so the newest WaveForm
        /// becomes the active one.
        /// </summary>
        void add(AudioEnvironment audioEnvironment, int sourceIndex, int sourceCount, int tag, bool offtimeEdited, bool runtimeEdited)
        {
            WaveForm waveForm = new WaveForm(audioEnvironment, sourceIndex, sourceCount, tag);

            Global.MainWindow.processingTool1.Init(waveForm, 0);

            waveForm.Margin = new Padding(0, 0, 0, 5);
            waveForm.OfftimeEdited = offtimeEdited;
            waveForm.RuntimeEdited = runtimeEdited;
            waveForm.GotFocus += (sender, e) =>
            {
                InitSelection(((WaveForm)sender).SourceIndex, ((WaveForm)sender).SourceCount);

                Global.MainWindow.processingTool1.Init((WaveForm)sender, 0);
            };

            // Clears the selection only if, at that moment, no other WaveForm in the group holds
            // focus.
            waveForm.LostFocus += (sender, e) =>
            {
                bool stopSelection = false;

                foreach (WaveForm otherWaveForm in Controls)
                {
                    if (otherWaveForm.Focused)
                    {
                        stopSelection = true;
                    }
                }

                if (!stopSelection)
                {
                    InitSelection(0, 0);
                }
            };
            // The copy inherits the sender's tag and edit flags and covers the copied range of the
            // copied environment.
            waveForm.CopyData += (sender, copiedEnvironment, copiedIndex, copiedCount) =>
            {
                InitSelection(((WaveForm)sender).SourceIndex, ((WaveForm)sender).SourceCount);

                add(copiedEnvironment, copiedIndex, copiedCount, (int)((WaveForm)sender).Tag, ((WaveForm)sender).OfftimeEdited, ((WaveForm)sender).RuntimeEdited);
            };

            waveForm.Width = ClientSize.Width - Padding.Left - Padding.Right;
            waveForm.DrawWave();

            Controls.Add(waveForm);

            waveForm.Focus();
        }
        
        /// <summary>
        /// Returns the focused WaveForm's start date in the form "(yyyy_MM_dd-HH_mm_ss)" when its
        /// dateFormat is longer than 8 characters, and an empty string otherwise.
        /// </summary>
        public string GetCheckedStartTime()
        {
            string startTime = "";

            foreach (Control control in Controls)
            {
                if (control.GetType() == typeof(WaveForm))
                {
                    WaveForm waveForm = (WaveForm)control;

                    if (waveForm.Focused)
                    {
                        if (waveForm.dateFormat.Length > 8)
                        {
                            startTime = "(" + waveForm.startDate.ToString("yyyy_MM_dd-HH_mm_ss") + ")";
                        }
                    }
                }
            }

            return startTime;
        }
        /// <summary>
        /// Saves only the focused WaveForm; if none has focus, nothing is written.
        /// </summary>
        public void SaveChecked(string path)
        {
            foreach (Control control in Controls)
            {
                if (control.GetType() == typeof(WaveForm))
                {
                    WaveForm waveForm = (WaveForm)control;

                    if (waveForm.Focused)
                    {
                        waveForm.SaveWave(path);
                    }
                }
            }
        }
        /// <summary>
        /// Starts recognition only on the focused WaveForm.
        /// </summary>
        public void RecognizeChecked()
        {
            foreach (Control control in Controls)
            {
                if (control.GetType() == typeof(WaveForm))
                {
                    WaveForm waveForm = (WaveForm)control;

                    if (waveForm.Focused)
                    {
                        waveForm.RecognizeWave();
                    }
                }
            }
        }
    }
}
