#region Using Directives

using System;
using System.ComponentModel;
using TalreLio.LorvoLor.MetaInfo;

#endregion

namespace TalreLio.LorvoLor.Gui
{
    /// <summary>
    /// A link box which displays a rule description.
    /// </summary>
    public sealed class RuleDescriptionBox : LinkBox
    {
        #region Private Constants

        /// <summary>
        /// The default description to be displayed when no properties are
        /// configured.
        /// </summary>
        private const string DefaultTriggerDescription = "setting";

        #endregion

        #region Instance Fields

        private IContainer                 components;
        private RuleMetaInfo               fieldMetaInfo;
        private SettingsEditProxy          fieldProxy;

        // set up the context
        // this context allows the theme to create nice <setting> values
        private SettingTypeDescriptorContext context = new SettingTypeDescriptorContext();
        
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RuleDescriptionBox class.
        /// </summary>
        public RuleDescriptionBox()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, not from the finalizer.
            // The base class is always called.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private string GetValueString(SettingPropertyDescriptor property)
        {
            string value = property.Converter.ConvertToString(context, property.GetValue(fieldProxy));
            // A null or empty value becomes the placeholder before any list handling, so an empty
            // list never shows as a quoted empty item.
            if (value == null || value.Length == 0)
            {
                return DefaultTriggerDescription;
            }

            if (property.IsList)
            {
                // split the value, quote all tokens and re-join with appropriate logical
                // condition (and/or)
                string[] tokens = value.Split(new char[] { ',', ';' });
                // Commas and semicolons both separate items, so "a, b;c" becomes "'a' or 'b' or
                // 'c'". Two separators in a row, as in "a,,b", leave an empty item shown as ''.
                for (int i = 0; i < tokens.Length; i++)
                {
                    tokens[i] = "'" + tokens[i].Trim() + "'";
                }
                return string.Join(" or ", tokens);
            }
            else
            {
                return value;
            }
        }

        // sets up the contents when there's no rule instance beeing displayed
        private void SetupDefaultContents()
        {
            AddText(fieldMetaInfo.Description);

            foreach (SettingPropertyDescriptor property in fieldProxy.TriggerProperties)
            {
                string name  = property.DisplayName;
                string value = GetValueString(property);

                AddLink(name, value, property);
            }
        }

        // sets up the contents when a rule instance is beeing displayed
        private void SetupInstanceContents()
        {
            // Slot 0 holds the description, so the link for property i sits at slot i + 1.
            SetText(0, fieldMetaInfo.Description);

            for (int i = 0; i < fieldProxy.TriggerProperties.Count; i++)
            {
                SettingPropertyDescriptor property
                    = (SettingPropertyDescriptor)fieldProxy.TriggerProperties[i];
                string name  = property.DisplayName;
                string value = GetValueString(property);

                SetText(i + 1, name, value);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The associated rule meta info.
        /// </summary>
        public RuleMetaInfo MetaInfo
        {
            get { return fieldMetaInfo; }
            set { fieldMetaInfo = value; }
        }

        /// <summary>
        /// The proxy for retrieving and setting the rule properties.
        /// </summary>
        public SettingsEditProxy Proxy
        {
            get { return fieldProxy; }
            set { fieldProxy = value; }
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills the box with content.
        /// </summary>
        public void UpdateDescription()
        {
            // The first call adds the items, and later calls rewrite them in place by index. Both
            // paths walk TriggerProperties in the same order, so its count and order must stay the
            // same between calls. MetaInfo and Proxy must be set first.
            if (ItemCount == 0)
            {
                SetupDefaultContents();
            }
            else
            {
                SetupInstanceContents();
            }
        }

        #endregion
    }
}
