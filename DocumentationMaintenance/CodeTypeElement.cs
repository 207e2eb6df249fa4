/*
 * Reads the details of one code type, its name, full name, modifiers, language and any existing
 * doc comment, so that comment generation can work on it. Each constructor takes its source from a
 * different model: a parsed type, a Visual Studio code object, a TypeScript type, or a syntax node
 * read through reflection. They all fill the same inherited fields. GetTypeDeclaration finds the
 * declaration in the current file, and GetCompilationUnit is built on it; the first constructor
 * uses both to find the existing comment.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using ManagedVs = TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
  /// <summary>
  /// Provides members common to the comments of code types.
  /// </summary>
  internal abstract class CodeTypeElement : CommentGeneratorBase
  {
    #region Fields

    private const sbyte SpecialTypeObject = 1;
    private const sbyte SpecialTypeValueType = 5;

    /// <summary>
    /// Filled only by the first constructor; stays null otherwise, and GetTypeParameterNames
    /// returns it unchanged.
    /// </summary>
    protected string[] typeParameterNames;
    /// <summary>
    /// Set only by the syntax-node constructor, and only when at least one base type or interface
    /// name was collected; otherwise null.
    /// </summary>
    protected string[] baseTypeNames;
    /// <summary>
    /// The declared symbol found through reflection; set only by the syntax-node constructor and
    /// may be null.
    /// </summary>
    protected object codeElement;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new comment set based on the running types.
    /// </summary>
    public CodeTypeElement( ProjectFileContext context, ManagedVs.IClassBase mtype, bool commentedOut, bool skipExistingComments )
    {
      this.element = context;
      this.isInline = commentedOut;
      this.isStatic = skipExistingComments;

      // Looks up the compilation unit through the declaration of mtype in this project file.
      ICompilationUnit doc_model_instance = GetCompilationUnit( context.GetProjectFile(), mtype );

      // Returning here leaves the language, comment, names, modifiers and type parameter names
      // unset.
      if ( doc_model_instance == null )
      {
        return;
      }

      // Any language other than C# or Visual Basic stays Unknown.
      language2 = CodeLanguage.Unknown;

      if ( doc_model_instance.Language == ProjectLanguage.CSharp )
      {
        language2 = CodeLanguage.CSharp;
      }
      else if ( doc_model_instance.Language == ProjectLanguage.VisualBasic )
      {
        language2 = CodeLanguage.Basic;
      }

      try
      {
        // When skipExistingComments is true the existing comment is not read at all; when
        // commentedOut is true it is read, filling region, but the text is then discarded.
        if ( isStatic == false )
        {
          generatedComment = NormalizeDocBlock( ReadCommentText( doc_model_instance, context.GetContentBuilder(), GetTypeDeclaration( context.GetProjectFile(), mtype ), out region ), language2 );
          if ( commentedOut == true )
          {
            generatedComment = string.Empty;
          }
        }
        else
        {
          generatedComment = string.Empty;
        }
      }
      catch ( Exception ex )
      {
        // A failure while reading is only logged, so the name and modifier fields below are still
        // assigned.
        UnhandledExceptionManager.LogExceptionHandler("CodeType #ctor->existing comments: ", ex);
      }

      // The modifiers of the type are stored as an int in lineIndex.
      lineIndex = (int)( mtype ).Modifiers;
      sourceText = ( mtype ).FullyQualifiedName;
      identifier = ( mtype ).DisplayName;
      owner2 = mtype;
      projectFile = context.GetProjectFile();
      typeParameterNames = HelpTopicWriter.GetTypeParameterNames( mtype as ITypeParameters );
    }

    /// <summary>
    /// Initializes a new instance with the specified settings.
    /// </summary>
    public CodeTypeElement( ProjectFileContext context, object codeObject, CodeLanguage language_type, vsCMAccess access, string commentText, string full_name, bool commentedOut, bool skipExistingComments )
    {
      this.element = context;
      this.language2 = language_type;
      this.isInline = commentedOut;
      this.isStatic = skipExistingComments;

      // Each supported code model kind supplies its Name; if codeObject matches none of them,
      // identifier stays unassigned.
      if ( codeObject is CodeDelegate )
      {
        identifier = ( ( CodeDelegate )codeObject ).Name;
      }

      if ( codeObject is CodeClass2 )
      {
        identifier = ( ( CodeClass2 )codeObject ).Name;
      }

      if ( codeObject is CodeStruct2 )
      {
        identifier = ( ( CodeStruct2 )codeObject ).Name;
      }

      if ( codeObject is CodeInterface2 )
      {
        identifier = ( ( CodeInterface2 )codeObject ).Name;
      }

      if ( codeObject is CodeEnum )
      {
        identifier = ( ( CodeEnum )codeObject ).Name;
      }

      try
      {
        if ( skipExistingComments == false )
        {
          if ( commentedOut == true )
          {
            generatedComment = string.Empty;
          }
          else
          {
            generatedComment = NormalizeDocBlock( commentText, language2 );
          }
        }
        else
        {
          generatedComment = string.Empty;
        }
      }
      catch
      {
        // Any failure while normalizing the given comment text leaves an empty comment instead of
        // passing the exception on.
        generatedComment = string.Empty;
      }

      // The Visual Studio access value is converted to member modifiers before being stored as an
      // int.
      this.lineIndex = (int)ToMemberModifiers( access );
      this.sourceText = full_name;
      this.owner2 = codeObject;
    }

    /// <summary>
    /// Creates a new comment set for a TypeScript type.
    /// </summary>
    public CodeTypeElement( ProjectFileContext context, ManagedVs.ITypeScriptType mtype, bool commentedOut, bool skipExistingComments )
    {
      this.element = context;
      this.projectFile = context.GetProjectFile();
      this.language2 = CodeLanguage.TypeScript;
      this.isInline = commentedOut;
      this.isStatic = skipExistingComments;

      try
      {
        if ( isStatic == false )
        {
          ManagedVs.ITypeScriptCompilationUnit doc_model_instance = null;

          if ( projectFile != null )
          {
            // The compilation unit comes from the shared parser service and is used only if it is
            // a TypeScript unit.
            doc_model_instance = ( ( IParserService )ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetCompilationUnitFromProjectFile( projectFile ) as ManagedVs.ITypeScriptCompilationUnit;
          }

          if ( doc_model_instance != null )
          {
            if ( doc_model_instance.Comments != null )
            {
              CommentCollection comments = doc_model_instance.Comments.SearchByParent( mtype );

              if ( comments != null )
              {
                // The text and region are taken only when exactly one comment has mtype as its
                // parent; with none or several, generatedComment is left as it was.
                if ( comments.Count == 1 )
                {
                  region = ( comments[0] ).Region;
                  generatedComment = comments[0].Text;
                }
              }
            }
          }

          if ( commentedOut == true )
          {
            generatedComment = string.Empty;
          }
        }
        else
        {
          generatedComment = string.Empty;
        }
      }
      catch
      {
        generatedComment = string.Empty;
      }

      // No modifiers are read for TypeScript types, so lineIndex is always 0 here.
      this.lineIndex = 0;
      this.sourceText = mtype.FullyQualifiedName;
      this.owner2 = mtype;
      this.identifier = mtype.Name;
    }

    /// <summary>
    /// Creates a new comment set from the declared symbol of a syntax node.
    /// </summary>
    public CodeTypeElement( ProjectFileContext context, object semanticModel, object syntaxNode, CodeLanguage language_type, bool commentedOut )
     : base( context, syntaxNode, language_type, commentedOut )
    {
      // The declared-symbol method is invoked with a null target, so it is called as a static
      // method, with the semantic model, the node and a null third argument.
      codeElement = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke( null, new object[] { semanticModel, syntaxNode, null } );

      // When no symbol is found, none of the name, modifier or base type fields are set by this
      // constructor.
      if ( codeElement != null )
      {
        sourceText = codeElement.ToString();
        identifier = SymbolReflection.NameProperty().GetValue( codeElement, null ) as string;

        ApiTopicWriter writer = ( ApiTopicWriter )ServiceManager.Services.GetService( typeof( ApiTopicWriter ) );

        // The writer works out the modifiers from the symbol together with its declared
        // accessibility value.
        lineIndex = (int)writer.GetMemberModifiers( codeElement, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue( codeElement, null ) );

        List<string> str_items = new List<string>();

        object base_type = TypeSymbolAccessor.BaseTypeProperty().GetValue( codeElement, null );

        if ( base_type != null )
        {
          // Base types whose special type equals SpecialTypeObject or SpecialTypeValueType are
          // left out of the list.
          if ( (sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue( base_type, null ) != SpecialTypeObject )
          {
            if ( (sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue( base_type, null ) != SpecialTypeValueType )
            {
              str_items.Add( writer.BuildFullName( base_type ) );
            }
          }
        }

        IEnumerable items = TypeSymbolAccessor.InterfacesProperty().GetValue( codeElement, null ) as IEnumerable;

        if ( items != null )
        {
          // Every implemented interface is added after the base type, so the base type, if kept,
          // is always first.
          foreach ( object current in items )
          {
            str_items.Add( writer.BuildFullName( current ) );
          }
        }

        if ( str_items.Count > 0 )
        {
          baseTypeNames = str_items.ToArray();
        }
      }
    }

    #endregion

    /// <summary>
    /// Gets an array of the type parameter names.
    /// </summary>
    public string[] GetTypeParameterNames()
    {
      return typeParameterNames;
    }

    /// <summary>
    /// Gets an array of the base type and implemented interface names.
    /// </summary>
    public string[] GetBaseTypeNames()
    {
      return baseTypeNames;
    }

    /// <summary>
    /// Gets the compilation unit that declares the type in the given file.
    /// </summary>
    protected internal ICompilationUnit GetCompilationUnit( IProjectFile file, IType type )
    {
      ICompilationUnit unit = null;
      // Returns null when the type has no declaration in this file.
      ITypeDeclaration declaration = GetTypeDeclaration( file, type );

      if ( declaration != null )
      {
        unit = declaration.Unit;
      }

      return unit;
    }

    /// <summary>
    /// Gets the declaration of the type in the given file.
    /// </summary>
    protected internal ITypeDeclaration GetTypeDeclaration( IProjectFile file, IType type )
    {
      if ( type != null )
      {
        TypeDeclarationListDictionary declarations = type.TypeDeclarations;

        if ( declarations != null )
        {
          // Declarations are keyed by the full file name; null is returned if the type is null,
          // has no declarations, or none is recorded for this file.
          if ( declarations.Contains( file.FullName ) )
          {
            return declarations[file.FullName];
          }
        }
      }

      return null;
    }
  }
}
