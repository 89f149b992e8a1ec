/*
 * Renders waveform peaks as stacked horizontal bands, one per channel, with a selected span drawn
 * on a darker backdrop and its samples in a lighter color. Derived controls set peaks, start and
 * stop; start and stop are fractions of the width from 0 to 1, in either order. Drawing uses the
 * base canvas sequence of InitDrawing, tool groups and DeinitDrawing.
 */
using System.Drawing;

using Minolio.SoundProcessor.AudioEngine.Components;
using Minolio.SoundProcessor.GUI.Primitives;

namespace Minolio.SoundProcessor.GUI.Templates
{
    internal class WaveCanvasTemplate : Canvas
    {
        protected Peaks peaks;
        protected float start;
        protected float stop;
        protected Color waveColor;
        protected Color selectionColor;
        protected Color selectionBackColor;

        public WaveCanvasTemplate() : base()
        {
            BackColor = Color.White;
            waveColor = System.Windows.Forms.ControlPaint.Light(Color.Blue);
            selectionColor = Color.FromArgb(192, 192, 192);
            selectionBackColor = Color.Gray;
            Margin = new System.Windows.Forms.Padding(0);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // With no peaks nothing is drawn at all, not even the background.
            if (peaks == null)
            {
                return;
            }

            InitDrawing(BackColor);

            float startOffset, endOffset; // in fractions

            // Ordering the ends lets a selection dragged right to left draw the same as one
            // dragged left to right.
            if (start < stop)
            {
                startOffset = start;
                endOffset = stop;
            }
            else
            {
                startOffset = stop;
                endOffset = start;
            }

            SetPenColor(selectionBackColor);
            InitTool(Tool.Quads);
            // Y from -1 to 1 covers the full height, so the selection quad spans every channel
            // band.
            Draw(startOffset, -1);
            Draw(startOffset, 1);
            Draw(endOffset, 1);
            Draw(endOffset, -1);
            DeinitTool();

            InitTool(Tool.Lines);
            float samplePos = 0, prevSamplePos = 0, positiveAvg = 0, negativeAvg = 0;
            float valuePositive, valueNegative;
            // Each channel gets a band of this height in the -1 to 1 range, e.g. 2 for mono and 1
            // for stereo.
            float channelOffset = 2f / peaks.Channels;

            for (int k = 0; k < peaks.Channels; k++) // channels
            {
                // Peaks are interleaved by channel: j steps over frames and j + k picks channel k,
                // so each channel walks every Channels-th entry.
                for (int j = 0; j < peaks[0].Length; j += peaks.Channels) // peaks
                {
                    samplePos = (float)j / (peaks[0].Length - 1);

                    if (samplePos >= startOffset && samplePos <= endOffset)
                    {
                        SetPenColor(selectionColor);
                    }
                    else
                    {
                        SetPenColor(waveColor);
                    }

                    // Scales the peak into the band and shifts it to the band's center: with 2
                    // channels the centers are 0.5 and -0.5, and a peak of 1 reaches 1.0 for
                    // channel 0.
                    valuePositive = peaks[0][j + k] / peaks.Channels + 1f - channelOffset / 2f - channelOffset * k;
                    valueNegative = peaks[1][j + k] / peaks.Channels + 1f - channelOffset / 2f - channelOffset * k;

                    Draw(samplePos, valuePositive);
                    Draw(samplePos, valueNegative);

                    // j restarts at 0 for every channel, so this check keeps a connector from
                    // joining the last column of one channel to the first of the next.
                    if (samplePos != 0)
                    {
                        Draw(prevSamplePos, negativeAvg); //connecting
                        Draw(samplePos, valueNegative);

                        // positiveAvg and negativeAvg hold the previous column's top and bottom,
                        // so these diagonals close the gap when adjacent columns do not overlap.
                        if (positiveAvg > valueNegative)
                        {
                            Draw(prevSamplePos, positiveAvg);
                            Draw(samplePos, valueNegative);
                        }

                        if (negativeAvg < valuePositive)
                        {
                            Draw(prevSamplePos, negativeAvg);
                            Draw(samplePos, valuePositive);
                        }
                    }

                    prevSamplePos = samplePos;
                    positiveAvg = valuePositive;
                    negativeAvg = valueNegative;
                }
            }

            DeinitTool();

            //Draw channel separators
            SetPenColor(Color.Black);
            InitTool(Tool.Lines);

            for (int j = 0; j < peaks.Channels - 1; j++)
            {
                // Separators sit between bands; with 2 channels the single line falls at y 0.
                Draw(0f, 1f - channelOffset - channelOffset * j);
                Draw(1f, 1f - channelOffset - channelOffset * j);
            }

            DeinitTool();

            //Draw Midline
            SetPenColor(Color.DimGray);
            InitTool(Tool.Lines);

            for (int j = 0; j < peaks.Channels; j++)
            {
                // Uses the same center formula as the peaks, marking each band's zero level.
                Draw(0f, 1f - channelOffset / 2f - channelOffset * j);
                Draw(1f, 1f - channelOffset / 2f - channelOffset * j);
            }

            DeinitTool();
            DeinitDrawing();
        }
    }
}
