/*
 * Produces documentation-comment text for a code object. GetRuleArgs builds an untyped
 * rule-arguments object from the code object and any existing comment, and the tag getters for
 * summary, parameter, returns, value, type parameter and exception take that object back.
 * Parameter and type-parameter tags are picked by index.
 */
using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IGhostDocService
    {
        string GetSummaryTagText(object ruleArgsObject, object codeObject);

        string GetParameterTagText(object ruleArgsObject, object codeObject, int index);

        string GetReturnsTagText(object ruleArgsObject, object codeObject);

        /// <summary>
        /// Gets the value tag text.
        /// </summary>
        /// <param name="ruleArgsObject">The rule args object.</param>
        /// <param name="codeObject">The code object.</param>
        string GetValueTagText(object ruleArgsObject, object codeObject);

        string GetTypeParamTagText(object ruleArgsObject, object codeObject, int index);

        object GetRuleArgs(object codeObject, string existingDocComment);

        string GetExistingSummaryTagText(object args, object codeElement);

        /// <summary>
        /// The tag name and index select which existing tag's text is read.
        /// </summary>
        string GetExistingTagText(object codeElement, string tag, int index, object ruleArgsObject);

        string ExecMacro(string macroName, object ruleConfigurationObject, object ruleObject, object ruleArgsObject, string codeElementName);

        /// <summary>
        /// This longer overload adds a name and a parameter string to the other ExecMacro's
        /// arguments.
        /// </summary>
        string ExecMacro(string name, string macroName, string parameter, object ruleConfigurationObject, object ruleObject, object ruleArgsObject, string codeElementName);

        string GetNonGeneratedTags(object ruleObject, object ruleArgsObject);

        object GetRuleConfiguration();

        object GetRule(object ruleArgs);

        string GetExistingXml(string fileName, object codeObject);

        /// <summary>
        /// Gets the list of exceptions which should be generated as service items.
        /// </summary>
        /// <param name="ruleArgsObject">The <see cref="ruleArgsObject" />.</param>
        /// <returns>List of exceptions.</returns>
        string GetNonGeneratedExceptionTags(object ruleArgsObject);

        string GetExistingExceptionTagText(object ruleArgsObject, string exceptionType);

        /// <summary>
        /// Returns one dictionary and fills a second through the out parameter, whose values are
        /// string collections.
        /// </summary>
        Dictionary<string, string> GetRuleArgsExceptions(object ruleArgsObject, out Dictionary<string, ICollection<string>> exceptionsDictionary);
    }
}
