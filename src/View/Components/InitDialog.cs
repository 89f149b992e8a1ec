using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Minolio.SoundProcessor.View.Components
{
	public class InitDialog: Form
	{
		private Font bigFont=new Font("Microsoft Sans Serif", 36.0f, FontStyle.Bold, GraphicsUnit.Point, 204);
		private Font middleFont=new Font("Microsoft Sans Serif", 20.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
		private Font littleFont=new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);

		private List<float[]> drawData=new List<float[]>();

		//Свойства
		public string CompanyName;
		public string ProductName;
		public string ProductVersion;
		public string CopyrightString;
		
		/// <summary>
		/// Backing field that the paint handler reads; change it through StatusMessage so the
		/// picture is redrawn.
		/// </summary>
		private string statusMessage;
		public string StatusMessage
		{
			get
			{
				return statusMessage;
			}
		
			set
			{
				statusMessage=value;
				// Refresh repaints synchronously instead of only invalidating, so the new text is
				// drawn before the setter returns.
				body.Refresh();
			}
		}
		
		public Image BannerImage
		{
			get
			{
				return banner.BackgroundImage;
			}
		
			set
			{
				banner.BackgroundImage=value;
				// The banner sits at y=250, just below the initial 250-pixel-high client area, so
				// growing the height to 350 brings it into view.
				ClientSize=new Size(475, 350);
			}
		}

		private Panel banner;
		private PictureBox body;

		public InitDialog()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor=Color.White;
			BackgroundImageLayout=ImageLayout.None;
			ClientSize=new Size(475, 250);
			FormBorderStyle=FormBorderStyle.None;
			ShowInTaskbar=false;
			StartPosition=FormStartPosition.CenterScreen;
			TopMost=true;

			body=new PictureBox();
			body.BackColor=Color.Transparent;
			body.Location=new Point(0, 0);
			body.Size=new Size(475, 250);
			Controls.Add(body);

			banner=new Panel();
			banner.BackColor=Color.White;
			banner.BackgroundImageLayout=ImageLayout.Zoom;
			banner.Cursor=Cursors.Hand;
			banner.Location=new Point(0, 250);
			banner.Size=new Size(475, 100);
			// Any exception from launching the link is caught and ignored.
			banner.Click+=delegate
			{
				try
				{
					System.Diagnostics.Process.Start("http://www.vendor-site.example/");
				}
				catch
				{
				}
			};
			Controls.Add(banner);

			doAnimation();
		}
		
		private void doAnimation()
		{
			Timer updater=new Timer();
			updater.Interval=50;
			Single backColorAlpha=0.0f;
			updater.Tick+=delegate
			{
				// Adding 0.05 every 50 ms reaches 1 after about 20 ticks, roughly one second, and
				// the fill alpha then sits near 1 × 200 = 200 of 255.
				if(backColorAlpha>=1.0f)
				{
					updater.Stop();
				}
				else
				{
					backColorAlpha+=0.05f;
				}
				
				body.Refresh();
			};

			body.Paint+=delegate(Object sender, PaintEventArgs e)
			{
				e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;
				Int32 w=475;
				Int32 h=250;
				
				using(SolidBrush brush=new SolidBrush(Color.FromArgb((Int32)(backColorAlpha * 200.0f), 0, 113, 188)))
				{
					e.Graphics.FillRectangle(brush, 0, 0, w, h);
				}
				
				e.Graphics.DrawString(CompanyName, middleFont, Brushes.White, 16.0f, 19.0f);
				e.Graphics.DrawString(ProductName, bigFont, Brushes.White, 16.0f, 81.0f);
				
				e.Graphics.DrawString(ProductVersion, littleFont, Brushes.White, 375.0f, 150.0f);
				e.Graphics.DrawString(CopyrightString, littleFont, Brushes.White, 16.0f, 200.0f);
				
				e.Graphics.DrawString(statusMessage, littleFont, Brushes.White, 16.0f, 225.0f);
				
				// Subtracting one from the width and height keeps the right and bottom border
				// edges inside the 475×250 area.
				e.Graphics.DrawRectangle(Pens.White, 0, 0, w-1, h-1);
			};

			updater.Start();
		}
	}
}
