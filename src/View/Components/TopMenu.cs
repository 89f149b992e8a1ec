/*
 * Builds a toolstrip docked to the top edge that holds Open and Save items, each with a 32-pixel
 * icon placed before its caption.
 */
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.View.Primitives;

namespace Minolio.SoundProcessor.View.Components
{
	internal class TopMenu: Primitives.ToolStrip
	{
		public ToolStripMenuItem OpenFileItem;
		public ToolStripMenuItem SaveFileItem;

		public TopMenu()
		{
			Dock=DockStyle.Top;
			
			OpenFileItem=new ToolStripMenuItem();
			OpenFileItem.Text="Open";
			OpenFileItem.Image=Properties.Resources.icon_folder_open_32;
			// ImageScaling None keeps the 32-pixel icon at its own size instead of scaling it to
			// the strip's image scaling size.
			OpenFileItem.ImageScaling=ToolStripItemImageScaling.None;
			OpenFileItem.TextImageRelation=TextImageRelation.ImageBeforeText;
			Items.Add(OpenFileItem);
			
			SaveFileItem=new ToolStripMenuItem();
			SaveFileItem.Text="Save";
			SaveFileItem.Image=Properties.Resources.icon_save_floppy_32;
			SaveFileItem.ImageScaling=ToolStripItemImageScaling.None;
			SaveFileItem.TextImageRelation=TextImageRelation.ImageBeforeText;
			Items.Add(SaveFileItem);
		}
	}
}
