using System;

/// <summary>
/// Where the static constructor found its caller.
/// </summary>
[Flags]
internal enum CallerFlags
{
    RuntimeHandle = 1,
    NoCaller = 2,
    ForeignAssembly = 4,
    OwnAssembly = 8
}

internal static partial class CallerVerifier
{
    /// <summary>
    /// Hidden-string decoder: nothing is decoded, every id gives string.Empty.
    /// </summary>
    internal static string aa(int id)
    {
        return string.Empty;
    }
}
