/*
 * Holds application-wide state in static fields: the program folder, the main window, the language
 * list with its selected index, and the presets. Init must run before Load, which reads the
 * languages folder and presets.xml under AppDir and fills the main window's preset menu. Save
 * writes the presets back to the same file.
 */
using System.Collections.Generic;
using System.IO;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.Properties;

namespace Minolio.SoundProcessor.Settings
{
    internal static class Global
    {
        public static string AppDir;
        public static MainForm MainWindow;
        public static int LanguageIndex;

        public static List<Language> Languages;
        public static Presets Presets;

        public static void Init(string appDir, MainForm mainWindow)
        {
            AppDir = appDir;
            MainWindow = mainWindow;
        }

        public static void Load()
        {
            Languages = new List<Language>();
            var languageFiles = Directory.GetFiles(AppDir + "\\languages\\");
            // The built-in English text is always index 0, and each file in the languages folder
            // follows in the order the folder listing returns.
            Languages.Add(Language.Create(Resources.English));
            foreach (var languageFile in languageFiles)
            {
                Languages.Add(Language.Open(languageFile));
            }
            // A saved index past the end of the list falls back to the built-in English.
            if (LanguageIndex >= Languages.Count)
            {
                LanguageIndex = 0;
            }

            var fileName = AppDir + "\\presets.xml";
            if (File.Exists(fileName))
            {
                Presets = Presets.Open(fileName);
            }
            else
            {
                // Without presets.xml there is a single neutral preset with ten zero equalizer
                // gains, which becomes index 0 in the preset menu.
                Presets = new Presets();
                var preset = new Preset("without processing");
                for (var i = 0; i < 10; i++)
                {
                    preset.Gains.Add(0);
                }
                Presets.Add(preset);
            }

            MainWindow.processingTool1.InitPresetMenu();
        }

        public static void Save()
        {
            var fileName = AppDir + "\\presets.xml";
            Presets.Save(fileName);
        }
    }
}
