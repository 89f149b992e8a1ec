/*
 * A button that cannot be selected and is skipped by Tab, so clicking it leaves focus unchanged.
 */
using System.Windows.Forms;

namespace Minolio.SoundProcessor.GUI.Primitives
{
    public class Button : System.Windows.Forms.Button
    {
        public Button()
            : base()
        {
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }
    }
}
