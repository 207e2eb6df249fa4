/*
 * Loads strings, icons and bitmaps from a resource set named "{assembly}.Resources.customRes" in a
 * given assembly. One ResourceManager is cached per assembly name, in resourceManagers, and every
 * lookup goes through GetResourceManager. GetString and GetBitmap throw ResourceNotFoundException
 * when the resource is missing, while GetIcon returns null. All three return null when no manager
 * can be created.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis;

internal sealed class ResourceService : AbstractService, IResourceService
{
    [Serializable]
    internal sealed class ResourceNotFoundException : Exception
    {
        private const string MessagePrefix = "Resource not found : ";

        public ResourceNotFoundException()
        {
        }

        /// <summary>
        /// The message is prefixed; for example, a missing string "Title" gives "Resource not found
        /// : string &gt;Title&lt;".
        /// </summary>
        public ResourceNotFoundException(string message)
            : base(string.Concat("Resource not found : ", message))
        {
        }
    }

    /// <summary>
    /// For assembly "Foo" this gives the base name "Foo.Resources.customRes".
    /// </summary>
    private const string ResourceBaseNameFormat = "{0}.Resources.customRes";

    private ResourceDictionary resourceManagers = new ResourceDictionary();

    public ResourceService()
    {
    }

    public override void InitializeService()
    {
        base.InitializeService();
    }

    /// <summary>
    /// The assembly is loaded and a manager is built only on the first request for a name; later
    /// calls return the cached manager.
    /// </summary>
    private ResourceManager GetResourceManager(string assemblyName)
    {
        if (!resourceManagers.Contains(assemblyName))
        {
            Assembly assembly = Assembly.Load(assemblyName);
            if (assembly != null)
            {
                ResourceManager resourceManager = new ResourceManager(string.Format(CultureInfo.InvariantCulture, ResourceBaseNameFormat, new object[1] { assemblyName }), assembly);
                if (resourceManager != null)
                {
                    resourceManagers.Add(assemblyName, resourceManager);
                    return resourceManager;
                }
                return null;
            }
            return null;
        }
        return resourceManagers[assemblyName];
    }

    public string GetString(string name)
    {
        // The default assembly name also sets the base name
        // "TalreLio.CodeItRight.Resources.customRes".
        return GetString(name, "TalreLio.CodeItRight");
    }

    /// <summary>
    /// The assemblyPath argument is passed to Assembly.Load and is also used as the cache key, so
    /// it is an assembly name rather than a file path.
    /// </summary>
    public string GetString(string name, string assemblyPath)
    {
        ResourceManager resourceManager = GetResourceManager(assemblyPath);
        if (resourceManager != null)
        {
            // This reads the same cached manager that GetResourceManager just returned.
            string text = resourceManagers[assemblyPath].GetString(name);
            if (text == null)
            {
                throw new ResourceNotFoundException(string.Concat("string >", name, "<"));
            }
            return text;
        }
        return null;
    }

    public Icon GetIcon(string name, string assemblyPath)
    {
        ResourceManager resourceManager = GetResourceManager(assemblyPath);
        if (resourceManager != null)
        {
            object resource = resourceManager.GetObject(name);
            if (resource == null)
            {
                return null;
            }
            if (resource is Icon result)
            {
                return result;
            }
            // Non-icon resources are assumed to be bitmaps; any other type throws
            // InvalidCastException. Icon.FromHandle does not own the handle from GetHicon, so the
            // icon is cloned into a copy of its own before the handle is destroyed.
            using (Bitmap bitmap = (Bitmap)resource)
            {
                IntPtr handle = bitmap.GetHicon();
                Icon icon = (Icon)Icon.FromHandle(handle).Clone();
                NativeMethods.DestroyIcon(handle);
                return icon;
            }
        }
        return null;
    }

    public Bitmap GetBitmap(string name, string assemblyPath)
    {
        ResourceManager resourceManager = GetResourceManager(assemblyPath);
        if (resourceManager != null)
        {
            // A missing resource and a resource that is not a Bitmap both raise
            // ResourceNotFoundException.
            if (!(resourceManager.GetObject(name) is Bitmap result))
            {
                throw new ResourceNotFoundException(string.Concat("bitmap >", name, "<"));
            }
            return result;
        }
        return null;
    }
}
