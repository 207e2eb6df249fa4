using System;
using System.Collections.Specialized;
using System.Xml;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// A rule, and once it has found one, the violation it reports: what RuleService, the rules
  /// collections, the reports and the screens use of the rule bases (AbstractRuleBase).
  /// </summary>
  public interface IRule : IDisposable, ICloneable {
    string ID { get; }
    string Name { get; set; }
    string Title { get; set; }
    string Category { get; set; }
    string Author { get; }
    string Email { get; }
    string Url { get; }
    string ViolationDescription { get; }
    string CorrectDescription { get; }
    bool IsStyleCopRule { get; }
    SeverityLevel Severity { get; set; }
    RuleScopes Scopes { get; set; }
    RuleTargets Targets { get; set; }
    RuleTargets AvailableTargets { get; }
    Languages Languages { get; set; }
    ActiveStatus Status { get; set; }
    Note ExclusionNote { get; set; }
    string[] AutoCorrectionOptions { get; }
    bool CanCorrect { get; set; }
    int SelectedCorrectionIndex { get; set; }
    bool SkipOnCheckAll { get; }
    IElementInfo Element { get; set; }
    string Project { get; }
    string File { get; }
    string ItemFullyQualifiedName { get; }
    string LineNumber { get; }
    string ItemName { get; }
    string ItemType { get; }

    bool Check(IElementInfo element);
    bool Correct(int correctionOptionIndex);
    string[] GetRuleCategories();
    string GetFullFileName();
    Type[] GetTypeTargets();
    void SubscribeToCorrectionOptionIndexChanged();
    void Write(XmlTextWriter writer, bool writeElement);
    void CreateRuleEditPoint(string fileName);
    void CreateRuleEditPoint();
    void ClearRuleEditPoint();
    object GetDisplayedElement();
    void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo);
    void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo, bool getDeclarationRegion);
    void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo, bool getDeclarationRegion, bool skipElementToDisplay);
    StringCollection GetUserOptions();
    void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect);
    void Deserialize();
    void Cleanup();
  }
}
