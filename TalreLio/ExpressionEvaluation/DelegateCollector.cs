/*
 * Copies delegate entries into a caller-supplied ClassBaseCollection from one of three sources:
 * every delegate the parser service knows about, only the delegates whose first declaration
 * belongs to a given project, or the inner delegates of one class. Each method only appends,
 * without clearing or de-duplicating, so calling two of them on the same collection can add a
 * delegate twice.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace ExpressionEvaluation
{
    internal sealed class DelegateCollector
    {
        public DelegateCollector()
        {
        }

        public static void AddAllDelegates(ClassBaseCollection classes)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            DelegateListDictionary delegatesList = parserService.Delegates;
            int count = delegatesList.Count;
            for (int j = 0; j < count; j++)
            {
                IDelegate item = delegatesList[j];
                classes.Add(item);
            }
        }

        public static void AddProjectDelegates(IProject project, ClassBaseCollection classes)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            DelegateListDictionary delegatesList = parserService.Delegates;
            int count = delegatesList.Count;
            for (int j = 0; j < count; j++)
            {
                IDelegate item = delegatesList[j];
                // A delegate counts as the project's when the project of its first declaration is
                // the same object as the given project.
                if (item.TypeDeclarations.FirstDeclaration.ProjectFile.Project == project)
                    classes.Add(item);
            }
        }

        public static void AddInnerDelegates(IClassInterface item, ClassBaseCollection classes)
        {
            // A null class adds nothing instead of throwing.
            if (item != null)
            {
                DelegateCollection delegatesList = item.InnerDelegates;
                int count = delegatesList.Count;
                for (int j = 0; j < count; j++)
                {
                    IDelegate d = delegatesList[j];
                    classes.Add(d);
                }
            }
        }
    }
}
