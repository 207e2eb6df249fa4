namespace Holders
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The rule designer's icons and images, looked up by name in its resources; blank placeholders (ImageResources.resx).
    /// </summary>
    internal static class ImageResources
    {
        private static ResourceManager resourceManager;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("Holders.ImageResources", typeof(ImageResources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static Icon MergeProfilesForm
        {
            get { return (Icon)ResourceManager.GetObject("MergeProfilesForm", CultureInfo.CurrentUICulture); }
        }

        internal static Icon ProfilesEditorForm
        {
            get { return (Icon)ResourceManager.GetObject("ProfilesEditorForm", CultureInfo.CurrentUICulture); }
        }

        internal static Icon Publish
        {
            get { return (Icon)ResourceManager.GetObject("Publish", CultureInfo.CurrentUICulture); }
        }

        internal static Image PublishImage
        {
            get { return (Image)ResourceManager.GetObject("PublishImage", CultureInfo.CurrentUICulture); }
        }
    }
}
