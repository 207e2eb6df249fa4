/*
 * Resolves assemblies by probing directories on disk. The resolver reduces a requested display
 * name to its simple name and tries each entry of AdditionalPathes in order. If none of them
 * yields an assembly, it falls back to the install path captured when the single shared instance
 * was created. LoadAssembly supplies the .dll or .exe extension and turns any load failure into
 * null, so the resolver returns null when nothing matches. Load uses the path exactly as given,
 * with no extension probing, and Dispose clears the shared instance so the next Instance access
 * builds a new one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    public sealed class AssemblyLoader : IDisposable
    {
        const string DLL_EXTENSION = ".dll";
        const string EXE_EXTENSION = ".exe";
        const string PATH_FORMAT = "{0}{1}";

        static AssemblyLoader instace;
        string[] additionalPathes;
        string startupPath = string.Empty;

        AssemblyLoader()
        {
            // The install path is read once here and kept in this field for the life of the
            // instance.
            startupPath = FileUtilityService.InstalledAppPath;
        }

        public static AssemblyLoader Instance
        {
            get
            {
                // Created lazily on first access; every caller gets the same object until Dispose
                // clears the static field.
                if (instace == null)
                {
                    instace = new AssemblyLoader();
                }
                return instace;
            }
        }

        /// <summary>
        /// Directories searched in array order before the install path; null skips straight to the
        /// install path.
        /// </summary>
        public string[] AdditionalPathes
        {
            get
            {
                return additionalPathes;
            }
            set
            {
                additionalPathes = value;
            }
        }

        public Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            Assembly a = null;

            if (args != null)
            {
                string assemblyFileName = string.Empty;
                string name = args.Name;
                string path = string.Empty;

                // Only names strictly longer than the prefix qualify for the ".new" probe, so the
                // bare "TalreLio.CodeItRight.Sdk" is excluded while "TalreLio.CodeItRight.Sdk,
                // Version=..." or a longer simple name qualifies.
                bool isDevelopment = (name.Length > "TalreLio.CodeItRight.Sdk".Length) && name.StartsWith("TalreLio.CodeItRight.Sdk", StringComparison.Ordinal);

                if (additionalPathes != null)
                {
                    for (int i = 0, n = additionalPathes.Length; i < n; i++)
                    {
                        string item = additionalPathes[i];

                        if (name.IndexOf(",") > 0)
                        {
                            assemblyFileName = FileUtilityService.RelativeToAbsolutePath(item, name.Substring(0, name.IndexOf(",")));

                            if (isDevelopment)
                            {
                                // The .new path is only kept when that file exists; LoadAssembly
                                // then still appends .dll or .exe to it, since it ends in neither.
                                if (File.Exists(assemblyFileName + ".new")) 
                                {
                                    assemblyFileName = assemblyFileName + ".new";
                                }
                            }
                        }
                        else
                        {
                            assemblyFileName = FileUtilityService.RelativeToAbsolutePath(item, name);
                        }

                        a = LoadAssembly(assemblyFileName);

                        // The first directory that yields an assembly wins, and later entries are
                        // not probed.
                        if (a != null)
                        {
                            break;
                        }
                    }
                }

                // Reached when no additional path matched or none were set.
                if (a == null)
                {
                    if (name.IndexOf(",") > 0)
                    {
                        assemblyFileName = FileUtilityService.RelativeToAbsolutePath(startupPath, name.Substring(0, name.IndexOf(",")));
                    }
                    else
                    {
                        assemblyFileName = FileUtilityService.RelativeToAbsolutePath(startupPath, name);
                    }
                    a = LoadAssembly(assemblyFileName);
                }
            }

            return a;
        }

        /// <summary>
        /// Turns a path without an extension into a file name: "C:\App\Foo" becomes
        /// "C:\App\Foo.dll", or "C:\App\Foo.exe" when the .dll is absent. Paths already ending in
        /// .dll or .exe are used as they are. A missing file or any exception while loading gives
        /// null.
        /// </summary>
        Assembly LoadAssembly(string s)
        {
            Assembly loaded = null;

            try
            {
                if (!s.EndsWith(DLL_EXTENSION))
                {
                    if (!s.EndsWith(EXE_EXTENSION))
                    {
                        string baseName = s;
                        s = string.Format(CultureInfo.CurrentCulture, PATH_FORMAT, baseName, DLL_EXTENSION);

                        if (!File.Exists(s))
                        {
                            s = string.Format(CultureInfo.CurrentCulture, PATH_FORMAT, baseName, EXE_EXTENSION);
                        }
                    }
                }

                if (File.Exists(s))
                {
                    loaded = Assembly.LoadFrom(s);
                }
            }
            catch (Exception)
            {
            }

            return loaded;
        }
		
        /// <summary>
        /// Unlike LoadAssembly, takes the path exactly as given and lets exceptions from
        /// Assembly.LoadFrom reach the caller; only a missing file returns null.
        /// </summary>
        public Assembly Load(string assemblyFileName) 
        {
        	Assembly loaded = null;
        	if (File.Exists(assemblyFileName))
        	{
	            loaded = Assembly.LoadFrom(assemblyFileName);
        	}
        	else
        	{
        		return null;
        	}
            
            return loaded;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears the static instance whichever object is disposed, so the next Instance access
        /// constructs and reads the install path again.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (instace != null)
                {
                    instace = null;
                }

                GC.SuppressFinalize(this);
            }
        }
    }
}
