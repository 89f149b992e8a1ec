/*
 * Checks three things about the model's stored data. Settings written with Save come back
 * unchanged from Load, and a minimized window state is never kept. Every language file in the
 * settings' language folder fills every Strings field, and the format texts keep their
 * placeholder.
 */
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Minolio.SoundProcessor.Model.Components;
using Minolio.SoundProcessor.Model.Primitives;
using Xunit;

namespace Minolio.SoundProcessor.Tests {
	/// <summary>
	/// Sharing the "Settings" collection with ViewTests makes xUnit run these tests one at a time
	/// with the window tests, so none of them races another over the same settings file.
	/// </summary>
	[Collection("Settings")]
	public class ModelComponentsTests {
		[Fact]
		public void SettingsSavedAreLoadedBack() {
			var settings = Settings.Load();
			settings.CultureName = "ru-RU";
			settings.MainFormX = 12;
			settings.MainFormWidth = 640;
			settings.MainFormState = FormWindowState.Normal;
			settings.Save();

			var loaded = Settings.Load();

			Assert.Equal("ru-RU", loaded.CultureName);
			Assert.Equal(12, loaded.MainFormX);
			Assert.Equal(640, loaded.MainFormWidth);
			Assert.Equal(FormWindowState.Normal, loaded.MainFormState);
			// Removes the file just written so its values do not carry into later tests.
			File.Delete(settings.SettingsPath);
		}

		[Fact]
		public void AMinimizedWindowIsNeverStored() {
			var settings = new Settings { MainFormState = FormWindowState.Normal };
			// The setter drops Minimized and keeps the Normal state set just before.
			settings.MainFormState = FormWindowState.Minimized;
			Assert.Equal(FormWindowState.Normal, settings.MainFormState);
		}

		[Fact]
		public void EveryShippedLanguageFileLoadsWithAllTexts() {
			var files = Directory.GetFiles(new Settings().LanguageFilesDirectory);
			// CultureInfo normalizes each file name into a culture name, and the result must match
			// exactly, in the order GetFiles returned the files.
			Assert.Equal(new[] { "en-US", "ru-RU" }, System.Array.ConvertAll(files, f => new CultureInfo(Path.GetFileNameWithoutExtension(f)).Name));

			foreach (var file in files) {
				var strings = Strings.Open(file);
				foreach (var field in typeof(Strings).GetFields()) {
					var text = (string)field.GetValue(strings);
					Assert.False(string.IsNullOrWhiteSpace(text), file + ": " + field.Name);
					// Fields named F_… and M_FileAlreadyExists are filled in with string.Format,
					// so a translation that loses "{0}" would drop the value shown to the user.
					if (field.Name.StartsWith("F_") || field.Name == "M_FileAlreadyExists") Assert.Contains("{0}", text);
				}
			}
		}
	}
}
