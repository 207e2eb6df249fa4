/*
 * Shows a rule's description followed by one link per setting, each labelled with that setting's
 * current value. MetaInfo and Proxy must be set before UpdateDescription is called. The first call
 * adds the items, and later calls rewrite them by index: the description at 0 and property i at i
 * + 1.
 */
using System;
using System.ComponentModel;
using TalreLio.GhostDoc.MetaInfo;

namespace TalreLio.GhostDoc.Gui
{
	public sealed class RuleDescriptionBox : LinkBox
	{
		private const string DefaultEditCommand = "setting";

		private IContainer components;
		private RuleMetaInfo meta;
		private SettingsEditProxy proxy;
		private SettingTypeDescriptorContext context = new SettingTypeDescriptorContext();

		public RuleDescriptionBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			components = new Container();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private string GetValuesString(SettingPropertyDescriptor p)
		{
			TypeConverter converter = p.Converter;
			string values = converter.ConvertToString(context, p.GetValue(proxy));
			// A null or empty conversion result shows the word "setting" as the link text.
			if (values == null || values.Length == 0) return DefaultEditCommand;

			if (p.IsEnumerable)
			{
				// Example: "A, B;C" splits into "A", " B" and "C", then each is trimmed, quoted
				// and joined to give 'A' or 'B' or 'C'.
				string[] items = values.Split(',', ';');
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = string.Concat("'", items[i].Trim(), "'");
				}
				return string.Join(" or ", items);
			}

			return values;
		}

		private void SetDescriptionText()
		{
			base.AddText(meta.Description);

			// Links are added in Proxy.Properties order, and ResetDescriptionText depends on that
			// order to match items by index.
			foreach (SettingPropertyDescriptor property in Proxy.Properties)
			{
				string link = property.Name;
				string linkValues = GetValuesString(property);

				AddLink(link, linkValues, property);
			}
		}

		private void ResetDescriptionText()
		{
			SetText(0, meta.Description);

			for (int i = 0; i < Proxy.Properties.Count; i++)
			{
				SettingPropertyDescriptor property = (SettingPropertyDescriptor) Proxy.Properties[i];
				string link = property.Name;
				string linkValues = GetValuesString(property);

				SetText(i + 1, link, linkValues);
			}
		}

		public RuleMetaInfo MetaInfo
		{
			get { return meta; }
			set { meta = value; }
		}

		public SettingsEditProxy Proxy
		{
			get { return proxy; }
			set { proxy = value; }
		}

		public void UpdateDescription()
		{
			if (ItemCount == 0)
			{
				SetDescriptionText();
			}
			else
			{
				ResetDescriptionText();
			}
		}
	}
}
