/*
 * Maps rule code strings to constructors of correction objects, so a caller holding a code and its
 * ViolationRule gets the matching CorrectBase subclass. The static constructor fills one
 * dictionary, grouped by rule category, and after that the dictionary is only read. Create looks
 * the code up and either invokes the stored factory delegate with the rule or falls back to a
 * CorrectUnavailable wrapping the same rule. Each call with a non-null code returns a newly built
 * object unless a constructor throws. Callers need no setup because the runtime runs the static
 * constructor before first use.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.NamingRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct
{

	/// <summary>
	/// Holds no instance state. The only shared state is the map built in the type initializer, and
	/// Create is the single entry point.
	/// </summary>
	public static class CorrectionFactory
	{
		/// <summary>
		/// Keyed by rule code such as "SA1000". Each value is a delegate that builds a fresh
		/// correction for the rule it is given, so no correction object is shared between calls.
		/// Readonly fixes only the reference; the contents stay fixed because nothing after the
		/// static constructor writes to the map.
		/// </summary>
		private static readonly Dictionary<string, Func<ViolationRule, CorrectBase>> _correctionMap;

		/// <summary>
		/// Runs once, before the first access to Create, and the runtime serialises it, so the map
		/// is complete before any lookup. If any Add here throws, the type fails to initialise and
		/// every later call to Create throws TypeInitializationException.
		/// </summary>
		static CorrectionFactory()
		{
			// Uses the default string comparer, which is ordinal and case-sensitive. "SA1000"
			// matches, while "sa1000" or " SA1000" do not and fall through to CorrectUnavailable.
			_correctionMap = new Dictionary<string, Func<ViolationRule, CorrectBase>>();

			//SpacingRules
			_correctionMap.Add("SA1000", (a) => new SA1000KeywordsMustBeSpacedCorrectly(a));
			// Dictionary.Add throws ArgumentException on a repeated key, so registering the same
			// code twice stops the type from loading rather than replacing the earlier entry. Keep
			// each code unique when adding rules.
			_correctionMap.Add("SA1001", (a) => new SA1001CommasMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1002", (a) => new SA1002SemicolonsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1003", (a) => new SA1003SymbolsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1004", (a) => new SA1004DocumentationLinesMustBeginWithSingleSpace(a));
			_correctionMap.Add("SA1005", (a) => new SA1005SingleLineCommentsMustBeginWithSingeSpace(a));
			_correctionMap.Add("SA1006", (a) => new SA1006PreprocessorKeywordsMustNotBePrecededBySpace(a));
			_correctionMap.Add("SA1007", (a) => new SA1007OperatorKeywordMustBeFollowedBySpace(a));
			_correctionMap.Add("SA1008", (a) => new SA1008OpeningParenthesisMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1009", (a) => new SA1009ClosingParenthesisMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1010", (a) => new SA1010OpeningSquareBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1011", (a) => new SA1011ClosingSquareBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1012", (a) => new SA1012OpeningCurlyBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1013", (a) => new SA1013ClosingCurlyBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1014", (a) => new SA1014OpeningGenericBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1015", (a) => new SA1015ClosingGenericBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1016", (a) => new SA1016OpeningAttributeBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1017", (a) => new SA1017ClosingAttributeBracketsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1018", (a) => new SA1018NullableTypeSymbolsMustNotBePrecededBySpace(a));
			_correctionMap.Add("SA1019", (a) => new SA1019MemberAccessSymbolsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1020", (a) => new SA1020IncrementDecrementSymbolsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1021", (a) => new SA1021NegativeSignsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1022", (a) => new SA1022PositiveSignsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1023", (a) => new SA1023DereferenceAndAccessOfSymbolsMustBeSpacedCorrectly(a));
			_correctionMap.Add("SA1024", (a) => new SA1024ColonsMustBeSpacedCorrectly(a));
			// The lambda parameter a is the ViolationRule passed to Create, forwarded unchanged to
			// the constructor. Nothing in this class checks it for null.
			_correctionMap.Add("SA1025", (a) => new SA1025CodeMustNotContainMultipleWhitespaceInARow(a));
			_correctionMap.Add("SA1026", (a) => new SA1026CodeMustNotContainSpaceAfterNewKeywordInImplicitlyTypedArrayAllocation(a));
			_correctionMap.Add("SA1027", (a) => new SA1027TabsMustNotBeUsed(a));

			//ReadabilityRules
			_correctionMap.Add("SA1106", (a) => new SA1106CodeMustNotContainEmptyStatements(a));
			// Codes that are not listed, such as SA1107 between these entries, have no factory,
			// and Create returns CorrectUnavailable for them.
			_correctionMap.Add("SA1108", (a) => new SA1108BlockStatementsMustNotContainEmbeddedComments(a));
			_correctionMap.Add("SA1109", (a) => new SA1109BlockStatementsMustNotContainEmbeddedRegions(a));
			_correctionMap.Add("SA1110", (a) => new SA1110OpeningParenthesisMustBeOnDeclarationLine(a));
			_correctionMap.Add("SA1111", (a) => new SA1111ClosingParenthesisMustBeOnLineOfLastParameter(a));
			_correctionMap.Add("SA1112", (a) => new SA1112ClosingParenthesisMustBeOnLineOfOpeningParenthesis(a));
			_correctionMap.Add("SA1113", (a) => new SA1113CommaMustBeOnSameLineAsPreviousParameter(a));
			_correctionMap.Add("SA1114", (a) => new SA1114ParameterListMustFollowDeclaration(a));
			_correctionMap.Add("SA1115", (a) => new SA1115ParameterMustFollowComma(a));
			_correctionMap.Add("SA1116", (a) => new SA1116SplitParametersMustStartOnLineAfterDeclaration(a));
			_correctionMap.Add("SA1117", (a) => new SA1117ParametersMustBeOnSameLineOrSeparateLines(a));
			_correctionMap.Add("SA1118", (a) => new SA1118ParameterMustNotSpanMultipleLines(a));
			_correctionMap.Add("SA1120", (a) => new SA1120CommentsMustContainText(a));
			_correctionMap.Add("SA1121", (a) => new SA1121UseBuiltInTypeAlias(a));
			_correctionMap.Add("SA1122", (a) => new SA1122UseStringEmptyForEmptyStrings(a));
			_correctionMap.Add("SA1123", (a) => new SA1123DoNotPlaceRegionsWithinElements(a));
			_correctionMap.Add("SA1124", (a) => new SA1124DoNotUseRegions(a));
			_correctionMap.Add("SA1125", (a) => new SA1125UseShorthandForNullableTypes(a));


			//OrderingRules
			_correctionMap.Add("SA1206", (a) => new SA1206DeclarationKeywordsMustFollowOrder(a));
			_correctionMap.Add("SA1207", (a) => new SA1207ProtectedMustComeBeforeInternal(a));
			_correctionMap.Add("SA1208", (a) => new SA1208SystemUsingDirectivesMustBePlacedBeforeOtherUsingDirectives(a));
			_correctionMap.Add("SA1209", (a) => new SA1209UsingAliasDirectivesMustBePlacedAfterOtherUsingDirectives(a));
			_correctionMap.Add("SA1210", (a) => new SA1210UsingDirectivesMustBeOrderedAlphabeticallyByNamespace(a));
			_correctionMap.Add("SA1211", (a) => new SA1211UsingAliasDirectivesMustBeOrderedAlphabeticallyByAliasName(a));
			_correctionMap.Add("SA1212", (a) => new SA1212PropertyAccessorsMustFollowOrder(a));
			_correctionMap.Add("SA1213", (a) => new SA1213EventAccessorsMustFollowOrder(a));

			//NamingRules
			_correctionMap.Add("SA1305", (a) => new SA1305FieldNamesMustNotUseHungarianNotation(a));

			//MaintainabilityRules
			_correctionMap.Add("SA1119", (a) => new SA1119StatementMustNotUseUnnecessaryParenthesis(a));
			// The category headings are only comments and lookup depends solely on the key string.
			// The position of the SA1119 entry just above, under this heading, therefore has no
			// effect on which correction is built.
			_correctionMap.Add("SA1400", (a) => new SA1400AccessModifierMustBeDeclared(a));
			_correctionMap.Add("SA1404", (a) => new SA1404CodeAnalysisSuppressionMustHaveJustification(a));
			_correctionMap.Add("SA1405", (a) => new SA1405DebugAssertMustProvideMessageText(a));
			_correctionMap.Add("SA1406", (a) => new SA1406DebugFailMustProvideMessageText(a));
			_correctionMap.Add("SA1409", (a) => new SA1409RemoveUnnecessaryCode(a));
			_correctionMap.Add("SA1410", (a) => new SA1410RemoveDelegateParenthesisWhenPossible(a));
			_correctionMap.Add("SA1411", (a) => new SA1411AttributeConstructorMustNotUseUnnecessaryParenthesis(a));

			//LayoutRules
			_correctionMap.Add("SA1500", (a) => new SA1500CurlyBracketsForMultiLineStatementsMustNotShareLine(a));
			_correctionMap.Add("SA1501", (a) => new SA1501StatementMustNotBeOnASingleLine(a));
			_correctionMap.Add("SA1502", (a) => new SA1502ElementMustNotBeOnASingleLine(a));
			_correctionMap.Add("SA1503", (a) => new SA1503CurlyBracketsMustNotBeOmitted(a));
			_correctionMap.Add("SA1504", (a) => new SA1504AllAccessorsMustBeSingleLineOrMultiLine(a));
			_correctionMap.Add("SA1505", (a) => new SA1505OpeningCurlyBracketsMustNotBeFollowedByBlankLine(a));
			_correctionMap.Add("SA1506", (a) => new SA1506ElementDocumentationHeadersMustNotBeFollowedByBlankLine(a));
			_correctionMap.Add("SA1507", (a) => new SA1507CodeMustNotContainMultipleBlankLinesInARow(a));
			_correctionMap.Add("SA1508", (a) => new SA1508ClosingCurlyBracketsMustNotBePrecededByBlankLine(a));
			_correctionMap.Add("SA1509", (a) => new SA1509OpeningCurlyBracketsMustNotBePrecededByBlankLine(a));
			_correctionMap.Add("SA1510", (a) => new SA1510ChainedStatementBlocksMustNotBePrecededByBlankLine(a));
			_correctionMap.Add("SA1511", (a) => new SA1511WhileDoFooterMustNotBePrecededByBlankLine(a));
			_correctionMap.Add("SA1512", (a) => new SA1512SingleLineCommentsMustNotBeFollowedByBlankLine(a));
			_correctionMap.Add("SA1513", (a) => new SA1513ClosingCurlyBracketMustBeFollowedByBlankLine(a));
			_correctionMap.Add("SA1514", (a) => new SA1514ElementDocumentationHeaderMustBePrecededByBlankLine(a));
			_correctionMap.Add("SA1515", (a) => new SA1515SingleLineCommentMustBePrecededByBlankLine(a));
			_correctionMap.Add("SA1516", (a) => new SA1516ElementsMustBeSeparatedByBlankLine(a));
			_correctionMap.Add("SA1517", (a) => new SA1517CodeMustNotContainBlankLinesAtStartOfFile(a));
			_correctionMap.Add("SA1518", (a) => new SA1518CodeMustNotContainBlankLinesAtEndOfFile(a));

			//DocumentationRules
			_correctionMap.Add("SA1604", (a) => new SA1604ElementDocumentationMustHaveSummary(a));
			_correctionMap.Add("SA1605", (a) => new SA1605PartialElementDocumentationMustHaveSummary(a));
			_correctionMap.Add("SA1606", (a) => new SA1606ElementDocumentationMustHaveSummaryText(a));
			_correctionMap.Add("SA1607", (a) => new SA1607PartialElementDocumentationMustHaveSummaryText(a));
			_correctionMap.Add("SA1608", (a) => new SA1608ElementDocumentationMustNotHaveDefaultSummary(a));
			_correctionMap.Add("SA1609", (a) => new SA1609PropertyDocumentationMustHaveValue(a));
			_correctionMap.Add("SA1610", (a) => new SA1610PropertyDocumentationMustHaveValueText(a));
			_correctionMap.Add("SA1611", (a) => new SA1611ElementParametersMustBeDocumented(a));
			_correctionMap.Add("SA1612", (a) => new SA1612ElementParameterDocumentationMustMatchElementParameters(a));
			_correctionMap.Add("SA1613", (a) => new SA1613ElementParameterDocumentationMustDeclareParameterName(a));
			_correctionMap.Add("SA1614", (a) => new SA1614ElementParameterDocumentationMustHaveText(a));
			_correctionMap.Add("SA1615", (a) => new SA1615ElementReturnValueMustBeDocumented(a));
			_correctionMap.Add("SA1616", (a) => new SA1616ElementReturnValueDocumentationMustHaveValue(a));
			_correctionMap.Add("SA1617", (a) => new SA1617VoidReturnValueMustNotBeDocumented(a));
			_correctionMap.Add("SA1618", (a) => new SA1618GenericTypeParametersMustBeDocumented(a));
			_correctionMap.Add("SA1619", (a) => new SA1619GenericTypeParametersMustBeDocumentedPartialClass(a));
			_correctionMap.Add("SA1620", (a) => new SA1620GenericTypeParameterDocumentationMustMatchTypeParameters(a));
			_correctionMap.Add("SA1621", (a) => new SA1621GenericTypeParameterDocumentationMustDeclareParameterName(a));
			_correctionMap.Add("SA1622", (a) => new SA1622GenericTypeParameterDocumentationMustHaveText(a));
			_correctionMap.Add("SA1623", (a) => new SA1623PropertySummaryDocumentationMustMatchAccessors(a));
			_correctionMap.Add("SA1624", (a) => new SA1624PropertySummaryDocumentationMustOmitSetAccessorWithRestricedAccess(a));
			_correctionMap.Add("SA1625", (a) => new SA1625ElementDocumentationMustNotBeCopiedAndPasted(a));
			_correctionMap.Add("SA1626", (a) => new SA1626SingleLineCommentsMustNotUseDocumentationStyleSlashes(a));
			_correctionMap.Add("SA1627", (a) => new SA1627DocumentationTextMustNotBeEmpty(a));
			_correctionMap.Add("SA1628", (a) => new SA1628DocumentationTextMustBeginWithACapitalLetter(a));
			_correctionMap.Add("SA1629", (a) => new SA1629DocumentationTextMustEndWithAPeriod(a));
			_correctionMap.Add("SA1631", (a) => new SA1631DocumentationMustMeetCharacterPercentage(a));
			_correctionMap.Add("SA1634", (a) => new SA1634FileHeaderMustShowCopyright(a));
			_correctionMap.Add("SA1635", (a) => new SA1635FileHeaderMustHaveCopyrightText(a));
			_correctionMap.Add("SA1636", (a) => new SA1636FileHeaderCopyrightTextMustMatch(a));
			_correctionMap.Add("SA1637", (a) => new SA1637FileHeaderMustContainFileName(a));
			_correctionMap.Add("SA1638", (a) => new SA1638FileHeaderFileNameDocumentationMustMatchFileName(a));
			_correctionMap.Add("SA1639", (a) => new SA1639FileHeaderMustHaveSummary(a));
			_correctionMap.Add("SA1640", (a) => new SA1640FileHeaderMustHaveValidCompanyText(a));
			_correctionMap.Add("SA1641", (a) => new SA1641FileHeaderCompanyNameTextMustMatch(a));
			_correctionMap.Add("SA1642", (a) => new SA1642ConstructorSummaryDocumentationMustBeginWithStandardText(a));
			_correctionMap.Add("SA1643", (a) => new SA1643DestructorSummaryDocumentationMustBeginWithStandardText(a));
			_correctionMap.Add("SA1644", (a) => new SA1644DocumentationHeadersMustNotContainBlankLines(a));
			// This is the last Add, and the map is not modified after it. A new rule needs both
			// its class and a line here; otherwise Create treats its code as unavailable.
			_correctionMap.Add("SA1648", (a) => new SA1648InheritDocMustBeUsedWithInheritingClass(a));
		}

		/// <summary>
		/// name is the rule code used as the key, and rule is the violation handed to whichever
		/// correction is built. For example, Create("SA1027", r) finds the key, invokes its
		/// delegate and returns new SA1027TabsMustNotBeUsed(r). Create("SA1107", r) finds nothing
		/// and returns new CorrectUnavailable(r). A null name makes ContainsKey throw
		/// ArgumentNullException, so callers must pass a non-null code.
		/// </summary>
		public static CorrectBase Create(string name, ViolationRule rule)
		{
			// ContainsKey followed by the indexer performs two hash lookups. The map never changes
			// after initialisation, so the key cannot disappear between them and the indexer
			// cannot throw KeyNotFoundException here. The delegate runs only on a hit, so an
			// unknown code constructs no rule-specific object.
			var result = _correctionMap.ContainsKey(name) ? _correctionMap[name](rule) : new CorrectUnavailable(rule);
			// The declared type is CorrectBase on both paths. Callers work through CorrectBase
			// members and can test for CorrectUnavailable to learn that no rule-specific
			// correction exists.
			return result;
		}
	}
}
