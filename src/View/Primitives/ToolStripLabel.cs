/*
 * A tool strip label with a transparent background so the strip shows through.
 */
namespace Minolio.SoundProcessor.View.Primitives
{
    internal class ToolStripLabel : System.Windows.Forms.ToolStripLabel
    {
        #region CTOR
        public ToolStripLabel()
            : base()
        {
            this.BackColor = System.Drawing.Color.Transparent;
        }


        #endregion
    }
}
