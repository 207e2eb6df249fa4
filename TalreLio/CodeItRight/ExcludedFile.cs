using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Contains file properties - file path, date, note and user name.
	/// </summary>
	[Serializable]
	public sealed class ExcludedFile
	{
		/// <summary>
		/// This item is set only by the one-argument constructor and is not exposed as a property,
		/// so it is not kept when the object is serialized and read back.
		/// </summary>
		private FileCollection.FileItem _item;

		public ExcludedFile()
		{
		}

		/// <summary>
		/// Gives the object a file item so that GetRelativeFilePath can return a real path.
		/// </summary>
		public ExcludedFile(FileCollection.FileItem item)
		{
			_item = item;
		}

		/// <summary>
		/// File path.
		/// </summary>
		public string File { get; set; }

		/// <summary>
		/// Date associated with the excluded file.
		/// </summary>
		public string Date { get; set; }

		/// <summary>
		/// Note/reason why file was excluded/ignored.
		/// </summary>
		public string Note { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string User { get; set; }

		/// <summary>
		/// Returns the relative path of the file corresponding to the node. 
		/// </summary>
		/// <returns>Relative path of the file corresponding to the node. </returns>
		public string GetRelativeFilePath()
		{
			// Objects made by the parameterless constructor, including any read back from storage,
			// have no item and get an empty string.
			if (_item != null)
			{
				return _item.GetRelativeFilePath();
			}

			return string.Empty;
		}
	}
}
