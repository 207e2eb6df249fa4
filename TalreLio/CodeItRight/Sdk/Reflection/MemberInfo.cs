/*
 * Extends the member snapshot with return type, modifiers, case sensitivity, project file,
 * explicit interface type and implemented interface identifiers, all captured from a live member
 * at construction. GetIdentifiers and ReplaceCodeBlock look the live member up again through
 * CodeElementFactory. Attribute lists are either cached or rebuilt on each call, depending on the
 * parser service's optimization mode. Custom serialization adds only return type, project file,
 * case sensitivity and modifiers to the base fields. A deserialized instance therefore has a null
 * explicit interface type, null interface identifiers and no attribute cache.
 */
using System;
using System.Runtime.Serialization;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;


namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public abstract class MemberInfo : MemberCodeElementInfo, TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo
	{
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo _returnType;
		private bool _caseSensitive;
		private MemberInfoModifiers _modifiers;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo _explicitInterfaceImplementationType;
		/// <summary>
		/// Cloned implements list, or null when the member has no list or an empty one.
		/// </summary>
		private IdentifierCollection _interfaceImplementationIdentifiers;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo _projectFile;
		/// <summary>
		/// Attribute sections cached outside memory optimization mode; excluded from serialization.
		/// </summary>
		[NonSerialized]
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo[] _attributes;

		public MemberInfo(IMember member) : base(member)
		{
			IType type = member.Parent;
			IProjectFile projectFile = member.ProjectFile;
			_parent = CodeElementInfoFactory.GetTypeInfo(type);
			
			TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo projectFileInfo = null;
			// Members of system classes get no project file info, so null is stored in
			// _projectFile and passed when building their return types.
			if (!(type is ISystemClass))
			{
				projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(projectFile);
			}

			// Case sensitivity defaults to false when the file has no project.
			if (projectFile.Project != null)
			{
				_caseSensitive = member.ProjectFile.Project.CaseSensitive;
			}

			_projectFile = projectFileInfo;
			_modifiers = (MemberInfoModifiers)member.Modifiers;
			
			// A failure to build the return type is logged through IHandledExceptionService and
			// construction goes on with a null return type. The explicit interface type below is
			// handled the same way.
			try
			{
				_returnType = CodeElementInfoFactory.GetReturnTypeInfo(member.ReturnType, projectFileInfo, _parent, this);
			}
			catch (Exception exception)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exception);
			}

			if (member.ExplicitDeclarationInterfaceType != null)
			{
				try
				{
					_explicitInterfaceImplementationType = CodeElementInfoFactory.GetReturnTypeInfo(member.ExplicitDeclarationInterfaceType, projectFileInfo, _parent, this);
				}
				catch (Exception exception)
				{
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(exception);
				}
			}
			
			// Only members exposing IImplementsIdentifiers with a non-empty list keep the
			// identifiers; otherwise the field stays null rather than empty.
			IImplementsIdentifiers implementsIdentifiers = member as IImplementsIdentifiers;
			if (implementsIdentifiers != null && implementsIdentifiers.ImplementsIdentifiers != null && implementsIdentifiers.ImplementsIdentifiers.Count > 0)
			{
				_interfaceImplementationIdentifiers = (IdentifierCollection)implementsIdentifiers.ImplementsIdentifiers.Clone();
			}
		}
		
		/// <summary>
		/// Restores the keys written by GetObjectData; the explicit interface type and interface
		/// identifiers are not among them and stay null.
		/// </summary>
		protected MemberInfo(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_returnType = (TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo)info.GetValue("_returnType", typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo));
			_projectFile = (TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo)info.GetValue("_projectFile", typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo));
			_caseSensitive = (System.Boolean)info.GetValue("_caseSensitive", typeof(System.Boolean));
			_modifiers = (MemberInfoModifiers)info.GetValue("_modifiers", typeof(MemberInfoModifiers));
		}

		#region IMemberInfo Member

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.CaseSensitive
		{
			get
			{
				return _caseSensitive;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.ReturnType
		{
			get
			{
				return _returnType;
			}
		}

		public MemberInfoModifiers Modifiers 
		{
			get
			{
				return _modifiers;
			}
		}

		/// <summary>
		/// Each flag property is true only when every bit of its flag is set in the modifiers, so a
		/// member that is both public and static reports true for both IsPublic and IsStatic.
		/// </summary>
		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsAbstract
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Abstract) == MemberInfoModifiers.Abstract;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsSealed
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Sealed) == MemberInfoModifiers.Sealed;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsStatic
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Static) == MemberInfoModifiers.Static;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsVirtual
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Virtual) == MemberInfoModifiers.Virtual;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsPublic
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Public) == MemberInfoModifiers.Public;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsProtected
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Protected) == MemberInfoModifiers.Protected;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsPrivate
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Private) == MemberInfoModifiers.Private;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsInternal
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Internal) == MemberInfoModifiers.Internal;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsReadonly
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.ReadOnly) == MemberInfoModifiers.ReadOnly;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsProtectedInternal
		{
			get
			{
				return ((_modifiers & MemberInfoModifiers.ProtectedInternal) == MemberInfoModifiers.ProtectedInternal);
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsLiteral
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Const) == MemberInfoModifiers.Const;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsOverride
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Override) == MemberInfoModifiers.Override;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsOverloads
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Overloads) == MemberInfoModifiers.Overloads;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsNew
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.New) == MemberInfoModifiers.New;
			}
		}

		bool TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.IsExtern
		{
			get
			{
				return (_modifiers & MemberInfoModifiers.Extern) == MemberInfoModifiers.Extern;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.ExplicitInterfaceImplementationType
		{
			get
			{
				return _explicitInterfaceImplementationType;
			}
		}

		IdentifierCollection TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.InterfaceImplementationIdentifiers
		{
			get
			{
				return _interfaceImplementationIdentifiers;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}

		/// <summary>
		/// Reads identifiers from the live member found through CodeElementFactory; returns null
		/// when the member cannot be found or has no identifier collection.
		/// </summary>
		TalreLio.CodeItRight.Sdk.Core.Reflection.IIdentifierInfo[] TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.GetIdentifiers()
		{
			IMember member = CodeElementFactory.GetMember(this);
			if (member != null && member.Identifiers != null)
			{
				return CodeElementInfoFactory.GetIdentifiersInfoArray(member.Identifiers.GetArray());
			}
			return null;
		}

		void TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.SetModifier(MemberInfoModifiers newModifier) 
		{
			SetModifier(this, newModifier);
		}

		/// <summary>
		/// In memory optimization mode the sections are rebuilt on every call and nothing is kept.
		/// In any other mode they are built once and cached in _attributes, and AddAttribute
		/// refreshes that cache in speed mode.
		/// </summary>
		public virtual TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo[] GetAttributes() 
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			if (parserService.Optimization == OptimizeFor.Memory)
			{
				return GetAttributes(this);
			}

			if (_attributes == null)
			{
				_attributes = GetAttributes(this);
			}
			return _attributes;
		}

		void TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.AddAttribute(string attributeName, string[] arguments) 
		{
			// Refreshing the cache after adding keeps GetAttributes from returning a list without
			// the new attribute.
			AddAttribute(this, AttributeTargets.All, attributeName, arguments);
			
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			if (parserService.Optimization == OptimizeFor.Speed)
			{
				_attributes = GetAttributes(this);
			}
		}

		void TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.AddAttribute(AttributeTargets targets, string attributeName, string[] arguments) 
		{
			AddAttribute(this, targets, attributeName, arguments);
			
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			if (parserService.Optimization == OptimizeFor.Speed)
			{
				_attributes = GetAttributes(this);
			}
		}

		/// <summary>
		/// Replaces the given region of the member's project file with newCode; does nothing when
		/// the live member or its file cannot be found.
		/// </summary>
		void TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo.ReplaceCodeBlock(IRegion region, string newCode) 
		{
			IMember member = CodeElementFactory.GetMember(this);
			if (member != null && member.ProjectFile != null)
			{
				using (SaveReplaceMemberCodeCommand command = new SaveReplaceMemberCodeCommand(member.ProjectFile, region, newCode))
				{
					command.Run();
				}
			}
		}
		#endregion
		
		#region ISerializable Member
		/// <summary>
		/// Keys written here must match those read by the serialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);

			info.AddValue("_returnType", _returnType, typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo));
			info.AddValue("_projectFile", _projectFile, typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo));
			info.AddValue("_caseSensitive", _caseSensitive, typeof(System.Boolean));
			info.AddValue("_modifiers", _modifiers, typeof(MemberInfoModifiers));
		}
		#endregion
	
		#region IComparable Members

		/// <summary>
		/// Returns 0 when both lists are null or match position by position; otherwise it returns
		/// -1 or the first non-zero return type comparison. Each pair is compared on return type
		/// when the first parameter has one, then on name. A null first list against a non-null
		/// second gives -1, as does a length mismatch such as two parameters against three.
		/// </summary>
		protected int CompareTo(TalreLio.CodeItRight.Sdk.Core.Reflection.IParameterInfo[] params1, TalreLio.CodeItRight.Sdk.Core.Reflection.IParameterInfo[] params2)
		{
			if (params1 == null && params2 == null)
			{
				return 0;
			}
			else if (params1 != null)
			{
				int length = params1.Length;
				if (params2 == null || params2.Length != length)
				{
					return -1;
				}
				
				for (int i=0; i < length; i++)
				{
					TalreLio.CodeItRight.Sdk.Core.Reflection.IParameterInfo param1 = params1[i];
					TalreLio.CodeItRight.Sdk.Core.Reflection.IParameterInfo param2 = params2[i];

					if (param1.ReturnType != null)
					{
						int value = param1.ReturnType.CompareTo(param2.ReturnType);
						if (value != 0)
						{
							return value;
						}
					}

					if (param1.Name != param2.Name)
					{
						return -1;
					}
				}
				return 0;
			}

			return -1;
		}

		/// <summary>
		/// Compares case sensitivity, then modifiers, then return type when this member has one,
		/// and finally name and parent through the base class; only a full match gives 0.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo member = elementInfo as TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo;
			if (member != null)
			{
				if (_caseSensitive != member.CaseSensitive)
				{
					return -1;
				}

				if (_modifiers != member.Modifiers)
				{
					return -1;
				}

				if (_returnType != null)
				{
					int value = _returnType.CompareTo(member.ReturnType);
					if (value != 0)
					{
						return value;
					}
				}

				return base.CompareTo(member);
			}

			return -1;
		}
		#endregion
	}
}
