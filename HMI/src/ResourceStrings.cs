/// <summary>
/// Hidden-string decoders of the designer: nothing is decoded, every id gives string.Empty.
/// </summary>
internal static class ResourceStrings
{
    internal static string ue(int id)
    {
        return string.Empty;
    }

    internal static string GetString(int id)
    {
        return string.Empty;
    }
}

// The wrappers name the docking library and the PLC engine under these older names.
namespace Lorrerix.Docking { }
namespace PLCEngine { }
