/*
 * Hosts any Windows Forms control in a tool strip, sizing itself automatically to it.
 */
namespace Minolio.SoundProcessor.View.Primitives
{
    internal class ToolStripControlHost : System.Windows.Forms.ToolStripControlHost
    {
        public ToolStripControlHost(System.Windows.Forms.Control control)
            : base(control)
        {
            this.AutoSize = true;
        }
    }
}
