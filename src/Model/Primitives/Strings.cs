/*
 * Defines the table of localized texts that Model loads from one XML file per culture, and a
 * WebClient whose requests time out after one second.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace Minolio.SoundProcessor.Model.Primitives
{
	public class Strings
	{
		/// <summary>
		/// Each field maps to an XML element of the same name. Elements missing from a file keep
		/// these defaults, most of which are a single space.
		/// </summary>
		public string V_Minolio = " ";
		public string V_SoundProcessor = " ";
		public string V_Version = " ";
		public string V_StartingUp = " ";
		public string V_CheckingForUpdates = " ";
		public string V_InitializingAudioDevice = " ";

		public string V_FileProperties = " ";
		public string V_Property = " ";
		public string V_Value = " ";
		public string V_Close = " ";

		public string V_OpenFile = " ";
		public string V_AllSupportedFiles = " ";
		public string V_SaveFile = " ";

		public string V_File = " ";
		public string V_Open = " ";
		public string V_Save = " ";
		public string V_Exit = " ";

		public string V_Language = " ";

		public string V_Tools = " ";
		public string V_Processing = " ";

		public string V_Help = " ";
		public string V_Links = " ";
		public string V_OfficialSite = " ";
		public string V_AboutMinolioSoundProcessor = " ";
		public string V_OpenLogFile = " ";

		public string V_Play = " ";
		public string V_Pause = " ";
		public string V_Stop = " ";
		public string V_Volume = " ";
		public string V_Autopause = " ";
		public string V_OpenInNewWindow = " ";
		public string V_MixAllChannels = " ";
		public string V_RemoveNoise = " ";
		public string V_Autogain = " ";

		public string V_Warning = " ";
		public string V_Error = " ";

		public string V_FileName = " ";
		public string V_FileSize = " ";
		public string V_Duration = " ";
		public string V_RecordStartDate = " ";
		public string V_RecordStopDate = " ";
		public string V_Unknown = " ";
		public string V_Bitrate = " ";
		public string V_SampleRate = " ";
		public string V_BitDepth = " ";
		public string V_Channels = " ";
		/// <summary>
		/// The F_ fields are used as format strings with one argument; for example, F_FileSize
		/// receives the size in KiB.
		/// </summary>
		public string F_FileSize = " ";
		public string F_Bitrate = " ";
		public string F_SampleRate = " ";
		public string F_BitDepth = " ";
		public string V_Mono = " ";
		public string V_Stereo = "";

		public string V_FileAnalysis = " ";
		public string V_BuildingPeaks = " ";
		public string V_SavingFile = " ";

		public string V_Enable = " ";
		public string V_Disable = " ";

		/// <summary>
		/// The M_ fields are messages shown through OnWarning or OnError. M_InsufficientDiskSpace
		/// and M_IOException are formatted with the file path.
		/// </summary>
		public string M_FileAlreadyExists = " ";
		public string M_AudioDeviceProblem = " ";
		public string M_UnhandledException = " ";
		public string M_FileFormatException = " ";
		public string M_InsufficientDiskSpace = " ";
		public string M_IOException = "";

		public string M_AboutMinolioSoundProcessor = " ";
		public string M_Copyright = " ";
		public string M_NewVersionAvailable = " ";

		

		/// <summary>
		/// Deserializes the whole file into a new Strings. An unreadable or malformed file makes
		/// the constructor or Deserialize throw to the caller.
		/// </summary>
		public static Strings Open(string path)
		{
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			
			// The file is closed also when it can't be read.
			try
			{
				XmlSerializer xs = new XmlSerializer(typeof(Strings));
				return (Strings) xs.Deserialize(fs);
			}
			finally
			{
				fs.Close();
			}
		}
	}

	/// <summary>
	/// Model imports this namespace, so the WebClient created in its init is this class, and each
	/// of those downloads gives up after 1000 ms.
	/// </summary>
	internal class WebClient : System.Net.WebClient
	{
		protected override WebRequest GetWebRequest(Uri uri)
		{
			var w = base.GetWebRequest(uri);
			w.Timeout = 1000; // Set the value in milliseconds here

			return w;
		}
	}
}
