/*
 * Holds one rule update entry whose values are fixed at construction, except for the Checked flag,
 * which can be changed later. Passing isPublished as true forces Checked to false and sets Status
 * to "Published", whatever checkedValue was.
 */
namespace TalreLio.CodeItRight.RuleDesigner.Wizards
{
    public sealed class RuleUpdateInfo
    {
        /// <summary>
        /// Leaves every string, Status included, null and both flags false.
        /// </summary>
        public RuleUpdateInfo()
        {
        }
        public RuleUpdateInfo(bool checkedValue, string sdkVersion, string description, string date, string url, string directory, bool isPublished)
        {
            _checked = checkedValue;
            _sdkVersion = sdkVersion;
            _description = description;
            _date = date;
            _url = url;
            _directory = directory;
            _isPublished = isPublished;
            // A published entry never starts selected. For example, (true, ..., isPublished: true)
            // yields Checked false and Status "Published"; an unpublished entry keeps checkedValue
            // and a null Status.
            if (_isPublished)
            {
                _checked = false;
                _status = "Published";
            }
        }

        /// <summary>
        /// This is the only setter, so Checked can be set back to true even on a published entry.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                _checked = value;
            }
        }

        public string SdkVersion
        {
            get
            {
                return _sdkVersion;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public string Date
        {
            get
            {
                return _date;
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        public string Directory
        {
            get
            {
                return _directory;
            }
        }

        public bool IsPublished
        {
            get
            {
                return _isPublished;
            }
        }

        private bool _checked;
        private string _sdkVersion;
        private string _description;
        private string _date;
        private string _status;
        private string _url;
        private string _directory;
        private bool _isPublished;
    }
}
