// Stand-in for DevExpress.Skins.SkinManager (not served by any registry): the skins the program can paint its DevExpress controls with; Default lists them.
namespace DevExpress.Skins
{
    using System.Collections.Generic;

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        public IList<SkinContainer> Skins { get; } = new List<SkinContainer> { new SkinContainer("DevExpress Style"), new SkinContainer("iMaginary") };
    }
}
