/*
 * Subclasses the WinForms list view, adding no members or behaviour.
 */
using System.Windows.Forms;


namespace Minolio.SoundProcessor.GUI.Primitives
{
    internal class ListView : System.Windows.Forms.ListView
    {
        public ListView() : base()
        {
        }
    }
}
