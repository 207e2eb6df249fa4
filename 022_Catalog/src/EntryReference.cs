/*
 * Holds a record provider, a name and an access-flags value, set only by the internal constructor
 * and returned by getters.
 */
namespace Catalog
{
	internal sealed class EntryReference
	{
		private Catalog.IRecordProvider file;

		private string name;

		private Catalog.AccessFlags3 type;

		internal EntryReference(Catalog.IRecordProvider file, string name, Catalog.AccessFlags3 type)
		{
			this.file = file;
			this.name = name;
			this.type = type;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public Catalog.IRecordProvider GetFile()
		{
			return this.file;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// Declaring GetType here hides object.GetType, so calls made through this type return the
		/// flags value, not the runtime type.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		public Catalog.AccessFlags3 GetType()
		{
			return this.type;
		}
	}
}
