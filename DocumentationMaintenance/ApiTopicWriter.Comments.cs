/*
 * Reads syntax trees, trivia and compilations of the open solution through reflection accessors,
 * so every syntax and symbol value is handled only as object. Two overloads of
 * InvokeCommentProvider look up comment data in the open solution and pass it, with padding and a
 * language flag, to a renderer type built at run time. FindDocumentationForFile tries several
 * symbol lookups by metadata name and falls back to the string overload. GetCommentText and
 * GetCleanedComment both find the first documentation trivia before a node; the first normalizes
 * it and reports its region, the second strips comment markers line by line. GetObjectUnderCursor
 * picks a syntax node whose region holds a given caret position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Finds the symbol's source tree, looks up comment data for that tree's file path, then
        /// hands the data to a renderer. Returns the renderer's output, or null when the renderer
        /// has no method with three parameters.
        /// </summary>
        public IEnumerable InvokeCommentProvider(object symbol, string commentPadding, CodeLanguage lang)
        {
            object commentData = null;
            var projectLookupService = ServiceManager.Services.GetService<ProjectLookupService>();
            // The empty argument array matches a location getter that takes no parameters. Its
            // result feeds the source tree lookup below.
            var location = SyntaxNodeAccessor.GetLocationMethod().Invoke(symbol, new object[0]);
            var sourceTree = LocationAccessor.SourceTreeProperty().GetValue(location, null);
            // When the symbol has no source tree, or no solution is open, commentData stays null
            // and the renderer is still called with that null.
            if (sourceTree != null)
            {
                if (projectLookupService.GetOpenSolution() != null)
                {
                    var filePath = SyntaxTreeAccessor.FilePathProperty().GetValue(sourceTree, null) as string;
                    commentData = FindParentOfNode(projectLookupService.GetOpenSolution(), filePath);
                }
            }

            // The renderer type is closed over a symbol type known only at run time, so it cannot
            // be named in code and is created through Activator.
            var rendererType = typeof(ICommentRenderer<>).MakeGenericType(new Type[] { SymbolReflection.SymbolType() });
            var renderer = Activator.CreateInstance(rendererType);
            // Methods are matched by parameter count alone, and reflection does not promise any
            // order for GetMethods. The first three-parameter method found is invoked, and its
            // third argument is true only for Basic.
            foreach(MethodInfo method in rendererType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod))
            {
                var parameters = method.GetParameters();
                if(parameters != null && parameters.Length == 3)
                {
                    // A result that is not an IEnumerable becomes null through the as cast. The
                    // loop stops at the first three-parameter method either way.
                    return method.Invoke(renderer, new[] { commentData, commentPadding, lang == CodeLanguage.Basic }) as IEnumerable;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same flow as the symbol overload, except that the caller's string goes
        /// straight to FindParentOfNode, so no location or source tree is read.
        /// </summary>
        public IEnumerable InvokeCommentProvider(string signature, string commentPadding, CodeLanguage lang)
        {
            object commentData = null;
            var projectLookupService = ServiceManager.Services.GetService<ProjectLookupService>();
            if (projectLookupService.GetOpenSolution() != null)
            {
                commentData = FindParentOfNode(projectLookupService.GetOpenSolution(), signature);
            }

            var rendererType = typeof(ICommentRenderer<>).MakeGenericType(new Type[] { SymbolReflection.SymbolType() });
            var renderer = Activator.CreateInstance(rendererType);
            foreach (MethodInfo method in rendererType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod))
            {
                var parameters = method.GetParameters();
                if (parameters != null && parameters.Length == 3)
                {
                    return method.Invoke(renderer, new[] { commentData, commentPadding, lang == CodeLanguage.Basic }) as IEnumerable;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves filePath as a metadata name through four lookups in turn and returns the first
        /// non-null result. The order is the compilation's type lookup, the assembly's type lookup,
        /// the first symbol from the name search, then the first item from the string
        /// InvokeCommentProvider overload. Returns null if the semantic model, compilation or
        /// assembly is missing, or if every lookup comes back empty.
        /// </summary>
        public object FindDocumentationForFile(string filePath, IProjectFile activeProjectFile, bool isCSharp)
        {
            object semanticModel;
            GetProjectFileItems(activeProjectFile, out semanticModel);
            if(semanticModel == null)
            {
                // A missing semantic model is logged rather than thrown, so callers see only a
                // null result.
                UnhandledExceptionManager.LogHandler(string.Format("Cannot obtain semantic model for \"{0}\" project file.", activeProjectFile.FullName));
                return null;
            }

            var compilation = SemanticModelAccessor.CompilationProperty().GetValue(semanticModel, null);
            if (compilation != null)
            {
                var typeSymbol = CompilationReflection.GetGetTypeByMetadataName().Invoke(compilation, new object[] { filePath });
                if (typeSymbol != null)
                {
                    return typeSymbol;
                }

                var assembly = CompilationReflection.GetAssembly().GetValue(compilation, null);
                if (assembly != null)
                {
                    typeSymbol = AssemblySymbolReflection.GetTypeByMetadataNameMethod.Invoke(assembly, new object[] { filePath });
                    if (typeSymbol != null)
                    {
                        return typeSymbol;
                    }

                    // The two further arguments go to the reflected name search unchanged, and
                    // only the first symbol it yields is used.
                    var symbols = CompilationReflection.GetStringOverloadSymbolsWithName().Invoke(compilation, new object[] { filePath, 6, null }) as IEnumerable;
                    if (symbols != null)
                    {
                        foreach (var node in symbols)
                        {
                            return node;
                        }
                    }

                    // The project file's full name is passed as the signature and filePath as the
                    // padding. isCSharp chooses between the two languages.
                    var documentableNodes2 = InvokeCommentProvider(activeProjectFile.FullName, filePath, isCSharp ? CodeLanguage.CSharp : CodeLanguage.Basic);
                    if (documentableNodes2 != null)
                    {
                        // The loop returns on its first pass, so only the first rendered element
                        // is taken, if there is one.
                        foreach (var node in documentableNodes2)
                        {
                            return node;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the normalized text of the first documentation trivia before the node and sets
        /// docRegion to that trivia's region. If no such trivia exists, the result is an empty
        /// string and docRegion stays null.
        /// </summary>
        public string GetCommentText(object semanticNode, CodeLanguage lang, bool abbrevateExceptions, out IRegion docRegion)
        {
            docRegion = null;
            // A field's doc comment sits before its declaration, not before the variable
            // declarator inside it. The code therefore climbs from declarator to declaration and,
            // when present, one level further to the enclosing member.
            if(semanticNode.GetType() == VariableDeclaratorCache.NodeType())
            {
                semanticNode = SyntaxNodeAccessor.ParentProperty().GetValue(semanticNode, null);
                if(semanticNode.GetType() == VariableDeclarationCache.NodeType())
                {
                    semanticNode = SyntaxNodeAccessor.ParentProperty().GetValue(semanticNode, null);
                }
            }

            var trivias = SyntaxNodeAccessor.GetLeadingTriviaMethod().Invoke(semanticNode, null) as IEnumerable;
            if (trivias != null)
            {
                var enumerator = trivias.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var trivia = enumerator.Current;
                    int kind = (int)SyntaxTriviaAccessor.RawKindProperty().GetValue(trivia, null);
                    
                    // Each && pair binds before the ||, so each language is checked only against
                    // its own raw kind values. Any other language never matches, and the method
                    // falls through to the empty string.
                    if (lang == CodeLanguage.CSharp && (kind == 8543 || kind == 8544 || kind == 8545) || lang == CodeLanguage.Basic && (kind == 734 || kind == 710))
                    {
                        var syntaxTree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(semanticNode, null);
                        var span = SyntaxTriviaAccessor.SpanProperty().GetValue(trivia, null);
                        docRegion = GetRegion(syntaxTree, span);
                        // The trivia's full text is trimmed before it reaches NormalizeDocComment,
                        // which also receives the exception abbreviation flag.
                        return NormalizeDocComment(((string)SyntaxTriviaAccessor.ToFullStringMethod().Invoke(trivia, null)).Trim(), lang, abbrevateExceptions);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds the same first documentation trivia as GetCommentText. Instead of a normalized
        /// form, it returns that text with comment markers removed from each line, and it reports
        /// no region.
        /// </summary>
        public string GetCleanedComment(object semanticNode, CodeLanguage lang)
        {
            if (semanticNode.GetType() == VariableDeclaratorCache.NodeType())
            {
                semanticNode = SyntaxNodeAccessor.ParentProperty().GetValue(semanticNode, null);
                if (semanticNode.GetType() == VariableDeclarationCache.NodeType())
                {
                    semanticNode = SyntaxNodeAccessor.ParentProperty().GetValue(semanticNode, null);
                }
            }

            var trivias = SyntaxNodeAccessor.GetLeadingTriviaMethod().Invoke(semanticNode, null) as IEnumerable;
            if (trivias != null)
            {
                var enumerator = trivias.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var trivia = enumerator.Current;
                    int kind = (int)SyntaxTriviaAccessor.RawKindProperty().GetValue(trivia, null);

                    if (lang == CodeLanguage.CSharp && (kind == 8543 || kind == 8544 || kind == 8545) || lang == CodeLanguage.Basic && (kind == 734 || kind == 710))
                    {
                        var syntaxTree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(semanticNode, null);
                        var span = SyntaxTriviaAccessor.SpanProperty().GetValue(trivia, null);
                        // The region is computed here, but its value is discarded.
                        GetRegion(syntaxTree, span);
                        string comment = ((string)SyntaxTriviaAccessor.ToFullStringMethod().Invoke(trivia, null)).Trim();
                        if (!string.IsNullOrEmpty(comment))
                        {
                            // Environment.NewLine is listed first so that it is used wherever it
                            // matches at the same position as a single "\n" or "\r".
                            string[] lines = comment.Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);
                            if (lines != null)
                            {
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    string line = lines[i].Trim();
                                    switch (lang)
                                    {
                                        case CodeLanguage.CSharp:
                                            // Only lines longer than the marker are stripped, so a
                                            // line that is just "///" is left as it is. Lines
                                            // without the marker keep their original untrimmed
                                            // text. For example, "///   <summary>" becomes
                                            // "<summary>".
                                            if (line.Length > 3 && line.StartsWith("///"))
                                            {
                                                lines[i] = line.Substring(3).Trim();
                                            }
                                            break;
                                        case CodeLanguage.Basic:
                                            // Applies the same rule as the C# branch with the
                                            // triple-apostrophe marker, so a bare "'''" line is
                                            // left as it is.
                                            if (line.Length > 3 && line.StartsWith("'''"))
                                            {
                                                lines[i] = line.Substring(3).Trim();
                                            }
                                            break;
                                    }
                                }
                                // Lines are rejoined with Environment.NewLine, whichever separator
                                // split them.
                                comment = string.Join(Environment.NewLine, lines);
                            }
                        }
                        return comment;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks every descendant of the document root and collects searchable nodes whose region
        /// contains the position given by paragraphNumber and charNumber. It returns the last node
        /// collected. If the document has no syntax tree or nothing matches, it logs the reason and
        /// returns null. cursorPosition is set by LookupDocument.
        /// </summary>
        public object GetObjectUnderCursor(IProjectFile activeProjectFile, int charNumber, int paragraphNumber, bool commentsAllowed, out object cursorPosition)
        {
            var syntaxTree = LookupDocument(activeProjectFile, out cursorPosition);
            if(syntaxTree != null)
            {
                var nodes = new List<object>();
                var parserService = ServiceManager.Services.GetService<IParserService>();
                // The one-element array passes a single null as the root getter's only argument.
                var root = SyntaxTreeAccessor.GetRootMethod().Invoke(syntaxTree, new object[1]);
                var enumerable = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(root, new object[] { null, false }) as IEnumerable;
                if(enumerable != null)
                {
                    var enumerator = enumerable.GetEnumerator();
                    while(enumerator.MoveNext())
                    {
                        var node = enumerator.Current;
                        if (node != null)
                        {
                            // When commentsAllowed is false, every node passes this check. When it
                            // is true, only data members go on to the searchable test.
                            if (!commentsAllowed || IsDataMember(node))
                            {
                                if(IsSearchableElement(node))
                                {
                                    var declaration = node;
                                    // For a type statement, the region comes from its parent, so
                                    // the whole block is tested against the position. The
                                    // statement node itself is still what gets collected.
                                    if(node.GetType() == TypeStatementReflector.SyntaxType())
                                    {
                                        declaration = SyntaxNodeAccessor.ParentProperty().GetValue(node, null);
                                    }

                                    // A result of zero from IsInsideRegion counts as a hit here.
                                    if(GetRegion(declaration).IsInsideRegion(paragraphNumber, charNumber) == 0)
                                    {
                                        nodes.Add(node);
                                    }
                                }
                            }
                        }
                    }
                }

                if(nodes.Count > 0)
                {
                    // Nodes are collected in the order DescendantNodes yields them, and the last
                    // hit is returned. A later-listed node therefore wins over an earlier one that
                    // also contains the position.
                    return nodes[nodes.Count - 1];
                }
                else
                    UnhandledExceptionManager.LogHandler("GetObjectUnderCursor: nodes.Count == 0");
            }
            else
                UnhandledExceptionManager.LogHandler("GetObjectUnderCursor: syntaxTree is Null");
            
            return null;
        }

    }
}
