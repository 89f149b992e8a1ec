/*
 * A bottom-docked tool strip, built on the grip-less ToolStrip because of the inner using, that
 * creates a padded Comments menu item with an icon and exposes it publicly.
 */
using System.Windows.Forms;

namespace Minolio.SoundProcessor.View.Components
{
    using Minolio.SoundProcessor.View.Primitives;
    using Properties;
    internal class BottomMenu : ToolStrip
    {
        #region FIELDS
        public System.Windows.Forms.ToolStripMenuItem CommentsItem;
        #endregion

        public BottomMenu()            
        {
            Dock = DockStyle.Bottom;

            CommentsItem = new System.Windows.Forms.ToolStripMenuItem("Comments", Resources.icon_settingsthree_gears_16);
            CommentsItem.Padding = new Padding(4);
        }
    }
}
