/*
 * Holds one class entry of a binary database. The stream constructor and WriteToDatabase use the
 * same field order: name string, 32-bit offset, 32-bit modifiers, then 16-bit kind. A record
 * written by one can therefore be read back by the other. The second constructor fills the same
 * fields from an IClassInterface instead of a stream.
 */
using System.IO;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// This class is used to load a system assembly class file
	/// from the database.
	/// </summary>
	internal sealed class ClassRecord : DatabaseRecord, ISystemClassStub
	{
		private uint offset;
		private string databaseFileName = string.Empty;

		#region Constructor

		public ClassRecord(BinaryReader reader, string aliasName,
			string databaseFileName)
		{
			this.databaseFileName = databaseFileName;

			ITypeDeclaration declaration = new TypeDeclarationModel(null, this);

			declaration.NamespaceDeclaration = new TypeResolver(aliasName);
			this.TypeDeclarations.Add(declaration);

			// With a null reader the type declaration is still added, but name, offset, modifiers
			// and kind stay unset.
			if (reader != null)
			{
				this.FullyQualifiedName = reader.ReadString();
				this.offset = reader.ReadUInt32();
				// Modifiers are read as unsigned 32-bit and cast through int to the enum.
				// WriteToDatabase casts them back to uint, so the bit pattern round-trips.
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)(int)reader.ReadUInt32();
				this.TypeKind = (ClassType)reader.ReadInt16();
			}
		}

		public ClassRecord(IClassInterface iInterface, string aliasName)
		{
			// The alias name is kept as the database file name here. Unlike the stream
			// constructor, the declaration is added only when an interface is given.
			this.databaseFileName = aliasName;

			ITypeDeclaration declaration = new TypeDeclarationModel(null, this);

			if (iInterface != null)
			{
				declaration.NamespaceDeclaration = new TypeResolver(iInterface.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName);
				this.TypeDeclarations.Add(declaration);

				this.FullyQualifiedName = iInterface.FullyQualifiedName;
				this.modifiers = iInterface.Modifiers;
				this.TypeKind = iInterface.ClassType;
			}
		}
		
		#endregion
		
		#region Properties
		
		public string DatabaseFileName
		{
			get { return this.databaseFileName; }
		}

		public uint Offset
		{
			get { return this.offset; }
			set { this.offset = value; }
		}

		#endregion

		#region Methods

		public override void WriteToDatabase(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(this.FullyQualifiedName);
				writer.Write(this.offset);
				writer.Write((uint)this.modifiers);
				writer.Write((short)this.TypeKind);
			}
		}
		#endregion

	}
}
