/*
 * Shows code metrics in a pivot grid whose fields come from one of three built-in report layouts
 * or from a saved XML layout, picked by the report name kept in the property service. RefreshGrid
 * rebuilds the fields for the current name, best-fits the count columns and expands the grouping
 * fields. Event handlers then supply the project-count total, the icons for row values and blank
 * text for zero cells, and they move the project and file counts in and out of the data area.
 * Custom cell drawing shades each value using the largest value in its group, and the
 * Normalization property picks the grouping level. Double-clicking a member, type or file opens
 * its source location.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.Data.PivotGrid;
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;
using TalreLio.CodeItRight.CodeMetrics;
using TalreLio.CodeItRight.Controls.Metrics;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// skinName holds the active report name and fallbackSkinName holds the folder that RefreshGrid
	/// searches for saved layouts; both are inherited from ThemedPivotGrid.
	/// </summary>
	internal sealed class MetricsReportGrid : ThemedPivotGrid
	{
		/// <summary>
		/// Grouping level that GetColumnSum reads on every cell draw. A value outside the four
		/// handled cases makes GetColumnSum return -1, so value cells keep the default drawing.
		/// </summary>
		private NormalizationBy normalizationBy;
		/// <summary>
		/// Assigned to ValueImages so that the indexes set in pivot1_FieldImageIndex refer to
		/// images in this list.
		/// </summary>
		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// No fields are built here, so RefreshGrid must run before the grid shows anything.
		/// configDir is the folder where layouts named "&lt;report name&gt;.xml" are looked up.
		/// </summary>
		public MetricsReportGrid(string configDir)
		{
			fallbackSkinName = configDir;

			// The service is cast and used with no null check, so a property service must be
			// registered before the grid is created. "Member Metrics" is passed as the default
			// report name.
			IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			skinName = service.GetProperty("MetricsDefaultReportName", "Member Metrics");

			// Totals and data headers are switched on once here and apply to every layout that
			// RefreshGrid builds.
			OptionsView.ShowColumnGrandTotals = true;
			OptionsView.ShowColumnTotals = true;
			OptionsView.ShowRowGrandTotals = true;
			OptionsView.ShowRowTotals = true;
			OptionsView.ShowDataHeaders = true;

			Appearance.FieldValue.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
			
			this.FieldValueImageIndex += new DevExpress.XtraPivotGrid.PivotFieldImageIndexEventHandler(pivot1_FieldImageIndex);

			// These handlers cover the per-record type counts, the blanking of zeros, the
			// project-count total and the gradient cell drawing.
			this.CustomUnboundFieldData += new DevExpress.XtraPivotGrid.CustomFieldDataEventHandler(pivot1_CustomFieldData);
			this.CustomCellDisplayText += new DevExpress.XtraPivotGrid.PivotCellDisplayTextEventHandler(pivot1_CustomCellDisplayText);
			this.CustomSummary += new DevExpress.XtraPivotGrid.PivotGridCustomSummaryEventHandler(pivot1_CustomSummary);
			this.CustomDrawCell += new DevExpress.XtraPivotGrid.PivotCustomDrawCellEventHandler(pivot1_CustomDrawCell);

			this.DoubleClick += new EventHandler(pivot1_DoubleClick);
			// Fires when the user drags a field to another area, and lets the solution and project
			// fields toggle their matching count columns.
			this.FieldAreaChanged += new PivotFieldEventHandler(pivot1_FieldAreaChanged);

			this.imageList = ClassIconService.Images;
			this.ValueImages = imageList;

			ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (theme != null)
			{
				// The handler is removed again in Dispose, so the theme service's event does not
				// go on referencing a disposed grid.
				theme.ThemeChanged += HandleSkinChanged;
			}
		}

		/// <summary>
		/// The setter calls Refresh so every cell is redrawn with maxima taken at the new grouping
		/// level.
		/// </summary>
		public NormalizationBy Normalization
		{
			get
			{
				return normalizationBy;
			}
			set
			{
				normalizationBy = value;
				Refresh();
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			// The theme service is looked up again rather than stored, and the handler is detached
			// only if the service is still registered.
			ThemeService service = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (service != null)
			{
				service.ThemeChanged -= HandleSkinChanged;
			}
		}

		/// <summary>
		/// Stores the current report name under the same key the constructor reads, so the next
		/// grid created opens with this report.
		/// </summary>
		public override void OnSkinNameChanged()
		{
			IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			service.SetProperty("MetricsDefaultReportName", skinName);
		}
		
		/// <summary>
		/// Finds the active layout from marker fields: 2 when the comment-lines field exists ("Code
		/// Metrics"), 1 for depth of inheritance ("Type Metrics"), 0 for cyclomatic complexity
		/// ("Member Metrics"), and -1 otherwise. The checks run in that order, so a restored XML
		/// layout holding both the comment-lines and complexity fields returns 2.
		/// </summary>
		internal int GetDetailLevel()
		{
			PivotGridFieldCollection fields = Fields;
			
			if (fields != null)
			{
				PivotGridField commented = fields["commentedLinesCountField"];
			
				if (commented != null)
				{
					return 2;
				}
				else
				{
					PivotGridField inheritanceField = fields["depthOfInheritanceField"];
					
					if (inheritanceField != null)
					{
						return 1;
					}
					else
					{
						PivotGridField complexityField = fields["cyclomaticComplexityField"];
						
						if (complexityField != null)
						{
							return 0;
						}
					}
				}
			}
	
			return -1;
		}
		
		/// <summary>
		/// Best-fits the count columns of the current layout. Projects, files and types counts are
		/// fitted in whatever area they sit, while every other count is fitted only when it is in
		/// the data area. A name the layout lacks yields null and is skipped.
		/// </summary>
		internal void AddCountFields()
		{
			PivotGridFieldCollection fields = Fields;
			
			if (fields != null)
			{
				PivotGridField projsCount = fields["projectsCountField"];
				if (projsCount != null)
				{
					BestFit(projsCount);
				}

				PivotGridField filesCount = fields["filesCountField"];
				if (filesCount != null)
				{
					BestFit(filesCount);
				}

				PivotGridField typesCount = fields["typesCountField"];
				if (typesCount != null)
				{
					BestFit(typesCount);
				}
				
				PivotGridField linesOfCodeCount = fields["codeLinesCountField"];
				if (linesOfCodeCount != null)
				{
					if (linesOfCodeCount.Area == PivotArea.DataArea)
					{
						BestFit(linesOfCodeCount);
					}
				}
				
				PivotGridField linesCount = fields["linesCountField"];
				if (linesCount != null)
				{
					if (linesCount.Area == PivotArea.DataArea)
					{
						BestFit(linesCount);
					}
				}

				PivotGridField linesOfCode = fields["linesOfCodeField"];
				if (linesOfCode != null)
				{
					if (linesOfCode.Area == PivotArea.DataArea)
					{
						BestFit(linesOfCode);
					}
				}

				PivotGridField statementsCount = fields["statementsCountField"];
				if (statementsCount != null)
				{
					if (statementsCount.Area == PivotArea.DataArea)
					{
						BestFit(statementsCount);
					}
				}
				
				PivotGridField localsCount = fields["localsCountField"];
				if (localsCount != null)
				{
					if (localsCount.Area == PivotArea.DataArea)
					{
						BestFit(localsCount);
					}
				}
				
				PivotGridField fieldsCount = fields["fieldsCountField"];
				if (fieldsCount != null)
				{
					if (fieldsCount.Area == PivotArea.DataArea)
					{
						BestFit(fieldsCount);
					}
				}
				
				PivotGridField methodsCount = fields["methodsCountField"];
				if (methodsCount != null)
				{
					if (methodsCount.Area == PivotArea.DataArea)
					{
						BestFit(methodsCount);
					}
				}
				
				PivotGridField propertiesCount = fields["propertiesCountField"];
				if (propertiesCount != null)
				{
					if (propertiesCount.Area == PivotArea.DataArea)
					{
						BestFit(propertiesCount);
					}
				}
				
				PivotGridField eventsCount = fields["eventsCountField"];
				if (eventsCount != null)
				{
					if (eventsCount.Area == PivotArea.DataArea)
					{
						BestFit(eventsCount);
					}
				}
				
				PivotGridField nestedTypesCount = fields["nestedTypesCountField"];
				if (nestedTypesCount != null)
				{
					if (nestedTypesCount.Area == PivotArea.DataArea)
					{
						BestFit(nestedTypesCount);
					}
				}	

				PivotGridField emptyLinesCount = fields["emptyLinesCountField"];
				if (emptyLinesCount != null)
				{
					if (emptyLinesCount.Area == PivotArea.DataArea)
					{
						BestFit(emptyLinesCount);
					}
				}
				
				PivotGridField commentedLinesCount = fields["commentedLinesCountField"];
				if (commentedLinesCount != null)
				{
					if (commentedLinesCount.Area == PivotArea.DataArea)
					{
						BestFit(commentedLinesCount);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds every field and group from scratch for skinName. The window lock wraps the
		/// whole rebuild and is released in the finally block, so an exception cannot leave the
		/// window frozen. Field changes are batched between BeginUpdate and EndUpdate, and
		/// AddCountFields runs only after EndUpdate.
		/// </summary>
		public override void RefreshGrid(bool lockWindow, bool addCountFields)
		{
			if (lockWindow)
			{
				// Win32 LockWindowUpdate stops the window from repainting until it is called again
				// with IntPtr.Zero.
				NativeMethods.LockWindowUpdate(Handle);
			}

			try
			{
				BeginUpdate();
				try
				{
					Fields.Clear();
					Groups.Clear();

					// The three built-in report names build fixed layouts in code, and any other
					// non-empty name is treated as the name of a saved XML layout.
					switch (skinName)
					{
						case "Code Metrics":
						{
							AddRowField(CreateField("Solution", "Solution", "solutionField", PivotArea.RowArea, 1, 120));
							AddRowField(CreateField("Project", "Project", "projectField", PivotArea.RowArea, 2, 120));
							AddRowField(CreateField("File", "File", "fileField", PivotArea.RowArea, 3, 150));

							// The data area indexes of this layout start at 3, which leaves
							// indexes 1 and 2 free for the projects and files counts that
							// pivot1_FieldAreaChanged moves into the data area.
							PivotGridField typesCount = CreateField("Types", "Types", "typesCountField", PivotArea.DataArea, 3, 110);
							// GrandTotalText is the caption shown on this field's grand total.
							typesCount.GrandTotalText = "Types";
							Fields.Add(typesCount);

							PivotGridField codeLinesCount = CreateField("Code Lines", "CodeLines", "codeLinesCountField", PivotArea.DataArea, 4, 110);
							codeLinesCount.GrandTotalText = "Code Lines";
							AddSumField(codeLinesCount);

							PivotGridField linesCount = CreateField("Lines", "Lines", "linesCountField", PivotArea.DataArea, 5, 110);
							linesCount.GrandTotalText = "Lines";
							AddSumField(linesCount);

							PivotGridField emptyLinesCount = CreateField("Empty Lines", "EmptyLines", "emptyLinesCountField", PivotArea.DataArea, 6, 130);
							emptyLinesCount.GrandTotalText = "Empty Lines";
							AddSumField(emptyLinesCount);

							PivotGridField commentedLinesCount = CreateField("Comment Lines", "CommentedLines", "commentedLinesCountField", PivotArea.DataArea, 7, 140);
							commentedLinesCount.GrandTotalText = "Comment Lines";
							AddSumField(commentedLinesCount);
							break;
						}
						case "Member Metrics":
						{
							AddRowField(CreateField("Project", "Project", "projectField", PivotArea.RowArea, 1, 120));
							AddRowField(CreateField("Namespace", "Namespace", "namespaceField", PivotArea.RowArea, 2, 120));
							AddRowField(CreateField("Type", "Type", "typeField", PivotArea.RowArea, 3, 120));
							AddRowField(CreateField("Member", "Member", "memberField", PivotArea.RowArea, 4, 150));

							AddSumField(CreateField("Cyclomatic Complexity", "CyclomaticComplexity", "cyclomaticComplexityField", PivotArea.DataArea, 1, 120));
							AddSumField(CreateField("Lines of Code", "LinesOfCode", "linesOfCodeField", PivotArea.DataArea, 2, 110));
							AddSumField(CreateField("Statements", "StatementsCount", "statementsCountField", PivotArea.DataArea, 3, 110));
							AddSumField(CreateField("Locals", "LocalsCount", "localsCountField", PivotArea.DataArea, 4, 110));
							break;
						}
						case "Type Metrics":
						{
							AddRowField(CreateField("Project", "Project", "projectField", PivotArea.RowArea, 1, 120));
							AddRowField(CreateField("Namespace", "Namespace", "namespaceField", PivotArea.RowArea, 2, 120));
							AddRowField(CreateField("Type", "Type", "typeField", PivotArea.RowArea, 3, 150));

							AddSumField(CreateField("Depth of Inheritance", "DepthOfInheritance", "depthOfInheritanceField", PivotArea.DataArea, 1, 80));
							AddSumField(CreateField("Fields", "FieldsCount", "fieldsCountField", PivotArea.DataArea, 2, 110));
							AddSumField(CreateField("Methods", "MethodsCount", "methodsCountField", PivotArea.DataArea, 3, 110));
							AddSumField(CreateField("Properties", "PropertiesCount", "propertiesCountField", PivotArea.DataArea, 4, 110));
							AddSumField(CreateField("Events", "EventsCount", "eventsCountField", PivotArea.DataArea, 5, 110));
							AddSumField(CreateField("Nested Types", "NestedTypesCount", "nestedTypesCountField", PivotArea.DataArea, 6, 110));
							break;
						}
						default:
						{
							// A null or empty name leaves the grid with no fields at all.
							if (skinName != null && skinName.Length > 0)
							{
								// The data source is detached before the full layout is restored
								// from XML.
								DataSource = null;

								string layoutFile = Path.Combine(fallbackSkinName, skinName + ".xml");
								// A missing layout file is not an error: the grid simply stays
								// empty.
								if (File.Exists(layoutFile))
								{
									try
									{
										RestoreLayoutFromXml(layoutFile, OptionsLayoutBase.FullLayout);
									}
									catch (Exception ex)
									{
										// A layout that fails to load is logged and not rethrown,
										// so the refresh finishes with whatever state the restore
										// left behind.
										IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
										exceptionService.LogExceptionHandler(ex);
									}
								}
							}
							break;
						}
					}

					// Runs for every layout, including a restored one, while updates are still
					// batched.
					ApplySkinColors();
				}
				finally
				{
					EndUpdate();
				}

				if (addCountFields)
				{
					// Column widths are fitted only after EndUpdate has applied the new fields.
					AddCountFields();
				}
			}
			finally
			{
				if (lockWindow)
				{
					NativeMethods.LockWindowUpdate(IntPtr.Zero);
				}
			}

			// AddRowField built the grouping fields collapsed, and here they are expanded after
			// the rebuild. A name the current layout lacks gives null, which ExpandField ignores.
			PivotGridFieldCollection fields = Fields;
			if (fields != null)
			{
				ExpandField(fields["solutionField"]);
				ExpandField(fields["projectField"]);
				ExpandField(fields["fileField"]);
				ExpandField(fields["namespaceField"]);
				ExpandField(fields["typeField"]);
				ExpandField(fields["memberField"]);
			}
		}

		/// <summary>
		/// caption is the header text, fieldName binds the field to its data column, and name is
		/// the key that every Fields["..."] lookup in this class uses.
		/// </summary>
		private static PivotGridField CreateField(string caption, string fieldName, string name, PivotArea area, int areaIndex, int width)
		{
			PivotGridField field = new PivotGridField();
			field.Width = width;
			field.Area = area;
			field.AreaIndex = areaIndex;
			field.Caption = caption;
			field.FieldName = fieldName;
			field.Name = name;
			return field;
		}

		/// <summary>
		/// Row fields start collapsed in their group, and RefreshGrid expands them at its end.
		/// </summary>
		private void AddRowField(PivotGridField field)
		{
			field.ExpandedInFieldsGroup = false;
			Fields.Add(field);
		}

		/// <summary>
		/// Data fields added this way total their values with Sum.
		/// </summary>
		private void AddSumField(PivotGridField field)
		{
			field.SummaryType = PivotSummaryType.Sum;
			Fields.Add(field);
		}

		private static void ExpandField(PivotGridField field)
		{
			if (field != null)
			{
				field.ExpandedInFieldsGroup = true;
			}
		}

		/// <summary>
		/// Gives typesCountField the value 1 for each record, so summing it counts records: a group
		/// built from three records shows 3.
		/// </summary>
		private void pivot1_CustomFieldData(object sender, CustomFieldDataEventArgs e)
		{
			if (e.Field.Name == "typesCountField")
			{
				e.Value = 1;
			}
		}

		/// <summary>
		/// Moving the solution field toggles the projects count between a hidden filter field and
		/// visible data column 1, and moving the project field does the same for the files count at
		/// column 2. The toggle happens on any area change of those fields, whatever the target
		/// area. The count fields after the toggled one are renumbered 3 to 7 so their order stays
		/// fixed, and they are used with no null check, so they must exist whenever the toggled
		/// field does.
		/// </summary>
		private void pivot1_FieldAreaChanged(object sender, PivotFieldEventArgs e)
		{
			PivotGridFieldCollection fields = Fields;
			
			if (fields != null)
			{
				PivotGridField projsCount = fields["projectsCountField"];
				PivotGridField filesCount = fields["filesCountField"];
				PivotGridField typesCount = fields["typesCountField"];
				PivotGridField codeLinesCount = fields["codeLinesCountField"];
				PivotGridField linesCount = fields["linesCountField"];
				PivotGridField emptyLinesCount = fields["emptyLinesCountField"];
				PivotGridField commentedLinesCount = fields["commentedLinesCountField"];

				if (e.Field.Name == "solutionField")
				{
					if (projsCount != null)
					{
						if (projsCount.Area == PivotArea.FilterArea)
						{
							projsCount.Area = PivotArea.DataArea;
							projsCount.AreaIndex = 1;
							
							filesCount.AreaIndex = 2;
							typesCount.AreaIndex = 3;
							codeLinesCount.AreaIndex = 4;
							linesCount.AreaIndex = 5;
							emptyLinesCount.AreaIndex = 6;
							commentedLinesCount.AreaIndex = 7;

							projsCount.Visible = true;
						}
						else
						{
							projsCount.Area = PivotArea.FilterArea;
							projsCount.Visible = false;
						}
					}
				}
				else if (e.Field.Name == "projectField")
				{
					if (filesCount != null)
					{
						if (filesCount.Area == PivotArea.FilterArea)
						{
							filesCount.Area = PivotArea.DataArea;
							filesCount.AreaIndex = 2;
							typesCount.AreaIndex = 3;
							codeLinesCount.AreaIndex = 4;
							linesCount.AreaIndex = 5;
							emptyLinesCount.AreaIndex = 6;
							commentedLinesCount.AreaIndex = 7;

							filesCount.Visible = true;
						}
						else
						{
							filesCount.Area = PivotArea.FilterArea;
							filesCount.Visible = false;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Icons are set only for value headers, not for totals. A solution uses the icon for the
		/// ".SLN" extension, a project and a file use the icon for their file name, a namespace
		/// always gets ReferenceKind, and types and members get an icon for their kind.
		/// </summary>
		private void pivot1_FieldImageIndex(object sender, PivotFieldImageIndexEventArgs e)
		{
			if (e.ValueType == PivotGridValueType.Value)
			{
				if (e.Field == Fields["solutionField"])
				{
					e.ImageIndex = ClassIconService.GetFileImageIndex("solution.SLN");
				}
				else if (e.Field == Fields["projectField"])
				{
					PivotGridField field = e.Field;
					// A value that is not a ProjectWrapper, or one with no project, keeps its
					// default image index.
					ProjectWrapper wrapper = e.GetFieldValue(field) as ProjectWrapper;
					
					if (wrapper != null)
					{
						if (wrapper.Project != null)
						{
							e.ImageIndex = ClassIconService.GetFileImageIndex(wrapper.Project.FileName);
						}
					}
				}
				else if (e.Field == Fields["fileField"])
				{
					e.ImageIndex = ClassIconService.GetFileImageIndex(e.Value.ToString());
				}
				else if (e.Field == Fields["namespaceField"])
				{
					e.ImageIndex = ClassIconService.ReferenceKind;
				}
				else if (e.Field == Fields["typeField"])
				{
					PivotGridField field = e.Field;
					TypeWrapper wrapper = e.GetFieldValue(field) as TypeWrapper;
					
					if (wrapper != null)
					{
						e.ImageIndex = ClassIconService.GetKind(wrapper.Type);
					}
				}
				else if (e.Field == Fields["memberField"])
				{
					PivotGridField field = e.Field;
					MemberWrapper wrapper = e.GetFieldValue(field) as MemberWrapper;
					
					if (wrapper != null)
					{
						e.ImageIndex = ClassIconService.GetKind(wrapper.Member);
					}
				}
			}
		}
		
		/// <summary>
		/// Blanks only cells whose whole text is "0", so texts such as "10" or "0.5" are left
		/// unchanged.
		/// </summary>
		private void pivot1_CustomCellDisplayText(object sender, PivotCellDisplayTextEventArgs e)
		{
			if (e.DisplayText.Length == 1)
			{
				if (e.DisplayText == "0")
				{
					e.DisplayText = "";
				}
			}
		}

		/// <summary>
		/// A projects-count cell shows the number of projects in the open solution and not a count
		/// for its own group, so every such cell shows the same number. With no open solution, the
		/// default summary stays.
		/// </summary>
		private void pivot1_CustomSummary(object sender, PivotGridCustomSummaryEventArgs e)
		{
			if (e.DataField != null)
			{
				if (e.DataField.Name == "projectsCountField")
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
					
					TalreLio.CodeObjectModel.Reflection.ISolution solution = projectService.CurrentOpenSolution;

					if (solution != null)
					{
						ProjectListDictionary projects = solution.Projects;
						
						if (projects != null)
						{
							e.CustomValue = projects.Count;
						}
					}
				}
			}
		}

		/// <summary>
		/// Value cells are shaded against the largest value in their group, and all other cells,
		/// such as totals and headers, are always drawn with a bold caption. For example, with Type
		/// normalization and member values 4, 9 and 2 under one type, each of those cells gets 9 as
		/// columnSum and is drawn by DrawGradientHeader with its own text.
		/// </summary>
		private void pivot1_CustomDrawCell(object sender, PivotCustomDrawCellEventArgs e)
		{
			e.Handled = false;

			if (e.ValueType == PivotGridValueType.Value)
			{
				int columnSum = GetColumnSum(e);
				int testLimit = 0;

				if (e.DisplayText != null)
				{
					if (e.DisplayText.Length > 0)
					{
						if (e.DisplayText[0] == '$')
						{
							try
							{
								// A text that fails to convert is ignored and leaves testLimit at
								// 0.
								testLimit = Convert.ToInt32(e.DisplayText, CultureInfo.CurrentCulture);
							}
							catch (Exception)
							{}
						}
					}
				}
				
				// A group maximum of 0, or -1 for an unhandled normalization level, leaves the
				// cell to the default drawing.
				if (columnSum > 0 && columnSum >= testLimit)
				{
					ThemedPivotGrid.DrawGradientHeader(e.GraphicsCache, e.Appearance, e.Bounds, columnSum, testLimit, e.DisplayText, Color.LightSteelBlue, Color.White);
					e.Handled = true;
				}
			}
			else
			{
				ThemedPivotGrid.DrawBoldCaption(e.GraphicsCache, e.Appearance, e.Bounds, e.DisplayText);
				e.Handled = true;
			}
		}
		
		/// <summary>
		/// Maps the normalization level to a grouping field and the lower fields whose rows sit
		/// under it, then returns the maximum that GetMaxValue finds. The result is -1 when the
		/// level matches no case.
		/// </summary>
		private int GetColumnSum(PivotCustomDrawCellEventArgs e)
		{
			PivotGridField memberField = Fields["memberField"];
			PivotGridField typeField = Fields["typeField"];
			PivotGridField namespaceField = Fields["namespaceField"];
			PivotGridField fileField = Fields["fileField"];
			PivotGridField projectField = Fields["projectField"];
			PivotGridField solutionField = Fields["solutionField"];
			
			int columnIndex = e.ColumnIndex;
			int rowIndex = e.RowIndex;
			int maxValue = -1;

			switch (normalizationBy)
			{
				case NormalizationBy.Type:
				{
					maxValue = GetMaxValue(typeField, new PivotGridField[]{memberField}, columnIndex, rowIndex);
					break;
				}
				case NormalizationBy.Namespace:
				{
					maxValue = GetMaxValue(namespaceField, new PivotGridField[]{typeField, memberField}, columnIndex, rowIndex);
					break;
				}
				case NormalizationBy.Project:
				{
					maxValue = GetMaxValue(projectField, new PivotGridField[]{fileField, namespaceField, typeField, memberField}, columnIndex, rowIndex);
					break;
				}
				case NormalizationBy.Solution:
				{
					maxValue = GetMaxValue(solutionField, new PivotGridField[]{projectField, fileField}, columnIndex, rowIndex);
					break;
				}
			}

			return maxValue;
		}

		/// <summary>
		/// Returns 0 unless the grouping field is in the row area and the cell's DataField is one
		/// of the listed lower fields. Otherwise it moves up to the group's first row, then scans
		/// down, keeping the largest non-total value. It stops at the total row of the grouping
		/// field or where GetCellInfo returns null. For example, with member rows 3 to 5 holding 4,
		/// 9 and 2 and the type total at row 6, starting at row 4 gives 9.
		/// </summary>
		private int GetMaxValue(PivotGridField field, PivotGridField[] reversedlist, int columnIndex, int rowIndex)
		{
			int maxValue = 0;

			if (field != null)
			{
				if (field.Area == PivotArea.RowArea)
				{
					PivotGridCells cells = Cells;
					if (cells != null)
					{
						PivotCellEventArgs cellEvent = cells.GetCellInfo(columnIndex, rowIndex);
						
						if (cellEvent != null && reversedlist != null)
						{
							if (Array.IndexOf(reversedlist, cellEvent.DataField) >= 0)
							{
								rowIndex = GetFirstRelationItemRowIndex(field, cells, reversedlist, columnIndex, rowIndex);

								if (rowIndex != -1)
								{
									cellEvent = cells.GetCellInfo(columnIndex, rowIndex);
									
									while (cellEvent != null)
									{
										if (cellEvent.ValueType == PivotGridValueType.Total)
										{
											if (cellEvent.DataField == field)
											{
												break;
											}
										}
										
										if (cellEvent.ValueType != PivotGridValueType.Total)
										{
											// Convert.ToInt32 turns a null cell value into 0, so
											// empty cells never raise the maximum.
											int cValue = Convert.ToInt32(cellEvent.Value);
											
											if (cValue > maxValue)
											{
												maxValue = cValue;
											}
										}
										
										cellEvent = cells.GetCellInfo(columnIndex, ++rowIndex);
									}
								}
							}
						}
					}
				}
			}

			return maxValue;
		}

		/// <summary>
		/// Walks upward while each cell's DataField is in the list and returns the row just below
		/// the first one outside it. When the walk runs past the top and GetCellInfo returns null,
		/// it steps back one row to the last valid row. For example, starting at row 4 with row 2
		/// outside the list, it returns 3. A rowIndex of 0 or less is returned unchanged.
		/// </summary>
		private int GetFirstRelationItemRowIndex(PivotGridField field, PivotGridCells cells, PivotGridField[] reversedList, int columnIndex, int rowIndex)
		{
			if (rowIndex > 0)
			{
				PivotCellEventArgs cellEvent = cells.GetCellInfo(columnIndex, rowIndex);
				if (cellEvent != null)
				{
					if (reversedList != null)
					{
						if (Array.IndexOf(reversedList, cellEvent.DataField) >= 0)
						{
							while (cellEvent != null)
							{
								if (Array.IndexOf(reversedList, cellEvent.DataField) == -1)
								{
									return ++rowIndex;
								}
								
								cellEvent = cells.GetCellInfo(columnIndex, --rowIndex);
							}
							
							if (cellEvent == null)
							{
								rowIndex++;
							}
						}
					}
				}
			}
			
			return rowIndex;
		}
		
		private void pivot1_DoubleClick(object sender, EventArgs e)
		{
			// The event carries no position, so the screen mouse position is converted to client
			// coordinates for the hit test.
			System.Drawing.Point p = Control.MousePosition;
			Point cp = PointToClient(p);
			
			PivotGridHitInfo hitInfo = CalcHitInfo(cp);

			switch (hitInfo.HitTest)
			{
				case DevExpress.XtraPivotGrid.PivotGridHitTest.Cell:
				{
					PivotCellEventArgs cell = hitInfo.CellInfo;
					
					if (cell != null)
					{
						// Only data cells of the member, type or file fields open something, and
						// each passes its own field value.
						if (cell.DataField == Fields["memberField"])
						{
							OpenRowItem(cell.GetFieldValue(cell.DataField));
						}
						else if (cell.DataField == Fields["typeField"])
						{
							OpenRowItem(cell.GetFieldValue(cell.DataField));
						}
						else if (cell.DataField == Fields["fileField"])
						{
							OpenRowItem(cell.GetFieldValue(cell.DataField));
						}
					}
				
					break;
				}
				case DevExpress.XtraPivotGrid.PivotGridHitTest.Value:
				{
					PivotFieldValueEventArgs fieldValue = hitInfo.ValueInfo;
					
					if (fieldValue != null)
					{
						// Row and column header values are passed straight on, and OpenRowItem
						// ignores values that are not one of its wrapper types.
						OpenRowItem(fieldValue.Value);
					}
					
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// Tries the item as a member, then as a type, then as a file, and the first match with a
		/// project file opens that file and returns. When there is no region, -1 is passed for line
		/// and column. A null or unrecognised item opens nothing.
		/// </summary>
		private void OpenRowItem(object item)
		{
			MemberWrapper memberWrapper = item as MemberWrapper;
			if (memberWrapper != null)
			{
				IMember member = memberWrapper.Member;
				if (member != null)
				{
					IProjectFile projectFile = member.ProjectFile;
					IRegion region = member.Region;

					if (projectFile != null)
					{
						GoToRuleCommand.OpenFileAndSelectLocation(projectFile.FullName, region != null ? region.StartLine : -1, region != null ? region.StartColumn : -1);
						return;
					}
				}
			}

			TypeWrapper typeWrapper = item as TypeWrapper;
			if (typeWrapper != null)
			{
				IClassInterface type = typeWrapper.Type;
				
				if (type != null)
				{
					if (type.TypeDeclarations != null)
					{
						if (type.TypeDeclarations.Count > 0)
						{
							// A type with several declarations, such as a partial type, opens at
							// its first declaration only.
							ITypeDeclaration declaration = type.TypeDeclarations.FirstDeclaration;
							if (declaration != null)
							{
								IProjectFile projectFile = declaration.ProjectFile;
								IRegion region = declaration.Region;

								if (projectFile != null)
								{
									GoToRuleCommand.OpenFileAndSelectLocation(projectFile.FullName, region != null ? region.StartLine : -1, region != null ? region.StartColumn : -1);
									return;
								}
							}
						}
					}
				}
			}

			FileWrapper fileWrapper = item as FileWrapper;
			if (fileWrapper != null)
			{
				IProjectFile projectFile = fileWrapper.ProjectFile;
				
				if (projectFile != null)
				{
					GoToRuleCommand.OpenFileAndSelectLocation(projectFile.FullName, -1, -1);
					return;
				}
			}
		}
	}
}
