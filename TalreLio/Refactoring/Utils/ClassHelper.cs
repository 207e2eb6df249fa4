/*
 * Collects class-like types known to the parser service and answers inheritance questions about
 * them. The two Get methods scan the parser's class list, skip the current class and system
 * classes, and filter by project. Each candidate then goes through AddClassToList, which can keep
 * only types inheriting from the current class. Both IsInheritedFrom overloads walk BaseClasses
 * recursively, first asking the parser service to resolve base types when a class declares some
 * but has none resolved; one matches by full name, the other by reference. The static Find methods
 * return the first parser class whose direct base classes include a given type.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Utils
{
	public sealed class ClassHelper: IDisposable
    {
		public ClassHelper()
		{
		}

        /// <summary>
        /// Releases nothing, because the helper holds no state.
        /// </summary>
        public void Dispose()
        {
        }

        public void GetClassesFromSolution(ISolution currentSolution, IProject currentProject, IClassBase currentClass, ClassBaseCollection classes, bool processInheritedClasses)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The name is read once because classes from other projects are tested against it
            // below.
            String projectName = currentProject.Name;
            ClassListDictionary classesList = parserService.Classes;
            int count = classesList.Count;
            for (int i = 0; i < count; i++)
            {
                IClassInterface item = classesList[i];
                // The current class is excluded by reference comparison; a null currentClass
                // excludes nothing.
                if (item != currentClass && !(item is ISystemClass))
                {
                    IProject itemProject = item.TypeDeclarations.FirstDeclaration.Unit.Project;
                    // A class from another project is kept only when its project's
                    // IsContainsReferencedProject returns true for the current project's name.
                    if (itemProject != currentProject)
                    {
                        if (!itemProject.IsContainsReferencedProject(projectName))
                            continue;
                    }
                    AddClassToList(currentClass, item, classes, processInheritedClasses);
                }
            }
        }

        /// <summary>
        /// Unlike GetClassesFromSolution, this keeps only classes whose first declaration's project
        /// is the current project, compared by reference.
        /// </summary>
        public void GetClassesFromProject(IProject currentProject, IClassBase currentClass, ClassBaseCollection classes, bool processInheritedClasses)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ClassListDictionary classesList = parserService.Classes;
            int count = classesList.Count;
            for (int i = 0; i < count; i++)
            {
                IClassInterface item = classesList[i];
                if (item != currentClass && !(item is ISystemClass))
                {
                    IProject itemProject = item.TypeDeclarations.FirstDeclaration.Unit.Project;
                    if (itemProject == currentProject)
                        AddClassToList(currentClass, item, classes, processInheritedClasses);
                }
            }
        }

        /// <summary>
        /// With filtering on, a currentClass that is null or not an IClassInterface makes the
        /// instance IsInheritedFrom return false, so nothing is added.
        /// </summary>
        private void AddClassToList(IClassBase currentClass, IClassInterface item, ClassBaseCollection classes, bool processInheritedClasses)
        {
            if (processInheritedClasses)
            {
                if (this.IsInheritedFrom(item, currentClass as IClassInterface))
                    classes.Add(item);
            }
            else
                classes.Add(item);
        }

        /// <summary>
        /// Returns true when a base class of currentClass has fullTypeName as its fully qualified
        /// name. Only direct base classes are checked unless processBaseTypes is true, in which
        /// case the search recurses. A null class, or one without type declarations, returns false.
        /// </summary>
        public static bool IsInheritedFrom(IClassInterface currentClass, string fullTypeName, bool processBaseTypes)
        {
            bool isCaseSensitive = true;
            if (currentClass != null)
            {
                if (currentClass.TypeDeclarations != null)
                {
                    if (currentClass.TypeDeclarations.Count > 0)
                    {
                        ITypeDeclaration decl = currentClass.TypeDeclarations.FirstDeclaration;
                        // Name comparisons follow the case sensitivity of the first declaration's
                        // project, defaulting to case-sensitive when that declaration has no unit.
                        isCaseSensitive = (decl.Unit != null ? decl.Unit.Project.CaseSensitive : true);
                        
                        if (currentClass.BaseTypes != null)
                        {
                            if (currentClass.BaseTypes.Count > 0)
                            {
                                if (currentClass.BaseClasses != null)
                                {
                                    // Base types are declared but none are resolved yet, so the
                                    // parser service is asked to resolve them before BaseClasses
                                    // is read.
                                    if (currentClass.BaseClasses.Count == 0)
                                    {
                                        if (currentClass.BaseTypes.Count == 0 || currentClass.BaseClasses.Count > 0)
                                            return false;

                                        // it uses ClassInterface.BaseTypes collection to check if parent class is already
                                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                        parserService.UpdateClassInterfaceBaseTypesAndMembers(currentClass, isCaseSensitive, true);
                                    }
                                }
                            }
                        }

                        ClassCollection baseClasses = currentClass.BaseClasses;

                        int count1 = baseClasses.Count;
                        for (int j = 0; j < count1; j++)
                        {
                            IClassInterface classInterface = baseClasses[j];

                            // check if we do not have circular class inheritance...
                            if (!classInterface.HasBaseType(currentClass))
                            {
                                if (classInterface.FullyQualifiedName != null && fullTypeName != null)
                                {
                                    // The lowercase comparison is a quick filter; the
                                    // culture-aware compare then applies the project's rule. In a
                                    // case-sensitive project a base named A.Foo does not match
                                    // a.foo, even though the lowercase forms agree.
                                    if (classInterface.FullyQualifiedName.ToLower() == fullTypeName.ToLower())
                                    {
                                        if (String.Compare(classInterface.FullyQualifiedName, fullTypeName, !isCaseSensitive, System.Globalization.CultureInfo.CurrentCulture) == 0)
                                            return true;
                                    }
                                }

                                if (classInterface.FullyQualifiedName != null)
                                {
                                    if (currentClass.FullyQualifiedName != null)
                                    {
                                        // A base class with the same name as currentClass is not
                                        // searched further, which keeps self-named entries from
                                        // recursing.
                                        if (classInterface.FullyQualifiedName.ToLower() == currentClass.FullyQualifiedName.ToLower())
                                        {
                                            if (String.Compare(classInterface.FullyQualifiedName, currentClass.FullyQualifiedName, !isCaseSensitive, System.Globalization.CultureInfo.CurrentCulture) == 0)
                                                continue;
                                        }
                                    }
                                }

                                if (processBaseTypes)
                                {
                                    if (classInterface.BaseTypes != null)
                                    {
                                        if (classInterface.BaseTypes.Count > 0)
                                        {
                                            // Recursion only descends into base classes that
                                            // declare base types of their own.
                                            if (IsInheritedFrom(classInterface, fullTypeName, true))
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reference-based variant that returns true when searchedClass appears anywhere in
        /// currentClass's base class graph, searched depth-first. A null argument on either side
        /// gives false.
        /// </summary>
        public bool IsInheritedFrom(IClassInterface currentClass, IClassInterface searchedClass)
        {
            if (currentClass != null)
            {
                if (searchedClass != null)
                {
                    if (currentClass.BaseTypes != null)
                    {
                        if (currentClass.BaseTypes.Count > 0)
                        {
                            if (currentClass.BaseClasses != null)
                            {
                                if (currentClass.BaseClasses.Count == 0)
                                {
                                    // Resolution here needs a first type declaration; case
                                    // sensitivity defaults to true when that declaration has no
                                    // unit.
                                    ITypeDeclaration decl = currentClass.TypeDeclarations.FirstDeclaration;
                                    bool isCaseSensitive = (decl.Unit != null ? decl.Unit.Project.CaseSensitive : true);

                                    // it uses ClassInterface.BaseTypes collection to check if parent class is already
                                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    parserService.UpdateClassInterfaceBaseTypesAndMembers(currentClass, isCaseSensitive, true);
                                }
                            }
                        }
                    }

                    ClassCollection baseClasses = currentClass.BaseClasses;

                    int count1 = baseClasses.Count;
                    for (int j = 0; j < count1; j++)
                    {
                        IClassInterface classInterface = baseClasses[j];
                        if (classInterface == searchedClass)
                            return true;
                        // A class listed as its own base is not recursed into, which avoids an
                        // immediate infinite loop.
                        if (classInterface != currentClass)
                        {
                            if (classInterface.BaseTypes != null)
                            {
                                if (classInterface.BaseTypes.Count > 0)
                                {
                                    if (this.IsInheritedFrom(classInterface, searchedClass))
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first class, in parser list order, that has classInterface among its direct
        /// base classes, returning null when there is none. Indirect descendants are not found.
        /// UpdateBaseClasses runs on each class scanned, so the scan refreshes base data as it
        /// goes.
        /// </summary>
        public static IClassInterface FindTypeDerivedFromType(IClassInterface classInterface, bool isCaseSensitive)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ClassListDictionary classesList = parserService.Classes;
            if (classesList != null)
            {
                int count = classesList.Count;
                for (int i = 0; i < count; i++)
                {
                    IClassInterface item = classesList[i];
                    // Only ClassType.Class entries are candidates here, whereas
                    // FindTypeImplementsInterface also accepts structs and enums.
                    if (item.ClassType == ClassType.Class)
                    {
                        parserService.UpdateBaseClasses(item, isCaseSensitive);
                        ClassCollection baseClasses = item.BaseClasses;
                        if (baseClasses != null)
                        {
                            if (baseClasses.Count > 0)
                            {
                                int count1 = baseClasses.Count;
                                for (int j = 0; j < count1; j++)
                                {
                                    // Matching is by reference, so classInterface must be the same
                                    // instance the parser holds.
                                    if (baseClasses[j] == classInterface)
                                        return item;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same scan as FindTypeDerivedFromType, but structs and enums are candidates too.
        /// It can therefore return a value type that lists classInterface as a direct base.
        /// </summary>
        public static IClassInterface FindTypeImplementsInterface(IClassInterface classInterface, bool isCaseSensitive)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ClassListDictionary classesList = parserService.Classes;
            if (classesList != null)
            {
                int count = classesList.Count;
                for (int i = 0; i < count; i++)
                {
                    IClassInterface item = classesList[i];
                    if (item.ClassType == ClassType.Class ||
                        item.ClassType == ClassType.Struct ||
                        item.ClassType == ClassType.Enum)
                    {
                        parserService.UpdateBaseClasses(item, isCaseSensitive);
                        ClassCollection baseClasses = item.BaseClasses;
                        if (baseClasses != null)
                        {
                            if (baseClasses.Count > 0)
                            {
                                int count1 = baseClasses.Count;
                                for (int j = 0; j < count1; j++)
                                {
                                    if (baseClasses[j] == classInterface)
                                        return item;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
	}
}
