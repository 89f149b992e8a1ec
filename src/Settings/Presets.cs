/*
 * Holds an ordered list of presets that loads from and saves to an XML file whose root Presets
 * element has one child per preset. Save writes each preset's values in a fixed element order, and
 * Open reads them back by child position, not by element name, so the two orders must stay
 * matched. The SyncPreset event lets listeners receive an audio environment, a selected index and
 * a manual preset whenever OnSyncPreset is called.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

using Minolio.SoundProcessor.AudioEngine;

namespace Minolio.SoundProcessor.Settings
{
    internal class Presets : List<Preset>
    {
        public delegate void SyncPresetEventHandler(object sender, AudioEnvironment audioEnvironment, int selectedPresetIndex, Preset manualPreset);

        private SyncPresetEventHandler SyncPresetEvent;
        public event SyncPresetEventHandler SyncPreset
        {
            // Synchronized instance accessors lock on this list, so adding and removing handlers
            // from several threads do not lose each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.SyncPresetEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.SyncPresetEvent -= value; }
        }

        public Presets()
        {

        }

        public virtual void OnSyncPreset(AudioEnvironment audioEnvironment, int selectedPresetIndex, Preset manualPreset)
        {
            // Handlers run in subscription order with this list as the sender; with none
            // subscribed the call does nothing.
            if (SyncPresetEvent != null)
            {
                SyncPresetEvent(this, audioEnvironment, selectedPresetIndex, manualPreset);
            }
        }

        public static Presets Open(string path)
        {
            Presets container = new Presets();

            XmlDocument document = new XmlDocument();
            document.Load(path);
            // Takes the first Presets element in the file; a file without one fails with an
            // exception here.
            XmlNodeList presets = document.GetElementsByTagName("Presets")[0].ChildNodes;

            foreach (XmlNode presetNode in presets)
            {
                // Children are taken by index: 0 name, 1 cutoff, 2 NR, 3 AGC, 4 compressor, 5 EQ,
                // 6 direction, 7 alpha, 8 mixer; an extra or missing child, or an XML comment,
                // shifts every later value.
                Preset preset = new Preset(presetNode.ChildNodes[0].InnerText);

                // Convert parses with the current culture and throws on text that is not a number,
                // so one bad value aborts the whole load.
                preset.CutOffFruquency = System.Convert.ToInt32(presetNode.ChildNodes[1].InnerText);
                preset.NRLevel = (float)System.Convert.ToDouble(presetNode.ChildNodes[2].InnerText);
                preset.AGCMinLevel = (float)System.Convert.ToDouble(presetNode.ChildNodes[3].InnerText);
                preset.CompressorThreshold = (float)System.Convert.ToDouble(presetNode.ChildNodes[4].InnerText);
                XmlNodeList gainNodes = presetNode.ChildNodes[5].ChildNodes;

                // Every child of the EQ element is read in document order whatever its name, so
                // the gain count comes from the file.
                foreach (XmlNode gainNode in gainNodes)
                {
                    preset.Gains.Add(System.Convert.ToInt32(gainNode.InnerText));
                }

                preset.DirectionControl = System.Convert.ToInt32(presetNode.ChildNodes[6].InnerText);
                preset.DirectionControlAlpha = System.Convert.ToInt32(presetNode.ChildNodes[7].InnerText);
                preset.MixerStatus = System.Convert.ToInt32(presetNode.ChildNodes[8].InnerText);

                container.Add(preset);
            }

            return container;
        }

        public void Save(string path)
        {
            XmlDocument document = new XmlDocument();
            // Writes the XML declaration before the root element, which must come first in the
            // document.
            document.AppendChild(document.CreateNode(XmlNodeType.XmlDeclaration, "", ""));
            XmlElement presets = document.CreateElement("Presets");
            document.AppendChild(presets);

            for (int i = 0; i < this.Count; i++)
            {
                XmlNode preset = presets.AppendChild(document.CreateElement("Preset"));
                preset.AppendChild(document.CreateElement("Name")).AppendChild(document.CreateTextNode(this[i].Name));
                preset.AppendChild(document.CreateElement("CutOffFruquency")).AppendChild(document.CreateTextNode(this[i].CutOffFruquency.ToString()));
                // ToString uses the current culture, matching the parsing in Open on the same
                // machine settings.
                preset.AppendChild(document.CreateElement("NRLevel")).AppendChild(document.CreateTextNode(this[i].NRLevel.ToString()));
                preset.AppendChild(document.CreateElement("AGCMinLevel")).AppendChild(document.CreateTextNode(this[i].AGCMinLevel.ToString()));
                preset.AppendChild(document.CreateElement("CompressorThreshold")).AppendChild(document.CreateTextNode(this[i].CompressorThreshold.ToString()));
                XmlNode eq = preset.AppendChild(document.CreateElement("EQ"));

                for (int j = 0; j < this[i].Gains.Count; j++)
                {
                    // Gain elements are named Gain0, Gain1 and so on; Open ignores these names and
                    // relies on their order.
                    eq.AppendChild(document.CreateElement("Gain" + j.ToString())).AppendChild(document.CreateTextNode(this[i].Gains[j].ToString()));
                }

                preset.AppendChild(document.CreateElement("DirectionControl")).AppendChild(document.CreateTextNode(this[i].DirectionControl.ToString()));
                preset.AppendChild(document.CreateElement("DirectionControlAlpha")).AppendChild(document.CreateTextNode(this[i].DirectionControlAlpha.ToString()));
                preset.AppendChild(document.CreateElement("MixerStatus")).AppendChild(document.CreateTextNode(this[i].MixerStatus.ToString()));
            }

            document.Save(path);
        }
    }
}
