using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using TalreLio.Core.Services;

namespace NetSpell.SpellChecker
{
	/// <summary>
	/// configuration settings and access to all the SpellChecker instances
	/// </summary>
	public sealed class SpellCheckerManager
	{

		/// <summary>
		/// SpellCheckerManager default instance
		/// </summary>
		/// <remarks>
		/// The default instance of the SpellCheckerManager
		/// </remarks>
		public static SpellCheckerManager Instance
		{
			get
			{
				return _defaultInstance;
			}
		}

		// holder for the SpellCheckers
		private Hashtable _spellCheckers = new Hashtable();
		/// <summary>
		/// Dictionaries are read from the "Dic" folder under the installed application path.
		/// </summary>
		private string _dictionaryFolder = Path.Combine(FileUtilityService.InstalledAppPath, "Dic");

		private SpellCheckerManager()
		{

		}

		/// <summary>
		/// Get a Spelling object with fully populated data 
		/// from the default or named SpellChecker
		/// </summary>
		/// <param name="name">Name of the SpellChecker to load</param>
		/// <returns>Populated Spelling object</returns>
		/// <remarks>
		/// Returns a Spelling object containing data from 
		/// the specified SpellChecker
		/// </remarks>
		public Spelling GetSpellChecker(string name)
		{
			if (name == null)
			{
				return null;
			}

			// Checkers are cached by name and created on first request; the Hashtable is not
			// locked, so two threads asking for a new name together can both reach Add and the
			// second throws.
			Spelling s = (Spelling) _spellCheckers[name];
			if (s == null)
			{
				s = new Spelling(name);
				_spellCheckers.Add(name, s);
			}

			return s;
		}

		/// <summary>
		/// Gets a list of configured SpellCheckers
		/// </summary>
		/// <value>string array containing the known SpellCheckers</value>
		/// <remarks>
		/// Returns a string array containing the names 
		/// of the configured SpellCheckers
		/// </remarks>
		public string[] GetDictionaries()	
		{
			// Returns dictionary names as .dic file names without extension, in the order set by
			// the creation-time sort.
			ArrayList _dictionaries = new ArrayList();

			if (Directory.Exists(_dictionaryFolder))
			{
				DirectoryInfo dicDirectory = new DirectoryInfo(_dictionaryFolder);
				FileInfo[] dicFiles = dicDirectory.GetFiles("*.dic");

				FileUtilityService.SortFilesByCreationTimeInDirectory(dicFiles);
				
				int dicFilesCount = dicFiles.Length;
				for (int i=0; i<dicFilesCount; i++)
				{
					string dicName = Path.GetFileNameWithoutExtension(dicFiles[i].Name);
					_dictionaries.Add(dicName);
				}
			}

			// When the folder is missing or holds no .dic files, null is returned rather than an
			// empty array.
			if (_dictionaries != null && _dictionaries.Count > 0)
			{
				string[] retVal = new string[_dictionaries.Count];
				_dictionaries.CopyTo(retVal);

				return retVal;
			}
			else
				return null;
		}

		#region private class

		// singleton instance
		private static SpellCheckerManager _defaultInstance = new SpellCheckerManager();
		
		#endregion
	}
}
