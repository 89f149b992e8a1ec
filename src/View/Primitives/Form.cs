/*
 * Base window that accepts files dropped from the shell and hands their paths to subscribers of
 * DragFilesIntoWindow. DragEnter sets a copy effect only when the payload is a file list.
 */
using System.Windows.Forms;
using static Minolio.SoundProcessor.Common.Handlers;

namespace Minolio.SoundProcessor.View.Primitives {
  internal class Form: System.Windows.Forms.Form {
    #region constructors

    public Form() {
      AllowDrop = true;

      DragEnter += delegate( 
        object sender, 
        DragEventArgs e ) {
        if(e.Data.GetDataPresent(DataFormats.FileDrop))
          e.Effect = DragDropEffects.Copy;
      };

      DragDrop += delegate( 
        object sender, 
        DragEventArgs e ) {
        var filePath = (string[]) e.Data.GetData( DataFormats.FileDrop );
        OnDragFilesIntoWindow(filePath);
      };
    }
    #endregion

    #region protected events

    public event DragFilesIntoWindowHandler DragFilesIntoWindow;

    /// <summary>
    /// Raises the event only when a handler is attached, passing the dropped paths as one array.
    /// </summary>
    protected virtual void OnDragFilesIntoWindow(string[] filePaths) {
      if(DragFilesIntoWindow != null)
        DragFilesIntoWindow(filePaths);
    }
    #endregion

  }
}
