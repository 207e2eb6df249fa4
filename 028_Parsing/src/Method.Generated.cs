/*
 * Models a parsed method: it holds the body block, parameters, local variables and constants, init
 * expression, implements and handles lists and type parameters, and derives names, identifiers,
 * matching and ordering from them. Name and DisplayName are worked out lazily from the inherited
 * fully qualified name and cached. IsConstructor and IsDestructor steer how the reflection ID,
 * ReflectionName and the XML reflection output describe the member. Three comparison paths order
 * or match methods by name, return type and parameters: a signature match, an interface-member
 * match, and IComparable against another model method or an EnvDTE code function. Serialize writes
 * the body, variables and constants out and drops them; under memory optimization Cleanup releases
 * them and Deserialize reloads through the base.
 */
namespace Parsing
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Xml;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Abstract base for method-like members. FullyQualifiedNameValue, ReturnTypeValue, RegionData,
    /// ParentValue and the serialization and reflection-writing members it overrides are inherited,
    /// not declared here. Derived types fill the fields below through the property setters and lazy
    /// getters.
    /// </summary>
    internal abstract class CodeMethodBase : ReflectionWriter, TalreLio.CodeObjectModel.Reflection.IMethod, TalreLio.CodeObjectModel.Reflection.IMember, TalreLio.CodeObjectModel.Reflection.IDecoration, System.IComparable, TalreLio.CodeObjectModel.Reflection.IClassContent, TalreLio.CodeObjectModel.Reflection.IReturnTypeContent, TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier, TalreLio.CodeObjectModel.Reflection.IScope, TalreLio.CodeObjectModel.Reflection.IRoutine, TalreLio.CodeObjectModel.Reflection.IInitExpression, TalreLio.CodeObjectModel.Reflection.IParameters, TalreLio.CodeObjectModel.Reflection.ISelectAdapter, TalreLio.CodeObjectModel.Reflection.IImplementsIdentifiers, TalreLio.CodeObjectModel.Reflection.IHandlesIdentifiers, TalreLio.CodeObjectModel.Reflection.ITypeParameters
    {
        #region ' Variables '

        /// <summary>
        /// Method body. Serialize sets it to null after writing it out, and Cleanup does the same
        /// under memory optimization, so any reader must allow for a missing body after those
        /// calls.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IBlock BlockValue;
        /// <summary>
        /// Source region of the parameter list. ParameterRegion reads and writes it without any
        /// checks.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IRegion ParameterRegionValue;
        /// <summary>
        /// Init expression. Its identifiers are added to Identifiers. Cleanup gives it only
        /// PartialCleanup and keeps the reference.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IExpression InitExpressionValue;
        protected bool SelectedFlag;
        /// <summary>
        /// Stays null until ImplementsIdentifiers is first read. Identifiers tests the field
        /// directly, so reading it never forces the collection to be created.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IdentifierCollection ImplementsIdentifiersValue;
        /// <summary>
        /// Holds one identifier collection per handles entry. Identifiers adds the entries in list
        /// order.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList HandlesIdentifiersValue;
        /// <summary>
        /// Parameters, variables and constants are created lazily by their properties. Cleanup sets
        /// variables and constants back to null, but parameters only get a partial cleanup and stay
        /// attached.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ParameterCollection ParametersValue;
        private TalreLio.CodeObjectModel.Reflection.LocalConstantCollection ConstantsValue;
        private TalreLio.CodeObjectModel.Reflection.VariableCollection VariablesValue;
        /// <summary>
        /// Created lazily by TypeParameters. The reflection writers emit a templates element only
        /// when it holds at least one entry.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.ClassBaseCollection TypeParameterList;
        /// <summary>
        /// Copy of the body block's region, taken by Serialize or Cleanup, with its end moved to
        /// the method's own end. Deserialize only acts when this is set.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.IRegion RegionValue;
        /// <summary>
        /// Cache for Name. It is filled on the first read that finds a non-null fully qualified
        /// name.
        /// </summary>
        private String NameValue;
        /// <summary>
        /// Cache for DisplayName, which is Name cut before its first backtick.
        /// </summary>
        private String DisplayNameValue;

        #endregion

        #region ' Init '

        /// <summary>
        /// Empty. All state arrives later through property setters and the lazily created
        /// collections.
        /// </summary>
        protected CodeMethodBase()
        {

        }

        #endregion

        #region ' Properties '

        /// <summary>
        /// Takes the text after the last dot of the fully qualified name and caches it. For
        /// example, N.C.Foo gives Foo, and a name with no dot is used whole. While the fully
        /// qualified name is still null, this returns null and caches nothing, so a later read can
        /// still succeed.
        /// </summary>
        public override String Name
        {
            get
            {
                if ((this.NameValue == null))
                {
                    if ((this.FullyQualifiedNameValue == null))
                    {
                        return null;
                    }
                    int num = this.FullyQualifiedNameValue.LastIndexOf('.');
                    if ((num < 0))
                    {
                        this.NameValue = this.FullyQualifiedNameValue;
                    }
                    else
                    {
                        this.NameValue = this.FullyQualifiedNameValue.Substring((num + 1));
                    }
                }
                return this.NameValue;
            }
        }

        /// <summary>
        /// Builds a new collection on every read, so anything added to the result is not kept. It
        /// starts with this member's own identifier, then adds the return type, init expression,
        /// implements list, each handles list, body, parameters, variables and constants in that
        /// order, skipping any part that is null. After Serialize or Cleanup the body, variables
        /// and constants can be null and then drop out of the result.
        /// </summary>
        public override TalreLio.CodeObjectModel.Reflection.IdentifierCollection Identifiers
        {
            get
            {
                TalreLio.CodeObjectModel.Reflection.IdentifierCollection NewIdentifiers = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
                NewIdentifiers.Add(this.my_identifier);
                if ((this.ReturnTypeValue != null))
                {
                    NewIdentifiers.AddRange(this.ReturnTypeValue.GetAllIdentifiers());
                }
                if ((this.InitExpressionValue != null))
                {
                    NewIdentifiers.AddRange(this.GetExpressionIdentifiers(this.InitExpressionValue));
                }
                if ((this.ImplementsIdentifiersValue != null))
                {
                    NewIdentifiers.AddRange(this.ImplementsIdentifiersValue);
                }
                if ((this.HandlesIdentifiersValue != null))
                {
                    // Each handles entry is a whole identifier collection, so all of them are
                    // flattened into the one result.
                    int count = this.HandlesIdentifiersValue.Count;
                    for (int i = 0; (i < count); i = (i + 1))
                    {
                        NewIdentifiers.AddRange(this.HandlesIdentifiersValue[i]);
                    }
                }
                if ((this.BlockValue != null))
                {
                    NewIdentifiers.AddRange(this.GetBlockIdentifiers(this.BlockValue));
                }
                if ((this.ParametersValue != null))
                {
                    NewIdentifiers.AddRange(this.GetParameterIdentifiers(this.ParametersValue));
                }
                if ((this.VariablesValue != null))
                {
                    NewIdentifiers.AddRange(this.GetVariableIdentifiers(this.VariablesValue));
                }
                if ((this.ConstantsValue != null))
                {
                    NewIdentifiers.AddRange(this.GetConstantIdentifiers(this.ConstantsValue));
                }
                return NewIdentifiers;
            }
        }

        /// <summary>
        /// Creates an empty collection on first read so callers can add to it directly. Every later
        /// read returns the same instance.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.IdentifierCollection ImplementsIdentifiers
        {
            get
            {
                if ((this.ImplementsIdentifiersValue == null))
                {
                    this.ImplementsIdentifiersValue = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
                }
                return this.ImplementsIdentifiersValue;
            }
        }

        /// <summary>
        /// Same lazy pattern as ImplementsIdentifiers: an empty list is created on first read and
        /// returned from then on.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList HandlesIdentifiers
        {
            get
            {
                if ((this.HandlesIdentifiersValue == null))
                {
                    this.HandlesIdentifiersValue = new TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList();
                }
                return this.HandlesIdentifiersValue;
            }
        }

        public bool Selected
        {
            get
            {
                return this.SelectedFlag;
            }
            set
            {
                this.SelectedFlag = value;
            }
        }

        /// <summary>
        /// Plain accessor. Nothing here fills it from the parsed body.
        /// </summary>
        public virtual TalreLio.CodeObjectModel.Reflection.IRegion ParameterRegion
        {
            get
            {
                return this.ParameterRegionValue;
            }
            set
            {
                this.ParameterRegionValue = value;
            }
        }

        /// <summary>
        /// Plain accessor over the body field. It reads null after Serialize, or after Cleanup
        /// under memory optimization, even if a body was parsed.
        /// </summary>
        public virtual TalreLio.CodeObjectModel.Reflection.IBlock Block
        {
            get
            {
                return this.BlockValue;
            }
            set
            {
                this.BlockValue = value;
            }
        }

        public virtual TalreLio.CodeObjectModel.Reflection.IExpression InitExpression
        {
            get
            {
                return this.InitExpressionValue;
            }
            set
            {
                this.InitExpressionValue = value;
            }
        }

        /// <summary>
        /// True when there is no return type at all. It is also true when the name is exactly
        /// #ctor, checked by length and then ordinally, and the member is neither an anonymous
        /// method nor a destructor. Because a missing return type is enough on its own, a
        /// destructor also reports true here. That is why the reflection code tests IsConstructor
        /// together with IsDestructor == false when it means a real constructor.
        /// </summary>
        public bool IsConstructor
        {
            get
            {
                string name = this.Name;
                if (((this.ReturnTypeValue == null)
                            || ((name != null)
                            && (name.Length == "#ctor".Length)
                            && (string.Compare(name, "#ctor", System.StringComparison.Ordinal) == 0)
                            && ((this is TalreLio.CodeObjectModel.Reflection.IAnonymousMethod) == false)
                            && (this.IsDestructor == false))))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True only when there is no return type and the name begins with a tilde, as in ~Foo. Any
        /// member that has a return type is never reported as a destructor.
        /// </summary>
        public bool IsDestructor
        {
            get
            {
                string name = this.Name;
                if ((this.ReturnTypeValue == null))
                {
                    if ((name.Length > 0))
                    {
                        return (name[0] == '~');
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The getter replaces a missing collection with an empty one, so the comparers can read
        /// Count without a null test. The setter may store null, and the next read then creates a
        /// fresh empty collection.
        /// </summary>
        public virtual TalreLio.CodeObjectModel.Reflection.ParameterCollection Parameters
        {
            get
            {
                if ((this.ParametersValue == null))
                {
                    this.ParametersValue = new TalreLio.CodeObjectModel.Reflection.ParameterCollection();
                }
                return this.ParametersValue;
            }
            set
            {
                this.ParametersValue = value;
            }
        }

        /// <summary>
        /// Same lazy pattern as Parameters. After Serialize or Cleanup has cleared the field, a
        /// read hands out a new empty collection.
        /// </summary>
        public virtual TalreLio.CodeObjectModel.Reflection.LocalConstantCollection Constants
        {
            get
            {
                if ((this.ConstantsValue == null))
                {
                    this.ConstantsValue = new TalreLio.CodeObjectModel.Reflection.LocalConstantCollection();
                }
                return this.ConstantsValue;
            }
            set
            {
                this.ConstantsValue = value;
            }
        }

        /// <summary>
        /// Same lazy pattern as Parameters. After Serialize or Cleanup has cleared the field, a
        /// read hands out a new empty collection.
        /// </summary>
        public virtual TalreLio.CodeObjectModel.Reflection.VariableCollection Variables
        {
            get
            {
                if ((this.VariablesValue == null))
                {
                    this.VariablesValue = new TalreLio.CodeObjectModel.Reflection.VariableCollection();
                }
                return this.VariablesValue;
            }
            set
            {
                this.VariablesValue = value;
            }
        }

        /// <summary>
        /// Cuts Name at its first backtick and caches the result, so Foo`1 shows as Foo and Foo
        /// stays Foo. A null Name gives null, which leaves the cache empty, so the next read tries
        /// again.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                if ((this.DisplayNameValue == null))
                {
                    String name = this.Name;
                    if ((name != null))
                    {
                        int index = name.IndexOf('`');
                        if ((index >= 0))
                        {
                            name = name.Substring(0, index);
                        }
                    }
                    this.DisplayNameValue = name;
                }
                return this.DisplayNameValue;
            }
        }

        /// <summary>
        /// Created on first read. Because of that, the reflection writers' null test always passes,
        /// and only the Count check decides whether templates are written.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.ClassBaseCollection TypeParameters
        {
            get
            {
                if ((this.TypeParameterList == null))
                {
                    this.TypeParameterList = new TalreLio.CodeObjectModel.Reflection.ClassBaseCollection();
                }
                return this.TypeParameterList;
            }
        }
        #endregion

        #region ' Methods '

        /// <summary>
        /// Passes the body's statements and the enumerator to the static ReflectionWriter search.
        /// Returns null without searching when there is no body or its statement list is null or
        /// empty, which includes any time after Serialize or Cleanup has cleared the body.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.IExpression SearchForExpression(TalreLio.CodeObjectModel.Reflection.ExpressionEnumeratorDelegate expressionEnumerator)
        {
            if ((this.BlockValue != null))
            {
                if ((((TalreLio.CodeObjectModel.Reflection.IBlockContent)this.BlockValue).Statements != null))
                {
                    if ((((TalreLio.CodeObjectModel.Reflection.IBlockContent)this.BlockValue).Statements.Count > 0))
                    {
                        return ReflectionWriter.SearchForExpression(((TalreLio.CodeObjectModel.Reflection.IBlockContent)this.BlockValue).Statements, expressionEnumerator);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false for a null method. A length difference between the two names ends the test
        /// quickly; otherwise string.Equals decides with an ordinal, case-sensitive check that
        /// ignores the project's case setting.
        /// </summary>
        public bool CompareSignature(TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            if ((method != null))
            {
                string thisName = this.Name;
                string methodName = method.Name;
                if (((thisName != null) 
                            && (methodName != null)))
                {
                    if ((thisName.Length != methodName.Length))
                    {
                        return false;
                    }
                }
                // string.Equals also treats two null names as equal and a single null name as
                // different.
                if ((string.Equals(thisName, methodName) == false))
                {
                    return false;
                }
                TalreLio.CodeObjectModel.Reflection.ParameterCollection thisParameters = this.Parameters;
                TalreLio.CodeObjectModel.Reflection.ParameterCollection methodParameters = method.Parameters;
                // A signature matches only if the name, the parameter count and each parameter's
                // modifier and type match in order. The return type is not compared here.
                if ((thisParameters.Count != methodParameters.Count))
                {
                    return false;
                }
                int parametersCount = thisParameters.Count;
                for (int i = 0; (i < parametersCount); i = (i + 1))
                {
                    // Modifiers are compared with Equals at the same position before the types.
                    TalreLio.CodeObjectModel.Reflection.ParameterModifier parameterModifier = thisParameters[i].Modifier;
                    if ((parameterModifier.Equals(methodParameters[i].Modifier) == false))
                    {
                        return false;
                    }
                    // A parameter type here is compared with the project's CaseSensitive flag,
                    // which counts as false when the project is missing. A parameter on this side
                    // with no type accepts any type on the other side.
                    if (((thisParameters[i].ReturnType != null) 
                                && (thisParameters[i].ReturnType.CompareTo(methodParameters[i], methodParameters[i].ReturnType, ((this.ProjectFile.Project != null) 
                                && this.ProjectFile.Project.CaseSensitive)) != 0)))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for a match and otherwise a signed difference, so it can both match and order
        /// interface members. A null method gives -1.
        /// </summary>
        public int CompareToInterfaceMember(TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            if ((method != null))
            {
                int flag;
                // Case sensitivity comes from this method's project, otherwise from the other
                // method's project, otherwise it is false.
                bool caseSensitive = false;
                if ((this.ProjectFile.Project != null))
                {
                    caseSensitive = this.ProjectFile.Project.CaseSensitive;
                }
                else
                {
                    if ((method.ProjectFile.Project != null))
                    {
                        caseSensitive = method.ProjectFile.Project.CaseSensitive;
                    }
                }
                // Applies when a dot appears after the first character, as in IFoo.Bar. If one
                // fully qualified name is strictly longer than the other and starts with it, the
                // result is 0 at once. Case-insensitive prefix tests use the current culture,
                // while the ordering below uses ordinal rules.
                if ((this.FullyQualifiedNameValue.IndexOf('.') > 0))
                {
                    int thisFullyQualifiedNameLength = this.FullyQualifiedNameValue.Length;
                    int methodFullyQualifiedNameLength = method.FullyQualifiedName.Length;
                    if (caseSensitive)
                    {
                        if ((thisFullyQualifiedNameLength > methodFullyQualifiedNameLength))
                        {
                            if (this.FullyQualifiedNameValue.StartsWith(method.FullyQualifiedName))
                            {
                                return 0;
                            }
                        }
                        if ((thisFullyQualifiedNameLength < methodFullyQualifiedNameLength))
                        {
                            if (method.FullyQualifiedName.StartsWith(this.FullyQualifiedNameValue))
                            {
                                return 0;
                            }
                        }
                    }
                    else
                    {
                        if ((thisFullyQualifiedNameLength > methodFullyQualifiedNameLength))
                        {
                            if (this.FullyQualifiedNameValue.StartsWith(method.FullyQualifiedName, System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                return 0;
                            }
                        }
                        if ((thisFullyQualifiedNameLength < methodFullyQualifiedNameLength))
                        {
                            if (method.FullyQualifiedName.StartsWith(this.FullyQualifiedNameValue, System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                return 0;
                            }
                        }
                    }
                    // Otherwise length decides before text. For example, lengths 12 and 9 give 3
                    // without comparing characters; only equal lengths reach the ordinal or
                    // ordinal-ignore-case comparison.
                    flag = (thisFullyQualifiedNameLength - methodFullyQualifiedNameLength);
                    if ((flag == 0))
                    {
                        flag = string.Compare(this.FullyQualifiedNameValue, method.FullyQualifiedName, (caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase));
                    }
                    if ((flag != 0))
                    {
                        return flag;
                    }
                }
                else
                {
                    // Without such a dot only the short names are compared, by length and then by
                    // text. If either name is null this step is skipped and the return type and
                    // parameters decide.
                    String thisName = this.Name;
                    String methodName = method.Name;
                    if (((thisName != null) 
                                && (methodName != null)))
                    {
                        flag = (thisName.Length - methodName.Length);
                        if ((flag == 0))
                        {
                            flag = string.Compare(thisName, methodName, (caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase));
                        }
                        if ((flag != 0))
                        {
                            return flag;
                        }
                    }
                }
                // The return type is compared only when this side has one. A missing return type
                // here skips straight to the parameters.
                if ((this.ReturnType != null))
                {
                    // This uses the case sensitivity worked out above, so the project may be
                    // missing here as well.
                    if ((flag = this.ReturnType.CompareTo(method, method.ReturnType, caseSensitive)) != 0)
                    {
                        return flag;
                    }
                }
                TalreLio.CodeObjectModel.Reflection.ParameterCollection thisParameters = this.Parameters;
                TalreLio.CodeObjectModel.Reflection.ParameterCollection methodParameters = method.Parameters;
                // Only the positions both lists share are compared. If those all match, the
                // difference in counts decides; for example, 2 against 3 parameters gives -1.
                int loopCount = (thisParameters.Count < methodParameters.Count) ? thisParameters.Count : methodParameters.Count;
                for (int i = 0; (i < loopCount); i = (i + 1))
                {
                    if ((thisParameters[i].ReturnType != null))
                    {
                        // This step takes case sensitivity from each parameter's parent project
                        // rather than from the value worked out above.
                        if ((flag = thisParameters[i].ReturnType.CompareTo(methodParameters[i], methodParameters[i].ReturnType, thisParameters[i].Parent.ProjectFile.Project.CaseSensitive)) != 0)
                        {
                            return flag;
                        }
                    }
                }
                return (thisParameters.Count - methodParameters.Count);
            }
            // A null method always sorts as -1.
            return -1;
        }

        /// <summary>
        /// Compare two CodeObjectModel method objects
        /// </summary>
        /// <param name="method">The Reflection.IMethod method.</param>
        public virtual int CompareTo2(TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            // This is the ordering IComparable uses for model methods. The base comparison runs
            // first, then fully qualified name length, then its text, then return type, then each
            // shared parameter through Comparer.Default, and finally the parameter count.
            if ((method != null))
            {
                int flag;
                if ((flag = base.CompareTo2(method)) != 0)
                {
                    return flag;
                }
                // Same fallback as CompareToInterfaceMember: this project, then the other method's
                // project, then case-insensitive.
                bool caseSensitive = false;
                if ((this.ProjectFile.Project != null))
                {
                    caseSensitive = this.ProjectFile.Project.CaseSensitive;
                }
                else
                {
                    if ((method.ProjectFile.Project != null))
                    {
                        caseSensitive = method.ProjectFile.Project.CaseSensitive;
                    }
                }
                String thisFullyQualifiedName = this.FullyQualifiedName;
                String methodFullyQualifiedName = method.FullyQualifiedName;
                if (((thisFullyQualifiedName != null) 
                            && (methodFullyQualifiedName != null)))
                {
                    // Length decides first, but only when both names exist. For example, A.Foo and
                    // A.Bar both have length 5 and fall through to the text comparison, where F
                    // sorts after B, so the result is positive.
                    flag = (thisFullyQualifiedName.Length - methodFullyQualifiedName.Length);
                    if ((flag != 0))
                    {
                        return flag;
                    }
                }
                // string.Compare orders null before any string and treats two nulls as equal, so a
                // missing name on either side still gives an order.
                flag = string.Compare(thisFullyQualifiedName, methodFullyQualifiedName, (caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase));
                if ((flag != 0))
                {
                    return flag;
                }
                if ((this.ReturnType != null))
                {
                    if ((flag = this.ReturnType.CompareTo(method, method.ReturnType, caseSensitive)) != 0)
                    {
                        return flag;
                    }
                }
                TalreLio.CodeObjectModel.Reflection.ParameterCollection thisParameters = this.Parameters;
                TalreLio.CodeObjectModel.Reflection.ParameterCollection methodParameters = method.Parameters;
                // Comparer.Default defers to the parameter objects' own IComparable implementation
                // for each pair.
                IComparer thisComparer = Comparer.Default;
                int loopCount = (thisParameters.Count < methodParameters.Count) ? thisParameters.Count : methodParameters.Count;
                for (int i = 0; (i < loopCount); i = (i + 1))
                {
                    if ((flag = thisComparer.Compare(thisParameters[i], methodParameters[i])) != 0)
                    {
                        return flag;
                    }
                }
                // All shared parameters are equal, so the count difference decides; equal counts
                // mean the methods compare as equal.
                return (thisParameters.Count - methodParameters.Count);
            }
            return -1;
        }

        /// <summary>
        /// Matches this method against an EnvDTE code function and returns -1 for a null function.
        /// Every failed prefix test also returns -1 rather than a true ordering, so the result
        /// shows a match more than it sorts.
        /// </summary>
        public virtual int CompareTo3(EnvDTE.CodeFunction second)
        {
            if ((second != null))
            {
                // The function's full name must start with this fully qualified name; for example,
                // a function named N.C.Foo passes for N.C.Foo.
                if ((second.FullName.StartsWith(this.FullyQualifiedName) == false))
                {
                    return -1;
                }
                int flag;
                // A System.Void return type becomes the empty string, and every type name starts
                // with the empty string, so a void method passes the type test for any function.
                // Any other return type's full name must be a prefix of the function's type name.
                string returnTypeFullyQualifiedName = ((this.ReturnType != null) ? this.ReturnType.FullyQualifiedName : string.Empty);
                if ((string.Compare(returnTypeFullyQualifiedName, "System.Void") == 0))
                {
                    returnTypeFullyQualifiedName = string.Empty;
                }
                if ((this.ReturnType != null))
                {
                    if ((second.Type.AsFullName.StartsWith(returnTypeFullyQualifiedName) == false))
                    {
                        return -1;
                    }
                }
                // EnvDTE element collections are 1-based, so zero-based index i is read with
                // Item(i + 1).
                TalreLio.CodeObjectModel.Reflection.ParameterCollection thisParameters = this.Parameters;
                EnvDTE.CodeElements secondParameters = second.Parameters;
                IComparer thisComparer = Comparer.Default;
                int loopCount = (thisParameters.Count < secondParameters.Count) ? thisParameters.Count : secondParameters.Count;
                for (int i = 0; (i < loopCount); i = (i + 1))
                {
                    // Comparer.Default asks this side's parameter to compare itself with the
                    // EnvDTE CodeParameter.
                    flag = thisComparer.Compare(thisParameters[i], ((EnvDTE.CodeParameter)(secondParameters.Item((i + 1)))));
                    if ((flag != 0))
                    {
                        return flag;
                    }
                }
                return (thisParameters.Count - secondParameters.Count);
            }
            return -1;
        }

        /// <summary>
        /// Ignores the project argument and returns DisplayName, that is, Name cut at its first
        /// backtick.
        /// </summary>
        public virtual String GetMethodName(TalreLio.CodeObjectModel.Reflection.IProject project)
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Does nothing unless the parser service is set to optimize for memory. In that case it
        /// runs the base cleanup and releases the body, variables and constants, and keeps the
        /// body's region in RegionValue for Deserialize to test.
        /// </summary>
        public override void Cleanup()
        {
            if (((TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Optimization == TalreLio.CodeObjectModel.Reflection.OptimizeFor.Memory)
            {
                base.Cleanup();
                if ((this.BlockValue != null))
                {
                    // The saved region is the block's own region object, with its end overwritten
                    // by the whole method's end from RegionData.
                    this.RegionValue = (this.BlockValue as TalreLio.CodeObjectModel.Reflection.IScope).Region;
                    if ((this.RegionValue != null))
                    {
                        this.RegionValue.EndLine = this.RegionData.EndLine;
                        this.RegionValue.EndColumn = this.RegionData.EndColumn;
                        this.RegionValue.EndOffset = this.RegionData.EndOffset;
                        if ((this.Project.Language == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic))
                        {
                            if ((this.RegionValue.EndColumn != 1))
                            {
                                this.RegionValue.EndLine = (this.RegionValue.EndLine + 1);
                                this.RegionValue.EndColumn = 1;
                            }
                        }
                    }
                    // The block cleans itself up before the reference is dropped, so it is no
                    // longer reachable through Block.
                    this.BlockValue.Cleanup();
                    this.BlockValue = null;
                }
                if ((this.VariablesValue != null))
                {
                    this.VariablesValue.Cleanup();
                    this.VariablesValue = null;
                }
                if ((this.ConstantsValue != null))
                {
                    this.ConstantsValue.Cleanup();
                    this.ConstantsValue = null;
                }
                // Parameters and the init expression get only a partial cleanup and stay attached,
                // so Parameters and InitExpression remain readable afterwards.
                if ((this.ParametersValue != null))
                {
                    this.ParametersValue.PartialCleanup();
                }
                if ((this.InitExpressionValue != null))
                {
                    this.InitExpressionValue.PartialCleanup();
                }
            }
        }

        /// <summary>
        /// Runs only under memory optimization, and only when the method has a project and a region
        /// saved by Serialize or Cleanup. It cleans up first, then lets the base deserialize, then
        /// hands the saved region to the Cleanup overload, in that order.
        /// </summary>
        public override void Deserialize()
        {
            if (((TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Optimization == TalreLio.CodeObjectModel.Reflection.OptimizeFor.Memory)
            {
                if (((this.Project != null) 
                            && (this.RegionValue != null)))
                {
                    this.Cleanup();
                    base.Deserialize();
                    this.Cleanup(this.RegionValue);
                }
            }
        }

        /// <summary>
        /// Pushes a binary writer onto the serialization stack for the storage engine's
        /// serialization directory. The finally block always closes it, even when writing throws.
        /// </summary>
        public override void Serialize()
        {
            BinaryWriter writer = SerializationStack.Push(StorageEngine.Instance.SerializationDirectory);
            try
            {
                // Base data is written first. The body, then the variables, then the constants
                // follow only when a body exists, so a method without a body writes neither
                // variables nor constants.
                base.Serialize(writer);
                if ((this.BlockValue != null))
                {
                    // The region is saved as in Cleanup, with its end moved to the method's end,
                    // but without the Visual Basic line adjustment.
                    this.RegionValue = (this.BlockValue as TalreLio.CodeObjectModel.Reflection.IScope).Region;
                    if ((this.RegionValue != null))
                    {
                        this.RegionValue.EndLine = this.RegionData.EndLine;
                        this.RegionValue.EndColumn = this.RegionData.EndColumn;
                        this.RegionValue.EndOffset = this.RegionData.EndOffset;
                    }
                    // Once written, the variables, the constants and then the body are set to
                    // null. Afterwards Block reads null, and Variables and Constants hand out new
                    // empty collections.
                    this.BlockValue.Serialize(writer);
                    if ((this.VariablesValue != null))
                    {
                        this.VariablesValue.Serialize(writer);
                        this.VariablesValue = null;
                    }
                    if ((this.ConstantsValue != null))
                    {
                        this.ConstantsValue.Serialize(writer);
                        this.ConstantsValue = null;
                    }
                    this.BlockValue = null;
                }
            }
            finally
            {
                if ((writer != null))
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Builds the member ID without parameters in the M: form of .NET documentation IDs:
        /// M:Parent.Name, or M:Name without a parent. Constructors use #ctor, and backticks after
        /// the first character are doubled. For an explicit interface implementation, the
        /// interface's full name with dots turned into # and a trailing # is put before the name.
        /// For example, parent N.C, interface N.IFoo and name Bar give M:N.C.N#IFoo#Bar. Spaces
        /// then go through ReplaceSpaces.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        internal override string BuildReflectionId()
        {
            StringBuilder keyword = new StringBuilder();
            string methodName = this.Name;
            if ((this.IsConstructor && (this.IsDestructor == false)))
            {
                methodName = "#ctor";
            }
            if ((methodName != null))
            {
                if ((methodName.IndexOf('`') > 0))
                {
                    methodName = methodName.Replace("`", "``");
                }
            }
            String outType = string.Empty;
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                TalreLio.CodeObjectModel.Reflection.IType returnType = this.ExplicitDeclarationInterfaceType.FindType(this, null);
                if ((returnType != null))
                {
                    outType = returnType.FullyQualifiedName;
                    if ((outType != null))
                    {
                        if ((outType.Length > 0))
                        {
                            outType = (outType.Replace(".", "#") + "#");
                        }
                    }
                }
            }
            if ((this.ParentValue != null))
            {
                keyword.Append(("M:" 
                                + (this.ParentValue.FullyQualifiedName + ("." 
                                + (outType + methodName)))));
            }
            else
            {
                keyword.Append(("M:" 
                                + (outType + methodName)));
            }
            return this.ReplaceSpaces(keyword.ToString());
        }

        /// <summary>
        /// Builds the same prefix as BuildReflectionId, then appends the parameters' own
        /// ReflectionName values in parentheses, separated by commas. A method with no parameters
        /// gets no parentheses, so Foo() gives M:N.C.Foo, while Foo(int) gives M:N.C.Foo(...) with
        /// the parameter's name inside.
        /// </summary>
        public override string ReflectionName
        {
            get
            {
                StringBuilder Info = new StringBuilder();
                string methodName = this.Name;
                if ((this.IsConstructor && (this.IsDestructor == false)))
                {
                    methodName = "#ctor";
                }
                if ((methodName != null))
                {
                    if ((methodName.IndexOf('`') > 0))
                    {
                        methodName = methodName.Replace("`", "``");
                    }
                }
                String outType = string.Empty;
                if ((this.ExplicitDeclarationInterfaceType != null))
                {
                    TalreLio.CodeObjectModel.Reflection.IType returnType = this.ExplicitDeclarationInterfaceType.FindType(this, null);
                    if ((returnType != null))
                    {
                        outType = returnType.FullyQualifiedName;
                        if ((outType != null))
                        {
                            if ((outType.Length > 0))
                            {
                                outType = (outType.Replace(".", "#") + "#");
                            }
                        }
                    }
                }
                if ((this.ParentValue != null))
                {
                    Info.Append(("M:" 
                                    + (this.ParentValue.FullyQualifiedName + ("." 
                                    + (outType + methodName)))));
                }
                else
                {
                    Info.Append(("M:" 
                                    + (outType + methodName)));
                }
                // Null entries in the list write nothing.
                TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters = this.Parameters;
                if ((parameters != null))
                {
                    if ((parameters.Count > 0))
                    {
                        Info.Append('(');
                        int parametersCount = parameters.Count;
                        for (int i = 0; (i < parametersCount); i = (i + 1))
                        {
                            TalreLio.CodeObjectModel.Reflection.IParameter parameter = parameters[i];
                            if ((parameter != null))
                            {
                                Info.Append(parameter.ReflectionName);
                                if ((i < (parametersCount - 1)))
                                {
                                    Info.Append(',');
                                }
                            }
                        }
                        Info.Append(')');
                    }
                }
                return this.ReplaceSpaces(Info.ToString());
            }
        }

        /// <summary>
        /// Writes this method as an inherited member: an api attribute, then apidata, memberdata
        /// and proceduredata, then templates, parameters, returns and implements, and the base
        /// output last. The first write is an attribute, so the caller must already have an element
        /// open.
        /// </summary>
        public override void WriteInheritedReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
        {
            writer.WriteAttributeString("api", this.ReflectionName);
            writer.WriteStartElement("apidata");
            if ((this.IsConstructor && (this.IsDestructor == false)))
            {
                writer.WriteAttributeString("name", ".ctor");
            }
            else
            {
                // A generic name is cut at its first backtick after the first character, so Foo`1
                // is written as Foo.
                writer.WriteAttributeString("name", ((this.Name != null) ? (((this.Name.IndexOf('`') > 0)) ? this.Name.Substring(0, this.Name.IndexOf('`')) : this.Name) : this.Name));
            }
            writer.WriteAttributeString("group", "member");
            // Only real constructors get their own subgroup; destructors and ordinary methods both
            // get method.
            if ((this.IsConstructor && (this.IsDestructor == false)))
            {
                writer.WriteAttributeString("subgroup", "constructor");
            }
            else
            {
                if ((this.IsDestructor == true))
                {
                    writer.WriteAttributeString("subgroup", "method");
                }
                else
                {
                    writer.WriteAttributeString("subgroup", "method");
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility", ReflectionClassBase.GetVisibilityName(this.Visibility));
            if ((this.IsStatic == true))
            {
                writer.WriteAttributeString("static", "true");
            }
            // special follows IsConstructor alone, without the destructor test used for name and
            // subgroup.
            if ((this.IsConstructor == true))
            {
                writer.WriteAttributeString("special", "true");
            }
            writer.WriteEndElement();
            writer.WriteStartElement("proceduredata");
            // Members of an interface are always written as abstract and virtual, whatever their
            // own flags say.
            if ((this.IsAbstract || (this.ParentValue is TalreLio.CodeObjectModel.Reflection.IInterface)))
            {
                writer.WriteAttributeString("abstract", "true");
            }
            // Boolean.ToString gives True or False, lowered with the invariant culture to true or
            // false.
            writer.WriteAttributeString("virtual", (this.IsVirtual || (this.ParentValue is TalreLio.CodeObjectModel.Reflection.IInterface)).ToString().ToLower(CultureInfo.InvariantCulture));
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                writer.WriteAttributeString("eii", "true");
            }
            writer.WriteEndElement();
            if ((this.TypeParameters != null))
            {
                if ((this.TypeParameters.Count > 0))
                {
                    writer.WriteStartElement("templates");
                    this.TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }
            if ((this.Parameters != null))
            {
                this.Parameters.WriteReflectionInfo(writer);
            }
            // A System.Void return type writes no returns element. Other return types are written
            // with this method and, when the parent has them, the parent's type parameters as
            // context.
            if ((this.ReturnType != null))
            {
                if ((this.ReturnType.FullyQualifiedName != "System.Void"))
                {
                    writer.WriteStartElement("returns");
                    this.ReturnType.WriteReflectionInfo(writer, this, (this.ParentValue as TalreLio.CodeObjectModel.Reflection.ITypeParameters), true);
                    writer.WriteEndElement();
                }
            }
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                // If the explicitly implemented members are not known yet, the parser service is
                // asked to update the parent's base types and members. Case sensitivity defaults
                // to true when there is no project file or project. The members are read again
                // afterwards, so nothing is written if the update did not fill them.
                if ((this.ExplicitDeclarationInterfaceTypeMembers == null))
                {
                    bool caseSensitive = true;
                    if ((this.ProjectFile != null))
                    {
                        if ((this.ProjectFile.Project != null))
                        {
                            caseSensitive = this.ProjectFile.Project.CaseSensitive;
                        }
                    }
                    ((TalreLio.CodeObjectModel.Reflection.IParserService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService)))).UpdateClassInterfaceBaseTypesAndMembers((this.Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface), caseSensitive, true);
                }
                // Each implemented member is written with its api ID and, when it has a parent, a
                // type element that refers to that parent's ID.
                if ((this.ExplicitDeclarationInterfaceTypeMembers != null))
                {
                    writer.WriteStartElement("implements");
                    int implementsCount = this.ExplicitDeclarationInterfaceTypeMembers.Count;
                    for (int i = 0; (i < implementsCount); i = (i + 1))
                    {
                        TalreLio.CodeObjectModel.Reflection.IMember implements = this.ExplicitDeclarationInterfaceTypeMembers[i];
                        writer.WriteStartElement("member");
                        writer.WriteAttributeString("api", implements.ReflectionName);
                        if ((implements.Parent != null))
                        {
                            writer.WriteStartElement("type");
                            writer.WriteAttributeString("api", ((TalreLio.CodeObjectModel.Reflection.IClassBase)implements.Parent).ReflectionName);
                            writer.WriteAttributeString("ref", "true");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            // The base output comes after all method-specific elements.
            base.WriteInheritedReflectionInfo(method, writer);
        }

        /// <summary>
        /// Writes the full topic entry for this method. It starts with an id attribute and
        /// topicdata with group api, plus eiiName for explicit interface implementations. It then
        /// follows the same element sequence as WriteInheritedReflectionInfo, except that
        /// memberdata can also carry an overload attribute.
        /// </summary>
        public override void WriteReflectionInfo(Hashtable fileNameHashtable, TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
        {
            writer.WriteAttributeString("id", this.ReflectionName);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                // eiiName is a dot followed by Name, so a method named Bar gives .Bar.
                writer.WriteAttributeString("eiiName", ("." 
                                + this.Name));
            }
            writer.WriteEndElement();
            writer.WriteStartElement("apidata");
            if ((this.IsConstructor && (this.IsDestructor == false)))
            {
                writer.WriteAttributeString("name", ".ctor");
            }
            else
            {
                writer.WriteAttributeString("name", ((this.Name != null) ? (((this.Name.IndexOf('`') > 0)) ? this.Name.Substring(0, this.Name.IndexOf('`')) : this.Name) : this.Name));
            }
            writer.WriteAttributeString("group", "member");
            if ((this.IsConstructor && (this.IsDestructor == false)))
            {
                writer.WriteAttributeString("subgroup", "constructor");
            }
            else
            {
                if ((this.IsDestructor == true))
                {
                    writer.WriteAttributeString("subgroup", "method");
                }
                else
                {
                    writer.WriteAttributeString("subgroup", "method");
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility", ReflectionClassBase.GetVisibilityName(this.Visibility));
            if ((this.IsStatic == true))
            {
                writer.WriteAttributeString("static", "true");
            }
            if ((this.IsConstructor == true))
            {
                writer.WriteAttributeString("special", "true");
            }
            // Overloads are checked only when the parent is a class or interface, because
            // HasOverloads casts the parent to that type. The value is Overload: plus the parent's
            // full name and the name cut at its backtick, for example Overload:N.C.Foo.
            if ((this.ParentValue is TalreLio.CodeObjectModel.Reflection.IClassInterface))
            {
                bool overload = this.HasOverloads();
                if ((overload == true))
                {
                    writer.WriteAttributeString("overload", ("Overload:" 
                                    + (this.ParentValue.FullyQualifiedName + ("." 
                                    + ((this.Name.IndexOf('`') <= 0) ? this.Name : this.Name.Substring(0, this.Name.IndexOf('`')))))));
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("proceduredata");
            if ((this.IsAbstract || (this.ParentValue is TalreLio.CodeObjectModel.Reflection.IInterface)))
            {
                writer.WriteAttributeString("abstract", "true");
            }
            writer.WriteAttributeString("virtual", (this.IsVirtual || (this.ParentValue is TalreLio.CodeObjectModel.Reflection.IInterface)).ToString().ToLower(CultureInfo.InvariantCulture));
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                writer.WriteAttributeString("eii", "true");
            }
            writer.WriteEndElement();
            if ((this.TypeParameters != null))
            {
                if ((this.TypeParameters.Count > 0))
                {
                    writer.WriteStartElement("templates");
                    this.TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }
            if ((this.Parameters != null))
            {
                this.Parameters.WriteReflectionInfo(writer);
            }
            if ((this.ReturnType != null))
            {
                if ((this.ReturnType.FullyQualifiedName != "System.Void"))
                {
                    writer.WriteStartElement("returns");
                    this.ReturnType.WriteReflectionInfo(writer, this, (this.ParentValue as TalreLio.CodeObjectModel.Reflection.ITypeParameters), true);
                    writer.WriteEndElement();
                }
            }
            if ((this.ExplicitDeclarationInterfaceType != null))
            {
                if ((this.ExplicitDeclarationInterfaceTypeMembers == null))
                {
                    bool caseSensitive = true;
                    if ((this.ProjectFile != null))
                    {
                        if ((this.ProjectFile.Project != null))
                        {
                            caseSensitive = this.ProjectFile.Project.CaseSensitive;
                        }
                    }
                    ((TalreLio.CodeObjectModel.Reflection.IParserService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService)))).UpdateClassInterfaceBaseTypesAndMembers((this.Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface), caseSensitive, true);
                }
                if ((this.ExplicitDeclarationInterfaceTypeMembers != null))
                {
                    writer.WriteStartElement("implements");
                    int implementsCount = this.ExplicitDeclarationInterfaceTypeMembers.Count;
                    for (int i = 0; (i < implementsCount); i = (i + 1))
                    {
                        TalreLio.CodeObjectModel.Reflection.IMember implements = this.ExplicitDeclarationInterfaceTypeMembers[i];
                        writer.WriteStartElement("member");
                        writer.WriteAttributeString("api", implements.ReflectionName);
                        if ((implements.Parent != null))
                        {
                            writer.WriteStartElement("type");
                            writer.WriteAttributeString("api", ((TalreLio.CodeObjectModel.Reflection.IClassBase)implements.Parent).ReflectionName);
                            writer.WriteAttributeString("ref", "true");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            // The base output comes after all method-specific elements.
            base.WriteReflectionInfo(fileNameHashtable, method, writer);
        }

        /// <summary>
        /// Dispatches on the argument's type. EnvDTE code functions go to CompareTo3. Anything else
        /// is cast with as to IMethod for CompareTo2, so an argument of another type arrives there
        /// as null and sorts as -1.
        /// </summary>
        int System.IComparable.CompareTo(Object second)
        {
            EnvDTE.CodeFunction func = (second as EnvDTE.CodeFunction);
            if ((func != null))
            {
                return this.CompareTo3(func);
            }
            return this.CompareTo2((second as TalreLio.CodeObjectModel.Reflection.IMethod));
        }

        /// <summary>
        /// Reports whether the parent holds more than one implicit method among the members its
        /// filter matches for this method. The parent is cast directly to IClassInterface, so the
        /// caller checks that type first.
        /// </summary>
        private bool HasOverloads()
        {
            bool nameReflectionRules = true;
            if ((this.Project != null))
            {
                nameReflectionRules = (this.Project.Language != TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic);
            }
            // Visual Basic projects turn name reflection rules off for the filter; any other
            // language, or a missing project, leaves them on.
            TalreLio.CodeObjectModel.Reflection.MemberCollection InnerMembers = ((TalreLio.CodeObjectModel.Reflection.IClassInterface)this.ParentValue).InnerMembers.Filter(this, nameReflectionRules);
            if ((InnerMembers != null))
            {
                if ((InnerMembers.Count > 1))
                {
                    // Explicit interface implementations and non-method members are not counted.
                    // If the filtered list holds Foo(), an explicit IBar.Foo and Foo(int), the
                    // counter reaches 2 at Foo(int) and true is returned at once.
                    int implicitCounter = 0;
                    int count = InnerMembers.Count;
                    for (int i = 0; (i < count); i = (i + 1))
                    {
                        TalreLio.CodeObjectModel.Reflection.IMethod Method = (InnerMembers[i] as TalreLio.CodeObjectModel.Reflection.IMethod);
                        if ((Method != null))
                        {
                            if ((Method.ExplicitDeclarationInterfaceType == null))
                            {
                                implicitCounter = (implicitCounter + 1);
                            }
                        }
                        if ((implicitCounter > 1))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
