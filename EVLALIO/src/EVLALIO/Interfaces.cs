/*
 * Declares a server contract that reports each accepted client through OnConnect, and a connection
 * contract for asynchronous buffer reads and writes that report completion through
 * OperationCallback.
 */
using System;
using System.Runtime.InteropServices;

namespace EVLALIO
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void ConnectCallback(CConnection* connection);

    public delegate void ConnectDelegate(IConnection clientConnection);

    public interface IServer
    {
        void Start(int port);
        void Stop();
        event ConnectDelegate OnConnect;
    }

    public interface IConnection
    {
        int Priority { set; get; }

        void ReadAsync(byte[] buffer, int bytes, OperationCallback readComplete, Object state);
        void WriteAsync(byte[] buffer, int bytes, OperationCallback writeComplete, Object state);
        void Close();
    }

    /// <summary>
    /// Cdecl lets native code call it as a plain C function pointer, passing a byte count.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void InternalCallbackDelegate(int bytes);

    public delegate void OperationCallback(OperationArgs args);
}
