/*
 * Main window that turns user input into model calls and mirrors model state back into its
 * controls. SetListener must run first: it stores the model, restores the window placement from
 * the model's settings and wires the handlers, all of which call into that model. From then on the
 * model drives the window through the listener callbacks. OnInitStart locks the UI,
 * OnChangeCulture relabels every text, and OnInitEnd builds the language menu and unlocks the
 * window. The begin/end pairs for analysis, peak building and saving switch which controls can be
 * used. Closing goes through the model, whose Disposed flag decides whether a close request is
 * allowed to finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using Minolio.SoundProcessor.Common;
using Minolio.SoundProcessor.Model;
using Minolio.SoundProcessor.Properties;
using Minolio.SoundProcessor.View.Components;

namespace Minolio.SoundProcessor.View {
  internal class View :
  MainForm,
  IModelListener,
  ISynchronizeInvoke {
    #region private constants

    private static readonly ILog log = LogManager.GetLogger("View");

    #endregion

    #region private members

    /// <summary>
    /// The dialogs are created once with the window and reused each time they are shown; their
    /// texts come from OnChangeCulture.
    /// </summary>
    private InitDialog initDialog = new InitDialog();
    private PropertyDialog propertyDialog = new PropertyDialog();
    private AboutDialog aboutDialog = new AboutDialog();
    /// <summary>
    /// Set by SetListener; every handler and callback below dereferences it.
    /// </summary>
    private Model.Model model = null;

    #endregion

    #region constructors
    /// <summary>
    ///   Creates a new instance of the View.
    /// </summary>
    public View() {
    }
    #endregion

    #region private methods

    /// <summary>
    /// Attaches every UI event handler. It is called once from SetListener; a second call would
    /// attach each handler twice.
    /// </summary>
    private void initModelHandlers() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        // Space goes through the pause button's click so that the same pause handler runs; the
        // arrow keys call ShiftPosition with -5 or +5.
        KeyDown += delegate(
          object sender,
          KeyEventArgs e) {
          switch(e.KeyCode) {
            case Keys.Space:
              pauseButton.PerformClick();
              break;
            case Keys.Left:
              model.ShiftPosition(-5);
              break;
            case Keys.Right:
              model.ShiftPosition(5);
              break;
          }
        };

        // Only the first dropped path is loaded; any other files in the same drop are ignored.
        DragFilesIntoWindow += delegate(
          string[] filePath) {
          model.LoadFile(filePath[0], 0, 0, null);
        };

        saveFileDialog.FileOk += delegate(
          object sender,
          System.ComponentModel.CancelEventArgs e) {
        };

        #region mainMenu

        mainMenu.OpenFileItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          if(openFileDialog.ShowDialog(this) == DialogResult.OK)
            model.LoadFile(openFileDialog.FileName, 0, 0, null);
        };

        mainMenu.SaveFileItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          if(saveFileDialog.ShowDialog(this) == DialogResult.OK)
            model.SaveFile(saveFileDialog.FileName);
        };

        // The model is asked to refresh the properties before the modal dialog opens; the rows
        // arrive through OnUpdateFileProperties.
        mainMenu.FilePropertiesItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          model.UpdateFileProperties();
          propertyDialog.ShowDialog(this);
        };

        mainMenu.OfficialSiteItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          // A failure to start the external process is only logged, so the menu click cannot bring
          // the window down.
          try {
            Process.Start("http://www.vendor.example");
          }
          catch(Exception ex) {
            log.Error(ex);
          }
        };

        mainMenu.AboutItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          aboutDialog.ShowDialog(this);
        };

        #endregion

        // Asks before overwriting an existing file. Any answer other than OK sets Cancel, which
        // keeps the save dialog open, so ShowDialog does not return OK and SaveFile is not called.
        saveFileDialog.FileOk += delegate(
          object sender,
          System.ComponentModel.CancelEventArgs e) {
          Invoke(new MethodInvoker(() => {
            if(File.Exists(saveFileDialog.FileName)) {
              if(
                MessageBox.Show(
                string.Format(model.Resources.Strings[model.Culture].M_FileAlreadyExists, saveFileDialog.FileName),
                model.Resources.Strings[model.Culture].V_Warning,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation) != DialogResult.OK) {
                e.Cancel = true;
              }
            }
          }));
        };

        // While the model is alive, the close is cancelled, the settings are saved and the model
        // is disposed. Once model.Disposed is true, a later Close, such as the one in OnDeinitEnd,
        // is let through.
        FormClosing += delegate(
          object sender,
          FormClosingEventArgs e) {
          if(!model.Disposed) {
            e.Cancel = true;
            saveSettings();
            model.Dispose();
          }
        };

        #region button controls

        toMonoButton.Click += toMonoButton_Click;

        // The enable buttons, disable buttons and strength bars share the Tag-based state kept by
        // the named methods below.
        nrButton.Click += nrButton_Click;
        nrDisableButton.Click += nrDisableButton_Click;
        nrTrackBar.ValueChangedByMouse += nrTrackBar_ValueChangedByMouse;

        agcButton.Click += agcButton_Click;
        agcDisableButton.Click += agcDisableButton_Click;
        agcTrackBar.ValueChangedByMouse += agcTrackBar_ValueChangedByMouse;

        playButton.Click += delegate(
          object sender,
          System.EventArgs e) {
          model.Play();
        };

        pauseButton.Click += delegate(
          object sender,
          System.EventArgs e) {
          model.Pause();
        };

        stopButton.Click += delegate(
          object sender,
          System.EventArgs e) {
          model.Stop();
        };

        // The track bar values are divided by 100 before they reach the model, so 75 becomes 0.75.
        volumeTrackBar.ValueChangingByMouse += delegate(
          object sender,
          System.EventArgs e) {
          model.SetVolume(volumeTrackBar.Value / 100F);
        };

        autoPauseTrackBar.ValueChangingByMouse += delegate(
          object sender,
          System.EventArgs e) {
          model.SetAutoPauseDuration(autoPauseTrackBar.Value / 100F);
        };

        // The seek target is the cursor position read from the axis canvas.
        Seeking += delegate(
          object sender,
          System.EventArgs e) {
          model.Seeking(axisCanvas.CursorPosition);
        };
        #endregion

        // If the model rejects the selected range, the selection is cleared at once; if it accepts
        // it, the selection menu opens at the mouse position.
        FragmentSelection += delegate(
          object sender,
          System.EventArgs e) {
          if(model.IsSelectable(waveCanvas.SelectionStart, waveCanvas.SelectionStop, false))
            selectionMenu.Show(Control.MousePosition.X, Control.MousePosition.Y);
          else
            waveCanvas.ResetSelection();
        };

        openInNewWindowItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          // The range is handed to the model first, then the canvas returns to having no
          // selection.
          model.LoadSelection(waveCanvas.SelectionStart, waveCanvas.SelectionStop);
          waveCanvas.ResetSelection();
        };

        #region statusstrip

        mainMenu.ExitItem.Click += delegate(
          object sender,
          System.EventArgs e) {
          Close();
        };

        #endregion
        log.Debug("End");
      }
    }

    /// <summary>
    /// A non-null Tag marks noise removal as on. Clicking while it is already on does nothing; only
    /// nrDisableButton clears the mark. The strength is the bar position scaled to 0..1: with
    /// Minimum 0, Maximum 20 and Value 5 it is 0.25.
    /// </summary>
    private void nrButton_Click(
      object sender,
      EventArgs e) {
      if(nrButton.Tag == null) {
        nrButton.Tag = 1;
        nrButton.Image = Resources.icon_ok_sign_16;
        model.NoiseRemoval(true, (float)(nrTrackBar.Value - nrTrackBar.Minimum) / (nrTrackBar.Maximum - nrTrackBar.Minimum));
      }
    }

    /// <summary>
    /// Clears the on mark and icon, and sends the current strength with the flag off.
    /// </summary>
    private void nrDisableButton_Click(
      object sender,
      EventArgs e) {
      nrButton.Tag = null;
      nrButton.Image = Resources.circle_16;
      model.NoiseRemoval(false, (float)(nrTrackBar.Value - nrTrackBar.Minimum) / (nrTrackBar.Maximum - nrTrackBar.Minimum));
    }

    /// <summary>
    /// Sends on only when the button is marked and the bar value is not 0. A value of 0 acts as off
    /// without clearing the mark, so moving the bar away from 0 turns removal back on.
    /// </summary>
    private void nrTrackBar_ValueChangedByMouse(
      object sender,
      EventArgs e) {
      var isNonZero = nrTrackBar.Value != 0;
      var isEnabled = nrButton.Tag != null;
      model.NoiseRemoval(isEnabled && isNonZero, (float)(nrTrackBar.Value - nrTrackBar.Minimum) / (nrTrackBar.Maximum - nrTrackBar.Minimum));
    }

    /// <summary>
    /// Same Tag scheme as noise removal; the bar value is negated before it is sent, so 6 becomes
    /// -6.
    /// </summary>
    private void agcButton_Click(
      object sender,
      EventArgs e) {
      if(agcButton.Tag == null) {
        agcButton.Tag = 1;
        agcButton.Image = Resources.icon_ok_sign_16;
        model.AutoGain(true, -agcTrackBar.Value);
      }
    }

    /// <summary>
    /// Turning it off sends a level of 0 instead of the bar value.
    /// </summary>
    private void agcDisableButton_Click(
      object sender,
      EventArgs e) {
      agcButton.Tag = null;
      agcButton.Image = Resources.circle_16;
      model.AutoGain(false, 0);
    }

    /// <summary>
    /// Mirrors the noise-removal bar: on only when marked and the value is not 0, with the value
    /// negated.
    /// </summary>
    private void agcTrackBar_ValueChangedByMouse(
      object sender,
      EventArgs e) {
      var isNonZero = agcTrackBar.Value != 0;
      var isEnabled = agcButton.Tag != null;
      model.AutoGain(isEnabled && isNonZero, -agcTrackBar.Value);
    }

    /// <summary>
    /// Copies the culture and window placement into the model settings. A negative location, which
    /// a minimized window reports, is replaced by RestoreBounds so that the normal position and
    /// size are kept.
    /// </summary>
    private void saveSettings() {
      model.Settings.CultureName = model.Culture.Name;
      model.Settings.MainFormState = WindowState;
      if(((Location.X < 0) || (Location.Y < 0))) {
        model.Settings.MainFormX = RestoreBounds.Location.X;
        model.Settings.MainFormY = RestoreBounds.Location.Y;
        model.Settings.MainFormWidth = RestoreBounds.Size.Width;
        model.Settings.MainFormHeight = RestoreBounds.Size.Height;
      }
      else {
        model.Settings.MainFormX = Location.X;
        model.Settings.MainFormY = Location.Y;
        model.Settings.MainFormWidth = Size.Width;
        model.Settings.MainFormHeight = Size.Height;
      }
    }

    /// <summary>
    /// Flips the Tag and icon of whichever item raised the event, but reports the new state to the
    /// model only when that item is toMonoButton.
    /// </summary>
    private void toMonoButton_Click(
      object sender,
      EventArgs e) {
      var button = (ToolStripItem)sender;
      if(button.Tag == null) {
        button.Tag = 1;
        button.Image = Resources.icon_ok_sign_16;
      }
      else {
        button.Tag = null;
        button.Image = Resources.circle_16;
      }
      var isChecked = button.Tag != null;
      if(button == toMonoButton)
        model.ToMonoSideTones(isChecked);
    }

    private void wavePanel_OpenSelectionInNewForm(
      object sender,
      System.EventArgs e) {
    }

    #endregion

    #region IModelListener

    /// <summary>
    /// Stores the model and applies the saved placement. A saved Minimized state is ignored and the
    /// current state is kept; position and size are set only when the window is not maximized.
    /// </summary>
    public void SetListener(Model.Model model) {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        this.model = model;

        var state = this.model.Settings.MainFormState;
        if(state != FormWindowState.Minimized) WindowState = state;
        if(WindowState != FormWindowState.Maximized) {
          Location = new Point(this.model.Settings.MainFormX, this.model.Settings.MainFormY);
          Size = new Size(this.model.Settings.MainFormWidth, this.model.Settings.MainFormHeight);
        }

        // Handlers are wired only after the model is stored, because each of them calls into it.
        initModelHandlers();

        log.Debug("End");
      }
    }

    /// <summary>
    /// Reapplies every localized text from the model's current culture; the culture argument itself
    /// is not read.
    /// </summary>
    public void OnChangeCulture(CultureInfo culture) {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        initDialog.CompanyName = model.Resources.Strings[model.Culture].V_Minolio;
        initDialog.ProductName = model.Resources.Strings[model.Culture].V_SoundProcessor;
        initDialog.ProductVersion = model.Resources.Strings[model.Culture].V_Version + " " +System.Windows.Forms.Application.ProductVersion;
        initDialog.CopyrightString = model.Resources.Strings[model.Culture].M_Copyright;

        propertyDialog.Text = model.Resources.Strings[model.Culture].V_FileProperties;
        propertyDialog.Table.Columns[0].Text = model.Resources.Strings[model.Culture].V_Property;
        propertyDialog.Table.Columns[1].Text = model.Resources.Strings[model.Culture].V_Value;
        propertyDialog.CloseButton.Text = model.Resources.Strings[model.Culture].V_Close;

        openFileDialog.Title = model.Resources.Strings[model.Culture].V_OpenFile;
        // The first filter entry gathers all supported extensions under a localized caption, and
        // the later entries list each format on its own.
        openFileDialog.Filter =
          String.Format(
          "{0}|*.mp3;*.mp2;*.mp1;*.ogg;*.aif;*.aiff;*.wav;*.flac|MPEG Audio (*.mp3;*.mp2;*.mp1)|*.mp3;*.mp2;*.mp1|OggVorbis (*.ogg)|*.ogg|Audio Interchange File Format (*.aif;*.aiff)|*.aif;*.aiff|Wave (Microsoft) (*.wav)|*.wav|Free Lossless Audio Codec (*.flac)|*.flac",
          model.Resources.Strings[model.Culture].V_AllSupportedFiles);
        saveFileDialog.Title = model.Resources.Strings[model.Culture].V_SaveFile;
        saveFileDialog.Filter = "Wave Format (*.wav)|*.wav|Free Lossless Audio Codec (*.flac)|*.flac";

        #region mainMenu

        mainMenu.FileMenu.Text = model.Resources.Strings[model.Culture].V_File;
        mainMenu.OpenFileItem.Text = model.Resources.Strings[model.Culture].V_Open;
        mainMenu.SaveFileItem.Text = model.Resources.Strings[model.Culture].V_Save;
        mainMenu.FilePropertiesItem.Text = model.Resources.Strings[model.Culture].V_FileProperties;
        mainMenu.ExitItem.Text = model.Resources.Strings[model.Culture].V_Exit;
        mainMenu.LanguageMenu.Text = model.Resources.Strings[model.Culture].V_Language;
        mainMenu.ToolsMenu.Text = model.Resources.Strings[model.Culture].V_Tools;
        mainMenu.ProcessingItem.Text = model.Resources.Strings[model.Culture].V_Processing;
        mainMenu.HelpMenu.Text = model.Resources.Strings[model.Culture].V_Help;
        mainMenu.LinksItem.Text = model.Resources.Strings[model.Culture].V_Links;
        mainMenu.OfficialSiteItem.Text = model.Resources.Strings[model.Culture].V_OfficialSite;
        mainMenu.AboutItem.Text = model.Resources.Strings[model.Culture].V_AboutMinolioSoundProcessor;

        #endregion

        // The link text is rebuilt from empty, so the single link spans the whole localized
        // caption and carries the log file path as its link data.
        aboutDialog.Links.Links.Clear();
        aboutDialog.Links.Text = "";
        var linkStart = aboutDialog.Links.Text.Length;
        aboutDialog.Links.Text += model.Resources.Strings[model.Culture].V_OpenLogFile;
        aboutDialog.Links.Links.Add(linkStart, aboutDialog.Links.Text.Length - linkStart, model.Settings.LogFilePath);
        linkStart = aboutDialog.Links.Text.Length;
        aboutDialog.Text = model.Resources.Strings[model.Culture].V_AboutMinolioSoundProcessor;
        aboutDialog.CloseButton.Text = model.Resources.Strings[model.Culture].V_Close;
        aboutDialog.TextContainer.Text = string.Format(
          "{0} {1} - {2}\n\n{3}",
          System.Windows.Forms.Application.ProductName,
          System.Windows.Forms.Application.ProductVersion,
          model.Resources.Strings[model.Culture].M_Copyright,
          model.Resources.Strings[model.Culture].M_AboutMinolioSoundProcessor);

        #region playbackControl

        playButton.Text = model.Resources.Strings[model.Culture].V_Play;
        pauseButton.Text = model.Resources.Strings[model.Culture].V_Pause;
        stopButton.Text = model.Resources.Strings[model.Culture].V_Stop;
        volumeLabel.Text = model.Resources.Strings[model.Culture].V_Volume + ":";
        autoPauseLabel.Text = model.Resources.Strings[model.Culture].V_Autopause + ":";
        stopWatchLabel.Text = "00:00:00";

        #endregion

        #region selectionMenu

        openInNewWindowItem.Text = model.Resources.Strings[model.Culture].V_OpenInNewWindow;

        #endregion

        #region processingControl

        toMonoButton.Text = model.Resources.Strings[model.Culture].V_MixAllChannels;

        nrButton.Text = model.Resources.Strings[model.Culture].V_RemoveNoise;
        agcButton.Text = model.Resources.Strings[model.Culture].V_Autogain;

        nrDisableButton.Text = model.Resources.Strings[model.Culture].V_Disable;
        agcDisableButton.Text = model.Resources.Strings[model.Culture].V_Disable;

        #endregion


        log.Debug("End");
      }
    }

    /// <summary>
    /// Locks the whole window and also each file-dependent control. OnInitEnd unlocks only the
    /// window, so those controls stay off until the load, analysis and peak callbacks turn them on.
    /// </summary>
    public void OnInitStart() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        Text = System.Windows.Forms.Application.CompanyName + " " + System.Windows.Forms.Application.ProductName;

        Enabled = false;

        playbackControl.Enabled = axisCanvas.Enabled = false;
        processingControl.Enabled = false;
        mainMenu.SaveFileItem.Enabled = false;
        waveCanvas.Enabled = false;
        mainMenu.FilePropertiesItem.Enabled = false;

        log.Debug("End");
      }
    }

    public void ShowInitDialog() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        // Shown modeless with this window as its owner, then this window is activated.
        initDialog.Show(this);
        Activate();

        log.Debug("End");
      }
    }

    public void HideInitDialog() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        initDialog.Hide();

        log.Debug("End");
      }
    }

    public void OnGetBanner(Image banner) {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        initDialog.BannerImage = banner;

        log.Debug("End");
      }
    }

    /// <summary>
    /// Adds one language item per culture, titled with that language's native name in title case;
    /// each item's Name holds the key used to look the culture up on click. A click sets the model
    /// culture, unchecks and re-enables the previously checked item, then checks and disables
    /// itself so the active language cannot be picked again. After the menu is built, the window is
    /// unlocked and the model's TryLoadArguments runs.
    /// </summary>
    public void OnInitEnd() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        foreach(var currCulture in model.Resources.Cultures.Values) {
          var item = new ToolStripMenuItem(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(new CultureInfo(currCulture.TwoLetterISOLanguageName).NativeName));
          item.Name = currCulture.Name;
          item.Click += delegate(
            object sender,
            System.EventArgs e) {
            model.Culture = model.Resources.Cultures[((ToolStripMenuItem)sender).Name];

            foreach(ToolStripMenuItem curr in mainMenu.LanguageMenu.DropDownItems) {
              if(curr.Checked) {
                curr.Checked = false;
                curr.Enabled = true;
              }
            }

            ((ToolStripMenuItem)sender).Checked = true;
            ((ToolStripMenuItem)sender).Enabled = false;
          };
          mainMenu.LanguageMenu.DropDownItems.Add(item);
          // The item for the current culture is clicked in code, so it starts checked and
          // reassigns model.Culture like a user choice would.
          if(model.Culture.Name == item.Name)
            item.PerformClick();
        }
        Enabled = true;

        model.TryLoadArguments();

        log.Debug("End");
      }
    }

    /// <summary>
    /// The list holds name and value in alternating order, so its count is expected to be even: [a,
    /// 1, b, 2] gives two rows.
    /// </summary>
    public void OnUpdateFileProperties(List<string> fileProperties) {
      propertyDialog.ClearList();

      for(var i = 0; i < fileProperties.Count; i = i + 2)
        propertyDialog.AddProperty(fileProperties[i], fileProperties[i + 1]);
    }

    public void OnLoadAudioFile(string title, float axisStart, float axisStop, int volume, bool mono) {
      using(NDC.Push(Utils.GetMethodInfo(title, axisStart, axisStop, volume, mono))) {
        log.Debug("Begin");

        // The caption becomes "title - previous caption".
        Text = string.Format("{0} - {1}", title, Text);

        axisCanvas.DrawAxis(axisStart, axisStop);
        volumeTrackBar.Value = volume;
        playbackControl.Enabled = axisCanvas.Enabled = true;
        // Mixing the channels is offered only for files that are not already mono.
        toMonoButton.Enabled = !mono;

        log.Debug("End");
      }
    }

    /// <summary>
    /// File properties become available as soon as analysis starts, while processing and the wave
    /// canvas stay locked until OnAnalysisEnd and OnBuildingPeaksEnd.
    /// </summary>
    public void OnAnalysisBegin() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        mainMenu.FilePropertiesItem.Enabled = true;
        processingControl.Enabled = false;
        waveCanvas.Enabled = false;

        log.Debug("End");
      }
    }

    public void OnAnalysisEnd() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        processingControl.Enabled = true;

        log.Debug("End");
      }
    }

    /// <summary>
    /// Saving and selection stay off while the peaks are being rebuilt.
    /// </summary>
    public void OnBuildingPeaksBegin() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        mainMenu.SaveFileItem.Enabled = false;
        waveCanvas.Enabled = false;

        log.Debug("End");
      }
    }

    public void OnBuildingPeaksEnd() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        mainMenu.SaveFileItem.Enabled = true;
        waveCanvas.Enabled = true;

        log.Debug("End");
      }
    }

    /// <summary>
    /// Processing and saving are disabled while a save runs, and OnSavingEnd re-enables both.
    /// </summary>
    public void OnSavingBegin() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        processingControl.Enabled = false;
        mainMenu.SaveFileItem.Enabled = false;

        log.Debug("End");
      }
    }

    public void OnSavingEnd() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        processingControl.Enabled = true;
        mainMenu.SaveFileItem.Enabled = true;


        log.Debug("End");
      }
    }

    public void OnDeinitStart() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");


        log.Debug("End");
      }
    }

    /// <summary>
    /// This Close completes only if the model already reports itself disposed; otherwise
    /// FormClosing starts the save-and-dispose path again.
    /// </summary>
    public void OnDeinitEnd() {
      using(NDC.Push(Utils.GetMethodInfo())) {
        log.Debug("Begin");

        Close();

        log.Debug("End");
      }
    }

    /// <summary>
    /// The status text goes to both the init dialog and the status bar.
    /// </summary>
    public void OnUpdateStatusMessage(string message) {
      initDialog.StatusMessage = message;
      statusLabel.Text = message;
    }

    public void OnUpdatePeaks(List<float[]> peaks) {
      waveCanvas.DrawPeaks(peaks);
    }

    /// <summary>
    /// The button check states encode playback. While playing, play is checked. When not playing,
    /// progress 0 checks stop and any other progress checks pause. Each Checked property is written
    /// only when it differs from the target value.
    /// </summary>
    public void OnUpdatePlaybackData(string absoluteTimePosition, string relativeTimePosition, float progress, float leftLevel, float rightLevel, float autoPauseProgress, bool autoPaused, bool activePlaying) {
      timePositionLabel.Text = absoluteTimePosition;
      stopWatchLabel.Text = relativeTimePosition;
      axisCanvas.DrawCursor(progress);
      volumeTrackBar.DrawLevels(leftLevel, rightLevel);
      autoPauseTrackBar.DrawStatus(autoPauseProgress, autoPaused);
      if(activePlaying) {
        if(!playButton.Checked)
          playButton.Checked = true;
        if(pauseButton.Checked)
          pauseButton.Checked = false;
        if(stopButton.Checked)
          stopButton.Checked = false;
      }
      else {
        if(playButton.Checked)
          playButton.Checked = false;
        if(progress == 0) {
          if(pauseButton.Checked)
            pauseButton.Checked = false;
          if(!stopButton.Checked)
            stopButton.Checked = true;
        }
        else {
          if(!pauseButton.Checked)
            pauseButton.Checked = true;
          if(stopButton.Checked)
            stopButton.Checked = false;
        }
      }
    }

    public void OnWarning(string warningMessage) {
      MessageBox.Show(warningMessage, model.Resources.Strings[model.Culture].V_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// The error is shown modally, then the window is closed, which with a live model goes through
    /// the save-and-dispose path in FormClosing.
    /// </summary>
    public void OnError(string errorMessage) {
      MessageBox.Show(errorMessage, model.Resources.Strings[model.Culture].V_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
      Close();
    }

    /// <summary>
    /// The url is opened only when the user answers Yes.
    /// </summary>
    public void OnNewVersionAvailable(string url) {
      if(MessageBox.Show(
        model.Resources.Strings[model.Culture].M_NewVersionAvailable,
        model.Resources.Strings[model.Culture].V_Warning,
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Information) == DialogResult.Yes)
        Process.Start(url);
    }

    #endregion
  }
}
