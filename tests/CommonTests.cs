/*
 * Checks the command-line helpers in Utils and its parser for recorder file names.
 * ArgumentsToString builds one quoted line from a path, a region index and length, a marker list
 * and a flag. StringToArguments reads the shell-split form of that line back into the same values
 * and keeps defaults for anything absent. ParseFileName must give a start time for the two
 * recorder name patterns and null for anything else.
 */
using System;
using System.Collections.Generic;
using Minolio.SoundProcessor.Common;
using Xunit;

namespace Minolio.SoundProcessor.Tests {
	public class CommonTests {
		[Fact]
		public void ArgumentsRoundTripThroughTheCommandLine() {
			// The path holds a space, so it is quoted in the line; the markers are joined with ';'
			// into one argument.
			var line = Utils.ArgumentsToString("/tmp/a b.wav", 882, 441000, new List<long> { 10, 20 }, true);
			// The new process gets the line split as a shell would split it.
			var args = new[] { "-filepath", "/tmp/a b.wav", "-activeRegionIndex", "882", "-activeRegionLength", "441000", "-pauseMarkers", "10;20", "--hideInit" };
			Assert.Equal("-filepath \"/tmp/a b.wav\" -activeRegionIndex 882 -activeRegionLength 441000 -pauseMarkers 10;20 --hideInit", line);

			Utils.StringToArguments(args, out var path, out var index, out var length, out var markers, out var hideInit);

			Assert.Equal("/tmp/a b.wav", path);
			Assert.Equal(882, index);
			Assert.Equal(441000, length);
			Assert.Equal(new List<long> { 10, 20 }, markers);
			Assert.True(hideInit);
		}

		[Fact]
		public void APlainPathIsTheFileAndMissingValuesKeepTheirDefaults() {
			// A bare argument becomes the path, and the unknown switch changes none of the other
			// values.
			Utils.StringToArguments(new[] { "/tmp/x.wav", "--unknown" }, out var path, out var index, out var length, out var markers, out var hideInit);

			Assert.Equal("/tmp/x.wav", path);
			Assert.Equal(0, index);
			Assert.Equal(0, length);
			Assert.Null(markers);
			Assert.False(hideInit);
		}

		[Fact]
		public void AnEmptyMarkerListGivesNoMarkers() {
			// A null index and length leave their switches out of the line, but an empty list
			// still writes -pauseMarkers with an empty value.
			var line = Utils.ArgumentsToString("f.wav", null, null, new List<long>(), false);
			Assert.Equal("-filepath \"f.wav\" -pauseMarkers ", line);

			// A list made only of separators gives an empty list, not null.
			Utils.StringToArguments(new[] { "-pauseMarkers", ";" }, out _, out _, out _, out var markers, out _);
			Assert.Empty(markers);
		}

		[Theory]
		[InlineData("file_1_(231005-141500)_X", "2023-10-05 14:15:00")]
		[InlineData("file_12_(2023_10_05-14_15_00)_REC-7", "2023-10-05 14:15:00")]
		public void RecorderFileNamesGiveTheRecordingStart(string name, string expected) {
			Assert.Equal(DateTime.Parse(expected), Utils.ParseFileName(name));
		}

		[Theory]
		[InlineData("file_1_(231399-141500)_X")]
		[InlineData("my recording")]
		public void OtherNamesAndImpossibleDatesGiveNoStart(string name) {
			Assert.Null(Utils.ParseFileName(name));
		}
	}
}
