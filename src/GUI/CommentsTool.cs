/*
 * Keeps a list of time-range comments on audio, each row tagged with a private mark holding a file
 * name and a sample start and count, with rows sorted by start. AddComment and Open fill it from a
 * selection or a .cmnt file, and Save writes the rows overlapping a window out relative to that
 * window. Selecting a row sends its range to the main window's waveform selection. A timer sorts
 * registered environments into playing and idle lists and shows an icon on rows whose range holds
 * the position of a playing environment with the same file.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.GUI;
using Minolio.SoundProcessor.GUI.Primitives;
using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI
{
    internal class CommentsTool : Templates.CommentsToolTemplate
    {
        /// <summary>
        /// Environments that were playing at the last tick; only these update row marks.
        /// </summary>
        private List<AudioEnvironment> activeAudioPacks;
        /// <summary>
        /// Registered environments not playing at the last tick; Activate puts new ones here and
        /// the timer moves them over when playback starts.
        /// </summary>
        private List<AudioEnvironment> passiveAudioPacks;
        /// <summary>
        /// Runs updater_Tick at the WinForms default interval, as none is set.
        /// </summary>
        private Timer updater;

        public Int32 CommentCount
        {
            get
            {
                return listView.Items.Count;
            }
        }

        public CommentsTool()
        {
            activeAudioPacks = new List<AudioEnvironment>();
            passiveAudioPacks = new List<AudioEnvironment>();

            editButton.Click += new EventHandler(editButton_Click);
            deleteButton.Click += new EventHandler(deleteButton_Click);
            listView.KeyDown += new KeyEventHandler(listView_KeyDown);

            // Fires for deselection too, so only a newly selected row pushes its sample range to
            // the waveform view.
            listView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(delegate(Object sender, ListViewItemSelectionChangedEventArgs e)
            {
                if (e.IsSelected)
                    Global.MainWindow.waveFormGroup.InitSelection(((mark)e.Item.Tag).sourceIndex, ((mark)e.Item.Tag).sourceCount);
            });

            // Re-sends the focused row's range on focus, since focusing the list without changing
            // the selection raises no selection event.
            listView.GotFocus += new EventHandler(delegate(Object sender, EventArgs e)
            {
                if (listView.FocusedItem == null) return;

                Global.MainWindow.waveFormGroup.InitSelection(((mark)listView.FocusedItem.Tag).sourceIndex, ((mark)listView.FocusedItem.Tag).sourceCount);
            });

            updater = new Timer();
            updater.Tick += new EventHandler(updater_Tick);
            updater.Start();
        }

        public void RefreshInterface()
        {
            label.Text = Global.Languages[Global.LanguageIndex].CT_Comments;
            editButton.Text = Global.Languages[Global.LanguageIndex].CT_EditComment;
            deleteButton.Text = Global.Languages[Global.LanguageIndex].CT_DeleteComment;
            listView.Columns[0].Text = Global.Languages[Global.LanguageIndex].CT_Comment;
            listView.Columns[1].Text = Global.Languages[Global.LanguageIndex].CT_TimePeriod;
        }

        public void ClearComments()
        {
            listView.Items.Clear();
        }

        /// <summary>
        /// sourceIndex and sourceCount count interleaved samples, so the start in seconds is
        /// sourceIndex / channels / sampleRate; for example 88200 in 44100 Hz stereo is 1 s, shown
        /// as "1,000".
        /// </summary>
        public void AddComment(AudioEnvironment audioEnvironment, String comment, Int32 sourceIndex, Int32 sourceCount, Boolean withEditing)
        {
            Visible = true;

            ListViewItem item = new ListViewItem(comment);
            TimeSpan ts = TimeSpan.FromSeconds((Double)sourceIndex / audioEnvironment.Offtime.AudioSource.Info.Channels / audioEnvironment.Offtime.AudioSource.Info.SampleRate);
            TimeSpan te = TimeSpan.FromSeconds((Double)(sourceIndex + sourceCount) / audioEnvironment.Offtime.AudioSource.Info.Channels / audioEnvironment.Offtime.AudioSource.Info.SampleRate);
            
            // Whole seconds are rebuilt from hours, minutes and seconds so times over a minute
            // show as one number, e.g. 75.5 s gives "75,500"; the TimeSpan's days part is not
            // added.
            item.SubItems.Add((ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds).ToString() + "," + string.Format("{0:000}", ts.Milliseconds) + " - " + (te.Hours * 3600 + te.Minutes * 60 + te.Seconds).ToString() + "," + string.Format("{0:000}", te.Milliseconds));

            mark m = new mark();
            m.FileName = audioEnvironment.Offtime.AudioSource.Info.FileName;
            m.sourceIndex = sourceIndex;
            m.sourceCount = sourceCount;

            item.Tag = m;
            addItem(item);

            // withEditing opens the label editor on the inserted row so the text can be typed in
            // place.
            if (withEditing) item.BeginEdit();
        }

        /// <summary>
        /// Keeps rows ordered by sourceIndex: the item goes before the first row with a larger
        /// start, so equal starts land after existing ones; inserting 500 into 100, 500, 900 puts
        /// it at index 2.
        /// </summary>
        private void addItem(ListViewItem item)
        {
            Boolean added = false;

            for (Int32 i = 0; i < listView.Items.Count; i++)
                if (((mark)item.Tag).sourceIndex < ((mark)listView.Items[i].Tag).sourceIndex)
                {
                    listView.Items.Insert(i, item);
                    added = true;
                    break;
                }

            if (!added) listView.Items.Add(item);
        }

        /// <summary>
        /// New environments start as idle; the timer promotes them on the first tick where they are
        /// playing.
        /// </summary>
        public void Activate(AudioEnvironment audioEnvironment)
        { 
            passiveAudioPacks.Add(audioEnvironment); 
        }
        /// <summary>
        /// Removes the environment from whichever list holds it; nothing happens if it was never
        /// activated.
        /// </summary>
        public void Deactivate(AudioEnvironment audioEnvironment)
        { 
            Boolean isRemoved = activeAudioPacks.Remove(audioEnvironment);

            if (!isRemoved)
                passiveAudioPacks.Remove(audioEnvironment);
        }

        private void updater_Tick(Object sender, EventArgs e)
        {
            // Marks are computed before the lists are rebalanced, so an environment that just
            // stopped is still active here and clears its rows before moving to the idle list. A
            // row is marked when the position lies between its start and start plus count, both
            // ends included; rows of files with no active environment keep their last mark.
            foreach (AudioEnvironment p in activeAudioPacks)
                foreach (ListViewItem l in listView.Items)
                {
                    mark itemMark = (mark)l.Tag;
                    if (p.Runtime.AudioSource.Info.FileName != itemMark.FileName)
                        continue;

                    if (p.Runtime.AudioPlayer.ActivePlaying
                        && p.Runtime.AudioSource.Info.FileName == itemMark.FileName
                        && p.Runtime.AudioSource.Position >= itemMark.sourceIndex
                        && p.Runtime.AudioSource.Position <= (itemMark.sourceIndex + itemMark.sourceCount))
                        itemMark.Marked = true;
                    else
                        itemMark.Marked = false;
                }

            mark mark;
            Int32 index;

            if (passiveAudioPacks.Count != 0)
            {
                // Both lists are walked backwards so RemoveAt does not shift the items still to be
                // visited.
                for (Int32 c = passiveAudioPacks.Count - 1; c >= 0; c--)
                {
                    if (passiveAudioPacks[c].Runtime.AudioPlayer.ActivePlaying)
                    {
                        activeAudioPacks.Add(passiveAudioPacks[c]);
                        passiveAudioPacks.RemoveAt(c);
                    }
                }
            }

            if (activeAudioPacks.Count != 0)
            {
                for (Int32 c = activeAudioPacks.Count - 1; c >= 0; c--)
                {
                    if (!activeAudioPacks[c].Runtime.AudioPlayer.ActivePlaying)
                    {
                        passiveAudioPacks.Add(activeAudioPacks[c]);
                        activeAudioPacks.RemoveAt(c);
                    }
                }
            }

            // Image 0 is the playing marker and -1 means no image; a row is redrawn only when its
            // mark and icon disagree, so unchanged rows are not redrawn each tick.
            foreach (ListViewItem l in listView.Items)
            {
                mark = (mark)l.Tag;

                if (mark.Marked && l.ImageIndex == -1)
                {
                    l.ImageIndex = 0;
                    index = listView.Items.IndexOf(l);
                    listView.RedrawItems(index, index, true);
                }

                if (!mark.Marked && l.ImageIndex == 0)
                {
                    l.ImageIndex = -1;
                    index = listView.Items.IndexOf(l);
                    listView.RedrawItems(index, index, true);
                }
            }
        }

        /// <summary>
        /// Edits only the first selected row in list order.
        /// </summary>
        private void editButton_Click(Object sender, EventArgs e)
        {
            if (listView.SelectedItems == null) return;
            if (listView.SelectedItems.Count == 0) return;

            foreach (ListViewItem item in listView.Items)
                if (item.Selected)
                {
                    item.BeginEdit();
                    break;
                }
        }

        /// <summary>
        /// Removes only the first selected row, first moving the selection to the next row, or the
        /// previous one if it is last, so a selection remains while rows remain.
        /// </summary>
        private void deleteButton_Click(Object sender, EventArgs e)
        {
            if (listView.SelectedItems == null) return;
            if (listView.SelectedItems.Count == 0) return;

            for (Int32 i = 0; i < listView.Items.Count; i++)
                if (listView.Items[i].Selected)
                {
                    if (listView.Items.Count > 1)
                        if (i + 1 != listView.Items.Count)
                            listView.Items[i + 1].Selected = true;
                        else
                            listView.Items[i - 1].Selected = true;

                    listView.Items.Remove(listView.Items[i]);
                    break;
                }
        }

        /// <summary>
        /// Saves the rows overlapping the window that starts at sourceIndex and spans sourceCount,
        /// rebased so each saved start is relative to the window.
        /// </summary>
        public void Save(String path, Int32 sourceIndex, Int32 sourceCount)
        {
            Comments comments = new Comments();

            for (Int32 i = 0; i < listView.Items.Count; i++)
            {
                mark mark = (mark)listView.Items[i].Tag;

                // The four tests check whether either window end lies inside the mark or either
                // mark end lies inside the window, ends included, so ranges that only touch also
                // count.
                if ((sourceIndex >= mark.sourceIndex && sourceIndex <= (mark.sourceIndex + mark.sourceCount)) ||
                    (sourceIndex + sourceCount >= mark.sourceIndex && sourceIndex + sourceCount <= (mark.sourceIndex + mark.sourceCount)) ||
                    (mark.sourceIndex >= sourceIndex && mark.sourceIndex <= (sourceIndex + sourceCount)) ||
                    ((mark.sourceIndex + mark.sourceCount) >= sourceIndex && (mark.sourceIndex + mark.sourceCount) <= (sourceIndex + sourceCount)))
                {
                    Cmnt cm = new Cmnt();
                    cm.Comment = listView.Items[i].Text;

                    // Marks starting before the window are clipped to its start. For a window at
                    // 1000 of 500, a mark at 800 of 400 saves as start 0, count 200, and a mark at
                    // 1200 of 600 as start 200, count 300.
                    if (mark.sourceIndex < sourceIndex)
                        cm.SourceIndex = 0;
                    else
                        cm.SourceIndex = mark.sourceIndex - sourceIndex;

                    // The count runs from the saved start to the mark's end, capped at the
                    // window's end.
                    if ((mark.sourceIndex + mark.sourceCount) > (sourceIndex + sourceCount))
                        cm.SourceCount = sourceCount - cm.SourceIndex;
                    else
                        cm.SourceCount = mark.sourceIndex + mark.sourceCount - sourceIndex - cm.SourceIndex;

                    comments.Add(cm);
                }
            }

            // No file is written when no row overlaps the window.
            if (comments.Count != 0)
                comments.Save(path + ".cmnt");
        }

        /// <summary>
        /// Saved starts are used as sample indexes into the environment's current file without
        /// shifting, and every row takes that file's name.
        /// </summary>
        public void Open(AudioEnvironment audioEnvironment, String cmntpath)
        {
            if (!File.Exists(cmntpath)) return;

            Comments comments = Comments.Open(cmntpath);
            // Returns before showing the tool when the file holds no comments.
            if (comments.Count == 0) return;
            Visible = true;

            foreach (Cmnt comment in comments)
            {
                ListViewItem item = new ListViewItem(comment.Comment);
                TimeSpan ts = TimeSpan.FromSeconds((Double)comment.SourceIndex / audioEnvironment.Offtime.AudioSource.Info.Channels / audioEnvironment.Offtime.AudioSource.Info.SampleRate);
                TimeSpan te = TimeSpan.FromSeconds((Double)(comment.SourceIndex + comment.SourceCount) / audioEnvironment.Offtime.AudioSource.Info.Channels / audioEnvironment.Offtime.AudioSource.Info.SampleRate);

                item.SubItems.Add((ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds).ToString() + "," + string.Format("{0:000}", ts.Milliseconds) + " - " + (te.Hours * 3600 + te.Minutes * 60 + te.Seconds).ToString() + "," + 
                    string.Format("{0:000}", te.Milliseconds));

                mark m = new mark();
                m.FileName = audioEnvironment.Offtime.AudioSource.Info.FileName;
                m.sourceIndex = comment.SourceIndex;
                m.sourceCount = comment.SourceCount;

                item.Tag = m;                
                addItem(item);
            }
        }

        /// <summary>
        /// Enter and Delete repeat the edit and delete button handlers for keyboard use.
        /// </summary>
        private void listView_KeyDown(Object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        if (listView.SelectedItems == null) return;
                        if (listView.SelectedItems.Count == 0) return;

                        foreach (ListViewItem item in listView.Items)
                            if (item.Selected)
                            {
                                item.BeginEdit();
                                break;
                            }

                        break;
                    }
                case Keys.Delete:
                    {
                        if (listView.SelectedItems == null) return;
                        if (listView.SelectedItems.Count == 0) return;

                        for (Int32 i = 0; i < listView.Items.Count; i++)
                            if (listView.Items[i].Selected)
                            {
                                if (listView.Items.Count > 1)
                                    if (i + 1 != listView.Items.Count)
                                        listView.Items[i + 1].Selected = true;
                                    else
                                        listView.Items[i - 1].Selected = true;

                                listView.Items.Remove(listView.Items[i]);
                                break;
                            }

                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// Per-row state kept in ListViewItem.Tag; Marked is written by the timer's first pass and
        /// read by its last pass in the same tick.
        /// </summary>
        private class mark
        {
            public String FileName;
            public Int32 sourceIndex;
            public Int32 sourceCount;
            public Boolean Marked;
        }
    }
}
