/*
 * A track bar that paints a progress fill before its own drawing, red while paused and black
 * otherwise, updated through DrawStatus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.View.Components
{
    using Minolio.SoundProcessor.View.Primitives;
    internal class AutoPauseTrackBar : TrackBar
    {
        #region FIELDS
        private int progress;
        private bool paused;
        #endregion

        #region CTOR
        public AutoPauseTrackBar()
        {
            Width = 100;

            ColorBeforeThumb = Color.Blue;
        }

        #endregion

        #region METHODS
        public void DrawStatus(float progress, bool paused)
        {
            this.paused = paused;
            // Fraction to pixels: progress 0.5 on a 100-wide bar gives (int)(0.5 * 97) = 48, and
            // the fill starts at x = 1.
            this.progress = (int)(progress * (Width - 3));
            Invalidate();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.FillRectangle(paused ? Brushes.Red : Brushes.Black, 1, 0, progress, Height);

            base.OnPaint(e);
        }
        #endregion
    }
}
