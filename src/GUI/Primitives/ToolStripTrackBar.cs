/*
 * Wraps a TrackBar so it can sit on a ToolStrip. It forwards the bar's orientation, value, colours
 * and focus flag, and re-raises its value changes from the host item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Minolio.SoundProcessor.GUI.Primitives
{
    public class ToolStripTrackBar : ToolStripControlHost
    {
        public event EventHandler ValueChanged;

        private TrackBar trackBar;

        public Orientation Orientation
        {
            get { return trackBar.Orientation; }
            set { trackBar.Orientation = value; }
        }

        public float Value
        {
            get { return trackBar.Value; }
            set { trackBar.Value = value; }
        }

        public Color BarColor
        {
            get { return trackBar.BarColor; }
            set { trackBar.BarColor = value; }
        }

        public Color SelColor
        {
            get { return trackBar.SelColor; }
            set { trackBar.SelColor = value; }
        }

        /// <summary>
        /// Hides the inherited read-only Focused with a settable one that forwards to the hosted
        /// bar, so the owner can drive the bar's focus state.
        /// </summary>
        public new bool Focused
        {
            get { return trackBar.Focused; }
            set { trackBar.Focused = value; }
        }

        public ToolStripTrackBar()
            : base(new TrackBar())
        {
            BackColor = Color.Transparent;
            trackBar = (TrackBar)Control;
            trackBar.ValueChanged += delegate (Object sender, EventArgs e)
            {
                OnValueChanged();
            };
        }

        protected virtual void OnValueChanged()
        {
            // Subscribers see this host item as the sender, not the inner TrackBar.
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }
    }
}
