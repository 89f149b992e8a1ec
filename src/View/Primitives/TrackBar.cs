using System;
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.GUI.Components;

namespace Minolio.SoundProcessor.View.Primitives
{
    /// <summary>
    /// Int slider that tells mouse changes apart: ValueChangingByMouse while the mouse drags,
    /// ValueChangedByMouse when it lets go. Setting Value in code raises neither.
    /// </summary>
    internal class TrackBar : ColorTrackBar
    {
        public event EventHandler ValueChangingByMouse;
        public event EventHandler ValueChangedByMouse;

        private bool dragging;

        /// <summary>
        /// The fill between the start of the bar and the thumb.
        /// </summary>
        public Color ColorBeforeThumb
        {
            get { return SelColor1; }
            set
            {
                SelColor1 = value;
                SelColor2 = ControlPaint.Light(value);
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            dragging = e.Button == MouseButtons.Left;
            base.OnMouseDown(e);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            if (dragging) ValueChangingByMouse?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragging) return;
            dragging = false;
            ValueChangedByMouse?.Invoke(this, EventArgs.Empty);
        }
    }
}
