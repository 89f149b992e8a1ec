/*
 * A fixed-size, centered about box with no icon or taskbar entry, laid out by absolute
 * coordinates. Callers fill the public text label and link label; clicking a link launches its
 * link data through Process.Start, and the close button shuts the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.Properties;
using System.Diagnostics;

namespace Minolio.SoundProcessor.View.Components
{
    public class AboutDialog : Form
    {
        #region FIELDS
        PictureBox icon;
        public Label TextContainer;
        public LinkLabel Links;
        public Button CloseButton;
        #endregion

        public AboutDialog()
        {
            ClientSize = new Size(451, 235);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            icon = new PictureBox();
            icon.Location = new Point(21, 17);
            icon.SizeMode = PictureBoxSizeMode.AutoSize;
            icon.Image = Resources.Icon_32;
            Controls.Add(icon);
            
            TextContainer = new Label();
            TextContainer.Location = new Point(72, 17);
            TextContainer.Size = new Size(367, 182);
            Controls.Add(TextContainer);

            Links = new LinkLabel();
            Links.TextAlign = ContentAlignment.MiddleLeft;
            // Bottom row y = (235 - 5) - 30 = 200, the same baseline as the close button, derived
            // from the 235-pixel client height.
            Links.Location = new Point(21, (235 - 5) - 30);
            Links.Size = new Size(300, 23);
            Links.LinkClicked += (sender, e) =>
            {
                try
                {
                    // LinkData is set per link by the caller; any failure to start it, including a
                    // null LinkData, is swallowed so a click never raises.
                    Process.Start(e.Link.LinkData.ToString());
                }
                catch { }
            };
            Controls.Add(Links);

            CloseButton = new Button();
            // x = (451 - 12) - 75 = 364, which leaves a 12-pixel right margin for the 75-pixel
            // button.
            CloseButton.Location = new Point((451 - 12) - 75, (235 - 5) - 30);
            CloseButton.Size = new Size(75, 23);
            CloseButton.TabIndex = 0;
            CloseButton.Click += (sender, e) =>
            {
                Close();
            };
            Controls.Add(CloseButton);
        }
    }
}
