/*
 * Asks for a preset name and hands it to subscribers of PresetNameOk. Each time the form becomes
 * visible, the text box is refilled with a default name. Saving by button or by Return checks the
 * name, raises the event and hides the form, while Escape or Cancel close it. RefreshInterface
 * sets the title and button captions from the current language, and they show no text until it is
 * called.
 */
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.GUI.Components;
using Minolio.SoundProcessor.Settings;


namespace Minolio.SoundProcessor.GUI
{
    public class SavePresetDialog : Form
    {
        public event PresetNameOkEventHandler PresetNameOk;

        private TextBox textBox;
        private Button bSave;
        private Button bCancel;

        public SavePresetDialog()
        {
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(378, 43);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // Runs on every show, so a reopened dialog offers a fresh default: with a Presets
            // count of 3, the box reads "My preset 3".
            this.VisibleChanged += (sender, e) =>
                                       {
                                           if (Visible)
                                           {
                                               textBox.Text = "My preset " + Global.Presets.Count;
                                           }
                                       };
            // Escape is handled on the form, which previews the keys of the focused text box, and
            // again on each button.
            this.KeyPreview = true;
            this.KeyDown += (sender, e) =>
                                {
                                    if (e.KeyCode == Keys.Escape)
                                    {
                                        this.Close();
                                    }
                                };

            textBox = new TextBox();
            textBox.Location = new Point(12, 12);
            textBox.Size = new Size(192, 20);
            textBox.TabIndex = 0;
            textBox.KeyDown += (sender, e) =>
                                   {
                                       if (e.KeyCode == Keys.Return)
                                       {
                                           // Return in the text box saves, as the Save button
                                           // does.
                                           savePreset();
                                       }
                                   };
            this.Controls.Add(textBox);

            bSave = new Button();
            bSave.Location = new Point(210, 10);
            bSave.Size = new Size(75, 23);
            bSave.TabIndex = 1;
            bSave.Click += (sender, e) => savePreset();
            bSave.KeyDown += (sender, e) =>
                                 {
                                     if (e.KeyCode == Keys.Escape)
                                     {
                                         this.Close();
                                     }
                                 };
            this.Controls.Add(bSave);

            bCancel = new Button();
            bCancel.Location = new Point(291, 10);
            bCancel.Size = new Size(75, 23);
            bCancel.TabIndex = 2;
            // Cancel closes the form without raising PresetNameOk, as Escape does.
            bCancel.Click += (sender, e) => this.Close();
            bCancel.KeyDown += (sender, e) =>
                                 {
                                     if (e.KeyCode == Keys.Escape)
                                     {
                                         this.Close();
                                     }
                                 };
            this.Controls.Add(bCancel);
        }

        /// <summary>
        /// Passes the name straight to subscribers; nothing happens when no handler is attached.
        /// </summary>
        protected virtual void OnPresetNameOk(string presetName)
        {
            if (PresetNameOk != null)
            {
                PresetNameOk(this, presetName);
            }
        }

        public void RefreshInterface()
        {
            this.Text = Global.Languages[Global.LanguageIndex].SP_Title;
            this.bSave.Text = Global.Languages[Global.LanguageIndex].SP_Save;
            this.bCancel.Text = Global.Languages[Global.LanguageIndex].SP_Cancel;
        }

        private void savePreset()
        {
            // Only an empty name is refused: a localized message is shown, and the dialog stays
            // open with its text.
            if (textBox.Text == "")
            {
                MessageBox.Show(Global.Languages[Global.LanguageIndex].EnterTheNameOfPreset);
                return;
            }
            // Subscribers run while the dialog is still visible; afterwards it is hidden rather
            // than closed, so the same instance can be shown again.
            this.OnPresetNameOk(textBox.Text);
            this.Hide();
        }

        /// <summary>
        /// The handler receives the entered name as a plain string instead of an EventArgs object.
        /// </summary>
        public delegate void PresetNameOkEventHandler(object sender, string presetName);
    }
}
