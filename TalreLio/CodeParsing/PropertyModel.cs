/*
 * Builds a property model either from a reflected property or from a binary record, and Serialize2
 * writes that record back. The reflection path takes the full name from the declaring type,
 * derives modifiers from the getter (or from the setter when no getter is found) and marks
 * accessors with placeholder regions. The binary path unpacks modifiers and accessor flags from
 * one 32-bit word, then reads attributes and the return type.
 */
namespace CodeParsing
{
	using System.IO;
	using System.Reflection;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	internal sealed class PropertyModel : PropertyBase
	{
		public PropertyModel(IType declaringType, PropertyInfo property)
		{
			if (declaringType != null)
			{
				if (property != null)
				{
					// Nested types show '+' in reflection names, so type "Outer+Inner" with
					// property "Size" gives "Outer+Inner.Size", which then becomes
					// "Outer.Inner.Size".
					FullyQualifiedNameStore = string.Concat(((PropertyInfo)property).DeclaringType.FullName, ".", ((PropertyInfo)property).Name);
					if (((string)FullyQualifiedNameStore).IndexOf((char)'+') >= 0)
					{
						FullyQualifiedNameStore = FullyQualifiedNameStore.Replace("+", ".");
					}
					parentType = declaringType;
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
					ProjectFileStore = projectService.CreateProjectFile();
					if (property.CanRead)
					{
						// A non-null region only records that the accessor exists; its positions
						// are placeholders, and null marks a missing accessor.
						GetterRegionValue = RegionFactory.CreateRegion(0, 0, 0, 0, -1, -1);
					}
					else
					{
						GetterRegionValue = null;
					}
					if (property.CanWrite)
					{
						SetterRegionValue = RegionFactory.CreateRegion(0, 0, 0, 0, -1, -1);
					}
					else
					{
						SetterRegionValue = null;
					}
					ReturnTypeStore = new TypeReference2(property.PropertyType);
					System.Reflection.MethodInfo accessor = null;
					// The getter is tried first, non-public ones included. A load or security
					// failure leaves the accessor null, and the setter is then tried the same way.
					try
					{
						accessor = property.GetGetMethod(true);
					}
					catch (System.TypeLoadException)
					{
					}
					catch (System.Security.SecurityException)
					{
					}
					if (accessor == null)
					{
						try
						{
							accessor = property.GetSetMethod(true);
						}
						catch (System.TypeLoadException)
						{
						}
						catch (System.Security.SecurityException)
						{
						}
					}
					if (accessor != null)
					{
						// A static accessor adds Const here and Static further down, so static
						// properties carry both flags.
						if (accessor.IsStatic)
						{
							modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Const;
						}
						// One access level is picked in the order public, private, protected
						// internal, internal, protected; protected internal sets both Protected
						// and Internal.
						if (accessor.IsPublic)
						{
							modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public;
						}
						else
						{
							if (accessor.IsPrivate)
							{
								modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
							}
							else
							{
								if (accessor.IsFamilyOrAssembly)
								{
									modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
									modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
								}
								else
								{
									if (accessor.IsAssembly)
									{
										modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
									}
									else
									{
										if (accessor.IsFamily)
										{
											modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
										}
									}
								}
							}
						}
						if (accessor.IsFinal)
						{
							modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Sealed;
						}
						if (accessor.IsStatic)
						{
							modifiers = modifiers | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Static;
						}
					}
					else
					{
						// With no accessor found, all modifiers are replaced by Private alone.
						modifiers = TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
					}
				}
			}
		}

		/// <summary>
		/// Bits 29 and 30 of the flag word mark a getter and a setter; the low 29 bits, masked with
		/// 536870911, hold the modifiers.
		/// </summary>
		private const uint FLAG_HASGET = (1U << 29);

		private const uint FLAG_HASSET = (1U << 30);

		/// <summary>
		/// Reads the name, the flag word, an attribute count with that many attributes, then the
		/// return type, in the order Serialize2 writes them.
		/// </summary>
		public PropertyModel(IType declaringType, BinaryReader reader)
		{
			if (reader != null)
			{
				FullyQualifiedNameStore = reader.ReadString();
				parentType = declaringType;
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				ProjectFileStore = projectService.CreateProjectFile();
				uint flags = reader.ReadUInt32();
				modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)(int)(flags & 536870911u);
				bool hasGetter = (flags & FLAG_HASGET) == FLAG_HASGET;
				bool hasSetter = (flags & FLAG_HASSET) == FLAG_HASSET;
				if (hasGetter)
				{
					// A region filled with -1 marks an accessor that is present in the record but
					// has no source location.
					GetterRegionValue = RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1);
				}
				if (hasSetter)
				{
					SetterRegionValue = RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1);
				}
				uint attributeCount = reader.ReadUInt32();
				for (uint i = 0U; i < attributeCount; i++)
				{
					Attributes.Add(new AttributeCollection2(reader));
				}
				ReturnTypeStore = new TypeReference2(reader);
				if (ReturnTypeStore.Name == null)
				{
					ReturnTypeStore = null;
				}
			}
		}

		public void Serialize2(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(FullyQualifiedNameStore);
				// Packs modifiers with bit 29 for a getter and bit 30 for a setter; for example
				// modifiers 5 with both accessors gives 5 + 536870912 + 1073741824. Attributes are
				// not written here, so an attribute count of zero follows the flags.
				((BinaryWriter)writer).Write((uint)((uint)modifiers + (CanGet ? (1U << 29) : (0 * (1U << 29))) + (CanSet ? FLAG_HASSET : 0)));
				writer.Write(0U);
				// A missing return type is written as an empty TypeReference2, because the reader
				// always reads a type record at this point and would otherwise fall out of step.
				if (ReturnTypeStore != null)
				{
					((TypeReference2)ReturnTypeStore).Serialize10(writer);
				}
				else
				{
					new TypeReference2().Serialize10(writer);
				}
			}
		}
	}
}
