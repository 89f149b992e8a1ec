/*
 * Lays out a fixed 262 by 37 panel with public Apply and Reset buttons that callers wire up, Apply
 * on the left and Reset 6 pixels to its right.
 */
using System.Windows.Forms;
using System.Drawing;
using Minolio.SoundProcessor.GUI.Primitives;
using Minolio.SoundProcessor.Settings;
using Button = Minolio.SoundProcessor.GUI.Primitives.Button;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    public class ApplyResetPanel : Panel  
    {
		public Button BApply;
        public Button BReset;

        public ApplyResetPanel()
            : base()
        {
            Margin = new Padding(0);
            Size = new Size(262, 37);

            BReset = new Button();
            BReset.Location = new Point(91, 6);
            BReset.Size = new Size(75, 23);

            BApply = new Button();
            BApply.Location = new Point(10, 6);
            BApply.Size = new Size(75, 23);

            Controls.Add(BReset);
            Controls.Add(BApply);
        }

        /// <summary>
        /// Relabels both buttons from the current language; call again after the language index
        /// changes.
        /// </summary>
        public void RefreshInterface()
        {
            BApply.Text = Global.Languages[Global.LanguageIndex].PT_Apply;
            BReset.Text = Global.Languages[Global.LanguageIndex].PT_Reset ;
        }
    }
}
