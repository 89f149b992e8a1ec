/*
 * Static helpers shared across the app. They build method and argument descriptions for logging
 * and recover a recording's start time from its file name. They also format times and sample
 * counts, and clamp sample buffers in place. ArgumentsToString builds the command line that
 * StringToArguments later reads back from the split argument array. No state is kept besides the
 * logger and the file-name patterns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;


namespace Minolio.SoundProcessor.Common {
	 static class Utils {
		static readonly log4net.ILog log = log4net.LogManager.GetLogger("Utils");
		/// <summary>
		/// Two accepted file-name layouts, tried in order: a compact one with a two-digit year and
		/// an underscore-separated one with a four-digit year, both capturing the named groups
		/// ParseFileName reads.
		/// </summary>
		static string[] fileNamePatterns = new string[] {
			@"^file_(?<fileIndex>[0-9]+)_\((?<year>[0-9]{2})(?<month>[0-9]{2})(?<day>[0-9]{2})-(?<hour>[0-9]{2})(?<minute>[0-9]{2})(?<second>[0-9]{2})\)_(?<recorderId>.*)$",
			@"^file_(?<fileIndex>[0-9]+)_\((?<year>[0-9]{4})_(?<month>[0-9]{2})_(?<day>[0-9]{2})-(?<hour>[0-9]{2})_(?<minute>[0-9]{2})_(?<second>[0-9]{2})\)_(?<recorderId>.*)$"
		};


		/// <summary>
		/// Frame 0 is this method, so frame 1 is the method that called it.
		/// </summary>
		public static string GetMethodInfo(params object[] parameters) {
			return GetMethodInfo(new StackTrace().GetFrame(1).GetMethod(), parameters);
		}

		public static string GetMethodInfo(MethodBase methodBase, params object[] parameters) {
			var paramsInfo = GetParametersInfo(parameters);
			return String.Format("{0}.{1}({2})", methodBase.ReflectedType.Name, methodBase.Name.TrimStart('.'), paramsInfo);
		}

		/// <summary>
		/// Formats each argument as "(Type)value", joined with commas: 5, "a" and null give
		/// "(Int32)5,(String)a,()null", and no arguments give an empty string.
		/// </summary>
		public static string GetParametersInfo(params object[] parameters) {
			string result = "";
			foreach (var param in parameters) {
				string type = "";
				string val = "";

				if (param == null) val = "null";
				else {
					type = param.GetType().Name;
					// Value types print their ToString, strings print as they are, and any other
					// reference type prints only the word object.
					if (param.GetType().IsValueType) val = param.ToString();
					else val = (param.GetType() == typeof(string) ? (string)param : "object");
				}

				result += String.Format("({0}){1},", type, val);
			}

			result = result.TrimEnd(',');

			return result;
		}


		/// <summary>
		/// Returns the time from the first pattern that both matches and yields a valid date, or
		/// null when none does.
		/// </summary>
		public static DateTime? ParseFileName(string fileName) {
			foreach (var pattern in fileNamePatterns) {
				var regex = new Regex(pattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
				var match = regex.Match(fileName);
				if (match.Success) {
					try {
						var dateStr = match.Groups["year"].Value;
						// A two-digit year gets a "20" prefix so both layouts build the same
						// 14-digit yyyyMMddHHmmss string.
						if (dateStr.Length == 2) dateStr = "20" + dateStr;
						dateStr += match.Groups["month"].Value;
						dateStr += match.Groups["day"].Value;
						dateStr += match.Groups["hour"].Value;
						dateStr += match.Groups["minute"].Value;
						dateStr += match.Groups["second"].Value;

						return DateTime.ParseExact(dateStr, "yyyyMMddHHmmss", null);
					}
					catch (Exception exc) {
						// A match whose digits form no real time, such as month 13, is logged and
						// the next pattern is tried.
						log.Warn(String.Format("Can't parse \"{0}\" using \"{1}\" pattern", fileName, pattern), exc);
					}
				}
			}

			return null;
		}

		public static string SecondsToAbsoluteTimeString(double seconds, DateTime? initialDate, System.Globalization.CultureInfo culture) {
			if (initialDate == null) return "";

			var date = initialDate.Value + TimeSpan.FromSeconds(seconds);
			return date.ToString("HH:mm:ss dd MMMM yyyy", culture);
		}

		public static string SecondsToRelativeTimeString(double seconds) {
			// Adding to the default DateTime gives a clock reading that wraps every 24 hours:
			// 90000 seconds prints as 01:00:00.
			var date = new DateTime();
			date += TimeSpan.FromSeconds(seconds);
			return date.ToString("HH:mm:ss");
		}

		public static double SamplesToSeconds(long samples, int channels, int sampleRate) {
			// Samples are counted across all interleaved channels, so 88200 stereo samples at
			// 44100 Hz give 1.0 second.
			return (double)samples / channels / sampleRate;
		}


		/// <summary>
		/// Null region values and a null marker list are left out; markers are joined with
		/// semicolons, so a list of 10 and 20 becomes -pauseMarkers 10;20.
		/// </summary>
		public static string ArgumentsToString(string filepath, long? activeRegionIndex, long? activeRegionLength, List<long> pauseMarkers, bool hideInit) {
			string result = "";

			result += String.Format("-filepath \"{0}\"", filepath);
			if (activeRegionIndex.HasValue) result += String.Format(" -activeRegionIndex {0}", activeRegionIndex);
			if (activeRegionLength.HasValue) result += String.Format(" -activeRegionLength {0}", activeRegionLength);
			if (pauseMarkers != null) {
				string markers = "";
				foreach (var marker in pauseMarkers) {
					markers += marker.ToString() + ";";
				}
				markers = markers.TrimEnd(';');
				result += String.Format(" -pauseMarkers {0}", markers);
			}
			if (hideInit) result += " --hideInit";

			return result;
		}

		public static void StringToArguments(string[] args, out string filepath, out long? activeRegionIndex, out long? activeRegionLength, out List<long> pauseMarkers, out bool hideInit) {
			filepath = null;
			// Both region values start at 0, not null, so they come back as 0 when their option is
			// absent.
			activeRegionIndex = activeRegionLength = 0;
			pauseMarkers = null;
			hideInit = false;


			if (args == null || args.Length == 0) return;


			// prevArg holds an option still waiting for its value; the next argument is taken as
			// that value whatever it looks like.
			string prevArg = "";
			foreach (var currArg in args) {
				if (prevArg != "") {
					switch (prevArg) {
						case "-filepath":
							filepath = currArg;
							break;

						case "-activeRegionIndex":
							activeRegionIndex = Int64.Parse(currArg);
							break;

						case "-activeRegionLength":
							activeRegionLength = Int64.Parse(currArg);
							break;

						case "-pauseMarkers":
							pauseMarkers = new List<long>();
							var markers = currArg.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
							foreach (var marker in markers) {
								pauseMarkers.Add(Int64.Parse(marker));
							}
							break;
					}
					prevArg = "";
				}
				else {
					// Double-dash flags are read only when no value is pending; unknown ones are
					// ignored.
					if (currArg.IndexOf("--") == 0) {
						switch (currArg) {
							case "--hideInit":
								hideInit = true;
								break;
						}
					}
					else {
						// Any other bare argument is taken as the file path, so the last one wins;
						// an option at the very end with no value changes nothing.
						if (currArg == "-filepath"
							|| currArg == "-activeRegionIndex"
							|| currArg == "-activeRegionLength"
							|| currArg == "-pauseMarkers") prevArg = currArg;
						else filepath = currArg;
					}
				}
			}
		}


		/// <summary>
		/// Обрезает данные аудио-буфера до [-1..1]
		/// </summary>
		public static void CropAudioData(float[] data, int length) {
			// Stops at the shorter of length and the array, so a larger length can't overrun; NaN
			// compares false both ways and stays unchanged.
			for (int i = 0; i < data.Length && i < length; ++i) {
				if (data[i] > (1f)) data[i] = 1f;
				if (data[i] < (-1f)) data[i] = -1f;
			}
		}
	}
}
