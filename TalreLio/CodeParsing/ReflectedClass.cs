/*
 * Builds a class model from a reflected System.Type, or reads one back from a binary stream, and
 * writes it out again. The reflecting constructor sorts the type into a kind, converts its
 * visibility into modifier flags, lists its base types and reflects its non-private, non-internal
 * members into the inherited collections. It recurses into public nested types and adds them to a
 * caller-supplied collection. WriteToDatabase and the BinaryReader constructor must keep the same
 * field order and the same count-prefixed sections, or reading desynchronises from then on.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace CodeParsing
{
	#region DatabaseRecord

	/// <summary>
	/// Represents a class.
	/// </summary>
	internal class DatabaseRecord : ClassModelBase, ISystemClass, IClassInterface
	{
		#region Fields

		/// <summary>
		/// The reflected type behind this model. It is null for instances built by the empty or
		/// stream constructors.
		/// </summary>
		private Type _systemType;

		/// <summary>
		/// Full name of the attribute that marks a Visual Basic module, which compiles to a class.
		/// The constructors match it by name only, so the VB runtime assembly need not be
		/// referenced.
		/// </summary>
		private const string c_StandardModuleAttr =
			"Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute";

		/// <summary>
		/// Covers public and non-public, instance and static members, so the visibility filters
		/// below decide what is kept rather than the reflection call.
		/// </summary>
		private BindingFlags c_bindingFlags = (
			BindingFlags.Public | BindingFlags.NonPublic |
			BindingFlags.Instance | BindingFlags.Static);

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an empty instance.
		/// </summary>
		public DatabaseRecord()
		{
		}

		/// <summary>
		/// Initializes an instance from a <see cref="Type"/> object.
		/// </summary>
		/// <param name="type">The type for which to create an instance.</param>
		/// <param name="innerClassCollection">The class collection in which to add all inner classes.</param>
		public DatabaseRecord(Type type, ClassListDictionary innerClassCollection)
		{
			// A null type leaves an empty model with no declaration, kind or members.
			c_bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
			if(type == null)
				return;

			// Reflection reports nested types as "Outer+Inner", and the replace below turns that
			// into "Outer.Inner".
			_systemType = type;

			// fullyQualifiedName:
			string typeName = type.FullName.Replace('+', '.');
			FullyQualifiedName = typeName;

			// The declaration carries the namespace; WriteToDatabase reads it back from
			// Declarations when it writes.
			ITypeDeclaration c = new TypeDeclarationModel(null, this);
			c.NamespaceDeclaration = new TypeResolver(type.Namespace);

			GenericDefinitionFlag = type.IsGenericTypeDefinition;

			// declaration:
			Declarations.Add(c);

			// classType:
			if (IsDelegateType(type))
			{
				// A delegate is modelled by its Invoke signature alone. Because TypeKind is
				// Delegate, the member reflection further down is skipped for it.
				TypeKind = ClassType.Delegate;
				MethodInfo mi = type.GetMethod("Invoke");
				IMethod m = new MethodAdapter(this, mi);
				Methods.Add(m);
			}
			else if ( type.IsEnum)
				TypeKind = ClassType.Enum;
			else if (type.IsValueType)
				TypeKind = ClassType.Struct;
			else if (type.IsInterface)
				TypeKind = ClassType.Interface;
			else
				TypeKind = ClassType.Class;

			// Check for Module
			object[] attrs = null;
			// GetCustomAttributes can throw FileNotFoundException when an attribute's assembly
			// cannot be loaded. The type is then modelled without attributes.
			try
			{
				attrs = type.GetCustomAttributes(false);
			}
			catch (FileNotFoundException)
			{}
			if (attrs != null && attrs.Length > 0)
			{
				// All reflected attributes form a single section.
				int r = Attributes.Add(new AttributeCollection2(attrs));
				// Only plain classes are tested, so a struct or interface is never turned into a
				// module.
				if (TypeKind == ClassType.Class)
				{
					int count = attrs.Length;
					for (int i = 0; i < count; i++)
					{
						if (attrs[i].GetType().FullName == c_StandardModuleAttr)
						{
							TypeKind = ClassType.Module;
							break;
						}
					}
				}
			}

			// Add serializable attribute
			if (type.IsSerializable)
			{
				// With no section yet, a new one holding only SerializableAttribute is created.
				// Otherwise the attribute is appended to the last section.
				if (Attributes.Count == 0) // build a new attribute section
				{
					object[] attrsSerializable = new object[] {new SerializableAttribute()};
					int r = Attributes.Add(new AttributeCollection2(attrsSerializable));
				}
				else // add the attribute to the existing list
				{
					IAttribute attrSerializable = new AttributeWrapper(typeof (SerializableAttribute));
					Attributes[Attributes.Count - 1].Attributes.Add(attrSerializable);
				}
			}

			// MemberModifier:
			modifiers = MemberModifiers.None;
			// Sealed and Abstract are set independently of visibility. A C# static class reports
			// both, and enums and structs report Sealed.
			if (type.IsNestedAssembly)
			{
				modifiers |= MemberModifiers.Internal;
			}

			if (type.IsSealed)
			{
				modifiers |= MemberModifiers.Sealed;
			}

			if (type.IsAbstract)
			{
				modifiers |= MemberModifiers.Abstract;
			}

			// The branches are exclusive: a nested protected internal type gets
			// Protected|Internal, while a top-level non-public type falls through to IsNotPublic
			// and gets Internal.
			if (type.IsNestedPrivate)
			{
				modifiers |= MemberModifiers.Private;
			}
			else if (type.IsNestedFamORAssem)
			{
				modifiers |= MemberModifiers.Protected;
				modifiers |= MemberModifiers.Internal;
			}
			else if (type.IsNestedFamily)
			{
				modifiers |= MemberModifiers.Protected;
			}
			else if (type.IsNestedPublic || type.IsPublic)
			{
				modifiers |= MemberModifiers.Public;
			}
			else if (type.IsNotPublic)
			{
				modifiers |= MemberModifiers.Internal;
			}

			// BaseClass:
			if (type.BaseType != null)
			{
				// BaseType is null for interfaces and for System.Object, so neither gets a base
				// entry here.
				BaseTypeList.Add(new ReturnTypeParser(type.BaseType.FullName));
			}

			if (TypeKind != ClassType.Delegate)
			{
				// Implements
				Type[] implementsArray = null;
				// GetInterfaces also returns interfaces inherited through the base type. If the
				// call fails, the type simply lists no interfaces.
				try
				{
					implementsArray = type.GetInterfaces();
				}
				catch (TypeLoadException)
				{}
				catch (SecurityException)
				{}
				if (implementsArray != null && implementsArray.Length > 0)
				{
					for (int i = 0; i < implementsArray.Length; ++i)
					{
						Type implementsType = implementsArray[i];
						BaseTypeList.Add(new ReturnTypeParser(implementsType.FullName));
					}
				}

				// Get nested classes
				Type[] innerTypes = null;
				try
				{
					innerTypes = type.GetNestedTypes(c_bindingFlags);
				}
				catch (TypeLoadException)
				{}
				catch (SecurityException)
				{}
				if (innerTypes != null && innerTypes.Length > 0)
				{
					for (int i = 0; i < innerTypes.Length; ++i)
					{
						Type nestedType = innerTypes[i];
						if (nestedType != null)
						{
							// Only public nested types are recursed into, and only when a
							// collection was supplied. With a null innerClassCollection,
							// InnerClasses stays empty.
							if (nestedType.IsNestedPublic)
							{
								if (nestedType.ReflectedType == type && innerClassCollection != null)
								{
									var nested = new DatabaseRecord(nestedType, innerClassCollection);
									InnerClasses.Add(nested);
									// Each nested model is recorded both here and in the shared
									// collection, so the caller can reach every level of nesting
									// from one place.
									innerClassCollection.Add(nested);
								}
							}
						}
					}
				}

				// Get fields of interface
				foreach (FieldInfo fi in type.GetFields(c_bindingFlags))
				{
					// Every member kind below passes the same filter. Special names, internal
					// members and private members are dropped, as are members whose ReflectedType
					// is not this type. Kept members go into their typed list and into
					// innerMemberCollection.
					if (fi.IsSpecialName == false)
					{
						IField field = new FieldRecord(this, fi);
						if (field.IsInternal == false)
						{
							if (field.IsPrivate == false)
							{
								if (fi.ReflectedType == type)
								{
									Fields.Add(field);
									innerMemberCollection.Add(field);
								}
							}
						}
					}
				}

				// Get properties of interface
				PropertyInfo[] properties = null;
				try
				{
					properties = type.GetProperties(c_bindingFlags);
				}
				catch (TypeLoadException)
				{}
				catch (FileNotFoundException)
				{}
				catch (SecurityException)
				{}
				if (properties != null && properties.Length > 0)
				{
					// Default members are the ones named by the type's DefaultMemberAttribute. The
					// array is taken once and compared against each property.
					MemberInfo[] m2 = type.GetDefaultMembers();
					int defPropCount = m2.Length;
					for (int i = 0; i < properties.Length; ++i)
					{
						PropertyInfo prop = properties[i];
						ParameterInfo[] parameters = null;
						try
						{
							// If the index parameters cannot be read, parameters stays null and
							// the property is treated as a plain one.
							parameters = prop.GetIndexParameters();
						}
						catch (TypeLoadException)
						{}
						catch (SecurityException)
						{}
						if (parameters == null || parameters.Length == 0)
						{
							IProperty propertyInterface = new PropertyModel(this, prop);
							if (propertyInterface.IsInternal == false)
							{
								if (propertyInterface.IsPrivate == false)
								{
									if (prop.ReflectedType == type)
									{
										Properties.Add(propertyInterface);
										innerMemberCollection.Add(propertyInterface);
									}
								}
							}
							// This default-property check runs outside the visibility filter. An
							// internal or private property that is the default member still lands
							// in DefaultProperties.
							for (int j = 0; j < defPropCount; ++j)
							{
								if (m2[j] == prop)
								{
									DefaultProperties.Add(propertyInterface);
								}
							}
						}
						else
						{
							// Properties with index parameters become indexers. They are never
							// added to DefaultProperties.
							IIndexer indexer = new PropertyRecord(this, prop);
							if (indexer.IsInternal == false)
							{
								if (indexer.IsPrivate == false)
								{
									if (prop.ReflectedType == type)
									{
										Indexers.Add(indexer);
										innerMemberCollection.Add(indexer);
									}
								}
							}
						}
					}
				}

				// Get methods
				MethodInfo[] methodInfos = null;
				try
				{
					methodInfos = type.GetMethods(c_bindingFlags);
				}
				catch (TypeLoadException)
				{}
				catch (SecurityException)
				{}
				if (methodInfos != null && methodInfos.Length > 0)
				{
					for (int i = 0; i < methodInfos.Length; ++i)
					{
						MethodInfo method = methodInfos[i];
						if (method.IsSpecialName == false)
						{
							IMethod methodInterface = new MethodAdapter(this, method);
							if (methodInterface.IsInternal == false)
							{
								if (methodInterface.IsPrivate == false)
								{
									if (method.ReflectedType == type)
									{
										Methods.Add(methodInterface);
										innerMemberCollection.Add(methodInterface);
									}
								}
							}
						}
					}
				}

				// Constructors share the Methods list with ordinary methods. Unlike methods, they
				// are not screened by IsSpecialName.
				ConstructorInfo[] constructos = null;
				try
				{
					constructos = type.GetConstructors(c_bindingFlags);
				}
				catch (TypeLoadException)
				{}
				catch (SecurityException)
				{}
				if (constructos != null && constructos.Length > 0)
				{
					for (int i = 0; i < constructos.Length; ++i)
					{
						ConstructorInfo constructor = constructos[i];
						IMethod methodInterface = new MethodAdapter(this, constructor);
						if (methodInterface.IsInternal == false)
						{
							if (methodInterface.IsPrivate == false)
							{
								if (constructor.ReflectedType == type)
								{
									Methods.Add(methodInterface);
									innerMemberCollection.Add(methodInterface);
								}
							}
						}
					}
				}

				EventInfo[] eventInfos = null;
				try
				{
					eventInfos = type.GetEvents(c_bindingFlags);
				}
				catch (TypeLoadException)
				{}
				catch (SecurityException)
				{}
				if (eventInfos != null && eventInfos.Length > 0)
				{
					for (int i = 0; i < eventInfos.Length; ++i)
					{
						EventInfo evt = eventInfos[i];
						if (evt.IsSpecialName == false)
						{
							IEvent eventInterface = new EventRecord(this, evt);
							if (eventInterface.IsInternal == false)
							{
								if (eventInterface.IsPrivate == false)
								{
									if (evt.ReflectedType == type)
									{
										Events.Add(eventInterface);
										innerMemberCollection.Add(eventInterface);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes an instance from a binary stream.
		/// </summary>
		/// <param name="parent">The parent node in the tree hierarchy.</param>
		/// <param name="reader">The binary stream from which to construct the instance.</param>
		public DatabaseRecord(IType parent, BinaryReader reader)
		{
			// A null reader leaves an empty model. Otherwise every section below must match
			// WriteToDatabase field for field.
			c_bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
			if (reader == null)
				return;

			string ns = reader.ReadString();
			// declaration:
			ITypeDeclaration c = new TypeDeclarationModel(null, this);
			c.NamespaceDeclaration = new TypeResolver(ns);
			Declarations.Add(c);

			// fullyQualifiedName:
			FullyQualifiedName = reader.ReadString();

			// memberModifier:
			modifiers = (MemberModifiers) reader.ReadUInt32();

			// classType:
			TypeKind = (ClassType) reader.ReadInt16();

			// Nested models read below get this instance as their ParentType, which rebuilds the
			// hierarchy.
			ParentType = parent;

			// Attributes:
			uint counter = reader.ReadUInt32();
			// Each section starts with an unsigned 32-bit count followed by that many records. A
			// count of zero leaves the list empty.
			for (uint i = 0; i < counter; ++i)
			{
				Attributes.Add(new AttributeCollection2(reader));
			}

			// BaseTypes:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				BaseTypeList.Add(new TypeReference2(reader));
			}

			// innerClasses:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				// Inner classes are nested in place in the stream. Each one's complete record, its
				// own inner classes included, comes before this type's type parameters.
				InnerClasses.Add(new DatabaseRecord(this, reader));
			}

			// TypeParameters:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				TypeParameters.Add(new TypeParameter(this, reader));
			}

			// Fields:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				IField field = new FieldRecord(this, reader);
				Fields.Add(field);
				innerMemberCollection.Add(field);
			}

			// Properties:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				IProperty propertiy = new PropertyModel(this, reader);
				Properties.Add(propertiy);
				innerMemberCollection.Add(propertiy);
			}

			// Methods:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				IMethod method = new MethodAdapter(this, reader);
				Methods.Add(method);
				innerMemberCollection.Add(method);
			}

			// Events:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				IEvent evt = new EventRecord(this, reader);
				Events.Add(evt);
				innerMemberCollection.Add(evt);
			}

			// Indexers:
			counter = reader.ReadUInt32();
			for (uint i = 0; i < counter; ++i)
			{
				IIndexer indexer = new PropertyRecord(this, reader);
				Indexers.Add(indexer);
				innerMemberCollection.Add(indexer);
			}
		}

		/// <summary>
		/// Initializes an instance from a <see cref="Type"/> object without reflecting its members.
		/// </summary>
		/// <param name="type">The type for which to create an instance.</param>
		public DatabaseRecord(Type type)
		{
			// Records kind, name, attributes and modifiers only; apart from a delegate's Invoke
			// method, no members or nested types are reflected. The type must not be null, since
			// its FullName is read without a check.
			c_bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
			ServiceManager.Services.GetService(typeof(IParserService));

			// Unlike the two-argument constructor, FullName is stored unchanged, keeping "+" for
			// nested types.
			_systemType = type;

			// fullyQualifiedName:
			FullyQualifiedName = type.FullName;

			ITypeDeclaration c = new TypeDeclarationModel(null, this);
			c.NamespaceDeclaration = new TypeResolver(type.Namespace);

			GenericDefinitionFlag = type.IsGenericTypeDefinition;

			// declaration:
			Declarations.Add(c);

			// classType:
			if (IsDelegateType(type))
			{
				TypeKind = ClassType.Delegate;
				MethodInfo mi = type.GetMethod("Invoke");
				IMethod m = new MethodAdapter(this, mi);
				Methods.Add(m);
				// Here the Invoke method is also added to innerMemberCollection.
				innerMemberCollection.Add(m);
			}
			else if (type.IsEnum)
				TypeKind = ClassType.Enum;
			else if (type.IsValueType)
				TypeKind = ClassType.Struct;
			else if (type.IsInterface)
				TypeKind = ClassType.Interface;
			else
				TypeKind = ClassType.Class;

			// Check for Module
			object[] attrs = null;
			try
			{
				attrs = type.GetCustomAttributes(false);
			}
			catch (FileNotFoundException)
			{}
			if (attrs != null && attrs.Length > 0)
			{
				int r = Attributes.Add(new AttributeCollection2(attrs));
				if (TypeKind == ClassType.Class)
				{
					int count = attrs.Length;
					for (int i = 0; i < count; i++)
					{
						if (attrs[i].GetType().FullName == c_StandardModuleAttr)
						{
							TypeKind = ClassType.Module;
							break;
						}
					}
				}
			}

			// Add serializable attribute
			if (type.IsSerializable)
			{
				if (Attributes.Count == 0) // build a new attribute section
				{
					object[] attrsSerializable = new object[] {new SerializableAttribute()};
					int r = Attributes.Add(new AttributeCollection2(attrsSerializable));
				}
				else // add the attribute to the existing list
				{
					IAttribute attrSerializable = new AttributeWrapper(typeof (SerializableAttribute));
					Attributes[Attributes.Count - 1].Attributes.Add(attrSerializable);
				}
			}

			// MemberModifier:
			modifiers = MemberModifiers.None;
			if (type.IsNestedAssembly)
			{
				modifiers |= MemberModifiers.Internal;
			}

			if (type.IsSealed)
			{
				modifiers |= MemberModifiers.Sealed;
			}

			if (type.IsAbstract)
			{
				modifiers |= MemberModifiers.Abstract;
			}

			if (type.IsNestedPrivate)
			{
				modifiers |= MemberModifiers.Private;
			}
			else if (type.IsNestedFamORAssem)
			{
				modifiers |= MemberModifiers.Protected;
				modifiers |= MemberModifiers.Internal;
			}
			else if (type.IsNestedFamily)
			{
				modifiers |= MemberModifiers.Protected;
			}
			else if (type.IsNestedPublic || type.IsPublic)
			{
				modifiers |= MemberModifiers.Public;
			}
			else if (type.IsNotPublic)
			{
				modifiers |= MemberModifiers.Internal;
			}
		}

		#endregion

		#region Public Instance Methods

		#region database-related functions

		/// <summary>
		/// Writes the instance to a binary stream.
		/// </summary>
		/// <param name="writer">The binary stream to which to write the instance.</param>
		public virtual void WriteToDatabase(BinaryWriter writer)
		{
			// A null writer writes nothing.
			if (writer == null)
				return;

			// NamespaceName:
			writer.Write(Declarations[string.Empty].NamespaceDeclaration.FullyQualifiedName);

			// fullyQualifiedName:
			writer.Write(FullyQualifiedName);

			// memberModifier:
			writer.Write((uint) modifiers);

			// classType:
			writer.Write((short) TypeKind);

			// Attributes:
			int counter = Attributes.Count;
			// Counts go out as uint so that the reader's ReadUInt32 calls line up with them.
			writer.Write((uint) counter);
			// Each list entry is cast to its concrete record type. An entry of any other type
			// throws InvalidCastException partway through, leaving a partial record in the stream.
			for (int i = 0; i < counter; ++i)
			{
				((AttributeCollection2) Attributes[i]).Serialize4(writer);
			}

			// BaseTypes:
			counter = BaseTypeList.Count;
			// Base types must be TypeReference2 instances, which is what the stream constructor
			// creates.
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((TypeReference2) BaseTypeList[i]).Serialize10(writer);
			}

			// innerClasses:
			counter = InnerClasses.Count;
			// Inner classes are written recursively right here. Their whole subtree precedes this
			// type's type parameters, matching the read order.
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((DatabaseRecord) InnerClasses[i]).WriteToDatabase(writer);
			}

			// TypeParameters:
			counter = TypeParameters.Count;
			// Models built by reflection never fill TypeParameters, so for them this writes a
			// count of zero.
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((TypeParameter) TypeParameters[i]).Serialize(writer);
			}

			// Fields:
			counter = Fields.Count;
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((FieldRecord) Fields[i]).Serialize7(writer);
			}

			// Properties:
			counter = Properties.Count;
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((PropertyModel) Properties[i]).Serialize2(writer);
			}

			// Methods:
			counter = Methods.Count;
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((MethodAdapter) Methods[i]).Serialize3(writer);
			}

			// Events:
			counter = Events.Count;
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((EventRecord) Events[i]).Serialize6(writer);
			}

			// Indexers:
			counter = Indexers.Count;
			writer.Write((uint) counter);
			for (int i = 0; i < counter; ++i)
			{
				((PropertyRecord) Indexers[i]).Serialize5(writer);
			}
		}

		#endregion

		#endregion
		#region ISystemClass Members
		/// <summary>
		/// Null unless the model was built from a Type.
		/// </summary>
		public Type SystemType
		{
			get { return _systemType; }
		}
		#endregion

		/// <summary>
		/// IsSubclassOf is strict, so System.Delegate itself returns false.
		/// System.MulticastDelegate is excluded explicitly. For example, System.Action returns
		/// true, while either base class or a null type returns false.
		/// </summary>
		public static bool IsDelegateType(Type t)
		{
			return ((t != null) &&
			        t.IsSubclassOf(typeof(System.Delegate)) &&
			        t != typeof(System.MulticastDelegate));
		}
	}

	#endregion
}
