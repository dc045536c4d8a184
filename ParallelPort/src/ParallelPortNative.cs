/*
 * Declares static extern wrappers for inpout32.dll: Out32 takes a port and data, and Inp32 takes a
 * port and returns an int.
 */
using System.Runtime.InteropServices;

internal sealed class ParallelPortNative
{
    [DllImport("inpout32.dll", EntryPoint = "Out32")]
    public static extern void Out32(int port, int data);
    [DllImport("inpout32.dll", EntryPoint = "Inp32")]
    public static extern int Inp32(int port);
    public ParallelPortNative()
    {
    }
}
