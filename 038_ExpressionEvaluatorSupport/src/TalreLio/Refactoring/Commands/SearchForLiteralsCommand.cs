/*
 * Gathers source regions of literals for a given literal, keyed by project file name. Run finds
 * the type enclosing the literal's member and loads it with DeserializeType, releasing it with
 * CleanupType in a finally block. With the enclosed-type option it passes the literals of the
 * type's constants, fields, methods, properties, operators, events and indexers to UpdateRegion,
 * which keeps those with an equal value. Otherwise it records only the given literal's own region.
 * Results are read from ProjectFileSortedRegions after Run.
 */
namespace TalreLio.Refactoring.Commands {
	using TalreLio.CodeObjectModel.Reflection;

	using System;
	
	public sealed class SearchForLiteralsCommand : AbstractSearchCommand {
		private ILiteral _literal;
		bool _updateLiteralsInEnclosedType;
		
		public SearchForLiteralsCommand(IProjectFile projectFile, ILiteral literal, IProgressMonitor pm, bool updateLiteralsInEnclosedType) {
			_currentProjectFile = projectFile;
			_literal = literal;
			_pm = pm;
			_updateLiteralsInEnclosedType = updateLiteralsInEnclosedType;
		}

		public ProjectFileSortedRegionsDictionary ProjectFileSortedRegions {
			get { return _projectFileRegions; }
		}

		public override void Run() {
			// Replaced on every Run; stays empty when the literal's parent is not a member or that
			// member's parent is not a class interface.
			_projectFileRegions = new ProjectFileSortedRegionsDictionary();

			IMember parentMember = _literal.Parent as IMember;
			
			if (parentMember != null) {
				IClassInterface parent = parentMember.Parent as IClassInterface;
				
				if (parent != null) {
					try {
						DeserializeType(parent);

						if (_updateLiteralsInEnclosedType) {
							ConstantCollection constants = parent.Constants;
							
							for (int i = constants.Count, j = 0; j < i; j++) {
								IConstant constant = constants[j];
								
								UpdateRegion(constant.Literals);
							}
							
							FieldCollection fields = parent.Fields;
							
							for (int i = fields.Count, j = 0; j < i; j++) {
								IField field = fields[j];
								
								UpdateRegion(field.Literals);
							}
							
							MethodCollection methods = parent.Methods;
							
							for (int i = methods.Count, j = 0; j < i; j++) {
								IMethod method = methods[j];
								
								UpdateRegion(method.Literals);
							}
							
							PropertyCollection properties = parent.Properties;
							
							for (int i = properties.Count, j = 0; j < i; j++) {
								IProperty property = properties[j];
								
								UpdateRegion(property.Literals);
							}
							
							OperatorCollection operators = parent.Operators;
							
							for (int i = operators.Count, j = 0; j < i; j++) {
								IOperator op = operators[j];
								
								UpdateRegion(op.Literals);
							}
							
							EventCollection events = parent.Events;
							
							for (int i = events.Count, j = 0; j < i; j++) {
								IEvent e = events[j];
								
								UpdateRegion(e.Literals);
							}
							
							IndexerCollection indexers = parent.Indexers;
							
							for (int i = indexers.Count, j = 0; j < i; j++) {
								IIndexer indexer = indexers[j];
								
								UpdateRegion(indexer.Literals);
							}
							// Returning here skips the single-literal branch; the finally block
							// still cleans up the type.
							return;
						} 
					
						RegionCollection rc = new RegionCollection(1);
						rc.Add(_literal.Region);
						ProjectFileSortedRegions psr = new ProjectFileSortedRegions(_currentProjectFile, rc);
						_projectFileRegions.Add(_currentProjectFile.FullName, psr);
					} finally {
						CleanupType(parent);
					}
				}
			}
		}
		
		/// <summary>
		/// Values are compared with the project's case rule, so in a case-insensitive project "ABC"
		/// and "abc" match. Literals whose parent is not a member are skipped. The given literal
		/// sits in the scanned type, so it is matched too.
		/// </summary>
		void UpdateRegion(LiteralCollection literals) {
			IMember parentMember = _literal.Parent as IMember;

			for (int i = literals.Count, j = 0; j < i; j++) {
				ILiteral literal = literals[j];
				
				IMember member = literal.Parent as IMember;
				
				if (member != null && parentMember != null && string.Compare(literal.Value, _literal.Value, parentMember.ProjectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
					RegionCollection rc = new RegionCollection(1);
					rc.Add(literal.Region);
					
					IProjectFile projectFile = member.ProjectFile;
					
					ProjectFileSortedRegions psr = new ProjectFileSortedRegions(projectFile, rc);
					_projectFileRegions.Add(projectFile.FullName, psr);
				}
			}
		}
	}
}
