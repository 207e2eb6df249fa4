using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  /// <summary>
  /// The kinds of code elements a rule checks (AbstractRuleBase.GetTypeTargets maps each to its
  /// Info interface). Flags: a rule's targets are combined with |.
  /// </summary>
  [Flags]
  public enum RuleTargets {
    None = 0,
    Expression = 0x1,
    Statement = 0x2,
    CodeRegions = 0x4,
    Comment = 0x8,
    XmlComment = 0x10,
    VisualStudio = 0x20,
    Solution = 0x40,
    Project = 0x80,
    ProjectFiles = 0x100,
    Class = 0x200,
    Enumeration = 0x400,
    Interface = 0x800,
    Delegate = 0x1000,
    Structure = 0x2000,
    Module = 0x4000,
    Method = 0x8000,
    Event = 0x10000,
    Property = 0x20000,
    Indexer = 0x40000,
    EnumMemberDeclaration = 0x80000,
    Constant = 0x100000,
    Field = 0x200000,
    Parameter = 0x400000,
    Variable = 0x800000,
    Namespace = 0x1000000,
    LocalVariable = 0x2000000,
    HtmlTag = 0x4000000,
    JavaScriptFunction = 0x8000000,
    JavaScriptParameter = 0x10000000,
    JavaScriptGlobalVariable = 0x20000000,
    JavaScriptVariable = 0x40000000,
    AllTypes = Class | Enumeration | Interface | Delegate | Structure | Module,
    AllMembers = Method | Event | Property | Indexer | EnumMemberDeclaration | Constant | Field
  }
}
