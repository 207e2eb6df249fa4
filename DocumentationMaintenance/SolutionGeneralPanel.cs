/*
 * Shows, in a property grid, every setting that a solution may override, and saves the overridden
 * ones back to the solution. InitializeComponent1 builds the entries in three layers, each
 * replacing the value of the one before: defaults read from the installed XML config file, then
 * values from the user settings service, then the solution's stored properties, which also add
 * "User Defined" entries for unknown names. The names in _solutionOverrideList decide which
 * entries count as overridden: the grid shows them in bold, and Refresh writes only them to
 * SolutionPropertyService. PropertyCollection2 and EntryPropertyDescriptor turn the list of
 * PropertyEntry objects into grid properties. Grid edits, Add, Remove and Reset all change that
 * same name list.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
using TalreLio.Spelling.Services;
using System.Collections.Generic;
using System.Data;
using AttributeCollection = System.ComponentModel.AttributeCollection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Settings page control; the grid's SelectedObject is always a PropertyCollection2 whose owner
    /// is this panel.
    /// </summary>
    internal class SolutionGeneralPanel : UserControl, IDescribable
    {		
        private const string GeneralTitle = "Settings Override";
        /// <summary>
        /// Config-file defaults keyed by setting name. The field is static, so every instance
        /// shares it, and each call to InitializeComponent1 replaces it. The Remove button is only
        /// enabled for names that are not in it.
        /// </summary>
        private static Dictionary<string, PropertyEntry> _solutionOverrideSettings;

        private System.Windows.Forms.Label lblPropertyLabel;
        private System.Windows.Forms.PropertyGrid pnlGrid;
        private Infragistics.Win.Misc.UltraButton pnlAddButton;
        private Infragistics.Win.Misc.UltraButton pnlRemoveButton;
        private Infragistics.Win.Misc.UltraButton pnlResetButton;
        /// <summary>
        /// Grid item remembered after an invalid JSON edit is rolled back, so UpdateGrid can select
        /// it again.
        /// </summary>
        private GridItem _props;
        private Container components;

        public SolutionGeneralPanel()
        {
            // The designer controls must exist first, because InitializeComponent1 assigns
            // pnlGrid.SelectedObject.
            InitializeComponent();            
            InitializeComponent1();
        }

        #region IDescribable Members

        public string Description2()
        {
            { return GeneralTitle; }
        }

        /// <summary>
        /// Only the keys are used; each one names a setting overridden at solution level, and the
        /// values added here are always String.Empty.
        /// </summary>
        private Dictionary<string, string> _solutionOverrideList = new Dictionary<string, string>();

        /// <summary>
        /// Read by EntryPropertyDescriptor.ShouldSerializeValue to decide which values are shown as
        /// overridden.
        /// </summary>
        internal Dictionary<string, string> OverriddenNames
        {
            get { return _solutionOverrideList; }
        }
       
        #endregion  
        

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. PropertyValueChanged gets two handlers, and they run in the order they
        /// are subscribed: the edited name is marked overridden before the JSON check runs, so it
        /// stays marked even when the JSON check rolls the value back.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPropertyLabel = new System.Windows.Forms.Label();
            this.pnlAddButton = new Infragistics.Win.Misc.UltraButton();
            this.pnlRemoveButton = new Infragistics.Win.Misc.UltraButton();
            this.pnlResetButton = new Infragistics.Win.Misc.UltraButton();
            this.pnlGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // lblPropertyLabel
            // 
            this.lblPropertyLabel.AutoSize = true;
            this.lblPropertyLabel.Location = new System.Drawing.Point(18, 10);
            this.lblPropertyLabel.Name = "PropertyLabel";
            this.lblPropertyLabel.Size = new System.Drawing.Size(302, 13);
            this.lblPropertyLabel.TabIndex = 2;
            this.lblPropertyLabel.Text = "This allows to override all GhostDoc settings for this Solution";
            // 
            // pnlAddButton
            // 
            this.pnlAddButton.Location = new System.Drawing.Point(341, 31);
            this.pnlAddButton.Name = "AddButton";
            this.pnlAddButton.Size = new System.Drawing.Size(74, 25);
            this.pnlAddButton.TabIndex = 2;
            this.pnlAddButton.Text = "Add";
            this.pnlAddButton.Click += new System.EventHandler(this.pnlAddButton_Click);
            // 
            // pnlRemoveButton
            // 
            this.pnlRemoveButton.Location = new System.Drawing.Point(341, 60);
            this.pnlRemoveButton.Name = "RemoveButton";
            this.pnlRemoveButton.Size = new System.Drawing.Size(74, 25);
            this.pnlRemoveButton.TabIndex = 3;
            this.pnlRemoveButton.Text = "Remove";
            this.pnlRemoveButton.Click += new System.EventHandler(this.pnlRemoveButton_Click);
            // 
            // pnlResetButton
            // 
            this.pnlResetButton.Location = new System.Drawing.Point(341, 89);
            this.pnlResetButton.Name = "ResetButton";
            this.pnlResetButton.Size = new System.Drawing.Size(74, 25);
            this.pnlResetButton.TabIndex = 2;
            this.pnlResetButton.Text = "Reset";
            this.pnlResetButton.Click += new System.EventHandler(this.pnlResetButton_Click);
            // 
            // pnlGrid
            // 
            this.pnlGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pnlGrid.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pnlGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.pnlGrid.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pnlGrid.Location = new System.Drawing.Point(18, 31);
            this.pnlGrid.Name = "PropertGrid";
            this.pnlGrid.Size = new System.Drawing.Size(1072, 295);
            this.pnlGrid.TabIndex = 1;
            this.pnlGrid.ToolbarVisible = false;
            this.pnlGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pnlGrid_PropertyValueChanged);
            this.pnlGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pnlGrid_GlobalPropertiesValueChanged);
            this.pnlGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.pnlGrid_SelectedGridItemChanged);
            // 
            // SolutionGeneralPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPropertyLabel);
            this.Controls.Add(this.pnlGrid);
            this.Controls.Add(this.pnlAddButton);
            this.Controls.Add(this.pnlRemoveButton);
            this.Controls.Add(this.pnlResetButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "SolutionGeneralPanel";
            this.Size = new System.Drawing.Size(1178, 355);
            this.Resize += new System.EventHandler(this.SolutionPropertiesPage_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        
        #region private methods
        // initialize solution settings managment class,to hold settings at solution level
        private void InitializeComponent1()
        {
            // Without this service nothing is loaded and the grid keeps no selected object.
            SolutionPropertyService pService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (pService != null)
            {
                GeneralProperty[] solutionSettings = pService.GetGeneralProperties();
                _solutionOverrideSettings = GetGhostDocSettings();

               // Working copy for the grid. Each DefaultValue keeps the config-file default, and
               // Value is overwritten by the later layers.
               Dictionary<string,PropertyEntry> solutionOverrideSettings = new Dictionary<string, PropertyEntry>();

                foreach (var s in _solutionOverrideSettings.Keys)
                {
                    solutionOverrideSettings.Add(s,new PropertyEntry(){
                    Name= s,
                    Category=_solutionOverrideSettings[s].Category,
                    Description=_solutionOverrideSettings[s].Description,                    
                    Value = _solutionOverrideSettings[s].Value,
                    Type=_solutionOverrideSettings[s].Type,
                    DefaultValue=_solutionOverrideSettings[s].Value

                    });
                }

               XmlUserSettingsService infragisticStarter = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
                 

                // A fresh GUID serves as the fallback value, so a result equal to it means the
                // user settings hold no value under that name, and the config default is kept.
                var missingMarker = Guid.NewGuid().ToString();

                foreach (var setting in _solutionOverrideSettings.Keys)
                {
                    var value = infragisticStarter.GetProperty(setting, missingMarker);
                    if (value.ToString() != missingMarker)
                    {
                        // Only Value changes here; DefaultValue still holds the config default,
                        // which is what ResetValue restores.
                        solutionOverrideSettings[setting].Value = value;
                    }
                }

                if (solutionSettings != null)
                {
                    foreach (GeneralProperty property in solutionSettings)
                    {
                        // Every stored solution property counts as overridden, so it is shown in
                        // bold and is written back again by Refresh.
                        if (!_solutionOverrideList.ContainsKey(property.Name))
                        {
                            _solutionOverrideList.Add(property.Name,String.Empty);
                        }

                        if (solutionOverrideSettings.ContainsKey(property.Name))
                        {
                            solutionOverrideSettings[property.Name].Value = property.Value;
                        }
                        else
                        {
                            // A name missing from the config file becomes a "User Defined" entry.
                            // A missing type becomes "String" and a missing description becomes
                            // empty.
                            solutionOverrideSettings.Add(property.Name,new PropertyEntry()
                            {
                                  Name=property.Name,
                                  Value=property.Value,
                                  DefaultValue=property.Value,
                                  Description=property.Description ?? String.Empty,
                                  Category="User Defined",
                                  Type=property.Type ?? "String"
                            });
                        }
                    }
                }

                // The bag is given this panel as its owner so that its descriptors can reach
                // OverriddenNames.
                PropertyCollection2 bag = new PropertyCollection2(this);

                if (solutionOverrideSettings != null)
                {
                    bag.AddEntries(solutionOverrideSettings.Values);
                }
                // Assigning the bag makes the grid ask it for properties through
                // ICustomTypeDescriptor.GetProperties.
                pnlGrid.SelectedObject = bag;
            }
        }

        /// <summary>
        /// Reads each Property element from the installed config file into an entry keyed by its
        /// name attribute, with the default attribute used as both Value and DefaultValue. An empty
        /// file gives an empty dictionary.
        /// </summary>
        static private Dictionary<string, PropertyEntry> GetGhostDocSettings()
        {
            Dictionary<string, PropertyEntry> ghostDocProperties = new Dictionary<string, PropertyEntry>();

            // first load the default GhostDoc properties and values            
            string fileName = System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.GhostDoc.Properties.config");

            if (!String.IsNullOrEmpty(fileName))
            {
                string configFile;
                FileUtilityService.GetContentFromFile(fileName, out configFile);

                if (!String.IsNullOrEmpty(configFile))
                {
                    try
                    {
                        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                        // With no resolver, external DTDs and entities named in the file are not
                        // loaded.
                        document.XmlResolver = null;
                        document.LoadXml(configFile);

                        // "//Property" selects Property elements at any depth, not only children
                        // of the root.
                        System.Xml.XmlNodeList properties = document.DocumentElement.SelectNodes("//Property");

                        if (properties != null)
                        {
                            foreach (System.Xml.XmlNode prop in properties)
                            {
                                System.Xml.XmlElement item = prop as System.Xml.XmlElement;
                                if (item != null)
                                {
                                    string category = item.Attributes["category"].Value;
                                    string name = item.Attributes["name"].Value;
                                    string description = item.Attributes["description"].Value;
                                    string type = item.Attributes["type"].Value;
                                    string value = item.Attributes["default"].Value;

                                    // When a name appears twice, the later element replaces the
                                    // earlier one.
                                    if (!ghostDocProperties.ContainsKey(name))
                                    {
                                        ghostDocProperties.Add(name,new PropertyEntry()
                                                                                {
                                                                                   Name         =name,
                                                                                   Category     =category,
                                                                                   Description  =description,
                                                                                   Value        = value,
                                                                                   DefaultValue = value,
                                                                                   Type = type
                                                                                });
                                    }
                                    else
                                    {
                                        ghostDocProperties[name] =new PropertyEntry()
                                                {
                                                    Name = name,
                                                    Category = category,
                                                    Description = description,
                                                    Value = value,
                                                    DefaultValue = value,
                                                    Type = type
                                                };
                                    }                                    
                                }
                            }
                        }                        
                    }
                    catch (Exception)
                    {
                        
                    }   
                }
            }
            return ghostDocProperties;
        }



        /// <summary>
        /// Builds a two-column string table (Name, Value) with one row per property in array order.
        /// A null array gives the columns with no rows.
        /// </summary>
        private DataTable GetProperties(GlobalProperty[] generalProperties)
        {
            DataTable result = new DataTable();

            // define columns
            DataColumn column = result.Columns.Add("Name");
            column.ReadOnly = false;
            column.DataType = typeof(String);
            column.AllowDBNull = true;

            column = result.Columns.Add("Value");
            column.ReadOnly = false;
            column.DataType = typeof(String);

            if (generalProperties != null)
            {
                int count = generalProperties.Length;

                for (int i = 0; i < count; i++)
                {
                    GlobalProperty gp = generalProperties[i];

                    DataRow row = result.NewRow();
                    row["Name"] = gp.Name;
                    row["Value"] = gp.Value;                    
                    result.Rows.Add(row);
                }
            }
            return result;
        }

        /// <summary>
        /// Collects, in bag order, only the entries whose names are overridden, turning each Value
        /// into text with ToString. With no bag in the grid the array is empty.
        /// </summary>
        private GeneralProperty[] GetProperties()
        {
            List<GeneralProperty> properties = new List<GeneralProperty>(); 

            PropertyCollection2 bag =  pnlGrid.SelectedObject as PropertyCollection2;
            if (bag != null)
            {
                 foreach (PropertyEntry property in bag)   
                 {
                     if(_solutionOverrideList.ContainsKey(property.Name))
                     {
                          properties.Add(new GeneralProperty(property.Name, property.Value.ToString(),property.Description,property.Type));
                     }
                 }
            }
            return properties.ToArray();
        }

        /// <summary>
        /// Runs through BeginInvoke, after the grid has finished handling the change event, so the
        /// selection is not overwritten by that handling.
        /// </summary>
        private void UpdateGrid()
        {
            if (_props != null)
            {
                _props.Select();
            }
        }

        #endregion

        #region event handler.
        /// <summary>
        /// Checks that a non-empty value for the setting named "GlobalProperties" (case ignored)
        /// parses as a JSON array of GlobalProperty. When it does not, the user is warned and the
        /// previous value is put back. For example, "[{" fails to parse and is rolled back, while
        /// an empty value is not checked at all.
        /// </summary>
        [DebuggerStepThrough]
        private void pnlGrid_GlobalPropertiesValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            string propertyName = e.ChangedItem.PropertyDescriptor.Name;
            string propertyValue = e.ChangedItem.Value as string;

            if (!String.IsNullOrEmpty(propertyName))
            {
                if (!String.IsNullOrEmpty(propertyValue))
                {
                    if (String.Compare(propertyName, "GlobalProperties", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        try
                        {
                            new JavaScriptSerializer().Deserialize<GlobalProperty[]>(propertyValue);
                        }
                        catch (Exception)
                        {
                            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                            messageService.ShowExclamation("Invalid JSON format.", GhostDoc.VersionIndependentName);
                            // The component argument can be null because
                            // EntryPropertyDescriptor.SetValue ignores it.
                            e.ChangedItem.PropertyDescriptor.SetValue(null, e.OldValue);
                            _props = e.ChangedItem;
                            BeginInvoke(new MethodInvoker(UpdateGrid));
                        }
                    }
                }
            }
        }

        private void pnlGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            // Category rows have no PropertyDescriptor, so selecting one leaves the button state
            // as it was.
            if (e.NewSelection.PropertyDescriptor != null)
            {
                string propertyName = e.NewSelection.PropertyDescriptor.Name;
                // Only names that are not config-file defaults can be removed, such as User
                // Defined entries.
                pnlRemoveButton.Enabled = !String.IsNullOrEmpty(propertyName) && !_solutionOverrideSettings.ContainsKey(propertyName);
            }
        }

        /// <summary>
        /// Adds a User Defined setting from the dialog and marks it overridden, so Refresh saves
        /// it.
        /// </summary>
        private void pnlAddButton_Click(object sender, EventArgs e)
        {
            using (AddPropertyForm newProperty = new AddPropertyForm())
            {              
                if (newProperty.ShowDialog(this) == DialogResult.OK)
                {
                    PropertyEntry newGlobalProperty = new PropertyEntry();

                    newGlobalProperty.Name = newProperty.PropertyName;
                    newGlobalProperty.Value = newProperty.PropertyValue;
                    newGlobalProperty.Description = newProperty.PropertyDescription;

                    newGlobalProperty.Category = "User Defined";                    
                    newGlobalProperty.Type = "String";

                    bool value;
                    // The type is guessed from the text: "true" gives Boolean, "42" gives Integer,
                    // and "4.2" stays String.
                    bool isBooleanValue = Boolean.TryParse(newGlobalProperty.Value.ToString(), out value);

                    if (isBooleanValue)
                    {
                        newGlobalProperty.Type = "Boolean";
                    }

                    int result;
                    bool isIntegerValue = Int32.TryParse(newGlobalProperty.Value.ToString(), out result);
                    
                    if (isIntegerValue)
                    {
                        newGlobalProperty.Type = "Integer";
                    }
                                        
                    PropertyCollection2 bag = (PropertyCollection2) pnlGrid.SelectedObject;
                   
                    // The name comparison is exact and case-sensitive. On a match nothing is added
                    // and the method returns.
                    foreach (PropertyEntry row in bag)
                    {
                        if (row.Name == newGlobalProperty.Name)
                        {
                            IMessageService messageService =(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                            messageService.ShowExclamation("The property with the same is already exist.", GhostDoc.VersionIndependentName);
                            return;                            
                        }
                    }

                    if (!_solutionOverrideList.ContainsKey(newGlobalProperty.Name))
                    {
                        _solutionOverrideList.Add(newGlobalProperty.Name, string.Empty);
                    }
                    bag.AddEntry(newGlobalProperty);

                    // PropertyGrid.Refresh makes the grid read the bag's properties again, so the
                    // new entry appears.
                    pnlGrid.Refresh();

                }
            }
        }    

        private void pnlRemoveButton_Click(object sender, EventArgs e)
        {
            // Nothing to remove when no property row is selected, for example when a category row
            // is selected.
            if (pnlGrid.SelectedGridItem == null || pnlGrid.SelectedGridItem.PropertyDescriptor == null)
            {
                return;
            }

            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (messageService.AskQuestion("Are you sure you want to remove the property?",GhostDoc.VersionIndependentName))
            {

                // Refreshing the grid can move the scroll bar, so the position is saved here and
                // restored afterwards.
                int scrollPosition = pnlGrid.VerticalScroll.Value;
                PropertyCollection2 bag = (PropertyCollection2)pnlGrid.SelectedObject;
                string propertyName = pnlGrid.SelectedGridItem.PropertyDescriptor.Name;
                
                // Removes only the first entry with that name, from the bag and from the override
                // list.
                bag.RemoveByName(propertyName);

                if (_solutionOverrideList.ContainsKey(propertyName))
                {                    
                     _solutionOverrideList.Remove(propertyName);
                }

                pnlGrid.Refresh();
                pnlGrid.VerticalScroll.Value = scrollPosition;
            }
        }

        private void pnlResetButton_Click(object sender, EventArgs e)
        {            
            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (messageService.AskQuestion("This will reset your solution settings override to match your current global GhostDoc settings. This cannot be undone.\n\nDo you want to proceed ? ",GhostDoc.VersionIndependentName))
            {

                // Without the service the reset does nothing, even after the user confirms.
                SolutionPropertyService service = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
                if (service != null)
                {
                    if (_solutionOverrideSettings != null)
                    {
                        _solutionOverrideSettings.Clear();
                    }
                    if (_solutionOverrideList != null)
                    {
                        _solutionOverrideList.Clear();
                    }
                    GeneralProperty[] emptyProperty = new GeneralProperty[0];
                    // The stored solution properties must be emptied before InitializeComponent1
                    // runs. Otherwise the old values would be read again and marked overridden.
                    // After the reload the grid shows only config defaults overlaid with user
                    // settings, and none is bold.
                    service.SetGeneralProperties(emptyProperty);
                    pnlGrid.SelectedObject = null;


                    InitializeComponent1();
                    pnlGrid.Refresh();
                }
            }
        }

        /// <summary>
        /// Any edit marks the setting overridden, even when the new value equals the old one. It
        /// stays marked until the property is removed or the page is reset.
        /// </summary>
        private void pnlGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {

            string propertyName = e.ChangedItem.PropertyDescriptor.Name;

            if (!_solutionOverrideList.ContainsKey(propertyName))
            {
                _solutionOverrideList.Add(propertyName, string.Empty);
            }                       
        }

        /// <summary>
        /// The grid fills the width left of the button column and the height below its top, minus
        /// margins from ControlScale.DPI. If DPI(5) returns 5, a width of 1178 gives a grid width
        /// of 1178-18-74-5=1081, and the buttons are placed at x=18+1081+5=1104.
        /// </summary>
        private void SolutionPropertiesPage_Resize(object sender, EventArgs e)
        {
            pnlGrid.Size = new System.Drawing.Size(Width - pnlGrid.Location.X - pnlAddButton.Width - ControlScale.DPI(5), Height - pnlGrid.Location.Y - ControlScale.DPI(10));
            pnlAddButton.Location = new System.Drawing.Point(pnlGrid.Location.X + pnlGrid.Width + ControlScale.DPI(5), pnlAddButton.Location.Y);
            pnlRemoveButton.Location = new System.Drawing.Point(pnlGrid.Location.X + pnlGrid.Width + ControlScale.DPI(5), pnlRemoveButton.Location.Y);
            pnlResetButton.Location = new System.Drawing.Point(pnlGrid.Location.X + pnlGrid.Width + ControlScale.DPI(5), pnlResetButton.Location.Y);
        }
        #endregion
        /// <summary>
        /// Hides Control.Refresh instead of overriding it, so a call through a Control reference
        /// runs the base method and saves nothing. Calling it writes the overridden entries to the
        /// solution.
        /// </summary>
        public new void Refresh()
        {
            SolutionPropertyService pService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (pService != null)
            {
                GeneralProperty[] properties = GetProperties();
                if (properties != null)
                {
                    pService.SetGeneralProperties(properties);
                }
            }         
        }

        
        #region PropertyBag

        #region PropertyBag subclasses

        /// <summary>
        /// One grid row. Value is the current value, DefaultValue is what ResetValue restores, and
        /// Type is the text that EntryPropertyDescriptor.PropertyType maps to a .NET type.
        /// </summary>
        private class PropertyEntry
        {

            [Category(""), Description("")]
            public string Name { get; set; }

            [Category(""), Description("")]
            public object Value { get; set; }

            public object DefaultValue { get; set; }

            public string Description { get; set; }

            public string Category { get; set; }

            public string Type { get; set; }
        }

        /// <summary>
        /// Entry list shown to the grid as a single object. Only GetProperties(Attribute[]) is
        /// custom; every other member hands back to TypeDescriptor with noCustomTypeDesc set to
        /// true, so those calls describe the plain class and do not come back into this descriptor.
        /// </summary>
        private class PropertyCollection2 : System.Collections.CollectionBase, ICustomTypeDescriptor
        {
            /// <summary>
            /// Gives the descriptors a way back to the panel's override list.
            /// </summary>
            private SolutionGeneralPanel _owner;
            public PropertyCollection2(SolutionGeneralPanel owner)
            {
                _owner = owner;
            }

            public SolutionGeneralPanel Owner { get { return _owner; } }

            // collection class provides strong typing and type safety against the returned types
            public void AddEntry(PropertyEntry propertyEntry)
            {
                // No duplicate check is made here; pnlAddButton_Click checks names before adding.
                int i = List.Add(propertyEntry);
            }

            /// <summary>
            /// Entries are added in the collection's enumeration order, which sets their order in
            /// the list.
            /// </summary>
            public void AddEntries(ICollection<PropertyEntry> properties)
            {
                IEnumerator<PropertyEntry> items = properties.GetEnumerator();
                while (items.MoveNext())
                {
                    PropertyEntry property = items.Current;
                    int i = List.Add(property);
                }
            }



            public void RemoveByName(string propertyName)
            {
                foreach (PropertyEntry item in List)
                {
                    if (item.Name == propertyName)
                    {
                        List.Remove(item);
                        // Stopping right after the removal avoids going on with a foreach over a
                        // list that has just changed.
                        break;
                    }
                }
            }

            public PropertyEntry this[int index]
            {
                get { return (PropertyEntry)List[index]; }
                set { List[index] = value; }
            }

            #region ICustomTypeDescriptor members
            // most implementations of the ICustomTypeDescriptor will simply
            // delegate the call to the TypeDescriptor class
            public String GetClassName() { return TypeDescriptor.GetClassName(this, true); }
            public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
            public String GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
            public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
            public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
            public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
            public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
            public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
            public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }

            // this is the method that we're interested in implementing!
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                // Builds one descriptor per entry, in list order. The attributes the grid passes
                // in become each descriptor's attributes.
                System.ComponentModel.PropertyDescriptor[] newProps = new System.ComponentModel.PropertyDescriptor[this.Count];
                for (int i = 0; i < this.Count; i++)
                {
                    PropertyEntry property = this[i];
                    // PropertyEntry is a class, so the descriptor refers to the same object as the
                    // bag, and SetValue changes the bag's entry.
                    newProps[i] = new EntryPropertyDescriptor(ref property, attributes);
                }

                return new PropertyDescriptorCollection(newProps);
            }

            /// <summary>
            /// Only the overload taking attributes exposes the entries; this one returns the
            /// collection class's own public properties.
            /// </summary>
            public PropertyDescriptorCollection GetProperties() { return TypeDescriptor.GetProperties(this, true); }

            /// <summary>
            /// Returning the bag means descriptors receive it as their component, which
            /// ShouldSerializeValue relies on when it casts to PropertyCollection2.
            /// </summary>
            public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd) { return this; }

            #endregion
        } 

        /// <summary>
        /// Maps one PropertyEntry onto a grid property named after the entry's Name when the
        /// descriptor is created.
        /// </summary>
        private class EntryPropertyDescriptor : System.ComponentModel.PropertyDescriptor
        {
            private PropertyEntry _propertyDescriptor;

            public EntryPropertyDescriptor(ref PropertyEntry myValue, Attribute[] attrs)
                : base(myValue.Name, attrs)
            {
                _propertyDescriptor = myValue;
            }

            #region PropertyDescriptor specific

            public override bool CanResetValue(object component)
            {
                // Always false, so the grid's reset command stays disabled for these properties.
                return false;
            }

            public override Type ComponentType
            {
                get { return null; }
            }

                    
           
            /// <summary>
            /// The component is ignored; the value always comes from the wrapped entry.
            /// </summary>
            public override object GetValue(object component)
            {
                return _propertyDescriptor.Value;
            }

            public override string Description
            {
                get
                {
                    if (_propertyDescriptor.Description !=null )
                    {
                        // A single ampersand in WinForms text marks a mnemonic; doubling it makes
                        // "A & B" show as written.
                        return _propertyDescriptor.Description.Replace("&", "&&");
                    }
                    return null;
                }
            }

            public override string Category
            {
                get { return _propertyDescriptor.Category; }
            }

            public override string DisplayName
            {
                get { return _propertyDescriptor.Name; }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override void ResetValue(object component)
            {
                _propertyDescriptor.Value = _propertyDescriptor.DefaultValue;
            }

            /// <summary>
            /// The grid shows values whose ShouldSerializeValue is true in bold, which is how
            /// overridden settings stand out from inherited ones.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                string propertyName = _propertyDescriptor.Name;
                SolutionGeneralPanel owner = ((PropertyCollection2)component).Owner;

                if (owner != null)
                {
                    if (owner.OverriddenNames != null)
                    {
                        return owner.OverriddenNames.ContainsKey(propertyName);
                    }
                }

                return false;
            }

            public override void SetValue(object component, object value)
            {
                // The change stays in memory until the panel's Refresh saves overridden entries.
                _propertyDescriptor.Value = value;
            }

            public override Type PropertyType
            {
                get
                {
                    // Type text is matched ignoring case: "boolean" or "bool" map to bool,
                    // "string" to string, and "integer" or "int" to int.
                    if (String.Compare(_propertyDescriptor.Type, "boolean", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(bool);
                    }
                    else if (String.Compare(_propertyDescriptor.Type, "bool", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(bool);
                    }
                    else if (String.Compare(_propertyDescriptor.Type, "string", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(string);
                    }
                    else if (String.Compare(_propertyDescriptor.Type, "integer", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(int);
                    }
                    else if (String.Compare(_propertyDescriptor.Type, "int", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(int);
                    }
                    else if (String.Compare(_propertyDescriptor.Value.ToString(), "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(bool);
                    }
                    else if (String.Compare(_propertyDescriptor.Value.ToString(), "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return typeof(bool);
                    }
                    return typeof(string);
                }
            }
            #endregion
        }
        #endregion

        #endregion



    }
}
