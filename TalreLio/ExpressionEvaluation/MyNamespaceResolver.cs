/*
 * Resolves the name on the right of a dotted expression from the already-evaluated value of its
 * left side, and writes the outcome back into the expression's Value, ReturnType and last
 * identifier's Definition. ResolveMemberAccess is the entry point: it evaluates the left side,
 * records any explicit generic-argument list, and passes each candidate value to
 * DefaultEvaluation. DefaultEvaluation tries namespace, type, method, query-variable and
 * property/local lookups in that order until one claims the value. Most paths end in DefineMember,
 * which looks the name up on a type, adds extension methods, array members and nested types, and
 * expands overloads into lists of ExpressionResult entries. Static state is shared across calls: a
 * stack of expressions in progress that limits re-entry, the last member resolved, and the current
 * generic-argument list, all cleared by ResetResolutionState.
 */
using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;

namespace ExpressionEvaluation
{
  /// <summary>
  /// All members are static, so every resolution shares the three fields below; calls are not
  /// isolated from one another.
  /// </summary>
  internal sealed class MyNamespaceResolver
  {
    /// <summary>
    /// Fully qualified names of the system classes that stand for My.Application, My.Computer and
    /// My.User when nothing in the project supplies them.
    /// </summary>
    const string cWindowsFormsApplicationBase = "Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase";
    const string cComputer = "Microsoft.VisualBasic.Devices.Computer";
    const string cUser = "Microsoft.VisualBasic.ApplicationServices.User";
    /// <summary>
    /// Keys for the names that may follow "My."; they are lowercase because EvaluateNamespace
    /// lowers the name with the invariant culture before switching on it.
    /// </summary>
    const string cApplicationKey = "application";
    const string cComputerKey = "computer";
    const string cFormsKey = "forms";
    const string cResourcesKey = "resources";
    const string cSettingsKey = "settings";
    const string cUserKey = "user";
    const string cWebServicesKey = "webservices";

    /// <summary>
    /// Cleared at the start of every ResolveMemberAccess and set only in DefineMember when the name
    /// resolves to a plain member, so it stays null after namespace, type, enum-member or overload
    /// results.
    /// </summary>
    private static IMember _my;
    /// <summary>
    /// Expressions currently being resolved, innermost on top; used only to detect that the same
    /// expression has been re-entered.
    /// </summary>
    private static Stack _stack = new Stack();

    /// <summary>
    /// Generic arguments written explicitly on the current access (its second inner expression);
    /// DefineMember uses them to substitute type parameters and to drop overloads with too few type
    /// parameters.
    /// </summary>
    private static ReturnTypeCollection _parentRtc;

    /// <summary>
    /// Returns the member recorded by the most recent resolution, which may be null as described
    /// for _my.
    /// </summary>
    internal static IMember GetLastResolvedMember()
    {
      return _my;
    }

