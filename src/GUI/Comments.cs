/*
 * Reads and writes a list of comment records, each a text with a source index and count, as an XML
 * file whose root Comments element holds one Comment element per record.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Minolio.SoundProcessor.GUI
{
	public class Cmnt
	{
		public string Comment;
		public int SourceIndex;
		public int SourceCount;
	}

	public class Comments : System.Collections.Generic.List<Cmnt>
	{
		public Comments()
			: base()
		{
		}

		public static Comments Open(string path)
		{
			Comments cmnts = new Comments();

			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(path);
			// Only the first Comments element is read, and each child's fields are taken by
			// position: first text, then index, then count, whatever their names; a non-numeric
			// index or count makes Convert throw.
			XmlNodeList commentsNodes = xmlDocument.GetElementsByTagName("Comments")[0].ChildNodes;
			foreach (XmlNode commentNode in commentsNodes)
			{
				Cmnt cmnt = new Cmnt();
				cmnt.Comment = commentNode.ChildNodes[0].InnerText;
				cmnt.SourceIndex = Convert.ToInt32(commentNode.ChildNodes[1].InnerText);
				cmnt.SourceCount = Convert.ToInt32(commentNode.ChildNodes[2].InnerText);
				cmnts.Add(cmnt);
			}
			return cmnts;
		}

		public void Save(string path)
		{
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			xmlDocument.AppendChild(xmlDocument.CreateNode(XmlNodeType.XmlDeclaration, "", ""));
			System.Xml.XmlElement root = xmlDocument.CreateElement("Comments");
			xmlDocument.AppendChild(root);
			for (int i = 0; i < this.Count; i++)
			{
				System.Xml.XmlNode comment = root.AppendChild(xmlDocument.CreateElement("Comment"));
				// The inner element repeats the name Comment while the outer one wraps the record;
				// Open reads it back by position.
				comment.AppendChild(xmlDocument.CreateElement("Comment")).AppendChild(xmlDocument.CreateTextNode(this[i].Comment));
				comment.AppendChild(xmlDocument.CreateElement("SourceIndex")).AppendChild(xmlDocument.CreateTextNode(this[i].SourceIndex.ToString()));
				comment.AppendChild(xmlDocument.CreateElement("SourceCount")).AppendChild(xmlDocument.CreateTextNode(this[i].SourceCount.ToString()));
			}
			xmlDocument.Save(path);
		}
	}

}
