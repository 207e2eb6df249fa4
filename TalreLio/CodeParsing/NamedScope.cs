/*
 * Holds a scope's name, the region covering that name and the region of the scope body, plus a
 * settable index. The body region and index can be changed after construction; the name and name
 * region cannot.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class NamedScope : IPPRegion, IScope
	{
		protected IRegion innerRegion;
		protected IRegion nameRegion;

		protected int indexValue;

		protected string nameText = string.Empty;

		public IRegion Region
		{
			get
			{
				return innerRegion;
			}
			set
			{
				innerRegion = value;
			}
		}

		public IRegion NameRegion
		{
			get
			{
				return nameRegion;
			}
		}

		public string Name
		{
			get
			{
				return nameText;
			}
		}

		public int Index
		{
			get
			{
				return indexValue;
			}
			set
			{
				indexValue = value;
			}
		}

		/// <summary>
		/// Leaves the name empty, both regions null and the index zero.
		/// </summary>
		public NamedScope() : base()
		{
		}

		/// <summary>
		/// A null name throws when it is trimmed.
		/// </summary>
		public NamedScope(string name, IRegion nameRegion, IRegion region)
		{
			// The name is stored without surrounding blanks, not as passed in.
			nameText = name.Trim();
			this.nameRegion = nameRegion;
			innerRegion = region;
		}
	}

}
