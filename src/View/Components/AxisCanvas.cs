/*
 * A 20-pixel strip that draws a time axis through TimeAxisRenderer and shades everything left of a
 * cursor. DrawAxis replaces the renderer and DrawCursor stores a clamped fraction, and both
 * repaint at once. OnPaint draws the axis first, then the translucent cursor overlay on top.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.View.Components
{
    using Minolio.SoundProcessor.View.Primitives;
    internal class AxisCanvas : PictureBox
    {
        #region FIELDS & PROPS
        public float CursorPosition { get { return cursorPosition; } }

        private Brush cursorBrush;
        private Brush markerBrush;

        private TimeAxisRenderer axisRenderer;

        private float cursorPosition;

        #endregion

        #region CTOR
        public AxisCanvas()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            cursorBrush = new SolidBrush(Color.FromArgb(125, Color.Black));
            markerBrush = new SolidBrush(Color.FromArgb(100, Color.Red));
            Height = 20;
        }
        #endregion //CTOR

        #region METHODS
        #region /// DRAW ///
        public void DrawAxis(float minimum, float maximum)
        {
            axisRenderer = new TimeAxisRenderer(minimum, maximum);
            Refresh();
        }

        public void DrawCursor(float cursorPosition)
        {
            // Clamps to 0..1, so -0.2 becomes 0 and 1.3 becomes 1; the fraction is later scaled by
            // the width.
            if (cursorPosition < 0)
            {
                this.cursorPosition = 0;
            }
            else if (cursorPosition > 1)
            {
                this.cursorPosition = 1;
            }
            else
            {
                this.cursorPosition = cursorPosition;
            }
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Before the first DrawAxis there is no renderer, so only the cursor shade is drawn.
            if (axisRenderer != null)
            {
                axisRenderer.Draw(e.Graphics, Width - 1, Height - 1);
            }
            // With Width 201 and cursor 0.25, the shaded band is 0.25 * 200 = 50 pixels wide.
            e.Graphics.FillRectangle(cursorBrush, 0, 0, cursorPosition * (Width - 1), Height);

        }

        #endregion

        #endregion //METHODS
    }
}
