/*
 * Pairs a project with one of its files and computes per-file code metrics each time a property is
 * read, with no caching. Line counts come from the file's project entry. Type and comment counts
 * come from the compilation unit that the registered parser service returns for that entry. When
 * the file or anything the code needs is missing, the solution name is null and every count is 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalreLio.CodeItRight.CodeMetrics
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
		MessageId = "TalreLio.CodeItRight.ProjectWrapper",
		Justification = "All references are to properties from same class, not same dependency")]
	public sealed class CodeMetricsItem
	{
		private ProjectWrapper project;
		private FileWrapper file;

		/// <summary>
		/// Both wrappers are stored as given. A null file is accepted and only makes the metric
		/// properties fall back to 0 or null.
		/// </summary>
		public CodeMetricsItem(
			ProjectWrapper projectWrapper, 
			FileWrapper fileWrapper)
		{
			project = projectWrapper;
			file = fileWrapper;
		}

		#region Properties

		public string Solution
		{
			get
			{
				// Checks file, project file, project and solution in turn, so a missing link at
				// any level gives null rather than an exception.
				if (file == null || file.ProjectFile == null ||
					file.ProjectFile.Project == null ||
					file.ProjectFile.Project.Solution == null)
				{
					return null;
				}
				return file.ProjectFile.Project.Solution.Name;
			}
		}

		public ProjectWrapper Project
		{
			get { return project; }
		}

		public FileWrapper File
		{
			get { return file; }
		}

		public int Types
		{
			get
			{
				if (file == null || file.ProjectFile == null)
				{
					return 0;
				}
				var projectFile = file.ProjectFile;
				// The parser service is looked up again and asked for the compilation unit on
				// every read of this property.
				var parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
				var compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);
				if (compilationUnit == null ||
					compilationUnit.TypesTable == null)
				{
					return 0;
				}
				return compilationUnit.TypesTable.Count;
			}
		}

		public int CodeLines
		{
			get
			{
				if (file == null || file.ProjectFile == null)
				{
					return 0;
				}
				var projectFile = file.ProjectFile;
				var countLines = projectFile.Lines;
				var countEmpty = projectFile.EmptyLines;

				// Only blank lines are subtracted, so comment lines still count as code: 120 lines
				// with 20 empty gives 100.
				return countLines - countEmpty;
			}
		}

		public int Lines
		{
			get
			{
				if (file == null || file.ProjectFile == null)
				{
					return 0;
				}
				var projectFile = file.ProjectFile;
				return projectFile.Lines;
			}
		}

		public int EmptyLines
		{
			get
			{
				if (file == null || file.ProjectFile == null)
				{
					return 0;
				}
				var projectFile = file.ProjectFile;
				return projectFile.EmptyLines;
			}
		}

		public int CommentedLines
		{
			get
			{
				if (file == null || file.ProjectFile == null)
				{
					return 0;
				}
				var projectFile = file.ProjectFile;
				var parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
				var compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);
				if (compilationUnit == null)
				{
					return 0;
				}
				var result = 0;
				if (compilationUnit.MiscComments != null)
				{
					var comments = compilationUnit.MiscComments;
					var count = comments.Count;
					for (var i = 0; i < count; i++)
					{
						var comment = comments[i];
						if (comment == null || comment.Region == null)
						{
							continue;
						}
						var lines = comment.Region.EndLine -
							comment.Region.StartLine + 1;
						if (comment.Region.EndColumn == 1)
						{
							--lines;
						}
						result += lines;
					}
				}
				// XML comments are added to the same total using the same line rule.
				if (compilationUnit.XmlComments != null)
				{
					var comments = compilationUnit.XmlComments;
					var count = comments.Count;
					for (var i = 0; i < count; i++)
					{
						var comment = comments[i];
						if (comment == null || comment.Region == null)
						{
							continue;
						}
						var lines = comment.Region.EndLine -
							comment.Region.StartLine + 1;
						if (comment.Region.EndColumn == 1)
						{
							--lines;
						}
						result += lines;
					}
				}
				return result;
			}
		}

		#endregion
	}
}
