/*
 * Holds caches keyed by strings or objects: namespace to projects, type to full name and back,
 * project file to a pair of objects, project compilations and syntax node trivia. It also holds
 * the current solution, settable solution namespaces and a Clear method.
 */
using System;
using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IRoslynService
  {
    // cached data
    object CurrentSolution { get; }
    Dictionary<string, ICollection<IProject>> NamespaceProjectCacheDictionary { get; }
    Dictionary<object, string> TypeFullNameCacheDictionary { get; }
    Dictionary<string, object> FullNameTypeCacheDictionary { get; }
    Dictionary<string, Tuple<object, object>> ProjectFileSyntaxSemanticCacheDictionary { get; }
    Dictionary<string, object> ProjectCompilationCacheDictionary { get; }
    Dictionary<object, object> SyntaxNodeTriviasCacheDictionary { get; }
    object SolutionNamespaces { set; get; }

    void Clear();
  }
}
