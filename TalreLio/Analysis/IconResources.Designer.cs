namespace Analysis
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal sealed class IconResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IconResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((ReferenceEquals(resourceMan, null)))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(typeof(IconResources).FullName, typeof(IconResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Icon App
        {
            get
            {
                object obj = ResourceManager.GetObject("App", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap bigrotation
        {
            get
            {
                object obj = ResourceManager.GetObject("bigrotation", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap cir_20_ir_1_250
        {
            get
            {
                object obj = ResourceManager.GetObject("cir_20_ir_1_250", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap collapse_icon
        {
            get
            {
                object obj = ResourceManager.GetObject("collapse_icon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon CorrectOption
        {
            get
            {
                object obj = ResourceManager.GetObject("CorrectOption", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap expand_icon
        {
            get
            {
                object obj = ResourceManager.GetObject("expand_icon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Forward
        {
            get
            {
                object obj = ResourceManager.GetObject("Forward", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon IgnoreViolation
        {
            get
            {
                object obj = ResourceManager.GetObject("IgnoreViolation", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Info
        {
            get
            {
                object obj = ResourceManager.GetObject("Info", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Pause
        {
            get
            {
                object obj = ResourceManager.GetObject("Pause", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap StyleCopViolation
        {
            get
            {
                object obj = ResourceManager.GetObject("StyleCopViolation", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Hint
        {
            get
            {
                object obj = ResourceManager.GetObject("Hint", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static byte[] StatisticsDB
        {
            get
            {
                object obj = ResourceManager.GetObject("StatisticsDB", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static global::System.Drawing.Icon Warning
        {
            get
            {
                object obj = ResourceManager.GetObject("Warning", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string HintSolutionFilePattern
        {
            get
            {
                return ResourceManager.GetString("HintSolutionFilePattern", resourceCulture);
            }
        }
    }
}
