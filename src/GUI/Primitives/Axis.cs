/*
 * Draws a straight axis between two points, with labelled tick marks and smaller unlabelled detail
 * ticks for a value range given in either order. Draw measures the axis length in pixels and asks
 * Interval for a round step of 1, 2 or 5 times a power of ten. It then lists the tick values from
 * the lower to the upper end and places each through DrawMark. DrawMark maps a value to a point by
 * linear interpolation, rotates the axis direction by _angle to get the tick direction, and draws
 * the tick and its label.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;

namespace Minolio.SoundProcessor.GUI.Primitives
{
	/// <summary>
	/// Axis
	/// Дополнительный пакет классов для первичной графики 
	/// </summary>
	internal class Axis
	{
		private double _minValue;
		private double _maxValue;
		/// <summary>
		/// Allowed mantissas of a tick step. For each mantissa, _markMultipliers gives how many
		/// detail ticks fall between two labelled ticks: a step of 2 gets one, and a step of 1 or 5
		/// gets four.
		/// </summary>
		private double[] _markModificators = new double[] { 1, 2, 5 }; 
		private int[] _markMultipliers = new int[] { 4, 1, 4 };

        private float _angle;
        private int _markIndex;
        private int _detailLength;
        private int _markDistance;
        private bool _labelOnOtherSide;
        private bool _labelUpsideDown;
        private bool _gap;
        private Font _font;
        private StringFormat _format;
        private string _toStringFormat;

        public Axis(double minValue, double maxValue)
        {
            // NaN bounds fall back to 0 and 1.
            _minValue = double.IsNaN(minValue) ? 0 : minValue;
            _maxValue = double.IsNaN(maxValue) ? 1 : maxValue;
            _angle = 4.712389f;
            _detailLength = 1;
            _markIndex = 3;
            _markDistance = 30;
            _labelUpsideDown = false;
            _gap = false;
            _labelOnOtherSide = false;
            _font = new Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Pixel);
            _format = new StringFormat();
            _format.Alignment = StringAlignment.Center;
            _toStringFormat = "{0:g5}";
        }

		private double Interval(float realDistance, out bool halving)
		{
            halving = false;

            double range = Math.Abs(_maxValue - _minValue);
            // A range too small to divide returns a step of 1.
            if (range < 4.94e-321)
                return 1;

			// The step that would space ticks _markDistance pixels apart, split into a power of
			// ten and a mantissa in [1, 10).
			double expectedInterval = _markDistance / realDistance * range;

            double exponent = Math.Floor(Math.Log10(expectedInterval));
			double mantissa = Math.Pow(10.0, Math.Log10(expectedInterval) - exponent);
			
			// Finds the bucket the mantissa falls in and moves to the next larger candidate,
			// carrying into the next power of ten after 5. For example, a range of 10 over 300 px
			// expects a step of 1; mantissa 1 lies below 2, so the step becomes 2, which is 60 px.
			int index = _markModificators.Length - 1;
			for(int i = 1; i < _markModificators.Length; i++) 
				if(mantissa < _markModificators[i]) 
				{ 
					index = i - 1;
					break;
				}

			index++;
			if(index == _markModificators.Length) 
			{ 
				index = 0;
				exponent += 1;
			}

			double mark = Math.Pow(10.0, exponent) * _markModificators[index];
			float markLength = (float)(mark / range * realDistance);
			
			// While one step spans more than half the axis, walks back through 5, 2 and 1 of ever
			// smaller powers and flags halving. For example, a range of 10 over 40 px expects 7.5
			// and rounds up to 10 (40 px). That is too long, so it falls back to 5 (20 px).
			while(markLength > realDistance / 2)
			{ 
				halving = true;
				
				index--;
				if(index == -1) 
				{ 
					index = _markModificators.Length - 1;
					exponent--;
				}

				mark = Math.Pow(10.0, exponent) * _markModificators[index];
				markLength = (float)(mark / range * realDistance);
			}

			return (Math.Pow(10.0, exponent) * _markModificators[index]);
		}

		private void DrawMark(Graphics g, double mark, float length, 
			string label, Point labelPosition, Point outer, Point end, out Point endDistance) 
		{
			PointF normal = PointF.Empty;

			PointF e, f;
			// Interpolation runs from e to f, and _labelOnOtherSide swaps which end is which.
			if(_labelOnOtherSide) 
			{ 
				e = end;
				f = outer;
			} 
			else 
			{ 
				e = outer;
				f = end;
			}


			// A value outside the range is pinned to the end it lies beyond, for ascending and
			// descending ranges alike.
			if(_minValue < _maxValue) 
			{ 
				if(mark > _maxValue) 
					normal = f;

				if(mark < _minValue) 
					normal = e;
			} 
			else 
			{ 
				if(mark < _maxValue) 
					normal = f;

				if(mark > _minValue) 
					normal = e;
			}

			double factor, range;

            if (normal.IsEmpty)
            {
                range = _maxValue - _minValue;
                factor = (mark - _minValue) / range;
                // Far-out factors are clamped to ±100 axis lengths. With a zero range the division
                // gives infinity or NaN, so the branch below sets ±100 directly.
                if (Math.Abs(factor) > 100) 
                    factor = 100 * Math.Sign(factor);

                if (range == 0) 
                { 
                    if (mark < _minValue) 
                        factor = -100;
                    else 
                        factor = 100;
                }

                normal = new PointF(e.X + (float)(factor * (f.X - e.X)),
                   e.Y + (float)(factor * (f.Y - e.Y))); 
            }
		
			// Unit vector along the axis, which is then rotated by -_angle to give the tick
			// direction. A zero-length axis keeps the zero vector, so its ticks have no length.
			PointF vec = new PointF(end.X - outer.X, end.Y - outer.Y);

			double length2 = Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
			if(length2 > 0) 
				vec = new PointF((float)(1 / length2 * vec.X), (float)(1 / length2 * vec.Y));

			float normalX = (float)(Math.Cos(-_angle) * vec.X + Math.Sin(-_angle) * vec.Y);
			float normalY = (float)(-Math.Sin(-_angle) * vec.X + Math.Cos(-_angle) * vec.Y);

			PointF vector = new PointF(length * normalX, 
										length * normalY);

			// With _gap set, the tick is centred on the axis instead of starting on it.
			if(_gap) 
			    normal = new PointF(normal.X - vector.X / 2, normal.Y - vector.Y / 2);

			PointF endPoint = new PointF(normal.X + vector.X, 
				normal.Y + vector.Y);

			// With a null Graphics nothing is drawn; only endDistance is computed.
			if(g != null) 
                g.DrawLine(Pens.Black, (int)normal.X, (int)normal.Y, 
					(int)endPoint.X, (int)endPoint.Y);
			
			// The tick vector reversed. A drawn label replaces it with 2.3 times the offset of the
			// label centre from the tick point.
			endDistance = new Point(-(int)vector.X, -(int)vector.Y);

			if(label != "" && g != null) 
			{ 
				SizeF labelSize = g.MeasureString(label, _font);
				
				float dx, dy;
				// The label centre sits past the tick end, pushed out by half the label size along
				// the tick direction. When upside down, it sits on the other side with 3 px extra.
				if(!_labelUpsideDown) 
				{ 
					dx = normal.X + vector.X * 1.2f + 0.5f * normalX * labelSize.Width;
					dy = normal.Y + vector.Y * 1.2f + 0.5f * normalY * labelSize.Height;
				} 
				else 
				{ 
					dx = normal.X - 0.5f * normalX * labelSize.Width - normalX * 3;
					dy = normal.Y - 0.5f * normalY * labelSize.Height - normalY * 3;
				}

				float x1 = dx - labelSize.Width / 2;
				float y1 = dy - labelSize.Height / 2;
				float w = labelSize.Width;
				float h = labelSize.Height;

				RectangleF place = new RectangleF(x1, y1, w, h);

				g.DrawString(label, _font, Brushes.Black, place, _format);
				
				dx -= normal.X;
				dy -= normal.Y;

				dx *= 2.3f;
				dy *= 2.3f;
				endDistance = new Point((int)dx, (int)dy);
			}
		}

		public void Draw(Graphics g, Point startPoint, Point endPoint) 
		{
			g.DrawLine(Pens.Black, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            
			Point inner;
			DrawMark(null, _maxValue, _markIndex, "", new Point(0,0), 
				startPoint, endPoint, out inner);

			Point endMark;
			ArrayList marks = new ArrayList();
			ArrayList details = null;

			if(double.IsNaN(_minValue) || double.IsNaN(_maxValue)) 
                return;

			bool halving;
			int length = (int)Math.Sqrt((startPoint.X - endPoint.X) *
				( startPoint.X - endPoint.X) + ( startPoint.Y - 
				endPoint.Y) * ( startPoint.Y - endPoint.Y));
            
			double mark = Interval(length, out halving);
			// Ticks run from the lower to the upper value, also on a reversed axis.
			double lower = Math.Min(_minValue, _maxValue), upper = Math.Max(_minValue, _maxValue);

			double min = 0;
			// Starts at the first multiple of the step above the lower value; the check that
			// follows steps back one step when the value before it still lies inside the range.
			if(lower > 0) 
				min = (Math.Floor(lower / mark) + 1) * mark;
			else 
				min = -(Math.Floor(-lower / mark) - 1) * mark;

			// Examples with a step of 0.5: lower 0.3 gives 0.5; lower -1.3 first gives -0.5 and
			// steps back to -1.0; lower 0 gives 0.5 and steps back to 0.
			if(min - mark >= lower) 
				min -= mark;

			marks = new ArrayList();
			if(mark < 0) 
				return;

			double helpMark = min;
			int s = 0;
			// At most 4999 tick values are listed, which bounds the loop for tiny steps or huge
			// ranges.
			while(helpMark <= upper && (s = s + 1) < 5000) 
			{ 
				marks.Add(helpMark);
				helpMark += mark;
			}

			details = null;
			// When Interval had to shrink the step, only the first and last ticks are labelled,
			// and the ticks between them become detail ticks.
			if(halving) 
			{ 
				details = new ArrayList();
				if(marks.Count > 2) 
				{ 
					for(int i = 1; i < marks.Count - 1; i++)
						details.Add(marks[i]);
				}
				marks = new ArrayList() { marks[0], marks[marks.Count - 1]};
			}

			if(details == null) 
			{ 
				details = new ArrayList();
				
				int length1 = (int)Math.Sqrt((startPoint.X - endPoint.X) *
					(startPoint.X - endPoint.X) + (startPoint.Y - endPoint.Y) * 
								  (startPoint.Y - endPoint.Y));
				details = new ArrayList();
				bool halv;
				// Same input as the first call, so mark1 equals the step of the labelled ticks.
				double mark1 = Interval(length1, out halv);

				int subdivisions = 0;

				if(_markMultipliers.Length != _markModificators.Length) 
					return;
				
				if(mark1 > 0) { 
				// Subdivisions come from the step's mantissa: a step of 1 or 5 is cut into 5 parts
				// and a step of 2 into 2. For example, a step of 0.5 gives detail ticks 0.1 apart.
				double mantissa = Math.Pow(10.0, Math.Log10(mark1) - 
					Math.Floor(Math.Log10(mark1)));

				for(int i = 0; i < _markModificators.Length; i ++) 
					if(Math.Abs(mantissa - _markModificators[i]) < 0.001) 
						subdivisions = _markMultipliers[i] + 1;
				}

				double subStep = mark1 / subdivisions;

				if(marks.Count > 0) 
				{ 
					// Adds detail ticks below the first labelled tick down to the lower value.
					double current = (double)marks[0] - subStep;
					while(current > lower) 
					{ 
						details.Add(current);
						current -= subStep;
					}					
				}

				for(int i = 0; i < marks.Count; i++) 
				{ 
					// Detail ticks after each labelled tick, skipping any that lie past the upper
					// end.
					for(int j = 1; j < subdivisions; j++) 
					{ 
						double d = (double)marks[i] + j * subStep;
						if(d <= upper) 
							details.Add(d);
					}					
				}
			}

			inner = new Point(0, 0);

			if(marks.Count > 0) 
			{ 
				for(int i = 0; i < marks.Count; i++) 
				{ 
					double markValue = (double)marks[i];
					// Rounds tiny residues left by repeated addition to 0 before formatting with
					// five significant digits.
					if(Math.Abs(markValue) < 1e-15) 
						markValue = 0;

					StringBuilder sb = new StringBuilder();
					sb.AppendFormat(_toStringFormat, markValue);

					DrawMark(g, (double)marks[i], _markIndex, sb.ToString(), new Point(0,0), 
						startPoint, endPoint, out endMark);

					double a = Math.Sqrt(inner.X * inner.X + inner.Y * inner.Y);
					double b = Math.Sqrt(endMark.X * endMark.X + endMark.Y * endMark.Y);
					if(a < b) 
						inner = endMark;
				}
			}
			// Detail ticks are drawn unlabelled, with length _detailLength instead of _markIndex.
			for(int i = 0; i < details.Count; i++) 
				DrawMark(g, (double)details[i], _detailLength, "", new Point(0,0), 
					startPoint, endPoint, out endMark);
		}
	}
}
