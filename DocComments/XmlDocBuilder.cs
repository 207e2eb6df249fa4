/*
 * Builds the XML documentation text for one code element at a time: types, namespaces, delegates,
 * indexers, properties, constructors, methods, fields, events, and JavaScript functions and
 * variables. Each public builder asks its rule for the text of each tag, writes the tags in a
 * fixed order for that kind, and returns one string. That string is wrapped in a doc element
 * unless the language is Basic; the JavaScript builders always wrap. AppendTag lays out the
 * summary, value, returns, author, remarks and var tags, choosing one line or several from the
 * SingleLine option and the text's length. AppendSeeAlso and AppendExceptions merge computed base
 * types and exceptions with tags the element already carries. The builders keep no state of their
 * own, but the JavaScript variable builder briefly changes the SingleLine option that AppendTag
 * reads.
 */
#pragma warning disable
namespace DocComments {
using System;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using System.Globalization;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using System.Collections.Generic;
internal static class XmlDocBuilder
{
	/// <summary>
	/// Text longer than this (with its tags) is written on lines of its own under the single-line
	/// option.
	/// </summary>
	private const int MaxLineLength = 100;

	/// <summary>
	/// The comment of a class, interface, struct or enum: summary, type parameters, the ellipse,
	/// see-also references of its base types, author, remarks and the tags the rule keeps.
	/// </summary>
	public static string BuildForType<TArgs>(IProjectFile projectFile, TypeRule<TArgs> rule, TArgs args)
		where TArgs : TypeRuleArgs
	{
		StringBuilder builder = new StringBuilder();
		
		// For Basic, no doc wrapper is written and AppendTag adds no newline before a tag, so the
		// result starts directly with the summary's opening tag. For other languages the wrapper
		// line comes first, and each tag AppendTag writes with visible text starts on a new line.
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		// The summary is written even when the rule returns null or empty text, so the result
		// always has a summary element; with text, AppendTag puts it on a new line unless the
		// language is Basic.
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		// A null TypeParameters array counts as none. Each typeparam tag goes on its own line with
		// the rule's text for the same index written as is, even when empty, since it does not
		// pass through AppendTag.
		string[] typeParameters = args.TypeParameters ?? new string[0];
		for (int index = 0; index < typeParameters.Length; index++)
		{
			builder.Append(Environment.NewLine);
			builder.AppendFormat("<typeparam name=\"{0}\">", typeParameters[index]);
			builder.Append(rule.GetTypeParamTagText(args, index));
			builder.Append("</typeparam>");
		}
		
		// Unlike the other builders, the ellipse here does not depend on InheritedDocumentation:
		// any non-empty Ellipse option is written on its own line after the type parameters.
		if ( args.Configuration.Options.Ellipse.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(args.Configuration.Options.Ellipse);
		}
		
		// See-also tags come after the ellipse and before the author tag; AppendSeeAlso writes the
		// newline before each tag itself, so none is added here.
		AppendSeeAlso(builder, projectFile, args);
		
		// Author and remarks are passed with appendWhenEmpty false, so null or empty text leaves
		// no trace of either tag.
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		// Tags the rule keeps from the existing comment go last, just before the closing wrapper.
		// The value is read without a null check, so the rule must return an empty string rather
		// than null when there are none.
		string additionalTags = rule.GetNonGeneratedTags(args);
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		// The closing tag goes on a new line after whatever came last, pairing with the opening
		// tag written above.
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Same layout as the type builder without type parameters or see-also tags: summary, ellipse,
	/// author, remarks, then kept tags.
	/// </summary>
	public static string BuildForNamespace(NamespaceRule rule, NamespaceRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		// The ellipse is written only when InheritedDocumentation is null, and then only for a
		// non-empty Ellipse option; every builder except the type builder repeats this check.
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes summary, type parameters, parameters, returns, ellipse, author, remarks and kept
	/// tags, in that order.
	/// </summary>
	public static string BuildForDelegate(DelegateRule rule, DelegateRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		int typeParameterIndex = 0;
		// TypeParameters is read without a null check here, so the args must carry an array,
		// possibly empty.
		while( typeParameterIndex < args.TypeParameters.Length)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<typeparam name=\"{0}\">",
				args.TypeParameters[typeParameterIndex] );
			
			builder.Append(
				rule.GetTypeParamTagText( args, typeParameterIndex ) );
			
			builder.Append("</typeparam>");
			typeParameterIndex++;
		}
		
		int parameterIndex = 0;
		// Each parameter gets a param tag named from Parameters[i].Name.Name. The rule's text for
		// the same index is written as is, so the tag appears even when that text is empty.
		while( parameterIndex < args.Parameters.Count)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<param name=\"{0}\">",
				args.Parameters[parameterIndex].Name.Name );
			
