using System;
using System.Reflection;

namespace TalreLio.Core
{
    /// <summary>
    /// The names that differ between the two products built on this core: the documentation
    /// packages (their own assemblies) get the documentation names, the analyser (the shared
    /// library itself and its programs) the analyser names.
    /// </summary>
    public sealed partial class Constants
    {
        private const string AnalyserApplicationShortName = "CodeIt.Right";

        /// <summary>
        /// The company key in the registry and the company folder in the user's documents.
        /// </summary>
        public static string CompanyShortName
        {
            get
            {
                return "TalreLio";
            }
        }

        /// <summary>
        /// The product key under the company key; the settings in the registry are the analyser's.
        /// </summary>
        public static string ApplicationRegistryKey
        {
            get
            {
                return AnalyserApplicationShortName;
            }
        }

        private static bool IsDocumentationAssembly(Assembly caller)
        {
            string name = caller.GetName().Name;
            return name == "DocComments" || name == "DocumentationMaintenance";
        }

        private static string AnalyserApplicationName
        {
            // An unrecognised version falls back to the VS2010 name. That name also decides the
            // default data folder.
            get
            {
                switch (Version)
                {
                    case "8.0":
                        return "CodeIt.Right Enterprise for VS2005";
                    case "9.0":
                        return "CodeIt.Right Enterprise for VS2008";
                    case "10.0":
                        return "CodeIt.Right Enterprise for VS2010";
                    case "11.0":
                        return "CodeIt.Right Enterprise for VS2012";
                    case "12.0":
                        return "CodeIt.Right Enterprise for VS2013";
                    case "14.0":
                        return "CodeIt.Right Enterprise for VS2015";
                    case "15.0":
                        return "CodeIt.Right Enterprise for VS2017";
                    default:
                        return "CodeIt.Right Enterprise for VS2010";
                }
            }
        }
    }
}
