namespace Minolio.SoundProcessor
{
    using Minolio.SoundProcessor.GUI;
    using Minolio.SoundProcessor.GUI.Components;
    using Minolio.SoundProcessor.GUI.Components.ProcessingTools;

    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recognizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.processingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commentsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.officialSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.feedbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fAQToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutSoundEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bOpen = new System.Windows.Forms.ToolStripButton();
            this.bSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.bRecognize = new System.Windows.Forms.ToolStripButton();
            this.bUpdate = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.waveFormGroup = new Minolio.SoundProcessor.GUI.Components.WaveFormGroup();
            this.processingTool1 = new Minolio.SoundProcessor.GUI.Components.ProcessingTools.ProcessingTools();
            this.menuStrip2 = new System.Windows.Forms.MenuStrip();
            this.bComments = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip3 = new System.Windows.Forms.MenuStrip();
            this.menuStrip4 = new System.Windows.Forms.MenuStrip();
            this.bProcessingTool = new System.Windows.Forms.ToolStripMenuItem();
            this.commentsTool1 = new Minolio.SoundProcessor.GUI.CommentsTool();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.menuStrip2.SuspendLayout();
            this.menuStrip4.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.languageToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(919, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.recognizeToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Folder16x16;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Enabled = false;
            this.saveToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Save16x16;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.bSave_Click);
            // 
            // recognizeToolStripMenuItem
            // 
            this.recognizeToolStripMenuItem.Enabled = false;
            this.recognizeToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Wand16x16;
            this.recognizeToolStripMenuItem.Name = "recognizeToolStripMenuItem";
            this.recognizeToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.recognizeToolStripMenuItem.Text = "Recognize";
            this.recognizeToolStripMenuItem.Click += new System.EventHandler(this.bRecognize_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Enabled = false;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(131, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.languageToolStripMenuItem.Text = "Language";
            this.languageToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.languageToolStripMenuItem_DropDownItemClicked);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.processingToolStripMenuItem,
            this.commentsToolStripMenuItem1});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // processingToolStripMenuItem
            // 
            this.processingToolStripMenuItem.Enabled = false;
            this.processingToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Gear16x16;
            this.processingToolStripMenuItem.Name = "processingToolStripMenuItem";
            this.processingToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.processingToolStripMenuItem.Text = "Processing";
            this.processingToolStripMenuItem.Click += new System.EventHandler(this.bProcessingTool_Click);
            // 
            // commentsToolStripMenuItem1
            // 
            this.commentsToolStripMenuItem1.Enabled = false;
            this.commentsToolStripMenuItem1.Image = global::Minolio.SoundProcessor.Properties.Resources.Document16x16;
            this.commentsToolStripMenuItem1.Name = "commentsToolStripMenuItem1";
            this.commentsToolStripMenuItem1.Size = new System.Drawing.Size(136, 22);
            this.commentsToolStripMenuItem1.Text = "Comments";
            this.commentsToolStripMenuItem1.Click += new System.EventHandler(this.commentsToolStripMenuItem1_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linksToolStripMenuItem,
            this.fAQToolStripMenuItem,
            this.aboutSoundEditorToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // linksToolStripMenuItem
            // 
            this.linksToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.officialSiteToolStripMenuItem,
            this.feedbackToolStripMenuItem});
            this.linksToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Globe16x16;
            this.linksToolStripMenuItem.Name = "linksToolStripMenuItem";
            this.linksToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.linksToolStripMenuItem.Text = "Links";
            // 
            // officialSiteToolStripMenuItem
            // 
            this.officialSiteToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Globe16x16;
            this.officialSiteToolStripMenuItem.Name = "officialSiteToolStripMenuItem";
            this.officialSiteToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.officialSiteToolStripMenuItem.Text = "Official Site";
            this.officialSiteToolStripMenuItem.Click += new System.EventHandler(this.officialSiteToolStripMenuItem1_Click);
            // 
            // feedbackToolStripMenuItem
            // 
            this.feedbackToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Globe16x16;
            this.feedbackToolStripMenuItem.Name = "feedbackToolStripMenuItem";
            this.feedbackToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.feedbackToolStripMenuItem.Text = "Feedback";
            this.feedbackToolStripMenuItem.Click += new System.EventHandler(this.feedbackToolStripMenuItem_Click);
            // 
            // fAQToolStripMenuItem
            // 
            this.fAQToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Help16x16;
            this.fAQToolStripMenuItem.Name = "fAQToolStripMenuItem";
            this.fAQToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.fAQToolStripMenuItem.Text = "Frequently Asked Questions";
            this.fAQToolStripMenuItem.Click += new System.EventHandler(this.fAQToolStripMenuItem_Click);
            // 
            // aboutSoundEditorToolStripMenuItem
            // 
            this.aboutSoundEditorToolStripMenuItem.Image = global::Minolio.SoundProcessor.Properties.Resources.Info16x16;
            this.aboutSoundEditorToolStripMenuItem.Name = "aboutSoundEditorToolStripMenuItem";
            this.aboutSoundEditorToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
            this.aboutSoundEditorToolStripMenuItem.Text = "About Minolio Sound Processor";
            this.aboutSoundEditorToolStripMenuItem.Click += new System.EventHandler(this.aboutSoundEditorToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bOpen,
            this.bSave,
            this.toolStripSeparator2,
            this.bRecognize,
            this.bUpdate});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(919, 39);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bOpen
            // 
            this.bOpen.AutoToolTip = false;
            this.bOpen.Image = global::Minolio.SoundProcessor.Properties.Resources.Folder32x32;
            this.bOpen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bOpen.Name = "bOpen";
            this.bOpen.Size = new System.Drawing.Size(69, 36);
            this.bOpen.Text = "Open";
            this.bOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // bSave
            // 
            this.bSave.AutoToolTip = false;
            this.bSave.Enabled = false;
            this.bSave.Image = global::Minolio.SoundProcessor.Properties.Resources.Save32x32;
            this.bSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(67, 36);
            this.bSave.Text = "Save";
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
            // 
            // bRecognize
            // 
            this.bRecognize.AutoToolTip = false;
            this.bRecognize.Enabled = false;
            this.bRecognize.Image = global::Minolio.SoundProcessor.Properties.Resources.Wand32x32;
            this.bRecognize.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bRecognize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bRecognize.Name = "bRecognize";
            this.bRecognize.Size = new System.Drawing.Size(92, 36);
            this.bRecognize.Text = "Recognize";
            this.bRecognize.Click += new System.EventHandler(this.bRecognize_Click);
            // 
            // bUpdate
            // 
            this.bUpdate.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.bUpdate.AutoToolTip = false;
            this.bUpdate.Image = global::Minolio.SoundProcessor.Properties.Resources.Network32x32;
            this.bUpdate.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bUpdate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bUpdate.Name = "bUpdate";
            this.bUpdate.Size = new System.Drawing.Size(189, 36);
            this.bUpdate.Text = "A new version is available now";
            this.bUpdate.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.waveFormGroup);
            this.panel1.Controls.Add(this.processingTool1);
            this.panel1.Controls.Add(this.commentsTool1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(24, 63);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(867, 519);
            this.panel1.TabIndex = 5;
            // 
            // waveFormGroup
            // 
            this.waveFormGroup.AutoScroll = true;
            this.waveFormGroup.BackColor = System.Drawing.Color.LightGray;
            this.waveFormGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waveFormGroup.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.waveFormGroup.Location = new System.Drawing.Point(0, 0);
            this.waveFormGroup.Margin = new System.Windows.Forms.Padding(0);
            this.waveFormGroup.Name = "waveFormGroup";
            this.waveFormGroup.Padding = new System.Windows.Forms.Padding(5);
            this.waveFormGroup.Size = new System.Drawing.Size(617, 366);
            this.waveFormGroup.TabIndex = 2;
            this.waveFormGroup.WrapContents = false;
            // 
            // processingTool1
            // 
            this.processingTool1.BackColor = System.Drawing.SystemColors.Control;
            this.processingTool1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.processingTool1.Dock = System.Windows.Forms.DockStyle.Right;
            this.processingTool1.Location = new System.Drawing.Point(617, 0);
            this.processingTool1.Name = "processingTool1";
            this.processingTool1.Size = new System.Drawing.Size(250, 366);
            this.processingTool1.TabIndex = 6;
            this.processingTool1.TabStop = false;
            this.processingTool1.Visible = false;
            // 
            // menuStrip2
            // 
            this.menuStrip2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.menuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bComments});
            this.menuStrip2.Location = new System.Drawing.Point(24, 582);
            this.menuStrip2.Name = "menuStrip2";
            this.menuStrip2.Padding = new System.Windows.Forms.Padding(0);
            this.menuStrip2.Size = new System.Drawing.Size(867, 24);
            this.menuStrip2.TabIndex = 8;
            this.menuStrip2.Text = "menuStrip2";
            // 
            // bComments
            // 
            this.bComments.Enabled = false;
            this.bComments.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.bComments.Image = global::Minolio.SoundProcessor.Properties.Resources.Document16x16;
            this.bComments.Name = "bComments";
            this.bComments.Size = new System.Drawing.Size(96, 24);
            this.bComments.Text = "Comments";
            this.bComments.Click += new System.EventHandler(this.commentsToolStripMenuItem_Click);
            // 
            // menuStrip3
            // 
            this.menuStrip3.Dock = System.Windows.Forms.DockStyle.Left;
            this.menuStrip3.Location = new System.Drawing.Point(0, 63);
            this.menuStrip3.Name = "menuStrip3";
            this.menuStrip3.Padding = new System.Windows.Forms.Padding(0);
            this.menuStrip3.Size = new System.Drawing.Size(24, 543);
            this.menuStrip3.TabIndex = 9;
            this.menuStrip3.Text = "menuStrip3";
            // 
            // menuStrip4
            // 
            this.menuStrip4.Dock = System.Windows.Forms.DockStyle.Right;
            this.menuStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bProcessingTool});
            this.menuStrip4.Location = new System.Drawing.Point(891, 63);
            this.menuStrip4.Name = "menuStrip4";
            this.menuStrip4.Padding = new System.Windows.Forms.Padding(0);
            this.menuStrip4.Size = new System.Drawing.Size(28, 543);
            this.menuStrip4.TabIndex = 10;
            this.menuStrip4.Text = "menuStrip4";
            // 
            // bProcessingTool
            // 
            this.bProcessingTool.Enabled = false;
            this.bProcessingTool.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.bProcessingTool.Image = global::Minolio.SoundProcessor.Properties.Resources.Gear16x16;
            this.bProcessingTool.Name = "bProcessingTool";
            this.bProcessingTool.Size = new System.Drawing.Size(27, 88);
            this.bProcessingTool.Text = "Processing";
            this.bProcessingTool.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
            this.bProcessingTool.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bProcessingTool.Click += new System.EventHandler(this.bProcessingTool_Click);
            // 
            // commentsTool1
            // 
            this.commentsTool1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.commentsTool1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.commentsTool1.Location = new System.Drawing.Point(0, 366);
            this.commentsTool1.Margin = new System.Windows.Forms.Padding(0);
            this.commentsTool1.Name = "commentsTool1";
            this.commentsTool1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.commentsTool1.Size = new System.Drawing.Size(867, 153);
            this.commentsTool1.TabIndex = 11;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(919, 606);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip2);
            this.Controls.Add(this.menuStrip3);
            this.Controls.Add(this.menuStrip4);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Minolio Sound Processor";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.menuStrip2.ResumeLayout(false);
            this.menuStrip2.PerformLayout();
            this.menuStrip4.ResumeLayout(false);
            this.menuStrip4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem processingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem linksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutSoundEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton bOpen;
        public System.Windows.Forms.ToolStripButton bSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        public WaveFormGroup waveFormGroup;
        private System.Windows.Forms.Panel panel1;
        public ProcessingTools processingTool1;
        private System.Windows.Forms.MenuStrip menuStrip2;
        private System.Windows.Forms.ToolStripMenuItem bComments;
        private System.Windows.Forms.MenuStrip menuStrip3;
        private System.Windows.Forms.MenuStrip menuStrip4;
        private System.Windows.Forms.ToolStripMenuItem bProcessingTool;
        private System.Windows.Forms.ToolStripMenuItem commentsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fAQToolStripMenuItem;
        public CommentsTool commentsTool1;
        private System.Windows.Forms.ToolStripMenuItem officialSiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem feedbackToolStripMenuItem;
        public System.Windows.Forms.ToolStripButton bRecognize;
        public System.Windows.Forms.ToolStripMenuItem recognizeToolStripMenuItem;
        public System.Windows.Forms.ToolStripButton bUpdate;
    }
}
