/*
 * Draws and drives a slider whose Value is a fraction from 0 to 1, shown as a bar filled up to a
 * thumb line, laid out horizontally or vertically. The Value setter clamps, repaints and raises
 * ValueChanged. A left-button press or drag sets Value from the mouse position, and any mouse-up
 * raises ValueChanged again. OnPaint picks a color set from the enabled, hover and Focused states,
 * then hands it to Draw, which paints the gradient track, the filled part, a white outline and the
 * thumb. The mouse wheel only plays a beep.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace Minolio.SoundProcessor.GUI.Primitives
{
    /// <summary>
    /// Never takes keyboard focus, since Selectable is off and TabStop is false; all input comes
    /// from the mouse.
    /// </summary>
    internal class TrackBar : Control
    {
        private EventHandler valueChanged;
        /// <summary>
        /// Explicit accessors over the private delegate, which OnValueChanged raises.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }

        private Orientation orientation;
        public Orientation Orientation
        {
            get { return orientation; }
            // Repaints only when the orientation actually changes.
            set { if (orientation != value) { orientation = value; Invalidate(); } }
        }

        private float trackValue;
        /// <summary>
        /// Public fields, so changing BarColor or SelColor does not repaint by itself.
        /// </summary>
        public Color BarColor;
        public Color SelColor;

        public float Value
        {
            get { return trackValue; }
            set
            {
                // Clamps: 1.3 becomes 1 and -0.2 becomes 0. NaN fails all three tests and leaves
                // the old value. ValueChanged fires even when the value is unchanged.
                if (value >= 0f & value <= 1f) trackValue = value;
                if (value < 0f) trackValue = 0f;
                if (value > 1f) trackValue = 1f;
                Invalidate();
                OnValueChanged();
            }
        }

        private bool focused;
        /// <summary>
        /// Hides the inherited read-only Focused with a settable flag that callers set; it only
        /// changes the colors.
        /// </summary>
        public bool Focused
        {
            get { return focused; }
            set { if (value != focused) { focused = value; Invalidate(); } }
        }

        private bool mouseInRegion;
        /// <summary>
        /// True from a left-button press until the next mouse-up; OnMouseMove updates Value only
        /// while it is set.
        /// </summary>
        private bool capture;

        public TrackBar()
            : base()
        {
            // Paints fully in OnPaint, double-buffered, and redraws on every resize.
            SetStyle
                   (ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor |
                   ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            BackColor = Color.Transparent;
            orientation = Orientation.Horizontal;
            BarColor = Color.FromArgb(64, 64, 64);
            SelColor = Color.Maroon;
        }

        protected virtual void OnValueChanged()
        {
            if (valueChanged != null) valueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Order sets precedence: disabled, then hover, then Focused. The final fallback uses the
        /// same colors as the disabled state.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Enabled)
            {
                Draw(e, ControlPaint.LightLight(BarColor), ControlPaint.LightLight(ControlPaint.LightLight(BarColor)),
                             ControlPaint.LightLight(SelColor), ControlPaint.LightLight(ControlPaint.LightLight(SelColor)), Pens.LightGray);
                return;
            }
            if (mouseInRegion)
            {
                Draw(e, ControlPaint.Light(BarColor), ControlPaint.Light(ControlPaint.LightLight(BarColor)),
                             ControlPaint.Light(SelColor), ControlPaint.Light(ControlPaint.LightLight(SelColor)), Pens.DimGray);
                return;
            }
            if (Focused)
            {
                Draw(e, BarColor, ControlPaint.LightLight(BarColor),
                             SelColor, ControlPaint.LightLight(SelColor), Pens.Black);
                return;
            }
            Draw(e, ControlPaint.LightLight(BarColor), ControlPaint.LightLight(ControlPaint.LightLight(BarColor)),
                         ControlPaint.LightLight(SelColor), ControlPaint.LightLight(ControlPaint.LightLight(SelColor)), Pens.LightGray);
        }

        private void Draw(PaintEventArgs e, Color barColor1, Color barColor2, Color selColor1, Color selColor2, Pen thumbPen)
        {
            // Any exception while drawing is swallowed, such as a zero-size gradient rectangle on
            // a very small control, which LinearGradientBrush rejects.
            try
            {
                int position = (orientation == Orientation.Horizontal ? ClientRectangle.Width : ClientRectangle.Height);
                // Maps Value onto pixels 0 to length - 1; width 201 at value 0.5 gives
                // Math.Round(0.5 * 200) = 100.
                position = (int)Math.Round(trackValue * (position - 1));

                Rectangle barRect = ClientRectangle;

                Rectangle gradientRect;
                System.Drawing.Drawing2D.LinearGradientMode gradientMode;
                Rectangle selbarRect;

                if (orientation == Orientation.Horizontal)
                {
                    // Trims a third of the height from top and bottom: height 30 becomes a
                    // 10-pixel strip. The width is cut by 1 so the outline drawn later stays
                    // inside the control.
                    barRect.Inflate(0, -barRect.Height / 3);
                    barRect.Width -= 1;
                    gradientRect = barRect;
                    // The gradient covers half the bar, and TileFlipXY mirrors it across the other
                    // half.
                    gradientRect.Height = gradientRect.Height / 2;
                    gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
                    selbarRect = barRect;
                    // The filled part starts at the control's edge and stops at the thumb
                    // position.
                    selbarRect.X = 0;
                    selbarRect.Width = position;
                }
                else
                {
                    barRect.Inflate(-barRect.Width / 3, 0);
                    barRect.Height -= 1;
                    gradientRect = barRect;
                    gradientRect.Width = gradientRect.Width / 2;
                    gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
                    selbarRect = barRect;
                    selbarRect.Y = 0;
                    selbarRect.Height = position;
                }

                using (System.Drawing.Drawing2D.LinearGradientBrush gradient =
                    new System.Drawing.Drawing2D.LinearGradientBrush(gradientRect,
                        barColor1, barColor2, gradientMode))
                {
                    gradient.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                    e.Graphics.FillRectangle(gradient, barRect);
                    using (System.Drawing.Drawing2D.LinearGradientBrush selgradient =
                        new System.Drawing.Drawing2D.LinearGradientBrush(gradientRect,
                            selColor1, selColor2, gradientMode))
                    {
                        selgradient.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                        e.Graphics.FillRectangle(selgradient, selbarRect);
                    }
                }

                // The white outline is drawn over both fills.
                e.Graphics.DrawRectangle(Pens.White, barRect);

                if (orientation == Orientation.Horizontal)
                {
                    // The thumb line spans the control's height, whatever part is repainted.
                    e.Graphics.DrawLine(thumbPen, position, 1, position, ClientRectangle.Height - 2);
                }
                else
                {
                    // In vertical mode the thumb is a horizontal line at the same computed
                    // position, measured from the top.
                    e.Graphics.DrawLine(thumbPen, 1, position, ClientRectangle.Width - 2, position);
                }
            }
            catch { }
        }

        /// <summary>
        /// Repaints because OnPaint picks its colors from Enabled.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Drives the hover colors in OnPaint.
            mouseInRegion = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseInRegion = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Setting capture before calling OnMouseMove lets a click jump the thumb straight
                // to the pointer.
                capture = true;
                OnValueChanged();
                OnMouseMove(e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The wheel does not change Value.
            SystemSounds.Beep.Play();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (capture & e.Button == MouseButtons.Left)
            {
                int pos = (orientation == Orientation.Horizontal ? e.Location.X : e.Location.Y);
                // Example: width 201 and x = 50 give 50 / 200 = 0.25. Dragging past either end
                // gives a fraction outside 0 to 1, which the Value setter clamps.
                int max = (orientation == Orientation.Horizontal ? Size.Width : Size.Height) - 1;
                Value = (float)pos / max;               
            }
        }

        /// <summary>
        /// Runs for any button and raises ValueChanged even without a preceding press.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            capture = false;
            OnValueChanged();
            Invalidate();
        }
    }
}
