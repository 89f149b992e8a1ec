/*
 * A set of interface strings for one language, read from and written to XML. Create builds one
 * from an XML string such as the built-in English resource, Open reads a translation file, and
 * Save writes the current values out. Global.Load builds its language list from these, and the
 * forms pick texts from the selected entry by field name.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Minolio.SoundProcessor.Settings
{
    /// <summary>
    /// XmlSerializer maps each public field to an XML element of the same name. A translation file
    /// that leaves an element out leaves that field null, and one with a malformed document makes
    /// deserialization throw.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Read from the XML like the text fields; none of the shown code uses it.
        /// </summary>
        public int ID;

        public string Name;

        public string FD_RightsLabel;

        public string MF_Title;

        public string MF_File;

        public string MF_Open;

        public string MF_Save;

        public string MF_Recognize;

        public string MF_OpenAudioFile;

        public string MF_SaveAudioFile;

        public string MF_Exit;

        public string MF_Language;

        public string MF_Tools;

        public string MF_ProcessingTool;

        public string MF_VolumeTool;

        public string MF_Help;

        public string MF_Links;

        public string MF_OfficialSite;

        public string MF_Feedback;

        public string MF_AboutMinolioSoundProcessor;

        public string PT_Apply;

        public string PT_Reset;

        public string PT_Delete;

        public string PT_Presets;

        public string PT_Equalizer;

        public string PT_LowPassFilter;

        public string PT_Compressor;

        public string PT_DirectionControl;

        public string PT_Mixer;

        public string PT_DirectionControlManual;

        public string PT_DirectionControlAuto;

        public string PT_DirectionControlFast;

        public string PT_DirectionControlMediumSpeed;

        public string PT_DirectionControlSlowly;

        public string PT_DirectionControlHighQuality;

        public string PT_DirectionControlMediumQuality;

        public string PT_DirectionControlLowQuality;

        public string PT_AutomaticGainControl;

        public string PT_NoiseReduction;

        public string PT_Hz;

        public string PT_dB;

        public string PT_Disabled;

        public string PT_Enabled;

        public string PT_WithoutProcessing;

        public string PT_Manually;

        public string PT_SurroundSound;

        public string PT_MultiMicrophoneRecord;

        public string PT_LeftChannel;

        public string PT_RightChannel;

        public string PT_Gain;

        public string PT_NoiseReductionLevel;

        public string PT_Depth;

        public string PT_Threshold;

        public string PT_Direction;

        public string SP_Title;

        public string SP_Save;

        public string SP_Cancel;

        public string WF_BuidingPeaks;

        public string WF_Saving;

        public string WF_Recognition;

        public string WF_Play;

        public string WF_Pause;

        public string WF_Stop;

        public string WF_Volume;

        public string WF_AutoPause;

        public string WF_Close;

        public string WF_OpenInNewForm;

        public string WF_Cancel;

        public string WF_Comment;

        public string CT_Comments;

        public string CT_Comment;

        public string CT_EditComment;

        public string CT_DeleteComment;

        public string CT_TimePeriod;

        public string AD_Title;

        public string AD_TextBlock1;

        public string AD_TextBlock2;

        public string AD_TextBlock3;

        public string AD_TextBlock4;

        public string PD_Properties;

        public string PD_Property;

        public string PD_Value;

        public string PD_FileName;

        public string PD_FileSize;

        public string PD_BitRate;

        public string PD_AudioLength;

        public string PD_Start;

        public string PD_Finish;

        public string PD_SampleRate;

        public string PD_SampleSize;

        public string PD_Channels;

        public string PD_Unknown;

        public string PD_Mono;

        public string PD_Stereo;

        public string PD_Kbps;

        public string PD_bit;

        public string PD_B;

        public string PD_KB;

        public string Ask;

        public string File;

        public string AlreadyExists;

        public string UnableToConnectToTheInternet;

        public string SaveInOpenedFile;

        public string Warning;

        public string InsufficientDiskSpace;

        public string FileFormatIsNotSupported;

        public string EnterTheNameOfPreset;

        public string SomeUnsavedDataMayBeLost;

        public string NewVersionAvilable;

        public string FAQ;

        public string FAQDocument;

        public string FAQDoNotShowAgain;

        /// <summary>
        /// Deserializes from XML held in memory, which is how Global.Load adds the built-in English
        /// texts at index 0.
        /// </summary>
        public static Language Create(string xml)
        {
            var serializer = new XmlSerializer(typeof(Language));
            return (Language) serializer.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// FileMode.Open throws if the path does not exist. Global.Load only passes paths taken
        /// from the folder listing.
        /// </summary>
        public static Language Open(string path)
        {
            // The stream is closed also when deserialization fails.
            var fs = new FileStream(path, FileMode.Open);
            try
            {
                var serializer = new XmlSerializer(typeof (Language));
                return (Language) serializer.Deserialize(XmlReader.Create(fs));
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// Writes every public field as an element, in the same form that Open and Create read
        /// back.
        /// </summary>
        public void Save(string path)
        {
            var serializer = new XmlSerializer(typeof (Language));
            TextWriter writer = new StreamWriter(path);
            serializer.Serialize(writer, this);
            writer.Close();
        }
    }
}
