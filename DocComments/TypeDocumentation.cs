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

		public TypeDocumentation(CommentContext namespaceName, IClassBase type, bool isXml, bool reparse)
		{
			this.namespaceName = namespaceName;
			this.isXml = isXml;
			this.reparse = reparse;

			// If the type has no declaration in the active project file, construction stops here.
			// Name, modifiers and member stay unset, so BuildComment in derived types
			// returns null.
			ICompilationUnit unit = FindCompilationUnit(namespaceName.GetProjectFile(), type);
			if (unit == null)
			{
				return;
			}

			// Any unit language other than C# or Visual Basic maps to None.
			language = CodeLanguage.Unknown;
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
				// commentStart. Only the text is thrown away afterwards.
				if (!reparse)
				{
					existingComment = RemoveColor(
						GetExistingComment(unit,
						namespaceName.GetUserContent(),
						FindTypeDeclaration(namespaceName.GetProjectFile(), type),
						out commentStart),
						language);
					if (isXml)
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
				LoggingService.LogError("CodeType #ctor->existing comments: ", ex);
			}

			// set new properties
			modifiers = (int)type.Modifiers;
			_name = type.FullyQualifiedName;
			entityName = type.DisplayName;
			member = type;

			currentFileContent = namespaceName.GetProjectFile();
			typeParameterNames = TopicWriter.GetTypeParameterNames(type as ITypeParameters);
		}

		/// <summary>
		/// Code-model path. entityName comes from whichever delegate, class, struct, interface or
		/// enum object is passed. Any other object leaves entityName unset.
		/// </summary>
		public TypeDocumentation(CommentContext namespaceName, object type, CodeLanguage language, vsCMAccess accessLevel, string docComment, string fullyQualifiedName, bool isXml, bool reparse)
		{
			this.namespaceName = namespaceName;
			this.language = language;
			this.isXml = isXml;
			this.reparse = reparse;

			var codeDelegate = type as CodeDelegate;
			if (codeDelegate != null)
			{
				entityName = codeDelegate.Name;
			}

			var codeClass = type as CodeClass2;
			if (codeClass != null)
			{
				entityName = codeClass.Name;
			}

			var codeStruct = type as CodeStruct2;
			if (codeStruct != null)
			{
				entityName = codeStruct.Name;
			}

			var codeInterface = type as CodeInterface2;
			if (codeInterface != null)
			{
				entityName = codeInterface.Name;
			}

			var codeEnum = type as CodeEnum;
			if (codeEnum != null)
			{
				entityName = codeEnum.Name;
			}

			// read existing comment
			try
			{
				if (!reparse)
				{
					if (isXml)
					{
						existingComment = String.Empty;
					}
					else
					{
						existingComment = RemoveColor(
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
			modifiers = (int)PrepareMemberModifiers(accessLevel);
			_name = fullyQualifiedName;

			member = type;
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
		/// Looks up the declaration registered under the project file's full _name. Returns null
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
