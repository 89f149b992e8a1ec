/*
 * Runs the application's main window: it binds the audio device to this window, sets up global
 * settings, builds the controls and sends menu and toolbar commands to the waveform group, the
 * processing and comments panels and the dialogs. The waveform group's ControlAdded and
 * ControlRemoved handlers turn the file-dependent buttons and menu items on and off, so those
 * commands work only while a waveform is present. Window placement and language are kept in
 * application settings by loadSettings and saveSettings, or in a small XML file by OpenConfig and
 * SaveConfig. RefreshInterface gives every visible text the current language's wording and needs
 * all dialogs to exist before it runs.
 */
namespace Minolio.SoundProcessor
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    using Minolio.SoundProcessor.AudioEngine;
    using Minolio.SoundProcessor.GUI;
    using Minolio.SoundProcessor.GUI.Components;
    using Minolio.SoundProcessor.Settings;

    internal partial class MainForm : Form
    {
        #region Fields

        /// <summary>
        /// To open and save dialog
        /// </summary>
        private string activeFileName;

        /// <summary>
        /// Open Dialog
        /// </summary>
        private OpenFileDialog OFD;

        /// <summary>
        /// Save Dialog
        /// </summary>
        private SaveFileDialog SFD;

        /// <summary>
        /// About Dialog
        /// </summary>
        private AboutDialog aboutDialog;

        /// <summary>
        /// FirstDialog
        /// </summary>
        private FirstDialog firstDialog;

        /// <summary>
        /// PropertiesDialog
        /// </summary>
        private PropertiesDialog propertiesDialog;

        /// <summary>
        /// FAQDialog
        /// </summary>
        private FAQDialog faqDialog;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the MainForm class.
        /// </summary>
        public MainForm()
        {
            // Reading this.Handle makes the window handle be created before InitializeComponent
            // runs, so the audio device is bound to this window before any control exists.
            AudioDevice.Init(this.Handle);

            // Global settings get the working directory and this form before any control is built;
            // Global.Load and the language lookups further down depend on this setup.
            Settings.Global.Init(Environment.CurrentDirectory, this);
            
            this.InitializeComponent();
            // Runs after InitializeComponent so the saved state, position and size replace the
            // designer values; it also sets the language index that Global.Load and
            // RefreshInterface read.
            this.loadSettings();

            //// PROPERTIES OF ELEMENTS
            this.commentsTool1.MinimumSize = new Size(0, 100);
            // A zero width in these limits leaves the width free, so only the height of the
            // bottom-docked comments panel is held between 100 and 400 pixels.
            this.commentsTool1.MaximumSize = new Size(0, 400);
            // Rotates this button's bitmap in place so the icon lines up with the button's
            // vertical text.
            this.bProcessingTool.Image.RotateFlip(RotateFlipType.Rotate270FlipX);

            Settings.Global.Load();

            // SHOW first dialog
            this.firstDialog = new FirstDialog();
            // Shown modally while the constructor is still running, so construction waits until
            // the dialog closes and the main window is not yet on screen.
            this.firstDialog.ShowDialog(this);

            // Load languages to menu
            for (int i = 1; i < Global.Languages.Count; i++)
            {
                // The loop starts at 1, so Languages[0] gets no menu item and menu item n stands
                // for Languages[n + 1]; languageToolStripMenuItem_DropDownItemClicked relies on
                // this offset.
                this.languageToolStripMenuItem.DropDownItems.Add(Global.Languages[i].Name);
            }

            // Open Dialog properties
            this.OFD = new OpenFileDialog();
            this.OFD.Title = "Open Audio File";
            // The first entry lists every extension, and it is the filter the dialog picks by
            // default.
            this.OFD.Filter = "All supported files|*.mp3;*.mp2;*.mp1;*.ogg;*.aif;*.aiff;*.wav;*.flac|MPEG Audio (*.mp3;*.mp2;*.mp1)|*.mp3;*.mp2;*.mp1|OggVorbis (*.ogg)|*.ogg|Audio Interchange File Format (*.aif;*.aiff)|*.aif;*.aiff|Wave (Microsoft) (*.wav)|*.wav|Free Lossless Audio Codec (*.flac)|*.flac";
            
            // Save dialog properties
            this.SFD = new SaveFileDialog();
            // The dialog's own overwrite prompt is off because the FileOk handler below asks
            // instead, with localized text, after it has refused the file that is currently open.
            this.SFD.OverwritePrompt = false;
            this.SFD.CheckFileExists = false;
            this.SFD.Title = "Save Audio File";
            this.SFD.Filter = "Wave Format (*.wav)|*.wav|Free Lossless Audio Codec (*.flac)|*.flac";
            // FileOk fires when the user accepts a name; setting e.Cancel keeps the dialog open so
            // another name can be chosen.
            this.SFD.FileOk += delegate(object sender, CancelEventArgs e)
            {
                // An exact string comparison with the path recorded by bOpen_Click; saving onto
                // the open file is refused outright, with no way to go ahead.
                if (this.activeFileName == this.SFD.FileName)
                {
                    MessageBox.Show(
                       Global.Languages[Global.LanguageIndex].SaveInOpenedFile,
                       Global.Languages[Global.LanguageIndex].Warning,
                       MessageBoxButtons.OK, 
                       MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                }
                else if (File.Exists(this.SFD.FileName))
                {
                    // For any other existing file the user decides: OK allows the overwrite,
                    // Cancel or closing the box goes back to the dialog.
                    DialogResult result = MessageBox.Show(
                        Global.Languages[Global.LanguageIndex].File + " " + this.SFD.FileName + " " + Global.Languages[Global.LanguageIndex].AlreadyExists,
                        Global.Languages[Global.LanguageIndex].Warning,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Exclamation);
                    if (result != DialogResult.OK)
                    {
                        e.Cancel = true;
                    }
                }
            };

            // other dialogs
            this.aboutDialog = new AboutDialog();
            this.propertiesDialog = new PropertiesDialog();
            // These three dialogs must exist before RefreshInterface at the end of the
            // constructor, which calls RefreshInterface on each of them.
            this.faqDialog = new FAQDialog();

            // SHOW buttons Save and Recognize and the tools when a waveform is added
            this.waveFormGroup.ControlAdded += delegate(object sender, ControlEventArgs e)
                {
                    // Runs for every added waveform; the title shows the file name last recorded
                    // in bOpen_Click, e.g. a path ending in take1.wav gives take1.wav followed by
                    // the application name.
                    this.Text = Path.GetFileName(this.activeFileName) + " - Minolio Sound Processor";
                    this.bSave.Enabled = true;
                    this.bRecognize.Enabled = true;
                    this.saveToolStripMenuItem.Enabled = true;
                    this.recognizeToolStripMenuItem.Enabled = true;
                    this.bProcessingTool.Enabled = true;
                    this.processingToolStripMenuItem.Enabled = true;
                    this.propertiesToolStripMenuItem.Enabled = true;
                    this.bComments.Enabled = true;
                    this.commentsToolStripMenuItem1.Enabled = true;
                    // Only the first waveform reopens the processing and comments panels; later
                    // additions leave them as the user last set them.
                    if (((Control)sender).Controls.Count == 1)
                    {
                        this.commentsTool1.Visible = true;
                        this.processingTool1.Visible = true;
                    }
                };

            // HIDE buttons Save and Recognize and the tools when no waveform is left
            this.waveFormGroup.ControlRemoved += delegate(object sender, ControlEventArgs e)
                {
                    // Removing a waveform while others remain changes nothing; only removing the
                    // last one resets the title, disables the file commands and hides both panels.
                    if (((Control)sender).Controls.Count == 0)
                    {
                        this.Text = "Minolio Sound Processor";
                        this.bSave.Enabled = false;
                        this.bRecognize.Enabled = false;
                        this.saveToolStripMenuItem.Enabled = false;
                        this.recognizeToolStripMenuItem.Enabled = false;
                        this.bProcessingTool.Enabled = false;
                        this.processingToolStripMenuItem.Enabled = false;
                        this.processingTool1.Visible = false;
                        this.propertiesToolStripMenuItem.Enabled = false;
                        this.bComments.Enabled = false;
                        this.commentsToolStripMenuItem1.Enabled = false;
                        this.commentsTool1.Visible = false;
                    }
                };

            // Called last because it sets the OFD and SFD titles and refreshes the dialogs created
            // above; any earlier call would dereference fields that are still null.
            this.RefreshInterface();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Process a mouse wheel for waveform trackbar
        /// </summary>
        /// <param name="e">Event object</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Math.Sign reduces the wheel delta to -1, 0 or 1, so a delta of 240 (two notches)
            // moves the processing tool by one step, the same as a single notch of 120.
            this.processingTool1.MouseWheel(Math.Sign(e.Delta));
        }

        /// <summary>
        /// Show confirm massage if user tries to reset projects 
        /// </summary>
        /// <returns>If reset == false than returns false</returns>
        public bool PreResetCheck()
        {
            // When no waveform is loaded and the comments tool holds no comments there is nothing
            // to lose, so no prompt is shown.
            if (this.waveFormGroup.Controls.Count == 0 && this.commentsTool1.CommentCount == 0)
            {
                return true;
            }

            // Otherwise the user has to confirm. True lets the caller discard the current work and
            // false tells it to stop; the callers are opening a file and closing the window.
            if (MessageBox.Show(
                Global.MainWindow,
                Settings.Global.Languages[Settings.Global.LanguageIndex].SomeUnsavedDataMayBeLost,
                Settings.Global.Languages[Settings.Global.LanguageIndex].Warning,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load form settings from settings file
        /// </summary>
        private void loadSettings()
        {
            // A saved Minimized state is skipped so the window never starts minimized; in that
            // case the designer's Maximized stays, and any other saved state replaces it.
            if ((FormWindowState)Properties.Settings.Default.MainFormState != FormWindowState.Minimized)
            {
                this.WindowState = (FormWindowState)Properties.Settings.Default.MainFormState;
            }
            // Position and size are applied only when the resulting state is not maximized.
            if (WindowState != FormWindowState.Maximized)
            {
                this.Location = new Point(Properties.Settings.Default.MainFormX, Properties.Settings.Default.MainFormY);
                this.Size = new Size(Properties.Settings.Default.MainFormWidth, Properties.Settings.Default.MainFormHeight);
            }
            Settings.Global.LanguageIndex = Properties.Settings.Default.LanguageID;
        }

        /// <summary>
        /// Save form settings to settings file
        /// </summary>
        private void saveSettings()
        {
            Properties.Settings.Default.MainFormState = (int)this.WindowState;
            Properties.Settings.Default.MainFormX = this.Location.X;
            Properties.Settings.Default.MainFormY = this.Location.Y;
            Properties.Settings.Default.MainFormWidth = this.Size.Width;
            Properties.Settings.Default.MainFormHeight = this.Size.Height;
            // Stores the FAQ dialog's auto-start flag, which MainForm_Load reads on the next
            // start.
            Properties.Settings.Default.FAQ = this.faqDialog.FAQAutoStart;
            // When either coordinate is negative, e.g. a location of (-8, -8), all four values are
            // taken from RestoreBounds, the normal-state rectangle, so the next start gets a
            // usable position and size.
            if (this.Location.X < 0 || this.Location.Y < 0)
            {
                Properties.Settings.Default.MainFormX = this.RestoreBounds.Location.X;
                Properties.Settings.Default.MainFormY = this.RestoreBounds.Location.Y;
                Properties.Settings.Default.MainFormWidth = this.RestoreBounds.Size.Width;
                Properties.Settings.Default.MainFormHeight = this.RestoreBounds.Size.Height;
            }
            Properties.Settings.Default.LanguageID = Settings.Global.LanguageIndex;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Refresh all referenced objects
        /// </summary>
        public void RefreshInterface()
        {
            // Menu
            this.fileToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_File;
            // Each text is read from the entry at Global.LanguageIndex, so that index must point
            // into Languages before this runs.
            this.openToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Open;
            this.saveToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Save;
            this.recognizeToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Recognize;
            this.propertiesToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].PD_Properties;
            this.exitToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Exit;
            this.languageToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Language;
            this.toolsToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Tools;
            this.processingToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_ProcessingTool;
            this.helpToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Help;
            this.fAQToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].FAQ;
            this.aboutSoundEditorToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_AboutMinolioSoundProcessor; 
            this.linksToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Links; 
            this.officialSiteToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_OfficialSite; 
            this.feedbackToolStripMenuItem.Text = Global.Languages[Global.LanguageIndex].MF_Feedback;

            // ToolBar
            this.bOpen.Text = Global.Languages[Global.LanguageIndex].MF_Open;
            this.bSave.Text = Global.Languages[Global.LanguageIndex].MF_Save;
            this.bRecognize.Text = Global.Languages[Global.LanguageIndex].MF_Recognize;
            this.bUpdate.Text = Global.Languages[Global.LanguageIndex].NewVersionAvilable;
            this.bProcessingTool.Text = Global.Languages[Global.LanguageIndex].MF_ProcessingTool;
            this.bComments.Text = Global.Languages[Global.LanguageIndex].CT_Comments;
            this.commentsToolStripMenuItem1.Text = Global.Languages[Global.LanguageIndex].CT_Comments;

            // OFD
            this.OFD.Title = Global.Languages[Global.LanguageIndex].MF_OpenAudioFile;

            // SFD
            this.SFD.Title = Global.Languages[Global.LanguageIndex].MF_SaveAudioFile;

            // ProcessingTool
            this.processingTool1.RefreshInterface(); 

            // WaveFormGroup
            this.waveFormGroup.RefreshInterface();

            // AboutDialog
            this.aboutDialog.RefreshInterface();

            // CommentsTool
            this.commentsTool1.RefreshInterface(); 

            // PropertiesDialog
            this.propertiesDialog.RefreshInterface();

            // Every child panel and dialog refreshes its own texts, so one call here switches the
            // whole interface to the new language.
            this.faqDialog.RefreshInterface();
        }
        #endregion

        #region Events Methods

        private void bOpen_Click(object sender, EventArgs e)
        {
            // The && short-circuit means PreResetCheck runs only after a file has been picked;
            // cancelling either step leaves the current waveforms and activeFileName untouched.
            if (this.OFD.ShowDialog() == DialogResult.OK && this.PreResetCheck())
            {
                // The name is recorded once the old file is let go. It is used for the window
                // title and for the save check.
                this.activeFileName = this.OFD.FileName;
                // Adding the waveform raises the group's ControlAdded handler, which updates the
                // title and enables the file commands.
                this.waveFormGroup.CreateWaveForm(this.OFD.FileName);
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (Control c in this.waveFormGroup.Controls)
            {
                // The GetType comparison matches only controls of exactly type WaveForm; they are
                // all closed before the audio device is released.
                if (c.GetType() == typeof(WaveForm))
                {
                    ((WaveForm)c).Close();
                }
            }

            AudioDevice.Deinit();
            // Global settings are written at close; the window placement was already saved in
            // MainForm_FormClosing.
            Global.Save();
        }

        private void bProcessingTool_Click(object sender, EventArgs e)
        {
            // Shared by the right-side strip button and the Tools menu item; each click flips the
            // panel's visibility.
            this.processingTool1.Visible = !this.processingTool1.Visible;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so the unsaved-data prompt still applies to this path.
            this.Close();
        }

        /// <summary>
        /// Load form settings from settings file
        /// </summary>
        /// <param name="path">full config file path</param>
        public void OpenConfig(string path)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver set, the document does not fetch external DTDs or entities that the
            // file refers to.
            document.XmlResolver = null;
            document.Load(path);

            // load state (normal, full-screen, minimized)
            FormWindowState state = (FormWindowState)Convert.ToInt32(document.GetElementsByTagName("MainWindowState")[0].InnerText);
            // A Minimized state in the file is skipped, as in loadSettings; if MainWindowState is
            // missing, the indexer above returns null and the read throws.
            if (state != FormWindowState.Minimized)
            {
                this.WindowState = state;
            }
            // load size and position
            if (this.WindowState != FormWindowState.Maximized)
            {
                // The first two child nodes are read as X and Y, and as width and height below, by
                // position. This order must match the one SaveConfig writes. A file without one of
                // these elements throws.
                XmlNodeList nodeList = document.GetElementsByTagName("MainWindowPosition")[0].ChildNodes;
                this.Location = new Point(Convert.ToInt32(nodeList[0].InnerText), Convert.ToInt32(nodeList[1].InnerText));
                nodeList = document.GetElementsByTagName("MainWindowSize")[0].ChildNodes;
                this.Size = new Size(Convert.ToInt32(nodeList[0].InnerText), Convert.ToInt32(nodeList[1].InnerText));
            }
            // The language index comes from application settings, not from the XML file, since
            // SaveConfig writes no language element.
            Settings.Global.LanguageIndex = Properties.Settings.Default.LanguageID;
        }

        /// <summary>
        /// Save settings to a specified path
        /// </summary>
        /// <param name="path">Full saving path</param>
        public void SaveConfig(string path)
        {
            // Builds a Config root holding MainWindowState, then MainWindowPosition with X and Y,
            // then MainWindowSize with Width and Height, in the child order that OpenConfig reads
            // by position.
            int x, y, w, h;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.AppendChild(xmldoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty));

            XmlElement ParentNode = xmldoc.CreateElement("Config");
            xmldoc.AppendChild(ParentNode);

            // SAVE MAIN WINDOW STATE
            ParentNode.AppendChild(xmldoc.CreateElement("MainWindowState")).AppendChild(xmldoc.CreateTextNode(((int)this.WindowState).ToString()));

            // position and size
            x = this.Location.X;
            y = this.Location.Y;
            w = this.Size.Width;
            h = this.Size.Height;

            // The same fallback as saveSettings: a negative coordinate switches all four values to
            // the RestoreBounds rectangle.
            if (x < 0 || y < 0)
            {
                x = this.RestoreBounds.Location.X;
                y = this.RestoreBounds.Location.Y;
                w = this.RestoreBounds.Size.Width;
                h = this.RestoreBounds.Size.Height;
            }
            
            XmlNode nodePosition = ParentNode.AppendChild(xmldoc.CreateElement("MainWindowPosition"));
            nodePosition.AppendChild(xmldoc.CreateElement("X")).AppendChild(xmldoc.CreateTextNode(x.ToString()));
            nodePosition.AppendChild(xmldoc.CreateElement("Y")).AppendChild(xmldoc.CreateTextNode(y.ToString()));

            // saving size
            XmlNode nodeSize = ParentNode.AppendChild(xmldoc.CreateElement("MainWindowSize"));
            nodeSize.AppendChild(xmldoc.CreateElement("Width")).AppendChild(xmldoc.CreateTextNode(w.ToString()));
            nodeSize.AppendChild(xmldoc.CreateElement("Height")).AppendChild(xmldoc.CreateTextNode(h.ToString()));

            // Any existing file at path is overwritten; the language index is saved to application
            // settings instead of the XML.
            xmldoc.Save(path);
            Properties.Settings.Default.LanguageID = Settings.Global.LanguageIndex;
            Properties.Settings.Default.Save();
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            // The suggested name comes from the checked waveforms' start time; the FileOk handler
            // in the constructor checks the chosen name before SaveChecked runs.
            this.SFD.FileName = this.waveFormGroup.GetCheckedStartTime();
            if (this.SFD.ShowDialog() == DialogResult.OK)
            {
                this.waveFormGroup.SaveChecked(this.SFD.FileName);
            }
        }

        private void bRecognize_Click(object sender, EventArgs e)
        {
            this.waveFormGroup.RecognizeChecked();
        }

        private void aboutSoundEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.aboutDialog.ShowDialog(this);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The window closes and settings are saved only after PreResetCheck agrees; otherwise
            // the close is cancelled and nothing is written.
            if (this.PreResetCheck())
            {
                e.Cancel = false;
                this.saveSettings();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void languageToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The clicked item's position plus one gives the language index, e.g. the first item
            // selects Languages[1], matching the offset the constructor used when it filled the
            // menu.
            int Index = this.languageToolStripMenuItem.DropDownItems.IndexOf(e.ClickedItem);
            Global.LanguageIndex = Index + 1;
            this.RefreshInterface();
        }

        private void commentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.commentsTool1.Visible = !this.commentsTool1.Visible;
            // This bottom-strip button also puts focus in the panel; the Tools menu item below
            // only toggles visibility.
            this.commentsTool1.Focus();
        }

        private void commentsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.commentsTool1.Visible = !this.commentsTool1.Visible;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The designer leaves the comments panel visible, so it is hidden here until the first
            // waveform shows it.
            this.commentsTool1.Visible = false;
            if (Properties.Settings.Default.FAQ)
            {
                // The FAQ path is the application directory plus the current language's document
                // name; true marks the automatic start, while the Help menu passes false.
                this.faqDialog.ShowDialog(Settings.Global.AppDir + Settings.Global.Languages[Settings.Global.LanguageIndex].FAQDocument, true, this);
            }
        }
                                                          
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clearing first keeps properties from an earlier opening from piling up in the list.
            this.propertiesDialog.ClearList();
            // Only the first WaveForm found is described, because the break at the end of the
            // block leaves the loop.
            foreach (Control c in this.waveFormGroup.Controls)
            {
                if (c.GetType() == typeof(WaveForm))
                {
                    AudioEnvironment audioEnvironment = ((WaveForm)c).audioEnvironment;
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_FileName + ":", Path.GetFileName(audioEnvironment.Offtime.AudioSource.Info.FileName)); 
                    // Size is in whole kilobytes by integer division, e.g. 5000 bytes gives 4.
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_FileSize + ":", (new FileInfo(audioEnvironment.Offtime.AudioSource.Info.FileName).Length / 1024).ToString() + " " + Settings.Global.Languages[Settings.Global.LanguageIndex].PD_KB);

                    TimeSpan t = TimeSpan.FromSeconds(audioEnvironment.Offtime.AudioSource.Info.Duration);
                    // Formatted as H:mm:ss,fff, e.g. 3725.5 seconds gives 1:02:05,500.
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_AudioLength + ":", t.Hours.ToString() + ":" + string.Format("{0:00}", t.Minutes) + ":" + string.Format("{0:00}", t.Seconds) + "," + string.Format("{0:000}", t.Milliseconds));

                    DateTime d = ((WaveForm)c).startDate;
                    string StartDateTimeStr = Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Unknown, EndDateTimeStr = Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Unknown;
                    string DateFormat = ((WaveForm)c).dateFormat;
                    // Start and end are filled only when the waveform's date format is exactly
                    // this pattern; otherwise both stay PD_Unknown. The end is the start plus the
                    // audio length, e.g. 10:00:00 plus 1:02:05 gives 11:02:05.
                    if (DateFormat == "dd.MM.yyyy HH:mm:ss")
                    {
                        StartDateTimeStr = d.ToString(DateFormat);
                        EndDateTimeStr = (d + t).ToString(DateFormat);
                    }
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Start + ":", StartDateTimeStr);
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Finish + ":", EndDateTimeStr);

                    // Bit rate is sample rate times channels times bit depth divided by 1024 in
                    // integer math, e.g. 44100 × 2 × 16 = 1411200, which gives 1378.
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_BitRate + ":", (audioEnvironment.Offtime.AudioSource.Info.SampleRate * audioEnvironment.Offtime.AudioSource.Info.Channels * audioEnvironment.Offtime.AudioSource.Info.BitDepth / 1024) + " " + Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Kbps);
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_SampleRate + ":", audioEnvironment.Offtime.AudioSource.Info.SampleRate + " " + Settings.Global.Languages[Settings.Global.LanguageIndex].PT_Hz);
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_SampleSize + ":", audioEnvironment.Offtime.AudioSource.Info.BitDepth.ToString() + " " + Settings.Global.Languages[Settings.Global.LanguageIndex].PD_bit);
                    string channels = Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Unknown;
                    // A count of 1 or 2 becomes the localized mono or stereo text; any other count
                    // is shown as its number, e.g. 6.
                    switch (audioEnvironment.Offtime.AudioSource.Info.Channels)
                    {
                        case 1:
                            channels = Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Mono;
                            break;
                        case 2:
                            channels = Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Stereo;
                            break;
                        default:
                            channels = audioEnvironment.Offtime.AudioSource.Info.Channels.ToString();
                            break;
                    }
                    this.propertiesDialog.AddProperty(Settings.Global.Languages[Settings.Global.LanguageIndex].PD_Channels + ":", channels);
                    break;
                }
            }

            // Shown modally; the Properties menu item is enabled only while a waveform exists.
            this.propertiesDialog.ShowDialog(this);
        }

        private void fAQToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing false marks a manual opening from the Help menu, unlike the automatic start
            // in MainForm_Load.
            this.faqDialog.ShowDialog(Settings.Global.AppDir + Settings.Global.Languages[Settings.Global.LanguageIndex].FAQDocument, false, this);
        }

        private void officialSiteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start hands the address to the system's default handler; any exception,
                // whatever its cause, shows the same localized warning.
                Process.Start("http://www.audiovendor.example");
            }
            catch
            {
                MessageBox.Show(
                       Global.Languages[Global.LanguageIndex].UnableToConnectToTheInternet,
                       Global.Languages[Global.LanguageIndex].Warning,
                       MessageBoxButtons.OK, 
                       MessageBoxIcon.Exclamation);
            }
        }

        private void feedbackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Follows the same pattern as the official site link: any failure to start the
                // handler shows the localized warning.
                Process.Start("http://future.audiovendor.example/2010/11/soundeditor-–-opisanie-i-naznachenie/");
            }
            catch
            {
                MessageBox.Show(
                       Global.Languages[Global.LanguageIndex].UnableToConnectToTheInternet,
                       Global.Languages[Global.LanguageIndex].Warning,
                       MessageBoxButtons.OK, 
                       MessageBoxIcon.Exclamation);
            }
        }

        #endregion
    }
}
