/*
 * Builds an event member either by reflecting over an EventInfo or by reading it back from a
 * binary stream, and Serialize6 writes the stream form. The reflecting path derives a dotted name,
 * takes access modifiers from the add accessor (falling back to the raise accessor) and records
 * the handler type. The stream path reads name, modifiers, an attribute count with its attributes,
 * then the handler type. Both paths attach a project file created by the IProjectService
 * registered with ServiceManager.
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
	internal sealed class EventRecord : EventMemberBase
	{
		#region Constructors
		
		public EventRecord(IType declaringType, EventInfo eventInfo)
		{
			if (eventInfo != null)
			{
				this.FullyQualifiedNameStore = eventInfo.DeclaringType.FullName
					+ "." + eventInfo.Name;

				// for internal classes
				if (this.FullyQualifiedNameStore.IndexOf('+') >= 0)
				{
					// Nested types show '+' in FullName, so Outer+Inner with event Changed becomes
					// Outer.Inner.Changed.
					this.FullyQualifiedNameStore =
						this.FullyQualifiedNameStore.Replace("+", ".");
				}

				this.parentType = declaringType;
				
				IProjectService parserService =
					(IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService));

				this.ProjectFileStore = parserService.CreateProjectFile();

				MethodInfo method = null;

				// Reflection failures while fetching the add accessor are swallowed so the record
				// is still built; only OutOfMemoryException is rethrown.
				try
				{
					method = eventInfo.GetAddMethod(true);
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch
				{
				}

				// Without an add accessor the raise accessor is tried, with the same exception
				// handling.
				if (method == null)
				{
					try
					{
						method = eventInfo.GetRaiseMethod(true);
					}
					catch (OutOfMemoryException)
					{
						throw;
					}
					catch
					{
					}
				}

				if (method != null)
				{
					// Public is tested on its own, then the else-if chain adds at most one further
					// access flag. FamilyAndAssembly sets both Private and ProtectedInternal.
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
					// When neither accessor was obtained, the modifiers are replaced with Internal
					// rather than combined.
					this.modifiers = MemberModifiers.Internal;
				}

				this.ReturnTypeStore = new TypeReference2(eventInfo.EventHandlerType);
			}
		}

		public EventRecord(IType declaringType, BinaryReader reader) 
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

				// A type entry read back with a null name is turned into a null handler type.
				if (this.ReturnTypeStore.Name == null)
				{
					this.ReturnTypeStore = null;
				}
			}
		}

		#endregion

		#region IMember Implementation

		/// <summary>
		/// Writes a zero attribute count after the modifiers, where the reading constructor expects
		/// the attributes.
		/// </summary>
		public void Serialize6(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(this.FullyQualifiedNameStore);
				writer.Write((uint)this.modifiers);
				writer.Write((uint)0);

				// A default TypeReference2 is written for a missing handler type, so the reader
				// always finds a type entry after the attribute count.
				if (this.ReturnTypeStore != null)
				{
					((TypeReference2)this.ReturnTypeStore).Serialize10(writer);
				}
				else
				{
					(new TypeReference2()).Serialize10(writer);
				}
			}
		}

		#endregion
	}
}
