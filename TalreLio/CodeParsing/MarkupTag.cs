/*
 * Holds one parsed markup tag: its name, numeric type, source region, project file, compilation
 * unit, attributes and code blocks. Only the name can change after construction, through SetName.
 * The constructor decides once whether the tag runs at the server.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal class MarkupTag : ITag
	{
		public MarkupTag(int type, string name, IRegion region, IProjectFile projectFile, 
			ICompilationUnit unit, TagAttributeCollection attributes, TagCollection codeblocks)
		{
			this.name = name;
			this.region = region;
			this.projectFile = projectFile;
			this.unit = unit;
			// A null argument keeps the field's own empty collection, so Attributes and CodeBlocks
			// are never null. A supplied attribute collection first gets SetParentTag(this).
			if (attributes == null) this.attributes.Clear();
			else
			{
				attributes.SetParentTag(this);
				this.attributes = attributes;
			
				if (attributes.FindAttribute("runat", "server") != null) 
					runatServer = true;
			}

			if (codeblocks == null) this.codeBlocks.Clear();
			else this.codeBlocks = codeblocks;

			// Types 4, 5, 8 and 9 count as server tags even without runat="server". For example,
			// type 5 with null attributes gives RunAtServer true.
			if (!runatServer)
				runatServer =	type == 5	||
								type == 4	||
								type == 8	||
								type == 9;

			this.type = type;
		}

		#region Fields
		private IRegion region;
		private ICompilationUnit unit;
		private bool runatServer;
		private IProjectFile projectFile;
		private string name = string.Empty;
		private int type = 20;
		private TagAttributeCollection attributes = new TagAttributeCollection();
		private TagCollection codeBlocks = new TagCollection();
		#endregion

		#region Properties
		public IProjectFile ProjectFile
		{
			get {return projectFile;}
		}

		public ICompilationUnit Unit
		{
			get {return unit;}
		}

		public IRegion Region
		{
			get {return region;}
		}

		public TagAttributeCollection Attributes
		{
			get {return attributes;}
		}

		public TagCollection CodeBlocks
		{
			get {return codeBlocks;}
		}

		public int Type
		{
			get {return type;}
		}
		#endregion

		#region Methods
		public bool RunAtServer
		{
			get {return runatServer;}
		}

		public string Name
		{
			get {return name;}
		}

		public void SetName(string newName)
		{
			name = newName;
		}
		#endregion
	}
}
