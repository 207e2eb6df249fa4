using System;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using ITypeDeclaration = TalreLio.CodeObjectModel.Reflection.ITypeDeclaration;
using TypeDeclarationListDictionary = TalreLio.CodeObjectModel.Reflection.TypeDeclarationListDictionary;

namespace DocComments
{
	/// <summary>
	/// Base for the class, delegate and enum comment writers. It is built either from the parsed
	/// type model or from an editor code-model object. The four generation members throw here, so
	/// each derived type has to override them.
	/// </summary>
	internal class TypeDocumentation : CodeCommentBase
	{
		protected string[] typeParameterNames;

		public TypeDocumentation(CommentContext package, IClassBase type, bool isUpdate, bool useParser)
		{
			this.package = package;
			this.isUpdate = isUpdate;
			this.useParser = useParser;

			// If the type has no declaration in the active project file, construction stops here.
			// Name, modifiers and codeObj stay unset, so BuildComment in derived types
			// returns null.
			ICompilationUnit unit = FindCompilationUnit(package.GetProjectFile(), type);
			if (unit == null)
			{
				return;
			}

			// Any unit language other than C# or Visual Basic maps to None.
			language = CodeLanguage.None;
			if (unit.Language == ProjectLanguage.CSharp)
			{
				language = CodeLanguage.CSharp;
			}
			else if (unit.Language == ProjectLanguage.VisualBasic)
			{
				language = CodeLanguage.Basic;
			}

			// read existing comment
			try
			{
				// The existing comment is read even when updating because the same call fills
				// region. Only the text is thrown away afterwards.
				if (!useParser)
				{
					existingComment = NormalizeComment(
						GetExistingComment(unit,
						package.GetUserContent(),
						FindTypeDeclaration(package.GetProjectFile(), type),
						out region),
						language);
					if (isUpdate)
					{
						existingComment = String.Empty;
					}
				}
				else
				{
					existingComment = String.Empty;
				}
			}
			catch (Exception ex)
			{
				// On failure the error is only logged, and existingComment keeps whatever value it
				// already had.
				Logger.LogError("CodeType #ctor->existing comments: ", ex);
			}

			// set new properties
			modifiers = (int)type.Modifiers;
			name = type.FullyQualifiedName;
			typeName = type.DisplayName;
			codeObj = type;

			activePrjSettingsKey = package.GetProjectFile();
			typeParameterNames = TopicWriter.GetTypeParameterNames(type as ITypeParameters);
		}

		/// <summary>
		/// Code-model path. typeName comes from whichever delegate, class, struct, interface or
		/// enum object is passed. Any other object leaves typeName unset.
		/// </summary>
		public TypeDocumentation(CommentContext package, object type, CodeLanguage language, vsCMAccess accessLevel, string docComment, string fullyQualifiedName, bool isUpdate, bool useParser)
		{
			this.package = package;
			this.language = language;
			this.isUpdate = isUpdate;
			this.useParser = useParser;

			var codeDelegate = type as CodeDelegate;
			if (codeDelegate != null)
			{
				typeName = codeDelegate.Name;
			}

			var codeClass = type as CodeClass2;
			if (codeClass != null)
			{
				typeName = codeClass.Name;
			}

			var codeStruct = type as CodeStruct2;
			if (codeStruct != null)
			{
				typeName = codeStruct.Name;
			}

			var codeInterface = type as CodeInterface2;
			if (codeInterface != null)
			{
				typeName = codeInterface.Name;
			}

			var codeEnum = type as CodeEnum;
			if (codeEnum != null)
			{
				typeName = codeEnum.Name;
			}

			// read existing comment
			try
			{
				if (!useParser)
				{
					if (isUpdate)
					{
						existingComment = String.Empty;
					}
					else
					{
						existingComment = NormalizeComment(
							docComment,
							language);
					}
				}
				else
				{
					existingComment = String.Empty;
				}
			}
			catch
			{
				// Any failure while normalizing the supplied doc comment is treated as having no
				// existing comment.
				existingComment = String.Empty;
			}

			// set new properties
			modifiers = (int)GetModifiers(accessLevel);
			name = fullyQualifiedName;

			codeObj = type;
		}

		public string[] GetTypeParameterNames()
		{
			return this.typeParameterNames;
		}

		public override string BuildComment()
		{
			throw new InvalidOperationException();
		}

		public override string InsertComment(bool forParentNode)
		{
			throw new InvalidOperationException();
		}

		public override string InsertTemplate(bool forParentNode)
		{
			throw new InvalidOperationException();
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			throw new InvalidOperationException();
		}

		protected internal ICompilationUnit FindCompilationUnit(IProjectFile projectFile, IType typeInfo)
		{
			ICompilationUnit result = null;
			ITypeDeclaration typeDeclaration = FindTypeDeclaration(projectFile, typeInfo);
			if (typeDeclaration != null)
			{
				result = typeDeclaration.Unit;
			}
			return result;
		}

		/// <summary>
		/// Looks up the declaration registered under the project file's full name. Returns null
		/// when the type is null, has no declaration list, or has none for that file.
		/// </summary>
		protected internal ITypeDeclaration FindTypeDeclaration(IProjectFile projectFile, IType typeInfo)
		{
			if (typeInfo != null)
			{
				TypeDeclarationListDictionary typeDeclarations = typeInfo.TypeDeclarations;
				if (typeDeclarations != null)
				{
					if (typeDeclarations.Contains(projectFile.FullName))
					{
						return (typeDeclarations[projectFile.FullName]);
					}
				}
			}
			return null;
		}
	}
}
