/*
 * Extends NameValueCollection so its pairs can be saved to and loaded from XML under configurable
 * root and item tag names. Write emits one item element per key with Name and Value attributes,
 * and Read adds pairs back from that layout. ToString and ReadFromString wrap the same pair of
 * methods for in-memory string round trips. Reading adds to existing content rather than replacing
 * it.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml;

namespace TalreLio.GhostDoc {
	public class StorableNameValueCollection : NameValueCollection {
		readonly string m_strRootTagName;
		readonly string m_strItemTagName;
		public void Write(XmlWriter xmlWriter) {
			xmlWriter.WriteStartElement(m_strRootTagName);
			// For a key holding several values, the indexer returns them joined with commas, so
			// they are written as a single attribute.
			foreach (string key in this.AllKeys) {
				xmlWriter.WriteStartElement(m_strItemTagName);
				xmlWriter.WriteAttributeString("Name", key);
				xmlWriter.WriteAttributeString("Value", this[key]);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}// void Write(XmlWriter)
		/// <summary>
		/// Expects the reader positioned on the root element. An empty element of any name is
		/// consumed and adds nothing.
		/// </summary>
		public void Read(XmlReader xmlReader) {
			if (xmlReader.IsEmptyElement) {
				xmlReader.Read();
				return;
			}
			if (!xmlReader.IsStartElement(m_strRootTagName)) {
				throw new InvalidTagException(m_strRootTagName, xmlReader.Name);
			}
			// Loops over item elements until the root end tag is reached or the reader runs out of
			// input.
			bool keepReading = xmlReader.Read();
			while (keepReading) {
				if (xmlReader.Name == m_strItemTagName) {
					string key = xmlReader.GetAttribute("Name");
					string value = xmlReader.GetAttribute("Value");
					// Advances past the item before adding, so the next iteration sees the
					// following node.
					xmlReader.Read();
					this.Add(key, value);
				} else if (xmlReader.Name == m_strRootTagName) {
					keepReading = false;
					xmlReader.ReadEndElement();
				} else {
					// Whitespace and other non-element nodes are skipped, but any element other
					// than an item or the root raises InvalidTagException.
					if (xmlReader.NodeType == XmlNodeType.Element) {
						throw new InvalidTagException(xmlReader.Name);
					}
					keepReading &= xmlReader.Read();
				}
			}
		}// void Read(XmlReader)

		public void CopyTo(StorableNameValueCollection collection) {
			foreach (string key in this.AllKeys) {
				collection.Add(key, this[key]);
			}
		}// void CopyTo(StorableNameValueCollection)

		public StorableNameValueCollection(string rootTagName, string itemTagName) {
			m_strRootTagName = rootTagName;
			m_strItemTagName = itemTagName;
		}// ctr
		/// <summary>
		/// Chooses a case-sensitive or case-insensitive current-culture comparer for keys. The
		/// other constructor keeps the base default comparer.
		/// </summary>
		public StorableNameValueCollection(string rootTagName, string itemTagName, bool caseSensitive)
			: base(caseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase) {
			m_strRootTagName = rootTagName;
			m_strItemTagName = itemTagName;
		}// ctr

		/// <summary>
		/// Null or empty input leaves the collection unchanged. Otherwise the string is encoded as
		/// UTF-8 and parsed by Read.
		/// </summary>
		public void ReadFromString(string xml) {
			if (xml != null && xml.Length > 0) {
				using (MemoryStream memory = new MemoryStream(Encoding.UTF8.GetBytes(xml))) {
					using (StreamReader streamReader = new StreamReader(memory)) {
						using (XmlTextReader xmlTextReader = new XmlTextReader(streamReader)) {
							// Setting the resolver to null keeps the reader from fetching any
							// external resource the XML refers to.
							xmlTextReader.XmlResolver = null;
							this.Read(xmlTextReader);
							return;
						}
					}
				}
			}
		}// void ReadFromString(string)

		public override string ToString() {
			using (MemoryStream memory = new MemoryStream()) {
				using (StreamWriter streamWriter = new StreamWriter(memory)) {
					using (XmlTextWriter xmlTextWriter = new XmlTextWriter(streamWriter)) {
						this.Write(xmlTextWriter);
					}
				}
				// The writers are disposed first, which flushes them. MemoryStream.ToArray still
				// works after the stream is closed.
				byte[] buffer = memory.ToArray();
				if (buffer != null && buffer.Length > 0) {
					return Encoding.UTF8.GetString(buffer);
				}
			}
			return string.Empty;
		}// string ToString()
	}// class StorableNameValueCollection
}// namespace
