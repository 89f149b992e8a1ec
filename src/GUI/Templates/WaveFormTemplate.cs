/*
 * Lays out a child window for one waveform. A close button and a status label go into the
 * inherited title strip, a strip of playback, stopwatch, volume and auto-pause items sits below
 * it, and a white body panel fills the rest. Most items recolour themselves in Paint handlers from
 * the form's Focused state, and the focus overrides refresh the strip so those handlers rerun. The
 * three-pixel bottom padding leaves an edge where the form itself receives mouse events, and
 * dragging there changes the window's height.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Minolio.SoundProcessor.Properties;

namespace Minolio.SoundProcessor.GUI.Templates
{
    internal class WaveFormTemplate : ChildFormTemplate
    {
        protected ToolStripLabel
        statusLabel,
        stopWatch,
        volumeLabel,
        autoPauseLabel;

        protected ToolStripButton
        closeButton,
        playButton,
        pauseButton,
        stopButton;

        protected ToolStripSeparator
        controlsSeparator;

        protected ToolStrip
        controls;

        protected VolumeToolStripItemTemplate
        volumeToolStripItemTemplate;

        protected AutoPauseToolStripItemTemplate
        autoPauseToolStripItemTemplate;

        protected Panel
        body;

        public WaveFormTemplate()
        {
            TabStop = true;

            closeButton = new ToolStripButton();
            closeButton.Image = Resources.Delete16x16;
            closeButton.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
            closeButton.Alignment = ToolStripItemAlignment.Right;
            closeButton.AutoToolTip = false;
            closeButton.BackColor = Color.Transparent;
            closeButton.ForeColor = Color.Gray;
            // The inherited mouseDown handler is attached here and to every control later added to
            // the body, so presses on them reach that same handler.
            closeButton.MouseDown += mouseDown;
            closeButton.Paint += delegate(object sender, PaintEventArgs e)
            {
                // The button is red while highlighted, white when the form has focus, and gray
                // otherwise. Because this runs on every paint, the colour follows focus without
                // extra state.
                closeButton.ForeColor = closeButton.Selected ? Color.Red : Focused ? Color.White : Color.Gray;
            };

            title.Items.Add(closeButton);

            statusLabel = new ToolStripLabel();
            statusLabel.ForeColor = Color.Gray;
            statusLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

            title.Items.Add(statusLabel);

            playButton = new ToolStripButton(Resources.Play16x16);
            playButton.AutoToolTip = false;
            playButton.ForeColor = Color.Gray;
            playButton.Paint += delegate(object sender, PaintEventArgs e)
            {
                // Black when highlighted or when the form is focused, gray otherwise. Pause and
                // stop use the same rule.
                playButton.ForeColor = playButton.Selected ? Color.Black : Focused ? Color.Black : Color.Gray;
            };

            pauseButton = new ToolStripButton(Resources.Pause16x16);
            pauseButton.AutoToolTip = false;
            pauseButton.ForeColor = Color.Gray;
            pauseButton.Paint += delegate(object sender, PaintEventArgs e)
            {
                pauseButton.ForeColor = pauseButton.Selected ? Color.Black : Focused ? Color.Black : Color.Gray;
            };

            stopButton = new ToolStripButton(Resources.Stop16x16);
            stopButton.AutoToolTip = false;
            stopButton.ForeColor = Color.Gray;
            stopButton.Paint += delegate(object sender, PaintEventArgs e)
            {
                stopButton.ForeColor = stopButton.Selected ? Color.Black : Focused ? Color.Black : Color.Gray;
            };

            controlsSeparator = new ToolStripSeparator();
            controlsSeparator.Size = new Size(6, 25);

            stopWatch = new ToolStripLabel();
            stopWatch.BackColor = Color.Transparent;
            stopWatch.ForeColor = Color.Gray;
            stopWatch.Alignment = ToolStripItemAlignment.Right;
            stopWatch.Paint += delegate(object sender, PaintEventArgs e)
            {
                // The stopwatch, volume and auto-pause labels only darken with focus and ignore
                // highlighting.
                stopWatch.ForeColor = Focused ? Color.Black : Color.Gray;
            };

            volumeLabel = new ToolStripLabel("");
            volumeLabel.BackColor = Color.Transparent;
            volumeLabel.ForeColor = Color.Black;
            volumeLabel.Alignment = ToolStripItemAlignment.Left;
            volumeLabel.Paint += delegate(object sender, PaintEventArgs e)
            {
                volumeLabel.ForeColor = Focused ? Color.Black : Color.Gray;
            };

            volumeToolStripItemTemplate = new VolumeToolStripItemTemplate();
            volumeToolStripItemTemplate.Size = new Size(100, 22);
            volumeToolStripItemTemplate.Paint += delegate(object sender, PaintEventArgs e)
            {
                // Passes the form's focus to the volume item, whose own OnPaint uses it to choose
                // black or silver level bars.
                volumeToolStripItemTemplate.Focused = Focused;
            };

            autoPauseLabel = new ToolStripLabel("");
            autoPauseLabel.BackColor = Color.Transparent;
            autoPauseLabel.ForeColor = Color.Black;
            autoPauseLabel.Alignment = ToolStripItemAlignment.Left;
            autoPauseLabel.Paint += delegate(object sender, PaintEventArgs e)
            {
                autoPauseLabel.ForeColor = Focused ? Color.Black : Color.Gray;
            };

            autoPauseToolStripItemTemplate = new AutoPauseToolStripItemTemplate();
            autoPauseToolStripItemTemplate.Size = new Size(100, 22);
            autoPauseToolStripItemTemplate.Paint += delegate(object sender, PaintEventArgs e)
            {
                autoPauseToolStripItemTemplate.Focused = Focused;
            };

            controls = new ToolStrip();
            controls.GripStyle = ToolStripGripStyle.Hidden;
            controls.RenderMode = ToolStripRenderMode.System;
            // With overflow off, items that do not fit are hidden instead of being moved to an
            // overflow menu.
            controls.CanOverflow = false;
            controls.Size = new Size(586, 25);

            controls.Items.Add(playButton);
            controls.Items.Add(pauseButton);
            controls.Items.Add(stopButton);
            controls.Items.Add(controlsSeparator);
            controls.Items.Add(stopWatch);
            controls.Items.Add(volumeLabel);
            controls.Items.Add(volumeToolStripItemTemplate);
            controls.Items.Add(new ToolStripSeparator());
            controls.Items.Add(autoPauseLabel);
            controls.Items.Add(autoPauseToolStripItemTemplate);

            Controls.Add(controls);

            body = new Panel();
            body.BackColor = Color.White;
            body.Dock = DockStyle.Fill;
            body.BorderStyle = BorderStyle.Fixed3D;
            // The handler is wired as each control is added, so code that fills the body need not
            // attach it.
            body.ControlAdded += delegate (Object sender, ControlEventArgs e)
            {
                e.Control.MouseDown += mouseDown;
            };

            Controls.Add(body);

            // The bottom padding matches the + 3 in OnMouseMove, so the form's edge stays under
            // the pointer while resizing.
            Padding = new Padding(0, 0, 0, 3);
            Margin = new Padding(0);
        }
        
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Dragging with the left button sets the height to the cursor's Y plus the padding.
            // With Y at 197 the height becomes 200, and it is never set below MinimumSize.Height.
            if (e.Button == MouseButtons.Left)
            {
                int height = e.Location.Y + 3;
                
                if (height < MinimumSize.Height)
                    height = MinimumSize.Height;

                Size = new Size(Size.Width, height);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // The vertical-resize cursor marks the drag edge while the pointer is over the form's
            // own surface.
            Cursor = Cursors.SizeNS;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            
            Cursor = Cursors.Default;
        }
        
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Repainting the strip reruns the item Paint handlers, so their colours switch to the
            // focused palette.
            controls.Refresh();
        }
        
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            
            // Repainting the strip again on focus loss returns the items to their gray, unfocused
            // colours.
            controls.Refresh();
        }
    }
}
