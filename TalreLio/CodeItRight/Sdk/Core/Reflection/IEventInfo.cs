/*
 * An event member with add and remove accessor blocks and regions, and with its parameters, local
 * constants and variables.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IEventInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        IBlockInfo AddBlock { get; }
        IBlockInfo RemoveBlock { get; }
        IRegionInfo AddRegion { get; }
        IRegionInfo RemoveRegion { get; }

        IParameterInfo[] GetParameters();
        ILocalConstantInfo[] GetConstants();
        IVariableInfo[] GetVariables();
    }
}
