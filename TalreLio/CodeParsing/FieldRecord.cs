/*
 * Builds a field member from a FieldInfo or from a binary stream. Serialize7 writes the stream
 * form in the order the reading constructor consumes it: name, modifiers, attribute count with
 * attributes, field type. From reflection it takes the dotted name, the special-name, access and
 * static flags, and the field type. Both paths attach a project file from the IProjectService.
 */
using System;
using System.IO;
using System.Reflection;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// This class is used to load a system assembly member file
	/// from the database.
	/// </summary>
	internal sealed class FieldRecord : FieldMemberBase
	{
		#region Constructors

		public FieldRecord(IType declaringType, System.Reflection.FieldInfo fieldInfo)
		{
			if (fieldInfo != null)
			{
				this.FullyQualifiedNameStore = fieldInfo.DeclaringType.FullName
					+ "." + fieldInfo.Name;

				// for internal classes
				if (this.FullyQualifiedNameStore.IndexOf('+') >= 0)
				{
					// Nested types show '+' in FullName; e.g. Outer+Inner.count becomes
					// Outer.Inner.count.
					this.FullyQualifiedNameStore =
						this.FullyQualifiedNameStore.Replace("+", ".");
				}

				this.parentType = declaringType;

				IProjectService parserService =
					(IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService));

				this.ProjectFileStore = parserService.CreateProjectFile();

				if (fieldInfo.IsSpecialName)
				{
					this.modifiers |= MemberModifiers.SpecialName;
				}

				if (fieldInfo.IsPublic)
				{
					this.modifiers |= MemberModifiers.Public;
				}
				
				// After Public is checked separately, only the first matching access kind in this
				// chain is added. If none matches nothing is added here, and there is no fallback
				// to Internal.
				if (fieldInfo.IsFamily)
				{
					this.modifiers |= MemberModifiers.Protected;
				}
				else if (fieldInfo.IsAssembly)
				{
					this.modifiers |= MemberModifiers.Internal;
				}
				else if (fieldInfo.IsFamilyAndAssembly)
				{
					this.modifiers |= MemberModifiers.Private;
					this.modifiers |= MemberModifiers.ProtectedInternal;
				}				
				else if (fieldInfo.IsFamilyOrAssembly)
				{
					this.modifiers |= MemberModifiers.ProtectedInternal;
				}				
				else if (fieldInfo.IsPrivate)
				{
					this.modifiers |= MemberModifiers.Private;
				}
				
				if (fieldInfo.IsStatic)
				{
					this.modifiers |= MemberModifiers.Static;
				}
	
				// If the assembly holding the field type cannot be found, an empty TypeReference2
				// is stored. This is the same value Serialize7 writes when the type is null.
				try
				{
					this.ReturnTypeStore = new TypeReference2(fieldInfo.FieldType);
				}
				catch (FileNotFoundException)
				{
					this.ReturnTypeStore = new TypeReference2();
				}
			}
		}

		public FieldRecord(IType declaringType, BinaryReader reader)
		{
			if (reader != null)
			{
				this.FullyQualifiedNameStore = reader.ReadString();
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)(int)reader.ReadUInt32();
				this.parentType = declaringType;

				uint count = reader.ReadUInt32();

				for(uint i = 0; i < count; i++)
				{
					this.Attributes.Add(new AttributeCollection2(reader));
				}

				IProjectService parserService =
					(IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService));

				this.ProjectFileStore = parserService.CreateProjectFile();

				this.ReturnTypeStore = new TypeReference2(reader);

				// A type entry whose name reads back as null leaves the field without a type.
				if (this.ReturnTypeStore.Name == null)
				{
					this.ReturnTypeStore = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Writes a zero attribute count after the modifiers, where the reading constructor reads
		/// the attributes.
		/// </summary>
		public void Serialize7(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(this.FullyQualifiedNameStore);
				writer.Write((uint)this.modifiers);
				writer.Write((uint)0);

				// A type entry is always written, so the stream stays aligned for whatever the
				// reader consumes next.
				if (this.ReturnTypeStore != null)
				{
					((TypeReference2)this.ReturnTypeStore).Serialize10(writer);
				}
				else
				{
					new TypeReference2().Serialize10(writer);
				}
			}
		}
	}
}
