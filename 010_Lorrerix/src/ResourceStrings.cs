using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

/// <summary>
/// Generated resource accessor whose cached manager and culture are static for the whole process.
/// </summary>
[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }

}
