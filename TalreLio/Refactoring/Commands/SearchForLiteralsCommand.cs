/*
 * Gathers the source regions where a literal's value occurs, keyed by project file full name, for
 * a refactoring search. Run accepts only a literal whose parent is a member of a class or
 * interface. It then either records just that literal's own region or scans the literals of every
 * constant, field, method, property, operator, event and indexer of that type. The type is
 * deserialized before the scan and cleaned up in a finally block.
 */
using TalreLio.Refactoring;
using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
	public sealed class SearchForLiteralsCommand : AbstractSearchCommand
	{
		#region Fields

		/// <summary>
		/// Literal being searched for; its value is the match key, and its parent member's project
		/// sets case sensitivity.
		/// </summary>
		private ILiteral _literal;
		/// <summary>
		/// True scans every member kind of the enclosing type for equal literals; false records
		/// only the original literal's region.
		/// </summary>
		private bool _updateLiteralsInEnclosedType;

		#endregion

		#region Constructor and Destructor

		public SearchForLiteralsCommand(IProjectFile projectFile, ILiteral literal, IProgressMonitor pm, bool updateLiteralsInEnclosedType)
		{
			_currentProjectFile = projectFile;
			_literal = literal;
			_pm = pm;
			_updateLiteralsInEnclosedType = updateLiteralsInEnclosedType;
		}

		#endregion

		/// <summary>
		/// Results of the last Run; each Run starts by replacing this with a new empty dictionary.
		/// </summary>
		public ProjectFileSortedRegionsDictionary ProjectFileSortedRegions
		{
			get
			{
				return _projectFileRegions;
			}
		}

		public override void Run()
		{
			// create a new hashtable
			_projectFileRegions = new ProjectFileSortedRegionsDictionary();
			// If the parent is not an IMember, or that member's parent is not an IClassInterface,
			// Run ends leaving the dictionary empty.
			IMember member = _literal.Parent as IMember;

			if (member != null)
			{
				IClassInterface classType = member.Parent as IClassInterface;

				if (classType != null)
				{
					try
					{
						// Paired with CleanupType in the finally block, so the type is released
						// even when a search throws.
						DeserializeType(classType);

						if (_updateLiteralsInEnclosedType)
						{
							int count;
							ConstantCollection constants = classType.Constants;

							count = constants.Count;
							for (int i = 0; i < count; i++)
							{
								IConstant constant = constants[i];
								SearchForLiteralInLiterals(constant.Literals);
							}


							// search for Literals in the class's fields
							FieldCollection fields = classType.Fields;

							count = fields.Count;
							for (int i = 0; i < count; i++)
							{
								IField field = fields[i];

								SearchForLiteralInLiterals(field.Literals);
							}


							// search for Literals in the class's methods.
							MethodCollection methods = classType.Methods;

							count = methods.Count;
							for (int i = 0; i < count; i++)
							{
								IMethod method = methods[i];

								SearchForLiteralInLiterals(method.Literals);
							}


							// search for Literals in the class's properties
							PropertyCollection properties = classType.Properties;

							count = properties.Count;
							for (int i = 0; i < count; i++)
							{
								IProperty property = properties[i];

								SearchForLiteralInLiterals(property.Literals);
							}


							// search for Literals in the class's operators
							OperatorCollection operators = classType.Operators;

							count = operators.Count;
							for (int i = 0; i < count; i++)
							{
								IOperator op = operators[i];

								SearchForLiteralInLiterals(op.Literals);
							}


							// search for Literals in the class's events
							EventCollection events = classType.Events;

							count = events.Count;
							for (int i = 0; i < count; i++)
							{
								IEvent evt = events[i];

								SearchForLiteralInLiterals(evt.Literals);
							}


							// search for Literals in the class's inderxers
							IndexerCollection indexers = classType.Indexers;

							count = indexers.Count;
							for (int i = 0; i < count; i++)
							{
								IIndexer indexer = indexers[i];

								SearchForLiteralInLiterals(indexer.Literals);
							}
						}
						else
						{
							// Only the selected literal is reported, filed under the project file
							// passed to the constructor.
							RegionCollection regions = new RegionCollection(1);
							regions.Add(_literal.Region);
							ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions(_currentProjectFile, regions);
							_projectFileRegions.Add(_currentProjectFile.FullName, sortedRegions);
						}
					}
					finally
					{
						CleanupType(classType);
					}
				}
			}
		}

		/// <summary>
		/// Adds one single-region entry per matching literal, keyed by the full name of the file
		/// holding that literal's member. Literals whose parent is not an IMember are skipped.
		/// </summary>
		private void SearchForLiteralInLiterals(LiteralCollection literals)
		{
			IMember m1 = _literal.Parent as IMember;

			for (int i = 0, count = literals.Count; i < count; i++)
			{
				ILiteral literal = literals[i];
				IMember m2 = literal.Parent as IMember;

				if (m2 != null && m1 != null)
				{
					// Ordinal when the project is case sensitive, otherwise OrdinalIgnoreCase; for
					// example "Abc" and "abc" match only in a case-insensitive project.
					if (String.Compare(literal.Value, _literal.Value, m1.ProjectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						RegionCollection regions = new RegionCollection(1);
						regions.Add(literal.Region);
						IProjectFile projectFile = m2.ProjectFile;
						ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions(projectFile, regions);
						_projectFileRegions.Add(projectFile.FullName, sortedRegions);
					}
				}
			}
		}
	}
}
