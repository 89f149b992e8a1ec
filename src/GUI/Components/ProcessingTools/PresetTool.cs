/*
 * Builds a group box with a drop-down preset menu on a tool strip and a panel holding Save and
 * Delete buttons, and relabels them from the active language table. The menu, its items and the
 * buttons are public, so outside code fills the menu, sets its Tag and wires the clicks.
 * RefreshInterface should run only after that, because it reads the Tag and the first drop-down
 * item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Minolio.SoundProcessor.Settings;
using Minolio.SoundProcessor.GUI.Primitives;
using Button = Minolio.SoundProcessor.GUI.Primitives.Button;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    public class PresetTool : GroupBox
    {
        private ToolStrip
        presetMenuContainer;
        
        public ToolStripDropDownButton
        PresetMenu;
        
        private Panel
        buttonsContainer;
        
        public Button
        BSave,
        BDelete;
        
        public PresetTool()
        {
            AutoSize = true;
            Padding = new Padding(10, 5, 10, 5);
            TabStop = false;
            
            PresetMenu = new ToolStripDropDownButton();
            PresetMenu.AutoSize = false;
            PresetMenu.AutoToolTip = false;
            PresetMenu.DisplayStyle = ToolStripItemDisplayStyle.Text;
            PresetMenu.ImageTransparentColor = Color.Magenta;
            PresetMenu.Overflow = ToolStripItemOverflow.Never;
            PresetMenu.Size = new Size(188, 22);
            PresetMenu.TextAlign = ContentAlignment.MiddleLeft;
            
            presetMenuContainer = new ToolStrip();
            presetMenuContainer.GripStyle = ToolStripGripStyle.Hidden;
            presetMenuContainer.Location = new Point(10, 18);
            presetMenuContainer.Padding = new Padding(0);
            presetMenuContainer.RenderMode = ToolStripRenderMode.System;
            presetMenuContainer.Size = new Size(242, 25);
            presetMenuContainer.Items.Add(PresetMenu);
            // Keeps the drop-down button as wide as its strip whenever the strip is resized.
            presetMenuContainer.Resize += delegate (Object sender, EventArgs e)
            {
                PresetMenu.Width = ((ToolStrip)sender).Width;
                
                PresetMenu.DropDown.Stretch = true;
            };
            
            BSave = new Button();
            BSave.Location = new Point(0, 8);
            BSave.Size = new Size(75, 23);
            
            BDelete = new Button();
            // Delete starts disabled, and nothing in this class enables it.
            BDelete.Enabled = false;
            BDelete.Location = new Point(81, 8);
            BDelete.Size = new Size(75, 23);
            
            buttonsContainer = new Panel();
            buttonsContainer.Dock = DockStyle.Top;
            buttonsContainer.Location = new Point(10, 43);
            buttonsContainer.Size = new Size(242, 33);
            buttonsContainer.Controls.Add(BSave);
            buttonsContainer.Controls.Add(BDelete);
            
            // WinForms docks the last-added control first, so the order of these two adds decides
            // their vertical placement among docked controls.
            Controls.Add(buttonsContainer);
            Controls.Add(presetMenuContainer);
        }
        
        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].PT_Presets;
            BSave.Text = Global.Languages[Global.LanguageIndex].MF_Save;
            BDelete.Text = Global.Languages[Global.LanguageIndex].PT_Delete;

            // Tag must already hold a boxed int, or the unboxing throws. A value of 0 marks the
            // unprocessed preset, whose menu label is then redone in the new language.
            if ((int)PresetMenu.Tag == 0)
                PresetMenu.Text = Global.Languages[Global.LanguageIndex].PT_WithoutProcessing;
            
            // Index 0 of the preset list and of the drop-down is treated as the unprocessed
            // preset, so both are renamed too. The menu must hold at least one item.
            Global.Presets[0].Name = Global.Languages[Global.LanguageIndex].PT_WithoutProcessing;
            
            PresetMenu.DropDownItems[0].Text = Global.Languages[Global.LanguageIndex].PT_WithoutProcessing;
        }
    }
}
