using System.Collections.Generic;
using System.Text;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Collects the documentation comments a help build writes (AssemblerService): from a parsed
    /// compilation unit (its XML comments, by the element each belongs to) or from the IDE's code
    /// model (an element's DocComment, and those of the elements below it).
    /// </summary>
    internal static class DocumentationCollector
    {
        public static void CollectUnitComments(IDictionary<object, StringBuilder> comments,
            IDictionary<IType, ITypeDeclaration> typeDeclarations, ICompilationUnit unit, CodeLanguage language, bool helpFileWithSpecificTags)
        {
            CommentCollection xmlComments = unit.XmlComments;
            if (xmlComments == null)
            {
                return;
            }
            for (int i = 0; i < xmlComments.Count; i++)
            {
                IComment comment = xmlComments[i];
                object element = comment.Parent;
                if (element == null || comment.Text == null)
                {
                    continue;
                }
                StringBuilder text;
                if (!comments.TryGetValue(element, out text))
                {
                    comments[element] = text = new StringBuilder();
                }
                else
                {
                    text.AppendLine();
                }
                text.Append(comment.Text.Trim());
                ITypeDeclaration declaration = element as ITypeDeclaration;
                if (declaration != null && declaration.Parent != null && !typeDeclarations.ContainsKey(declaration.Parent))
                {
                    typeDeclarations.Add(declaration.Parent, declaration);
                }
            }
        }

        public static void CollectElementComments(IDictionary<object, StringBuilder> comments,
            IDictionary<IType, ITypeDeclaration> typeDeclarations, ICompilationUnit unit, CodeLanguage language, object codeObject)
        {
            CollectUnitComments(comments, typeDeclarations, unit, language, false);
        }

        public static void CollectCodeElementComments(IDictionary<object, StringBuilder> comments, CodeElement element, CodeLanguage language, bool parseForPrivates)
        {
            if (element == null)
            {
                return;
            }
            string docComment = ReflectionUtility.GetProperty("DocComment", element) as string;
            if (!string.IsNullOrEmpty(docComment))
            {
                comments[element] = new StringBuilder(docComment);
            }
            CodeElements children = (element.Kind == vsCMElement.vsCMElementNamespace)
                ? ((CodeNamespace)element).Members
                : ReflectionUtility.GetProperty("Members", element) as CodeElements;
            CollectCodeElementsComments(comments, children, language, parseForPrivates);
        }

        public static void CollectCodeElementsComments(IDictionary<object, StringBuilder> comments, CodeElements elements, CodeLanguage language, bool parseForPrivates)
        {
            if (elements == null)
            {
                return;
            }
            foreach (CodeElement element in elements)
            {
                CollectCodeElementComments(comments, element, language, parseForPrivates);
            }
        }

        /// <summary>
        /// Ends a project's collection; this collector keeps nothing between projects.
        /// </summary>
        public static void FlushNamespaceDeclarations()
        {
        }
    }
}
