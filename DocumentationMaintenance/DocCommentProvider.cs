/*
 * Looks up the XML doc comment text for the code elements of one assembly. Each constructor finds
 * that assembly's .xml docs file and builds an XmlDocCommentReader over it. The search looks first
 * beside the assembly and then in each FrameworkDocPaths folder, in order. The reader shares the
 * caller's cache of loaded documents, keyed by file path. Each GetDocComment overload turns its
 * element into a reflection name, through HelpTopicWriter or the element's own ReflectionName, and
 * asks the reader for that member; a name with no entry yields null.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal sealed class DocCommentProvider
    {
        private const string xmlFileExtension = ".xml";

        private readonly XmlDocCommentReader reader;

        /// <summary>
        /// Throws FileNotFoundException when no docs file exists. Passing one cache to several
        /// providers means a file already in it is not loaded again.
        /// </summary>
        public DocCommentProvider(Assembly assembly, Dictionary<string, XmlDocument> cache)
        {
            string fn = GetDocsFileName(assembly, new FrameworkDocPaths().SearchPaths);
            this.reader = new XmlDocCommentReader(cache, fn);
        }

        public DocCommentProvider(string assembly, Dictionary<string, XmlDocument> cache)
        {
            string fn = GetDocsFileName(assembly, new FrameworkDocPaths().SearchPaths);
            this.reader = new XmlDocCommentReader(cache, fn);
        }

        public string GetDocComment(CodeClass2 codeClass, CodeLanguage language)
        {
            return this.reader.ReadMember(HelpTopicWriter.GetReflectionName(codeClass, language));
        }

        public string GetDocComment(CodeStruct2 codeStruct, CodeLanguage language)
        {
            return this.reader.ReadMember(HelpTopicWriter.GetReflectionName(codeStruct, language));
        }

        public string GetDocComment(CodeEvent codeEvent, CodeLanguage language)
        {
            return this.reader.ReadMember(HelpTopicWriter.BuildEventName(codeEvent, language));
        }

        public string GetDocComment(CodeProperty codeProperty, CodeLanguage language)
        {
            return this.reader.ReadMember(HelpTopicWriter.BuildPropertyName(codeProperty, language));
        }

        public string GetDocComment(CodeFunction codeFunction, CodeLanguage language)
        {
            return this.reader.ReadMember(HelpTopicWriter.BuildMethodName(codeFunction, language));
        }

        public string GetDocComment(IClassInterface classItem, CodeLanguage language)
        {
            return this.reader.ReadMember(classItem.ReflectionName);
        }

        public string GetDocComment(IMember memberItem, CodeLanguage language)
        {
            return this.reader.ReadMember(memberItem.ReflectionName);
        }

        /// <summary>
        /// The file name comes from the assembly's simple name: an assembly named System.Xml gives
        /// System.Xml.xml. The first existing full path wins, and the assembly's own folder is
        /// tried before any search folder.
        /// </summary>
        private static string GetDocsFileName(Assembly assembly, string[] fullPaths)
        {
            string assemblyName = assembly.GetName().Name;
            string fileName = assemblyName + xmlFileExtension;

            string fn = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(assembly.Location), fileName));

            if (File.Exists(fn))
                return fn;

            foreach (string dir in fullPaths)
            {
                fn = Path.GetFullPath(Path.Combine(dir, fileName));

                if (File.Exists(fn))
                    return fn;
            }

            // Reached only when no candidate exists; the exception's FileName is the bare assembly
            // name, not a path.
            throw new FileNotFoundException(string.Format("Could not locate an XML doc comments file in the configured search list, for the assembly named '{0}'", assemblyName), assemblyName);
        }

        /// <summary>
        /// Same search as the Assembly overload, but the name comes from the path: C:\lib\Foo.dll
        /// gives Foo.xml, looked for first in C:\lib.
        /// </summary>
        private static string GetDocsFileName(string assemblyPath, string[] fullPaths)
        {
            string assemblyName = Path.GetFileNameWithoutExtension(assemblyPath);
            string fileName = assemblyName + xmlFileExtension;

            string fn = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(assemblyPath), fileName));

            if (File.Exists(fn))
                return fn;

            foreach (string dir in fullPaths)
            {
                fn = Path.GetFullPath(Path.Combine(dir, fileName));

                if (File.Exists(fn))
                    return fn;
            }

            throw new FileNotFoundException(string.Format("Could not locate an XML doc comments file in the configured search list, for the assembly named '{0}'", assemblyName), assemblyName);
        }
    }
}
