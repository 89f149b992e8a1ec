/*
 * Delegate signatures for audio buffer callbacks and for files dropped onto a window.
 */
namespace Minolio.SoundProcessor.Common {
	class Handlers {
		public delegate void StreamDataHandler(float[] data, int dataLength, long streamPosition);
		public delegate void DragFilesIntoWindowHandler(string[] filePaths);
	}
}
