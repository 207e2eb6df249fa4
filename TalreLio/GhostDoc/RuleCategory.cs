/*
 * Kinds of code element a rule belongs to, covering .NET members, JavaScript and TypeScript
 * elements, and files; PrioritiesByCategoryCollection keys its priority collections by these
 * values.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
  public enum RuleCategory
  {
        Class,
        Constructor,
        Event,
        Indexer,
        Interface,
        Method,
        Parameter,
        Property,
        Struct,
        Enum,
        Delegate,
        Field,
        Namespace,
        JavaScriptVariable,
        JavaScriptFunction,
        TypeScriptClass,
        TypeScriptInterface,
        TypeScriptEnum,
        TypeScriptConstructor,
        TypeScriptProperty,
        TypeScriptIndexer,
        TypeScriptMethod,
        TypeScriptMemberVariable,
        TypeScriptVariable,
        File,
    }
}
