/*
 * Track bar that paints a left level bar in its top half and a right one in its bottom half,
 * underneath the normal track drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.View.Primitives;

namespace Minolio.SoundProcessor.View.Components
{
	internal class VolumeTrackBar: Primitives.TrackBar
	{
		private Int32 leftLevel;
		private Int32 rightLevel;
		
		public VolumeTrackBar(): base()
		{
			ColorBeforeThumb=Color.Green;
			Width=100;
		}
		
		public void DrawLevels(float leftLevel, float rightLevel)
		{
			// Levels scale against Width - 3 pixels, so with the default width of 100 a level of
			// 0.5 gives (Int32)(0.5 × 97) = 48 pixels.
			this.leftLevel=(Int32)(leftLevel * (Width - 3));
			this.rightLevel=(Int32)(rightLevel * (Width - 3));
			Invalidate();
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.Black, 1, 0, leftLevel, Height / 2);
			e.Graphics.FillRectangle(Brushes.Black, 1, Height / 2, rightLevel, Height / 2);
			base.OnPaint(e);
		}
	}
}
