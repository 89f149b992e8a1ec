/*
 * Splash screen shown at start-up: a borderless, topmost window with a title panel and a clickable
 * banner image that closes itself after three seconds. While it shows, a background worker fetches
 * a remote XML file to check for a newer version and downloads a fresh banner image into a
 * per-user cache folder. When the check finds a newer version, the completion handler wires up and
 * flashes the main window's update button. The banner shown now comes from the cache filled on an
 * earlier run, falling back to an image in the working directory.
 */
namespace Minolio.SoundProcessor.GUI
{
	public class FirstDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel background;
		private System.Windows.Forms.Panel banner;
		private System.Windows.Forms.Label company;
		private System.Windows.Forms.Label title;
		private System.Windows.Forms.Label copyright;
		private System.Windows.Forms.Timer timer;

		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Net.WebClient webClient;
		
		/// <summary>
		/// Relative to the process's current working directory, not the executable's folder.
		/// </summary>
		private string advert_default = System.Environment.CurrentDirectory + "\\tse_adv.gif";
		private static string localDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Minolio";
		private string advert = localDataDir + "\\tse_adv.gif";
		/// <summary>
		/// Downloads land here first, so a failed download leaves the cached banner in place.
		/// </summary>
		private string advert_temp = localDataDir + "\\tse_adv_t.gif";
		
