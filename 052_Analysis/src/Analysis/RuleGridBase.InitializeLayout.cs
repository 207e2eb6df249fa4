using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Analysis
{
	internal abstract partial class RuleGridBase : global::Infragistics.Win.UltraWinGrid.UltraGrid
	{
		/// <summary>
		/// Runs on every InitializeLayout. The isReadOnly flag splits the work three ways. When it
		/// is already true, only a small repair pass runs. When it is false, a saved layout is
		/// tried first. The full column setup runs only when no saved layout could be loaded.
		/// </summary>
		protected virtual void HandleInitializeLayout(
		  object sender, 
		  global::Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			global::Infragistics.Win.UltraWinGrid.UltraGridLayout ultraGridLayout =
			  SingletonHolder043.Invoke(e);
			global::Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand = 
				SingletonHolder093.Invoke(InstanceHolder0123.Invoke(ultraGridLayout), 0);
			// This is the path for calls after a layout has been applied. It only patches Severity
			// and Languages. Every step is guarded because the layout or band may be incomplete at
			// this point.
			if (this.isReadOnly)
			{
				try
				{
					if (ultraGridLayout != null)
					{
						if (InstanceHolder0123.Invoke(ultraGridLayout) != null)
						{
							if (InstanceHolder0774.Invoke(InstanceHolder0123.Invoke(ultraGridLayout)) > 0 &&
								ultraGridBand != null)
							{
								if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
									"Severity"))
								{
									// The Severity column is reset to 80 only when its current
									// value, read through InstanceHolder0682, is below 5. A
									// collapsed column from a stored layout is restored, and any
									// larger user value is kept.
									if (InstanceHolder0682.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
										"Severity")) < 5)
									{
										Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
											"Severity"), 80);
									}
								}
								if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
									"Languages"))
								{
									SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
										"Languages"), true);
									StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
										"Languages"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
								}
							}
						}
					}
				}
				catch (global::System.Exception)
				{
				}
				return;
			}
			if (!this.isReadOnly)
			{
				// TryLoadLayout's result becomes the flag, so a successful load is remembered.
				// Later InitializeLayout calls then take the short repair path above instead of
				// rebuilding columns.
				this.isReadOnly = TryLoadLayout();
			}
			// A saved layout was just applied. Internal columns have to be hidden again here,
			// because the stored layout may show them or may have been saved before they existed.
			if (this.isReadOnly)
			{
				MatrixSentinel.Invoke(BandPropertyAccessor.Invoke(ultraGridBand), 
					SelfHolder077.Invoke(StaticHolder059.Invoke(ultraGridBand)));
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"SkipOnCheckAll"))
				{
					SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"SkipOnCheckAll"), true);
					StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"SkipOnCheckAll"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
				}
				// A layout that still holds DefaultCorrectionOptionIndex loses that column here.
				// It is replaced with SelectedCorrectionIndex, typed int and captioned "Action",
				// so the band matches what the full setup below creates.
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"DefaultCorrectionOptionIndex"))
				{
					SharedInstanceHolder102.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"DefaultCorrectionOptionIndex");
					global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn = 
						SingletonHolder011.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"SelectedCorrectionIndex", "Action");
					SingletonHolder1152.Invoke(ultraGridColumn, NibHolder.GetTypeFromHandle2(typeof(int).TypeHandle));
					// Convert.ToBoolean(1) is true, so the new column starts out hidden and out of
					// the column chooser, like the other internal columns.
					SharedInstanceHolder73.Invoke(ultraGridColumn, global::System.Convert.ToBoolean(1));
					StaticHolder017.Invoke(ultraGridColumn, global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
				}
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"ExclusionNote"))
				{
					SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"ExclusionNote"), true);
					StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"ExclusionNote"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
				}
				// The severity image list is filled only if SeverityImage already exists in the
				// loaded layout. Nothing creates the column on this path.
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"SeverityImage"))
				{
					PopulateSeverityValueList(ultraGridLayout, 
						SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"SeverityImage"));
				}
				// The custom comparer is not part of what the saved layout restores, so it is
				// attached again whenever LineNumber is present.
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"LineNumber"))
				{
					StaticHolder006.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"LineNumber"), new RuleGridBase.CellTextComparer());
				}
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"IsStyleCopRule"))
				{
					SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"IsStyleCopRule"), true);
					StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"IsStyleCopRule"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
				}
				// Languages may be absent from the band, so it is looked up before it is touched,
				// in all three paths.
				if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"Languages"))
				{
					SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"Languages"), true);
					StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
						"Languages"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
				}
				// The loaded layout is final apart from the repairs above. The defaults below
				// would overwrite what the user saved.
				return;
			}
			// From here on no saved layout exists, and the grid gets its default columns, widths,
			// captions and order.
			ApplyLayoutTheme(ultraGridLayout);
			Fixture.Call(this, true);
			SingletonHolder0982.Invoke(ultraGridLayout, 1);
			ColumnIntSetter.Invoke(ultraGridLayout, 1);
			// Each internal column is given true through SharedInstanceHolder73 and then excluded
			// from the column chooser. The user then has no way to bring it back. Columns given
			// false stay visible to the user.
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Name"), true);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Scopes"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Scopes"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Status"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Status"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Element"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Element"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"AutoCorrectionOptions"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"AutoCorrectionOptions"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"AvailableTargets"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"AvailableTargets"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Languages"))
			{
				SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"Languages"), true);
				StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"Languages"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			}
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Targets"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Targets"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemFullyQualifiedName"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemFullyQualifiedName"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			// Title, Category, Severity, ItemName, LineNumber, ItemType, File and Project are
			// passed false. They form the default visible set.
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"CanCorrect"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"CanCorrect"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"SkipOnCheckAll"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"SkipOnCheckAll"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"SelectedCorrectionIndex"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"SelectedCorrectionIndex"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ViolationDescription"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ViolationDescription"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"CorrectDescription"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"CorrectDescription"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			// ID, Author, Email and Url are passed true but are not excluded from the chooser, so
			// the user can still turn them on.
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID"), true);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project"), false);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author"), true);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email"), true);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url"), true);
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ExclusionNote"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ExclusionNote"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title")), global::Infragistics.Win.HAlign.Left);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title")), global::Infragistics.Win.VAlign.Middle);
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title")), "Violation");
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title"), 330);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title"), 50);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), 80);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), 20);
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity")), "Severity Name");
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity")), true);
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity")), global::Infragistics.Win.HAlign.Left);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity")), global::Infragistics.Win.VAlign.Middle);
			TicketTag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
			// Severity is set to true here and then set through ColumnHiddenSetter with
			// Convert.ToBoolean(0), which is false. The order of these two calls decides its final
			// state.
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), true);
			// The Severity column is disabled, so its cells cannot be edited even though it
			// carries a value list.
			InstanceHolder0783.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), global::Infragistics.Win.UltraWinGrid.Activation.Disabled);
			ColumnHiddenSetter.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), global::System.Convert.ToBoolean(0));
			SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"IsStyleCopRule"), true);
			StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"IsStyleCopRule"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			if (InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Languages"))
			{
				SharedInstanceHolder73.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"Languages"), true);
				StaticHolder017.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"Languages"), global::Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True);
			}
			// Every SeverityLevel enum value is read so the value list covers the whole enum. For
			// example, five enum members give num = 5 and up to five items.
			global::System.Array array = SingletonHolder099.Call(NibHolder.GetTypeFromHandle2(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel).TypeHandle));
			int num = ArrayLengthHelper.Invoke(array);
			global::Infragistics.Win.ValueList valueList = null;
			// The value list is built only when the layout has no "Severity" list yet. Otherwise
			// the existing list is taken, and that is what gets passed to Slag below.
			if (!InstanceHolder0282.Invoke(InstanceHolder053.Invoke(SingletonHolder043.Invoke(e)), 
				"Severity"))
			{
				valueList = ThistleHolder.Invoke(InstanceHolder053.Invoke(SingletonHolder043.Invoke(e)), 
					"Severity");
				// DisplayTextAndPicture makes each item show its text together with an image.
				NoticeMarker.Invoke(valueList, global::Infragistics.Win.ValueListDisplayStyle.DisplayTextAndPicture);
				for (int i = 0; i < num; i++)
				{
					global::TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute elementAttributeByName = 
						global::TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(NibHolder.GetTypeFromHandle2(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel).TypeHandle), 
						SelfHolder134.Invoke(StaticHolder123.Invoke(array, i)));
					// Enum values that lack an ElementAttribute are skipped, so the list can hold
					// fewer items than the enum has members.
					if (elementAttributeByName != null)
					{
						string strToAdd = elementAttributeByName.Text;
						// Each item's data value is the enum value boxed back into SeverityLevel,
						// and its display text is the attribute's Text.
						global::Infragistics.Win.ValueListItem valueListItem = SingletonHolder046.Invoke(NoticeHolder.Invoke(valueList), 
							global::System.Enum.ToObject(NibHolder.GetTypeFromHandle2(typeof(global::TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel).TypeHandle), 
							StaticHolder123.Invoke(array, i)), strToAdd);
					}
				}
			}
			else
			{
				valueList = ultraGridLayout.ValueLists["Severity"];
			}
			// This must run after the list is built, so the column receives a filled list on the
			// first layout.
			Slag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity"), valueList);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project"), 30);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project"), 140);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project")), true);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File"), 140);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File"), 30);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File")), true);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category")), global::Infragistics.Win.HAlign.Left);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category")), global::Infragistics.Win.VAlign.Middle);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category")), true);
			TicketTag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category"), global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName"), "g");
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName")), "Item");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName")), global::Infragistics.Win.HAlign.Left);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName"), 130);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName"), 30);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName")), true);
			// LineNumber sorts through CellTextComparer rather than the column's default
			// comparison.
			StaticHolder006.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber"), new RuleGridBase.CellTextComparer());
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber")), "Ln #");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber"), 80);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber"), 20);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber")), true);
			TicketTag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber"), global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID"), "g");
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID")), "ID");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID"), 80);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID"), 20);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID")), true);
			TicketTag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID"), global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), "g");
			InstanceHolder0853.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType")), "Type");
			// ItemType gets "Type" both as its caption and through SingletonHolder106.
			SingletonHolder106.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), "Type");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType")), global::Infragistics.Win.HAlign.Left);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), 80);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), 20);
			TicketTag.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType"), global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author"), 120);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author"), 120);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author")), true);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email"), 100);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email"), 100);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email")), true);
			SingletonHolder0342.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url"), "g");
			SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url")), global::Infragistics.Win.HAlign.Right);
			VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url")), global::Infragistics.Win.VAlign.Middle);
			Crate.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url"), 100);
			OasisSignal.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url"), 100);
			SingletonHolder110.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url")), true);
			// SeverityImage is added only if the band lacks it. Adding it a second time on a band
			// that already has the key would create a duplicate.
			if (!InstanceHolder0282.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"SeverityImage"))
			{
				global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn = 
					SingletonHolder011.Invoke(StaticHolder065.Invoke(ultraGridBand), 
					"SeverityImage", "Severity");
				// The new column is typed string. It is disabled and visible, and is centred on
				// both axes by two sets of alignment calls.
				SingletonHolder1152.Invoke(ultraGridColumn, NibHolder.GetTypeFromHandle2(typeof(string).TypeHandle));
				InstanceHolder0783.Invoke(ultraGridColumn, global::Infragistics.Win.UltraWinGrid.Activation.Disabled);
				ColumnHiddenSetter.Invoke(ultraGridColumn, global::System.Convert.ToBoolean(0));
				SharedInstanceHolder14.Invoke(ColumnAppearance.Invoke(ultraGridColumn), global::Infragistics.Win.HAlign.Center);
				VerticalAlignSetter.Invoke(ColumnAppearance.Invoke(ultraGridColumn), global::Infragistics.Win.VAlign.Middle);
				SelfHolder102.Invoke(ColumnAppearance.Invoke(ultraGridColumn), global::Infragistics.Win.HAlign.Center);
				StampMarker.Invoke(ColumnAppearance.Invoke(ultraGridColumn), global::Infragistics.Win.VAlign.Middle);
				TicketTag.Invoke(ultraGridColumn, global::Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand);
				SingletonHolder110.Invoke(SingletonHolder1212.Invoke(ultraGridColumn), true);
				InstanceHolder0723.Invoke(ultraGridColumn, global::Infragistics.Win.UltraWinGrid.ColumnStyle.Default);
				// The list is filled after the column's style is set to Default, so the list
				// settings come last.
				PopulateSeverityValueList(ultraGridLayout, ultraGridColumn);
			}
			// The visible order is set through InstanceHolder0882 with gapped numbers: 0, 1, 2, 3,
			// 4, 6, 8, 10, 18, 20 and so on. The gaps leave room for other columns to slot in
			// between without renumbering. Only the relative order of these numbers matters.
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemName")), 0);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"LineNumber")), 1);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ItemType")), 2);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ID")), 3);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Title")), 4);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Category")), 6);
			// SeverityImage (8) is placed just before Severity (10), so the icon appears beside
			// the severity text.
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand),
				"SeverityImage")), 8);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Severity")), 10);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"File")), 18);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Project")), 20);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"ViolationDescription")), 22);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Author")), 24);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Email")), 26);
			InstanceHolder0882.Invoke(SingletonHolder1212.Invoke(SelfHolder004.Invoke(StaticHolder065.Invoke(ultraGridBand), 
				"Url")), 28);
			// MatrixSentinel is called with the same arguments in the loaded-layout path, so both
			// paths end with this band setting in the same state.
			SharedInstanceHolder88.Invoke(ultraGridBand, true);
			MatrixSentinel.Invoke(BandPropertyAccessor.Invoke(ultraGridBand), 
				SelfHolder077.Invoke(StaticHolder059.Invoke(ultraGridBand)));
			ViewStyleSetter.Invoke(ultraGridLayout, 
				global::Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand);
			InstanceHolder0042.Invoke(ultraGridLayout, 
				global::Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy);
			InstanceHolder1113.Invoke(ultraGridLayout, 
				global::Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate);
			MarshHolder.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.DefaultableBoolean.True);
			// Row, cell and column selection are turned off with None, and only the one set
			// through Gauge allows Single. Together with RowSelect on cell click, this keeps the
			// grid to one selection at a time.
			SingletonHolder0042.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.SelectType.None);
			InstanceHolder0722.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.SelectType.None);
			QuotaSignal.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.SelectType.None);
			Gauge.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.SelectType.Single);
			// A header click sorts by that single column only.
			SingletonHolder0593.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle);
			InstanceHolder0492.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UIElementBorderStyle.Dotted);
			SharedInstanceHolder66.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UIElementBorderStyle.Dotted);
			SingletonHolder012.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.DefaultableBoolean.False);
			SingletonHolder068.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect);
			// Filtering is enabled for the band, and the filter mode covers all rows in the band.
			SelfHolder023.Invoke(FilterAccessor.Invoke(ErrorSentinel.Invoke(SelfHolder019.Invoke(ultraGridLayout))), 
				global::Infragistics.Win.DefaultableBoolean.True);
			InstanceHolder0194.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.AllowColSizing.Free);
			VaultTag.Invoke(ultraGridLayout, 
				global::Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted);
			InstanceHolder0573.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.RowFilterMode.AllRowsInBand);
			// The row selector header shows the column chooser button. This is why the internal
			// columns above are excluded from the chooser.
			InstanceHolder0793.Invoke(SelfHolder019.Invoke(ultraGridLayout), 
				global::Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton);
			// This is set on the layout of the grid this method runs on, taken from GridAccessor,
			// not on the ultraGridLayout from the event.
			StaticHolder011.Invoke(SelfHolder019.Invoke(GridAccessor.Call(this)), 
				global::Infragistics.Win.DefaultableBoolean.True);
			global::Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2;
			// This loop has to stay last so that it also covers SeverityImage and
			// SelectedCorrectionIndex, which are added above. Every column present at this point
			// gets the Transparent alpha.
			using (global::Infragistics.Win.UltraWinGrid.ColumnEnumerator enumerator = 
				SingletonHolder1243.Invoke(StaticHolder065.Invoke(ultraGridBand)))
			{
				while (StaticHolder122.Invoke(enumerator))
				{
					ultraGridColumn2 = InstanceHolder056.Invoke(enumerator);
					SingletonHolder122.Invoke(AppearanceAlphaGetter.Invoke(SingletonHolder1212.Invoke(ultraGridColumn2)), 
						global::Infragistics.Win.Alpha.Transparent);
				}
			}
		}
	}
}
