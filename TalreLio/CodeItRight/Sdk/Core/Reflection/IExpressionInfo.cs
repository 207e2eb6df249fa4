/*
 * An expression described by its kind, value, parent, index, file and region, listing its
 * identifiers and inner expressions, with methods that edit code around it or replace it.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IExpressionInfo : IElementInfo, IComparable
    {
        ExpressionType ExpressionType { get; }
        object Parent { get; }
        object Value { get; }
        int Index { get; }
        IProjectFileInfo ProjectFile { get; }
        IRegionInfo Region { get; }

        IIdentifierInfo[] GetIdentifiers();
        IExpressionInfo[] GetInnerExpressions();

        void InsertCodeBlockBefore(string code);
        /// <summary>
        /// The insertOnNewLine argument chooses whether the inserted code starts on its own line.
        /// </summary>
        void InsertCodeBlockAfter(string code, bool insertOnNewLine);
        void ReplaceCodeBlock(string newCode);
    }
}