		public FirstDialog()
		{
			BackColor = System.Drawing.Color.White;
			BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			ClientSize = new System.Drawing.Size(475, 350);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MinimumSize = new System.Drawing.Size(475, 250);
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			TopMost = true;

			company = new System.Windows.Forms.Label();
			company.AutoSize = true;
			company.BackColor = System.Drawing.Color.Transparent;
			company.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			company.ForeColor = System.Drawing.Color.White;
			company.Location = new System.Drawing.Point(16, 19);
			company.Size = new System.Drawing.Size(179, 31);
			company.Text = "Minolio";
			company.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			title = new System.Windows.Forms.Label();
			title.AutoSize = true;
			title.BackColor = System.Drawing.Color.Transparent;
			title.Font = new System.Drawing.Font("Microsoft Sans Serif", 36f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			title.ForeColor = System.Drawing.Color.White;
			title.Location = new System.Drawing.Point(12, 81);
			title.Size = new System.Drawing.Size(409, 55);
			title.Text = "Sound Processor";
			title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			copyright = new System.Windows.Forms.Label();
			copyright.AutoSize = true;
			copyright.BackColor = System.Drawing.Color.Transparent;
			copyright.ForeColor = System.Drawing.Color.White;
			copyright.Location = new System.Drawing.Point(19, 221);
			copyright.Size = new System.Drawing.Size(206, 13);
			copyright.Text = "© 2011. Minolio. All Rights Reserved";
			copyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			background = new System.Windows.Forms.Panel();
			background.BackgroundImage = global::Minolio.SoundProcessor.Properties.Resources.Background;
			background.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			background.Controls.Add(company);
			background.Controls.Add(title);
			background.Controls.Add(copyright);
			background.Dock = System.Windows.Forms.DockStyle.Top;
			background.Location = new System.Drawing.Point(0, 0);
			background.Size = new System.Drawing.Size(475, 250);
			Controls.Add(background);

			banner = new System.Windows.Forms.Panel();
			banner.BackColor = System.Drawing.Color.White;
			banner.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			banner.Cursor = System.Windows.Forms.Cursors.Hand;
			banner.Dock = System.Windows.Forms.DockStyle.Bottom;
			banner.Location = new System.Drawing.Point(0, 250);
			banner.Size = new System.Drawing.Size(475, 100);
			banner.Click += delegate
			{
				try
				{
					System.Diagnostics.Process.Start("http://www.vendor.example/");
				}
				catch
				{
					System.Windows.Forms.MessageBox.Show(Settings.Global.Languages[Settings.Global.LanguageIndex].UnableToConnectToTheInternet,
						Settings.Global.Languages[Settings.Global.LanguageIndex].Warning,
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Warning);
				}
			};
			Controls.Add(banner);

			timer = new System.Windows.Forms.Timer();
			timer.Interval = 3000;
			// The Windows Forms timer ticks on the UI thread; stopping it first keeps a second
			// tick from closing the form again.
			timer.Tick += delegate
			{
				timer.Stop();
				Close();
			};

			webClient = new System.Net.WebClient();
			backgroundWorker = new System.ComponentModel.BackgroundWorker();


			copyright.Text = Settings.Global.Languages[Settings.Global.LanguageIndex].FD_RightsLabel;
			//backgroundWorker
			bool newVersion = false;
			string newVersionUrl = "";
			backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate(object sender, System.ComponentModel.DoWorkEventArgs e)
			{
				#region backgroundWorker.DoWork
				// Any failure in the check, such as no network, a missing element or a bad number,
				// is swallowed and leaves newVersion false.
				try
				{
					string xml = System.Text.Encoding.UTF8.GetString(webClient.DownloadData("https://vendor.example/products/recorders/sp.xml"));
                    System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadXml(xml);
					string newV = xmlDocument.GetElementsByTagName("Version")[0].InnerText;
					string[] splittedVersion = newV.Split('.');
					int version_new = 0;
					int version_current = 0;
					// Versions become one number as major*10000 + minor*100 + build, so 1.2.3
					// becomes 10203; a remote version without exactly three parts stays 0 and
					// never counts as newer.
					if (splittedVersion.Length == 3)
					{
						version_new += System.Convert.ToInt32(splittedVersion[0]) * 10000 +
						System.Convert.ToInt32(splittedVersion[1]) * 100 +
						System.Convert.ToInt32(splittedVersion[2]);
					}
					string currentVersion = System.Windows.Forms.Application.ProductVersion;
					splittedVersion = currentVersion.Split('.');
					if (splittedVersion.Length == 4)
					{
						version_current += System.Convert.ToInt32(splittedVersion[0]) * 10000 +
						System.Convert.ToInt32(splittedVersion[1]) * 100 +
						System.Convert.ToInt32(splittedVersion[2]);
					}
					if (version_new > version_current)
					{
						string link = xmlDocument.GetElementsByTagName("Link")[0].InnerText;
						System.Uri uri;
						// Only an absolute http or https link is stored for the update button; any
						// other link leaves newVersion false.
						if (System.Uri.TryCreate(link, System.UriKind.Absolute, out uri) &&
							(uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps))
						{
							newVersionUrl = link;
							newVersion = true;
						}
					}
				}
				catch { }
				try
				{
					// The new file replaces the cached one only after the whole download succeeds;
					// it is shown on the next start, since the banner was read before this worker
					// ran, and any failure is swallowed.
					webClient.DownloadFile("http://www.vendor.example/tse_adv.gif", advert_temp);
					System.IO.File.Delete(advert);
					System.IO.File.Move(advert_temp, advert);
					System.IO.File.Delete(advert_temp);
				}
				catch
				{

				}
				#endregion
			});
			backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
			{
				if (newVersion)
				{
					// BackgroundWorker raises this through the starting thread's synchronization
					// context, so under Windows Forms it runs on the UI thread and can change the
					// main window's button directly.
					Settings.Global.MainWindow.bUpdate.Click += delegate(object o, System.EventArgs e1)
					{
						try
						{
                            System.Diagnostics.Process.Start(newVersionUrl);
						}
						catch
						{
							System.Windows.Forms.MessageBox.Show(Settings.Global.Languages[Settings.Global.LanguageIndex].UnableToConnectToTheInternet,
								Settings.Global.Languages[Settings.Global.LanguageIndex].Warning,
								System.Windows.Forms.MessageBoxButtons.OK,
								System.Windows.Forms.MessageBoxIcon.Warning);
						}
					};
					Settings.Global.MainWindow.bUpdate.Visible = true;
					System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
					t.Interval = 250;
					// i counts down from 19 and the timer stops once it drops below 0, giving 20
					// ticks of 250 ms, five seconds of flashing; the color toggles each tick, so
					// after the even count of ticks the button ends transparent.
					int i = 19;
					System.Drawing.Color c = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.Color.Red);
					t.Tick += delegate (object o1, System.EventArgs e2)
					{ 
						if (Settings.Global.MainWindow.bUpdate.BackColor != c)
							Settings.Global.MainWindow.bUpdate.BackColor = c;
						else
							Settings.Global.MainWindow.bUpdate.BackColor = System.Drawing.Color.Transparent;
						i--;
						if (i < 0)
							t.Stop();
					};
					t.Start();
				}
			});
			// The cache folder must exist before the worker downloads into it.
			if (!System.IO.Directory.Exists(localDataDir))
				System.IO.Directory.CreateDirectory(localDataDir);
			try
			{
				// An empty cached file, or a missing one, whose FileInfo.Length throws, falls
				// through to the default image.
				if (new System.IO.FileInfo(advert).Length == 0)
                    throw new System.Exception("Bad adv file");
				// The image reads its stream for as long as it lives, so the stream stays open; it
				// holds a copy of the file, which stays free for the next download.
				System.IO.MemoryStream fs = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(advert));
				banner.BackgroundImage = System.Drawing.Image.FromStream(fs);
			}
			catch (System.Exception)
			{ 
				try
				{
					banner.BackgroundImage = System.Drawing.Image.FromFile(advert_default);
				}
				catch (System.Exception)
				{
					// With neither image, the form shrinks to 250 pixels high, the height of the
					// title panel.
					Size = new System.Drawing.Size(475, 250);
				}
			}

			backgroundWorker.RunWorkerAsync();
			timer.Start();
		}
	}
}
