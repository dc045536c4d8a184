/// <summary>
/// Decoder of the strings the code keeps hidden. Nothing is decoded: every id gives an empty
/// string.
/// </summary>
internal static class StringDecryptor
{
    public static string DecodeString(int id)
    {
        return string.Empty;
    }
}
