/*
 * Gathers the data that a documentation comment for a type member needs: the member's name,
 * modifiers, return type and its nullability, the containing type's full name and kind, and any
 * comment already written. Three constructors fill this data from different sources. One takes a
 * parsed IMember, one takes an untyped object that is found in the file text by its signature, and
 * one takes a Visual Studio code-model element. When reparse is true or XML mode is set, the
 * existing comment is emptied so later building ignores it. Building, inserting and writing
 * comments are left to subclasses, and these base overrides throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    ///     Provides information about a ghost comment.
    /// </summary>
    internal class CodeMemberComment:
        CodeCommentBase
    {
        /// <summary>
        /// Data about the containing type, set by the constructors. It stays null when a
        /// constructor returns before reaching it or finds a parent of another kind.
        /// </summary>
        protected string ParentFullName;
        protected string ParentKind;
        protected string[] TypeParameters;
        protected string ReturnTypeName;
        protected bool ReturnNullable;
        /// <summary>
        /// No constructor here sets this; EventComment fills it from identifier usages before it
        /// builds a comment.
        /// </summary>
        protected Dictionary<string, ICollection<string>> AttributeMap;

        public CodeMemberComment(
            CommentContext context,
            IMember member, bool useComment, bool reparse)
        {
            namespaceName = context;
            isXml         = useComment;

            // If the member is null or has no Unit, only the context and the XML flag are stored,
            // and every other field keeps its default.
            if (member == null || member.Unit == null)
            {
                return;
            }

            this.reparse = reparse;
            // Only C# and Visual Basic units set a language; for any other language the field
            // keeps its previous value.
            if (member.Unit.Language == ProjectLanguage.CSharp)
            {
                language = CodeLanguage.CSharp;
            }
            else if (member.Unit.Language == ProjectLanguage.VisualBasic)
            {
                language = CodeLanguage.Basic;
            }

            try
            {
                if (!this.reparse)
                {
                    //perform concrete entity search by complete CodeMember object
                    existingComment = RemoveColor(GetExistingComment(
                                                      member.Unit, namespaceName.GetUserContent(),
                                                      member, out commentStart), language);

                    // In XML mode the found text is discarded, but GetExistingComment has still
                    // run, so commentStart is set for a later insertion.
                    if (useComment)
                    {
                        existingComment = string.Empty;
                    }
                }
                else
                {
                    existingComment = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and construction goes on, so existingComment keeps whatever
                // value it had before the try.
                UnhandledExceptionManager.LogExceptionHandler("CodeMember #ctor->existing comments: ", ex);
            }

            this.modifiers           = (int) member.Modifiers;
            _name                    = member.Name;
            entityName               = member.Name;
            this.member              = member;
            currentFileContent       = namespaceName.GetProjectFile();
            ReturnTypeName           = GetTypeName(member.ReturnType, member);
            var parent = member.Parent;
            TypeParameters = TopicWriter.GetTypeParameterNames(parent as ITypeParameters);
            ParentFullName       = parent.FullyQualifiedName;
            // Nullability is read only when the member has a return type; without one it stays
            // false.
            if (member.ReturnType != null)
            {
                ReturnNullable = member.ReturnType.IsNullable;
            }
            // For a parent that is not a class, struct or interface, ParentKind stays null.
            if (parent is IClass)
            {
                ParentKind = "class";
            }
            else if (parent is IStruct)
            {
                ParentKind = "struct";
            }
            else if (parent is IInterface)
            {
                ParentKind = "interface";
            }
        }

        /// <summary>
        /// Used when only an opaque object and its signature text are available. The language is
        /// Unknown, the signature is used as both names, there are no modifiers, and the return and
        /// parent data are empty.
        /// </summary>
        public CodeMemberComment(CommentContext context,
                                 object codeMemberObject,
                                 string signatureText,
                                 bool isXml, bool reparse)
        {
            namespaceName      = context;
            currentFileContent = namespaceName.GetProjectFile();
            language           = CodeLanguage.Unknown;
            this.isXml         = isXml;
            this.reparse       = reparse;

            try
            {
                if (!this.reparse)
                {
                    //search for the comment by signature pattern in the complete file content
                    existingComment = RemoveColor(GetExistingComment(currentFileContent.Script,
                                                                     codeMemberObject, out commentStart), language);
                    // As in the IMember constructor, XML mode drops the found text, but
                    // commentStart keeps the position from the search.
                    if (isXml)
                    {
                        existingComment = string.Empty;
                    }
                }
                else
                {
                    existingComment = string.Empty;
                }
            }
            catch
            {
                // Unlike the IMember constructor, a failed search is not logged; it just leaves an
                // empty existing comment.
                existingComment = string.Empty;
            }

            modifiers               = 0;
            _name                   = signatureText;
            this.member             = codeMemberObject;
            ReturnTypeName          = string.Empty;
            entityName              = signatureText;
            TypeParameters          = null;
            ParentFullName          = string.Empty;
            ReturnNullable          = false;
            ParentKind              = string.Empty;
        }

        //construction from entities of the Visual Studio code model
        public CodeMemberComment(CommentContext context,
                                 object cocmEntity, CodeLanguage language,
                                 vsCMAccess modifiers,
                                 string existingComment, string name, CodeTypeRef returnType,
                                 bool isXml, bool reparse)
        {
            // The caller passes in the existing comment text, so no file search happens here and
            // commentStart is never assigned by this constructor.
            namespaceName      = context;
            this.language      = language;
            this.isXml         = isXml;
            this.reparse       = reparse;

            try
            {
                if (!this.reparse)
                {
                    this.existingComment = isXml ? string.Empty : RemoveColor(existingComment, this.language);
                }
                else
                {
                    this.existingComment = string.Empty;
                }
            }
            catch
            {
                this.existingComment = string.Empty;
            }
            // The code-model access value goes through PrepareMemberModifiers before it is stored
            // as an int.
            this.modifiers         = (int) PrepareMemberModifiers(modifiers);
            _name                  = name;
            this.member            = cocmEntity;
            ReturnTypeName         = CodeModelHelper.GetTypeName(returnType);
            // entityName is taken from whichever of function, property, event or variable the
            // entity turns out to be; any other entity leaves it unset.
            var function2 = cocmEntity as CodeFunction2;
            if (function2 != null)
            {
                entityName = function2.Name;
            }
            var cocmEntity1       = cocmEntity as CodeProperty;
            if (cocmEntity1 != null)
            {
                entityName = cocmEntity1.Name;
            }
            var cocmEntity2       = cocmEntity as CodeEvent;
            if (cocmEntity2 != null)
            {
                entityName = cocmEntity2.Name;
            }
            var cocmEntity3    = cocmEntity as CodeVariable2;
            if (cocmEntity3 != null)
            {
                entityName = cocmEntity3.Name;
            }

            try
            {
                // The entity is an untyped object, so its Parent is read by reflection.
                object parentClass = ReflectionUtility.GetProperty("Parent", cocmEntity);
                var codeClass2 = parentClass as CodeClass2;
                if (codeClass2 != null)
                {
                    ParentFullName = codeClass2.FullName;
                    // Generic class names are cut at the first '<', so "N.List<T>" becomes
                    // "N.List". A '<' at position 0 is not trimmed, and interface and struct names
                    // keep their type arguments.
                    if (ParentFullName.IndexOf('<') > 0)
                    {
                        ParentFullName = ParentFullName.Substring(0, ParentFullName.IndexOf('<'));
                    }
                    ParentKind = "class";
                }
                else
                {
                    var codeInterface2 = parentClass as CodeInterface2;
                    if (codeInterface2 != null)
                    {
                        ParentFullName = codeInterface2.FullName;
                        ParentKind     = "interface";
                    }
                    else
                    {
                        var codeStruct2 = parentClass as CodeStruct2;
                        if (codeStruct2 == null)
                        {
                            // A parent that is not a class, interface or struct ends the
                            // constructor here, leaving ParentFullName and ParentKind null.
                            return;
                        }
                        ParentFullName = codeStruct2.FullName;
                        ParentKind     = "struct";
                    }
                }
            }
            catch (Exception ex)
            {
                // On a failure in the lookup, both values become empty strings instead of null,
                // and the exception is logged.
                ParentFullName = string.Empty;
                ParentKind     = string.Empty;
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }


        /// <summary>
        ///     Gets the name of the comment's return type.
        /// </summary>
        /// <returns>The name of the comments return type</returns>
        public string ReturnType
        {
            get { return ReturnTypeName; }
        }

        /// <summary>
        ///     Gets whether the comment's return type is nullable.
        /// </summary>
        public bool IsNullable
        {
            get { return ReturnNullable; }
        }

        /// <summary>
        /// The base never builds a comment itself; each concrete member kind overrides these four
        /// methods.
        /// </summary>
        public override string BuildComment()
        {
            throw new NotSupportedException();
        }

        public override string InsertComment(bool standaloneTag)
        {
            throw new NotSupportedException();
        }

        public override string InsertTemplate(bool standaloneTag)
        {
            throw new NotSupportedException();
        }

        public override void WriteCommentTo(TextSelection selection)
        {
            throw new NotSupportedException();
        }
    }
}
