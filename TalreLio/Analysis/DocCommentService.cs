/*
 * Builds documentation rule arguments from code-model objects, finds the matching rule in a
 * configuration file kept under the application directory, and returns tag and macro texts for XML
 * doc comments. Most tag getters load the configuration into the ruleConfiguration field when it
 * is null. They then try the untyped args object against each concrete args type in a fixed order,
 * ask that type's rule collection for a matching rule, and pass the rule's text through
 * MacroNameCaseInsensitive. GetExistingXml reads the comment already written above a code object
 * and reshapes it into a single XML fragment. UnloadService clears the field so the next loading
 * call reads the file again. GetRuleConfiguration and GetRule read the field without loading, so a
 * loading call has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
	/*********************************************************************************************/
	/*                                                                                           */
	/*                                SERVICES                                                   */
	/*                                                                                           */
	/*********************************************************************************************/

	#region class DocCommentService

	internal sealed class DocCommentService : AbstractService, IGhostDocService
	{
		/// <summary>
		/// File name joined to the configuration folder path in LoadConfigurationFile to give the
		/// full path of the rule configuration.
		/// </summary>
		private const string ConfigurationFileName = "Configuration.gdc";
		/// <summary>
		/// Folder name combined with Constants.ApplicationDirectory; LoadConfigurationFile creates
		/// the folder when it does not exist yet.
		/// </summary>
		private const string ConfigurationFolderName = "GhostDoc";

		/// <summary>
		/// Loaded rule configuration shared by every rule lookup. It is null until the first
		/// loading call and again after UnloadService. GetParameters also reads it, so anything
		/// that builds parameter args needs a load to have run first.
		/// </summary>
		private RuleConfigurationFile ruleConfiguration;

		public DocCommentService()
		{
		}

		#region AbstractService overrides

		/// <summary>
		/// Nothing is prepared here; the configuration is loaded on demand by the first tag getter
		/// or by GetRuleArgs.
		/// </summary>
		public override void InitializeService()
		{
		}

		public override void UnloadService()
		{
			// Clearing the field makes the next loading call read the file from disk again, so
			// configuration edits made in between take effect.
			ruleConfiguration = null;
		}

		#endregion

		#region IGhostDocService interface implementation

        /// <summary>
        /// Expands one macro for a rule and its args and returns the text, or an empty string when
        /// ruleArgsObject is not a RuleArgs. The three untyped objects are converted with as-casts,
        /// so wrong types become null: rc and r are passed on without a check, while ruleArgs gates
        /// the whole switch.
        /// </summary>
        public string ExecMacro(string macroName, object ruleConfigurationObject, object ruleObject, object ruleArgsObject, string codeElementName)
        {
            RuleConfiguration rc = ruleConfigurationObject as RuleConfiguration;
            Rule r = ruleObject as Rule;

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (ruleArgs != null)
            {
                switch (macroName)
                {
                    // Builds a sentence from the method name's words. For words Get and Value,
                    // where Value is not in NoTheWords and From(1) yields "Value", the result is
                    // "Get the Value.". With Value in NoTheWords it is "Get Value.".
                    case "$(DefaultMethodName)":
                        MethodRuleArgs mra = ruleArgs as MethodRuleArgs;
                        // Args that are not method args leave the switch here and fall through to
                        // the empty result at the end of the method.
                        if (mra == null)
                            break;
                        Words methodWords = mra.MethodName.Words;
                        string propString = methodWords.First;
                        // A single-word name skips this block and gets only the word and a period,
                        // for example "Run.".
                        if (methodWords.Count > 1)
                        {
                            // NoTheWords lists the second words in front of which "the" is left
                            // out.
                            if (!mra.Configuration.NoTheWords.Contains(methodWords[1]))
                            {
                                propString = propString + " the";
                            }
                            propString = propString + " " + methodWords.From(1);
                        }
                        propString = propString + ".";
                        return propString;

                    // Both macro names share this body; the lower-case variant differs only in the
                    // last step.
                    case "$(OfTheReorderingToLowerCase)":
                    case "$(OfTheReordering)":
                        string validValue = string.Empty;
                        // These words come from codeElementName and are used in the property and
                        // fallback branches; the method branch takes its words from the method
                        // name instead.
                        Words words = new Words(rc, codeElementName);

                        // Property args are reordered with the property's access text opening the sentence.
                        // Method args use the method name's words rather than codeElementName. All
                        // other args use the words of codeElementName.
                        PropertyRuleArgs pra = ruleArgs as PropertyRuleArgs;
                        if (pra != null)
                        {
                            validValue = OfTheReordering.GetSentence(rc, words, pra.PropertyAccessText);
                        }
                        else
                        {
                            MethodRuleArgs mtra = ruleArgs as MethodRuleArgs;
                            if (mtra != null)
                            {
                                validValue = OfTheReordering.GetSentence(rc, mtra.MethodName.Words);
                            }
                            else
                            {
                                validValue = OfTheReordering.GetSentence(rc, words);
                            }
                        }

                        // Lowering runs only on a non-empty sentence; an empty result is returned
                        // as it is for both macro names.
                        if (validValue.Length > 0)
                        {
                            if (macroName == "$(OfTheReorderingToLowerCase)")
                            {
                                // Lowering uses the current culture, so the same sentence can
                                // lower differently depending on the user's culture settings.
                                return validValue.ToLower(CultureInfo.CurrentCulture);
                            }
                        }

                        return validValue;

                    default:
                        // Any other macro name goes to Rule.GetText together with the rule, which
                        // may be null if ruleObject was not a Rule.
                        return Rule.GetText(r, ruleArgs, macroName);
                }
            }

            // Reached when ruleArgsObject is null or not a RuleArgs, or when a
            // $(DefaultMethodName) request did not come with method args.
            return string.Empty;
        }

        /// <summary>
        /// Expands a macro from a plain name string rather than from a rule. The words of name
        /// drive most macros; ruleArgsObject matters only for $(TypeName.FullNameAsSee), and
        /// parameter only for the reordering macros. Unknown macro names give an empty string.
        /// </summary>
        public string ExecMacro(string name, string macroName, string parameter, object ruleConfigurationObject, object ruleObject, object ruleArgsObject, string codeElementName)
        {
            RuleConfiguration rc = ruleConfigurationObject as RuleConfiguration;

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;

            // Words are built from name before the switch, so every macro case, including ones
            // that do not use them, pays for the split.
            Words words = new Words(rc, name);
            switch (macroName)
            {
                case "$(TheAndAllAsSentence)":
                    // The three word macros return a property of the Words object directly, with
                    // no further formatting.
                    return words.TheAndAllAsSentence;

                case "$(TheAndAll)":
                    return words.TheAndAll;

                case "$(All)":
                    return words.All;

                // Method args pass on whether their return type is nullable. When there is no
                // return type, false is used. Method and type args supply their own
                // type parameters and language. Any other case, including null args, is formatted
                // as C# with no type parameters.
                case "$(TypeName.FullNameAsSee)":
                    if (ruleArgs != null)
                    {
                        MethodRuleArgs mra = ruleArgs as MethodRuleArgs;
                        if (mra != null)
                        {
                            // Despite its name, this flag holds the nullability of the method's
                            // return type, and stays false when there is no return type name.
                            bool methodIsNameOfMethod = false;
                            if (mra.ReturnTypeName != null)
                            {
                                methodIsNameOfMethod = mra.ReturnTypeName.IsNullable;
                            }

                            // The method's own type parameters and language give the full name;
                            // the result is the TypeName's string form.
                            TypeName result = new TypeName(rc, name, methodIsNameOfMethod, mra.TypeParameters, mra.CodeLanguage);

                            return result.ToString();
                        }

                        TypeRuleArgs ta = ruleArgs as TypeRuleArgs;
                        if (ta != null)
                        {
                            TypeName result = new TypeName(rc, name, false, ta.TypeParameters, ta.CodeLanguage);

                            return result.ToString();
                        }
                    }

                    // Fallback for null args and for args that are neither method nor type args:
                    // no nullability, no type parameters, and C# formatting.
                    TypeName bresult = new TypeName(rc, name, false, CodeLanguage.CSharp);

                    return bresult.ToString();

                case "$(OfTheReordering)":
                case "$(OfTheReorderingToLowerCase)":

                    string validValue = string.Empty;

                    // A given parameter is passed to GetSentence as its third argument, which is
                    // the same slot the first overload fills with a property's access text;
                    // without it the two-argument form is used.
                    if (parameter != null)
                    {
                        validValue = OfTheReordering.GetSentence(rc, words, parameter);
                    }
                    else
                    {
                        validValue = OfTheReordering.GetSentence(rc, words);
                    }

                    // As in the first overload, only a non-empty sentence is lowered, using the
                    // current culture.
                    if (validValue.Length > 0)
                    {
                        if (macroName == "$(OfTheReorderingToLowerCase)")
                        {
                            return validValue.ToLower(CultureInfo.CurrentCulture);
                        }
                    }

                    return validValue;

                default:
                    break;
            }
            // Unknown macro names give an empty string here, while the first overload hands them
            // to Rule.GetText.
            return string.Empty;
        }

        /// <summary>
        /// Gets the non generated tags.
        /// </summary>
        /// <param name="ruleObject">The rule object.</param>
        /// <param name="ruleArgsObject">The rule args object.</param>
        public string GetNonGeneratedTags(object ruleObject, object ruleArgsObject)
        {
            // Both the rule and its args must convert; if either is null or of the wrong type the
            // result is an empty string.
            Rule rule = ruleObject as Rule;
            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (rule != null)
            {
                if (ruleArgs != null)
                {
                    // The rule's non-generated tags are returned after the fixed marker strings
                    // are stripped.
                    return MacroNameCaseInsensitive(rule.GetNonGeneratedTags(ruleArgs));
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the &lt;typeparam/&gt; tag at the given index.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object.</param>
        /// <param name="index">The index.</param>
        public string GetTypeParamTagText(object ruleArgsObject, object codeObject, int index)
        {
            // Loads the configuration on first use, since the rule lookups below read
            // ruleConfiguration.Configuration.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            // A null code object or a negative index gives an empty string; the code object is
            // only checked here and is not used to build the text.
            if ((ruleArgs != null) && (codeObject != null) && (index >= 0))
            {
                #region class rule
                ClassRuleArgs classRuleArgs = ruleArgs as ClassRuleArgs;
                if (classRuleArgs != null)
                {
                    // Class args are tried first. If no class rule matches, control falls through
                    // to the method check and then to the empty result.
                    ClassRule classRule = ruleConfiguration.Configuration.ClassRules.FindMatchingRule(classRuleArgs);
                    if (classRule != null)
                    {
                        return MacroNameCaseInsensitive(classRule.GetTypeParamTagText(classRuleArgs, index));
                    }
                }
                #endregion

                #region method rule
                MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                if (methodRuleArgs != null)
                {
                    // Method rules supply type parameter text for generic methods, with the same
                    // index passed through unchanged.
                    MethodRule methodRule = ruleConfiguration.Configuration.MethodRules.FindMatchingRule(methodRuleArgs);
                    if (methodRule != null)
                    {
                        return MacroNameCaseInsensitive(methodRule.GetTypeParamTagText(methodRuleArgs, index));
                    }
                }
                #endregion
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the &lt;value/&gt; tag.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object for which the tag value should be generated.</param>
        public string GetValueTagText(object ruleArgsObject, object codeObject)
        {
            // Lazy load, as in the other tag getters, before any rule collection is read.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            // Both the args and the code object are required; without either the value text is
            // empty.
            if ((ruleArgs != null) && (codeObject != null))
            {
                #region indexer rule
                IndexerRuleArgs indexerRuleArgs = ruleArgs as IndexerRuleArgs;
                if (indexerRuleArgs != null)
                {
                    // Indexers are checked before properties. If the args type for one derives
                    // from the other, the earlier check takes it, because each block returns as
                    // soon as a rule matches.
                    IndexerRule indexerRule = ruleConfiguration.Configuration.IndexerRules.FindMatchingRule(indexerRuleArgs);
                    if (indexerRule != null)
                    {
                        string xml = indexerRule.GetValueTagText(indexerRuleArgs);
                        return MacroNameCaseInsensitive(xml);
                    }
                }
                #endregion

                #region property rule
                PropertyRuleArgs propertyRuleArgs = ruleArgs as PropertyRuleArgs;
                if (propertyRuleArgs != null)
                {
                    // Property rules give the value text when no indexer rule has already returned
                    // one.
                    PropertyRule propertyRule = ruleConfiguration.Configuration.PropertyRules.FindMatchingRule(propertyRuleArgs);
                    if (propertyRule != null)
                    {
                        string text = propertyRule.GetValueTagText(propertyRuleArgs);
                        return MacroNameCaseInsensitive(text);
                    }
                }
                #endregion
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the &lt;returns/&gt; tag.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object for which the tag value should be generated.</param>
        public string GetReturnsTagText(object ruleArgsObject, object codeObject)
        {
            // Lazy load before the method rule collection is read.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            // Only method args get generated returns text here; every other args type, a null code
            // object, or no matching rule yields an empty string.
            if ((ruleArgs != null) && (codeObject != null))
            {
                #region method rule
                MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                if (methodRuleArgs != null)
                {
                    MethodRule methodRule = ruleConfiguration.Configuration.MethodRules.FindMatchingRule(methodRuleArgs);
                    if (methodRule != null)
                    {
                        return MacroNameCaseInsensitive(methodRule.GetReturnsTagText(methodRuleArgs));
                    }
                }
                #endregion
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the &lt;param/&gt; tag at the given index.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object for which the tag value should be generated.</param>
        /// <param name="index">The index.</param>
        public string GetParameterTagText(object ruleArgsObject, object codeObject, int index)
        {
            // Lazy load before the constructor and method rule collections are read.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            // Same guard as the type parameter getter: null args, a null code object, or a
            // negative index gives an empty string.
            if ((ruleArgs != null) && (codeObject != null) && (index >= 0))
            {
                #region constructor rule
                ConstructorRuleArgs constructorRuleArgs = ruleArgs as ConstructorRuleArgs;
                if (constructorRuleArgs != null)
                {
                    // Constructor args are tried before method args, so a constructor that has a
                    // matching constructor rule never reaches the method rules.
                    ConstructorRule constructorRule = ruleConfiguration.Configuration.ConstructorRules.FindMatchingRule(constructorRuleArgs);
                    if (constructorRule != null)
                    {
                        return MacroNameCaseInsensitive(constructorRule.GetParamTagText(constructorRuleArgs, index));
                    }
                }
                #endregion

                #region method rule
                MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                if (methodRuleArgs != null)
                {
                    MethodRule methodRule = ruleConfiguration.Configuration.MethodRules.FindMatchingRule(methodRuleArgs);
                    if (methodRule != null)
                    {
                        return MacroNameCaseInsensitive(methodRule.GetParamTagText(methodRuleArgs, index));
                    }
                }
                #endregion
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the value of the &lt;summary/&gt; tag.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object for which the tag value should be generated.</param>
        public string GetSummaryTagText(object ruleArgsObject, object codeObject)
        {
            // Lazy load; the summary getter has no code object check, so it produces text from the
            // args alone.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (ruleArgs != null)
            {
                // The configuration is read once here and reused for every rule collection below.
                RuleConfiguration c = ruleConfiguration.Configuration;

                #region class rule
                // Args types are tried in this order: class, interface, struct, event,
                // constructor, method, indexer, property, field. The first type whose cast
                // succeeds and whose collection finds a rule decides the summary.
                ClassRuleArgs classRuleArgs = ruleArgs as ClassRuleArgs;
                if (classRuleArgs != null)
                {
                    ClassRule classRule = c.ClassRules.FindMatchingRule(classRuleArgs);
                    if (classRule != null)
                    {
                        return MacroNameCaseInsensitive(classRule.GetSummaryTagText(classRuleArgs));
                    }
                }
                #endregion

                #region interface rule
                InterfaceRuleArgs interfaceRuleArgs = ruleArgs as InterfaceRuleArgs;
                if (interfaceRuleArgs != null)
                {
                    InterfaceRule interfaceRule = c.InterfaceRules.FindMatchingRule(interfaceRuleArgs);
                    if (interfaceRule != null)
                    {
                        return MacroNameCaseInsensitive(interfaceRule.GetSummaryTagText(interfaceRuleArgs));
                    }
                }
                #endregion

                #region struct rule
                StructRuleArgs structRuleArgs = ruleArgs as StructRuleArgs;
                if (structRuleArgs != null)
                {
                    StructRule structRule = c.StructRules.FindMatchingRule(structRuleArgs);
                    if (structRule != null)
                    {
                        return MacroNameCaseInsensitive(structRule.GetSummaryTagText(structRuleArgs));
                    }
                }
                #endregion

                #region event rule
                EventRuleArgs eventRuleArgs = ruleArgs as EventRuleArgs;
                if (eventRuleArgs != null)
                {
                    EventRule eventRule = c.EventRules.FindMatchingRule(eventRuleArgs);
                    if (eventRule != null)
                    {
                        return MacroNameCaseInsensitive(eventRule.GetSummaryTagText(eventRuleArgs));
                    }
                }
                #endregion

                #region constructor rule
                // Constructors are checked before methods, as in the parameter getter.
                ConstructorRuleArgs constructorRuleArgs = ruleArgs as ConstructorRuleArgs;
                if (constructorRuleArgs != null)
                {
                    ConstructorRule constructorRule = c.ConstructorRules.FindMatchingRule(constructorRuleArgs);
                    if (constructorRule != null)
                    {
                        return MacroNameCaseInsensitive(constructorRule.GetSummaryTagText(constructorRuleArgs));
                    }
                }
                #endregion

                #region method rule
                MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                if (methodRuleArgs != null)
                {
                    MethodRule methodRule = c.MethodRules.FindMatchingRule(methodRuleArgs);
                    if (methodRule != null)
                    {
                        return MacroNameCaseInsensitive(methodRule.GetSummaryTagText(methodRuleArgs));
                    }
                }
                #endregion

                #region indexer rule
                IndexerRuleArgs indexerRuleArgs = ruleArgs as IndexerRuleArgs;
                if (indexerRuleArgs != null)
                {
                    IndexerRule indexerRule = c.IndexerRules.FindMatchingRule(indexerRuleArgs);
                    if (indexerRule != null)
                    {
                        return MacroNameCaseInsensitive(indexerRule.GetSummaryTagText(indexerRuleArgs));
                    }
                }
                #endregion

                #region property rule
                PropertyRuleArgs propertyRuleArgs = ruleArgs as PropertyRuleArgs;
                if (propertyRuleArgs != null)
                {
                    PropertyRule propertyRule = c.PropertyRules.FindMatchingRule(propertyRuleArgs);
                    if (propertyRule != null)
                    {
                        return MacroNameCaseInsensitive(propertyRule.GetSummaryTagText(propertyRuleArgs));
                    }
                }
                #endregion

                #region field rule
                // Field args come last; args of any type not listed here, or with no matching
                // rule, end in the empty result.
                FieldRuleArgs fieldRuleArgs = ruleArgs as FieldRuleArgs;
                if (fieldRuleArgs != null)
                {
                    FieldRule fieldRule = c.FieldRules.FindMatchingRule(fieldRuleArgs);
                    if (fieldRule != null)
                    {
                        return MacroNameCaseInsensitive(fieldRule.GetSummaryTagText(fieldRuleArgs));
                    }
                }
                #endregion
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the text of an exception tag already written on a member, for the given
        /// exception type name. A null or empty type name, args that are not member args, or no
        /// existing text all give an empty string.
        /// </summary>
        public string GetExistingExceptionTagText(object ruleArgsObject, string exceptionType)
        {
            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (ruleArgs != null)
            {
                if (exceptionType != null)
                {
                    if (exceptionType.Length > 0)
                    {
                        MemberRuleArgs memberArgs = ruleArgs as MemberRuleArgs;
                        if (memberArgs != null)
                        {
                            // MacroNameCaseInsensitive returns null only when the args return
                            // null, so the null check below turns a missing tag into an empty
                            // string.
                            string sugg = MacroNameCaseInsensitive(memberArgs.GetExistingExceptionTagText(exceptionType));
                            if (sugg != null)
                            {
                                return sugg;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a map from each exception key to the first entry of its collection and hands
        /// back the member's whole Exceptions dictionary through the out parameter. For
        /// {"IOException": ["a", "b"]} the result is {"IOException": "a"}. Keys with null or empty
        /// collections are left out of the result but stay in the out dictionary.
        /// </summary>
        public Dictionary<string, string> GetRuleArgsExceptions(object ruleArgsObject, out Dictionary<string, ICollection<string>> exceptionsDictionary)
        {
            Dictionary<string, string> es = new Dictionary<string, string>();

            // The out parameter stays null when the args are not member args or have no Exceptions
            // dictionary, while the returned map is then empty rather than null.
            exceptionsDictionary = null;

            MemberRuleArgs memberRuleArgs = ruleArgsObject as MemberRuleArgs;
            if (memberRuleArgs != null)
            {
                exceptionsDictionary = memberRuleArgs.Exceptions;
                if (exceptionsDictionary != null)
                {
                    foreach (KeyValuePair<string, ICollection<string>> kvp in exceptionsDictionary)
                    {
                        if (kvp.Value != null)
                        {
                            if (kvp.Value.Count > 0)
                            {
                                // An ICollection has no indexer, so the loop takes its first
                                // element and stops at once.
                                foreach (string s in kvp.Value)
                                {
                                    es[kvp.Key] = s;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return es;
        }

        /// <summary>
        /// Rebuilds the exception tags already written on a member for types that are not keys of
        /// the member's Exceptions dictionary, keeping their existing texts. Each key removes one
        /// existing tag of that name. Args that are not member args give an empty string.
        /// </summary>
        public string GetNonGeneratedExceptionTags(object ruleArgsObject)
        {
            MemberRuleArgs memberRuleArgs = ruleArgsObject as MemberRuleArgs;
            if (memberRuleArgs != null)
            {
                List<string> existingNames = new List<string>();

                // Names of the exception tags already present, in order and with duplicates. This
                // may be null, and then the list stays empty.
                string[] exceptionNames = memberRuleArgs.GetExistingExceptionTags();

                if (exceptionNames != null)
                {
                    // A mutable copy, so names can be removed while exceptionNames keeps the
                    // original order and counts for the index calculation below.
                    existingNames.AddRange(exceptionNames);
                }

                if (memberRuleArgs.Exceptions != null)
                {
                    if (memberRuleArgs.Exceptions.Count > 0)
                    {
                        foreach (KeyValuePair<string, ICollection<string>> kvp in memberRuleArgs.Exceptions)
                        {
                            string s = kvp.Key;

                            if (existingNames.Contains(s))
                            {
                                // List.Remove drops only the first occurrence, so a type written
                                // twice but found in the dictionary keeps one tag in the output.
                                existingNames.Remove(s);
                            }
                        }
                    }
                }

                StringBuilder sb = new StringBuilder();

                // The loop runs only when existingNames is non-empty, which needs exceptionNames
                // to be non-null, so the Array.FindAll call below always has an array.
                int count = existingNames.Count;
                for (int i = 0; i < count; i++)
                {
                    string name = existingNames[i];

                    // The text is taken from the tag's place among the existing tags of its name.
                    // The names removed above were the first of their name, so the names left are
                    // the last ones: names A, A where A is in the dictionary give the second A.
                    int index = Array.FindAll(exceptionNames, n => n == name).Length - existingNames.GetRange(i, count - i).FindAll(n => n == name).Count;
                    // The tags are concatenated with no separator between them, each holding the
                    // existing text found for that name and position.
                    sb.Append("<exception cref=\"" + name + "\">" + MacroNameCaseInsensitive(memberRuleArgs.GetExistingExceptionTagText(name, index)) + "</exception>");
                }

                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the existing value of the &lt;summary&gt; tag.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object.</param>
        public string GetExistingSummaryTagText(object ruleArgsObject, object codeObject)
        {
            // Lazy load before returning the summary text already stored in the args.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (ruleArgs != null)
            {
                RuleConfiguration c = ruleConfiguration.Configuration;

                #region type rule
                // Type args are tried before member args; the returned text is the summary already
                // written on the code element, not generated text.
                TypeRuleArgs classRuleArgs = ruleArgs as TypeRuleArgs;
                if (classRuleArgs != null)
                {
                    return MacroNameCaseInsensitive(classRuleArgs.ExistingSummaryTagText);
                }
                #endregion Rule

                #region member rule
                MemberRuleArgs memberRuleArgs = ruleArgs as MemberRuleArgs;
                if (memberRuleArgs != null)
                {
                    return MacroNameCaseInsensitive(memberRuleArgs.ExistingSummaryTagText);
                }
                #endregion Rule
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the existing tag text for the code object.
        /// </summary>
        /// <param name="codeObject">The code object.</param>
        /// <param name="tag">The tag name.</param>
        /// <param name="index">The index.</param>
        /// <param name="ruleArgsObject">The rule args object.</param>
        public string GetExistingTagText(object codeObject, string tag, int index, object ruleArgsObject)
        {
            // Lazy load before the existing tag texts are read from the args.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            RuleArgs ruleArgs = ruleArgsObject as RuleArgs;
            if (ruleArgs != null)
            {
                // Tag names are compared ignoring case under the current culture, so "Summary" and
                // "summary" both match. A tag name outside the listed set, or args of a type not
                // checked in that branch, gives an empty string.
                if (string.Compare(tag, "summary", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region type rule
                    TypeRuleArgs typeRuleArgs = ruleArgs as TypeRuleArgs;
                    if (typeRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(typeRuleArgs.ExistingSummaryTagText);
                    }
                    #endregion

                    #region member rule
                    MemberRuleArgs memberRuleArgs = ruleArgs as MemberRuleArgs;
                    if (memberRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(memberRuleArgs.ExistingSummaryTagText);
                    }
                    #endregion
                }
                else if (string.Compare(tag, "typeparam", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region type rule
                    // Type parameters come from type args or method args; the index is passed on
                    // without a range check here.
                    TypeRuleArgs typeRuleArgs = ruleArgs as TypeRuleArgs;
                    if (typeRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(typeRuleArgs.GetExistingTypeParamTagText(index));
                    }
                    #endregion

                    #region method rule
                    MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                    if (methodRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(methodRuleArgs.GetExistingTypeParamTagText(index));
                    }
                    #endregion
                }
                else if (string.Compare(tag, "param", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region delegate rule
                    // Existing param texts are looked up on delegate args first, then method args,
                    // then constructor args.
                    DelegateRuleArgs delegateRuleArgs = ruleArgs as DelegateRuleArgs;
                    if (delegateRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(delegateRuleArgs.GetExistingParamTagText(index));
                    }
                    #endregion

                    #region method rule
                    MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                    if (methodRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(methodRuleArgs.GetExistingParamTagText(index));
                    }
                    #endregion

                    #region constructor rule
                    ConstructorRuleArgs constructorRuleArgs = ruleArgs as ConstructorRuleArgs;
                    if (constructorRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(constructorRuleArgs.GetExistingParamTagText(index));
                    }
                    #endregion
                }
                else if (string.Compare(tag, "value", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region indexer rule
                    // Value tags exist only for indexers and properties.
                    IndexerRuleArgs indexerRuleArgs = ruleArgs as IndexerRuleArgs;
                    if (indexerRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(indexerRuleArgs.ExistingValueTagText);
                    }
                    #endregion

                    #region property rule
                    PropertyRuleArgs propertyRuleArgs = ruleArgs as PropertyRuleArgs;
                    if (propertyRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(propertyRuleArgs.ExistingValueTagText);
                    }
                    #endregion
                }
                else if (string.Compare(tag, "returns", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region delegate rule
                    // Existing returns text is read from delegate, method or indexer args, in that
                    // order.
                    DelegateRuleArgs delegateRuleArgs = ruleArgs as DelegateRuleArgs;
                    if (delegateRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(delegateRuleArgs.ExistingReturnsTagText);
                    }
                    #endregion

                    #region method rule
                    MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
                    if (methodRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(methodRuleArgs.ExistingReturnsTagText);
                    }
                    #endregion

                    #region indexer rule
                    IndexerRuleArgs indexerRuleArgs = ruleArgs as IndexerRuleArgs;
                    if (indexerRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(indexerRuleArgs.ExistingReturnsTagText);
                    }
                    #endregion
                }
                else if (string.Compare(tag, "author", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region type rule
                    // Author text comes from type args or member args.
                    TypeRuleArgs typeRuleArgs = ruleArgs as TypeRuleArgs;
                    if (typeRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(typeRuleArgs.ExistingAuthorTagText);
                    }
                    #endregion

                    #region member rule
                    MemberRuleArgs memberRuleArgs = ruleArgs as MemberRuleArgs;
                    if (memberRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(memberRuleArgs.ExistingAuthorTagText);
                    }
                    #endregion
                }
                else if (string.Compare(tag, "remarks", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    #region type rule
                    // Remarks text comes from type args or member args, like author text.
                    TypeRuleArgs typeRuleArgs = ruleArgs as TypeRuleArgs;
                    if (typeRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(typeRuleArgs.ExistingRemarksTagText);
                    }
                    #endregion

                    #region member rule
                    MemberRuleArgs memberRuleArgs = ruleArgs as MemberRuleArgs;
                    if (memberRuleArgs != null)
                    {
                        return MacroNameCaseInsensitive(memberRuleArgs.ExistingRemarksTagText);
                    }
                    #endregion
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the rule configuration.
        /// </summary>
        public object GetRuleConfiguration()
        {
            // Reads the field without loading it, so one of the loading methods must have run
            // first.
            return ruleConfiguration.Configuration;
        }

        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <param name="ruleArgs">The rule args.</param>
        public object GetRule(object ruleArgs)
        {
            // Returns the rule matching the args, or null when no collection matches. It also
            // reads the field directly, so a loading call must come first.
            RuleConfiguration rc = ruleConfiguration.Configuration;

            #region class rule
            // Args types are tried in this order: class, interface, struct, delegate, enum, event,
            // constructor, method, indexer, property, field. The first successful cast decides
            // which collection is searched, even if that collection finds no rule.
            ClassRuleArgs classRuleArgs = ruleArgs as ClassRuleArgs;
            if (classRuleArgs != null)
            {
                return rc.ClassRules.FindMatchingRule(classRuleArgs);
            }
            #endregion

            #region interface rule
            InterfaceRuleArgs interfaceRuleArgs = ruleArgs as InterfaceRuleArgs;
            if (interfaceRuleArgs != null)
            {
                return rc.InterfaceRules.FindMatchingRule(interfaceRuleArgs);
            }
            #endregion

            #region struct rule
            StructRuleArgs structRuleArgs = ruleArgs as StructRuleArgs;
            if (structRuleArgs != null)
            {
                return rc.StructRules.FindMatchingRule(structRuleArgs);
            }
            #endregion

            #region delegate rule
            DelegateRuleArgs delegateRuleArgs = ruleArgs as DelegateRuleArgs;
            if (delegateRuleArgs != null)
            {
                return rc.DelegateRules.FindMatchingRule(delegateRuleArgs);
            }
            #endregion

            #region enum rule
            EnumRuleArgs enumRuleArgs = ruleArgs as EnumRuleArgs;
            if (enumRuleArgs != null)
            {
                return rc.EnumRules.FindMatchingRule(enumRuleArgs);
            }
            #endregion

            #region event rule
            EventRuleArgs eventRuleArgs = ruleArgs as EventRuleArgs;
            if (eventRuleArgs != null)
            {
                return rc.EventRules.FindMatchingRule(eventRuleArgs);
            }
            #endregion

            #region constructor rule
            ConstructorRuleArgs constructorRuleArgs = ruleArgs as ConstructorRuleArgs;
            if (constructorRuleArgs != null)
            {
                return rc.ConstructorRules.FindMatchingRule(constructorRuleArgs);
            }
            #endregion

            #region method rule
            MethodRuleArgs methodRuleArgs = ruleArgs as MethodRuleArgs;
            if (methodRuleArgs != null)
            {
                return rc.MethodRules.FindMatchingRule(methodRuleArgs);
            }
            #endregion

            #region indexer rule
            IndexerRuleArgs indexerRuleArgs = ruleArgs as IndexerRuleArgs;
            if (indexerRuleArgs != null)
            {
                return rc.IndexerRules.FindMatchingRule(indexerRuleArgs);
            }
            #endregion

            #region property rule
            PropertyRuleArgs propertyRuleArgs = ruleArgs as PropertyRuleArgs;
            if (propertyRuleArgs != null)
            {
                return rc.PropertyRules.FindMatchingRule(propertyRuleArgs);
            }
            #endregion

            #region field rule
            FieldRuleArgs fieldRuleArgs = ruleArgs as FieldRuleArgs;
            if (fieldRuleArgs != null)
            {
                return rc.FieldRules.FindMatchingRule(fieldRuleArgs);
            }
            #endregion

            // Reached when ruleArgs is null or is none of the listed args types.
            return null;
        }

        /// <summary>
        /// Gets the existing xml.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="codeObject">The code object.</param>
        public string GetExistingXml(string fileName, object codeObject)
        {
            // Reads the comment written above the code object and turns it into a single XML
            // fragment. Any exception is logged and an empty string returned. When there is no
            // comment, CleanUp receives an empty string and returns null, so the caller gets null
            // rather than empty.
            try
            {
                IRegion r;
                // The comment's region is produced by the call but not used here.
                return CleanUp(GetExistingInitialComment(fileName, codeObject, out r));
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetExistingXml: ", e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the rule args.
        /// </summary>
        /// <param name="codeObject">The code object.</param>
        /// <param name="existingDocComment">The existing document comment.</param>
        public object GetRuleArgs(object codeObject, string existingDocComment)
        {
            // Lazy load: rc below and GetParameters both read ruleConfiguration.Configuration.
            if (ruleConfiguration == null)
            {
                LoadConfigurationFile();
            }

            // A null code object gives null args.
            if (codeObject != null)
            {
                RuleConfiguration rc = ruleConfiguration.Configuration;

                // Modifiers, language, type parameter names and the display name are computed once
                // for all branches; only the member modifier value, cast to int, is passed to the
                // constructors below.
                TypeModifiers typeModifier = GetTypeModifiers(codeObject);
                MemberModifiers memberModifier = GetMemberModifers(codeObject);
                CodeLanguage codeLanguage = GetCodeLanguage(codeObject);
                string[] typeParameters = GetTypeParameterNames(codeObject);
                string className = GetClassName(codeObject);

                // Identifier usages are collected through the code object's IMember cast and
                // passed to the member args constructors as their exceptions dictionary.
                Dictionary<string, ICollection<string>> exc = MemberReferenceCollector.CollectIdentifierUsages(codeObject as IMember);

                #region class rule
                // Type kinds are checked before member kinds. Within each group the order decides
                // the outcome when an object implements more than one interface, because the first
                // match returns.
                IClass classObject = codeObject as IClass;
                if (classObject != null)
                {
                    return new ClassRuleArgs(rc, (int)memberModifier, className, typeParameters, existingDocComment, codeLanguage);
                }
                #endregion

                #region interface rule
                IInterface interfaceObject = codeObject as IInterface;
                if (interfaceObject != null)
                {
                    return new InterfaceRuleArgs(rc, (int)memberModifier, className, typeParameters, existingDocComment, codeLanguage);
                }
                #endregion

                #region struct rule
                IStruct structObject = codeObject as IStruct;
                if (structObject != null)
                {
                    return new StructRuleArgs(rc, (int)memberModifier, className, typeParameters, existingDocComment, codeLanguage);
                }
                #endregion

                #region delegate rule
                IDelegate delegateObject = codeObject as IDelegate;
                if (delegateObject != null)
                {
                    // A delegate's parameters, return type and nullability come from its invoke
                    // method.
                    ParameterRuleArgs[] delParams = GetParameters(delegateObject.InvokeMethod);
                    return new DelegateRuleArgs(rc, (int)memberModifier, GetReturnType(delegateObject.InvokeMethod),
                        IsNullableValueType(delegateObject.InvokeMethod.ReturnType),
                        className, typeParameters, delParams, existingDocComment,
                        codeLanguage);
                }
                #endregion

                #region enum rule
                IEnum enumObject = codeObject as IEnum;
                if (enumObject != null)
                {
                    return new EnumRuleArgs(rc, (int)memberModifier, className, existingDocComment, codeLanguage);
                }
                #endregion

                #region event rule
                IEvent eventObject = codeObject as IEvent;
                if (eventObject != null)
                {
                    // Events get the parent's kind keyword and display name, and an empty
                    // parameter array.
                    return new EventRuleArgs(rc, GetParentType(eventObject.Parent), GetParentsClassName(eventObject.Parent),
                                               typeParameters, (int)memberModifier, GetReturnType(eventObject), IsNullableValueType(eventObject.ReturnType), className, new ParameterRuleArgs[0], existingDocComment, string.Empty,
                                               codeLanguage, exc);
                }
                #endregion

                #region method rule
                IMethod methodObject = codeObject as IMethod;
                if (methodObject != null)
                {
                    ParameterRuleArgs[] pra = GetParameters(methodObject);

                    // Constructors are methods whose IsConstructor is set; they get constructor
                    // args without a return type.
                    if (methodObject.IsConstructor)
                    {
                        return new ConstructorRuleArgs(rc, GetParentType(methodObject.Parent), GetParentsClassName(methodObject.Parent),
                                                         typeParameters, (int)memberModifier, pra, existingDocComment, string.Empty,
                                                         codeLanguage, exc);
                    }

                    return new MethodRuleArgs(rc, GetParentType(methodObject.Parent), GetParentsClassName(methodObject.Parent),
                                                typeParameters, (int)memberModifier, GetReturnType(methodObject), IsNullableValueType(methodObject.ReturnType),
                                                className, typeParameters, pra, existingDocComment, string.Empty,
                                                codeLanguage, exc);
                }
                #endregion

                #region indexer rule
                IIndexer indexerObject = codeObject as IIndexer;
                if (indexerObject != null)
                {
                    // Indexers carry both their parameters and their accessor set.
                    Accessors indexerAccessors = GetAccessors(indexerObject);
                    ParameterRuleArgs[] pRa = GetParameters(indexerObject);

                    return new IndexerRuleArgs(rc, GetParentType(indexerObject.Parent), GetParentsClassName(indexerObject.Parent),
                                                 typeParameters, (int)memberModifier, GetReturnType(indexerObject), IsNullableValueType(indexerObject.ReturnType), pRa, indexerAccessors, existingDocComment, string.Empty,
                                                 codeLanguage, exc);
                }
                #endregion

                #region property rule
                IProperty propertyObject = codeObject as IProperty;
                if (propertyObject != null)
                {
                    // Properties carry their accessor set but no parameters.
                    Accessors propertyAccessors = GetAccessors(propertyObject);

                    return new PropertyRuleArgs(rc, GetParentType(propertyObject.Parent), GetParentsClassName(propertyObject.Parent),
                                                  typeParameters, (int)memberModifier, GetReturnType(propertyObject), IsNullableValueType(propertyObject.ReturnType), className, propertyAccessors, existingDocComment, string.Empty,
                                                  codeLanguage, exc);
                }
                #endregion

                #region field rule
                IField fieldObject = codeObject as IField;
                if (fieldObject != null)
                {
                    return new FieldRuleArgs(rc, GetParentType(fieldObject.Parent), GetParentsClassName(fieldObject.Parent),
                                               typeParameters, (int)memberModifier, GetReturnType(fieldObject), IsNullableValueType(fieldObject.ReturnType), className, existingDocComment, string.Empty,
                                               codeLanguage, exc);
                }
                #endregion

                #region enum member rule
                IEnumMember enumMemberObject = codeObject as IEnumMember;
                if (enumMemberObject != null)
                {
                    // Enum members are described with field args, so they share the field rule
                    // collection.
                    return new FieldRuleArgs(rc, GetParentType(enumMemberObject.Parent), GetParentsClassName(enumMemberObject.Parent),
                                               typeParameters, (int)memberModifier, GetReturnType(enumMemberObject), IsNullableValueType(enumMemberObject.ReturnType), className, existingDocComment, string.Empty,
                                               codeLanguage, exc);
                }
                #endregion
            }

            // Objects of any other kind, such as ones implementing none of the checked interfaces,
            // give null.
            return null;
        }

        #endregion IGhostDocService interface implementation

        /// <summary>
        /// Loads the configuration from the folder under the application directory. When no file
        /// exists yet, it applies the current content version to the default configuration and
        /// saves it. It then loads the file if it exists. A load failure is logged and the defaults
        /// are kept. If the file is still missing, that is logged and one more save is attempted.
        /// </summary>
        private void LoadConfigurationFile()
        {
            string mdesign = Constants.ApplicationDirectory;
            string folderPath = Path.Combine(mdesign, ConfigurationFolderName);

            if (!Directory.Exists(folderPath))
            {
                // The folder is created first so that the save below has somewhere to write.
                Directory.CreateDirectory(folderPath);
            }

            // The field is set before any load, so even when loading fails it holds an object with
            // a usable default configuration.
            ruleConfiguration = new RuleConfigurationFile(Path.Combine(folderPath, ConfigurationFileName));

            RuleConfigurationFile existingFile = null;
            if (ruleConfiguration.Exists)
            {
                // This second object only marks that the file already existed; only its null check
                // below is used.
                existingFile = new RuleConfigurationFile(ruleConfiguration.FilePath);
            }

            if (existingFile == null)
            {
                // First run: the default configuration is stamped with the current content version
                // and written out. A save failure is logged rather than thrown, and the check
                // below then finds no file.
                ruleConfiguration.Configuration.ApplyCurrentFileContentVersion();
                try
                {
                    ruleConfiguration.Save();
                }
                catch (Exception e)
                {
                    IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledException.LogHandler("GhostDoc configuration file cannot be saved:" + Environment.NewLine + e.Message);
                }
            }
            if (ruleConfiguration.Exists)
            {
                try
                {
                    // The file on disk replaces the default configuration.
                    ruleConfiguration.Load();
                }
                catch (Exception e)
                {
                    IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledException.LogHandler(string.Format("Error loading the configuration file:\r\n{0}\r\n{1}\r\nGhostDoc will use the default configuration.\r\n\r\nThe corrupted file will NOT be overwritten unless you\r\ncommit changes in the configuration dialog.", e.Message, e.StackTrace));
                    // No save follows here, so the unreadable file stays on disk while the
                    // defaults stamped with the current content version are used.
                    ruleConfiguration.Configuration.ApplyCurrentFileContentVersion();
                }
            }
            else
            {
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                // Reached only when the earlier save did not produce a file. This save is not
                // wrapped, so a second failure reaches the caller of the loading method.
                handledException.LogHandler("The configuration file could not be found. GhostDoc will use the default configuration.");
                ruleConfiguration.Configuration.ApplyCurrentFileContentVersion();
                ruleConfiguration.Save();
            }
        }

        /// <summary>
        /// Removes each of three fixed brace-enclosed marker strings from the text and returns the
        /// rest; null passes through unchanged. Every tag text leaving this service goes through
        /// this method.
        /// </summary>
        private static string MacroNameCaseInsensitive(string commentValue)
        {
            if (commentValue != null)
            {
                // A text shorter than a marker cannot contain it, so the replace is skipped in
                // that case.
                if (commentValue.Length >= "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}".Length)
                {
                    commentValue = commentValue.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
                }

                if (commentValue.Length >= "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}".Length)
                {
                    commentValue = commentValue.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
                }

                if (commentValue.Length >= "{D255958A-8513-4226-94B9-080D98F904A1}".Length)
                {
                    commentValue = commentValue.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);
                }
            }

            return commentValue;
        }

        /// <summary>
        /// Maps the code object's access flags to TypeModifiers; objects without decoration give
        /// None. Later checks overwrite earlier ones, so public wins, then private, then protected,
        /// internal and protected internal. For example, an object reporting both IsProtected and
        /// IsInternal ends as Protected. Static is then added to whichever access flag was chosen.
        /// </summary>
        private TypeModifiers GetTypeModifiers(object codeObject)
        {
            TypeModifiers tm = TypeModifiers.None;
            IDecoration decoration = codeObject as IDecoration;
            if (decoration != null)
            {
                if (decoration.IsProtectedInternal)
                {
                    tm = TypeModifiers.Protected | TypeModifiers.Internal;
                }
                if (decoration.IsInternal)
                {
                    tm = TypeModifiers.Internal;
                }
                if (decoration.IsProtected)
                {
                    tm = TypeModifiers.Protected;
                }
                // The else keeps private from replacing public when both flags are reported.
                if (decoration.IsPublic)
                {
                    tm = TypeModifiers.Public;
                }
                else if (decoration.IsPrivate)
                {
                    tm = TypeModifiers.Private;
                }
                if (decoration.IsStatic)
                {
                    tm |= TypeModifiers.Static;
                }
            }
            return tm;
        }

        /// <summary>
        /// Same priority as the type version, but protected internal is a single MemberModifiers
        /// value. For example, IsPublic together with IsStatic gives Public | Static.
        /// </summary>
        private MemberModifiers GetMemberModifers(object codeObject)
        {
            MemberModifiers tm = MemberModifiers.None;
            IDecoration decoration = codeObject as IDecoration;
            if (decoration != null)
            {
                if (decoration.IsProtectedInternal)
                {
                    tm = MemberModifiers.ProtectedInternal;
                }
                if (decoration.IsInternal)
                {
                    tm = MemberModifiers.Internal;
                }
                if (decoration.IsProtected)
                {
                    tm = MemberModifiers.Protected;
                }
                if (decoration.IsPublic)
                {
                    tm = MemberModifiers.Public;
                }
                else if (decoration.IsPrivate)
                {
                    tm = MemberModifiers.Private;
                }
                if (decoration.IsStatic)
                {
                    tm |= MemberModifiers.Static;
                }
            }
            return tm;
        }

        /// <summary>
        /// Gets the code language.
        /// </summary>
        /// <param name="codeObject">The code object.</param>
        private CodeLanguage GetCodeLanguage(object codeObject)
        {
            // Stays at the enum's default value when no project is found or the project language
            // is neither C# nor Visual Basic.
            CodeLanguage cl = default(CodeLanguage);

            IProject project = null;

            // Types take the project of their first declaration, since a type may be declared in
            // several files; members take the project of their own file.
            IType type = codeObject as IType;
            if (type != null)
            {
                TypeDeclarationListDictionary td = type.TypeDeclarations;
                if (td != null)
                {
                    if (td.Count > 0)
                    {
                        ITypeDeclaration c = td.FirstDeclaration;
                        if (c != null)
                        {
                            if (c.ProjectFile != null)
                            {
                                project = c.ProjectFile.Project;
                            }
                        }
                    }
                }
            }
            else
            {
                IMember m = codeObject as IMember;
                if (m != null)
                {
                    if (m.ProjectFile != null)
                    {
                        project = m.ProjectFile.Project;
                    }
                }
            }

            if (project != null)
            {
                switch (project.Language)
                {
                    case ProjectLanguage.CSharp:
                        cl = CodeLanguage.CSharp;
                        break;
                    case ProjectLanguage.VisualBasic:
                        cl = CodeLanguage.Basic;
                        break;
                }
            }

            return cl;
        }

        /// <summary>
        /// Gets the name of the type parameters.
        /// </summary>
        /// <param name="codeObject">The code object.</param>
        private string[] GetTypeParameterNames(object codeObject)
        {
            // Returns null rather than an empty array when the object has no type parameters or is
            // not a class, interface, method or delegate.
            string[] typeParameters = null;

            ClassBaseCollection cb = null;

            IClassInterface ci = codeObject as IClassInterface;
            if (ci != null)
            {
                cb = ci.TypeParameters;
            }
            else
            {
                IMethod m = codeObject as IMethod;
                if (m != null)
                {
                    cb = m.TypeParameters;
                }
                else
                {
                    IDelegate d = codeObject as IDelegate;
                    if (d != null)
                    {
                        // Delegates take their type parameters from the invoke method.
                        m = d.InvokeMethod;
                        if (m != null)
                        {
                            cb = m.TypeParameters;
                        }
                    }
                }
            }

            if (cb != null)
            {
                int typeParameterCount = cb.Count;
                if (typeParameterCount > 0)
                {
                    typeParameters = new string[typeParameterCount];
                    for (int i = 0; i < typeParameterCount; i++)
                    {
                        // Names are copied in declaration order, so position i matches the index
                        // used by the type parameter tag getters.
                        typeParameters[i] = cb[i].Name;
                    }
                }
            }

            return typeParameters;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <param name="codeObject">The code object.</param>
        private string GetClassName(object codeObject)
        {
            // Picks a display name by kind: types and methods use DisplayName, operators get
            // "operator " plus their name (Name "+" gives "operator +"), and other class content
            // uses Name. Anything else gives an empty string.
            IType a = codeObject as IType;
            if (a != null)
            {
                return a.DisplayName;
            }

            // Operators are checked before methods, so an object implementing both gets the
            // operator form.
            IOperator obe = codeObject as IOperator;
            if (obe != null)
            {
                return "operator " + obe.Name;
            }

            IMethod methodObject = codeObject as IMethod;
            if (methodObject != null)
            {
                return methodObject.DisplayName;
            }

            IClassContent clc = codeObject as IClassContent;
            if (clc != null)
            {
                return clc.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// A null return type counts as not nullable.
        /// </summary>
        private bool IsNullableValueType(IReturnType i)
        {
            if (i != null)
            {
                if (i.IsNullable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the parent's display name followed by the ambience's text for its type
        /// parameters. The ambience comes from the project file of the parent's first declaration.
        /// A parent that is not a class or interface, or has no declaration file or ambience, gives
        /// an empty string.
        /// </summary>
        private string GetParentsClassName(object a)
        {
            IClassInterface i = a as IClassInterface;
            if (i != null)
            {
                IProjectFile c = null;
                if (i.TypeDeclarations != null)
                {
                    if (i.TypeDeclarations.Count > 0)
                    {
                        ITypeDeclaration cc = i.TypeDeclarations.FirstDeclaration;
                        if (cc != null)
                        {
                            c = cc.ProjectFile;
                        }
                    }
                }

                if (c != null)
                {
                    IAmbience a1 = AmbienceService.CurrentAmbience(c);
                    if (a1 != null)
                    {
                        return i.DisplayName + a1.Convert(i.TypeParameters);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the keyword for the parent's kind, checked in the order class, interface, struct,
        /// module; other parents give an empty string.
        /// </summary>
        private string GetParentType(object a)
        {
            IClass i = a as IClass;
            if (i != null)
            {
                return "class";
            }

            IInterface iface = a as IInterface;
            if (iface != null)
            {
                return "interface";
            }

            IStruct s = a as IStruct;
            if (s != null)
            {
                return "struct";
            }

            IModule m = a as IModule;
            if (m != null)
            {
                return "module";
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats a member's return type through the ambience of its project file, in the context
        /// of its compilation unit. A missing file, return type or ambience gives an empty string.
        /// </summary>
        private string GetReturnType(IMember m)
        {
            IReturnType a = m.ReturnType;
            if (m.ProjectFile != null)
            {
                if (a != null)
                {
                    IAmbience i = AmbienceService.CurrentAmbience(m.ProjectFile);
                    if (i != null)
                    {
                        return i.Convert(a, m.Unit);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Parameters use their parent's project file and compilation unit for formatting, because
        /// the ambience is chosen per file.
        /// </summary>
        private string GetReturnType(IParameter m)
        {
            IReturnType a = m.ReturnType;
            if (m.Parent != null)
                if (m.Parent.ProjectFile != null && a != null)
                {
                    IAmbience i = AmbienceService.CurrentAmbience(m.Parent.ProjectFile);
                    if (i != null)
                    {
                        return i.Convert(a, m.Parent.Unit);
                    }
                }

            return string.Empty;
        }

        /// <summary>
        /// Builds one args entry per parameter, in order. It returns null when the parameter
        /// collection is null and an empty array when there are no parameters. Every entry is
        /// created with CodeLanguage.CSharp and reads ruleConfiguration.Configuration, so the
        /// configuration must already be loaded.
        /// </summary>
        private ParameterRuleArgs[] GetParameters(IParameters i)
        {
            ParameterRuleArgs[] pra = null;

            ParameterCollection c = i.Parameters;
            if (c != null)
            {
                int count = c.Count;
                pra = new ParameterRuleArgs[count];

                for (int j = 0; j < count; j++)
                {
                    IParameter p = c[j];

                    bool isNullable = false;
                    if (p.ReturnType != null)
                    {
                        if (p.ReturnType.IsNullable)
                        {
                            isNullable = true;
                        }
                    }

                    // The parameter's modifier is passed as its int value, along with its
                    // formatted type and nullability.
                    pra[j] = new ParameterRuleArgs(ruleConfiguration.Configuration, GetReturnType(p), isNullable, p.Name, (int)p.Modifier, CodeLanguage.CSharp);
                }
            }

            return pra;
        }

        /// <summary>
        /// Maps the readable and writable flags to Accessors: both give GetAndSet, one gives Get or
        /// Set, and neither gives None.
        /// </summary>
        private Accessors GetAccessors(IPropertyBase propertyObject)
        {
            Accessors accessors = Accessors.None;
            if (propertyObject.CanGet)
            {
                if (propertyObject.CanSet)
                {
                    accessors = Accessors.GetAndSet;
                }
                else
                {
                    accessors = Accessors.Get;
                }
            }
            else if (propertyObject.CanSet)
            {
                accessors = Accessors.Set;
            }
            return accessors;
        }

        /// <summary>
        /// Collects the comment lines above a code object into one string and reports the region
        /// they span. Members use their own compilation unit. A type uses its declaration in
        /// fileName, and the declaration then replaces the type for the comment lookup. A type not
        /// declared in that file finds no unit, and the result is empty with a null region.
        /// </summary>
        private string GetExistingInitialComment(string fileName, object c, out IRegion region)
        {
            ICompilationUnit u = null;

            if (c is IMember)
            {
                u = ((IMember)c).Unit;
            }
            else if (c is IType)
            {
                TypeDeclarationListDictionary tdl = ((IType)c).TypeDeclarations;
                if (tdl != null)
                {
                    if (tdl.Count > 0)
                    {
                        // The declaration for this file is the one whose comment is wanted when a
                        // type is declared in several files.
                        if (tdl.Contains(fileName))
                        {
                            ITypeDeclaration td = tdl[fileName];
                            c = td;
                            u = td.Unit;
                        }
                    }
                }
            }

            region = null;
            StringBuilder existingCommentSB = new StringBuilder();

            if (u != null)
            {
                // The unit returns the comments attached to the object, in order; a null
                // collection leaves the result empty.
                CommentCollection commentCollection = u.GetXmlComment(c);
                if (commentCollection != null)
                {
                    int count = commentCollection.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IComment cm = commentCollection[i];
                        string text = cm.Text;
                        if (text != null)
                        {
                            // The region starts as a copy of the first comment's region, so the
                            // end fields can be changed below without altering the comment's own
                            // region.
                            if (region == null)
                            {
                                if (cm.Region != null)
                                {
                                    region = cm.Region.Clone();
                                }
                            }

                            // The last comment's end position extends the copied region, so it
                            // covers from the first comment's start to the last comment's end.
                            if (i == count - 1)
                            {
                                if (cm.Region != null)
                                {
                                    region.EndLine = cm.Region.EndLine;
                                    region.EndColumn = cm.Region.EndColumn;
                                    region.EndOffset = cm.Region.EndOffset;
                                }
                            }

                            // Lines are joined with newlines and each is trimmed. For example, "
                            // /// <summary>" and "/// Text" become "/// <summary>" and "/// Text"
                            // on two lines.
                            if (existingCommentSB.Length > 0)
                            {
                                existingCommentSB.Append(Environment.NewLine);
                            }
                            existingCommentSB.Append(text.Trim());
                        }
                    }
                }
            }

            // A comment that looks like a file header is discarded together with its region, so a
            // header at the top of the file is not taken as the element's doc comment.
            if (IsFileHeaderComment(existingCommentSB.ToString(), region))
            {
                region = null;
                return string.Empty;
            }

            return existingCommentSB.ToString();
        }

        /// <summary>
        /// Determines whether the comment is a file header comment.
        /// </summary>
        /// <param name="xml">The comment text.</param>
        /// <param name="region">The region.</param>
        /// <returns>
        /// 	<c>true</c> if the comment starts near the top of the file with /* or //; otherwise, <c>false</c>.
        /// </returns>
        protected internal bool IsFileHeaderComment(string xml, IRegion region)
        {
            if (region != null)
            {
                if (region.StartLine <= 3)
                {
                    if (xml != null)
                    {
                        if (xml.Length > 2)
                        {
                            string mc = xml.TrimStart();
                            if (mc.StartsWith("/*") || (mc.StartsWith("//") && !mc.StartsWith("///")))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps the xml in a &lt;doc&gt; element and removes comment characters (///), so that the string can
        /// be correctly parsed.
        /// </summary>
        /// <param name="a">Xml to be cleaned.</param>
        private static string CleanUp(string a)
        {
            // Null or empty input gives null.
            if ((a != null) && (a.Length != 0))
            {
                string xml = a.Trim();

                // The start check ignores case, so an existing "<DOC>" is not wrapped again. The
                // end check below does not ignore case.
                if (!xml.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
                {
                    xml = "<doc>" + Environment.NewLine + xml;
                }
                if (!xml.EndsWith("</doc>"))
                {
                    xml = xml + Environment.NewLine + "</doc>";
                }

                // \s also matches line breaks, so each "///" is removed together with all
                // whitespace after it, including the newline. For example, "/// <summary>\r\n///
                // Text" becomes "<summary>Text".
                xml = Regex.Replace(xml, @"///\s*", string.Empty); // remove ///
                // The regex removes each "///" with the whitespace after it, so a line holding
                // only "///" also loses its line break: "///\r\n/// Text" becomes "Text".
                return xml;
            }
            return null;
        }
	}

	#endregion class DocCommentService
}
