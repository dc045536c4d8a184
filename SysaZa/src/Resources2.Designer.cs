[global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCode]
internal sealed class Resources2
{
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Resources2()
    {
    }

    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                resourceMan = new global::System.Resources.ResourceManager("Resources2", typeof(Resources2).Assembly);
            }
            return resourceMan;
        }
    }

    internal static string INTRL_PERIFEXTCATNAME_DIO
    {
        get
        {
            return ResourceManager.GetString("INTRL_PERIFEXTCATNAME_DIO", resourceCulture);
        }
    }

    internal static string INTRL_PERIFEXTNIRTEC
    {
        get
        {
            return ResourceManager.GetString("INTRL_PERIFEXTNIRTEC", resourceCulture);
        }
    }

    internal static string LORRERIX_NAME
    {
        get
        {
            return ResourceManager.GetString("LORRERIX_NAME", resourceCulture);
        }
    }

    internal static global::System.Drawing.Icon GetCategoryIcon()
    {
        return (global::System.Drawing.Icon)ResourceManager.GetObject("CategoryIcon", resourceCulture);
    }

    internal static global::System.Drawing.Icon GetDriverIcon()
    {
        return (global::System.Drawing.Icon)ResourceManager.GetObject("DriverIcon", resourceCulture);
    }
}
