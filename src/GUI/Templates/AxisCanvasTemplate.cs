/*
 * Draws a time axis along the bottom edge and shades the area from the left edge to a cursor,
 * mapping seconds between Minimum and Maximum onto pixels 0 to Width - 1. Dragging with the left
 * button moves the cursor, raising StartSeeking once, Seeking on each update and StopSeeking on
 * release, while Seconds can also be set from code. Init must run first to set the range and
 * create the axis.
 */
using Minolio.SoundProcessor.GUI.Primitives;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Minolio.SoundProcessor.GUI.Templates
{
    internal class AxisCanvasTemplate : PictureBox
    {
        private Brush cursorBrush;

        private Axis axis;
        private float minimum;
        private float maximum;
        private float seconds;
        private float cursorPosition;
        private Boolean focused;
        /// <summary>
        /// True between a left-button press and its release; mouse moves only seek while it is set.
        /// </summary>
        private Boolean seeking;

        public event EventHandler StartSeeking;
        public event EventHandler Seeking;
        public event EventHandler StopSeeking;

        public float Minimum
        {
            get
            {
                return minimum;
            }
        }

        public float Maximum
        {
            get
            {
                return maximum;
            }
        }

        public float Seconds
        {
            get
            {
                return seconds;
            }
            set
            {
                // Values outside the range are ignored. With range 0 to 10 and Width 201, 5 s puts
                // the cursor at 5 * 200 / 10 = 100.
                if (value >= minimum && value <= maximum)
                {
                    seconds = value;
                    cursorPosition = (value - minimum) * (Width - 1) / (maximum - minimum);

                    // Refresh paints at once rather than waiting for the next paint message.
                    Refresh();
                }
            }
        }

        public Boolean Focused
        {
            get
            {
                return focused;
            }
            set
            {
                if (value != focused)
                {
                    focused = value;

                    // Releases the old brush's GDI resources before replacing it.
                    cursorBrush.Dispose();
                    cursorBrush = new SolidBrush(Color.FromArgb(175, focused ? Color.Black : Color.Silver));

                    Invalidate();
                }
            }
        }

        public AxisCanvasTemplate()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;

            cursorBrush = new SolidBrush(Color.FromArgb(175, Color.Black));
        }

        protected void OnStartSeeking()
        {
            if (StartSeeking != null)
                StartSeeking(this, EventArgs.Empty);
        }

        protected void OnSeeking()
        {
            if (Seeking != null)
                Seeking(this, EventArgs.Empty);
        }

        protected void OnStopSeeking()
        {
            if (StopSeeking != null)
                StopSeeking(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // StartSeeking is raised before the cursor moves, so handlers see the pre-click
            // Seconds.
            if (e.Button == MouseButtons.Left && e.X <= Width)
            {
                OnStartSeeking();

                cursorPosition = e.X;
                seconds = minimum + (maximum - minimum) * cursorPosition / (Width - 1);
                seeking = true;

                Refresh();
                OnSeeking();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left && seeking)
            {
                cursorPosition = e.X;

                // During a drag the cursor is clamped to 0 through Width - 1 so Seconds stays
                // within the range.
                if ((e.X) >= Width)  { cursorPosition = Width - 1; }
                if ((e.X) < 0)   { cursorPosition = 0;     }

                seconds = minimum + (maximum - minimum) * cursorPosition / (Width - 1);

                Refresh();
                OnSeeking();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left && seeking)
            {
                seeking = false;
                OnStopSeeking();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (axis != null)
            {
                axis.Draw(
                    e.Graphics,
                    new Point(0, Height - 1),
                    new Point(Width - 1, Height - 1)
                    );
            }

            // The cursor is a filled rectangle from the left edge to cursorPosition, not a line.
            e.Graphics.FillRectangle(
                cursorBrush,
                0, 0,
                cursorPosition, Height
                );
        }

        /// <summary>
        /// Seconds is set after the range fields, since its setter checks against them; the cursor
        /// returns to 0.
        /// </summary>
        public void Init(float minimum, float maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;

            Seconds = minimum;

            axis = new Axis(minimum, maximum);
        }
    }
}
