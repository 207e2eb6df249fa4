using System;
namespace DocumentationMaintenance
{
  #region Using Directives

  using EnvDTE;
  using TalreLio.LorvoLor;
  using TalreLio.GhostDoc;
  using TalreLio.CodeObjectModel.Reflection;

  #endregion

  /// <summary>
  /// Provides a comment set for <see cref="IScriptVariable"/>s.
  /// </summary>
  internal class JavaScriptVariableCode : CodeMemberComment
  {
    #region Constructors

    public JavaScriptVariableCode( ProjectFileContext context, IScriptVariable variable, bool commentedOut, bool skipExistingComments )
      : base( context, variable, variable.Name, commentedOut, skipExistingComments, CodeLanguage.Javascript )
    {
    }

    #endregion

    /// <summary>
    /// Performs the 'rule behind' processing.
    /// </summary>
    public override string GetSummaryTemplate()
    {
      // A non-empty separator is returned before the rule lookup, so a missing default rule does
      // not throw here.
      if ( string.IsNullOrEmpty( ContentSeparator() ) == false )
      {
        return ContentSeparator();
      }

      if ( sourceText == null )
      {
        return null;
      }

      /* to work correctly with rules, we need to pass a rule args instance */
      TalreLio.LorvoLor.FieldRuleArgs args = new TalreLio.LorvoLor.FieldRuleArgs( Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, ReturnType, IsReturnNullable, sourceText, generatedComment, string.Empty, language2, null );

      // The lookup runs before the exclude and inheritdoc checks, so a missing default rule throws
      // even when the result would be null.
      TalreLio.GhostDoc.JavaScriptVariableRule variable_rule = Rules().JavaScriptVarialbeRules.FindMatchingRule(args);

      if ( variable_rule == null )
      {
        throw new Exception("No default rule for javascript variable found.");
      }

      if ( IsExcludeTag( generatedComment ) == true || IsInheritDocTag( generatedComment ) == true )
      {
        return null;
      }

      // An excluded variable still gets a comment when its matched rule is enabled.
      if ( IsExcluded() == true )
      {
        if ( variable_rule.Enabled == false )
        {
          return null;
        }
      }

      return DocCommentBuilder2.BuildDocComment( element, variable_rule, args, owner2 );
    }


    /// <summary>
    /// Returns the text of this comment.
    /// </summary>
    public override string GetMemberTemplate( bool scrubText )
    {
      string comment_text = GetSummaryTemplate();

      // A null template means nothing is inserted into the document.
      if ( comment_text == null )
      {
        return null;
      }

      DocCommentUpdater.InsertDocComment( element, language2, owner2, comment_text, generatedComment, projectFile, region, isInline, scrubText );

      return comment_text;
    }

    /// <summary>
    /// Writes the exclude markup as the comment and returns it.
    /// </summary>
    public override string GetTypeTemplate( bool scrubText )
    {
      string comment_text = CommentGeneratorBase.ExcludeMarkup;

      DocCommentUpdater.InsertDocComment( element, language2, owner2, comment_text, generatedComment, projectFile, region, isInline, scrubText );

      return comment_text;
    }

    /// <summary>
    /// Modifies the selection to provide an enhanced comment-writing
    /// experience for the user.
    /// </summary>
    public override void InsertComment( TextSelection selection )
    {
      // Only script variable owners toggle the selection, with true; any other owner leaves it
      // unchanged.
      if ( owner2 is IScriptVariable )
      {
        CommentToggler.ToggleComment( selection, true );
      }
    }
  }
}
