using TalreLio.GhostDoc;
using System;
using System.Collections.Specialized;
using System.Xml;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// A class containing all acronyms supported by LorvoLor.
	/// </summary>
	public partial class Acronyms
	{
		/// <summary>
		/// Removes all included acronyms.
		/// </summary>
		public void Clear()
		{
			m_colIncludedAcronyms.Clear();
		}

		/// <summary>
		/// Copies the acronyms to the specified collection.
		/// </summary>
		/// <param name="acronyms">The collection to which the acronyms are copied.</param>
		public void CopyTo(Acronyms acronyms)
		{
			// Entries are already upper-case, so the target stores them unchanged.
			foreach ( string strAcronym in m_colIncludedAcronyms )
			{
				acronyms.Include(strAcronym);
			}
		}
		
		/// <summary>
		/// Includes the acronym.
		/// </summary>
		/// <param name="acronym">The acronym to include.</param>
		public void Include(string acronym)
		{
			// Acronyms are always stored upper-cased with the invariant culture, so "xml" and
			// "XML" count as one entry; null throws.
			string strUppercaseAcronym = acronym.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			
			if ( !m_colIncludedAcronyms.Contains(strUppercaseAcronym) )
			{
				m_colIncludedAcronyms.Add(strUppercaseAcronym);
			}
		}

		/// <summary>
		/// Includes the specified acronyms.
		/// </summary>
		/// <param name="acronyms">The acronyms you want to include.</param>
		public void Include(string[] acronyms)
		{
			// A null array throws NullReferenceException.
			foreach ( string strAcronym in acronyms )
			{
				this.Include(strAcronym);
			}
		}

		/// <summary>
		/// Includes the specified acronyms.
		/// </summary>
		/// <param name="acronyms">The acronyms you want to include.</param>
		public void Include(StringCollection acronyms)
		{
			foreach ( string strAcronym in acronyms )
			{
				this.Include(strAcronym);
			}
		}

		/// <summary>
		/// Removes or excludes the specified acronym.
		/// </summary>
		/// <param name="acronym">The acronym you want to remove.</param>
		public void Remove(string acronym)
		{
			// Removal upper-cases in the same way, so casing of the argument does not matter.
			string strUppercaseAcronym = acronym.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			m_colIncludedAcronyms.Remove(strUppercaseAcronym);
		}

		/// <summary>
		/// Verifies whether the specified acronym is known.
		/// </summary>
		/// <param name="possibleAcronym"></param>
		/// <returns>Returns <see langword="true"/> if <paramref name="possibleAcronym"/> is known to be an acronym, otherwise <see langword="false"/>.</returns>
		public bool IsAcronym(string possibleAcronym)
		{
			// Throws on null.
			string strUppercaseAcronym
				= possibleAcronym.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			// if it is a known acronym
			if ( m_colIncludedAcronyms.Contains(strUppercaseAcronym) )
			{
				return true;
			}

			// if an unknown acronym has more than 2 letters and has no vowels
			// we assume it is an acronym missing in the acronyms set.
			if ( possibleAcronym.Length <= 2 )
			{
				return false;
			}
			
			// The vowel check runs on the original casing, not on the upper-cased copy.
			if ( possibleAcronym.IndexOfAny( Characters.EnglishVowels ) != -1 )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the value of the specified, well-known acronym. If no specific value is defined for this acronym,
		/// it will be replaced by an uppercase version of the acronym itself.
		/// </summary>
		/// <param name="acronym">The well-known acronym whose value you want to obtain.</param>
		/// <returns>The value of the acronym.</returns>
		public string this[string acronym]
		{
			get
			{
				if ( !IsAcronym(acronym) )
				{
					return null;
				}
				
				// Guessed acronyms are returned upper-cased too, for example "ctx" gives "CTX".
				return acronym.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		
		/// <summary>
		/// Reads the acronyms from the XML reader.
		/// </summary>
		/// <param name="xmlReader">The reader from which to read.</param>
		public void Read(XmlReader xmlReader)
		{
			m_colIncludedAcronyms.Read(xmlReader);
		}

		/// <summary>
		/// Writes the acronyms to the XML writer.
		/// </summary>
		/// <param name="xmlWriter">The writer to which to write.</param>
		public void Write(XmlWriter xmlWriter)
		{
			m_colIncludedAcronyms.Write(xmlWriter);
		}

		/// <summary>
		/// Returns the included acronyms.
		/// </summary>
		/// <returns>The included acronyms.</returns>
		public string[] GetIncluded()
		{
			// Copies into a new array so that sorting never reorders the stored collection.
			string[] acronyms = new string[ m_colIncludedAcronyms.Count ];
			m_colIncludedAcronyms.CopyTo(acronyms, 0);
			
			Array.Sort(acronyms);
			
			return acronyms;
		}

		
		private StorableStringCollection m_colIncludedAcronyms;

		/// <summary>
		/// Deserializes an instance from the XML reader.
		/// </summary>
		/// <param name="xmlReader">The XML reader from which to retrieve the information.</param>
		public Acronyms(XmlReader xmlReader)
		{
			// "Acronyms" and "Include" are the XML element names; changing them breaks XML written
			// before.
			m_colIncludedAcronyms = new StorableStringCollection("Acronyms", "Include");
			Read(xmlReader);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Acronyms"/> class.
		/// </summary>
		public Acronyms()
		{
			m_colIncludedAcronyms = new StorableStringCollection("Acronyms", "Include");
		}

		/// <summary>
		/// Reads the acronyms from the XML string.
		/// </summary>
		/// <param name="xml">The XML string you want to deserialize.</param>
		public void ReadFromString(string xml)
		{
			if ( xml != null && xml.Length > 0 )
			{
				using ( System.IO.MemoryStream stream =
					new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)) )
				{
					using ( System.IO.StreamReader streamReader = new System.IO.StreamReader(stream) )
					{
						using (XmlTextReader xmlReader = new XmlTextReader(streamReader))
						{
							// Resolving no external resources keeps reading from fetching DTDs or
							// entities.
							xmlReader.XmlResolver = null;
							Read(xmlReader);
						}
					}
				}
			}
		}

		/// <summary>
		/// Serializes the object to an XML string.
		/// </summary>
		/// <returns>The serialized object.</returns>
		public override string ToString()
		{
			using ( System.IO.MemoryStream stream = new System.IO.MemoryStream() )
			{
				using ( System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(stream) )
				{
					using ( XmlTextWriter xmlWriter = new XmlTextWriter(streamWriter) )
					{
						Write(xmlWriter);
					}
				}

				// The writer is disposed by now, so every byte has been flushed into the stream.
				byte[] buffer = stream.ToArray();
				if ( buffer != null && buffer.Length > 0 )
				{
					return System.Text.Encoding.UTF8.GetString(buffer);
				}
			}
			
			return string.Empty;
		}
	}
}
