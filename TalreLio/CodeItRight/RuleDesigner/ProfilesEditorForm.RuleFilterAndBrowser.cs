/*
 * Holds the rule filter that the profiles editor applies to its rule list, and a web browser
 * control drawn without a border. RuleFilter keeps which rules are shown by active state, id,
 * name, severities, scope, target and language. Reset sets the match-everything state. Load and
 * Save move the filter as XML text through the property service under one fixed key. GetFilters
 * and ToString render the criteria in force as short labels. Load returns a fresh instance when
 * nothing is stored or the stored text cannot be read, and failures in Load and Save are logged
 * rather than thrown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using System.Xml.Serialization;

using Infragistics;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed partial class ProfilesEditorForm : Form
	{
		#region RuleFilter

		public sealed partial class RuleFilter
		{
			[XmlAttribute("selected")]
			public SelectedRuleFilter Selected
			{
				get { return this.selectedFilter; }
				set { this.selectedFilter = value; }
			}

			[XmlAttribute("id")]
			public string Id
			{
				get { return this.idValue; }
				set { this.idValue = value; }
			}

			[XmlAttribute("name")]
			public string Name
			{
				get { return this.nameValue; }
				set { this.nameValue = value; }
			}

			[XmlAttribute("severities")]
			public string[] Severities
			{
				get { return this.severityValues; }
				set { this.severityValues = value; }
			}

			[XmlAttribute("scope")]
			public RuleScopes Scope
			{
				get { return this.scope; }
				set { this.scope = value; }
			}
			
			[XmlAttribute("allScopes")]
			public bool AllScopes
			{
				get { return this.allScopesValue; }
				set { this.allScopesValue = value; }
			}

			[XmlAttribute("target")]
			public RuleTargets Target
			{
				get { return this.targetValue; }
				set { this.targetValue = value; }
			}

			[XmlAttribute("allTargets")]
			public bool AllTargets
			{
				get { return this.allTargetsValue; }
				set { this.allTargetsValue = value; }
			}

			[XmlAttribute("language")]
			public Languages Language
			{
				get { return this.language; }
				set { this.language = value; }
			}
			
			[XmlAttribute("allLanguages")]
			public bool AllLanguages
			{
				get { return this.allLanguagesValue; }
				set { this.allLanguagesValue = value; }
			}
			
			/// <summary>
			/// Restores the match-all defaults. Because AllLanguages is set false here, GetFilters
			/// still produces a Language row after a reset.
			/// </summary>
			public void Reset()
			{
				this.Id = string.Empty;
				this.Name = string.Empty;

				this.Selected = SelectedRuleFilter.AllRules;

				this.AllScopes = true;
				this.AllTargets = true;

				// A single "Any" entry is the sentinel that GetFilters and ToString read as no
				// severity filter.
				this.Severities = new string[] { "Any" };

				this.Scope = RuleScopes.AllScopes;
				this.Target = RuleTargets.AllTargets;

				this.AllLanguages = false;
				this.Language = Languages.All;
			}

			/// <summary>
			/// An empty or missing property yields a new instance. A deserialization failure is
			/// logged and leaves result null, which also falls through to a new instance.
			/// </summary>
			public static RuleFilter Load()
			{
				IPropertyService props = (IPropertyService)ServiceManager.Services.GetService(
					typeof(IPropertyService));

				string content = props.GetProperty("ProfileEditorRuleFilter", string.Empty);
				if(!string.IsNullOrEmpty(content))
				{
					RuleFilter result = null;

					try
					{
						// Uses the same empty default namespace as Save, so the text Save writes
						// deserializes here.
						XmlSerializer ser = new XmlSerializer(
							typeof(RuleFilter), string.Empty);

						using(System.IO.TextReader reader = new System.IO.StringReader(content))
						{
							result = (RuleFilter)ser.Deserialize(reader);
						}
					}
					catch(Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler(
							"RuleFilter->Load: ", ex);
					}
					
					if(result != null)
					{
						return result;
					}
				}
				
				return new RuleFilter();
			}
			
			/// <summary>
			/// Any exception is caught and logged, including one from serialization or from a
			/// missing property service, so callers never see a failure.
			/// </summary>
			public void Save()
			{
				try
				{
					string content = string.Empty;

					XmlSerializer ser = new XmlSerializer(
						typeof(RuleFilter), string.Empty);

					// Mapping the empty prefix to the empty namespace keeps the serializer from
					// adding xsi and xsd namespace declarations to the root element.
					XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
					ns.Add(string.Empty, string.Empty);

					using(System.IO.StringWriter writer = new System.IO.StringWriter())
					{
						ser.Serialize(writer, this, ns);
						content = writer.ToString();
					}
					
					IPropertyService props = (IPropertyService)ServiceManager.Services.GetService(
						typeof(IPropertyService));

					props.SetProperty("ProfileEditorRuleFilter", content);
				}
				catch(Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler(
						"RuleFilter->Save: ", ex);
				}
			}

			/// <summary>
			/// Returns one row per criterion in a fixed order: rules, id, name, severity, scope,
			/// target, language. Column 0 holds a truncated label for display and column 1 the full
			/// text. Rows for criteria not in force stay null, so callers must skip null entries.
			/// </summary>
			public string[,] GetFilters()
			{
				string[,] results = new string[7, 2];
				
				if(this.Selected == SelectedRuleFilter.Selected)
				{
					results[0, 0] = results[0, 1] = "Rules:Active";
				}
				else if(this.Selected == SelectedRuleFilter.Unselected)
				{
					results[0, 0] = results[0, 1] = "Rules:Inactive";
				}
				else if(this.Selected == SelectedRuleFilter.AllRules)
				{
					results[0, 0] = results[0, 1] = "Rules:All";
				}
				
				if(!string.IsNullOrEmpty(this.Id))
				{
					results[1, 0] = "Id:" + Truncate(this.Id, 8);
					results[1, 1] = "Id:" + this.Id;
				}
				
				if(!string.IsNullOrEmpty(this.Name))
				{
					results[2, 0] = "Name:" + Truncate(this.Name, 15);
					results[2, 1] = "Name:" + this.Name;
				}
				
				if(this.Severities != null && this.Severities.Length > 0)
				{
					// Skips the row when the array holds exactly the "Any" sentinel. Any other
					// content is comma-joined, for example {"A","B"} gives "A,B".
					if(this.Severities.Length != 1 || this.Severities[0] != "Any")
					{
						string tmp = string.Join(",", this.Severities);
						
						results[3, 0] = "Severity:" + Truncate(tmp, 30);
						results[3, 1] = "Severity:" + tmp;
					}
				}

				if(!this.AllScopes)
				{
					string tmp = this.Scope.ToString();
					
					results[4, 0] = "Scope:" + Truncate(tmp, 30);
					results[4, 1] = "Scope:" + tmp;
				}

				if(!this.AllTargets)
				{
					string tmp = this.Target.ToString();
					
					results[5, 0] = "Target:" + Truncate(tmp, 30);
					results[5, 1] = "Target:" + tmp;
				}
				
				if(!this.AllLanguages)
				{
					results[6, 0] = "Language:" + Truncate(this.Language.ToString(), 20);
					results[6, 1] = "Language:" + this.Language.ToString();
				}

				return results;
			}
						
			/// <summary>
			/// Builds one line joined with "; ". Unlike GetFilters, it adds nothing for AllRules,
			/// uses "Selected" and "Unselected" wording, and bases the language entry on the flags
			/// rather than on AllLanguages.
			/// </summary>
			public override string ToString()
			{
				StringBuilder content = new StringBuilder();
				
				if(this.Selected == SelectedRuleFilter.Selected)
				{
					content.Append("Rules:Selected");
				}
				else if(this.Selected == SelectedRuleFilter.Unselected)
				{
					content.Append("Rules:Unselected");
				}
				
				if(!string.IsNullOrEmpty(this.Id))
				{
					if(content.Length > 0) content.Append("; ");
					content.Append("Id:" + Truncate(this.Id, 8));
				}

				if(!string.IsNullOrEmpty(this.Name))
				{
					if(content.Length > 0) content.Append("; ");
					content.Append("Name:" + Truncate(this.Name, 15));
				}

				if(this.Severities != null && this.Severities.Length > 0)
				{
					if(this.Severities.Length != 1 || this.Severities[0] != "Any")
					{
						if(content.Length > 0) content.Append("; ");
						content.Append("Severity:" +
							Truncate(string.Join(",", this.Severities), 30));
					}
				}

				if(!this.AllScopes)
				{
					if(content.Length > 0) content.Append("; ");
					content.Append("Scope:" + Truncate(this.Scope.ToString(), 30));
				}

				if(!this.AllTargets)
				{
					if(content.Length > 0) content.Append("; ");
					content.Append("Target:" + Truncate(this.Target.ToString(), 30));
				}
				
				// The language text is added unless Language has both C and Cpp set without
				// CSharp. Only C gives an entry. C with Cpp gives none. C, Cpp and CSharp together
				// give one.
				if(this.Language != Languages.None)
				{
					if(((this.Language & Languages.C) != Languages.C) ||
						((this.Language & Languages.Cpp) != Languages.Cpp))
					{
						if(content.Length > 0) content.Append("; ");
						content.Append(Truncate(this.Language.ToString(), 20));
					}
					else if((this.Language & Languages.CSharp) == Languages.CSharp)
					{
						if(content.Length > 0) content.Append("; ");
						content.Append(Truncate(this.Language.ToString(), 20));
					}
				}

				return content.ToString();
			}
			
			/// <summary>
			/// Values shorter than size are returned unchanged. Otherwise the first size-3
			/// characters are trimmed and "..." is appended. For example, a 20-character name with
			/// size 15 becomes its first 12 characters plus "...", which is 15 characters. A value
			/// exactly size long is also shortened.
			/// </summary>
			private string Truncate(string value, int size)
			{
				if(value.Length < size)
				{
					return value;
				}
				else
				{
					return value.Substring(0, size - 3).Trim() + "...";
				}
			}
		}
		
		#endregion

		#region BorderlessWebBrowser

		/// <summary>
		/// Flips the WS_BORDER bit in the window style produced by the base control, so the hosted
		/// browser window is created without the thin-line border.
		/// </summary>
		private sealed class BorderlessWebBrowser : AxWebBrowser
		{
			private const int WS_BORDER = 0x00800000;

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.Style = cp.Style ^ WS_BORDER;
					return cp;
				}
			}
		}

		#endregion
	}
}
