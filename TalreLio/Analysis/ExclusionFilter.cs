/*
 * Decides which code elements, files, projects and rule results are left out of an analysis run.
 * Attribute checks climb from an element through its member and its enclosing types, matching
 * attribute names with the case sensitivity of the owning project. Region checks find the
 * element's source region and test it against a set of preprocessor regions. Settings come from
 * the property service found through ServiceManager, each with a default. FilterRules runs the
 * rule, ID, file, project and severity filters in sequence and keeps only rules that none of them
 * drops. The SuppressMessage helpers turn attribute argument arrays into FxCopMappingAttribute
 * objects.
 */
using System;
using System.Collections;
using System.Threading;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Analysis
{
    /// <summary>
    /// Only static members are declared, and the private constructor below stops instances from
    /// being made, so no state is kept between calls.
    /// </summary>
    internal sealed class ExclusionFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExclusionFilter"/> class.
        /// </summary>
        private ExclusionFilter()
        {
        }

        /// <summary>
        /// Determines whether the specified element carries one of the excluded attributes.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="excludeAttributeNames">The exclude attribute names.</param>
        /// <returns>
        /// 	<c>true</c> if the element carries an excluded attribute; otherwise, <c>false</c>.
        /// </returns>
        internal static bool HasExcludedAttribute(object element, string[] excludeAttributeNames)
        {
            // A null or empty name list never looks at the element; it only logs a message and
            // falls through to return false.
            if (excludeAttributeNames != null && excludeAttributeNames.Length > 0)
            {
                // Case sensitivity starts as false and is replaced by a project's setting only
                // where a project can be reached from the element.
                bool caseSensitive = false;

                // The element is tried as IProject, then IClassBase, IMember and IParameter; the
                // first interface it implements decides the result, and an element matching none
                // of them returns false at the end.
                IProject proj = element as IProject;

                if (proj != null)
                {
                    // For a project, only assembly-level attributes are scanned, using the
                    // project's own case setting.
                    caseSensitive = proj.CaseSensitive;

                    // Scan the attributes that are at the assembly level
                    Hashtable assemblyAttributes = proj.AssemblyAttributes;

                    if (assemblyAttributes != null)
                    {
                        AttributeSectionCollection asc;

                        new AttributeSectionCollection();

                        // Every hashtable value is cast to AttributeSectionCollection, so a value
                        // of another type throws InvalidCastException; a null value passes the
                        // cast and ContaintedInAttributeList returns false for it.
                        foreach (object obj in assemblyAttributes.Values)
                        {
                            asc = (AttributeSectionCollection)obj;

                            if (ContaintedInAttributeList(excludeAttributeNames, asc, caseSensitive))
                            {
                                return true;
                            }
                        }
                    }

                    // A project with no matching assembly attribute returns false here, without
                    // trying the other interfaces.
                    return false;
                }

                IClassBase cb = element as IClassBase;

                if (cb != null)
                {
                    // Checks the type's own attributes, then those of each enclosing type.
                    return ExcludeAttributesClassBase(cb, excludeAttributeNames);
                }

                IMember mbr = element as IMember;

                if (mbr != null)
                {
                    // Checks the member's attributes, then its declaring type chain.
                    return ExcludeAttributesMember(mbr, excludeAttributeNames);
                }

                IParameter param = element as IParameter;

                // A parameter is only checked when the whole chain from its parent member to a
                // project exists; otherwise it reaches the final return false.
                if (param != null &&
                    param.Parent != null &&
                    param.Parent.Unit != null &&
                    param.Parent.Unit.Project != null)
                {
                    caseSensitive = param.Parent.Unit.Project.CaseSensitive;

                    // Check the parameter attributes to see if any of
                    // the 'exclude attribute names' match them

                    if (ContaintedInAttributeList(excludeAttributeNames, param.Attributes, caseSensitive))
                    {
                        return true;
                    }

                    // A parameter is also excluded when its member or any enclosing type carries
                    // an excluded attribute.
                    return ExcludeAttributesMember(param.Parent, excludeAttributeNames);
                }
            }
            else
            {
                // The empty-list case is only logged as a message; nothing is thrown and the
                // caller gets false.
                UnhandledExceptionManager.LogHandler("excludeAttributesNames == null || excludeAttributesNames.Length == 0");
            }

            return false;
        }



        /// <summary>
        /// Gets the names of the attributes that exclude code from the audit.
        /// </summary>
        /// <returns></returns>
        internal static string[] GetExcludedAttributeNames()
        {
            // The property service must be registered before this is called, since its result is
            // used without a null check.
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            ArrayList temp = new ArrayList();

            // Both flags default to true, so by default the result is {"CompilerGenerated",
            // "GeneratedCode"}; with UseGeneratedCodeToExclude set to false it is just
            // {"CompilerGenerated"}.
            if (propService.GetProperty("UseCompilerGeneratedToExclude", true))
            {
                // Basic .NET Framework attribute of "CompilerGeneratedAttribute"
                temp.Add("CompilerGenerated");
            }

            if (propService.GetProperty("UseGeneratedCodeToExclude", true))
            {
                // Basic .NET Framework attribute of "System.CodeDom.Compiler.GeneratedCodeAttribute"
                temp.Add("GeneratedCode");
            }

            // With both flags off the array is empty, and HasExcludedAttribute then logs and
            // returns false for every element.
            string[] attributes = new string[temp.Count];

            temp.CopyTo(0, attributes, 0, temp.Count);

            return attributes;
        }
        
        /// <summary>
        /// Determines whether the specified file is a designer file that is excluded.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        /// 	<c>true</c> if the file is an excluded designer file; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsDesignerFile(IProjectFile file)
        {
            // Windows Form Designer's Specific Rule: 
            // check for .designer and .partial files
            string fullName = file.FullName;

            // The match is ordinal and ignores case, so "Form1.Designer" counts; the length checks
            // stop a name that is only ".designer" or ".partial" from matching. The test looks
            // only at the end of FullName, so "Form1.Designer.cs" ends in ".cs" and does not
            // match.
            if (fullName != null &&
                ((fullName.Length > ".designer".Length &&
                 fullName.EndsWith(".designer", StringComparison.OrdinalIgnoreCase)) ||
                (fullName.Length > ".partial".Length &&
                fullName.EndsWith(".partial", StringComparison.OrdinalIgnoreCase))))
            {
                // The setting is read only for names that matched a suffix; it defaults to true,
                // so matching files are excluded unless it is turned off.
                IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                if (propService.GetProperty("ExcludeDesignerFiles", true))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the method is a web method.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        internal static bool IsWebMethod(IMethod member)
        {
            // Reuses the member-then-types walk, so a method counts as a web method when the
            // method or any enclosing type carries an attribute named WebMethod.
            return ExcludeAttributesMember(member, new string[] { "WebMethod" });
        }

        /// <summary>
        /// Determines whether the class is a public web service whose interface is preserved.
        /// </summary>
        /// <param name="cls">The class.</param>
        /// <returns></returns>
        internal static bool IsWebServiceClass(IClass cls)
        {
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            // Defaults to true; when false, no class is treated as a web service class, whatever
            // it inherits.
            bool preserveInterface = propService.GetProperty("PreserveWSInterface", true);

            if (preserveInterface)
            {
                // The last argument asks HasBaseTypeOf to recurse, so a public class that derives
                // from WebService through another class also counts.
                if (cls != null &&
                    cls.IsPublic && // <---------  IMPORTANT - must be public
                    HasBaseTypeOf(cls, "System.Web.Services.WebService", true))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Gets the names of the regions that are excluded.
        /// </summary>
        /// <returns></returns>
        internal static string[] GetExcludedRegionNames()
        {
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            // The built-in list is used only when the setting is absent; a stored value replaces
            // it entirely rather than adding to it.
            string tmp = propService.GetProperty("ExcludeRegions",
                                               "Windows Form Designer generated code\n" +
                                               "Web Form Designer Generated Code\n" +
                                               "Component Designer Generated Code\n" +
                                               "Web Services Designer Generated Code\n" +
                                               "My.Settings Auto-Save Functionality\n" +
                                               "COM GUIDs\n" +
                                               "Assembly Attribute Accessors");

            if (tmp != null &&
                tmp.Length > 0)
            {
                // Only '\n' splits the text, so the default gives seven names; empty entries from
                // doubled or trailing newlines stay in the array.
                return tmp.Split(new char[] { '\n' });
            }

            // Callers get null, not an empty array, when the setting is empty.
            return null;
        }

        /// <summary>
        /// Determines whether the specified element lies inside one of the given regions.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="declarationKey">The type declaration key.</param>
        /// <param name="regions">The regions.</param>
        /// <returns>
        /// 	<c>true</c> if the element lies inside one of the regions; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsInExcludedRegion(object element, string declarationKey, PPRegionCollection regions)
        {
            // The source region is looked up in a fixed order: member, local variable, type
            // declaration, preprocessor region, then comment.
            IRegion mr = null;

            IMember im = element as IMember;

            if (im != null)
            {
                mr = im.Region;
            }
            else
            {
                ILocalVariable il = element as ILocalVariable;

                if (il != null)
                {
                    mr = il.Region;
                }
                else
                {
                    IClassBase icb = element as IClassBase;

                    if (icb != null)
                    {
                        if (icb.TypeDeclarations != null)
                        {
                            // A partial type can have several declarations; declarationKey picks
                            // which declaration's region is tested.
                            ITypeDeclaration itd = icb.TypeDeclarations[declarationKey];

                            if (itd != null)
                            {
                                mr = itd.Region;
                            }
                        }
                    }
                }
            }

            // Also reached when a member or type matched above but gave no region, so a later
            // interface on the same element can still supply one.
            if (mr == null)
            {
                IPPRegion r = element as IPPRegion;

                if (r != null)
                {
                    mr = r.Region;
                }
            }

            if (mr == null)
            {
                IComment comment = element as IComment;
                if (comment != null)
                {
                    mr = comment.Region;
                }
            }

            // Any region that contains the element's region gives true, so scanning from the last
            // entry down does not change the result; with no region or no regions the answer is
            // false.
            if (regions != null && mr != null)
            {
                for (int i = regions.Count - 1; i >= 0; i--)
                {
                    IPPRegion matchRegion = regions[i];

                    if (matchRegion != null)
                    {
                        if (matchRegion.Region != null)
                        {
                            if (matchRegion.Region.IsInsideRegion(mr))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the member belongs to an excluded file or project.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="excludedFiles">The excluded files.</param>
        /// <param name="excludedProjects">The excluded projects.</param>
        /// <returns></returns>
        internal static bool IsExcludedMember(IMember member, FileCollection excludedFiles, ProjectCollection excludedProjects)
        {
            if (member != null)
            {
                // A member is judged only by the file it sits in; a null member is never excluded.
                return IsExcludedFile(member.ProjectFile, excludedFiles, excludedProjects);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the file is excluded or belongs to an excluded project.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="excludedFiles">The excluded files.</param>
        /// <param name="excludedProjects">The excluded projects.</param>
        /// <returns></returns>
        public static bool IsExcludedFile(IProjectFile file, FileCollection excludedFiles, ProjectCollection excludedProjects)
        {
            // Files are looked up by full name and projects by name; either collection may be null
            // and is then skipped.
            if (file != null)
            {
                if (excludedFiles != null)
                {
                    if (excludedFiles.ContainsKey(file.FullName))
                    {
                        return true;
                    }
                }

                // A file not in the file list can still be excluded through its project.
                IProject project = file.Project;

                if (project != null)
                {
                    if (excludedProjects != null)
                    {
                        if (excludedProjects.ContainsKey(project.Name))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the rules suppressed by SuppressMessage attributes.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <param name="caseSensitive">if set to <c>true</c> names are compared case sensitively.</param>
        /// <returns></returns>
        internal static FxCopMappingAttribute[] GetSuppressMessageRules(AttributeSectionCollection attributes, bool caseSensitive)
        {
            if (attributes != null)
            {
                // Each inner array is read at positions 0 to 4 as category, check ID, scope,
                // target and justification, so an inner array shorter than five throws
                // IndexOutOfRangeException.
                string[][] attributeValues = attributes.GetSuppressMessageAttributes(caseSensitive);

                if (attributeValues != null)
                {
                    // For this jagged array GetLength(0) is just the number of suppress entries,
                    // one mapping per entry.
                    int length = attributeValues.GetLength(0);
                    FxCopMappingAttribute[] fmas = new FxCopMappingAttribute[length];

                    for (int i = 0; i < length; i++)
                    {
                        string category = attributeValues[i][0];
                        string checkid = attributeValues[i][1];
                        string scope = attributeValues[i][2];
                        string target = attributeValues[i][3];
                        string justification = attributeValues[i][4];

                        // The first four values form the mapping's key array; the justification
                        // goes in a separate one-element array.
                        fmas[i] = new FxCopMappingAttribute(
                            new string[] { category, checkid, scope, target }, new string[] { justification });
                    }

                    return fmas;
                }
            }

            // Null is returned both for null attributes and when no SuppressMessage values are
            // found.
            return null;
        }

        /// <summary>
        /// Gets the rules suppressed by assembly level SuppressMessage attributes of the project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns></returns>
        internal static FxCopMappingAttribute[] GetProjectSuppressRules(IProject project)
        {
            // Unlike GetSuppressMessageRules, this gathers entries from all assembly attribute
            // sections of the project into one array.
            if (project != null)
            {
                ArrayList temp = new ArrayList();

                bool caseSenstive = project.CaseSensitive;
                Hashtable assemblyAttributes = project.AssemblyAttributes;

                if (assemblyAttributes == null)
                {
                    // A project without assembly attributes gives an empty array, while a null
                    // project gives null at the end.
                    return new FxCopMappingAttribute[0];
                }

                foreach (object obj in assemblyAttributes.Values)
                {
                    AttributeSectionCollection asc = (AttributeSectionCollection)obj;

                    // Null sections are skipped here, although the cast above still throws for a
                    // value of another type.
                    if (asc != null)
                    {
                        string[][] attributeValues = asc.GetSuppressMessageAttributes(caseSenstive);

                        if (attributeValues != null)
                        {
                            int length = attributeValues.GetLength(0);

                            for (int i = 0; i < length; i++)
                            {
                                string category = attributeValues[i][0];
                                string checkid = attributeValues[i][1];
                                string scope = attributeValues[i][2];
                                string target = attributeValues[i][3];
                                string justification = attributeValues[i][4];

                                temp.Add(new FxCopMappingAttribute(
                                    new string[] { category, checkid, scope, target }, new string[] { justification }));
                            }
                        }
                    }
                }

                // The ArrayList is copied into a typed array of exactly the collected count, which
                // is zero when no section had suppress entries.
                int num = temp.Count;

                FxCopMappingAttribute[] fmas = new FxCopMappingAttribute[num];

                temp.CopyTo(fmas);

                return fmas;
            }

            return null;
        }

        /// <summary>
        /// Filters out the excluded rules.
        /// </summary>
        /// <param name="rules">The rules.</param>
        /// <param name="excludedRules">The excluded rules.</param>
        /// <param name="excludedRuleIds">The rules whose IDs are excluded.</param>
        /// <param name="excludedFiles">The excluded files.</param>
        /// <param name="excludedProjects">The excluded projects.</param>
        /// <param name="minimumSeverity">The minimum severity.</param>
        /// <returns></returns>
        internal static RulesCollection FilterRules(RulesCollection rules,
                                                     RulesCollection excludedRules,
                                       RulesCollection excludedRuleIds,
                                       FileCollection excludedFiles,
                                       ProjectCollection excludedProjects,
                                       int minimumSeverity)
        {
            // A new collection is always returned, empty when rules is null; the input collections
            // are not changed.
            RulesCollection result = new RulesCollection();

            if (rules != null)
            {
                for (int count = rules.Count, index = 0; index < count; index++)
                {
                    IRule rule = rules[index];

                    // The filters run in a fixed order, and the first one that matches skips the
                    // rule; a rule is kept only when all five pass.
                    if (RuleContainedInList(rule, excludedRules))
                    {
                        continue;
                    }

                    if (RuleIDContainedInList(rule, excludedRuleIds))
                    {
                        continue;
                    }

                    if (RuleFileContainedInList(rule, excludedFiles))
                    {
                        continue;
                    }

                    if (RuleProjectContainedInList(rule, excludedProjects))
                    {
                        continue;
                    }

                    // Severity is compared as an integer; with minimumSeverity 2, a rule whose
                    // severity is 1 is dropped and one whose severity is 2 is kept.
                    if ((int)rule.Severity < minimumSeverity)
                    {
                        continue;
                    }

                    result.Add(rule);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the element is an excluded file or belongs to an excluded project.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="excludedFiles">The excluded files.</param>
        /// <param name="excludedProjects">The excluded projects.</param>
        /// <returns></returns>
        internal static bool IsExcludedFile(object element, FileCollection excludedFiles, ProjectCollection excludedProjects)
        {
            // This overload only acts on IProjectFile elements; any other element, or null, gives
            // false.
            IProjectFile file = element as IProjectFile;

            if (file != null)
            {
                if (excludedFiles != null)
                {
                    if (excludedFiles.ContainsKey(file.FullName))
                    {
                        return true;
                    }
                }

                if (excludedProjects != null)
                {
                    if (file.Project != null)
                    {
                        if (excludedProjects.ContainsKey(file.Project.Name))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Excludes the attributes member.
        /// </summary>
        /// <param name="mbr">The MBR.</param>
        /// <param name="excludeAttributeList">The exclude attribute list.</param>
        /// <returns></returns>
        private static bool ExcludeAttributesMember(IMember mbr, string[] excludeAttributeList)
        {
            // Without a unit and project the member is not excluded, even if it carries a matching
            // attribute.
            if (mbr != null)
            {
                bool caseSensitive = false;

                if (mbr.Unit != null &&
                    mbr.Unit.Project != null)
                {
                    caseSensitive = mbr.Unit.Project.CaseSensitive;

                    if (ContaintedInAttributeList(excludeAttributeList,
                                                     mbr.Attributes,
                                                     caseSensitive
                                                     ))
                    {
                        return true;
                    }

                    // The walk continues into the declaring type only when the member's parent is
                    // an IClassBase.
                    IClassBase cb = mbr.Parent as IClassBase;

                    if (cb != null)
                    {
                        return ExcludeAttributesClassBase(cb, excludeAttributeList);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Excludes the attributes class base.
        /// </summary>
        /// <param name="cb">The cb.</param>
        /// <param name="excludeAttributeList">The exclude attribute list.</param>
        /// <returns></returns>
        private static bool ExcludeAttributesClassBase(IClassBase cb, string[] excludeAttributeList)
        {
            // Climbs from the type to each enclosing type, re-reading case sensitivity at each
            // level; the climb stops at the first level without a current declaration, unit or
            // project, or whose parent is not an IClassBase.
            bool caseSensitive = false;

            while (cb != null &&
                   cb.CurrentTypeDeclaration != null &&
                   cb.CurrentTypeDeclaration.Unit != null &&
                   cb.CurrentTypeDeclaration.Unit.Project != null)
            {
                caseSensitive = cb.CurrentTypeDeclaration.Unit.Project.CaseSensitive;

                // Check the attributes of the class

                if (ContaintedInAttributeList(excludeAttributeList,
                                                 cb.Attributes,
                                                 caseSensitive
                                                 ))
                {
                    return true;
                }

                cb = cb.Parent as IClassBase;
            }

            return false;
        }

        /// <summary>
        /// Contained in attribute list.
        /// </summary>
        /// <param name="excludeAttributeList">The exclude attribute list.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="caseSensitive">If set to <c>true</c> [case sensitive].</param>
        /// <returns></returns>
        private static bool ContaintedInAttributeList(string[] excludeAttributeList,
                                                    AttributeSectionCollection attributes,
                                                    bool caseSensitive
                                                    )
        {
            // Null attributes or an empty name list give false; otherwise one or more found
            // attributes mean the element is excluded.
            if (attributes != null)
            {
                if (excludeAttributeList != null &&
                    excludeAttributeList.Length > 0)
                {
                    // The name matching itself is done by FindAttributesByName, using the case
                    // setting passed in.
                    AttributeCollection exclude = attributes.FindAttributesByName(
                                                                excludeAttributeList,
                                                                caseSensitive
                                                                );

                    if (exclude != null)
                    {
                        if (exclude.Count > 0)
                        {
                            // Found an attribute we don't want to audit

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Has base of type.
        /// </summary>
        /// <param name="cls">The CLS.</param>
        /// <param name="baseType">Type of the base.</param>
        /// <param name="checkUsingsToExpand">If set to <c>true</c> [check usings to expand].</param>
        /// <returns></returns>
        private static bool HasBaseTypeOf(IClassInterface cls, string baseType, bool checkUsingsToExpand)
        {
            // Name comparison defaults to case-sensitive. The project setting of the first type
            // declaration replaces it when that declaration has a unit and project.
            bool caseSensitive = true;

            if (cls != null)
            {
                if (cls.TypeDeclarations != null)
                {
                    if (cls.TypeDeclarations.Count > 0)
                    {
                        // Case sensitivity comes only from the first declaration, falling back to
                        // true when it has no unit or project.
                        ITypeDeclaration itd = cls.TypeDeclarations.FirstDeclaration;

                        caseSensitive = itd.Unit != null && itd.Unit.Project != null ? itd.Unit.Project.CaseSensitive : true;

                        if (cls.BaseTypes != null)
                        {
                            if (cls.BaseTypes.Count > 0)
                            {
                                // ParserService Specific Rule: 

                                if (cls.BaseClasses != null)
                                {
                                    if (cls.BaseClasses.Count == 0)
                                    {
                                        // We didn't find a direct reference, so let's look at
                                        // all the partial classes to see if any of their base types
                                        // matches.

                                        if (cls.BaseTypes.Count == 0 ||
                                            cls.BaseClasses.Count > 0)
                                        {
                                            return false;
                                        }

                                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                                        // BaseClasses is read only after this call, so the loop
                                        // below works on whatever state the update leaves on cls.
                                        parserService.UpdateClassInterfaceBaseTypesAndMembers(cls, caseSensitive, true);
                                    }
                                }
                            }
                        }

                        // Main Rule:

                        ClassCollection bc = cls.BaseClasses;

                        // A null BaseClasses gives zero passes, and the method then returns false.
                        for (int i = bc != null ? bc.Count : 0, j = 0; j < i; j++)
                        {
                            // A base class whose own bases include cls is skipped, which keeps the
                            // recursion from cycling between the two.
                            IClassInterface ci = bc[j];

                            // Check that we don't have a circular reference

                            if (ci.HasBaseType(cls))
                            {
                                continue;
                            }

                            // Lengths are compared first, then a culture-aware comparison with
                            // ignoreCase set to !caseSensitive; for a case-insensitive project
                            // "system.web.services.webservice" matches.
                            if (ci.FullyQualifiedName != null &&
                                baseType != null &&
                                ci.FullyQualifiedName.Length == baseType.Length &&
                                string.Compare(ci.FullyQualifiedName, baseType, !caseSensitive, Thread.CurrentThread.CurrentCulture) == 0)
                            {
                                return true;
                            }

                            // A base class with the same full name as cls is skipped instead of
                            // being followed.
                            if (ci.FullyQualifiedName != null &&
                                cls.FullyQualifiedName != null &&
                                ci.FullyQualifiedName.Length == cls.FullyQualifiedName.Length &&
                                string.Compare(ci.FullyQualifiedName, cls.FullyQualifiedName, !caseSensitive, Thread.CurrentThread.CurrentCulture) == 0)
                            {
                                continue;
                            }

                            // Each recursive call reads case sensitivity from that base class's
                            // own first declaration, so the setting can change as the chain is
                            // climbed.
                            if (checkUsingsToExpand)
                            {
                                if (ci.BaseTypes != null) 
                                {
                                    if (ci.BaseTypes.Count > 0)
                                    {
                                        // Using a recursive call to drill down
                                        // the inheritance chain to find if this
                                        // class is a sub-class of some class.

                                        if (HasBaseTypeOf(ci, baseType, true))
                                        {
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
        /// A listed rule matches when name and category are equal by ordinal comparison and the two
        /// elements compare equal; a null element on either side never matches.
        /// </summary>
        private static bool RuleContainedInList(IRule rule, RulesCollection list)
        {
            if (list != null)
            {
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    IRule exclRule = list[j];

                    if (string.Equals(rule.Name, exclRule.Name))
                    {
                        if (string.Equals(rule.Category, exclRule.Category))
                        {
                            IComparable loc1 = rule.Element;
                            IComparable loc2 = exclRule.Element;

                            if (loc1 != null &&
                                loc2 != null)
                            {
                                // Two project elements also match when their file names are equal
                                // ignoring case; if they differ, CompareTo still gets a chance
                                // below.
                                if (loc1 is IProjectInfo &&
                                    loc2 is IProjectInfo)
                                {
                                    IProjectInfo elem1 = (IProjectInfo)loc1;
                                    IProjectInfo elem2 = (IProjectInfo)loc2;

                                    if (string.Compare(elem1.FileName, elem2.FileName, true, Thread.CurrentThread.CurrentCulture) == 0)
                                    {
                                        return true;
                                    }
                                }

                                if (loc1.CompareTo(loc2) == 0)
                                {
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
        /// IDs are compared ordinally; string.Equals treats two null IDs as equal, so a rule
        /// without an ID matches a listed rule without one.
        /// </summary>
        private static bool RuleIDContainedInList(IRule rule, RulesCollection list)
        {
            if (list != null)
            {
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    IRule exclRule = list[j];

                    if (string.Equals(rule.ID, exclRule.ID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool RuleFileContainedInList(IRule rule, FileCollection files)
        {
            if (files != null)
            {
                for (int i = files.Count, j = 0; j < i; j++)
                {
                    FileCollection.FileItem exclFile = files[j];

                    // The rule's full file name is compared with each listed file name, lengths
                    // first, then ignoring case under the current culture.
                    string ruleFile = rule.GetFullFileName();

                    if (ruleFile != null)
                    {
                        if (exclFile.FileName != null)
                        {
                            if (ruleFile.Length == exclFile.FileName.Length &&
                                (string.Compare(ruleFile, exclFile.FileName, true, Thread.CurrentThread.CurrentCulture) == 0))
                            {
                                // This file IS in the exclude list.

                                string file = exclFile.FileName;

                                if (file != null)
                                {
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
        /// The rule's project is held as a name and compared with each listed project name, lengths
        /// first, then ignoring case under the current culture.
        /// </summary>
        private static bool RuleProjectContainedInList(IRule rule, ProjectCollection projects)
        {
            if (projects != null)
            {
                for (int i = projects.Count, j = 0; j < i; j++)
                {
                    ProjectCollection.ProjectItem exclProj = projects[j];

                    if (rule.Project != null)
                    {
                        if (exclProj.Project != null)
                        {
                            if (rule.Project.Length == exclProj.Project.Length &&
                                (string.Compare(rule.Project, exclProj.Project, true, Thread.CurrentThread.CurrentCulture) == 0))
                            {
                                // This project IS in the exclude list.

                                string projByName = exclProj.Project;

                                if (projByName != null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
