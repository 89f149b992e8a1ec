/*
 * Base group box for the processing-tool panels. It auto-sizes around its content with side and
 * bottom padding, and subclasses raise ValueChanged through OnValueChanged when their setting
 * changes.
 */
using System.Windows.Forms;
using Minolio.SoundProcessor.AudioEngine;

namespace Minolio.SoundProcessor.GUI.Components.ProcessingTools
{
    /// <summary>
    /// ProcessingTool
    /// GroupBox for settings
    /// </summary>
    public class ProcessingTool: GroupBox
	{
        public event System.EventHandler ValueChanged;
        
		public ProcessingTool() : base()
		{
            //
            // ProcessingTool
            // 
            this.AutoSize = true;
            this.Padding = new System.Windows.Forms.Padding(5, 0, 5, 5);
		}

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, System.EventArgs.Empty);
        }
     }
}
