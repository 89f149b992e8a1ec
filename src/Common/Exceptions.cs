/*
 * Three Exception subclasses that only pass a message to the base, naming audio-device trouble,
 * low disk space and unsupported file formats.
 */
using System;


namespace Minolio.SoundProcessor.Common {
	class AudioDeviceProblemException : Exception {
		public AudioDeviceProblemException(string message) : base(message) {
		}
	}

	class InsufficientDiskSpaceException : Exception {
		public InsufficientDiskSpaceException(string message) : base(message) {
		}
	}

	class FileFormatIsNotSupportedException : Exception {
		public FileFormatIsNotSupportedException(string message) : base(message) {
		}
	}
}
