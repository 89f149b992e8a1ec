/*
 * A tool-strip track bar that paints a filled bar over its base drawing, sized by DrawSeconds and
 * coloured by focus and a red flag.
 */
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.AudioEngine.Sources;
using Minolio.SoundProcessor.Settings;
using Minolio.SoundProcessor.GUI.Primitives;

namespace Minolio.SoundProcessor.GUI.Templates
{
    class AutoPauseToolStripItemTemplate : ToolStripTrackBar
    {
        int secondsWidth;
        bool red;

        public AutoPauseToolStripItemTemplate()
        {
            SelColor = Color.Blue;
        }

        public void DrawSeconds(float seconds, bool red)
        {
            this.red = red;
            // The seconds value acts as a fraction of the width minus 3, so 0.5 with Width 103
            // gives a 50-pixel bar.
            secondsWidth = (int)(seconds * (Width - 3));
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The bar is red when focused and flagged red, black when focused otherwise, and
            // silver when not focused.
            e.Graphics.FillRectangle(Focused ? red ? Brushes.Red : Brushes.Black : Brushes.Silver, 1, 0,  secondsWidth, Height);
        }
    }
}
