/*
 * Holds the loaded languages: cultures looked up by name, and one Strings table per culture, both
 * filled by Model.Init from the language files.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;
using Minolio.SoundProcessor.Common;
using Minolio.SoundProcessor.Model.Primitives;

namespace Minolio.SoundProcessor.Model.Components
{
	internal class Resources
	{
		public Dictionary<string, CultureInfo>	Cultures = new Dictionary<string, CultureInfo>();
		public Dictionary<CultureInfo, Strings> Strings = new Dictionary<CultureInfo, Strings>();
	}
}
