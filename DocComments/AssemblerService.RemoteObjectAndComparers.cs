/*
 * Loads an assembly by name in a remote object, creates a build object from it by reflection,
 * prepares one of two XML configuration documents, and then calls methods on that object whose
 * names are read from registry values. It also orders namespaces by name with two comparers: one
 * for the code model's namespaces and one for EnvDTE's. Any exception inside Run is caught and
 * logged, so nothing propagates to the caller.
 */
namespace DocComments;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

using EnvDTE;
using EnvDTE80;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

internal partial class AssemblerService : AbstractService
{
    #region Nested Types

    private partial class NonExpiringRemoteObject : MarshalByRefObject
    {
        #region Methods

        /// <summary>
        /// Runs the specified assembly name.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="language">The language.</param>
        /// <param name="includeAssemblies">The include assemblies.</param>
        /// <param name="outputPath">The output path.</param>
        /// <param name="conceptualPath">The conceptual path.</param>
        /// <param name="sandcastlePath">The sandcastle path.</param>
        /// <param name="buildChmBuilderFile">if set to <c>true</c> [build CHM builder file].</param>
        /// <param name="copyUndocumentedAssemblies">if set to <c>true</c> [copy undocumented assemblies].</param>
        /// <param name="copyDocFiles">if set to <c>true</c> [copy doc files].</param>
        /// <param name="copyOtherFiles">if set to <c>true</c> [copy other files].</param>
        public void Run(string assemblyName, string sourcePath, CodeLanguage language, string[] includeAssemblies, string outputPath, string conceptualPath, string sandcastlePath, bool buildChmBuilderFile, bool copyUndocumentedAssemblies, bool copyDocFiles, bool copyOtherFiles)
        {
            // Every failure below ends in the log rather than being thrown to the remote caller.
            try
            {
                // The loader assembly's name is read from the registry, and assemblyName is passed
                // alongside it to the lookup.
                Assembly assembly = ReflectionUtility.GetAssembly(assemblyName, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.AssemblerLoaderAssemblyName));
                if (assembly == null)
                {
                    UnhandledExceptionManager.LogHandler("SCRemoteLoader->Run: buildAssemblerLibraryAssembly is null");
                }

                object buildAssemblerObject = null;

                // The two branches differ only in the third argument. In the else branch that
                // argument is always true, because buildChmBuilderFile is false there.
                if (buildChmBuilderFile)
                {
                    buildAssemblerObject = ReflectionUtility.GetTypeInstance(assembly, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.AssemblerLoader));
                }
                else
                {
                    buildAssemblerObject = ReflectionUtility.GetTypeInstance(assembly, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.AssemblerLoader), !buildChmBuilderFile);
                }

                if (buildAssemblerObject == null)
                {
                    UnhandledExceptionManager.LogHandler("SCRemoteLoader->Run: buildAssemblerObject is null");
                }

                XmlDocument doc = null;
                // This is a case-insensitive check on the file name alone, so a sourcePath ending
                // in "conceptualmanifest.xml" also takes the conceptual branch. Both branches
                // treat assemblyName as a directory and join it with a configuration file name
                // read from the registry.
                if (string.Compare(Path.GetFileName(sourcePath), "ConceptualManifest.xml", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    doc = LoadDocumentFromFile(Path.Combine(assemblyName, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.ConceptualConfigFile)));
                    // The conceptual branch receives the conceptual and Sandcastle paths but none
                    // of the three copy flags.
                    ApplyProjectOptions(assemblyName, doc, includeAssemblies, language, outputPath, conceptualPath, sandcastlePath);
                }
                else
                {
                    doc = LoadDocumentFromFile(Path.Combine(assemblyName, RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.ReferenceConfigFile)));
                    // The reference branch receives the three copy flags instead of the conceptual
                    // and Sandcastle paths.
                    ApplyBuildOptions(assemblyName, doc, includeAssemblies, language, outputPath, copyUndocumentedAssemblies, copyDocFiles, copyOtherFiles);
                }

                // The XPath expression comes from the registry. If it matches no node in the
                // loaded document, the configuration call is skipped entirely.
                XPathNavigator navBuildComponents = doc.CreateNavigator().SelectSingleNode(RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.BuildComponents));
                if (navBuildComponents != null)
                {
                    object result = ReflectionUtility.RunMethod(RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.ApplyConfigurationCore), buildAssemblerObject, navBuildComponents);
                }

                // This call is made whether or not a configuration node was found, and it passes
                // sourcePath as its only argument.
                object result2 = ReflectionUtility.RunMethod(RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.ApplyBuildAssemblerVerbosity), buildAssemblerObject, sourcePath);
                // The dispose method is invoked by name, and only when a build object was actually
                // created.
                if (buildAssemblerObject != null)
                {
                    object result3 = ReflectionUtility.RunMethod(RegistryValueNames.GetValue(RegistryValueNames.ValueNameKeys.Dispose), buildAssemblerObject);
                }
            }
            catch (Exception x)
            {
                UnhandledExceptionManager.LogExceptionHandler("SCRemoteLoader->Run ", x);
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// Orders namespaces with a culture-sensitive comparison of their fully qualified names. Before
    /// comparing, the parser's global namespace name is replaced by the "GlobalNamespaceAlias"
    /// property, which defaults to "global". With that default, the global namespace sorts after
    /// "Alpha" but before "System".
    /// </summary>
    private class NamespaceComparer<T> : IComparer<T> where T : TalreLio.CodeObjectModel.Reflection.INamespace {
        public NamespaceComparer() {
        }
    
        public int Compare(T x, T y) {
            string xName = x.FullyQualifiedName;
            string yName = y.FullyQualifiedName;
            // Both services are looked up again on every comparison, so a sort performs these
            // lookups once per pair it compares.
            TalreLio.CodeObjectModel.Reflection.IParserService parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));
            if (xName == parserService.GlobalNamespace) {
                xName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
            }
            if (yName == parserService.GlobalNamespace) {
                yName = propertyService.GetProperty("GlobalNamespaceAlias", "global");
            }
            return string.Compare(xName, yName);
        }
    }

    /// <summary>
    /// Orders EnvDTE code namespaces by FullName using a culture-sensitive comparison, with no
    /// special handling of the global namespace.
    /// </summary>
    private class CodeNamespaceComparer<T> : IComparer<T> where T : CodeNamespace {
        public CodeNamespaceComparer() {
        }
    
        public int Compare(T x, T y) {
            string xName = x.FullName;
            string yName = y.FullName;
            return string.Compare(xName, yName);
        }
    }
}
