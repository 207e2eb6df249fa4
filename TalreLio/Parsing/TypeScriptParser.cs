/*
 * Turns TypeScript source text into a compilation unit. It asks a TypeScriptService for a JSON
 * syntax tree and deserializes it into a TSSourceFile with a JavaScriptSerializer loaded by
 * reflection. Every Parse overload funnels into the three-argument one, which pairs that tree with
 * a table of line-break offsets. Before each AST request, syntax kind names are fetched from the
 * same service and loaded into SyntaxKind while HasPrivateKeyword reports false. Problems are
 * logged rather than thrown, so a compilation unit can be built around a null tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.AbstractCodeModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Parser.TypeScript;
using TalreLio.Parser.TypeScript.TSObjectModel;
using System.Reflection;

namespace Parsing
{
    #region TypeScriptParser
    internal sealed class TypeScriptParser : IParser
    {
        #region Class Variables

        /// <summary>
        /// Holds the serializer instance itself, not its type; it stays null until the getter below
        /// succeeds.
        /// </summary>
        private object m_javaScriptSerializerType;
        #endregion
        #region Constructor
        public TypeScriptParser() { }
        #endregion

        #region Class Properties
        private object JavaScript_Serializer
        {
            get
            {
                // The serializer is made once and cached. If the assembly or type is missing, null
                // is returned and the lookup runs again on the next access.
                if (m_javaScriptSerializerType == null)
                {
                    var a2 = Assembly.Load("System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                    if (a2 != null)
                    {
                        if (a2.GetType("System.Web.Script.Serialization.JavaScriptSerializer") != null)
                        {
                            m_javaScriptSerializerType = Activator.CreateInstance(a2.GetType("System.Web.Script.Serialization.JavaScriptSerializer"));
                            // Raising MaxJsonLength to int.MaxValue lifts the serializer's default
                            // length limit, which large syntax tree JSON could otherwise exceed.
                            ReflectionUtility.SetProperty("MaxJsonLength", m_javaScriptSerializerType, new object[] { int.MaxValue });
                        }
                        else
                        {
                            UnhandledExceptionManager.LogHandler("TypeScript.Parser.JavaScriptSerializer: javaScriptSerializerType == null");
                        }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("TypeScript.Parser.JavaScriptSerializer: webExtensionsAssembly == null");
                    }
                }
                return m_javaScriptSerializerType;
            }
        }
        #endregion

        #region Methods

        #region IParser
        /// <summary>
        /// Reads the project item's text through FileUtilityService and hands it to the
        /// two-argument Parse.
        /// </summary>
        ICompilationUnit IParser.Parse(IProjectFile projectFile)
        {
            string a2;
            FileUtilityService.GetProjectItemContent(projectFile, out a2);
            return Parse(projectFile, a2);
        }

        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent)
        {
            // Supplies a fixed language mask; the three-argument overload does not read its
            // languages argument.
            return Parse(projectFile, fileContent, (Languages.CSharp | Languages.VisualBasic | Languages.Cpp | Languages.JavaScript | Languages.FSharp | Languages.CSharpWeb));
        }
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages)
        {
            // This can be null when the service is missing or returns blank JSON, and the
            // compilation unit is still created with it.
            var syntaxDefinitions = ParseTypeScript(fileContent);
            return new TypeScriptCompilationUnit(projectFile, syntaxDefinitions, GetLinesList(fileContent));
        }

        /// <summary>
        /// Member-only parsing is not done here; callers always receive null.
        /// </summary>
        public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass)
        {
            return null;
        }
        #endregion

        #region ParseTypeScript
        private TSSourceFile ParseTypeScript(string fileContent)
        {
            TSSourceFile outputValue = null;
            string json = null;
            string error = null;

            // Blank content is only logged; the service is still asked for its syntax tree.
            if (StringUtility.IsNullOrWhiteSpace(fileContent))
            {
                UnhandledExceptionManager.LogHandler("ParseTypeScript: fileContent is null or empty.");
            }

            var typeScriptService = ServiceManager.Services.GetService(typeof(TypeScriptService)) as TypeScriptService;
            if (typeScriptService != null)
            {
                // The kind table is loaded before the tree is requested, and only while
                // HasPrivateKeyword is false. Deserialize<Dictionary<string, string>>(string) is
                // invoked by reflection on the cached serializer.
                if (!SyntaxKind.HasPrivateKeyword())
                {
                    var results = typeScriptService.GetSyntaxKind();
                    if (!StringUtility.IsNullOrWhiteSpace(results))
                    {
                        SyntaxKind.LoadKindValues(
                            ReflectionUtility.RunGenericMethod("Deserialize", JavaScript_Serializer, new[] { typeof(Dictionary<string, string>) }, new[] { typeof(string) }, new object[] { results }) as Dictionary<string, string>);
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("ParseTypeScript: syntaxKindDictionary is null or empty.");
                    }
                }
                json = typeScriptService.GetAST(fileContent);
            }
            else
            {
                UnhandledExceptionManager.LogHandler("TypeScript.Parser.ParseTypeScript: the TypeScriptService is NULL.");
            }

            // Deserialize<TSSourceFile>(string) is called by reflection; the as cast yields null
            // if the result is not a TSSourceFile.
            if (!StringUtility.IsNullOrWhiteSpace(json) && StringUtility.IsNullOrWhiteSpace(error))
            {
                outputValue = ReflectionUtility.RunGenericMethod("Deserialize", JavaScript_Serializer, new[] { typeof(TSSourceFile) }, new[] { typeof(string) }, new object[] { json }) as TSSourceFile;
            }
            else
            {
                if (!StringUtility.IsNullOrWhiteSpace(error))
                {
                    UnhandledExceptionManager.LogHandler("TypeScript->PaseTypeScript error: ", error);
                }
                else if (StringUtility.IsNullOrWhiteSpace(json))
                {
                    UnhandledExceptionManager.LogHandler("TypeScript->PaseTypeScript output is NULL or empty");
                }
            }
            return outputValue;
        }
        #endregion

        #region GetLinesList
        /// <summary>
        /// Returns the start offset 0 followed by the index of each line break. A CRLF pair is
        /// recorded once, at the CR's index, and a lone CR or LF is recorded where it stands. For
        /// example, "a\r\nb\nc" gives [0, 1, 4]. The capacity of 5000 is only an initial size.
        /// </summary>
        private static List<int> GetLinesList(string fileContent)
        {
            var outputList = new List<int>(5000) { 0 };

            var fileContentCharArray = fileContent.Length;
            for (var i = 0; i < fileContentCharArray; i++)
            {
                if (fileContent[i] == '\r')
                {
                    outputList.Add(i);

                    // Checks that a next character exists before looking ahead, so a CR at the
                    // very end is not read past.
                    if (i < fileContentCharArray - 1)
                    {
                        if (fileContent[i + 1] == '\n')
                        {
                            // Steps over the LF of a CRLF pair so the loop does not record it as a
                            // second break.
                            i++;
                        }
                    }
                }
                else if (fileContent[i] == '\n')
                {
                    outputList.Add(i);
                }
            }

            return outputList;
        }
        #endregion
        #endregion
    }
    #endregion
}
