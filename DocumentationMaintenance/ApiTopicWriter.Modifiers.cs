/*
 * Works out member modifiers, shadowing and accessor visibility for C# and Visual Basic Roslyn
 * symbols and syntax nodes, reading every property through reflection accessors and GetValue
 * calls. GetMemberModifiers maps a numeric declared accessibility plus the symbol's static,
 * sealed, abstract, virtual, async and const flags into MemberModifiers. AddShadowingModifiers
 * adds New by scanning the modifier tokens of the matching declaration node. GetPreferredAccessor
 * calls GetMemberModifiers on a property's get and set methods and on its containing type to pick
 * the accessor to report. The other helpers collect symbol names, pull the first variable node out
 * of a field declaration, and resolve syntax references into nodes for CollectReferencedTypes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Turns a numeric declared accessibility in d plus the symbol's own flags into
        /// MemberModifiers. Only the values 1, 3, 4, 5 and 6 set an access flag; any other value, 0
        /// and 2 included, leaves the access part empty. Static, sealed, abstract and virtual are
        /// read for every kind of symbol a.
        /// </summary>
        public MemberModifiers GetMemberModifiers(object a, int d)
        {
            // The value d is compared with distinct constants, so the access part gets at most one
            // flag, or the Protected and Internal pair for 5.
            MemberModifiers e = MemberModifiers.None;
            if (d == 6)
            {
                e |= MemberModifiers.Public;
            }
            if (d == 1)
            {
                e |= MemberModifiers.Private;
            }
            if (d == 5)
            {
                // The value 5 sets both Protected and Internal together, so callers test it as a
                // pair, not as either flag alone.
                e |= MemberModifiers.Protected | MemberModifiers.Internal;
            }
            if (d == 4)
            {
                e |= MemberModifiers.Internal;
            }
            if (d == 3)
            {
                e |= MemberModifiers.Protected;
            }
            // These four reads run for any symbol, so a type symbol passed in, as
            // GetPreferredAccessor does with the containing type, also picks up its own Static,
            // Sealed or Abstract flags.
            if ((bool) SymbolReflection.IsStaticProperty().GetValue(a, null))
            {
                e |= MemberModifiers.Static;
            }
            if ((bool) SymbolReflection.IsSealedProperty().GetValue(a, null))
            {
                e |= MemberModifiers.Sealed;
            }
            if ((bool) SymbolReflection.IsAbstractProperty().GetValue(a, null))
            {
                e |= MemberModifiers.Abstract;
            }
            if ((bool) SymbolReflection.IsVirtualProperty().GetValue(a, null))
            {
                e |= MemberModifiers.Virtual;
            }
            // Async is read only when a's runtime type is assignable to the method symbol type, so
            // other symbol kinds never get it.
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(a.GetType()))
            {
                if ((bool) MethodSymbolAccessor.IsAsyncProperty().GetValue(a, null))
                {
                    e |= MemberModifiers.Async;
                }
            }
            // A const field gets Static together with Const, so a test for Static also matches
            // constants.
            if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(a.GetType()))
            {
                if ((bool) FieldSymbolAccessor.IsConstProperty().GetValue(a, null))
                {
                    e |= MemberModifiers.Const | MemberModifiers.Static;
                }
            }
            return e;
        }

        /// <summary>
        /// Returns e with New added when the declaration node d of symbol a carries a C# new token
        /// or a Visual Basic Overloads or Shadows token; only method, property and event symbols
        /// are examined, and any other kind returns e unchanged.
        /// </summary>
        public MemberModifiers AddShadowingModifiers(object a, object d, MemberModifiers e)
        {
            // Starting from e means the caller's flags pass through untouched and this method can
            // only add New.
            MemberModifiers i = e;
            IEnumerable m;
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(a.GetType()))
            {
                m = null;
                // The subclass test accepts any C# node type derived from the base method
                // declaration type, which is where those nodes keep their modifiers.
                if (d.GetType().IsSubclassOf(CSharpBaseMethodDeclarationSyntaxReflection.NodeType()))
                {
                    m = CSharpBaseMethodDeclarationSyntaxReflection.ModifiersProperty().GetValue(d, null) as IEnumerable;
                }
                else if (d.GetType() == VbMethodBlockSyntaxReflection.NodeType())
                {
                    // A Visual Basic method block keeps its modifiers on the inner Sub or Function
                    // statement, so d is swapped for that statement and read by the check below.
                    d = VbMethodBlockSyntaxReflection.SubOrFunctionStatementProperty().GetValue(d, null);
                }
                // Reached both when d was just unwrapped from a block and when d was already a
                // Visual Basic method statement.
                if (m == null)
                {
                    if (d.GetType() == MethodStatementReflector.SyntaxType())
                    {
                        m = MethodStatementReflector.Modifiers().GetValue(d, null) as IEnumerable;
                    }
                }
                if (m != null)
                {
                    // The enumerator is disposed in finally when it supports IDisposable, the same
                    // cleanup a foreach over a non-generic sequence does.
                    IEnumerator n = m.GetEnumerator();
                    try
                    {
                        while (n.MoveNext())
                        {
                            object r = n.Current;
                            // The test for new is case-sensitive, while Overloads and Shadows are
                            // matched ignoring case, so Shadows and shadows both set New; several
                            // matching tokens set the same flag again.
                            if (SyntaxTokenAccessor.ValueProperty().GetValue(r, null).ToString() == "new" ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(r, null).ToString(),
                                    "Overloads",
                                    StringComparison.OrdinalIgnoreCase) == 0 ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(r, null).ToString(),
                                    "Shadows",
                                    StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                i |= MemberModifiers.New;
                            }
                        }
                    }
                    finally
                    {
                        var disposable = n as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            else if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(a.GetType()))
            {
                IEnumerable t = null;
                // Properties follow the method pattern: C# property-style declarations are matched
                // by subclass, and a Visual Basic property block is unwrapped to its Property
                // statement.
                if (d.GetType().IsSubclassOf(BasePropertyDeclarationCache.NodeType()))
                {
                    t = BasePropertyDeclarationCache.Modifiers().GetValue(d, null) as IEnumerable;
                }
                else if (d.GetType() == VbPropertyBlockSyntaxReflection.NodeType())
                {
                    d = VbPropertyBlockSyntaxReflection.PropertyStatementProperty().GetValue(d, null);
                }
                if (t == null)
                {
                    // Covers a statement unwrapped just above as well as a Property statement
                    // passed in directly.
                    if (d.GetType() == VbPropertyStatementSyntaxReflection.NodeType())
                    {
                        t = VbPropertyStatementSyntaxReflection.ModifiersProperty().GetValue(d, null) as IEnumerable;
                    }
                }
                if (t != null)
                {
                    IEnumerator n = t.GetEnumerator();
                    try
                    {
                        while (n.MoveNext())
                        {
                            var u = n.Current;
                            // Same token test as for methods: new by exact match, Overloads and
                            // Shadows ignoring case.
                            if (SyntaxTokenAccessor.ValueProperty().GetValue(u, null).ToString() == "new" ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(u, null).ToString(),
                                    "Overloads",
                                    StringComparison.OrdinalIgnoreCase) == 0 ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(u, null).ToString(),
                                    "Shadows",
                                    StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                i |= MemberModifiers.New;
                            }
                        }
                    }
                    finally
                    {
                        var disposable = n as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            else if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(a.GetType()))
            {
                IEnumerable v = null;
                // w climbs from d toward the node holding event modifiers: a declarator goes to
                // its parent, and when that parent is a variable declaration, up one more level to
                // the field-style event declaration.
                object w = d;
                if (w.GetType() == VariableDeclaratorCache.NodeType())
                {
                    w = SyntaxNodeAccessor.ParentProperty().GetValue(w, null);
                    if (w.GetType() == VariableDeclarationCache.NodeType())
                    {
                        w = SyntaxNodeAccessor.ParentProperty().GetValue(w, null);
                    }
                }
                // A Visual Basic event block keeps its modifiers on its event statement, so w is
                // replaced by that statement.
                if (w.GetType() == EventBlockReflector.SyntaxType())
                {
                    w = EventBlockReflector.EventStatement().GetValue(w, null);
                }
                // Three node kinds carry event modifiers; any other leaves v null, and i then
                // returns e unchanged.
                if (w.GetType() == EventFieldDeclarationCache.NodeType())
                {
                    v = EventFieldDeclarationCache.Modifiers().GetValue(w, null) as IEnumerable;
                }
                else if (w.GetType() == CSharpEventDeclarationSyntaxReflection.NodeType())
                {
                    v = CSharpEventDeclarationSyntaxReflection.ModifiersProperty().GetValue(w, null) as IEnumerable;
                }
                else if (w.GetType() == VbEventStatementSyntaxReflection.NodeType())
                {
                    v = VbEventStatementSyntaxReflection.ModifiersProperty().GetValue(w, null) as IEnumerable;
                }
                if (v != null)
                {
                    IEnumerator n = v.GetEnumerator();
                    try
                    {
                        while (n.MoveNext())
                        {
                            var x = n.Current;
                            if (SyntaxTokenAccessor.ValueProperty().GetValue(x, null).ToString() == "new" ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(x, null).ToString(),
                                    "Overloads",
                                    StringComparison.OrdinalIgnoreCase) == 0 ||
                                string.Compare(SyntaxTokenAccessor.ValueProperty().GetValue(x, null).ToString(),
                                    "Shadows",
                                    StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                i |= MemberModifiers.New;
                            }
                        }
                    }
                    finally
                    {
                        var disposable = n as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            // Holds e plus New when any shadowing token was found.
            return i;
        }

        /// <summary>
        /// Returns the Name property of each item in a, in enumeration order; a null or
        /// non-enumerable argument yields an empty array rather than null.
        /// </summary>
        public string[] ToStringArray(object a)
        {
            var d = a as IEnumerable;
            List<string> e = new List<string>();
            if (d != null)
            {
                IEnumerator m = d.GetEnumerator();
                try
                {
                    while (m.MoveNext())
                    {
                        object n = m.Current;
                        // A null name is added as null; a Name of another type throws at the cast.
                        e.Add((string)SymbolReflection.NameProperty().GetValue(n, null));
                    }
                }
                finally
                {
                    var r = m as IDisposable;
                    if (r != null)
                    {
                        r.Dispose();
                    }
                }
            }
            // Copies the list into an array of exactly the collected size.
            string[] i;
            i = new string[e.Count];
            e.CopyTo(i, 0);
            return i;
        }

        /// <summary>
        /// Returns the first non-null variable node of a C# field or field-like event declaration,
        /// or a node under the first declarator of a Visual Basic field; any other node type, or an
        /// empty declaration, returns null.
        /// </summary>
        public object GetFieldVariable(object a)
        {
            Type d = a.GetType();
            // Matching on the full Roslyn type name needs no compile-time reference to the syntax
            // types.
            if (d.FullName == "Microsoft.CodeAnalysis.CSharp.Syntax.FieldDeclarationSyntax" ||
                d.FullName == "Microsoft.CodeAnalysis.CSharp.Syntax.EventFieldDeclarationSyntax")
            {
                if (a != null)
                {
                    // Path for C#: Declaration, then its Variables, and the first non-null element
                    // is returned.
                    object e = ReflectionUtility.GetProperty("Declaration", a);
                    if (e != null)
                    {
                        var i = ReflectionUtility.GetProperty("Variables", e) as IEnumerable;
                        if (i != null)
                        {
                            var m = i.GetEnumerator();
                            while (m != null && m.MoveNext())
                            {
                                object n = m.Current;
                                if (n != null)
                                {
                                    return n;
                                }
                            }
                        }
                    }
                }
            }
            else if (d.FullName == "Microsoft.CodeAnalysis.VisualBasic.Syntax.FieldDeclarationSyntax" && a != null)
            {
                // Path for Visual Basic: the field itself holds Declarators, and the first
                // non-null one is kept in x.
                var r = ReflectionUtility.GetProperty("Declarators", a) as IEnumerable;
                if (r != null)
                {
                    object x = null;
                    var t = r.GetEnumerator();
                    while (t != null && t.MoveNext())
                    {
                        var u = t.Current;
                        if (u != null)
                        {
                            x = u;
                            break;
                        }
                    }
                    if (x != null)
                    {
                        // The arguments follow Roslyn's DescendantNodes signature: null descends
                        // into every child and false skips trivia, so the first non-null node of
                        // that walk is returned.
                        var v = ReflectionUtility.RunMethod("DescendantNodes", x, new object[] {null, false}) as IEnumerable;
                        if (v != null)
                        {
                            var y = v.GetEnumerator();
                            while (y != null && y.MoveNext())
                            {
                                object w = y.Current;
                                if (w != null)
                                {
                                    return w;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves each syntax reference in d to its syntax node, then passes symbol a, those
        /// nodes, language e, the result dictionary i and an empty object map m to
        /// CollectReferencedTypes and returns i.
        /// </summary>
        public Dictionary<string, ICollection<string>> GetMemberMappings(object a, IEnumerable d, CodeLanguage e)
        {
            var i = new Dictionary<string, ICollection<string>>();
            var m = new Dictionary<object, object>();
            // The list is sized from d's Length property, so d is read as an array-like object.
            List<object> n = new List<object>((int) ReflectionUtility.GetProperty("Length", d));
            if (d != null)
            {
                IEnumerator r = d.GetEnumerator();
                try
                {
                    while (r.MoveNext())
                    {
                        var s = r.Current;
                        // GetSyntax is invoked with a single argument slot left null, and the node
                        // it returns is collected in enumeration order.
                        var input = SyntaxReferenceReflection.GetGetSyntax().Invoke(s, new object[1]);
                        n.Add(input);
                    }
                }
                finally
                {
                    var disposable = r as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            CollectReferencedTypes(a, n, e, i, m);
            return i;
        }

        /// <summary>
        /// Picks the property accessor to report: a single accessor when the other one is less
        /// visible, otherwise the set of accessors that exist.
        /// </summary>
        public Accessors GetPreferredAccessor(object a)
        {
            Accessors d = Accessors.None;
            MemberModifiers e = MemberModifiers.None;
            MemberModifiers i = MemberModifiers.None;
            object m = PropertySymbolAccessor.GetMethodProperty().GetValue(a, null);
            object n = PropertySymbolAccessor.SetMethodProperty().GetValue(a, null);
            // r and s record which accessors exist; e and i stay None for a missing one.
            bool r = m != null;
            if (r)
            {
                d |= Accessors.Get;
                // Each accessor's modifiers come from its own method symbol and accessibility
                // number, so e and i can differ from the property's modifiers.
                e = GetMemberModifiers(m, (int) SymbolReflection.DeclaredAccessibilityProperty().GetValue(m, null));
            }
            bool s = n != null;
            if (s)
            {
                d |= Accessors.Set;
                i = GetMemberModifiers(n, (int) SymbolReflection.DeclaredAccessibilityProperty().GetValue(n, null));
            }
            object t = SymbolReflection.ContainingTypeProperty().GetValue(a, null);
            if (t != null)
            {
                // The containing type's flags come from GetMemberModifiers on the type, combined
                // with ResolveModifiers through MergeModifiers; v is what all the checks below
                // compare against.
                MemberModifiers av = GetMemberModifiers(t, (int) SymbolReflection.DeclaredAccessibilityProperty().GetValue(t, null));
                MemberModifiers u = ResolveModifiers(t);
                MemberModifiers v = MergeModifiers(av, u);
                // Example: a get with a private set inside a type whose merged flags lack Private
                // gives i equal to Private, so only Get is reported.
                if (s && (i & MemberModifiers.Private) == MemberModifiers.Private &&
                    (v & MemberModifiers.Private) != MemberModifiers.Private)
                {
                    return Accessors.Get;
                }
                // The mirror case: a private get with a non-private type reports only Set.
                if (r && (e & MemberModifiers.Private) == MemberModifiers.Private &&
                    (v & MemberModifiers.Private) != MemberModifiers.Private)
                {
                    return Accessors.Set;
                }
                // This branch covers types whose merged flags include Public, Protected, or the
                // Protected and Internal pair.
                if ((v & MemberModifiers.Public) == MemberModifiers.Public ||
                    (v & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal) ||
                    (v & MemberModifiers.Protected) == MemberModifiers.Protected)
                {
                    // A setter counts as narrower when it has none of Public, the pair or
                    // Protected, yet is not None; example: a public type with a public get and an
                    // internal set (4) gives i equal to Internal, so Get is returned.
                    if (s && (i & MemberModifiers.Public) != MemberModifiers.Public &&
                        (i & (MemberModifiers.Protected | MemberModifiers.Internal)) != (MemberModifiers.Protected | MemberModifiers.Internal) &&
                        (i & MemberModifiers.Protected) != MemberModifiers.Protected && i != MemberModifiers.None)
                    {
                        return Accessors.Get;
                    }
                    // Same test for the getter, so an internal get with a wider set reports Set.
                    if (r && (e & MemberModifiers.Public) != MemberModifiers.Public &&
                        (e & (MemberModifiers.Protected | MemberModifiers.Internal)) != (MemberModifiers.Protected | MemberModifiers.Internal) &&
                        (e & MemberModifiers.Protected) != MemberModifiers.Protected && e != MemberModifiers.None)
                    {
                        return Accessors.Set;
                    }
                }
                else
                {
                    // For other types only a private accessor changes the choice, under the type
                    // conditions shown.
                    if (((v & MemberModifiers.Internal) == MemberModifiers.Internal || (v & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal) ||
                         (v & MemberModifiers.Public) == MemberModifiers.Protected) && s && (i & MemberModifiers.Private) == MemberModifiers.Private)
                    {
                        return Accessors.Get;
                    }
                    if (((v & MemberModifiers.Internal) == MemberModifiers.Internal || (v & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal) ||
                         (v & MemberModifiers.Public) == MemberModifiers.Protected) && r && (e & MemberModifiers.Private) == MemberModifiers.Private)
                    {
                        return Accessors.Set;
                    }
                }
            }
            // Neither accessor stood out, so d is returned: Get and Set when both exist, a single
            // flag for one, and None when the property has neither.
            return d;
        }
    }
}
