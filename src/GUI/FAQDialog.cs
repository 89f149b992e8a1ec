/*
 * Modal dialog that shows text loaded from a file in a scrolling panel, with a link below it and
 * an optional check box whose state the caller reads after closing through FAQAutoStart. Controls
 * are built in the constructor with no text until RefreshInterface fills in the current language's
 * strings and the link.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Minolio.SoundProcessor.GUI
{
	public class FAQDialog : Form
	{
		private Button bClose;
		private CheckBox dontshow;
		private Label questions;
		private LinkLabel ask;
		/// <summary>
		/// Return true if need enable auto-start
		/// </summary>
		public bool FAQAutoStart
		{
			get
			{
				// Checking the box turns auto-start off; when ShowDialog hides the box, its last
				// state is still returned.
				return !dontshow.Checked;
			}
		}
		public FAQDialog()
		{
			ClientSize = new Size(421, 426);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Panel panel = new Panel();
			panel.BorderStyle = BorderStyle.Fixed3D;
			panel.AutoScroll = true;
			panel.Location = new Point(12, 9);
			panel.Size = new Size(397, 350);
			questions = new Label();
			questions.BackColor = Color.White;
			questions.AutoSize = true;
			// The width leaves room for the vertical scroll bar and both 3D borders, and height 0
			// sets no limit, so the auto-sized label wraps and grows downward while the panel
			// scrolls.
			questions.MaximumSize = new Size(panel.Width - SystemInformation.VerticalScrollBarWidth - SystemInformation.Border3DSize.Width * 2, 0);
			questions.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			panel.Controls.Add(questions);
			Controls.Add(panel);
			ask = new LinkLabel();
			ask.AutoSize = true;
			ask.Location = new Point(12, 366);
			ask.Size = new System.Drawing.Size(25, 13);
			ask.TabIndex = 5;
			ask.TabStop = true;
			ask.LinkClicked += new LinkLabelLinkClickedEventHandler(delegate(object sender, LinkLabelLinkClickedEventArgs e)
				{
					try
					{
						// Opens the link's data with the shell; any failure to start it is
						// reported as no internet connection.
						System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
					}
					catch
					{
						MessageBox.Show(Settings.Global.Languages[Settings.Global.LanguageIndex].UnableToConnectToTheInternet,
							Settings.Global.Languages[Settings.Global.LanguageIndex].Warning,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
				});
			Controls.Add(ask);
			dontshow = new CheckBox();
			dontshow.AutoSize = true;
			dontshow.Location = new Point(15, 395);
			dontshow.Size = new Size(115, 17);
			dontshow.TabIndex = 3;
			Controls.Add(dontshow);
			bClose = new Button();
			bClose.Location = new Point(334, 391);
			bClose.Size = new Size(75, 23);
			bClose.TabIndex = 2;
			bClose.Click += delegate { Close(); };
			Controls.Add(bClose);
		}
		public void RefreshInterface()
		{
			Text = Settings.Global.Languages[Settings.Global.LanguageIndex].FAQ;
			dontshow.Text = Settings.Global.Languages[Settings.Global.LanguageIndex].FAQDoNotShowAgain;
			bClose.Text = Settings.Global.Languages[Settings.Global.LanguageIndex].WF_Close;
			ask.Text = Settings.Global.Languages[Settings.Global.LanguageIndex].Ask;
			// Clearing first keeps one link, spanning the whole newly localized text, however
			// often this runs.
			ask.Links.Clear();
			ask.Links.Add(0, ask.Text.Length, "http://future.vendor.example/2010/11/soundeditor-–-opisanie-i-naznachenie/");
		}
		/// <summary>
		/// Shows dialog with: onChekBox == true : checkBox, 
		/// onChekBox == false : only questions(for UserGuide)
		/// If no file is found the questions are left unchanged
		/// </summary>
		/// <param name="path">Path to file with questions</param>
		/// <param name="onChekBox">Need opened with checkBox</param>
		///<param name="owner">Any class with IWin32Window</param>
		///<returns>Result of the dialog</returns>
		public DialogResult ShowDialog(string path, bool onChekBox, IWin32Window owner)
		{
			dontshow.Visible = onChekBox;
			if (System.IO.File.Exists(path))
				questions.Text = System.IO.File.ReadAllText(path, System.Text.Encoding.Default);
			return base.ShowDialog(owner);
		}
	}
}
