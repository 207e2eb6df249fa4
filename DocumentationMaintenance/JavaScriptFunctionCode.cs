/*
 * Builds and writes documentation comments for one script function. The constructor creates one
 * rule argument per function parameter. GetSummaryTemplate passes those arguments, with the
 * function's details, to the matching function rule to produce the text. GetMemberTemplate writes
 * that text into the file through DocCommentUpdater, or writes nothing when the summary is null.
 * GetTypeTemplate always writes the exclude markup instead.
 */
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
  /// Provides a comment set for <see cref="IScriptFunction"/>s.
  /// </summary>
  internal class JavaScriptFunctionCode : CodeMemberComment
  {
    /// <summary>
    /// One entry per parameter in declaration order; an empty array when the function has no
    /// parameter collection.
    /// </summary>
    private TalreLio.GhostDoc.ParameterRuleArgs[] func_parameters;

    #region Constructors

    public JavaScriptFunctionCode( ProjectFileContext context, IScriptFunction function, bool commentedOut, bool skipExistingComments )
      : base( context, function, function.Name, commentedOut, skipExistingComments, CodeLanguage.Javascript )
    {
      this.defaultText = null;
      this.ExtraTags = null;

      // Starts as an empty array so the field is never null, even when Parameters is null.
      func_parameters = new TalreLio.GhostDoc.ParameterRuleArgs[0];

      ScriptParameterCollection parameters = function.Parameters;

      if ( parameters != null )
      {
        int parameter_count = parameters.Count;

        func_parameters = new TalreLio.GhostDoc.ParameterRuleArgs[parameter_count];

        for ( int i = 0; i < parameter_count; i++ )
        {
          IScriptParameter parameter = parameters[i];

          // Only the parameter name is taken from the script; the other arguments are fixed to an
          // empty string, false and 0.
          this.func_parameters[i] = new TalreLio.GhostDoc.ParameterRuleArgs( Rules(), string.Empty, false, parameter.Name, 0, language2 );
        }
      }
    }

    #endregion

    /// <summary>
    /// Gets the rule arguments of the function parameters.
    /// </summary>
    public TalreLio.GhostDoc.ParameterRuleArgs[] GetParameterRules()
    {
      return func_parameters;
    }

    /// <summary>
    /// Performs the 'rule behind' processing.
    /// </summary>
    public override string GetSummaryTemplate()
    {
      // A non-empty separator value is returned as is, and no rule is consulted.
      if ( string.IsNullOrEmpty( ContentSeparator() ) == false )
      {
        return ContentSeparator();
      }

      if ( sourceText == null )
      {
        return null;
      }

      /* to work correctly with rules, we need to pass a rule args instance */
      TalreLio.GhostDoc.MethodRuleArgs args = new TalreLio.GhostDoc.MethodRuleArgs( Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, ReturnType, IsReturnNullable, sourceText, null, func_parameters, generatedComment, defaultText, language2, ExtraTags );

      // The rule lookup happens before the exclude and inheritdoc checks, so a missing rule throws
      // even for a comment that would have been skipped.
      TalreLio.GhostDoc.JavaScriptFunctionRule function_rule = Rules().JavaScriptFunctionRules.FindMatchingRule(args);

      if ( function_rule == null )
      {
        throw new Exception("No default rule for javascript function found.");
      }

      // An existing comment that excludes the member or inherits its docs yields null, so nothing
      // is generated.
      if ( IsExcludeTag( generatedComment ) == true || IsInheritDocTag( generatedComment ) == true )
      {
        return null;
      }

      // An excluded function still gets a comment when its matching rule is enabled; null is
      // returned only when the rule is disabled.
      if ( IsExcluded() == true )
      {
        if ( function_rule.Enabled == false )
        {
          return null;
        }
      }

      return DocCommentBuilder2.BuildDocComment( element, function_rule, args, owner2 );
    }

    /// <summary>
    /// Returns the text of this comment.
    /// </summary>
    public override string GetMemberTemplate( bool scrubText )
    {
      string comment_text = GetSummaryTemplate();

      // A null summary means nothing is written to the file.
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
      // Always writes the exclude markup over the existing comment, whatever the rules say.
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
      // Toggles the comment only when the owner is a script function; other owners leave the
      // selection unchanged.
      if ( owner2 is IScriptFunction )
      {
        CommentToggler.ToggleComment( selection, false );
      }
    }
  }
}