			builder.Append(
				rule.GetParamTagText(
					args,
					parameterIndex ) );
			
			builder.Append("</param>");
			parameterIndex++;
		}
		
		// A returns tag is added only for non-void return types. The explicit newline keeps it on
		// its own line where AppendTag adds none, as for Basic or empty text; because
		// appendWhenEmpty is true, an empty returns still writes an empty pair of tags.
		if (!args.ReturnTypeName.IsVoid)
		{
			builder.Append(Environment.NewLine);
			
			AppendTag(
				"returns",
				builder,
				rule.GetReturnsTagText(args),
				args.Configuration.Options,
				args.CodeLanguage,
				true );
		}
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes summary, value, parameters, returns, ellipse, exceptions, author, remarks and kept
	/// tags.
	/// </summary>
	public static string BuildForIndexer(IndexerRule rule, IndexerRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		// This newline is written whether or not a value tag follows, so a line break always
		// follows the summary.
		builder.Append(Environment.NewLine);
		
		// The value is trimmed only when it has content, which keeps Trim off a null. A null,
		// empty or all-blank value produces no value tag; text with surrounding spaces is written
		// without them.
		string value = rule.GetValueTagText(args);
		if (!string.IsNullOrEmpty(value))
		{
			value = value.Trim();
		}
		
		if (value != null)
		{
			if (value.Length > 0)
			{
				AppendTag(
					"value",
					builder,
					value,
					args.Configuration.Options,
					args.CodeLanguage,
					false );
			}
		}
		
		// Indexer parameters are written exactly as in the method builder: each on its own line,
		// with the rule's text used as is.
		int parameterIndex = 0;
		while( parameterIndex < args.Parameters.Count)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<param name=\"{0}\">",
				args.Parameters[parameterIndex].Name.Name );
			
			builder.Append(
				rule.GetParamTagText(
					args,
					parameterIndex ) );
			
