/*
 * Builds a toolstrip docked to the left edge with a "Something" item whose text runs vertically
 * and whose icon is rotated to match.
 */
using System.Drawing;
using System.Windows.Forms;
using Minolio.SoundProcessor.View.Primitives;

namespace Minolio.SoundProcessor.View.Components
{
	internal class LeftMenu: Primitives.ToolStrip
	{
		public ToolStripMenuItem SomethingItem;
		public LeftMenu()
		{
			Dock=DockStyle.Left;
			
			SomethingItem=new ToolStripMenuItem();
			SomethingItem.Text="Something";
			SomethingItem.Image=Properties.Resources.icon_info_sign_16;
			// Turning the icon by 270 degrees lines it up with the Vertical270 text direction set
			// below.
			SomethingItem.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
			SomethingItem.Padding=new Padding(4);
			SomethingItem.TextDirection=ToolStripTextDirection.Vertical270;
			SomethingItem.ImageScaling=ToolStripItemImageScaling.None;
			SomethingItem.TextImageRelation=TextImageRelation.TextAboveImage;
			SomethingItem.Alignment=ToolStripItemAlignment.Left;
		}
	}
}
