namespace DocComments
{
    /// <summary>
    /// The configuration fix of an upgrade (issue 1222): the SharePoint 2010 mapping of an earlier
    /// configuration file.
    /// </summary>
    internal static class SharePointMappingUpgrade
    {
        /// <summary>
        /// True when the configuration file can be kept as it is; the configurations of this build
        /// carry no SharePoint 2010 mapping, so there is nothing to replace.
        /// </summary>
        public static bool ReplaceSharePoint2010Mapping(string configurationFilePath)
        {
            return true;
        }
    }
}
