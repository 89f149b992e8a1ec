using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Minolio.SoundProcessor.Model.AudioEngine.Components;
using MainMenu = Minolio.SoundProcessor.View.Components.MainMenu;

namespace Minolio.SoundProcessor.Tests {
	/// <summary>
	/// The program as Program.Main joins it: a Model and a View running on their own UI thread.
	/// </summary>
	sealed class App : IDisposable {
		public Model.Model Model;
		public View.View View;
		readonly Thread ui;
		readonly ManualResetEvent created = new ManualResetEvent(false);

		public App(params string[] args) : this(false, args) {
		}

		/// <param name="keepSettings">Starts with the settings the last run saved, instead of none.</param>
		public App(bool keepSettings, params string[] args) {
			if (!keepSettings) System.IO.File.Delete(new Model.Components.Settings().SettingsPath);
			ui = new Thread(() => {
				// A system language that has no language file: the program falls back to English.
				Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				using (Model = new Model.Model()) {
					View = new View.View();
					View.Load += (sender, e) => Model.Init(View, args);
					created.Set();
					Application.Run(View);
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			created.WaitOne();
			// The language menu is filled when the model's start-up ends.
			Engine.WaitUntil(() => View.IsHandleCreated && On(() => Get<MainMenu>("mainMenu").LanguageMenu.DropDownItems.Count > 0));
		}

		/// <summary>Runs f on the UI thread.</summary>
		public T On<T>(Func<T> f) => (T)View.Invoke(f);

		public void Do(Action a) => View.Invoke(a);

		/// <summary>One of the window's controls, by its field name.</summary>
		public T Get<T>(string name) => (T)(typeof(View.MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) ?? typeof(View.View).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(View);

		/// <summary>A part of Mono's file dialog: its file name box, its open or save button...</summary>
		public static T DialogPart<T>(FileDialog dialog, string name) => (T)typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);

		/// <summary>A private field of any object.</summary>
		public static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

		/// <summary>Calls a protected method (OnMouseDown, OnKeyDown...) of a control on the UI thread.</summary>
		public void Raise(object control, string method, params object[] args) =>
			Do(() => control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(control, args));

		public void Mouse(Control control, string method, int x) =>
			Raise(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));

		/// <summary>Drops a file into the window.</summary>
		public void Drop(string path) => Raise(View, "OnDragFilesIntoWindow", (object)new[] { path });

		/// <summary>Waits until analysis and peaks are done and the waveform can be used.</summary>
		public void WaitIdle() => Engine.WaitUntil(() => On(() => Model.FileLoaded && Part<PauseDetector>("pauseDetector").Idle && Part<PeaksBuilder>("peaksBuilder").Idle && Get<Control>("waveCanvas").Enabled));

		/// <summary>One of the model's parts, by its field name.</summary>
		public T Part<T>(string name) => Field<T>(Model, name);

		/// <summary>Drags a slider to x and lets go.</summary>
		public void Drag(Control control, int x) {
			Mouse(control, "OnMouseDown", x);
			Mouse(control, "OnMouseMove", x);
			Mouse(control, "OnMouseUp", x);
		}

		public void Key(Keys key) => Raise(View, "OnKeyDown", new KeyEventArgs(key));

		public void Click(string button) => Do(() => Get<ToolStripItem>(button).PerformClick());

		/// <summary>Clicks a menu item whose click opens a modal dialog, and returns that dialog.</summary>
		public Form Open(ToolStripItem item) {
			View.BeginInvoke(new Action(() => item.PerformClick()));
			return WaitForDialog();
		}

		/// <summary>Waits for a message box (or other dialog) and returns it.</summary>
		public Form WaitForDialog() {
			Form dialog = null;
			Engine.WaitUntil(() => (dialog = On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != View && f.Visible && f.Modal))) != null);
			return dialog;
		}

		/// <summary>Clicks the dialog's button with the given text.</summary>
		public void Click(Form dialog, string text) => Do(() => dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick());

		/// <summary>The dialog's text, as a message box shows it.</summary>
		public string TextOf(Form dialog) => On(() => Field<string>(dialog, "msgbox_text"));

		public MainMenu Menu => Get<MainMenu>("mainMenu");

		public void Dispose() {
			try {
				Do(() => View.Close());
			}
			catch (InvalidOperationException) {
				// Closed already.
			}
			ui.Join(30000);
		}
	}
}
