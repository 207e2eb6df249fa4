/*
 * Represents named metadata items (a base reference plus property and field kinds) that read their
 * details lazily from a parser object and cache them. NamedReference stores a caption, an index
 * (exposed through Level) and an optional owning type, and loads its child records on first
 * request. ResolveGenericType replaces elements whose caption is "`$+0" or "`$+1" with entries
 * from the owning type's generic arguments or from ElementTypes, and recurses into other elements.
 * PropertyReference finds its accessors by scanning the parser's semantics table under its index.
 * FieldReference decodes its type from a signature blob it reads when constructed. All module
 * lookups need a non-null parser, which only two NamedReference constructors set.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Metadata
{
    internal class NamedReference : IArchiveItem
    {
        /// <summary>
        /// Null when built by the name-only or name-and-index constructors; GetValues, GetModule
        /// callers and the subclasses' lookups then have no parser to query.
        /// </summary>
        private SiteNodeBase m_fileParser;
        /// <summary>
        /// Returned by Level and used as the key for record, semantics and constant lookups.
        /// </summary>
        private int m_iParserIndex;
        private string m_sName;
        /// <summary>
        /// Cache for GetValues; null means not loaded yet.
        /// </summary>
        private CustomAttribute[] m_astChildElement;
        private ITypeInfo m_pyTrg;
        /// <summary>
        /// Used when a caption equals "`$+1"; its Length is read without a null check, so it must
        /// be assigned before ResolveGenericType meets such an element.
        /// </summary>
        protected internal ITypeInfo[] ElementTypes;

        /// <summary>
        /// The caption is read from the provider's string storage at iLine, so pFileParser must not
        /// be null here.
        /// </summary>
        public NamedReference(ITypeInfo pyTrg, int iIndex, int iLine, SiteNodeBase pFileParser)
        {
            m_pyTrg = pyTrg;
            m_fileParser = pFileParser;
            m_iParserIndex = iIndex;
            m_sName = m_fileParser.Provider().ReadString(iLine);
        }

        public NamedReference(string sKey)
        {
            m_pyTrg = null;
            m_fileParser = null;
            m_iParserIndex = 0;
            m_sName = sKey;
        }

        public NamedReference(string sKey, SiteNodeBase pFileParser)
        {
            m_pyTrg = null;
            m_fileParser = pFileParser;
            m_iParserIndex = 0;
            m_sName = sKey;
        }

        public NamedReference(string sKey, int iIndex)
        {
            m_pyTrg = null;
            m_fileParser = null;
            m_iParserIndex = iIndex;
            m_sName = sKey;
        }
        #region IArchiveItem Members

        public string Caption()
        {
            return m_sName;
        }
        public void SetName(string name)
        {
            m_sName = name;
        }

        public int Level()
        {
            return m_iParserIndex;
        }

        public virtual ITypeInfo Source()
        {
            return m_pyTrg;
        }

        /// <summary>
        /// The first call asks the parser for this item's records and caches them. A null result is
        /// not treated as cached, so the next call queries again.
        /// </summary>
        public virtual CustomAttribute[] GetValues()
        {
            if (m_astChildElement == null)
            {
                m_astChildElement = GetModule().GetRecords(this, m_iParserIndex);
            }
            return m_astChildElement;
        }

        internal SiteNodeBase GetModule()
        {
            return m_fileParser;
        }

        /// <summary>
        /// Replaces the cached children, so later GetValues calls return this array without
        /// querying the parser; passing null makes the next call reload.
        /// </summary>
        public void SetGenericArguments(CustomAttribute[] astChild)
        {
            m_astChildElement = astChild;
        }

        /// <summary>
        /// Example: for an element with caption "`$+0" and Level() 1, where Source() has generic
        /// arguments [A, B], the result is B. A SymbolType whose underlying caption matches is
        /// rebuilt around the substituted type and keeps its OriginalName.
        /// </summary>
        protected internal ITypeInfo ResolveGenericType(ITypeInfo pElement)
        {
            // Stays true when no substitution happened, meaning the element's own generic
            // arguments still need resolving; substituted elements are returned without recursion.
            bool bGetBaseClAsTrg = true;
            SymbolType pCsElement = pElement as SymbolType;
            ITypeInfo[] apElements;
            if (pCsElement == null)
            {
                string sName = pElement.Caption();
                if (sName != null && sName.Equals("`$+0"))
                {
                    apElements = Source().GetGenericArguments();
                    // With no generic arguments on the source, the element is kept and falls
                    // through to the recursive path.
                    if (apElements.Length > 0)
                    {
                        // The element's Level selects the argument position; an out-of-range level
                        // throws IndexOutOfRangeException.
                        pElement = apElements[pElement.Level()];
                        bGetBaseClAsTrg = false;
                    }
                }
                else if (sName != null && sName.Equals("`$+1"))
                {
                    if (ElementTypes.Length > 0)
                    {
                        pElement = ElementTypes[pElement.Level()];
                        bGetBaseClAsTrg = false;
                    }
                }
            }
            else
            {
                string sName = pCsElement.GetUnderlyingType().Caption();
                if (sName != null && sName.Equals("`$+0"))
                {
                    apElements = Source().GetGenericArguments();
                    if (apElements.Length > 0)
                    {
                        pElement = new SymbolType(apElements[pElement.Level()], pCsElement.OriginalName());
                        bGetBaseClAsTrg = false;
                    }
                }
                else if (sName != null && sName.Equals("`$+1"))
                {
                    if (ElementTypes.Length > 0)
                    {
                        pElement = new SymbolType(ElementTypes[pElement.Level()], pCsElement.OriginalName());
                        bGetBaseClAsTrg = false;
                    }
                }
            }
            // A substituted entry can be null, so it is checked before its arguments are read.
            if (pElement != null)
            {
                if (bGetBaseClAsTrg)
                {
                    apElements = pElement.GetGenericArguments();
                    if (apElements != null)
                    {
                        int iLength = apElements.Length;
                        for (int iLoop = 0; iLoop < iLength; iLoop++)
                        {
                            // Resolved arguments are written back into the array that
                            // GetGenericArguments returned, handling nested placeholders
                            // depth-first.
                            apElements[iLoop] = ResolveGenericType(apElements[iLoop]);
                        }
                    }
                }
            }
            return pElement;
        }

        #endregion
    }
    /********************************************/
    /********************************************/
    /********************************************/
    internal sealed class PropertyReference : NamedReference, IPropertySource, IArchiveItem
    {
        private PropertyDefinition m_Element;
        private ITypeInfo m_pReturnType;//lazy init
        private IArchiveGroup m_GetMethod;//lazy init
        private IArchiveGroup m_SetMethod;//lazy init
        private IArchiveGroup m_OtherMethod;//lazy init

        /// <summary>
        /// The caption comes from the definition's name index, and the parser is taken from the
        /// declaring type.
        /// </summary>
        public PropertyReference(RuntimeTypeInfo pydCsClassElement, PropertyDefinition pElement, int iParserIndex)
            : base(pydCsClassElement, iParserIndex, pElement.NameIndex, pydCsClassElement.GetModule())
        {
            m_Element = pElement;
        }

        #region IPropertySource Members
        public IArchiveGroup GetGetMethod()
        {
            if (m_GetMethod == null)
                TouchBody();
            return m_GetMethod;
        }
        public IArchiveGroup GetSetMethod()
        {
            if (m_SetMethod == null)
                TouchBody();
            return m_SetMethod;
        }
        /// <summary>
        /// A cached getter or setter means TouchBody has already run and set all three fields, so a
        /// null here then means no other accessor exists.
        /// </summary>
        public IArchiveGroup GetOtherMethod()
        {
            if (m_OtherMethod == null)
            {
                if (m_SetMethod == null && m_GetMethod == null)
                    TouchBody();
            }
            return m_OtherMethod;
        }
        public PropertyFlags GetAttributes()
        {
            return m_Element.Flags;
        }
        public bool HasSpecialName()
        {
            return (m_Element.Flags & PropertyFlags.SpecialName) == PropertyFlags.SpecialName
                || (m_Element.Flags & PropertyFlags.RuntimeSpecialName) == PropertyFlags.RuntimeSpecialName;
        }
        /// <summary>
        /// Returns the node at the definition's TypeIndex, caching it after the first call.
        /// </summary>
        public ITypeInfo ResolveDeclaringType()
        {
            if (m_pReturnType == null)
            {
                m_pReturnType = GetModule().GetNodeAt(m_Element.TypeIndex);
            }
            return m_pReturnType;
        }
        #endregion


        /// <summary>
        /// Reads the semantics entries stored under this property's index. A missing key makes the
        /// loop run zero times. If two entries have the same kind, the later one wins.
        /// </summary>
        private void TouchBody()
        {
            Hashtable pSemantics = GetModule().Provider().Tables().GetSemantics();
            ArrayList pAccessors = pSemantics[Level()] as ArrayList;
            for (int iIndex = 0, iLoop = (pAccessors == null) ? 0 : pAccessors.Count; iIndex < iLoop; iIndex++)
            {
                SemanticEntry pAccessor = (SemanticEntry)pAccessors[iIndex];
                // Each accessor is looked up among the declaring type's members by method index; a
                // member that is not an IArchiveGroup throws InvalidCastException.
                IArchiveGroup pMethod = (IArchiveGroup)Source().GetMemberAt(pAccessor.MethodIndex);
                if (pAccessor.Semantics == PropertySemantics.Getter)
                    m_GetMethod = pMethod;
                else if (pAccessor.Semantics == PropertySemantics.Setter)
                    m_SetMethod = pMethod;
                else if (pAccessor.Semantics == PropertySemantics.Other)
                    m_OtherMethod = pMethod;
            }
        }
    };

    /********************************************/
    /********************************************/
    /********************************************/
    internal sealed class FieldReference : NamedReference, IFieldSource, IArchiveItem
    {
        private FieldDefinition m_Element;
        private ITypeInfo m_pReturnType;//lazy init
        private object m_value;
        private bool m_bValueRead;
        private byte[] m_data;

        public FieldReference(RuntimeTypeInfo pParent, FieldDefinition pyFld, int iParserIndex)
            : base(pParent, iParserIndex, pyFld.NameIndex, pParent.GetModule())
        {
            m_Element = pyFld;
            m_bValueRead = false;
            // The blob is read once at construction and shared by ReadFieldType and
            // GetSignatureBlob.
            m_data = GetModule().Provider().GetBlob(m_Element.SignatureIndex);
        }

        #region IFieldSource Members

        public ITypeInfo GetFieldDeclaringType()
        {
            if (m_pReturnType == null)
            {
                ReadFieldType();
            }
            return m_pReturnType;
        }
        public ArchiveLevels GetAttributes()
        {
            return m_Element.Flags;
        }
        public bool HasPrivateAccess()
        {
            // The access checks mask the flags with Everything and compare the result as a whole
            // value instead of testing a single bit.
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.Sixth;
        }
        public bool HasFamilyAccess()
        {
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.First;
        }
        public bool HasAssemblyAccess()
        {
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.Fourth;
        }
        public bool HasFamilyOrAssemblyAccess()
        {
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.Third;
        }
        public bool HasFamilyAndAssemblyAccess()
        {
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.Second;
        }
        public bool HasPublicAccess()
        {
            return (m_Element.Flags & ArchiveLevels.Everything) == ArchiveLevels.Fifth;
        }
        public bool HasLiteralFlag()
        {
            return (m_Element.Flags & ArchiveLevels.Sixteen) == ArchiveLevels.Sixteen;
        }
        public bool HasInitOnlyFlag()
        {
            return (m_Element.Flags & ArchiveLevels.ThirtyTwo) == ArchiveLevels.ThirtyTwo;
        }
        public bool HasStaticFlag()
        {
            return (m_Element.Flags & ArchiveLevels.SixtyFour) == ArchiveLevels.SixtyFour;
        }
        public bool HasSpecialNameFlag()
        {
            return (m_Element.Flags & ArchiveLevels.OneTwentyEight) == ArchiveLevels.OneTwentyEight;
        }
        public bool HasRuntimeSpecialName()
        {
            // True when either of the two flags is set.
            return (m_Element.Flags & ArchiveLevels.FiveTwelve) == ArchiveLevels.FiveTwelve
                || (m_Element.Flags & ArchiveLevels.OneKilo) == ArchiveLevels.OneKilo;
        }
        public bool HasMarshalFlag()
        {
            return (m_Element.Flags & ArchiveLevels.EightKilo) == ArchiveLevels.EightKilo;
        }
        public bool HasDefaultValueFlag()
        {
            return (m_Element.Flags & ArchiveLevels.ThirtyTwoKilo) == ArchiveLevels.ThirtyTwoKilo;
        }
        /// <summary>
        /// Reads the value once. The default-value flag selects GetConstant. If the TwoFiftySix
        /// flag is also set, the standalone signature overwrites that result. With neither flag
        /// set, null is cached and no later read happens.
        /// </summary>
        public object GetConstantValue()
        {
            if (!m_bValueRead)
            {
                if ((m_Element.Flags & ArchiveLevels.ThirtyTwoKilo) != 0)
                    m_value = GetModule().Provider().GetConstant(Level());
                if ((m_Element.Flags & ArchiveLevels.TwoFiftySix) != 0)
                    m_value = GetModule().Provider().GetStandAloneSignature(Level());
                m_bValueRead = true;
            }
            return m_value;
        }
        public byte[] GetSignatureBlob()
        {
            return m_data;
        }
        #endregion

        /// <summary>
        /// The signature's first byte must have 6 in its low four bits: 0x06 and 0x16 pass, 0x07
        /// throws an exception whose message contains the declaring type's full name, the field
        /// caption and the byte.
        /// </summary>
        private void ReadFieldType()
        {
            MetadataReader pReader = GetModule().Provider();
            BufferedByteStream pStream = new BufferedByteStream(m_data);
            byte bValue = pStream.ReadUInt8();
            if ((15 & bValue) != 6)
            {
                string[] xt = new string[6];
                xt[0] = "ERROR0004: ";
                xt[1] = Source().FullName();
                xt[2] = ", ";
                xt[3] = Caption();
                xt[4] = ", ";
                xt[5] = bValue.ToString();
                throw new Exception(string.Concat(xt));
            }
            // The stream now sits after the header byte; the type signature parsed from it is
            // passed through ResolveGenericType before being cached.
            m_pReturnType = ResolveGenericType(pReader.ReadTypeSignature(pStream));
        }
    }
}
