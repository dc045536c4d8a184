using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
internal sealed class StringResources
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal StringResources()
    {
    }

    internal static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("StringResources", typeof(StringResources).Assembly);
            }
            return resourceMan;
        }
    }

    internal static System.Drawing.Icon lorrerixIcon_64x64()
    {
        return (System.Drawing.Icon) ResourceManager.GetObject("lorrerixIcon_64x64", resourceCulture);
    }
}
