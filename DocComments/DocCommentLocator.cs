/*
 * Finds the XML doc comments file for an assembly, given either a loaded Assembly or a file path,
 * and answers doc comment lookups for code elements. Each GetDocId overload turns its element into
 * a reflection name and returns what a DocCommentIndex, built over the found file and the caller's
 * cache, gives for that name. The file is looked for beside the assembly first, then in each
 * FrameworkDocPaths directory in order, and the first existing match wins. If no file is found the
 * constructor throws FileNotFoundException before any index is built.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Locates the Xml doc comment file corresponding to a particular code element's metadata.
    /// </summary>
    internal sealed class DocCommentLocator
    {
        /// <summary>
        /// Appended to the assembly's simple name, so an assembly named "System.Core" is looked up
        /// as "System.Core.xml".
        /// </summary>
        private const string XmlDocCommentsFileExtension = ".xml";
        /// <summary>
        /// Set once in the constructor, and every GetDocId overload reads it.
        /// </summary>
        private readonly DocCommentIndex xmlDocRetrieval;

        /// <summary>
        /// The cache is passed through to the index unchanged, so locators given the same
        /// dictionary share it.
        /// </summary>
        public DocCommentLocator(Assembly assm, Dictionary<string,XmlDocument> cache) {
            var file=GetXmlDocFile(assm,new FrameworkDocPaths().GetSearchPaths());
            this.xmlDocRetrieval=new DocCommentIndex(cache,file);
        }

        /// <summary>
        /// Same search as the Assembly constructor, but the name and directory come from the path
        /// string rather than from loaded metadata.
        /// </summary>
        public DocCommentLocator(string assmFile, Dictionary<string,XmlDocument> cache) {
            var file=GetXmlDocFile(assmFile,new FrameworkDocPaths().GetSearchPaths());
            this.xmlDocRetrieval=new DocCommentIndex(cache,file);
        }

        /// <summary>
        /// The lookup key is the event's reflection name, which TopicWriter builds for the given
        /// language.
        /// </summary>
        public string GetDocId(CodeEvent element, CodeLanguage language) {
            return this.xmlDocRetrieval.GetDocComments(TopicWriter.BuildEventReflectionName(element,language));
        }

        public string GetDocId(CodeProperty element, CodeLanguage language) {
            return this.xmlDocRetrieval.GetDocComments(TopicWriter.BuildPropertyReflectionName(element,language));
        }

        public string GetDocId(CodeFunction element, CodeLanguage language) {
            return this.xmlDocRetrieval.GetDocComments(TopicWriter.BuildFunctionReflectionName(element,language));
        }

        /// <summary>
        /// IMember already carries its ReflectionName, so it is used as the key directly and
        /// language is not consulted.
        /// </summary>
        public string GetDocId(IMember element, CodeLanguage language) {
            return this.xmlDocRetrieval.GetDocComments(element.ReflectionName);
        }

        private static string GetXmlDocFile(Assembly assm, string[] searchDirs) {
            // GetName().Name gives the simple name with no version, culture or key parts.
            var assmFileName=assm.GetName().Name;
            var xmlFileName=assmFileName+XmlDocCommentsFileExtension;
            var xmlFile=Path.GetFullPath(Path.Combine(Path.GetDirectoryName(assm.Location),xmlFileName));

            if(File.Exists(xmlFile)) {
                return xmlFile;
            }

            // Order matters: the first directory holding the file wins, so earlier entries in the
            // search list override later ones.
            foreach(var dir in searchDirs) {
                xmlFile=Path.GetFullPath(Path.Combine(dir,xmlFileName));
                if(File.Exists(xmlFile)) {
                    return xmlFile;
                }
            }

            // The assembly's simple name is passed as the exception's file name.
            throw new FileNotFoundException(
                string.Format("Could not locate an XML doc comments file in the configured search list, for the assembly named '{0}'",assmFileName),
                assmFileName);
        }

        private static string GetXmlDocFile(string assmFile, string[] searchDirs) {
            // For example, "C:\lib\Foo.dll" gives "Foo", and "C:\lib\Foo.xml" is checked first.
            var assmFileName=Path.GetFileNameWithoutExtension(assmFile);
            var xmlFileName=assmFileName+XmlDocCommentsFileExtension;
            var xmlFile=Path.GetFullPath(Path.Combine(Path.GetDirectoryName(assmFile),xmlFileName));

            if(File.Exists(xmlFile)) {
                return xmlFile;
            }

            foreach(var dir in searchDirs) {
                xmlFile=Path.GetFullPath(Path.Combine(dir,xmlFileName));
                if(File.Exists(xmlFile)) {
                    return xmlFile;
                }
            }

            throw new FileNotFoundException(
                string.Format("Could not locate an XML doc comments file in the configured search list, for the assembly named '{0}'",assmFileName),
                assmFileName);
        }
    }
}