    #region ResolveMemberAccess
    /// <summary>
    /// Resolves ex in place and returns nothing; callers read ex.Value, ex.ReturnType and the
    /// identifier's Definition afterwards. caseSensitive is passed through to every lookup.
    /// </summary>
    internal static void ResolveMemberAccess(IExpression ex, bool caseSensitive)
    {
      #region check for loop
      // Re-entry guard: ex has not been pushed yet for this call, so finding it on top and again
      // deeper means it is already being resolved twice. For example, a stack of [ex, ex, other]
      // returns at once, while [ex, other] is allowed through and pushes a third level.
      if (_stack != null && _stack.Count > 0 && _stack.Peek() is IExpression)
      {
        IExpression first = _stack.Peek() as IExpression;
        if (first != null && first == ex)
        {
          object[] items = _stack.ToArray();
          if (items != null && items.Length > 1)
          {
            for (int i = 1; i < items.Length; i++)
            {
              IExpression item = items[i] as IExpression;
              if (item != null && item == ex)
              {
                // Returns before the push and before the try, so the finally below does not pop an
                // entry this call never added.
                return;
              }
            }
          }
        }
      }
      #endregion

      // Pushed before the try so the finally always pops exactly this entry, including on the
      // early validation return and on exceptions.
      _stack.Push(ex);
      try
      {
        _my = null;
        // A valid access has exactly one identifier (the name after the dot) and either one inner
        // expression (the qualifier) or two (qualifier plus a generic-argument list). Anything
        // else is logged as an error and left unresolved.
        if (ex.InnerExpressions.Count > 2 || ex.Identifiers.Count != 1)
        {
          IHandledExceptionService es = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
          es.LogExceptionHandler(new ExpressionException(ex, "error: invalid member access expression"));
          return;
        }

        IType pt = ex.ParentType;
        // The declaration of the enclosing type is looked up by the full path of the expression's
        // project file, since one type can have declarations in several files.
        ITypeDeclaration pdecl = pt.TypeDeclarations[ex.ProjectFile.FullName];
        INamespaceDeclaration nsd = pdecl.NamespaceDeclaration;
        IExpression inner = ex.InnerExpressions[0];
        IIdentifier id = ex.Identifiers.LastItem;
        string name = id.Name;

        // The qualifier must be evaluated first, because every lookup below depends on its Value
        // and ReturnType.
        ExpressionDispatcher.Evaluate(inner, caseSensitive); // start recursive evaluation
        object innerValue = inner.Value;
        IReturnType innerRt = inner.ReturnType;

        // Reset for every access so arguments from an earlier access are not reused; it becomes
        // null if the second inner expression does not evaluate to a ReturnTypeCollection.
        _parentRtc = new ReturnTypeCollection();
        if (ex.InnerExpressions.Count == 2)
        { // for arrays and generics methods...
          ExpressionEvaluator.Evaluate(ex.InnerExpressions[1], caseSensitive);
          _parentRtc = ex.InnerExpressions[1].Value as ReturnTypeCollection;
          // The enclosing invocation receives these arguments as its method generic arguments only
          // when the parser service holds none for it yet, so arguments recorded earlier are not
          // overwritten.
          IExpression mg = ex.FindByTypeFromParent(ExpressionType.Invocation);
          if (mg != null && _parentRtc != null)
          {
            if (_parentRtc.Count > 0)
            {
              IParserService ps = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
              if (ps.MethodGenericArguments[mg] == null || ps.MethodGenericArguments[mg].Count == 0)
              {
                ps.MethodGenericArguments[mg] = _parentRtc;
              }
            }
          }
        }

        #region evaluation
        // An ArrayList value means the qualifier resolved to several candidates, such as
        // overloads. Each candidate is resolved separately and all outcomes are gathered into r.
        ArrayList list = innerValue as ArrayList;
        if (list != null)
        {
          ArrayList r = new ArrayList();
          int cnt = list.Count;
          for (int i = 0; i < cnt; i++)
          {
            ExpressionResult result = list[i] as ExpressionResult;
            // Set is paired with Restore in the finally, so whatever Set changes is undone after
            // each candidate, even if evaluation throws.
            result.Set();
            try
            {
              if (result != null)
              {
                // Cleared before each candidate so a value left by the previous candidate is not
                // mistaken for a result of this one.
                ex.Value = null;
                ex.ReturnType = null;
                if (DefaultEvaluation(result, nsd, pdecl, inner, result.Value, result.ReturnType, ex, id, name, caseSensitive))
                {
                  if (ex.Value != null)
                  {
                    // A candidate that itself yields a list (for example an overload set) is
                    // flattened into r rather than nested. Any other value is wrapped in a new
                    // ExpressionResult tied to this identifier.
                    if (ex.Value is ArrayList)
                    {
                      ArrayList arrList = (ArrayList)ex.Value;
                      r.AddRange(arrList);
                      continue;
                    }
                  }
                  if (ex.Value != null)
                  {
                    #region insert ExpressionResult
                    ExpressionResult er = new ExpressionResult(ex, id, id.Definition, ex.Value, ex.ReturnType);
                    r.Add(er);
                    #endregion
                  }
                }
              }
              continue;
            }
            finally
            {
              result.Restore();
            }
          }
          if (r != null)
          {
            // The combined list replaces the value only when at least one candidate produced
            // something; ReturnType is left null because the entries carry their own types.
            if (r.Count > 0)
            {
              ex.Value = r;
              ex.ReturnType = null;
              return;
            }
          }
        }

        // Reached when the qualifier was not a list or no candidate resolved. The list itself, or
        // the single value, then goes through the normal lookup chain; the success flag is not
        // acted on.
        bool success = DefaultEvaluation(null, nsd, pdecl, inner, innerValue, innerRt, ex, id, name, caseSensitive);
        return;
        #endregion
      }
      finally
      {
        if (_stack.Count > 0)
        {
          object o = _stack.Pop();
        }
      }
    }
    #endregion

    #region ResetResolutionState
    /// <summary>
    /// Clears the re-entry stack, the last resolved member and the generic-argument list, so a
    /// later resolution starts with none of the state left by earlier ones.
    /// </summary>
    internal static void ResetResolutionState()
    {
      _stack.Clear();
      _my = null;
      _parentRtc = null;
    }
    #endregion

    #region DefaultEvaluation
    /// <summary>
    /// Tries each interpretation of the qualifier's value in a fixed order and stops at the first
    /// that claims it: namespace, type, method or method group, query variable, then property or
    /// local variable. Returns false when none applies, leaving ex unchanged by this chain.
    /// </summary>
    private static bool DefaultEvaluation(ExpressionResult er, INamespaceDeclaration nsd, ITypeDeclaration typeDecl, IExpression inner, object innerValue, IReturnType innerRt, IExpression ex, IIdentifier id, string name, bool caseSensitive)
    {
      if (EvaluateNamespace(nsd, innerValue, ex, id, name, caseSensitive))
      {
        return true;
      }
      if (EvaluateType(er, innerValue, innerRt, inner, ex, name, caseSensitive))
      {
        return true;
      }
      if (EvaluateTypeDeclaration(er, typeDecl, innerValue, innerRt, inner, ex, name, caseSensitive))
      {
        return true;
      }
      if (EvaluateIdentifier(er, typeDecl, innerValue, innerRt, inner, ex, id, name, caseSensitive))
      {
        return true;
      }
      if (EvaluateLocalVariable(er, typeDecl, innerValue, innerRt, inner, ex, name, caseSensitive))
      {
        return true;
      }
      return false;
    }
    #endregion

