/*
 * A tool strip button that never shows an automatic tooltip from its text.
 */
namespace Minolio.SoundProcessor.View.Primitives
{
    internal class ToolStripButton : System.Windows.Forms.ToolStripButton
    {
        #region CLASS CTOR
        public ToolStripButton()
            : base()
        {
            AutoToolTip = false;
        }

        #endregion
    }
}
