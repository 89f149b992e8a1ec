/*
 * Draws one waveform per channel on an OpenGL-backed canvas, with a selection rectangle behind it.
 * Each channel array holds value pairs, drawn as vertical strokes spread from time 0 to time 1.
 * The vertical range from -1 to 1 is split into equal bands, one per channel, starting from the
 * top. DrawPeaks and DrawSelection store new data or a clamped selection and then invalidate, and
 * OnPaint redraws everything from those fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Minolio.SoundProcessor.View.Primitives;

namespace Minolio.SoundProcessor.View.Components
{
	internal class WaveCanvas: OpenGLCanvas
	{
		//Переменные
		private List<Single[]> peaks;
		
		private Single selectionStart;
		public Single SelectionStart
		{
			get
			{
				return selectionStart;
			}
		}
		
		private Single selectionStop;
		public Single SelectionStop
		{
			get
			{
				return selectionStop;
			}
		}
		
		public Color WaveColor;
		public Color SelectedWaveColor;
		public Color SelectionBackColor;
		
		public WaveCanvas(): base()
		{
			BackColor=Color.White;
			WaveColor=ControlPaint.Light(Color.Blue);
			SelectedWaveColor=Color.FromArgb(192, 192, 192);
			SelectionBackColor=Color.Gray;
			Margin=new Padding(0);
			peaks=new List<Single[]>();
			// Starts with one channel holding a single zero pair, so before any data arrives the
			// canvas shows one flat stroke at time 0 in a single full-height band.
			peaks.Add(new Single[2]);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(peaks==null)
			{
				return;
			}
			
			InitDrawing(BackColor);
			Single start;
			Single stop;
			
			if(selectionStart < selectionStop)
			{
				start=selectionStart;
				stop=selectionStop;
			}
			else
			{
				start=selectionStop;
				stop=selectionStart;
			}
			
			SetPenColor(SelectionBackColor);
			InitTool(Tool.Quads);
			Draw(start, -1.0f);
			Draw(start, 1.0f);
			Draw(stop, 1.0f);
			Draw(stop, -1.0f);
			DeinitTool();
			
			InitTool(Tool.Lines);
			Single prevTime=0.0f;
			Single prevY1=0.0f;
			Single prevY2=0.0f;
			Single y1;
			Single y2;
			// With two channels bandHeight is 1, so channel 0 is centred at 1 - 0.5 = 0.5 and
			// channel 1 at -0.5. Each value is divided by the channel count, so a full-scale ±1
			// fills ±0.5 of its band.
			Single bandHeight=2.0f / peaks.Count;
			
			for(Int32 channelNumber=0; channelNumber < peaks.Count; channelNumber++)
			{
				// The loop steps two at a time and reads index framesNumber + 1, so every channel
				// array must hold an even number of values.
				for(Int32 framesNumber=0; framesNumber < peaks[channelNumber].Length; framesNumber+=2)
				{
					// Each array holds min/max pairs, so the last pair lands at time 1; a single
					// pair stays at time 0.
					Single time=(Single)framesNumber / Math.Max(peaks[channelNumber].Length - 2, 1);
					
					// After ResetSelection both start and stop are 0, so only pairs at time 0 take
					// the selected colour.
					if(time >= start && time <= stop)
					{
						SetPenColor(SelectedWaveColor);
					}
					else
					{
						SetPenColor(WaveColor);
					}
					
					y1=peaks[channelNumber][framesNumber] / peaks.Count + 1.0f - bandHeight / 2.0f - bandHeight * channelNumber;
					y2=peaks[channelNumber][framesNumber + 1] / peaks.Count + 1.0f - bandHeight / 2.0f - bandHeight * channelNumber;
					Draw(time, y1);
					Draw(time, y2);
					
					// Every channel starts again at time 0, so it is never joined to the previous
					// channel's last point. Each later pair links to the previous pair's second
					// value and adds extra links where the two strokes do not overlap.
					if(time != 0.0f)
					{
						Draw(prevTime, prevY2);
						Draw(time, y2);
						
						if(prevY1 > y2)
						{
							Draw(prevTime, prevY1);
							Draw(time, y2);
						}

						if(prevY2 < y1)
						{
							Draw(prevTime, prevY2);
							Draw(time, y1);
						}
					}
					
					prevTime=time;
					prevY1=y1;
					prevY2=y2;
				}
			}
			
			DeinitTool();
			SetPenColor(Color.Black);
			
			InitTool(Tool.Lines);
			
			// Black lines mark the borders between neighbouring bands, so there is one fewer line
			// than the channel count.
			for(Int32 channelNumber=0; channelNumber < peaks.Count - 1; channelNumber++)
			{
				Draw(0.0f, 1.0f - bandHeight - bandHeight * channelNumber);
				Draw(1.0f, 1.0f - bandHeight - bandHeight * channelNumber);
			}
			
			DeinitTool();
			SetPenColor(Color.DimGray);
			
			InitTool(Tool.Lines);
			
			for(Int32 channelNumber=0; channelNumber < peaks.Count; channelNumber++)
			{
				Draw(0.0f, 1.0f - bandHeight / 2.0f - bandHeight * channelNumber);
				Draw(1.0f, 1.0f - bandHeight / 2.0f - bandHeight * channelNumber);
			}
			
			DeinitTool();
			DeinitDrawing();
		}
		
		public void DrawPeaks(List<Single[]> peaks)
		{
			if(peaks==null)
			{
				return;
			}
		
			this.peaks=peaks;
			Invalidate();
		}
		
		public void DrawPeaks(List<Single[]> peaks, Color waveColor)
		{
			this.peaks=peaks;
			WaveColor=waveColor;
			Invalidate();
		}
		
		public void DrawSelection(Single selectionStart, Single selectionStop)
		{
			DrawSelection(selectionStart, selectionStop, SelectedWaveColor, SelectionBackColor);
		}
		
		public void DrawSelection(Single selectionStart, Single selectionStop, Color selectedWaveColor, Color selectionBackColor)
		{
			// Ordering and then clamping to [0, 1] means DrawSelection(1.4, 0.3) stores a start of
			// 0.3 and a stop of 1.
			this.selectionStart=Math.Min(selectionStart, selectionStop);
			
			if(this.selectionStart < 0.0f)
			{
				this.selectionStart=0.0f;
			}
			
			if(this.selectionStart > 1.0f)
			{
				this.selectionStart=1.0f;
			}
			
			this.selectionStop=Math.Max(selectionStart, selectionStop);
			
			if(this.selectionStop < 0.0f)
			{
				this.selectionStop=0.0f;
			}
			
			if(this.selectionStop > 1.0f)
			{
				this.selectionStop=1.0f;
			}
			
			SelectedWaveColor=selectedWaveColor;
			SelectionBackColor=selectionBackColor;
			Invalidate();
		}
		
		public void ResetSelection()
		{
			selectionStart=0.0f;
			selectionStop=0.0f;
			Invalidate();
		}
	}
}