    #region DefineMember
    /// <summary>
    /// Looks up name on type and writes the outcome to ex. Here ex is the member-access expression
    /// and parent is its qualifier, the reverse of the parameter names used by the Evaluate*
    /// callers. parentValue and parentType describe the qualifier and may be replaced along the
    /// way.
    /// </summary>
    private static void DefineMember(ExpressionResult er, IType type, string name, IExpression ex, object parentValue, IReturnType parentType, IExpression parent, bool caseSensitive)
    {
      // No type means nothing to search, so ex keeps whatever value it already had.
      if (type == null) { return; }
      object result = null;

      #region search in value
      IExpression oIn = null;
      IIdentifier oid = null;
      if (parent != null)
      {
        if (parent.InnerExpressions != null)
        {
          if (parent.InnerExpressions.Count > 0)
          {
            oIn = parent.InnerExpressions[0];
          }
        }
      }

      // Special case when the qualifier is itself a member access whose first identifier is a
      // property: the name is looked up with the extra true flag, and a match rewrites the
      // qualifier's own resolution.
      if (oIn != null && oIn.ExpressionType == ExpressionType.MemberAccess)
      {
        if (oIn.Identifiers != null && oIn.Identifiers.Count > 0)
        {
          oid = oIn.Identifiers[0];
          if (oid != null && oid.Definition != null && oid.Definition is IPropertyBase)
          {
            result = MemberResolver.FindMember(type, name, true, caseSensitive);
            if (result != null)
            {
              IExpression outer = null;
              // A method collection found on this path is handled as an indexer: the invocation
              // two levels up (ex.Parent.Parent) supplies the arguments in its second inner
              // expression, and overload resolution is applied to them.
              if (result is MethodCollection)
              { // is indexer
                if (ex.Parent != null && ex.Parent is IExpression)
                {
                  outer = ((IExpression)ex.Parent).Parent as IExpression;
                  if (outer != null && outer.InnerExpressions != null && outer.InnerExpressions.Count > 1)
                  {
                    bool inv = InvocationExpression.ApplyMethodResolution(er, outer, outer.InnerExpressions[0], result as MethodCollection, outer.InnerExpressions[1], caseSensitive, false);
                  }
                }
              }
              // The match is kept if the indexer call produced a value, or if it is neither a
              // method collection nor an event; otherwise result is discarded and the normal
              // search below runs.
              if ((outer != null && outer.Value != null) || (!(result is MethodCollection) && !(result is IEvent)))
              {
                #region track identifier
                IType t = oIn.ParentType;
                ArrayList tlist = new ArrayList();
                // Re-resolves the qualifier's identifier, then copies the inner member access's
                // value and return type into the qualifier and into the local parentValue and
                // parentType, so the rest of this method sees the property's own resolution.
                SimpleNameResolver.CollectTypeMatches(tlist, t, oIn, oid, caseSensitive);
                oid.Definition = oIn.Value;
                parentValue = parent.Value = oIn.Value;
                parentType = parent.ReturnType = oIn.ReturnType;
                #endregion
              }
              else
              {
                result = null;
              }
            }
          }
        }
      }
      #endregion

      #region search member
      if (result == null)
      {
        result = MemberResolver.FindMember(type, name, caseSensitive);
        if (result == null)
        {
          // Fallback for a case-sensitive miss inside a constructor whose region starts at line -1
          // and column -1: the name is searched again with case sensitivity off.
          if (caseSensitive && ex != null)
          {
            IMethod m = ex.ParentMember as IMethod;
            if (m != null)
            {
              if (m.IsConstructor)
              {
                if (m.Region != null)
                {
                  if (m.Region.StartLine == -1)
                  {
                    if (m.Region.StartColumn == -1)
                    {
                      result = MemberResolver.FindMember(type, name, false);
                    }
                  }
                }
              }
            }
          }
        }
      }

      // When the qualifier is a type and the member found is static and belongs to a project file
      // with a project, the inner identifier is redefined as that type. oid is set only if the
      // property special case above reached it.
      if (result != null && parentValue is IType && result is IMember)
      {
        if (((IMember)result).IsStatic)
        {
          if (oIn != null && oid != null)
          {
            if (((IMember)result).ProjectFile != null)
            {
              if (((IMember)result).ProjectFile.Project != null)
              {
                oid.Definition = parentValue;
              }
            }
          }
        }
      }
      IParserService ps;
      IClassInterface dotNetArray;
      if (result == null && parent != null && parentType != null)
      {
        // An array qualifier (ArrayCount > 0) falls back to members of System.Array, so a name
        // such as Length on an array resolves even though the element type has no such member.
        if (parentType.ArrayCount > 0)
        {
          ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
          dotNetArray = ps.GetSystemClass("System.Array", caseSensitive);
          result = MemberResolver.FindMember(dotNetArray, name, caseSensitive);
          ps = null;
        }
      }

      #endregion

      IType prnt = ex.ParentType;
      ITypeDeclaration typeDecl = prnt.TypeDeclarations[ex.ProjectFile.FullName];
      INamespaceDeclaration nsd;
      object o;
      MethodCollection ra;
      int cnt;
      ArrayList al;
      IMember tm;
      IReturnType rt;
      ExpressionResult expressionResult;
      int i;
      IMethod m2;
      IReturnType rt2;
      ParameterCollection clonedParameters;
      int cnt2, i2;
      IParameter p;
      ExpressionResult expressionResult2;
      IReturnType rt3;
      ExpressionResult expressionResult3;
      IndexerCollection ia;
      IIndexer ix;
      ExpressionResult expressionResult4;
      IMember m4;
      IClassBase cb;
      IReturnType rt5;
      PropertyCollection pc;
      FieldCollection fc;
      ConstantCollection cc;
      EventCollection ec;
      OperatorCollection oc;
      ITypeDeclaration identifierDeclaration;
      IEnumMember em;
      IMember m5;
      IVirtualProperty vp;
      ArrayList arrTemp;
      int arrTempCount, i6;
      IMember m6;
      ITypeDeclaration identifierDecl;
      // Extension methods are considered when nothing was found, when a non-method member was
      // found, or when a method group was found; a single IMethod skips this step.
      if (result == null || (result is IMember && !(result is IMethod) || result is MethodCollection))
      {
        nsd = typeDecl.NamespaceDeclaration;
        o = MemberResolver.FilterExtensionMethods(type, nsd, name, caseSensitive);
        MethodCollection iMethodCollection = o as MethodCollection;
        if (iMethodCollection != null)
        {
          // When any extension methods match, the result becomes one list: first the non-method
          // member, if any, then every extension method followed by any ordinary overloads added
          // to the same collection. Each entry's return type has the qualifier's generic arguments
          // substituted.
          if (iMethodCollection.Count > 0)
          {
            if (result is MethodCollection)
            {
              iMethodCollection.AddRange((MethodCollection)result);
            }
            cnt = iMethodCollection.Count;
            // Capacity is one more than the method count when result is non-null, to leave room
            // for the non-method member added first.
            al = new ArrayList(result != null ? cnt + 1 : cnt);
            tm = result as IMember;
            if (tm != null)
            {
              rt = tm.ReturnType.UpdateWithGenericArguments(prnt as IClassInterface, null, typeDecl, parentType == null ? null : parentType.GenericArguments, null, caseSensitive);
              expressionResult = new ExpressionResult(ex, ex.Identifiers.LastItem, tm, tm, rt);
              al.Add(expressionResult);
            }
            for (i = 0; i < cnt; i++)
            {
              m2 = iMethodCollection[i];
              rt2 = m2.ReturnType.UpdateWithGenericArguments(prnt as IClassInterface, m2, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
              clonedParameters = null;
              // Parameters are rewritten only when the qualifier's type has generic arguments; the
              // collection and each parameter are cloned first and the clones receive the
              // substituted return types.
              if (parentType != null)
              {
                if (parentType.GenericArguments != null)
                {
                  if (parentType.GenericArguments.Count > 0)
                  {
                    clonedParameters = m2.Parameters;
                    if (clonedParameters != null)
                    {
                      clonedParameters = (ParameterCollection)clonedParameters.Clone();
                      cnt2 = clonedParameters.Count;
                      for (i2 = 0; i2 < cnt2; i2++)
                      {
                        p = (IParameter)clonedParameters[i2].Clone();
                        p.ReturnType = p.ReturnType.UpdateWithGenericArguments(m2.Parent as IClassInterface, m2, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
                        clonedParameters[i2] = p;
                      }
                    }
                  }
                }
              }
              expressionResult2 = new ExpressionResult(ex, ex.Identifiers.LastItem, m2, m2, rt2, clonedParameters);
              al.Add(expressionResult2);
            }
            // The same list becomes both the identifier's definition and the expression's value.
            ex.Identifiers.LastItem.Definition = ex.Value = al;
          }
        }
        // Returns whenever the extension list was built, so the plain result handling below is
        // skipped in that case.
        if (iMethodCollection != null)
        {
          if (iMethodCollection.Count > 0)
          {
            return;
          }
        }
      }

      if (result != null)
      {
        if (ex != null)
        {
          if (ex.Identifiers != null)
          {
            if (ex.Identifiers.Count > 0)
            {
              // From here the identifier points at the raw lookup result, which may be a
              // collection that later steps narrow down to one element.
              ex.Identifiers.LastItem.Definition = result;
            }
          }
        }
        // Types, indexers and method or indexer groups are stored as the value as they stand;
        // groups are then expanded into ExpressionResult lists.
        if (result is IType || result is IIndexer || result is MethodCollection || result is IndexerCollection)
        {
          if (ex != null)
          {
            ex.Value = result;
          }
          ra = result as MethodCollection;
          if (ra != null)
          {
            if (ra.Count > 0)
            {
              al = new ArrayList(ra.Count);
              ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
              cnt2 = ra.Count;
              for (i2 = 0; i2 < cnt2; i2++)
              {
                m2 = ra[i2];
                if (_parentRtc != null)
                {
                  if (m2.TypeParameters != null)
                  {
                    // Overloads with fewer type parameters than the supplied generic arguments are
                    // skipped; for example, two explicit arguments skip a method with one type
                    // parameter. If every overload is skipped the value becomes an empty list.
                    if (_parentRtc.Count > m2.TypeParameters.Count)
                    {
                      continue;
                    }
                  }
                }
                rt2 = m2.ReturnType;
                if (rt2 != null)
                {
                  rt2 = rt2.UpdateWithGenericArguments(m2.Parent as IClassInterface, m2, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
                }
                clonedParameters = null;
                if (parentType != null)
                {
                  if (parentType.GenericArguments != null)
                  {
                    if (parentType.GenericArguments.Count > 0)
                    {
                      clonedParameters = m2.Parameters;
                      if (clonedParameters != null)
                      {
                        clonedParameters = (ParameterCollection)clonedParameters.Clone();
                        cnt = clonedParameters.Count;
                        for (i6 = 0; i6 < cnt; i6++)
                        {
                          p = (IParameter)clonedParameters[i6].Clone();
                          p.ReturnType = p.ReturnType.UpdateWithGenericArguments(m2.Parent as IClassInterface, m2, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
                          clonedParameters[i6] = p;
                        }
                      }
                    }
                  }
                }
                expressionResult3 = new ExpressionResult(ex, ex.Identifiers.LastItem, m2, m2, rt2, clonedParameters);
                al.Add(expressionResult3);
              }
              ex.Identifiers.LastItem.Definition = ex.Value = al;
              return;
            }
          }

          // Indexer groups are expanded the same way, without the type-parameter filter and
          // without cloning parameters.
          ia = result as IndexerCollection;
          if (ia != null)
          {
            if (ia.Count > 0)
            {
              al = new ArrayList(ia.Count);
              cnt2 = ia.Count;
              for (i2 = 0; i2 < cnt2; i2++)
              {
                ix = ia[i2];
                rt3 = ix.ReturnType;
                if (rt3 != null)
                {
                  rt3 = rt3.UpdateWithGenericArguments(ix.Parent as IClassInterface, null, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
                }
                expressionResult4 = new ExpressionResult(ex, ex.Identifiers.LastItem, ix, ix, rt3);
                al.Add(expressionResult4);
              }
              ex.Identifiers.LastItem.Definition = ex.Value = al;
              return;
            }
          }

          // A single type or indexer keeps its value; an existing return type is passed through
          // generic return-type resolution with no member supplied.
          m4 = null;
          if (ex.ReturnType != null)
          {
            cb = null;
            rt5 = null;
            InvocationExpression.ResolveGenericReturnType(ex, m4, caseSensitive, out cb, out rt5);
            ex.ReturnType = rt5;
          }
          return;
        }

        // The following steps reduce a property, field, constant, event or operator collection to
        // its first element, so only one entry of an overloaded group is used.
        pc = result as PropertyCollection;
        if (pc != null)
        {
          if (pc.Count > 0)
          {
            result = pc[0];
          }
        }

        fc = result as FieldCollection;
        if (fc != null)
        {
          if (fc.Count > 0)
          {
            result = fc[0];
          }
        }

        cc = result as ConstantCollection;
        if (cc != null)
        {
          if (cc.Count > 0)
          {
            result = cc[0];
          }
        }

        ec = result as EventCollection;
        if (ec != null)
        {
          if (ec.Count > 0)
          {
            result = ec[0];
          }
        }

        oc = result as OperatorCollection;
        if (oc != null)
        {
          if (oc.Count > 0)
          {
            result = oc[0];
          }
        }

        identifierDeclaration = null;
        // Enum members resolve in the declaration of their enum for their own file, falling back
        // to the declaration enclosing ex; the value is the type named by the member's return
        // type.
        em = result as IEnumMember;
        if (em != null)
        {
          if (em.Parent != null)
          {
            if (em.Parent.TypeDeclarations != null && em.ProjectFile != null)
            {
              identifierDeclaration = em.Parent.TypeDeclarations[em.ProjectFile.FullName];
            }
          }
          if (identifierDeclaration == null)
          {
            identifierDeclaration = ex.ParentTypeDeclaration;
          }
          if (em.ReturnType != null)
          {
            ex.Value = em.ReturnType.FindType(identifierDeclaration, null, caseSensitive, true);
          }
          ex.ReturnType = em.ReturnType;
          return;
        }

        m5 = result as IMember;
        if (m5 != null)
        {
          // Only this branch records _my, so GetLastResolvedMember reflects plain members only.
          _my = m5;
          if (m5.Parent != null)
          {
            if (m5.Parent.TypeDeclarations != null)
            {
              if (m5.ProjectFile != null)
              {
                identifierDeclaration = m5.Parent.TypeDeclarations[m5.ProjectFile.FullName];
              }
            }
          }
          if (identifierDeclaration == null)
          {
            identifierDeclaration = ex.ParentTypeDeclaration;
          }

          // A virtual property with an owner is resolved through the owner instead: the identifier
          // points at the owner, which is then tried as a query variable and as a property or
          // local variable. Member-based resolution below runs only if neither claims it.
          vp = m5 as IVirtualProperty;
          if (vp != null)
          {
            if (vp.Owner != null)
            {
              if (ex != null)
              {
                if (ex.Identifiers != null)
                {
                  if (ex.Identifiers.Count > 0)
                  {
                    ex.Identifiers.LastItem.Definition = vp.Owner;
                  }
                }
              }
              if (EvaluateIdentifier(er, typeDecl, vp.Owner, null, parent, ex, ex.Identifiers.LastItem, name, caseSensitive))
              {
                return;
              }
              if (EvaluateLocalVariable(er, typeDecl, vp.Owner, null, parent, ex, name, caseSensitive))
              {
                return;
              }
            }
          }
          if (m5.ReturnType != null)
          {
            // The value is the type the member's return type names, seen from the member's own
            // declaration, while ReturnType gets the receiver's generic arguments and any explicit
            // ones substituted.
            ex.Value = m5.ReturnType.FindType(identifierDeclaration, m5, caseSensitive, true);
            ex.ReturnType = m5.ReturnType.UpdateWithGenericArguments(type as IClassInterface, m5 as IMethod, typeDecl, parentType == null ? null : parentType.GenericArguments, _parentRtc, caseSensitive);
            return;
          }
          // Reached only when the member has no return type, so ReturnType becomes null.
          ex.ReturnType = m5.ReturnType;
          return;
        }

        // A plain ArrayList of members: methods are ignored, the first constant or field met ends
        // the scan as the value, and properties met before it are otherwise gathered into a
        // PropertyCollection.
        arrTemp = result as ArrayList;
        if (arrTemp != null)
        {
          arrTempCount = arrTemp.Count;
          pc = new PropertyCollection(arrTempCount);
          for (i6 = 0; i6 < arrTempCount; i6++)
          {
            if (arrTemp[i6] is IMethod) { continue; }
            if (arrTemp[i6] is IConstant || arrTemp[i6] is IField)
            {
              ex.Value = arrTemp[i6];
              return;
            }
            if (arrTemp[i6] is IProperty)
            {
              pc.Add(arrTemp[i6] as IProperty);
              continue;
            }
          }
          ex.Value = pc;
        }
        return;
      }
      // Nothing matched as a member, so a class or interface qualifier is searched for a nested
      // type of that name; the definition is set even when the search returns null.
      if (parent != null && parentValue is IClassInterface)
      {
        ex.Value = ((IClassInterface)parentValue).SearchInnerType(name, caseSensitive);
        if (ex.Identifiers != null)
        {
          if (ex.Identifiers.Count > 0)
          {
            ex.Identifiers.LastItem.Definition = ex.Value;
            if (ex.Value != null)
            {
              // When the nested type was reached through a member access whose first identifier is
              // a member, that identifier is redefined as the type its return type names, using
              // the member's project case sensitivity.
              if (ex.Value is IType && oIn != null)
              {
                if (oIn.ExpressionType == ExpressionType.MemberAccess)
                {
                  if (oIn.Identifiers != null)
                  {
                    if (oIn.Identifiers.Count > 0)
                    {
                      oid = oIn.Identifiers[0];
                      if (oid != null)
                      {
                        if (oid.Definition != null)
                        {
                          m6 = oid.Definition as IMember;
                          if (m6 != null)
                          {
                            if (m6.ReturnType != null)
                            {
                              if (m6.Parent != null)
                              {
                                if (m6.Parent.TypeDeclarations != null)
                                {
                                  if (m6.Parent.TypeDeclarations.Count > 0)
                                  {
                                    if (m6.ProjectFile != null)
                                    {
                                      if (m6.ProjectFile.Project != null)
                                      {
                                        identifierDecl = m6.Parent.TypeDeclarations[m6.ProjectFile.FullName];
                                        if (identifierDecl != null)
                                        {
                                          oid.Definition = m6.ReturnType.FindType(identifierDecl, m6, m6.ProjectFile.Project.CaseSensitive, false);
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    #endregion

    #region EvaluateNamespace
    /// <summary>
    /// Handles a qualifier that is a namespace. It returns true once a lookup succeeds, and also
    /// for every special name after "My", even if that lookup returns null.
    /// </summary>
    private static bool EvaluateNamespace(INamespaceDeclaration nsd, object parentValue, IExpression ex, IIdentifier id, string name, bool caseSensitive)
    {
      INamespace ns = parentValue as INamespace;
      if (ns != null)
      {
        // identifier found in namespace
        object result = ns.SearchModuleMember(name, caseSensitive);
        if (result != null)
        {
          ex.Identifiers.LastItem.Definition = result;
          ex.Value = result;
          return true;
        }

        // Name comparison for the My namespace ignores case, so "my" and "MY" match too.
        if (ns.Name.ToLower(CultureInfo.InvariantCulture) == "my")
        {
          IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
          string lowerName = name.ToLower(CultureInfo.InvariantCulture);
          switch (lowerName)
          {
            case cApplicationKey:
              // My.Application prefers the project's own My.MyApplication type and falls back to
              // the system application base class.
              id.Definition = ex.Value = nsd.SearchType("My.MyApplication", true, caseSensitive, false);
              if (ex.Value == null)
              {
                id.Definition = ex.Value = ps.GetSystemClass(cWindowsFormsApplicationBase, caseSensitive);
              }
              return true;

            case cComputerKey:
              id.Definition = ex.Value = ps.GetSystemClass(cComputer, caseSensitive);
              return true;

            case cUserKey:
              id.Definition = ex.Value = ps.GetSystemClass(cUser, caseSensitive);
              return true;

            case cResourcesKey:
            case cSettingsKey:
              // Resources and Settings map to a namespace built from the name as written, for
              // example "My.Resources".
              id.Definition = ex.Value = nsd.SearchNamespace("My." + name, caseSensitive);
              return true;

            case cFormsKey:
            case cWebServicesKey:
              // Forms and WebServices resolve to the project's root namespace.
              id.Definition = ex.Value = ps.GetNamespace(ex.ProjectFile.Project.RootNamespace, null, caseSensitive);
              return true;
          }
        }

        // Builds the qualified name used by the remaining searches; for example, qualifier System
        // and name IO give "System.IO". The searches run in order: namespace, namespace member,
        // module member by the bare name, then type.
        string fqname = ((INamespace)parentValue).FullyQualifiedName + "." + name;
        result = nsd.SearchNamespace(fqname, caseSensitive);
        if (result != null)
        {
          ex.Identifiers.LastItem.Definition = result;
          id.Definition = ex.Value = result;
          return true;
        }
        result = nsd.SearchNamespaceMember(fqname, caseSensitive, false);
        if (result != null)
        {
          ex.Identifiers.LastItem.Definition = result;
          id.Definition = ex.Value = result;
          return true;
        }

        result = nsd.SearchModuleMember(name, caseSensitive, false);
        if (result != null)
        {
          ex.Identifiers.LastItem.Definition = result;
          id.Definition = ex.Value = result;
          return true;
        }

        result = nsd.SearchType(fqname, false, caseSensitive, false);
        if (result != null)
        {
          ex.Identifiers.LastItem.Definition = result;
          id.Definition = ex.Value = result;
          return true;
        }
      }
      return false;
    }
    #endregion

    #region EvaluateType
    /// <summary>
    /// Called with ex as the qualifier and parent as the member access, which is why DefineMember
    /// receives them swapped. Always returns true for a type, whether or not the member is found.
    /// </summary>
    private static bool EvaluateType(ExpressionResult er, object parentValue, IReturnType parentType, IExpression ex, IExpression parent, string name, bool caseSensitive)
    {
      var t = parentValue as IType;
      if (t != null)
      {
        // For an array qualifier, members are looked up on System.Array instead of the element
        // type; t still refers to the original type for the check below.
        if (parentType != null && parentType.ArrayCount > 0)
        {
          var ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
          parentValue = ps.GetSystemClass("System.Array", true);
        }

        // A type-parameter qualifier is replaced by the concrete type its return type resolves to
        // in the declaration enclosing the member access; the original value is kept if that
        // resolution fails.
        if (t is ITypeParameter && parentType != null)
        {
          IType pt = parent.ParentType;
          ITypeDeclaration pdecl = pt.TypeDeclarations[parent.ProjectFile.FullName];

          object old = parentValue;
          parentValue = parentType.FindType(pdecl, null, caseSensitive, false);
          if (parentValue == null)
          {
            parentValue = old;
          }
        }

        DefineMember(er, parentValue as IType, name, parent, parentValue, parentType, ex, caseSensitive);
        return true;
      }
      return false;
    }
    #endregion

    #region EvaluateTypeDeclaration
    /// <summary>
    /// Handles a qualifier that evaluated to a method or method group. A constructor exposes the
    /// members of its declaring type (a new object followed by a member); any other method exposes
    /// those of its return type.
    /// </summary>
    private static bool EvaluateTypeDeclaration(ExpressionResult er, ITypeDeclaration typeDecl, object parentValue, IReturnType parentType, IExpression ex, IExpression parent, string name, bool caseSensitive)
    {
      MethodCollection mc = parentValue as MethodCollection;
      if (mc != null)
      {
        if (mc.Count == 1)
        {
          IMethod m = mc[0];
          if (m.IsConstructor)
          {
            IType t = m.Parent;
            DefineMember(er, t, name, parent, parentValue, parentType, ex, caseSensitive);
          }
          else
          {
            IType t = m.ReturnType.FindType(typeDecl, m, caseSensitive, true);
            DefineMember(er, t, name, parent, parentValue, parentType, ex, caseSensitive);
          }
        }
        else if (mc.Count > 1)
        {
          // Several overloads are first narrowed by overload resolution on the qualifier, then its
          // resulting value is tried as a type.
          bool success = InvocationExpression.ApplyMethodResolution(null, ex, ex, mc, null, caseSensitive);
          parentValue = ex.Value;
          parentType = ex.ReturnType;
          if (EvaluateType(er, parentValue, parentType, ex, parent, name, caseSensitive))
          {
            return true;
          }
        }
        // A method collection is claimed even when empty or unresolved, so later lookups in
        // DefaultEvaluation never see it.
        return true;
      }
      IMethod method = parentValue as IMethod;
      if (method != null)
      {
        if (method.IsConstructor)
        {
          IType t = method.Parent;
          DefineMember(er, t, name, parent, parentValue, parentType, ex, caseSensitive);
        }
        else
        {
          IType t = (method.ReturnType).FindType(typeDecl, method, caseSensitive, true);
          DefineMember(er, t, name, parent, parentValue, parentType, ex, caseSensitive);
        }
        return true;
      }
      return false;
    }
    #endregion

    #region EvaluateIdentifier
    /// <summary>
    /// Claims the qualifier only when it is a local declared by a variable-declaration statement
    /// and either a variable created for the name or the local itself carries a query expression;
    /// the variable is then resolved through SimpleNameResolver. Otherwise returns false.
    /// </summary>
    private static bool EvaluateIdentifier(ExpressionResult er, ITypeDeclaration typeDecl, object parentValue, IReturnType parentType, IExpression ex, IExpression parent, IIdentifier id, string name, bool caseSensitive)
    {
      ILocalVariable l = parentValue as ILocalVariable;
      if (l != null && l.Statement != null && l.Statement.StatementType == StatementType.VariableDeclaration)
      {
        IMember m = parent.ParentMember;
        object o = ExpressionLookup.CreateLocalVariable(parent, name, m, caseSensitive);
        var v1 = o as IVariable;
        if (v1 != null && v1.QueryExpression != null)
        {
          bool success = SimpleNameResolver.TryResolveVariable(parent, parent.Identifiers.LastItem, name, m, caseSensitive);
          return true;
        }

        var v = parentValue as IVariable;
        if (v != null && v.QueryExpression != null)
        {
          bool success = SimpleNameResolver.TryResolveVariable(parent, parent.Identifiers.LastItem, name, m, caseSensitive);
          return true;
        }
      }
      return false;
    }
    #endregion

    #region EvaluateLocalVariable
    /// <summary>
    /// Properties and locals expose the members of the type named by their return type, resolved in
    /// the given type declaration.
    /// </summary>
    private static bool EvaluateLocalVariable(ExpressionResult er, ITypeDeclaration typeDecl, object parentValue, IReturnType parentType, IExpression ex, IExpression parent, string name, bool caseSensitive)
    {
      if (parentValue is IPropertyBase || parentValue is ILocalVariable)
      {
        IReturnType prt = ((IReturnTypeContent)parentValue).ReturnType;
        IType pt = prt.FindType(typeDecl, null, caseSensitive, true);
        DefineMember(er, pt, name, parent, parentValue, parentType, ex, caseSensitive);
        return true;
      }
      return false;
    }
    #endregion

    #region FilterMethodCollection
    /// <summary>
    /// Keeps the methods for which ClassHelper.IsInheritedFrom(parentParameterClass, ci) holds, ci
    /// being the resolved type of the method's first parameter. Methods without parameters or with
    /// an unresolvable first parameter type are dropped.
    /// </summary>
    private static MethodCollection FilterMethodCollection(MethodCollection methods, IClassInterface parentParameterClass, ITypeDeclaration typeDecl, bool caseSensitive)
    {
      MethodCollection newCollection = new MethodCollection();
      // A null class or null methods give a new empty collection; a single method is returned as
      // the same instance without being checked.
      if (parentParameterClass != null)
      {
        if (methods != null)
        {
          int cnt = methods.Count;
          if (cnt == 0)
          {
            return newCollection;
          }
          if (cnt == 1)
          {
            return methods;
          }
          IMethod m;
          ParameterCollection pc;
          IParameter p;
          IReturnType ret;
          IClassInterface ci;
          ClassHelper h;
          for (int i = 0; i < cnt; i++)
          {
            m = methods[i];
            pc = m.Parameters;
            if (pc != null)
            {
              if (pc.Count > 0)
              {
                p = pc[0];
                ret = p.ReturnType;
                if (ret != null)
                {
                  ci = ret.FindType(typeDecl, m, caseSensitive, false) as IClassInterface;
                  if (ci != null)
                  {
                    // A new ClassHelper is created and disposed for each check.
                    using (h = new ClassHelper())
                      if (h.IsInheritedFrom(parentParameterClass, ci))
                      {
                        newCollection.Add(m);
                      }
                  }
                }
              }
            }
          }
        }
      }

      return newCollection;
    }
    #endregion

    #region MethodSearch
    /// <summary>
    /// Returns a clone of the method's return type, so the method's own ReturnType is not the
    /// object returned.
    /// </summary>
    private static IReturnType GetGenericReturnType(IMethod m, IExpression arg, bool caseSensitive)
    {
      IReturnType ret = (IReturnType)m.ReturnType.Clone();
      string name = ret.Name;
      if (name != null)
      {
        if (name.Length > 0)
        {
          // A backtick after the first character marks a generic type name such as List`1; only
          // then are arg's inner expressions evaluated.
          if (name.IndexOf('`') > 0)
          {
            if (arg.InnerExpressions != null)
            {
              var args = ret.GenericArguments;
              if (args != null)
              {
                int gcInner = args.Count;
                int inner = arg.InnerExpressions.Count;
                IExpression temp;
                IReturnType pgc;
                // Each inner expression of arg is evaluated once for every generic argument; for
                // example, two generic arguments and three inner expressions give six evaluations,
                // and the returned clone is not changed by them.
                for (int i = 0; i < gcInner; i++)
                {
                  pgc = args[i];
                  for (int j = 0; j < inner; j++)
                  {
                    temp = arg.InnerExpressions[j];
                    ExpressionTreeEvaluator.Evaluate(temp, caseSensitive);
                  }
                }
              }
            }
          }
        }
      }
      return ret;
    }
    #endregion
  }
}
