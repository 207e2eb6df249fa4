/*
 * Builds and serializes records for a type and for its events, fields and properties. Each record
 * can be filled either from a reflection object or from a BinaryReader positioned at data written
 * by the matching write method. The reflection constructors take names, access flags, member types
 * and, for properties, parameters from runtime metadata. The reader constructors consume values in
 * exactly the order the write methods emit them, so both sides must change together. Member
 * records also fetch a project service from the global service manager and ask it for a project
 * file, so that service must be available before any member record is built.
 */
namespace Parsing
{
	using System;
	using System.IO;
	using System.Reflection;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	/// <summary>
	/// Keeps a type's name, offset, modifiers and class kind, which form its four-value serialized
	/// layout, plus the database file name passed to the constructor, which is exposed read-only
	/// and never written.
	/// </summary>
	internal sealed class DatabaseTypeRecord:ReflectedClass, TalreLio.CodeObjectModel.Reflection.ISystemClassStub, TalreLio.CodeObjectModel.Reflection.ISystemClass, TalreLio.CodeObjectModel.Reflection.IClassInterface, TalreLio.CodeObjectModel.Reflection.IClassBase, TalreLio.CodeObjectModel.Reflection.IDecoration, System.IComparable, TalreLio.CodeObjectModel.Reflection.IType, TalreLio.CodeObjectModel.Reflection.IClassContent, TalreLio.CodeObjectModel.Reflection.ITypeParameters
	{
		/// <summary>
		/// Assigned only by the reader constructor and the Offset setter, and written back as an
		/// unsigned value with no range check.
		/// </summary>
		private uint offset;
		public DatabaseTypeRecord(System.IO.BinaryReader reader, string namespaceName, string databaseFileName)
		{
		{
			this.databaseFileName = string.Empty;
			this.databaseFileName = databaseFileName;
			// The declaration is created and added whether or not a reader is given, so even a
			// record built with a null reader has exactly one declaration.
			TalreLio.CodeObjectModel.Reflection.ITypeDeclaration declaration = new TypeDeclaration2(null, this);
			declaration.NamespaceDeclaration = (TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration)new SystemTypeResolver(namespaceName);
			this.declarations.Add(declaration);
			// These four reads must stay in this order to match WriteToDatabase: name, offset,
			// modifiers stored as uint, then class kind stored as a 16-bit value.
			if (reader != null)
			{
				this.FullyQualifiedName = SingletonHolder0792.Invoke(reader);
				this.offset = SingletonHolder108.Invoke(reader);
				// The stored integer is cast straight to the enum, so bits without a named member
				// are kept as they are rather than rejected.
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)SingletonHolder108.Invoke(reader);
				this.classKind = (TalreLio.CodeObjectModel.Reflection.ClassType)Int16Reader.Invoke(reader);
			}
		}
		}
		private string databaseFileName;
		public DatabaseTypeRecord(TalreLio.CodeObjectModel.Reflection.IClassInterface source, string databaseFileName)
		{
		{
			this.databaseFileName = string.Empty;
			this.databaseFileName = databaseFileName;
			TalreLio.CodeObjectModel.Reflection.ITypeDeclaration declaration = new TypeDeclaration2(null, this);
			// Unlike the reader constructor, the declaration is added only when source is not
			// null; with a null source the record has no declarations, and its name, modifiers and
			// kind are not assigned here.
			if (source != null)
			{
				// The namespace comes from the source's first declaration only; further
				// declarations of the source are not copied.
				declaration.NamespaceDeclaration = (TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration)new SystemTypeResolver(((TalreLio.CodeObjectModel.Reflection.IClassContent)((TalreLio.CodeObjectModel.Reflection.IType)source).TypeDeclarations.FirstDeclaration.NamespaceDeclaration).FullyQualifiedName);
				this.declarations.Add(declaration);
				// Offset is not taken from the source, so it stays zero until it is set through
				// Offset.
				this.FullyQualifiedName = ((TalreLio.CodeObjectModel.Reflection.IClassContent)source).FullyQualifiedName;
				this.modifiers = ((TalreLio.CodeObjectModel.Reflection.IDecoration)source).Modifiers;
				this.classKind = ((TalreLio.CodeObjectModel.Reflection.IClassBase)source).ClassType;
			}
		}
		}
		public string DatabaseFileName
		{
		get
		{
			return this.databaseFileName;
		}
		}
		/// <summary>
		/// The setter lets callers change the value that WriteToDatabase writes after the record
		/// was built.
		/// </summary>
		public uint Offset
		{
		get
		{
			return this.offset;
		}
		set
		{
			this.offset = value;
		}
		}
		/// <summary>
		/// A null writer writes nothing. Values go out as name, offset, modifiers widened to uint
		/// and class kind narrowed to short, the same order and widths the reader constructor reads
		/// back.
		/// </summary>
		public override void WriteToDatabase(System.IO.BinaryWriter writer)
		{
		if (writer != null)
		{
			SingletonHolder1322.Invoke(writer, this.FullyQualifiedName);
			SingletonHolder1072.Invoke(writer, this.offset);
			SingletonHolder1072.Invoke(writer, (uint)this.modifiers);
			SingletonHolder0522.Invoke(writer, (short)this.classKind);
		}
		}
	}
	/// <summary>
	/// Describes an event by its dotted full name, modifiers and member type, filled either from
	/// reflection or from a stream.
	/// </summary>
	internal sealed class EventRecord:EventMemberBase
	{
		public EventRecord(TalreLio.CodeObjectModel.Reflection.IType parent, EventInfo eventInfo)
		{
			// Everything below is skipped when this guard on eventInfo fails, leaving the record
			// unfilled.
			if (SingletonHolder020.Call(eventInfo, null))
			{
				// The full name is the declaring-type string, a dot and the member's name, joined
				// in that order.
				this.fullName = StringJoiner.Call(SingletonHolder097.Invoke(DeclaringTypeGetter.Invoke(eventInfo)), ".", TypeNameHelper.Invoke(eventInfo));
				// Any '+' in the joined name, such as the separator reflection uses for nested
				// types, is swapped for '.', e.g. Outer+Inner.Changed becomes Outer.Inner.Changed.
				if (SingletonHolder0742.Invoke(this.fullName, '+') >= 0)
				{
					this.fullName = SingletonHolder105.Invoke(this.fullName, "+", ".");
				}
				this.parentType = parent;
				// The service is looked up by its type handle and cast to IProjectService; each
				// record creates and keeps its own project file.
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				// Two accessor lookups are tried in turn, and the second runs only when the first
				// returned nothing or threw. Every exception other than OutOfMemoryException is
				// swallowed, so a failed lookup counts as a missing method.
				System.Reflection.MethodInfo method = null;
				try
				{
					method = SingletonHolder084.Invoke(eventInfo, true);
				}
				catch (System.OutOfMemoryException)
				{
					// Out-of-memory is rethrown instead of being treated as a missing accessor.
					throw;
				}
				catch (System.Exception)
				{
				}
				if (MethodEquality.Call(method, null))
				{
					try
					{
						method = SingletonHolder1242.Invoke(eventInfo, true);
					}
					catch (System.OutOfMemoryException)
					{
						throw;
					}
					catch (System.Exception)
					{
					}
				}
				if (MethodInequality.Call(method, null))
				{
					// Static is added on its own; after that only the first access check that
					// passes adds bits, so a method gets a single access level, with the combined
					// case adding both Protected and Internal.
					if (SingletonHolder0702.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Static;
					}
					if (SingletonHolder028.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public;
					}
					else if (Writer.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
					}
					else if (SingletonHolder123.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
					}
					else if (AssemblyCheck.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
					}
					else if (FamilyCheck.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
					}
				}
				else
				{
					// With no accessor found, modifiers are assigned rather than or-ed, so the
					// result is exactly Private with no Static bit.
					this.modifiers = TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
				}
				// The member type is built from the event itself, not from the accessor found
				// above.
				this.memberType = new MemberBody(SingletonHolder0592.Invoke(eventInfo));
			}
		}
		/// <summary>
		/// Reads in the order WriteTo writes: name, modifiers, attribute count followed by that
		/// many attribute sections, then the member type.
		/// </summary>
		public EventRecord(TalreLio.CodeObjectModel.Reflection.IType parent, System.IO.BinaryReader reader)
		{
			if (reader != null)
			{
				this.fullName = SingletonHolder0792.Invoke(reader);
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)SingletonHolder108.Invoke(reader);
				this.parentType = parent;
				{
					// The count comes straight from the stream with no upper bound; data produced
					// by WriteTo always holds zero here, so the loop does not run for it.
					uint attributeCount = SingletonHolder108.Invoke(reader);
					for (uint index = 0; index < attributeCount; index++)
					{
						this.Attributes.Add((TalreLio.CodeObjectModel.Reflection.IAttributeSection)new AttributeSectionReader(reader));
					}
				}
				// Creating the project file between reads takes nothing from the reader, so the
				// stream position is unaffected.
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				this.memberType = new MemberBody(reader);
				// A member type whose name is null is replaced by null; WriteTo then writes a
				// freshly built MemberBody in its place.
				if (((TalreLio.CodeObjectModel.Reflection.IClassContent)this.memberType).Name == null)
				{
					this.memberType = null;
				}
			}
		}
		/// <summary>
		/// Writes name, modifiers, a zero attribute count and member type; no attribute sections
		/// are written.
		/// </summary>
		public void WriteTo(BinaryWriter writer)
		{
			if (writer != null)
			{
				SingletonHolder1322.Invoke(writer, this.fullName);
				SingletonHolder1072.Invoke(writer, (uint)this.modifiers);
				SingletonHolder1072.Invoke(writer, (uint)0);
				if (this.memberType != null)
				{
					((MemberBody)this.memberType).WriteTo(writer);
					return;
				}
				// A member type is always written, even when none is held, because the reader
				// constructor always reads one and would otherwise fall out of step.
				new MemberBody().WriteTo(writer);
			}
		}
	}
	/// <summary>
	/// Describes a field by the same dotted name, modifiers and member type, filled from reflection
	/// or from a stream in the event record's layout.
	/// </summary>
	internal sealed class FieldRecord:FieldMemberBase
	{
		public FieldRecord(TalreLio.CodeObjectModel.Reflection.IType parent, FieldInfo fieldInfo)
		{
			if (Segment.Call(fieldInfo, null))
			{
				this.fullName = StringJoiner.Call(SingletonHolder097.Invoke(DeclaringTypeGetter.Invoke(fieldInfo)), ".", TypeNameHelper.Invoke(fieldInfo));
				if (SingletonHolder0742.Invoke(this.fullName, '+') >= 0)
				{
					this.fullName = SingletonHolder105.Invoke(this.fullName, "+", ".");
				}
				this.parentType = parent;
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				// The read-only and static flags are added independently of the access level.
				if (SingletonHolder0252.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.ReadOnly;
				}
				if (SingletonHolder0362.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Static;
				}
				// Only the first access check that passes adds bits; unlike events and properties,
				// a field that matches none gets no access modifier rather than Private.
				if (SingletonHolder039.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public;
				}
				else if (SingletonHolder099.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
				}
				else if (FieldFamilyOrAssemblyCheck.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
				}
				else if (SingletonHolder1272.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
				}
				else if (SingletonHolder029.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
				}
				// Const is added after the access level and independently of it.
				if (Stage.Invoke(fieldInfo))
				{
					this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Const;
				}
				// A FileNotFoundException while resolving the field type leaves an empty
				// MemberBody instead of aborting the record; any other exception propagates.
				try
				{
					this.memberType = new MemberBody(FieldTypeGetter.Invoke(fieldInfo));
				}
				catch (System.IO.FileNotFoundException)
				{
					this.memberType = new MemberBody();
				}
			}
		}
		/// <summary>
		/// Uses the same layout as the event reader: name, modifiers, counted attribute sections,
		/// member type.
		/// </summary>
		public FieldRecord(TalreLio.CodeObjectModel.Reflection.IType parent, System.IO.BinaryReader reader)
		{
			if (reader != null)
			{
				this.fullName = SingletonHolder0792.Invoke(reader);
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)SingletonHolder108.Invoke(reader);
				this.parentType = parent;
				{
					uint attributeCount = SingletonHolder108.Invoke(reader);
					for (uint index = 0; index < attributeCount; index++)
					{
						this.Attributes.Add((TalreLio.CodeObjectModel.Reflection.IAttributeSection)new AttributeSectionReader(reader));
					}
				}
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				this.memberType = new MemberBody(reader);
				// The member type is dropped to null when its name is null, which WriteTo undoes
				// by writing an empty MemberBody.
				if (((TalreLio.CodeObjectModel.Reflection.IClassContent)this.memberType).Name == null)
				{
					this.memberType = null;
				}
			}
		}
		/// <summary>
		/// Writes name, modifiers, a zero attribute count and member type, with no attribute section.
		/// </summary>
		public void WriteTo(BinaryWriter writer)
		{
			if (writer != null)
			{
				SingletonHolder1322.Invoke(writer, this.fullName);
				SingletonHolder1072.Invoke(writer, (uint)this.modifiers);
				SingletonHolder1072.Invoke(writer, (uint)0);
				if (this.memberType != null)
				{
					((MemberBody)this.memberType).WriteTo(writer);
					return;
				}
				// Writing an empty body keeps the layout fixed for the reader constructor, which
				// always reads a member type.
				new MemberBody().WriteTo(writer);
			}
		}
	}
	/// <summary>
	/// Describes a property by name, modifiers, member type, accessor presence and parameters,
	/// filled from reflection or from a stream.
	/// </summary>
	internal sealed class PropertyRecord:PropertyMemberBase
	{
		public PropertyRecord(TalreLio.CodeObjectModel.Reflection.IType parent, PropertyInfo propertyInfo)
		{
			if (SingletonHolder0112.Call(propertyInfo, null))
			{
				this.fullName = StringJoiner.Call(SingletonHolder097.Invoke(DeclaringTypeGetter.Invoke(propertyInfo)), ".", TypeNameHelper.Invoke(propertyInfo));
				if (SingletonHolder0742.Invoke(this.fullName, '+') >= 0)
				{
					this.fullName = SingletonHolder105.Invoke(this.fullName, "+", ".");
				}
				this.parentType = parent;
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				// getAccessor is non-null only when the first check passes, and setAccessor only
				// when the second does; both receive the same fixed region.
				if (SingletonHolder082.Invoke(propertyInfo))
				{
					this.getAccessor = RegionFactory.Create(0, 0, 0, 0, -1, -1);
				}
				else
				{
					this.getAccessor = null;
				}
				if (SingletonHolder041.Invoke(propertyInfo))
				{
					this.setAccessor = RegionFactory.Create(0, 0, 0, 0, -1, -1);
				}
				else
				{
					this.setAccessor = null;
				}
				// Unlike the field constructor, building the member type is not wrapped in a try,
				// so a failure here ends the constructor.
				this.memberType = new MemberBody(PropertyTypeGetter.Invoke(propertyInfo));
				MethodInfo method = null;
				// These lookups catch only TypeLoadException and SecurityException, and any other
				// exception escapes the constructor, unlike the event version, which swallows
				// everything but OutOfMemoryException.
				try
				{
					method = GetterLookup.Invoke(propertyInfo, true);
				}
				catch (System.TypeLoadException)
				{
				}
				catch (System.Security.SecurityException)
				{
				}
				if (MethodEquality.Call(method, null))
				{
					try
					{
						method = SingletonHolder0092.Invoke(propertyInfo, true);
					}
					catch (System.TypeLoadException)
					{
					}
					catch (System.Security.SecurityException)
					{
					}
				}
				if (MethodInequality.Call(method, null))
				{
					// As for events, Static is added separately and only the first access check
					// that passes contributes.
					if (SingletonHolder0702.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Static;
					}
					if (SingletonHolder028.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public;
					}
					else if (Writer.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
					}
					else if (SingletonHolder123.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
					}
					else if (AssemblyCheck.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
					}
					else if (FamilyCheck.Invoke(method))
					{
						this.modifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
					}
				}
				else
				{
					// No accessor found means modifiers become exactly Private, overwriting the
					// Static and access bits.
					this.modifiers = TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
				}
				// The parameter lookup is guarded the same way; a null or empty array, including
				// one lost to a caught exception, adds no parameters.
				ParameterInfo[] parameters = null;
				try
				{
					parameters = SingletonHolder136.Invoke(propertyInfo);
				}
				catch (System.TypeLoadException)
				{
				}
				catch (System.Security.SecurityException)
				{
				}
				if (parameters != null && parameters.Length != 0)
				{
					// Each parameter is wrapped with this record as its owner, e.g. a property
					// with two parameters ends with Parameters.Count of 2, which WriteTo later
					// writes as the count.
					for (int index = 0; index < parameters.Length; index++)
					{
						ParameterInfo parameter = parameters[index];
						this.Parameters.Add((TalreLio.CodeObjectModel.Reflection.IParameter)new ReflectedParameter((TalreLio.CodeObjectModel.Reflection.IMember)this, parameter));
					}
				}
			}
		}
		/// <summary>
		/// Extends the event and field layout with a trailing parameter count and parameters, read
		/// after the member type.
		/// </summary>
		public PropertyRecord(TalreLio.CodeObjectModel.Reflection.IType parent, System.IO.BinaryReader reader)
		{
			if (reader != null)
			{
				this.fullName = SingletonHolder0792.Invoke(reader);
				this.modifiers = (TalreLio.CodeObjectModel.Reflection.MemberModifiers)SingletonHolder108.Invoke(reader);
				this.parentType = parent;
				{
					uint attributeCount = SingletonHolder108.Invoke(reader);
					for (uint index = 0; index < attributeCount; index++)
					{
						this.Attributes.Add((TalreLio.CodeObjectModel.Reflection.IAttributeSection)new AttributeSectionReader(reader));
					}
				}
				TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService).TypeHandle));
				this.projectFile = projectService.CreateProjectFile();
				this.memberType = new MemberBody(reader);
				// The null-name reset happens after the member type has been read in full, so the
				// parameter count that follows is read from the right position.
				if (((TalreLio.CodeObjectModel.Reflection.IClassContent)this.memberType).Name == null)
				{
					this.memberType = null;
				}
				{
					// The count is unbounded, and each ReflectedParameter consumes its own bytes
					// from the reader in list order.
					uint parameterCount = SingletonHolder108.Invoke(reader);
					for (uint index = 0; index < parameterCount; index++)
					{
						this.Parameters.Add((TalreLio.CodeObjectModel.Reflection.IParameter)new ReflectedParameter((TalreLio.CodeObjectModel.Reflection.IMember)this, reader));
					}
				}
			}
		}
		/// <summary>
		/// Writes name, modifiers, a zero attribute count, member type, then the parameter count and
		/// each parameter in list order, which the reader relies on.
		/// </summary>
		public void WriteTo(BinaryWriter writer)
		{
			if (writer != null)
			{
				SingletonHolder1322.Invoke(writer, this.fullName);
				SingletonHolder1072.Invoke(writer, (uint)this.modifiers);
				SingletonHolder1072.Invoke(writer, (uint)0);
				if (this.memberType != null)
				{
					((MemberBody)this.memberType).WriteTo(writer);
				}
				else
				{
					new MemberBody().WriteTo(writer);
				}
				// The count is taken once, so Parameters must not change during the loop. Each
				// entry is cast to ReflectedParameter, so any other IParameter kind would throw an
				// InvalidCastException here.
				int parameterCount = this.Parameters.Count;
				SingletonHolder1072.Invoke(writer, (uint)parameterCount);
				for (int index = 0; index < parameterCount; index++)
				{
					((ReflectedParameter)this.Parameters[index]).Serialize(writer);
				}
			}
		}
	}
}
