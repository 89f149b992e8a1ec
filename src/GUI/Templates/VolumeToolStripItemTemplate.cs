/*
 * A track bar item that also draws left and right level meters as two horizontal bars. The left
 * bar fills the top half and the right bar the bottom half, black when Focused is set and silver
 * otherwise.
 */
using System.Windows.Forms;
using System.Drawing;

using Minolio.SoundProcessor.GUI.Primitives;

namespace Minolio.SoundProcessor.GUI.Templates
{
    internal class VolumeToolStripItemTemplate : ToolStripTrackBar
    {
        private int
        leftLevel,
        rightLevel;
        
        public VolumeToolStripItemTemplate()
        {
            SelColor = Color.Green;
        }
        
        public void DrawLevels(float leftLevel, float rightLevel)
        {
            // Levels are fractions scaled to pixels, so with Width 100 a level of 0.5 becomes 48.
            this.leftLevel = (int)(leftLevel * (Width - 3));
            this.rightLevel = (int)(rightLevel * (Width - 3));
            
            Invalidate();
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.FillRectangle(Focused ? Brushes.Black : Brushes.Silver, 1, 0, leftLevel, Height / 2);
            e.Graphics.FillRectangle(Focused ? Brushes.Black : Brushes.Silver, 1, Height / 2, rightLevel, Height / 2);
        }
    }
}
