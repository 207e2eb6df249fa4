/*
 * Walks every class visible from a project and runs the expression evaluator over expressions
 * handed to the PopulateIdentifiersFromExpression overrides. Run collects the classes through
 * ClassHelper and passes each one to PopulateIdentifiersFromType. An evaluation failure is logged
 * and skipped, so one failing expression does not stop the scan.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	public sealed class EvaluateExpressionsCommand : AbstractSearchTypeCommand
	{
		private IProject currentProject;
        private bool isCaseSensitive = true;

		#region Constructor / Destructor
		/// <summary>
		/// Initialize the command
		/// </summary>
        public EvaluateExpressionsCommand(IProject currentProject)
		{
            this.currentProject = currentProject;
            // The project is dereferenced here, so the constructor requires a non-null project.
            this.isCaseSensitive = currentProject.CaseSensitive;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose(disposing);

				DisposeClassBaseClasses();
			}
		}
		#endregion

		public override void Run()
		{
			ClassBaseCollection classes = new ClassBaseCollection();
            ISolution solution = currentProject.Solution;

			int count = 0;
            using (ClassHelper classHelper = new ClassHelper())
			{
                // No current class and false for inheritance filtering means every non-system
                // class in the current project is added. Classes from other projects that pass the
                // referenced-project check are added too.
                classHelper.GetClassesFromSolution(solution, currentProject, null, classes, false);
			}

			count = classes.Count;
			for (int i = 0; i < count; i++)
			{
				IClassBase classNode = classes[i];
				PopulateIdentifiersFromType(classNode);
			}
		}

		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			PopulateIdentifiersFromExpression(expression, null);
		}


		protected override void PopulateIdentifiersFromExpression(IExpression expression, IAttribute attribute)
		{
			if(expression != null)
			{
				try
				{
                    // Case sensitivity comes from the expression's own project rather than the
                    // field set in the constructor, so expressions from another project follow
                    // that project's rule.
                    ExpressionEvaluator.ExpressionEvaluator.Evaluate(expression, expression.ProjectFile.Project.CaseSensitive);
				}
				catch(Exception exp)
				{
                    IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(exp);
				}
			}
			
		}

	}
}
