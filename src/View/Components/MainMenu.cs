/*
 * Builds the menu bar and adds File (open, save, properties, a separator, exit), Language and Help
 * (a Links submenu holding the official-site item, then About) to its items. It also creates a
 * Tools menu that holds Processing. Every item gets only an icon here and no text, and each one is
 * a public field that outside code can reach.
 */
using System.Windows.Forms;

namespace Minolio.SoundProcessor.View.Components
{
	internal class MainMenu: MenuStrip
	{
		//Переменные
		public ToolStripMenuItem FileMenu;
		public ToolStripMenuItem LanguageMenu;
		public ToolStripMenuItem ToolsMenu;
		public ToolStripMenuItem HelpMenu;
		
		public ToolStripMenuItem OpenFileItem;
		public ToolStripMenuItem SaveFileItem;
		public ToolStripMenuItem FilePropertiesItem;
		public ToolStripMenuItem ExitItem;
		
		public ToolStripMenuItem ProcessingItem;
		
		public ToolStripMenuItem LinksItem;
		public ToolStripMenuItem OfficialSiteItem;
		
		public ToolStripMenuItem AboutItem;
		
		public MainMenu(): base()
		{
			FileMenu=new ToolStripMenuItem();
			// Each item is built with the image-only constructor, so it shows no caption until its
			// Text is assigned.
			OpenFileItem=new ToolStripMenuItem(Properties.Resources.icon_folder_open_16);
			FileMenu.DropDownItems.Add(OpenFileItem);
			SaveFileItem=new ToolStripMenuItem(Properties.Resources.icon_save_floppy_16);
			FileMenu.DropDownItems.Add(SaveFileItem);
			FilePropertiesItem=new ToolStripMenuItem(Properties.Resources.icon_details_16);
			FileMenu.DropDownItems.Add(FilePropertiesItem);
			FileMenu.DropDownItems.Add(new ToolStripSeparator());
			ExitItem=new ToolStripMenuItem(Properties.Resources.icon_exit_16);
			FileMenu.DropDownItems.Add(ExitItem);
			Items.Add(FileMenu);
			
			LanguageMenu=new ToolStripMenuItem();
			Items.Add(LanguageMenu);
			
			ToolsMenu=new ToolStripMenuItem();
			ProcessingItem=new ToolStripMenuItem(Properties.Resources.icon_settingsthree_gears_16);
			ToolsMenu.DropDownItems.Add(ProcessingItem);
			
			HelpMenu=new ToolStripMenuItem();
			LinksItem=new ToolStripMenuItem(Properties.Resources.icon_link_16);
			HelpMenu.DropDownItems.Add(LinksItem);
			OfficialSiteItem=new ToolStripMenuItem(Properties.Resources.icon_link_16);
			// OfficialSiteItem sits one level deeper, inside the Links dropdown rather than
			// directly under Help.
			LinksItem.DropDownItems.Add(OfficialSiteItem);
			AboutItem=new ToolStripMenuItem(Properties.Resources.icon_info_sign_16);
			HelpMenu.DropDownItems.Add(AboutItem);

			Items.Add(HelpMenu);
		}
	}
}
