/*
 * A drop-in tool strip whose move grip is always hidden.
 */
namespace Minolio.SoundProcessor.View.Primitives
{
    internal class ToolStrip : System.Windows.Forms.ToolStrip
    {
        #region CLASS CTOR
        public ToolStrip()
        {
            this.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        }

        #endregion
    }
}
