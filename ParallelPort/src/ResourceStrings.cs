/*
 * Gives access to the assembly's "ResourceStrings" resources and creates one ResourceManager the
 * first time it is requested. GetIcon fetches the object named "Icon". resourceCulture is never
 * assigned here, so it stays null and the lookup uses the current UI culture.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }

    internal static ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                resourceMan = new ResourceManager("ResourceStrings", typeof(ResourceStrings).Assembly);
            }
            return resourceMan;
        }
    }

    internal static System.Drawing.Icon GetIcon()
    {
        return (System.Drawing.Icon)ResourceManager.GetObject("Icon", resourceCulture);
    }

}
