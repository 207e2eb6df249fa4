/*
 * A root site node that takes its provider from the resource image and its title from the first
 * module row.
 */
namespace Metadata
{
internal sealed class RootNode : SiteNodeBase
{
public RootNode(AssemblyResources resources, BufferedByteStream input) : base(resources, input)
{
this.SetProvider(resources.GetImage());
}
public override string Title()
{
if (title == null)
{
title = Provider().ReadString(Provider().Tables().GetModules()[0].NameIndex);
}
return title;
}
public override bool IsRoot()
{
return true;
}
}
}
