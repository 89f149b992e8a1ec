/*
 * Serves as a base panel with a title strip holding an icon and a bold label; the strip turns
 * black with white text while the control has focus and silver with gray text otherwise. Each
 * control added as a direct child is moved to the front, and a mouse press on it, its immediate
 * children or, for a plain ToolStrip, its items focuses the panel, but only while TabStop is true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.GUI.Templates
{
    internal class ChildFormTemplate : UserControl
    {
        protected ToolStripLabel icon;
        protected ToolStripLabel label;
        protected ToolStrip title;

        public ChildFormTemplate()
        {
            // Keeps selectability in step with TabStop, so a panel with TabStop off cannot take
            // focus.
            TabStopChanged += (sender, e) =>
            {
                SetStyle(ControlStyles.Selectable, TabStop);
            };

            TabStop = false;

            icon = new ToolStripLabel();
            icon.AutoSize = false;
            icon.BackColor = Color.Transparent;
            icon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            icon.Size = new Size(22, 22);

            label = new ToolStripLabel();
            label.ForeColor = Color.Gray;
            label.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

            title = new ToolStrip();
            title.BackColor = Color.Silver;
            title.GripStyle = ToolStripGripStyle.Hidden;
            title.RenderMode = ToolStripRenderMode.System;
            title.CanOverflow = false;
            title.Size = new Size(586, 25);
            title.Items.Add(icon);
            title.Items.Add(label);
            // Adding the title goes through OnControlAdded, which wires the icon and label so
            // clicking the title strip also focuses the panel.
            Controls.Add(title);

            BorderStyle = BorderStyle.FixedSingle;
        }

        protected void mouseDown(object sender, MouseEventArgs e)
        {
            if (TabStop)
            {
                Focus();
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // Index 0 puts the newest child at the front of the z-order.
            Controls.SetChildIndex(e.Control, 0);

            e.Control.MouseDown += mouseDown;

            // The exact type check means subclasses such as MenuStrip take the other branch and
            // their items are not wired; children or items added later are not wired either.
            if (e.Control.GetType() == typeof(ToolStrip))
            {
                foreach (ToolStripItem i in ((ToolStrip)e.Control).Items)
                {
                    i.MouseDown += mouseDown;
                }
            }
            else
            {
                foreach (Control i in e.Control.Controls)
                {
                    i.MouseDown += mouseDown;
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            title.BackColor = Color.Black;
            label.ForeColor = Color.White;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            title.BackColor = Color.Silver;
            label.ForeColor = Color.Gray;
        }

        private void tabStopChanged(object sender, EventArgs e)
        {
            this.SetStyle(ControlStyles.Selectable, this.TabStop);
        }
    }
}
