using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace Minolio.SoundProcessor.Model.Components
{
	/// <summary>
	/// Класс хранит параметры приложения.
	/// </summary>
	[Serializable]
	public class Settings
	{
		/// <summary>
		/// Имя используемого языка.
		/// </summary>
		public string CultureName = "";

		/// <summary>
		/// Путь к файлам языков.
		/// </summary>
		public string LanguageFilesDirectory
		{
			get
			{
				// This is resolved from the executing assembly's folder, not the current working
				// directory.
				return Path.Combine(
					Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
					"Languages");
			}
		}

		/// <summary>
		/// Путь к рабочей папке.
		/// </summary>
		public string ApplicationDataDirectory
		{
			get
			{
				// The folder is created on every read of this property if it is missing, so
				// SettingsPath and LogFilePath always point into an existing directory.
				string appDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Minolio");

				if(!Directory.Exists(appDataDirectory))
					Directory.CreateDirectory(appDataDirectory);

				return appDataDirectory;
			}
		}

		/// <summary>
		/// Путь к файлу с настройками.
		/// </summary>
		public string SettingsPath
		{
			get
			{
				// The file name includes the product name and version, so each version reads and
				// writes its own file. After an upgrade the old settings are not found and the
				// defaults apply.
				return Path.Combine(ApplicationDataDirectory, string.Format("{0} {1}.xml", Application.ProductName, Application.ProductVersion));
			}
		}

		/// <summary>
		/// Путь к файлу лога.
		/// </summary>
		public string LogFilePath
		{
			get
			{
				return Path.Combine(ApplicationDataDirectory, "Minolio.SoundProcessor.log.txt");
			}
		}

		/// <summary>
		/// X-координата главного окна.
		/// </summary>
        public int MainFormX;

		/// <summary>
		/// Y-координата главного окна.
		/// </summary>
        public int MainFormY;

		/// <summary>
		/// Ширина главного окна.
		/// </summary>
		public int MainFormWidth = 500;

		/// <summary>
		/// Высота главного окна.
		/// </summary>
		public int MainFormHeight = 400;

		private FormWindowState mainFormState = FormWindowState.Maximized;

		/// <summary>
		/// Состояние главного окна.
		/// </summary>
		public FormWindowState MainFormState
		{
			get
			{
				return this.mainFormState;
			}
			set
			{
				// Minimized is ignored, so the stored state is always the last non-minimized one
				// and the window never reopens minimized.
				if(value != FormWindowState.Minimized)
					this.mainFormState = value;
			}
		}

		/// <summary>
		/// Флаг показа приветственного диалога при старте приложения.
		/// </summary>
		public bool ShowWelcomeDialog = true;

		/// <summary>
		/// Загружает настройки приложения.
		/// </summary>
		/// <returns>Набор настроек приложения.</returns>
		public static Settings Load()
		{
			Settings settings = new Settings();

			string settingsPath = settings.SettingsPath;

			// With no file yet, the defaults are returned: maximized window, 500x400 size and the
			// welcome dialog shown.
			if(!File.Exists(settingsPath))
				return settings;

			FileStream fileStream = new FileStream(settingsPath, FileMode.Open, FileAccess.Read);

			// The file is closed also when it can't be read.
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Settings));

				settings = (Settings)serializer.Deserialize(fileStream);
			}
			finally
			{
				fileStream.Close();
			}

			return settings;
		}

		/// <summary>
		/// Сохраняет свойства объекта.
		/// </summary>
		public void Save()
		{
			string filePath = SettingsPath;

			XmlSerializer serializer = new XmlSerializer(typeof(Settings));

			// StreamWriter overwrites any existing settings file in full.
			TextWriter txtWriter = new StreamWriter(filePath);

			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

			// An empty prefix and namespace keep the xsi and xsd namespace declarations off the
			// root element.
			ns.Add("", "");

			// The file is closed also when writing fails.
			try
			{
				serializer.Serialize(txtWriter, this, ns);
			}
			finally
			{
				txtWriter.Close();
			}
		}
	}
}
