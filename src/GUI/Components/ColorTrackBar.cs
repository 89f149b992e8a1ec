/*
 * Draws a mouse-driven slider whose bar is filled with a mirrored two-color gradient. Its
 * selection runs from the position of value zero to the current value, and a thin line marks the
 * thumb. OnPaint picks a palette from the enabled and hover state, and Draw maps the value to
 * pixels. Pressing the left button captures the mouse, and each move while captured recomputes the
 * value from the pointer; MouseWheel steps it by a caller-supplied count. ValueChanged is raised
 * when Value, the wheel or a drag sets the value, and also on each left press and on every
 * release.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.GUI.Components
{
    public class ColorTrackBar : Control
    {
        public event System.EventHandler ValueChanged;

        /// <summary>
        /// Layout rectangles recomputed by Draw on every paint; nothing else reads them.
        /// </summary>
        Rectangle barRect;
        Rectangle barHalfRect;
        Rectangle selRect;

        private Orientation orientation;
        public System.Windows.Forms.Orientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                // Swapping width and height turns the control's footprint by a quarter, so a
                // horizontal bar becomes an equally long vertical one.
                if (orientation != value)
                {
                    orientation = value;
                    int w = this.Width;
                    this.Width = this.Height;
                    this.Height = w;
                    Invalidate();
                }
            }
        }

        private int _value;
        public int Value
        {
            get
            {
                if (orientation == System.Windows.Forms.Orientation.Horizontal)
                {
                    return _value;
                }
                else
                {
                    return _value;
                }
            }
            set
            {
                // Out-of-range values are ignored rather than clamped, and no event is raised for
                // them.
                if (value >= minimum & value <= maximum)
                {
                    _value = value;
                    Invalidate();
                    OnValueChanged();
                }
            }
        }

        private int minimum;
        public int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                // Minimum must stay below Maximum, and a value that would break this is dropped.
                // The current value is pulled up into the new range without raising ValueChanged;
                // the Maximum setter works the same way downward.
                if (value >= maximum) return;
                minimum = value;
                if (_value < minimum) _value = minimum;
                Invalidate();
            }
        }

        private int maximum;
        public int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                if (value <= minimum) return;
                maximum = value;
                if (_value > maximum) _value = maximum;
                Invalidate();
            }
        }

        public bool Effects = true;

        private Color barColor1;
        public Color BarColor1
        {
            get
            {
                return barColor1;
            }
            set
            {
                barColor1 = value;
            }
        }

        private Color barColor2;
        public Color BarColor2
        {
            get
            {
                return barColor2;
            }
            set
            {
                barColor2 = value;
            }
        }

        private Color selColor1;
        public Color SelColor1
        {
            get
            {
                return selColor1;
            }
            set
            {
                selColor1 = value;
            }
        }

        private Color selColor2;
        public Color SelColor2
        {
            get
            {
                return selColor2;
            }
            set
            {
                selColor2 = value;
            }
        }

        public ColorTrackBar()
        {
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.UserMouse |
                          ControlStyles.SupportsTransparentBackColor |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer, true);
            // Not selectable and out of the tab order, so the control takes no keyboard focus and
            // reacts only to the mouse and to calls.
            this.SetStyle(ControlStyles.Selectable, false);

            this.TabStop = false;
            this.BackColor = Color.Transparent;

            orientation = Orientation.Horizontal;

            // Both bounds start at 0, so Minimum = 0 fails the minimum-below-maximum check and is
            // dropped; minimum is already 0, and Maximum = 100 then passes.
            Minimum = 0;
            Maximum = 100;
            Value = 0;
            Effects = true;

            barColor1 = Color.FromArgb(64, 64, 64);
            barColor2 = Color.Silver;
            selColor1 = Color.Maroon;
            selColor2 = Color.FromArgb(255, 128, 128);
        }

        /// <summary>
        /// One pen reused for the thumb line; Draw recolors it on each paint and Dispose releases
        /// it.
        /// </summary>
        Pen thumbPen = new Pen(Color.Black);

        protected override void Dispose(bool disposing)
        {
            if (disposing) thumbPen.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Three palettes: much lighter when disabled, slightly lighter while hovered if
            // Effects is on, otherwise the configured colors.
            if (Enabled == false)
            {
                Draw(e,
                    ControlPaint.LightLight(barColor1),
                    ControlPaint.LightLight(barColor2),
                    ControlPaint.LightLight(selColor1),
                    ControlPaint.LightLight(selColor2),
                    ControlPaint.LightLight(Color.Black));
            }
            else if (Effects && mouseInRegion)
            {
                Draw(e,
                    ControlPaint.Light(barColor1),
                    ControlPaint.Light(barColor2),
                    ControlPaint.Light(selColor1),
                    ControlPaint.Light(selColor2),
                    ControlPaint.Light(Color.Black));
            }
            else
            {
                Draw(e,
                    barColor1,
                    barColor2,
                    selColor1,
                    selColor2,
                    Color.Black);
            }
        }

        private void Draw(PaintEventArgs e,
                                Color barColor1,
                                Color barColor2,
                                Color selColor1,
                                Color selColor2,
                                Color thumbColor)
        {
            try
            {
                int x, center;
                LinearGradientMode mode;

                if (orientation == Orientation.Horizontal)
                {
                    // Maps the value to a pixel offset, and center is the offset of value 0. With
                    // range -50..50 and width 200, value 25 gives x = 75*200/100 = 150 and center
                    // = 100. A value equal to Maximum would land on x = width, so it is pulled
                    // back to the last pixel.
                    x = (_value - minimum) * ClientRectangle.Width / (maximum - minimum);
                    if (x >= ClientRectangle.Width) x = ClientRectangle.Width - 1;
                    center = (0 - minimum) * ClientRectangle.Width / (maximum - minimum);
                }
                else
                {
                    x = (_value - minimum) * ClientRectangle.Height / (maximum - minimum);
                    if (x >= ClientRectangle.Height) x = ClientRectangle.Height - 1;
                    center = (0 - minimum) * ClientRectangle.Height / (maximum - minimum);
                }

                barRect = ClientRectangle;

                if (orientation == Orientation.Horizontal)
                {
                    // Shrinks the bar by a third of the height at top and bottom, leaving the
                    // middle third: a height of 30 gives a bar at y = 10 with height 10.
                    barRect.Inflate(0, -barRect.Height / 3);
                    // One pixel narrower so the outline from DrawRectangle, which covers width
                    // plus one pixels, stays inside the control.
                    barRect.Width -= 1;

                    barHalfRect = barRect;
                    // The gradient brushes are sized to half the bar, so with TileFlipXY the
                    // gradient runs from color1 to color2 across the first half and mirrors back
                    // across the second.
                    barHalfRect.Height /= 2;

                    mode = LinearGradientMode.Vertical;

                    selRect = barRect;
                    // The selection spans from the zero position to the thumb. In the example
                    // above, value 25 covers 100 to 150, while value -25 gives x = 50 and covers
                    // 50 to 100 with width 51.
                    if (_value >= 0)
                    {
                        selRect.X = center;
                        selRect.Width = x - center;
                    }
                    else
                    {
                        selRect.X = x;
                        selRect.Width = center - x + 1;
                    }
                }
                else
                {
                    barRect.Inflate(-barRect.Width / 3, 0);
                    barRect.Height -= 1;

                    barHalfRect = barRect;
                    barHalfRect.Width /= 2;

                    mode = LinearGradientMode.Horizontal;

                    selRect = barRect;
                    if (_value >= 0)
                    {
                        selRect.Y = center;
                        selRect.Height = x - center;
                    }
                    else
                    {
                        selRect.Y = x;
                        selRect.Height = center - x + 1;
                    }
                }

                using (LinearGradientBrush barBrush = new LinearGradientBrush(barHalfRect, barColor1, barColor2, mode))
                {
                    barBrush.WrapMode = WrapMode.TileFlipXY;
                    e.Graphics.FillRectangle(barBrush, barRect);

                    using (LinearGradientBrush selBrush = new LinearGradientBrush(barHalfRect, selColor1, selColor2, mode))
                    {
                        selBrush.WrapMode = WrapMode.TileFlipXY;
                        e.Graphics.FillRectangle(selBrush, selRect);
                    }

                    e.Graphics.DrawRectangle(Pens.White, barRect);
                }

                thumbPen.Color = thumbColor;
                // The thumb line crosses the whole control except one pixel at each end.
                if (orientation == Orientation.Horizontal) e.Graphics.DrawLine(thumbPen, x, 1, x, ClientRectangle.Height - 2);
                else e.Graphics.DrawLine(thumbPen, 1, x, ClientRectangle.Width - 2, x);
            }
            catch (System.Exception)
            { }
        }

        public void MouseWheel(int count)
        {
            // Wheel steps are accepted only while the pointer is over the control.
            if (mouseInRegion == false) return;
            if (orientation == Orientation.Vertical) count *= -1;
            // A step past a bound stops at that bound; ValueChanged fires once.
            if ((_value + count >= minimum) & (_value + count <= maximum))
            {
                _value += count;
                Invalidate();
                OnValueChanged();
            }
            else if (_value + count < minimum)
            {
                _value = minimum;
                Invalidate();
                OnValueChanged();
            }
            else if (_value + count > maximum)
            {
                _value = maximum;
                Invalidate();
                OnValueChanged();
            }

        }

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, System.EventArgs.Empty);
            }
        }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        private bool mouseInRegion;

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseInRegion = true;
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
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
                // Capturing the mouse keeps move events coming while the button is held outside
                // the control's bounds.
                Capture = true;
                OnValueChanged();
                // Reusing the move handler sets the value from the press point at once, so
                // ValueChanged fires once before and once after the update.
                OnMouseMove(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Capture & (e.Button == MouseButtons.Left))
            {
                int position, length;
                position = (orientation == Orientation.Horizontal ? e.Location.X : e.Location.Y);
                length = (orientation == Orientation.Horizontal ? ClientSize.Width : ClientSize.Height) - 1;
                // Pixel to value, the inverse of the mapping in Draw: range 0..100 on a control
                // 101 pixels wide gives length 100, so x 50 yields 50 and x 100 yields 100.
                _value = (int)System.Math.Round(minimum + (float)position * (maximum - minimum) / length);
                // Captured moves can report positions before or beyond the control, so the result
                // is clamped to the range.
                if (_value <= minimum) _value = minimum;
                if (_value >= maximum) _value = maximum;
                OnValueChanged();
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends capture and raises ValueChanged, even when the value did not
            // change.
            Capture = false;
            OnValueChanged();
            Invalidate();
        }
    }
}
