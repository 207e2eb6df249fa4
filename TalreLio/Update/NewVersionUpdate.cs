using System;
using System.Linq;
using System.Xml;

using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Update
{
    /// <summary>
    /// Wrapper for new version update
    /// </summary>
    public sealed class NewVersionUpdate
	{
        /// <summary>
        /// Gets Url for more information
        /// </summary>
        public string Url
        {
            get 
            { 
                return this.url; 
            }
        }

        /// <summary>
        /// Gets direct download URL
        /// </summary>
        public string DownloadUrl
        {
            get
            {
                return this.downloadUrl;
            }
        }

        /// <summary>
        /// Gets new version number
        /// </summary>
        public string VersionNumber
        {
            get 
            { 
                return this.versionNumber; 
            }
        }

        /// <summary>
        /// Gets warning about new version
        /// </summary>
        public string Warning
        {
            get 
            {
                return this.warning;
            }
        }

        /// <summary>
        /// Gets small description about the update
        /// </summary>
        public string Description
        {
            get 
            { 
                return this.description;
            }
        }

        /// <summary>
        /// Gets description fot this update
        /// </summary>
        public string UpdateDetails
        {
            get
            {
                return this.updateDetails;
            }
        }

        private string url = string.Empty;
        private string versionNumber = string.Empty;
        private string warning = string.Empty;
        private string description = string.Empty;
        private string updateDetails = string.Empty;
        private string downloadUrl = string.Empty;
        public NewVersionUpdate(string url,
		               string downloadUrl,
		               string versionNumber, 
		               string warning,
		               string description)
		{
            this.url = url;
            this.downloadUrl = downloadUrl;
			this.versionNumber = versionNumber;
			this.warning = warning;
			this.description = description;
		}

		public NewVersionUpdate(XmlNode rootNode)
		{
            // Every field starts as string.Empty and is only replaced when its attribute is
            // present, so a missing attribute leaves an empty string rather than null.
            XmlAttribute urlAttribute = rootNode.Attributes["url"];			
            if(urlAttribute != null)
			{
                this.url = urlAttribute.Value != null ? urlAttribute.Value : string.Empty;
			}
            XmlAttribute downloadUrlAttribute = rootNode.Attributes["downloadUrl"];
            if(downloadUrlAttribute != null)
            {
                this.downloadUrl = downloadUrlAttribute.Value != null ? downloadUrlAttribute.Value : string.Empty;
            }
            XmlAttribute versionNumberAttribute = rootNode.Attributes["version"];			
			if(versionNumberAttribute != null)
			{
                this.versionNumber = versionNumberAttribute.Value != null ? versionNumberAttribute.Value : string.Empty;

                // A three-part version gains a "20" prefix on its first part only, so "13.2.5"
                // becomes "2013.2.5"; a two-part or four-part value is stored unchanged.
                if (!string.IsNullOrEmpty(this.versionNumber))
                { 
                    if(this.versionNumber.Count(c => c == '.') == 2)
                    {
                        this.versionNumber = string.Concat("20", this.versionNumber);
                    }
                }
			}
            
            XmlAttribute warningAttribute = rootNode.Attributes["warning"];
            if(warningAttribute != null)
			{
                this.warning = warningAttribute.Value != null ? warningAttribute.Value : string.Empty;
			}

            XmlAttribute descriptionAttribute = rootNode.Attributes["description"];
            if(descriptionAttribute != null)
			{
                this.description = descriptionAttribute.Value != null ? descriptionAttribute.Value : string.Empty;
			}

            XmlAttribute updateDetailsAttribute = rootNode.Attributes["updateDetails"];
            if(updateDetailsAttribute != null)
            {
                this.updateDetails =
                    updateDetailsAttribute.Value != null ? updateDetailsAttribute.Value : string.Empty;
            }
        }

		/// <summary>
		/// Returns 1 when this update's version is higher than existingVersion, -1 when lower, and
		/// 0 when equal or when either side is null or empty. Only the first three dot-separated
		/// parts are compared, in order major, minor, build; for example "2013.2.5" against
		/// "2013.2.4" returns 1 at the build step.
		/// </summary>
		public int CompareVersions(string existingVersion)
		{
            UnhandledExceptionManager.LogHandler("Comparing versions: " + existingVersion + " vs " + this.versionNumber);

            if (existingVersion != null && existingVersion.Length > 0 &&
                this.versionNumber != null && this.versionNumber.Length > 0)
			{
				// Both strings need at least three numeric parts unless an earlier part already
				// decides the result; otherwise an IndexOutOfRangeException or FormatException is
				// thrown to the caller.
				string[] old = existingVersion.Split(new char[]{'.'});
                string[] news = this.versionNumber.Split(new char[]{'.'});

                if(old != null && news != null)
                {
                    string newMajor = news[0];
                    string oldMajor = old[0];

                    // The installed version is compared as given, so it must already use the same
                    // "20"-prefixed major form as the parsed update version for the majors to line
                    // up.
                    int newMajorNumber = int.Parse(newMajor);
                    int oldMajorNumber = int.Parse(oldMajor);

                    if (newMajorNumber > oldMajorNumber)
                    {
                        return 1;
                    }
                    if (newMajorNumber < oldMajorNumber)
                    {
                        return -1;
                    }

                    int newMinorNumber = int.Parse(news[1]);
                    int oldMinorNumber = int.Parse(old[1]);

                    if (newMinorNumber > oldMinorNumber)
                    {
                        return 1;
                    }
                    if (newMinorNumber < oldMinorNumber)
                    {
                        return -1;
                    }

                    int newBuildNumber = int.Parse(news[2]);
                    int oldBuildNumber = int.Parse(old[2]);

                    if (newBuildNumber > oldBuildNumber)
                    {
                        return 1;
                    }
                    if (newBuildNumber < oldBuildNumber)
                    {
                        return -1;
                    }
                }
			}

			return 0;
		}		
	}
}