			builder.Append("</param>");
			parameterIndex++;
		}
		
		if (!args.ReturnTypeName.IsVoid)
		{
			builder.Append(Environment.NewLine);
			
			AppendTag(
				"returns",
				builder,
				rule.GetReturnsTagText(args),
				args.Configuration.Options,
				args.CodeLanguage,
				true );
		}
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		// Exceptions follow the ellipse; AppendExceptions writes its own newlines and may write
		// nothing at all.
		AppendExceptions(builder, args );
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Same order as the indexer builder without parameters and returns: summary, value, ellipse,
	/// exceptions, author, remarks and kept tags.
	/// </summary>
	public static string BuildForProperty(PropertyRule rule, PropertyRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		builder.Append(Environment.NewLine);
		
		string value = rule.GetValueTagText(args);
		if (!string.IsNullOrEmpty(value))
		{
			value = value.Trim();
		}
		
		if (value != null)
		{
			if (value.Trim().Length > 0)
			{
				AppendTag(
					"value",
					builder,
					value,
					args.Configuration.Options,
					args.CodeLanguage,
					false );
			}
		}
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendExceptions(builder, args );
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes summary, parameters, ellipse, exceptions, author, remarks and kept tags; constructors
	/// get no type parameter or returns tags here.
	/// </summary>
	public static string BuildForConstructor(ConstructorRule rule, ConstructorRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		int parameterIndex = 0;
		while( parameterIndex < args.Parameters.Count)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<param name=\"{0}\">",
				args.Parameters[parameterIndex].Name.Name );
			
			builder.Append(
				rule.GetParamTagText(
					args,
					parameterIndex ) );
			
			builder.Append("</param>");
			parameterIndex++;
		}
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendExceptions(builder, args );
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// The fullest layout: summary, type parameters, parameters, returns, ellipse, exceptions, an
	/// inheritdoc tag, author, remarks and kept tags.
	/// </summary>
	public static string BuildForMethod(MethodRule rule, MethodRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		// TypeParameters must be non-null here as well; type parameter tags come before parameter
		// tags, as in the delegate builder.
		int typeParameterIndex = 0;
		while( typeParameterIndex < args.TypeParameters.Length)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<typeparam name=\"{0}\">",
				args.TypeParameters[typeParameterIndex] );
			
			builder.Append(
				rule.GetTypeParamTagText(
					args,
					typeParameterIndex ) );
			
			builder.Append("</typeparam>");
			typeParameterIndex++;
		}
		
		int parameterIndex = 0;
		while( parameterIndex < args.Parameters.Count)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<param name=\"{0}\">",
				args.Parameters[parameterIndex].Name.Name );
			
			builder.Append(
				rule.GetParamTagText(
					args,
					parameterIndex ) );
			
			builder.Append("</param>");
			parameterIndex++;
		}
		
		if (!args.ReturnTypeName.IsVoid)
		{
			builder.Append(Environment.NewLine);
			
			AppendTag(
				"returns",
				builder,
				rule.GetReturnsTagText(args),
				args.Configuration.Options,
				args.CodeLanguage,
				true );
		}
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendExceptions(builder, args );
		
		// The rule's inheritdoc text acts only as a switch. Any non-empty value writes a fixed
		// self-closing inheritdoc tag, and the text itself is not copied into the output.
		string inheritDoc = rule.GetInheritdocTagText(args);
		if (inheritDoc != null)
		{
			if (inheritDoc.Length > 0)
			{
				builder.Append(Environment.NewLine);
				builder.Append("<inheritdoc />");
			}
		}
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes a seealso tag for each base type of a class, interface or struct, skipping names the
	/// element's existing see-also tags already hold. Other kinds write nothing, and so does a null
	/// TypeName or projectFile. Base names come from CodeModelHelper, looked up by the project
	/// file's full name and the type's full name.
	/// </summary>
	private static void AppendSeeAlso(StringBuilder builder, IProjectFile projectFile, TypeRuleArgs args)
	{
		List<string> references = new List<string>();
		
		string[] knownReferences = args.GetExistingSeeAlsoTags();
		
		if (knownReferences != null)
		{
			references.AddRange(knownReferences);
		}
		
		if (args is ClassRuleArgs || args is InterfaceRuleArgs || args is StructRuleArgs)
		{
			if (args.TypeName != null && projectFile != null)
			{
				string[] baseTypeNames = CodeModelHelper.GetBaseTypeFullNames(projectFile.FullName, args.TypeName.FullName);
				
				if (baseTypeNames != null && baseTypeNames.Length > 0)
				{
					for (int index = 0; index < baseTypeNames.Length; index++)
					{
						string baseTypeName = baseTypeNames[index];
						
						// A base name found among the existing tags is removed from the list
						// instead of being written, so it is not emitted twice. Only one matching
						// entry is removed, so a base name returned twice against one existing tag
						// is written the second time.
						if (references.Contains(baseTypeName))
						{
							references.Remove(baseTypeName);
						}
						else
						{
							builder.Append(Environment.NewLine);
							
							// Each tag starts on a new line, with the base type name placed into
							// cref unchanged.
							builder.Append(string.Format(CultureInfo.CurrentCulture, "<seealso cref=\"{0}\" />", baseTypeName));
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes a tag for each exception in args.Exceptions, then writes back any existing exception
	/// tags that the computed set did not cover. Keys that match an existing tag are removed from
	/// the references list, and whatever is left at the end is written with its stored text.
	/// </summary>
	private static void AppendExceptions(StringBuilder builder, MemberRuleArgs args)
	{
		List<string> references = new List<string>();
		
		string[] knownReferences = args.GetExistingExceptionTags();
		
		if (knownReferences != null)
		{
			references.AddRange(knownReferences);
		}
		
		if ( args.Exceptions != null && args.Exceptions.Count > 0)
		{
			// One newline separates the exceptions from the preceding tag; each computed tag below
			// ends with its own newline.
			builder.Append(Environment.NewLine);
			
			foreach( KeyValuePair<string, ICollection<string>> item in args.Exceptions)
			{
				string exc = item.Key;
				
				if (references.Contains(exc))
				{
					references.Remove(exc);
				}

				// Text the comment already holds for this exception takes precedence over the
				// computed reasons.
				string excInheritdoc = args.GetExistingExceptionTagText(exc);

				builder.Append(string.Format(CultureInfo.InvariantCulture, "<exception cref=\"{0}\">", exc));
				
				if (excInheritdoc != null && excInheritdoc.Length > 0)
				{
					builder.Append(excInheritdoc);
				}
				else if (item.Value != null)
				{
					// A single reason is written directly after the opening tag with no line
					// breaks. Any other count, including zero, joins the reasons with a line
					// reading "or" and frames the block with newlines. For reasons A and B the
					// body is: newline, A, newline, or, newline, B, newline.
					if (item.Value.Count == 1)
					{
						foreach (string reason in item.Value)
						{
							builder.Append(reason);
							// Breaking after the first item reads the only element, since an
							// ICollection has no indexer.
							break;
						}
					}
					else
					{
						StringBuilder inheritDoc = new StringBuilder();
						
						foreach (string reason in item.Value)
						{
							if (inheritDoc.Length > 0)
							{
								inheritDoc.Append(Environment.NewLine);
								inheritDoc.Append("or");
								inheritDoc.Append(Environment.NewLine);
							}

							inheritDoc.Append(reason);
						}
						
						builder.Append(Environment.NewLine);
						builder.Append(inheritDoc.ToString());
						builder.Append(Environment.NewLine);
					}
				}

				// The newline after each closing tag is what places the next exception on a line
				// of its own.
				builder.Append("</exception>");
				builder.Append(Environment.NewLine);
			}
		}
		else if (references.Count > 0)
		{
			// With no computed exceptions but some existing ones, a single newline still separates
			// them from the previous tag.
			builder.Append(Environment.NewLine);
		}

		// Existing tags that were not matched above are written back with their stored text, so
		// exceptions the rule did not find are kept. Keys already written above were removed from
		// the list and are not repeated.
		foreach (string exc in references)
		{
			builder.Append(string.Concat(new string[] {
				"<exception cref=\"",
				exc,
				"\">",
				args.GetExistingExceptionTagText(exc),
				"</exception>"}));
			builder.Append(Environment.NewLine);
		}
	}
	
	/// <summary>
	/// Writes summary, ellipse, author, remarks and kept tags; fields have no parameter, returns or
	/// exception tags.
	/// </summary>
	public static string BuildForField(FieldRule rule, FieldRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Same as the field builder, with exceptions placed between the ellipse and the author tag.
	/// </summary>
	public static string BuildForEvent(EventRule rule, EventRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append("<doc>");
			builder.Append(Environment.NewLine);
		}
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendExceptions(builder, args );
		
		AppendTag(
			"author",
			builder,
			rule.GetAuthorTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		if ( args.CodeLanguage != CodeLanguage.Basic)
		{
			builder.Append(Environment.NewLine);
			builder.Append("</doc>");
		}
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes one tag and decides its layout. Non-empty text is written once and the method
	/// returns. A multiline tag puts the text on its own line between the opening and closing tags;
	/// a single-line tag keeps all three together.
	/// </summary>
	private static void AppendTag(string tagName, StringBuilder builder, string text, Options options, CodeLanguage language, bool appendWhenEmpty)
	{
		if (text != null)
		{
			if (text.Length > 0)
			{
				bool multiline = true;
				
				// Under SingleLine, text stays on the tag's line unless it equals one of two fixed
				// strings or the text plus both tags exceeds MaxLineLength. For summary the tags
				// take 9 and 10 characters, so 81 characters of text give 100 and stay on one
				// line, while 82 give 101 and break.
				if (options.SingleLine)
				{
					multiline = false;
					
					if (text.Length == 0)
					{
						multiline = true;
					}
					else if ( string.Equals(text, "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}") || string.Equals(text, "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}"))
					{
						multiline = true;
					}
					else if (text.Length + string.Concat("<", tagName, ">").Length + string.Concat("</", tagName, ">").Length > MaxLineLength)
					{
						multiline = true;
					}
				}
				else if (text.Trim().Length == 0)
				{
					// Without SingleLine, text made only of whitespace stays on the tag's line
					// instead of being framed by line breaks.
					multiline = false;
				}
				
				if (multiline)
				{
					if (text.Length > 0)
					{
						// When a multiline body would start with '<', a fixed string and two
						// spaces are put in front of it, and they become part of the written text.
						if (text[0] == '<')
						{
							text = "{D255958A-8513-4226-94B9-080D98F904A1}  " + text;
						}
					}
				}
				
				// For languages other than Basic, a tag with visible text starts on a new line;
				// whitespace-only text gets no leading newline.
				if (language != CodeLanguage.Basic)
				{
					if (text.Trim().Length > 0)
					{
						builder.Append(Environment.NewLine);
					}
				}
				
				builder.Append(string.Concat("<", tagName, ">"));
				
				if (multiline)
				{
					builder.Append(Environment.NewLine);
				}
				
				builder.Append(text);
				
				if (multiline)
				{
					builder.Append(Environment.NewLine);
				}
				
				builder.Append(string.Concat("</", tagName, ">"));
				
				// Returning here keeps the empty-text branch below from writing a second pair of
				// tags.
				return;
			}
		}
		
		// Null or empty text writes nothing unless appendWhenEmpty is set. In that case the tags
		// carry no leading newline, so callers add one first where they need it. An empty summary
		// becomes "<summary>", two newlines, then "</summary>" and a newline, which leaves a blank
		// line to type into.
		if (appendWhenEmpty)
		{
			builder.Append(string.Concat("<", tagName, ">"));
			
			if (string.Equals(tagName, "summary"))
			{
				builder.Append(Environment.NewLine);
				builder.Append(Environment.NewLine);
			}
			
			builder.Append(string.Concat("</", tagName, ">"));
			
			if (string.Equals(tagName, "summary"))
			{
				builder.Append(Environment.NewLine);
			}
		}
	}
	
	/// <summary>
	/// Always wraps the result in a doc element, whatever the language. Writes summary, parameters,
	/// returns, ellipse, remarks and kept tags; there is no type parameter, author or exception
	/// tag.
	/// </summary>
	public static string BuildForJavaScriptFunction(JavaScriptFunctionRule rule, MethodRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		builder.Append("<doc>");
		builder.Append(Environment.NewLine);
		
		AppendTag(
			"summary",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		int parameterIndex = 0;
		while( parameterIndex < args.Parameters.Count)
		{
			builder.Append(Environment.NewLine);
			
			builder.AppendFormat(
				"<param name=\"{0}\">",
				args.Parameters[parameterIndex].Name.Name );
			
			builder.Append(
				rule.GetParamTagText(
					args,
					parameterIndex ) );
			
			builder.Append("</param>");
			parameterIndex++;
		}
		
		// Returns is written for every function with no void check. With appendWhenEmpty true,
		// empty text still yields an empty returns pair on its own line.
		builder.Append(Environment.NewLine);
		
		AppendTag(
			"returns",
			builder,
			rule.GetReturnsTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		// The closing tag always gets its own line, because the wrapper here does not depend on
		// the language.
		builder.Append(Environment.NewLine);
		
		builder.Append("</doc>");
		
		return builder.ToString();
	}
	
	/// <summary>
	/// Writes the summary text as a var tag, then ellipse, remarks and kept tags, always inside a
	/// doc element.
	/// </summary>
	public static string BuildForJavaScriptVariable(JavaScriptVariableRule rule, FieldRuleArgs args)
	{
		StringBuilder builder = new StringBuilder();
		
		builder.Append("<doc>");
		builder.Append(Environment.NewLine);
		
		bool lines = args.Configuration.Options.SingleLine; // Store lines value
		
		// SingleLine is forced on so the var text stays on the tag's line unless it is longer than
		// 89 characters: the var tags take 5 and 6 characters, and 89 plus 11 is the 100 limit.
		// Later calls read the same options object, so the saved setting is put back straight
		// after.
		args.Configuration.Options.SingleLine = true;
		
		AppendTag(
			"var",
			builder,
			rule.GetSummaryTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			true );
		
		args.Configuration.Options.SingleLine = lines; // Restore retrieved lines value
		
		if ( args.InheritedDocumentation == null )
		{
			if ( args.Configuration.Options.Ellipse.Length > 0)
			{
				builder.Append(Environment.NewLine);
				
				builder.Append(
					args.Configuration.Options.Ellipse );
			}
		}
		
		// Remarks use the caller's own SingleLine setting, since the forced value was restored
		// above.
		AppendTag(
			"remarks",
			builder,
			rule.GetRemarksTagText(args),
			args.Configuration.Options,
			args.CodeLanguage,
			false );
		
		string additionalTags = rule.GetNonGeneratedTags(args);
		
		if ( additionalTags.Length > 0)
		{
			builder.Append(Environment.NewLine);
			builder.Append(additionalTags);
		}
		
		builder.Append(Environment.NewLine);
		
		builder.Append("</doc>");
		
		return builder.ToString();
	}
} // class
} // namespace
