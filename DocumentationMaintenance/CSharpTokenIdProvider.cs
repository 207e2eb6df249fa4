using System.CodeDom.Compiler;
using ActiproSoftware.Text.Lexing.Implementation;
namespace DocumentationMaintenance;

[GeneratedCode("LanguageDesigner", "14.2.610.0")]
internal class CSharpTokenIdProvider : TokenIdProviderBase
{
    public const int TokenId2 = 2;
    public const int TokenId3 = 3;
    public const int TokenId4 = 4;
    public const int TokenId5 = 5;
    public const int TokenId6 = 6;
    public const int TokenId7 = 7;
    public const int TokenId8 = 8;
    public const int TokenId9 = 9;
    public const int TokenId10 = 10;

    public override int MinId => 1;

    public override int MaxId => 10;

    public override bool ContainsId(int id) => id >= MinId && id <= MaxId;

    private static global::System.Reflection.FieldInfo[] GetPublicStaticFields() => typeof(CSharpTokenIdProvider).GetFields(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Static);

    public override string GetDescription(int id)
    {
        foreach (global::System.Reflection.FieldInfo field in GetPublicStaticFields())
        {
            if (id.Equals(field.GetValue(null)))
            {
                global::DocumentationMaintenance.CSharpTokenIdProvider.TokenDescriptionAttribute attribute = global::System.Linq.Enumerable.FirstOrDefault<object>(field.GetCustomAttributes(typeof(global::DocumentationMaintenance.CSharpTokenIdProvider.TokenDescriptionAttribute), false)) as global::DocumentationMaintenance.CSharpTokenIdProvider.TokenDescriptionAttribute;
                if (attribute != null)
                {
                    return attribute.DescriptionText();
                }
                else
                {
                    return field.Name;
                }
            }
        }
        return null;
    }

    public override string GetKey(int id)
    {
        foreach (global::System.Reflection.FieldInfo field in GetPublicStaticFields())
        {
            if (id.Equals(field.GetValue(null))) return field.Name;
        }
        return null;
    }

    public static bool IsSpecialTokenId(int id) => id == 4;
    public static bool IsClassifiedRangeId(int id) => id == 5 || id == 6 || id == 7 || id == 8;

    private class TokenDescriptionAttribute : global::TalreLio.GhostDoc.T4.Attribute
    {
        private string description;

        public TokenDescriptionAttribute(string description)
        {
            this.description = description;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string DescriptionText() => description;
    }

}
