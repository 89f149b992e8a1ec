/*
 * Callbacks through which the model reports lifecycle phases, progress, data and messages to its
 * view. Through ISynchronizeInvoke a caller can check InvokeRequired and marshal a call onto the
 * listener's thread.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;


namespace Minolio.SoundProcessor.Model {
	interface IModelListener : System.ComponentModel.ISynchronizeInvoke {
		void SetListener(Model model);

		void OnInitStart();
		void ShowInitDialog();
		void HideInitDialog();
		void OnInitEnd();

		void OnDeinitStart();
		void OnDeinitEnd();

		void OnUpdateStatusMessage(string message);

		void OnAnalysisBegin();
		void OnAnalysisEnd();

		void OnBuildingPeaksBegin();
		void OnBuildingPeaksEnd();

		void OnSavingBegin();
		void OnSavingEnd();

		void OnChangeCulture(CultureInfo culture);
		void OnGetBanner(Image banner);
		void OnLoadAudioFile(string title, float axisStart, float axisStop, int volume, bool mono);
		void OnUpdateFileProperties(List<string> fileProperties);
		void OnUpdatePeaks(List<float[]> peaks);
		/// <summary>
		/// One playback update carries both formatted time strings and numeric progress and level
		/// values.
		/// </summary>
		void OnUpdatePlaybackData(string absoluteTimePosition, string relativeTimePosition, float progress, float leftLevel, float rightLevel, float autoPauseProgress, bool autoPaused, bool activePlaying);

		void OnWarning(string warningMessage);
		void OnError(string errorMessage);
		void OnNewVersionAvailable(string url);
	}
}
