/*
 * Holds the state of one template run in static fields and answers template questions from it.
 * Initialize first calls Clear, then fills the rule, the rule arguments, the code element, two
 * exception maps and the assembly and destination strings from a Hashtable of parameters.
 * Templates then read that state through the properties and methods here. Most lookups test the
 * runtime type of the rule arguments against a fixed sequence of casts and return String.Empty or
 * null when none matches. The macro methods turn a macro token into text through Words,
 * OfTheReordering, TypeName or the rule's own GetText. All state is static, so there is one
 * context at a time and each Initialize replaces the previous one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.XPath;

using Infragistics.Win;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using TalreLio.Spelling.Services;
using TalreLio.Core.Services;
using System.Reflection;
using DocumentationMaintenance;

namespace TalreLio.GhostDoc.T4
{
	/// <summary>
	/// Represents a context that can be used in templates to determine values.
	/// </summary>
	public static class Context
	{
		/// <summary>
		/// The rule being applied, taken from the "Rule" parameter in Initialize;
		/// GetSummaryOverride, GetNonGeneratedTags and the default macro branch need it to be
		/// non-null.
		/// </summary>
		private static Rule CurrentRule = null;
		/// <summary>
		/// Arguments of the current rule, taken from the "Arguments" parameter. Nearly every lookup
		/// decides what to return from the runtime type of this object, and a null value makes
		/// those lookups return String.Empty or null.
		/// </summary>
		private static RuleArgs CurrentArgs = null;
		/// <summary>
		/// Maps each exception type to the first summary from the member's exception dictionary. It
		/// stays null unless the arguments are MemberRuleArgs, and it is an empty dictionary when
		/// that member has no exceptions.
		/// </summary>
		private static Dictionary<String, String> ExceptionSummaries = null;
		/// <summary>
		/// The member's exception dictionary as given, with every summary per exception type,
		/// including types whose collection is null or empty.
		/// </summary>
		private static Dictionary<String, ICollection<String>> CurrentExceptionDictionary = null;
		/// <summary>
		/// Gets the header assembly of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingAssembly
		{
			get
			{
				// Like the other FileHeaderExisting getters, this also returns null before
				// Initialize or after Clear, because the as cast of a null reference yields null.
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingAssembly;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header author of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingAuthor
		{
			get
			{
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingAuthor;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header created date of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingCreatedDate
		{
			get
			{
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingCreatedDate;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header last modified user of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingLastModifiedUser
		{
			get
			{
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingLastModifiedUser;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header last modified date of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingLastModifiedDate
		{
			get
			{
                FileRuleArgs arg = CurrentArgs as FileRuleArgs;
                if (arg != null)
                {
                    return arg.ExistingLastModifiedDate;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header copyright file of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingCopyrightFile
		{
			get
			{
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingCopyrightFile;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets the header copyright company of an existing file. (Only useful for files, otherwise returns <c>null</c>.)
		/// </summary>
		public static string FileHeaderExistingCopyrightCompany
		{
			get
			{
				FileRuleArgs arg = CurrentArgs as FileRuleArgs;

                if (arg != null)
                {
                    return arg.ExistingCopyrightCompany;
                }
                return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the method has exceptions
		/// </summary>
		/// <returns><c>true</c> if this instance has exceptions; otherwise, <c>false</c>.</returns>
		public static bool HasExceptions
		{
			get
			{
                // Counts only exception types that had at least one summary, because Initialize
                // leaves the others out of this dictionary.
                if (ExceptionSummaries != null)
                {
                    return ExceptionSummaries.Count > 0;
                }
                return false;
			}
		}

		/// <summary>
		/// Gets the exceptions
		/// </summary>
		/// <value>The exceptions.</value>
		public static string[] Exceptions
		{
			get
			{
				// Reads ExceptionSummaries directly, so it needs Initialize to have run with
				// MemberRuleArgs; HasExceptions alone does not show this, since it is false both
				// for null and for an empty dictionary.
				String[] exceptions = new String[ExceptionSummaries.Count];
				ExceptionSummaries.Keys.CopyTo(exceptions, 0);
				return exceptions;
			}
		}

		/// <summary>
		/// Gets the exception list.
		/// </summary>
		public static Dictionary<String, String> ExceptionList
		{ get { return ExceptionSummaries; } }

		/// <summary>
		/// Gets the exception summary dictionary
		/// </summary>
		public static Dictionary<String, ICollection<String>> ExceptionDictionary
		{ get { return CurrentExceptionDictionary; } }

		/// <summary>
		/// Gets the current code element
		/// </summary>
		/// <value>The current code element.</value>
		public static CodeElement CurrentCodeElement
		{
            get
            {
                // Non-null after any Initialize, which falls back to an empty CodeElement; it is
                // null only before the first Initialize or after Clear.
                return currentCodeElement;
            }
        }

		/// <summary>
		/// Gets the summary override.
		/// </summary>
		/// <param name="memberName">Name of the member.</param>
		public static string GetSummaryOverride(String memberName)
		{
			// Both the rule and the arguments must be set; otherwise, or when the member name has
			// no override in the configuration, the result is String.Empty rather than null.
			if (CurrentRule != null)
			{
				if (CurrentArgs != null)
				{
					if (CurrentArgs.Configuration.SummaryOverrides.IsSummaryOverride(memberName))
					{
						return CurrentArgs.Configuration.SummaryOverrides[memberName];
					}
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Determines whether [has existing tag text] [the specified tag].
		/// </summary>
		/// <param name="tag">The tag.</param>
		public static bool HasExistingTagText(String tag)
		{
            // The one-argument overloads pass -1 as the index to the two-argument forms.
            return HasExistingTagText(tag, -1);
		}

		/// <summary>
		/// Gets the existing tag text.
		/// </summary>
		/// <param name="tag">The tag.</param>
		public static string GetExistingTagText(String tag)
		{
            return GetExistingTagText(tag, -1);
		}

		/// <summary>
		/// Determines whether [has existing tag text] [the specified tag].
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="index">The index.</param>
		public static bool HasExistingTagText(String tag, Int32 index)
		{
            // Both null and empty text count as no existing text.
            return String.IsNullOrEmpty(GetExistingTagText(tag, index)) == false;
		}

		/// <summary>
		/// Gets the existing tag text.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="index">The index.</param>
		public static string GetExistingTagText(String tag, Int32 index)
		{
			if (CurrentArgs != null)
			{
				// Tag names are compared case-insensitively in the current culture. Within each
				// branch the casts are tried in the order written and the first match wins, so an
				// argument object that fits more than one type is decided by the earlier check.
				if (String.Compare(tag, "copyright", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					FileRuleArgs arg = CurrentArgs as FileRuleArgs;
                    if (arg != null)
                    {
                        return arg.ExistingCopyrightText;
                    }
				}
                else if (String.Compare(tag, "summary", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // The summary is looked up for file, type, namespace and member arguments, in
                    // that order.
                    FileRuleArgs arg = CurrentArgs as FileRuleArgs;
                    if (arg != null)
                    {
                        return arg.ExistingSummaryText;
                    }

                    TypeRuleArgs argType = CurrentArgs as TypeRuleArgs;
                    if (argType != null)
                    {
                        return argType.ExistingSummaryTagText;
                    }

                    NamespaceRuleArgs argNamespace = CurrentArgs as NamespaceRuleArgs;
                    if (argNamespace != null)
                    {
                        return argNamespace.ExistingSummaryTagText;
                    }

                    MemberRuleArgs argMember = CurrentArgs as MemberRuleArgs;
                    if (argMember != null)
                    {
                        return argMember.ExistingSummaryTagText;
                    }
                }
                else if (String.Compare(tag, "typeparam", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Type parameters are resolved only for type and method arguments, and the
                    // index is passed through unchanged.
                    TypeRuleArgs argType = CurrentArgs as TypeRuleArgs;
                    if (argType != null)
                    {
                        return argType.GetExistingTypeParamTagText(index);
                    }

                    MethodRuleArgs argMethod = CurrentArgs as MethodRuleArgs;
                    if (argMethod != null)
                    {
                        return argMethod.GetExistingTypeParamTagText(index);
                    }
                }
                else if (String.Compare(tag, "param", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Parameter text is looked up for delegate, method, constructor, property and
                    // indexer arguments, in that order, each with the caller's index.
                    DelegateRuleArgs argDelegate = CurrentArgs as DelegateRuleArgs;
                    if (argDelegate != null)
                    {
                        return argDelegate.GetExistingParamTagText(index);
                    }

                    MethodRuleArgs argsMethod = CurrentArgs as MethodRuleArgs;
                    if (argsMethod != null)
                    {
                        return argsMethod.GetExistingParamTagText(index);
                    }

                    ConstructorRuleArgs argCtor = CurrentArgs as ConstructorRuleArgs;
                    if (argCtor != null)
                    {
                        return argCtor.GetExistingParamTagText(index);
                    }

                    PropertyRuleArgs argProp = CurrentArgs as PropertyRuleArgs;
                    if (argProp != null)
                    {
                        return argProp.GetExistingParamTagText(index);
                    }

                    IndexerRuleArgs argIndexer = CurrentArgs as IndexerRuleArgs;
                    if (argIndexer != null)
                    {
                        return argIndexer.GetExistingParamTagText(index);
                    }
                }
                else if (String.Compare(tag, "value", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // The value tag is read from indexer arguments before property arguments.
                    IndexerRuleArgs argIndexer = CurrentArgs as IndexerRuleArgs;
                    if (argIndexer != null)
                    {
                        return argIndexer.ExistingValueTagText;
                    }

                    PropertyRuleArgs argProp = CurrentArgs as PropertyRuleArgs;
                    if (argProp != null)
                    {
                        return argProp.ExistingValueTagText;
                    }
                }
                else if (String.Compare(tag, "returns", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Returns text is read from delegate, method and indexer arguments; property
                    // arguments are not checked here.
                    DelegateRuleArgs argsDel = CurrentArgs as DelegateRuleArgs;
                    if (argsDel != null)
                    {
                        return argsDel.ExistingReturnsTagText;
                    }

                    MethodRuleArgs argsMethod = CurrentArgs as MethodRuleArgs;
                    if (argsMethod != null)
                    {
                        return argsMethod.ExistingReturnsTagText;
                    }

                    IndexerRuleArgs argIndexer = CurrentArgs as IndexerRuleArgs;
                    if (argIndexer != null)
                    {
                        return argIndexer.ExistingReturnsTagText;
                    }
                }
                else if (String.Compare(tag, "author", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // The author tag is read from type, namespace and member arguments; file
                    // arguments expose their author through FileHeaderExistingAuthor instead.
                    TypeRuleArgs argt = CurrentArgs as TypeRuleArgs;
                    if (argt != null)
                    {
                        return argt.ExistingAuthorTagText;
                    }

                    NamespaceRuleArgs argn = CurrentArgs as NamespaceRuleArgs;
                    if (argn != null)
                    {
                        return argn.ExistingAuthorTagText;
                    }

                    MemberRuleArgs argm = CurrentArgs as MemberRuleArgs;
                    if (argm != null)
                    {
                        return argm.ExistingAuthorTagText;
                    }
                }
                else if (String.Compare(tag, "remarks", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // For file arguments the remarks come from ExistingRemarksText; the other
                    // argument types use their remarks tag text.
                    FileRuleArgs argf = CurrentArgs as FileRuleArgs;
                    if (argf != null)
                    {
                        return argf.ExistingRemarksText;
                    }

                    TypeRuleArgs argt = CurrentArgs as TypeRuleArgs;
                    if (argt != null)
                    {
                        return argt.ExistingRemarksTagText;
                    }

                    NamespaceRuleArgs argn = CurrentArgs as NamespaceRuleArgs;
                    if (argn != null)
                    {
                        return argn.ExistingRemarksTagText;
                    }

                    MemberRuleArgs argm = CurrentArgs as MemberRuleArgs;
                    if (argm != null)
                    {
                        return argm.ExistingRemarksTagText;
                    }
                }
                else
                {
                    // Only tag names outside the list above reach the arguments' generic
                    // GetExistingTagText. A listed tag whose argument type matches no cast returns
                    // String.Empty and never uses this path.
                    RuleArgs arg = CurrentArgs;
                    if (arg != null)
                    {
                        return arg.GetExistingTagText(tag);
                    }
                }
			}
			// Reached when CurrentArgs is null, or when a listed tag finds no matching argument
			// type.
			return String.Empty;
		}

		/// <summary>
		/// Gets the existing exception tag text.
		/// </summary>
		/// <param name="exceptionType">Type of the exception.</param>
		public static string GetExistingExceptionTagText(String exceptionType)
		{
			if (CurrentArgs != null)
			{
				// A null or empty exception type, non-member arguments, or a null result from the
				// arguments all become String.Empty.
				if (exceptionType != null)
				{
					if (exceptionType.Length > 0)
					{
						MemberRuleArgs arg = CurrentArgs as MemberRuleArgs;
                        if (arg != null)
                        {
                            String sum = arg.GetExistingExceptionTagText(exceptionType);
                            if (sum != null)
                            {
                                return sum;
                            }
                        }
					}
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets the existing see also tags.
		/// </summary>
		public static string[] GetExistingSeeAlsoTags()
		{
			if (CurrentArgs != null)
			{
				// Only type arguments provide see-also tags, and every other case returns null
				// rather than an empty array.
				if (CurrentArgs is TypeRuleArgs)
				{
					return ((TypeRuleArgs)CurrentArgs).GetExistingSeeAlsoTags();
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the exception tag text.
		/// </summary>
		/// <param name="exceptionArguments">The exception arguments.</param>
		public static string GetExceptionTagText(ICollection<String> exceptionArguments)
		{
			StringBuilder sb = new StringBuilder();
			if (exceptionArguments != null)
			{
				// A single exception text is written as it is, with no surrounding line breaks.
				if (exceptionArguments.Count == 1)
				{
					foreach (string excep in exceptionArguments)
					{
						sb.Append(excep);
						break;
					}
				}
				else
				{
					// Several texts are joined with a line containing "or" between them; for
					// example "a" and "b" give a, newline, or, newline, b.
					StringBuilder sbExs = new StringBuilder();
					foreach (String excep in exceptionArguments)
					{
						if (sbExs.Length > 0)
						{
							sbExs.Append(Environment.NewLine);
							sbExs.Append("or");
							sbExs.Append(Environment.NewLine);
						}
						sbExs.Append(excep);
					}

					// The joined block is framed by a line break before and after it. An empty
					// collection also takes this path and so yields two line breaks, while a null
					// collection yields String.Empty.
					sb.Append(Environment.NewLine);
					sb.Append(sbExs.ToString());
					sb.Append(Environment.NewLine);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Determines whether [has inherited tag text] [the specified tag].
		/// </summary>
		/// <param name="tag">The tag.</param>
		public static bool HasInheritedTagText(String tag)
		{
			return HasInheritedTagText(tag, -1);
		}

		/// <summary>
		/// Gets the inherited tag text.
		/// </summary>
		/// <param name="tag">The tag.</param>
		public static string GetInheritedTagText(String tag)
		{
			return GetInheritedTagText(tag, -1);
		}

		/// <summary>
		/// Determines whether [has inherited tag text] [the specified tag].
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="index">The index.</param>
		public static bool HasInheritedTagText(String tag, Int32 index)
		{
            return String.IsNullOrEmpty(GetInheritedTagText(tag, index)) == false;
		}

		/// <summary>
		/// Gets the inherited tag text.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="index">The index.</param>
		public static string GetInheritedTagText(String tag, Int32 index)
		{
			// Follows the same dispatch as GetExistingTagText, but inherited text is offered by
			// fewer argument types and the one-argument overloads pass an index of -1.
			if (CurrentArgs != null)
			{
				if (String.Compare(tag, "summary", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					// The inherited summary is read from any MemberRuleArgs, with no separate
					// checks for file, type or namespace arguments.
					MemberRuleArgs arg = CurrentArgs as MemberRuleArgs;
                    if (arg != null)
                    {
                        return arg.InheritedSummaryTagText;
                    }
				}
				else if (String.Compare(tag, "typeparam", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					MethodRuleArgs arg = CurrentArgs as MethodRuleArgs;
                    if (arg != null)
                    {
                        return arg.GetInheritedTypeParamTagText(index);
                    }
				}
				else if (String.Compare(tag, "param", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					// Constructor arguments are tried before method arguments for inherited
					// parameter text.
					ConstructorRuleArgs arg = CurrentArgs as ConstructorRuleArgs;
                    if (arg != null)
                    {
                        return arg.GetInheritedParamTagText(index);
                    }

                    MethodRuleArgs arg2 = CurrentArgs as MethodRuleArgs;
                    if (arg2 != null)
                    {
                        return arg2.GetInheritedParamTagText(index);
                    }
				}
				else if (String.Compare(tag, "value", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
                    IndexerRuleArgs arg = CurrentArgs as IndexerRuleArgs;
                    if (arg != null)
                    {
                        return arg.InheritedValueTagText;
                    }

                    PropertyRuleArgs arg2 = CurrentArgs as PropertyRuleArgs;
                    if (arg2 != null)
                    {
                        return arg2.InheritedValueTagText;
                    }
				}
				else if (String.Compare(tag, "returns", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
                    MethodRuleArgs arg = CurrentArgs as MethodRuleArgs;
                    if (arg != null)
                    {
                        return arg.InheritedReturnsTagText;
                    }
				}
				else if (String.Compare(tag, "remarks", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
                    MemberRuleArgs arg = CurrentArgs as MemberRuleArgs;
                    if (arg != null)
                    {
                        return arg.InheritedRemarksTagText;
                    }
				}
				else
				{
                    // Tag names other than summary, typeparam, param, value, returns and remarks
                    // go to the arguments' GetInheritedTagText; a listed tag with no matching
                    // argument type returns String.Empty.
                    RuleArgs arg = CurrentArgs;
                    if (arg != null)
                    {
                        return arg.GetInheritedTagText(tag);
                    }
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets the non generated exception tags as a string.
		/// </summary>
		public static string GetNonGeneratedExceptionTags()
		{
            // Rebuilds the existing exception tags of the member that the generated exceptions do
            // not cover, so that text the user wrote by hand is kept. Only member arguments have
            // exception tags.
            MemberRuleArgs memArgs = CurrentArgs as MemberRuleArgs;
            if (memArgs != null)
            {
                List<String> exceptions = new List<String>();
                // A null array from the arguments simply leaves the list empty.
                String[] exs = memArgs.GetExistingExceptionTags();

                if (exs != null)
                {
                    exceptions.AddRange(exs);
                }

                if (memArgs.Exceptions != null)
                {
                    if (memArgs.Exceptions.Count > 0)
                    {
                        foreach (KeyValuePair<String, ICollection<String>> k in memArgs.Exceptions)
                        {
                            String x = k.Key;

                            // Every copy of the name is removed, because a member can have several
                            // existing tags for the same exception type.
                            while (exceptions.Contains(x))
                            {
                                exceptions.Remove(x);
                            }

                            // A name with a dot after its first character also removes the part
                            // that follows the first dot, so "System.ArgumentException" removes
                            // "ArgumentException" as well. A dot at position 0 is ignored.
                            if (x.IndexOf('.') > 0)
                            {
                                String clean = x.Substring(x.IndexOf('.') + 1);
                                if (!String.IsNullOrEmpty(clean))
                                {
                                    while (exceptions.Contains(clean))
                                    {
                                        exceptions.Remove(clean);
                                    }
                                }
                            }
                        }
                    }
                }

                StringBuilder sbExceps = new StringBuilder();
                // The text is taken from the tag's place among the existing tags of its name, which
                // is the count of the same name before it: every tag of a removed name was removed.
                for (Int32 i = 0, iSize = exceptions.Count; i < iSize; ++i)
                {
                    string exception = exceptions[i];
                    // For the remaining list A, C, A, the entries get indexes 0, 0 and 1, so the
                    // second A reads the text of the second existing A tag.
                    Int32 index = exceptions.GetRange(0, i).FindAll(e => e == exception).Count;
                    // The exception name is inserted into the cref attribute exactly as it was
                    // found, and each tag ends with a line break.
                    sbExceps.Append("<exception cref=\"" + exception + "\">" + memArgs.GetExistingExceptionTagText(exception, index) + "</exception>");
                    sbExceps.Append(Environment.NewLine);
                }
                return sbExceps.ToString();
            }
            // Non-member arguments, including a null CurrentArgs, give String.Empty.
            return String.Empty;
		}

		/// <summary>
		/// Gets the non generated tags.
		/// </summary>
		public static string GetNonGeneratedTags()
		{
			if (CurrentRule != null)
			{
				if (CurrentArgs != null)
				{
					// The rule itself decides which existing tags count as non-generated.
					return CurrentRule.GetNonGeneratedTags(CurrentArgs);
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets the words. (Use ExecMacro instead.)
		/// </summary>
		/// <param name="name">The name.</param>
		public static Words GetWords(String name)
		{
            if (name != null)
            {
                if (name.Length > 0)
                {
                    // Reads CurrentArgs.Configuration, so Initialize must have set arguments
                    // before a non-empty name is passed.
                    return new Words(CurrentArgs.Configuration, name);
                }
            }
            return null;
		}

		/// <summary>
		/// Determines whether the words of the specified name are contained for the „of the“ reordering.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns><c>true</c> if the words are contained; otherwise <c>false</c>.</returns>
		public static bool ContainsOfTheReordering(String name)
		{
			if (name != null)
			{
				if (name.Length > 0)
				{
					// When the name is the method's own element name, the method's parsed name
					// words are tested and 1 is passed as the last argument. Every other name is
					// split into new Words and tested with 0.
					if (CurrentArgs is MethodRuleArgs)
					{
						if (name.Equals(currentCodeElement.Name))
						{
							return OfTheReordering.IsPossible(CurrentArgs.Configuration, ((MethodRuleArgs)CurrentArgs).MethodName.Words, 1);
						}
					}

					// Needs CurrentArgs to be set, because its configuration is used for the
					// split.
					Words words = new Words(CurrentArgs.Configuration, name);
					return OfTheReordering.IsPossible(CurrentArgs.Configuration, words, 0);
				}
			}
			return false;
		}

		/// <summary>
		/// Gets a values of the specified property.
		/// </summary>
		/// <param name="name">The property name.</param>
		/// <param name="defaultValue">The default value that is returned if the property was not found.</param>
		/// <returns>If the default value is a <see cref="bool"/>, the solution property or else the configured setting;
		/// otherwise the UseInheritdocTag setting.</returns>
		public static object GetSettingValue(String name, Object defaultValue)
		{
            // Looks up the property service first. For a Boolean default, a general property from
            // the solution service takes precedence over the configured setting.
            IPropertyService config = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (defaultValue is Boolean)
            {
                SolutionPropertyService solPropService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
                if (solPropService != null)
                {
                    Object value = null;
                    // The solution value is parsed from its string form, so it must read "True" or
                    // "False" in any letter case, or Boolean.Parse throws.
                    if (solPropService.TryGetGeneralProperty(name, out value))
                    {
                        return Boolean.Parse(value.ToString());
                    }
                    else
                    {
                        // When the solution has no such property, the property service is asked
                        // for the name, with the caller's default.
                        return config.GetProperty(name, defaultValue);
                    }
                }
            }
            else
            {
                return config.GetProperty("UseInheritdocTag", false);
            }
            // Reached only when the default is Boolean and no SolutionPropertyService is
            // registered.
            return defaultValue;
		}

        /// <summary>
        /// Executes the macro.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="macroName">Name of the macro.</param>
        public static string ExecMacro(String name, String macroName)
        {
            return ExecMacro(name, macroName, null);
        }

        /// <summary>
        /// Execs the macro.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="macroName">Name of the macro.</param>
        /// <param name="parameter">The parameter.</param>
        public static string ExecMacro(String name, String macroName, String parameter)
        {
            // The words are built from the name before the macro is known, so CurrentArgs must be
            // set even for macros that do not use them.
            Words words = new Words(CurrentArgs.Configuration, name);
            String text = String.Empty;
            switch (macroName)
            {
                // Unlike the single-argument overload, this version ignores the name and returns
                // String.Empty instead of falling through when there is no code element.
                case ("$(CodeElementName)"):
                    {
                        if (CurrentCodeElement != null)
                        {
                            return CurrentCodeElement.Name;
                        }
                        return String.Empty;
                    }
                case ("$(TheAndAllAsSentence)"):
                    {
                        return words.TheAndAllAsSentence;
                    }
                case ("$(TheAndAll)"):
                    {
                        return words.TheAndAll;
                    }
                case ("$(All)"):
                    {
                        return words.All;
                    }
                case ("$(TypeName.FullNameAsSee)"):
                    {
                        // The name as a see tag, written for the language of the method or type
                        // arguments; with neither, for C#.
                        CodeLanguage language = CodeLanguage.CSharp;
                        if (CurrentArgs is MethodRuleArgs)
                        {
                            language = ((MethodRuleArgs)CurrentArgs).CodeLanguage;
                        }
                        else if (CurrentArgs is TypeRuleArgs)
                        {
                            language = ((TypeRuleArgs)CurrentArgs).CodeLanguage;
                        }
                        // The language is taken from method arguments first, then type arguments,
                        // with C# as the default for any other argument type.
                        return new TypeName(CurrentArgs.Configuration, name, false, language).FullNameAsSee;
                    }
                case ("$(OfTheReordering)"):
                case ("$(OfTheReorderingToLowerCase)"):
                    {
                        text = String.Empty;

                        // A non-null parameter is passed to GetSentence as its third argument;
                        // otherwise the two-argument overload is used.
                        if (parameter != null)
                        {
                            text = OfTheReordering.GetSentence(CurrentArgs.Configuration, words, parameter);
                        }
                        else
                        {
                            text = OfTheReordering.GetSentence(CurrentArgs.Configuration, words);
                        }

                        // The lower-case form is applied only to non-empty text, and both macro
                        // names share the rest of this branch.
                        if (text.Length > 0)
                        {
                            if (macroName.Equals("$(OfTheReorderingToLowerCase)"))
                            {
                                return text.ToLower(System.Globalization.CultureInfo.CurrentCulture);
                            }
                        }
                        return text;
                    }

                // Macros this overload does not know return String.Empty; they are not passed to
                // the rule as in the single-argument ExecMacro.
                default:
                    break;
            }
            return String.Empty;
        }

        /// <summary>
        /// Execs the macro.
        /// </summary>
        /// <param name="macroName">Name of the macro.</param>
		public static string ExecMacro(String macroName)
		{
			// With no arguments, only $(newLine) and $(blankLine) get through. They match no case
			// below and so go to Rule.GetText with a null rule and null arguments.
			if (CurrentArgs != null || macroName.Equals("$(newLine)") || macroName.Equals("$(blankLine)") )
			{
				switch (macroName)
				{
					case ("$(CodeElementName)"):
					{
						if (currentCodeElement != null)
						{
							return currentCodeElement.Name;
						}
						// The break leads to the final String.Empty, so a missing code element
						// yields empty text here too.
						break;
					}

                    case ("$(DefaultMethodName)"):
                    {
                        MethodRuleArgs args = CurrentArgs as MethodRuleArgs;
                        if (args != null)
                        {
                            // Builds the first word, then " the" unless the second word is in
                            // NoTheWords, then the words from index 1, then a period. A one-word
                            // name such as Initialize gives "Initialize.".
                            if (args.MethodName.Words.Count > 0)
                            {
                                String defaultName = args.MethodName.Words.First;
                                if (args.MethodName.Words.Count > 1)
                                {
                                    if (!args.Configuration.NoTheWords.Contains(args.MethodName.Words[1]))
                                    {
                                        defaultName = String.Concat(defaultName, " the");
                                    }
                                    defaultName = String.Concat(defaultName, " ", args.MethodName.Words.From(1));
                                }
                                defaultName = String.Concat(defaultName, ".");
                                return defaultName;
                            }
                        }
                        break;
                    }

					case ("$(OfTheReordering)"):
					case ("$(OfTheReorderingToLowerCase)"):
					{
						String text = string.Empty;
						// Uses the code element's name, which Initialize always leaves non-null.
						// Because the words are built before the branches, this runs even when the
						// method branch discards them.
						Words words = new Words(CurrentArgs.Configuration, currentCodeElement.Name);

						// Property arguments pass their access text as the third argument; method
						// arguments use their parsed method name words; any other arguments use
						// the element's name words.
						PropertyRuleArgs pargs = CurrentArgs as PropertyRuleArgs;
						if (pargs != null)
						{
							text = OfTheReordering.GetSentence(CurrentArgs.Configuration, words, pargs.PropertyAccessText);
						}
						else
						{
							MethodRuleArgs margs = CurrentArgs as MethodRuleArgs;
							if (margs != null)
							{
								text = OfTheReordering.GetSentence(CurrentArgs.Configuration, margs.MethodName.Words);
							}
							else
							{
								text = OfTheReordering.GetSentence(CurrentArgs.Configuration, words);
							}
						}

						if (text.Length > 0)
						{
							if (macroName.Equals("$(OfTheReorderingToLowerCase)"))
							{
								return text.ToLower(System.Globalization.CultureInfo.CurrentCulture);
							}
						}
						return text;
					}

					default:
					{
						// Any other macro, including unknown ones, is resolved by the rule's
						// static GetText with the current rule and arguments.
						return Rule.GetText(CurrentRule, CurrentArgs, macroName);
					}
				}
			}
			return String.Empty;
		}

        /// <summary>
        /// Clears this instance.
        /// </summary>
		public static void Clear()
		{
			// Resets all shared state. The assembly and destination strings return to
			// String.Empty, not null, so their getters and File.Exists see an empty path.
			currentCodeElement = null;
			assemblyName = String.Empty;
			assemblyVersion = String.Empty;
			assemblyCopyright = String.Empty;
			assemblyCompany = String.Empty;
			destinationFile = String.Empty;
			ExceptionSummaries = null;
			CurrentExceptionDictionary = null;
			CurrentRule = null;
			CurrentArgs = null;
		}

        /// <summary>
        /// Initializes the specified context object.
        /// </summary>
        /// <param name="ctxtObj">The context object.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="codeLanguage">The code language.</param>
		public static void Initialize(Object ctxtObj, System.Collections.Hashtable parameters, CodeLanguage codeLanguage)
		{
			// The context object may be any object or null; a null or non-ProjectFileContext value
			// is passed on as null to CodeElement.
			ProjectFileContext app = ctxtObj as ProjectFileContext;
			// Clearing first stops any value from an earlier run from surviving when a parameter
			// is absent in this one.
			Clear();

			if (parameters != null)
			{
				Object ruleObj = parameters["Rule"];
				if (ruleObj != null)
				{
					CurrentRule = ruleObj as Rule;
				}

				Object argObj = parameters["Arguments"];
				if (argObj != null)
				{
					// A value that is not a RuleArgs leaves CurrentArgs null, and only
					// MemberRuleArgs fill the exception state.
					CurrentArgs = argObj as RuleArgs;
					MemberRuleArgs memargs = argObj as MemberRuleArgs;
                    if (memargs != null)
                    {
                        CurrentExceptionDictionary = memargs.Exceptions;
                        // For example, a dictionary of ArgumentNullException with summaries a and
                        // b, and IOException with none, gives ArgumentNullException mapped to a,
                        // and HasExceptions is true.
                        ExceptionSummaries = new Dictionary<string, string>();
                        if (CurrentExceptionDictionary != null)
                        {
                            foreach (KeyValuePair<String, ICollection<String>> kvp in CurrentExceptionDictionary)
                            {
                                if (kvp.Value != null)
                                {
                                    if (kvp.Value.Count > 0)
                                    {
                                        foreach (String s in kvp.Value)
                                        {
                                            // Only the first summary in the collection's
                                            // enumeration order is kept; the break ends the inner
                                            // loop after one item.
                                            ExceptionSummaries[kvp.Key] = s;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
				}

				Object codeElementObj = parameters["CodeElement"];
				if (codeElementObj != null)
				{
					// A code element is created only when the parameter is present and non-null.
					currentCodeElement = new CodeElement(app, codeElementObj, codeLanguage);
				}

                if (parameters.ContainsKey("AssemblyName"))
                {
					// A value that is not a string becomes null, and the getter below turns that
					// into String.Empty; a missing key keeps the String.Empty set by Clear.
					assemblyName = parameters["AssemblyName"] as String;

				}
				if (parameters.ContainsKey("AssemblyVersion"))
				{
					assemblyVersion = parameters["AssemblyVersion"] as String;
				}
				
				if (parameters.ContainsKey("AssemblyCopyright"))
				{
					assemblyCopyright = parameters["AssemblyCopyright"] as String;
				}
				if (parameters.ContainsKey("AssemblyCompany"))
				{
					assemblyCompany = parameters["AssemblyCompany"] as String;
				}

				if (parameters.ContainsKey("DestinationFilePath"))
				{
					destinationFile = parameters["DestinationFilePath"] as String;
				}
			}

			// The empty fallback lets the macros and ContainsOfTheReordering read
			// currentCodeElement.Name after Initialize without a null check.
			if (currentCodeElement == null)
			{
				currentCodeElement = new CodeElement();
			}
		}

		/// <summary>
		/// Gets the value of the global property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public static string GetGlobalProperty(String propertyName)
		{
            // Looks the properties up in the property service on every call; nothing is cached
            // between calls.
            GlobalProperty[] globalProperties = ((IPropertyService)ServiceManager.Services.GetService(
					typeof(IPropertyService))).GetGlobalProperties();

			if (globalProperties != null)
			{
                for (Int32 i = 0, iSize = globalProperties.Length; i < iSize; ++i)
                {
                    GlobalProperty property = globalProperties[i];
                    // Names are matched exactly and case-sensitively, and the first match wins, so
                    // a later property with the same name is never returned.
                    if (property.Name.Equals(propertyName))
                    {
                        return property.Value;
                    }
				}
			}

            return String.Empty;
		}

		#region Properties

		/// <summary>
		/// Gets the name of the assembly.
		/// </summary>
		public static string AssemblyName
		{
			get
			{
				// Each of these getters maps a null field to String.Empty, which covers a
				// non-string parameter value in Initialize.
				if (assemblyName == null)
				{
					return String.Empty;
				}
				return assemblyName;
			}
		}

		/// <summary>
		/// Gets the assembly version information.
		/// </summary>
		public static string AssemblyVersion
		{
			get
			{
				if (assemblyVersion == null)
				{
					return String.Empty;
				}
				return assemblyVersion;
			}
		}

		/// <summary>
		/// Gets the assembly copyright.
		/// </summary>
		public static string AssemblyCopyright
		{
			get
			{
				if (assemblyCopyright == null)
				{
					return String.Empty;
				}
				return assemblyCopyright;
			}
		}

		/// <summary>
		/// Gets the assembly company.
		/// </summary>
		public static string AssemblyCompany
		{
			get
			{
				if (assemblyCompany == null)
				{
					return String.Empty;
				}
				return assemblyCompany;
			}
		}

		/// <summary>
		/// Gets the destination file.
		/// </summary>
		/// <value>The destination file.</value>
		public static string DestinationFile
		{
			get
			{
				if (destinationFile == null)
				{
					return String.Empty;
				}
				return destinationFile;
			}
		}

		/// <summary>
		/// Gets the destination file creation date time.
		/// </summary>
		/// <value>The destination file creation date time.</value>
		public static DateTime DestinationFileCreationDateTime
		{
			get
			{
                // Reads the raw field. File.Exists is false for a null or empty path, so with no
                // destination the result is DateTime.MinValue, as it is for a file that does not
                // exist.
                if (File.Exists(destinationFile))
                {
                    return File.GetCreationTime(destinationFile);
                }
                return DateTime.MinValue; 
			}
		}

		/// <summary>
		/// Gets the destination file modification date time.
		/// </summary>
		/// <value>The destination file modification date time.</value>
		public static DateTime DestinationFileModificationDateTime
		{
			get
			{
                if (File.Exists(destinationFile))
                {
                    return File.GetLastWriteTime(destinationFile);
                }
                return DateTime.MinValue; 
			}
		} 

		#endregion

		/// <summary>
		/// Backing fields for the properties above. Clear resets them and Initialize overwrites
		/// them; the code element is the one field that can be null after Initialize only if
		/// Initialize never ran.
		/// </summary>
		private static CodeElement currentCodeElement = null;
		private static String assemblyName = String.Empty;
		private static String assemblyVersion = String.Empty;
		private static String assemblyCopyright = String.Empty;
		private static String assemblyCompany = String.Empty;
		private static String destinationFile = String.Empty;
	}
}
