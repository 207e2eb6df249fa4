/*
 * Builds an indexer or property member from a PropertyInfo or from a binary stream. Serialize5
 * writes the stream form: name, modifiers, attribute count, property type, then a count of index
 * parameters, each written by ParameterAdapter.Serialize8. The reading constructor consumes the
 * same sequence, reading attributes and ParameterAdapter entries for each count. From reflection
 * it records whether a getter and a setter exist, the access modifiers from the getter (or else
 * the setter), the property type and the index parameters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// This class is used to load a system assembly member file
	/// from the database.
	/// </summary>
	internal sealed class PropertyRecord : IndexerPropertyBase
	{
		#region Constructors
		
		public PropertyRecord(IType declaringType, PropertyInfo propertyInfo)
		{
			if (propertyInfo != null)
			{
				this.FullyQualifiedNameStore = propertyInfo.DeclaringType.FullName
					+ "." + propertyInfo.Name;

				// for internal classes
				if (this.FullyQualifiedNameStore.IndexOf('+') >= 0)
				{
					this.FullyQualifiedNameStore =
						this.FullyQualifiedNameStore.Replace("+", ".");
				}

				this.parentType = declaringType;
				
				IProjectService ParserService =
					(IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService));

				this.ProjectFileStore = ParserService.CreateProjectFile();
				if (propertyInfo.CanRead)
				{
					// Only whether the getter region is null carries information here; its
					// coordinates are fixed values.
					this.GetterRegionValue = RegionFactory.CreateRegion(0, 0, 0, 0, -1, -1);
				}
				else
				{
					this.GetterRegionValue = null;
				}

				if (propertyInfo.CanWrite)
				{
					this.SetterRegionValue = RegionFactory.CreateRegion(0, 0, 0, 0, -1, -1);
				}
				else
				{
					this.SetterRegionValue = null;
				}
				
				this.ReturnTypeStore = new TypeReference2(propertyInfo.PropertyType);
				
				MethodInfo method = null;

				// Only TypeLoadException and SecurityException are caught; any other exception
				// from reflection leaves the constructor.
				try
				{
					method = propertyInfo.GetGetMethod(true);
				}
				catch (TypeLoadException)
				{
				}
				catch (SecurityException)
				{
				}

				// A write-only property has no getter, so its setter supplies the access flags
				// instead.
				if (method == null)
				{
					try
					{
						method = propertyInfo.GetSetMethod(true);
					}
					catch (TypeLoadException)
					{
					}
					catch (SecurityException)
					{
					}
				}

				if (method != null)
				{
					// Public is tested on its own; the chain then adds at most one more flag, with
					// FamilyAndAssembly setting both Private and ProtectedInternal.
					if (method.IsPublic)
					{
						this.modifiers |= MemberModifiers.Public;
					}
						
					if (method.IsFamily)
					{
						this.modifiers |= MemberModifiers.Protected;
					}
					else if (method.IsAssembly)
					{
						this.modifiers |= MemberModifiers.Internal;
					}
					else if (method.IsFamilyAndAssembly)
					{
						this.modifiers |= MemberModifiers.Private;
						this.modifiers |= MemberModifiers.ProtectedInternal;
					}				
					else if (method.IsFamilyOrAssembly)
					{
						this.modifiers |= MemberModifiers.ProtectedInternal;
					}				
					else if (method.IsPrivate)
					{
						this.modifiers |= MemberModifiers.Private;
					}
				}
				else
				{
					// With no accessor obtained, the modifiers are replaced by Internal.
					this.modifiers = MemberModifiers.Internal;
				}
		
				ParameterInfo[] piarray = null;

				try
				{
					// If the index parameters cannot be fetched, piarray stays null and no
					// parameters are added. An ordinary property returns an empty array, with the
					// same result.
					piarray = propertyInfo.GetIndexParameters();
				}
				catch (TypeLoadException)
				{
				}
				catch (SecurityException)
				{
				}
			
				if (piarray != null && piarray.Length > 0)
				{
					for (int i = 0; i < piarray.Length; ++i)
					{
						ParameterInfo pi = piarray[i];
					
						this.Parameters.Add(
							new ParameterAdapter(this, pi));
					}
				}
			}
		}

		public PropertyRecord(IType declaringType, BinaryReader reader)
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
				this.ReturnTypeStore = new
					TypeReference2(reader);

				// A type entry read back with a null name leaves the property without a type.
				if (this.ReturnTypeStore.Name == null)
				{
					this.ReturnTypeStore = null;
				}

				// The parameter count follows the type entry in the stream, matching the order
				// Serialize5 writes.
				count = reader.ReadUInt32();

				for (uint i = 0; i < count; i++)
				{
					this.Parameters.Add(new ParameterAdapter(this, reader));
				}
			}
		}
		#endregion
		
		#region IMember Implementation
		
		/// <summary>
		/// Writes a zero attribute count between the modifiers and the property type, where the
		/// reading constructor reads the attributes.
		/// </summary>
		public void Serialize5(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(this.FullyQualifiedNameStore);
				writer.Write((uint)this.modifiers);
				writer.Write((uint)0);

				if (this.ReturnTypeStore != null)
				{
					((TypeReference2)this.ReturnTypeStore).Serialize10(writer);
				}
				else
				{
					new TypeReference2().Serialize10(writer);
				}

				// Every entry of Parameters is cast to ParameterAdapter. The count written first
				// tells the reading constructor how many entries to read, e.g. 2 for this[int,
				// string].
				int count = this.Parameters.Count;

				writer.Write((uint)count);
				
				for (int i = 0; i < count; i++)
				{
					ParameterAdapter systemParameter =
						(ParameterAdapter)this.Parameters[i];

					systemParameter.Serialize8(writer);
				}
			}
		}
		#endregion

	}
}
