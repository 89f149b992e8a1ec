/*
 * Lets the user drag a selection across a waveform and reports it as a pair of source positions,
 * while a mode switches the palette and the selection behaviour. Mouse coordinates become
 * fractions of the width, from 0 to 1, held in the inherited start and stop fields. On release,
 * the ordered pair goes through peaks.FractionToSourcePosition and out through SelectionChanged.
 * Init must supply the peaks before any selection can start. A second, extra range is kept aside
 * and shown only in UnfocusedDefault mode.
 */
using System.Windows.Forms;
using System.Drawing;

using Minolio.SoundProcessor.GUI.Templates;

namespace Minolio.SoundProcessor.GUI.Components
{
    internal class WaveCanvas : WaveCanvasTemplate
    {
        public event SelectionEventHandler SelectionChanged;
        
        /// <summary>
        /// The smaller fraction is converted into srcStart and the larger into srcStop.
        /// </summary>
        public delegate void SelectionEventHandler(int srcStart, int srcStop);
        
        private WaveCanvasMode mode;
        public WaveCanvasMode Mode
        {
            set
            {
                mode = value;
                
                // Besides recolouring, the two default modes rewrite the selection, while the
                // negative modes keep whatever range is current.
                switch (value)
                {
                    case WaveCanvasMode.FocusedDefault:
                        
                        this.waveColor = ControlPaint.Light(Color.Blue);
                        this.selectionColor = Color.FromArgb(192, 192, 192);
                        this.selectionBackColor = Color.Gray;
                        
                        // Entering the focused mode clears both the visible range and the extra
                        // range.
                        this.start = this.stop = 0.0f;
                        this.extraStart = this.extraStop = 0.0f;
                        
                        break;
                        
                    case WaveCanvasMode.UnfocusedDefault:
                        
                        this.waveColor = Color.FromArgb(192, 192, 192);
                        this.selectionColor = Color.FromArgb(96, 96, 96);
                        this.selectionBackColor = Color.FromArgb(192, 192, 192);
                        
                        // The unfocused mode displays the extra range in place of the user's own.
                        this.start = extraStart;
                        this.stop = extraStop;
                        
                        break;
                        
                    case WaveCanvasMode.Drawing:
                        
                        this.waveColor = Color.FromArgb(192, 192, 192);
                        this.selectionColor = ControlPaint.Light(Color.Blue);
                        this.selectionBackColor = Color.White;
                        
                        break;
                        
                    case WaveCanvasMode.Saving:
                        
                        this.waveColor = Color.FromArgb(192, 192, 192);
                        this.selectionColor = Color.Red;
                        this.selectionBackColor = Color.White;
                        
                        break;
                        
                        
                    case WaveCanvasMode.Recognition:
                        
                        this.waveColor = Color.FromArgb(192, 192, 192);
                        this.selectionColor = Color.Green;
                        this.selectionBackColor = Color.White;
                        
                        break;
                }
                
                this.Invalidate();
            }
            
            get { return mode; }
        }

        public WaveCanvas()
        {
            Cursor = Cursors.IBeam;
            // Goes through the setter, so colours are assigned and both ranges are cleared at
            // construction.
            Mode = WaveCanvasMode.FocusedDefault;
        }
        
        protected virtual void OnSelectionChanged(int startIndex, int stopIndex)
        {
            if (SelectionChanged != null)
                SelectionChanged(startIndex, stopIndex);
        }
        
        public void Init(AudioEngine.Components.Peaks peaks)
        {
            this.peaks = peaks;
        }
        
        public void ResetSelection()
        {
            start = 0.0f;
            stop = 0.0f;
        }
        
        /// <summary>
        /// True between a left press accepted by OnMouseDown and the matching release. Moves and
        /// releases are ignored otherwise.
        /// </summary>
        bool inSelection = false;
        
        /// <summary>
        /// The range shown in UnfocusedDefault, stored as ordered fractions.
        /// </summary>
        float extraStart = 0.0f, extraStop = 0.0f;
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (peaks == null)
                return;

            // Only the positive modes accept a new selection, so a press in Drawing, Saving or
            // Recognition is ignored. An accepted press sets a zero-width range at the cursor.
            if (e.Button == MouseButtons.Left && e.X < Width && mode > 0)
            {
                // Dividing by Width - 1 maps the last pixel to 1.0. With Width 501, X 250 gives
                // 0.5.
                start = (float)e.X / (Width - 1);
                stop = (float)e.X / (Width - 1);
                
                inSelection = true;
            }
        }
        
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            if (e.Button == MouseButtons.Left && inSelection)
            {
                stop = (float)e.X / (Width - 1);

                // Dragging past either edge is clamped, so the range stays within 0 to 1.
                if (stop > 1) stop = 1.0f;
                if (stop < 0) stop = 0.0f;

                Invalidate();
            }
        }
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            
            if (e.Button == MouseButtons.Left && inSelection)
            {
                inSelection = false;
                
                Invalidate();
                
                // A click without a drag leaves start equal to stop and raises nothing.
                if (start != stop && SelectionChanged != null)
                {
                    // The drag may run right to left, so the smaller fraction is taken as the
                    // start.
                    int startIndex = peaks.FractionToSourcePosition(start < stop ? start : stop);
                    int stopIndex = peaks.FractionToSourcePosition(start < stop ? stop : start);
                    
                    OnSelectionChanged(startIndex, stopIndex);
                }
            }
        }
        
        public void InitSelection(float start, float stop)
        {
            if (start < stop)
            {
                this.start = start;
                this.stop = stop;
            }
            else
            {
                this.start = stop;
                this.stop = start;
            }
            
            Invalidate();
        }
        
        public void InitExtraSelection(float start, float stop)
        {
            if (start < stop)
            {
                this.extraStart = start;
                this.extraStop = stop;
            }
            else
            {
                this.extraStart = stop;
                this.extraStop = start;
            }
            
            // Re-applying the current mode copies the new range into the visible one. In other
            // modes the range is only stored.
            if (mode == WaveCanvasMode.UnfocusedDefault)
                Mode = WaveCanvasMode.UnfocusedDefault;
        }
        
        /// <summary>
        /// OnMouseDown tests the sign of these values: positive modes allow mouse selection and
        /// negative ones do not.
        /// </summary>
        public enum WaveCanvasMode
        {
            FocusedDefault = +1,
            UnfocusedDefault = +2,
            
            Drawing = -1,
            Saving = -2,
            Recognition = -3
        }
    }
}
