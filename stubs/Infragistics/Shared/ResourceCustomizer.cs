// Stand-in for Infragistics.Shared.ResourceCustomizer (Infragistics NetAdvantage, not served by any registry): texts a control shows (prompts, titles) that the
// program replaces by name.
namespace Infragistics.Shared
{
    using System.Collections.Generic;

    public class ResourceCustomizer
    {
        private static readonly ResourceCustomizer current = new ResourceCustomizer();

        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>The customizer the controls read their texts from.</summary>
        public static ResourceCustomizer Current
        {
            get { return current; }
        }

        public void SetCustomizedString(string name, string value)
        {
            this.strings[name] = value;
        }

        /// <summary>The text set for <paramref name="name"/>, or null when none was set.</summary>
        public string GetCustomizedString(string name)
        {
            string value;
            return this.strings.TryGetValue(name, out value) ? value : null;
        }
    }
}
