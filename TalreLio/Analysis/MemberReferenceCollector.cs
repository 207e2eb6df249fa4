/*
 * Builds a map from exception type names to the messages they are thrown with, for one method,
 * property or event. CollectIdentifierUsages gathers the member's statements and flattens them
 * into one expression list. It then walks each expression and its inner expressions recursively,
 * and each qualifying throw adds one entry. The type name comes first from resolving the last
 * identifier against the member's declaring type and file, and otherwise from the expression's
 * return type or first identifier. The dictionary is created once and filled in place by the
 * recursive walk.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Resolvers;
using TalreLio.Core.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Analysis
{
	internal static class MemberReferenceCollector 
	{
		/// <summary>
		/// Returns null for a null member and otherwise a dictionary, which is empty when there are
		/// no statements, expressions or qualifying throws. Keys are exception type names, and each
		/// value holds one message per throw of that type in walk order. So two throws of the same
		/// type give a two-item collection, which may contain empty strings.
		/// </summary>
		internal static Dictionary<string, ICollection<string>> CollectIdentifierUsages (IMember member)
		{
            Dictionary<string, ICollection<string>> result = new Dictionary<string, ICollection<string>>();
			if (member == null)
			{
				return null;
			}
			// Defaults to case-sensitive when the member has no unit or project, and the flag is
			// then passed down through the walk.
			bool caseSensitive = true;
			if (member.Unit != null)
			{
				if (member.Unit.Project != null)
				{
					caseSensitive = member.Unit.Project.CaseSensitive;
				}
			}

            ExpressionCollection ec = null; ;

            // Members with no body, or kinds not handled by GetStatementsFromMember, give null
            // here, so the result stays empty.
            StatementCollection sc = GetStatementsFromMember(member);
            if (sc != null)
            {
				if (sc.Count > 0)
				{
                   ec=GetExpressionsFromStatements(sc);
				}
            }

            if (ec != null)
            {
                if (ec.Count > 0)
                {
                    // Fills result in place, so the dictionary returned below is the same
                    // instance.
                    RetrieveExceptionsFormExpressionCollection(result, member, ec, caseSensitive);
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first: each expression is checked before its inner expressions, so an outer throw
        /// is recorded before any throw nested inside it.
        /// </summary>
        private static void RetrieveExceptionsFormExpressionCollection(Dictionary<string, ICollection<string>> dictionary, IMember member, ExpressionCollection ec, bool caseSensitive)
        {
            int count = ec.Count;
            for (int i = 0; i < count; i++)
            {
                IExpression exp = ec[i];
                CheckExpressionForExceptionThrowStatement(dictionary, member, exp, caseSensitive);

                if (exp.InnerExpressions.Count > 0)
                {
                    RetrieveExceptionsFormExpressionCollection(dictionary, member, exp.InnerExpressions, caseSensitive);
                }
            }
        }

        private static void CheckExpressionForExceptionThrowStatement(Dictionary<string, ICollection<string>> dictionary, IMember member, IExpression exp, bool caseSensitive)
        {
            if (exp.ExpressionType == ExpressionType.Throw)
            {
                if (exp.Identifiers != null)
                {
                    if (exp.Identifiers.Count > 0)
                    {
                        // Because && binds tighter than ||, this passes when the throw sits
                        // directly in a catch block, or when any enclosing expression is an
                        // invocation, whatever the parent block is.
                        if (exp.ParentBlock != null &&  exp.ParentBlock.StatementType == StatementType.Catch || exp.FindByTypeFromParent(ExpressionType.Invocation) != null)
                        {
                            // Null here means the last identifier does not look like an exception
                            // or could not be resolved, and the fallbacks below then supply a
                            // name.
                            string exceptionTypeFullName = GetExceptionName(member,exp);
                            // try to retrieve using identifiers
                            if (exceptionTypeFullName == null || exceptionTypeFullName.Length == 0)
                            {
                                if (exp.Identifiers != null)
                                {
                                    if (exp.Identifiers.Count > 0)
                                    {
                                        // A known return type gives a generic-aware name through
                                        // BuildType; otherwise the first identifier's raw name is
                                        // used.
                                        if (exp.ReturnType != null)
                                        {
                                            exceptionTypeFullName = BuildType(exp.ReturnType);
                                        }
                                        else
                                        {
                                            exceptionTypeFullName = exp.Identifiers[0].Name;
                                        }
                                    }
                                }
                            }
                            if (exceptionTypeFullName != null)
                            {
                                if (exceptionTypeFullName.Length > 0)
                                {
                                    IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    // Replace removes every occurrence of the parser's global
                                    // namespace followed by a dot, not only a leading one.
                                    exceptionTypeFullName = exceptionTypeFullName.Replace(parser.GlobalNamespace  + ".", string.Empty);
                                    string msg = string.Empty;
                                    if (exp.InnerExpressions != null)
                                    {
                                        if (exp.InnerExpressions.Count > 0)
                                        {
                                            // Only the first inner expression is read for the
                                            // message, and an empty string is stored when there is
                                            // none.
                                            msg = BuildException(exp.InnerExpressions[0]);
                                        }
                                    }

                                    // A repeated type adds its message under the existing key
                                    // instead of replacing it.
                                    if (dictionary.ContainsKey(exceptionTypeFullName))
                                    {
                                        ICollection<string> sList = dictionary[exceptionTypeFullName];
                                        sList.Add(msg);
                                    }
                                    else
                                    {
                                        Collection<string> col = new Collection<string>();
                                        col.Add(msg);
                                        dictionary.Add(exceptionTypeFullName, col);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces a brace-style generic name: the arity suffix after a backtick is dropped, and
        /// generic arguments follow in braces, built recursively. For example, List`1 with
        /// System.String gives List{System.String}, and Dictionary`2 with String and List`1 of
        /// Int32 gives Dictionary{String, List{Int32}}. A backtick at index zero is kept because
        /// the check needs an index above zero.
        /// </summary>
        private static string BuildType(IReturnType inType)
        {
            StringBuilder returnValue = new StringBuilder();
            if (inType.FullyQualifiedName != null)
            {
                if (inType.FullyQualifiedName.Length > 0)
                {
                    if (inType.FullyQualifiedName.IndexOf('`') > 0)
                    {
                        returnValue.Append(inType.FullyQualifiedName.Substring(0, inType.FullyQualifiedName.IndexOf('`')));
                    }
                    else
                    {
                        returnValue.Append(inType.FullyQualifiedName);
                    }
                }
            }

            if (inType.GenericArguments != null)
            {
                if (inType.GenericArguments.Count > 0)
                {
                    returnValue.Append("{");
                    int count = inType.GenericArguments.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (i > 0)
                        {
                            returnValue.Append(", ");
                        }

                        IReturnType ret = inType.GenericArguments[i];
                        returnValue.Append(BuildType(ret));
                    }
                    returnValue.Append("}");
                }
            }

            return returnValue.ToString();
        }
        /// <summary>
        /// Composes the exception message from an expression
        /// </summary>
        /// <param name="exp"></param>
        /// <returns></returns>
        private static string BuildException(IExpression exp)
        {
            StringBuilder sb = new StringBuilder();
            if (exp != null)
            {
                // Only creation expressions give a message. For each inner creation that contains
                // an argument with non-empty text, its text without double quotes is appended,
                // with items joined by semicolons. Any other input gives an empty string.
                if (exp.ExpressionType == ExpressionType.Creation)
                {
                    ExpressionCollection innerExps = exp.InnerExpressions;
                    if (innerExps != null)
                    {
                        int innerExCount = innerExps.Count;
                        for (int i = 0; i < innerExCount; i++)
                        {
                            IExpression inEx = innerExps[i];
                            if (inEx.ExpressionType == ExpressionType.Creation)
                            {
                                IExpression precon = inEx.FindByType(ExpressionType.Argument);
                                if (precon != null)
                                {
                                    string sPreCon = precon.ToString();
                                    if (sPreCon != null)
                                    {
                                        if (sPreCon.Length > 0)
                                        {
                                            // The argument's text only gates this step; what is
                                            // appended is the full text of the inner creation
                                            // expression.
                                            sPreCon = inEx.ToString().Replace("\"", string.Empty);
                                            if (sb.Length > 0)
                                            {
                                                sb.Append(";");
                                            }
                                            sb.Append(sPreCon);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null early when the last identifier's name lacks "exception" in any letter case.
        /// Otherwise it resolves that identifier using the member's declaring type and the
        /// namespace of the type declaration for the throw's project file. A single resolved type
        /// gives its fully qualified name, and a class collection gives its first entry's name.
        /// </summary>
        private static string GetExceptionName(IMember member, IExpression exp)
        {
            string exceptionName = null;
            if (exp != null)
            {
                if (exp.Identifiers != null)
                {
                    IIdentifier id = exp.Identifiers.LastItem;
                    if (id.Name != null)
                    {
                        if (id.Name.ToLower().Contains("exception") == false)
                        {
                            return exceptionName;
                        }
                    }
                    IType type = null;
                    if (type == null && member != null)
                    {
                        type = member.Parent;
                    }

                    if (exp.ProjectFile != null)
                    {
                        if (type.TypeDeclarations != null)
                        {
                            if (type.TypeDeclarations.Count > 0)
                            {
                                // Picks the declaration of the declaring type that belongs to the
                                // throw's project file, looked up by that file's full name.
                                ITypeDeclaration td = type.TypeDeclarations[exp.ProjectFile.FullName];
                                if (td != null)
                                {
                                    if (ResolveTypeIdentifierWithoutValidation(id, td.NamespaceDeclaration, type as IClassBase, member.Parent))
                                    {
                                        IType iType = id.Definition as IType;
                                        if (iType != null)
                                        {
                                            return iType.FullyQualifiedName;
                                        }
                                        ClassBaseCollection cbCol = id.Definition as ClassBaseCollection;
                                        if (cbCol != null)
                                        {
                                            if (cbCol.Count > 0)
                                            {
                                                return cbCol[0].FullyQualifiedName;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a one-off TypeIdentifierResolver. On success the caller reads the result from the
        /// identifier's Definition.
        /// </summary>
        private static bool ResolveTypeIdentifierWithoutValidation(IIdentifier id, INamespaceDeclaration nd, IClassBase cb, object parent)
        {
            TypeIdentifierResolver tir = new TypeIdentifierResolver(nd, cb, parent);
            return tir.ResolveTypeIdentifierWithoutValidation(id);
        }

        /// <summary>
        /// Methods yield their block's statements. Properties yield getter then setter statements,
        /// and events yield add then remove statements, each gathered into a new collection. A
        /// method with no block falls through to the later checks and, like other member kinds,
        /// ends with null.
        /// </summary>
        private static StatementCollection GetStatementsFromMember(IMember member)
        {
            IMethod method = member as IMethod;
            if (method != null)
            {
                if (method.Block != null)
                {
                    return method.Block.Statements; 
                }
            }
            IPropertyBase propertyBase = member as IPropertyBase;
            if (propertyBase != null)
            {
                StatementCollection sc = new StatementCollection();
                if (propertyBase.GetBlock != null)
                {
                    sc.AddRange(propertyBase.GetBlock.Statements);
                }
                if (propertyBase.SetBlock != null)
                {
                    sc.AddRange(propertyBase.SetBlock.Statements);
                }
                return sc;
            }
            IEvent evnt = member as IEvent;
            if (evnt != null)
            {
                StatementCollection sc = new StatementCollection();
                if (evnt.AddBlock != null)
                {
                    sc.AddRange(evnt.AddBlock.Statements);
                }
                if (evnt.RemoveBlock != null)
                {
                    sc.AddRange(evnt.RemoveBlock.Statements);
                }
                return sc;
            }
            return null;
        }

        /// <summary>
        /// Flattens nested statements depth-first: a statement's own expressions come before those
        /// of its inner statements, and those come before the next sibling's. A null collection
        /// gives an empty list.
        /// </summary>
        private static ExpressionCollection GetExpressionsFromStatements(StatementCollection sc)
        {
            ExpressionCollection exp = new ExpressionCollection();
            if (sc != null)
            {
                int count = sc.Count;
                for (int i = 0; i < count; i++)
                {
                    IStatement statement = sc[i];
                    exp.AddRange(statement.Expressions); //add exp for every statement

                    if (statement.Statements != null)
                    {
                        if (statement.Statements.Count > 0)
                        {
                            //check if the statement has innerStatements
                            exp.AddRange(GetExpressionsFromStatements(statement.Statements));
                        }
                    }
                }
            }
            return exp;
        }
	} //MemberReferenceCollector
}
