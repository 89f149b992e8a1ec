/*
 * Draws a horizontal time axis along the bottom edge of a drawing surface for an interval in
 * seconds: a baseline, tick marks and time labels spaced on a round step wide enough for the
 * labels to fit. The constructor orders the interval ends, and Draw works out all the layout on
 * each call from the width and height it is given.
 */
using System;
using System.Drawing;

using Minolio.SoundProcessor.Common;

namespace Minolio.SoundProcessor.View.Primitives {
  internal class TimeAxisRenderer {
    #region private members

    double stop;
    double start;
    private int largeTickSize;
    private int smallTickSize;
    private Font font;
    private string timeFormat;

    /// <summary>
    /// Candidate label spacings in seconds, in ascending order; Draw takes the first one that spans
    /// more time than one label's text width.
    /// </summary>
    private double[] largeTimeSteps = 
    new double[] { 1, 5, 10, 30, 60, 5 * 60, 10 * 60, 30 * 60, 60 * 60, 5 * 60 * 60, 10 * 60 * 60, 50 * 60 * 60 };

    #endregion

    #region constructors

    /// <summary>
    /// Создаёт ось времени.
    /// </summary>
    /// <param name="start">Начало отображаемого временного интервала</param>
    /// <param name="stop">Конец отображаемого временного интервала</param>
    public TimeAxisRenderer(
      double start,
      double stop) {

      if(double.IsNaN(start) || double.IsNaN(stop))
        throw new Exception("Incorrect parametrs");

      // Reversed bounds are swapped so that stop - start is never negative.
      if(start < stop) {
        this.start = start;
        this.stop = stop;
      }
      else {
        this.start = stop;
        this.stop = start;
      }

      smallTickSize = 1;
      largeTickSize = 3;
      font = new Font("Tahoma", 8.25F, FontStyle.Bold);
      timeFormat = "HH:mm:ss";
    }
    #endregion

    #region public methods

    /// <summary>
    /// Рисует ось времени.
    /// </summary>
    /// <param name="g">Графика для отрисовки</param>
    /// <param name="width">Ширина</param>
    /// <param name="height">Высота</param>
    public void Draw(
      Graphics g,
      float width,
      float height) {
      g.DrawLine(Pens.Black, 0, height, width, height);
      SizeF textSize = g.MeasureString(timeFormat, font);

      int labelsCount = 1;
      double labelsStep = width;
      // For 600 s over 600 px it is 1.
      double secondsPerPixel = (stop - start) / width;
      foreach(var curr in largeTimeSteps) {
        // Example: 600 s over 600 px is 1 s per pixel; a label 50 px wide needs more than 50 s, so
        // the 60 s step wins and 10 intervals are drawn.
        if(textSize.Width * secondsPerPixel < curr) {
          labelsStep = curr;
          labelsCount = (int)((stop - start) / curr);
          if(labelsCount == 0) {
            labelsCount = 1;
            break;
          }
          break;
        }
      }
      var labelsStepWidth = (float)(labelsStep / secondsPerPixel);
      // The first label sits on the first multiple of the step at or after start: start 95 s with
      // a 60 s step gives 120 s, drawn 25 s worth of pixels from the left edge.
      var labelValue = ((int)Math.Ceiling(start / labelsStep)) * labelsStep;
      var x = (float)((labelValue - start) / secondsPerPixel);
      for(float i = 0; i < labelsCount + 1; i++) {
        g.DrawLine(Pens.Black, x, height - largeTickSize, x, height);
        var labelText = Utils.SecondsToRelativeTimeString(labelValue);
        textSize = g.MeasureString(labelText, font);
        var labelRect = new RectangleF(new PointF(x, height - largeTickSize - textSize.Height), textSize);
        // A label that would run past the width is skipped, but its tick is still drawn.
        if(labelRect.Right <= width)
          g.DrawString(labelText, font, Brushes.Black, labelRect);
        labelValue += labelsStep;
        x += labelsStepWidth;
      }
    }
    #endregion
  }
}
