/*
 * Builds a toolstrip docked to the right edge with one Processing item whose caption runs
 * vertically (Vertical90) below its icon, and no text is set here.
 */
using System.Windows.Forms;
using Minolio.SoundProcessor.View.Primitives;

namespace Minolio.SoundProcessor.View.Components
{
	internal class RightMenu: Primitives.ToolStrip
	{
		public ToolStripMenuItem ProcessingItem;

		public RightMenu()
		{
			Dock=DockStyle.Right;

			ProcessingItem=new ToolStripMenuItem(Properties.Resources.icon_settingsthree_gears_16);
			ProcessingItem.Padding=new Padding(4);
			ProcessingItem.TextDirection=ToolStripTextDirection.Vertical90;
			ProcessingItem.TextImageRelation=TextImageRelation.ImageAboveText;
			Items.Add(ProcessingItem);
		}
	}
}
