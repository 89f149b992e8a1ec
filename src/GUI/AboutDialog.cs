/*
 * Builds a fixed-size, non-resizable about window holding the main icon, a license label, a link
 * label and an OK button that closes it. The constructor sets no texts, so RefreshInterface must
 * be called before showing it, and again after a language change. That call fills the title and
 * labels from the selected language and re-attaches the link. Clicking the link opens its address
 * through the shell, and any failure shows a localized warning instead.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using Minolio.SoundProcessor.Settings;
using Minolio.SoundProcessor.Properties;

namespace Minolio.SoundProcessor.GUI
{
    public class AboutDialog : Form
    {
        private PictureBox icon;
        private Label license;
        private LinkLabel developers;
        private Button bOK;

        public AboutDialog()
            : base()
        {
            /// 
            /// AboutDialog
            /// 
            ClientSize = new Size(401, 235);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            /// 
            /// icon
            /// 
            icon = new PictureBox();
            icon.Location = new Point(21, 17);
            icon.SizeMode = PictureBoxSizeMode.AutoSize;
            icon.Image = Resources.MainIcon;
            Controls.Add(icon);

            /// 
            /// license
            /// 
            license = new Label();
            license.Location = new Point(72, 17);
            license.Size = new Size(317, 82);
            Controls.Add(license);

            /// 
            /// developers
            /// 
            developers = new LinkLabel();
            developers.Location = new Point(18, 101);
            developers.Size = new Size(368, 96);

            // The link data is the address attached in RefreshInterface. UseShellExecute lets the
            // system open it with its default handler. Any exception is caught here and reported
            // as a warning box rather than propagating.
            developers.LinkClicked += (sender, e) =>
            {
                try
                {
                    ProcessStartInfo psInfo = new ProcessStartInfo();
                    psInfo.FileName = e.Link.LinkData.ToString();
                    psInfo.UseShellExecute = true;
                    Process.Start(psInfo);
                }
                catch
                {
                    MessageBox.Show(Global.Languages[Global.LanguageIndex].UnableToConnectToTheInternet, Global.Languages[Global.LanguageIndex].Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            };

            Controls.Add(developers);

            /// 
            /// OK
            /// 
            bOK = new Button();
            bOK.Location = new Point(314, 200);
            bOK.Size = new Size(75, 23);
            // Tab index 0 makes the OK button first in the tab order.
            bOK.TabIndex = 0;
            bOK.Text = "OK";
            bOK.UseVisualStyleBackColor = true;
            bOK.Click += (sender, e) =>
            {
                Close();
            };
            Controls.Add(bOK);
        }

        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].AD_Title;
            license.Text = Global.Languages[Global.LanguageIndex].AD_TextBlock1;

            // The text is rebuilt from empty, so repeated calls do not append a second copy.
            developers.Text = "";
            developers.Text += Global.Languages[Global.LanguageIndex].AD_TextBlock2 + '\n' + '\n';
            developers.Text += Global.Languages[Global.LanguageIndex].AD_TextBlock3 + '\n' + '\n';
            developers.Text += Global.Languages[Global.LanguageIndex].AD_TextBlock4;

            // Old links are cleared because their ranges belong to the previous text. The new link
            // spans the last 22 characters, so a 300-character text gets a link starting at 278.
            // This only lines up if the localized third block ends with the linked text.
            developers.Links.Clear();
            developers.Links.Add(developers.Text.Length - 22, 22, @"http://icon-studio.example");
        }
    }
}
