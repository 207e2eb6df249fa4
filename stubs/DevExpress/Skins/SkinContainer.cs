// Stand-in for DevExpress.Skins.SkinContainer (not served by any registry): a skin, known by its name.
namespace DevExpress.Skins
{
    public class SkinContainer
    {
        public SkinContainer(string skinName)
        {
            this.SkinName = skinName;
        }

        public string SkinName { get; }
    }
}
