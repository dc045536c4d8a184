using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using EVLALIO;

// The native core of EVLALIO, written in C#. Its structures live in unmanaged memory, as the
// managed wrappers point at them; sockets are kept through GCHandles, and each completion is
// reported through the callback pointer that the wrapper hands in.

internal struct CServer
{
	public int timeout;
	public int backlog;
	public int maxFiles;
	public IntPtr listener;
	public IntPtr onConnect;
}

internal struct CConnection
{
	public sbyte priority;
	public IntPtr link;
}

public unsafe struct COperation
{
	public int priority;
	public COperation* next;
}

internal unsafe struct CMockOperationQueueManager
{
	public COperation* first;
}

internal static unsafe class NativeMethods
{
	/// <summary>
	/// The socket of a connection and whether it was closed, shared by its pending operations.
	/// </summary>
	private class Link
	{
		public Socket socket;
		public bool closed;
	}

	public static CServer* New(IntPtr onConnect)
	{
		CServer* server = (CServer*) Marshal.AllocHGlobal(sizeof(CServer));
		*server = new CServer();
		server->onConnect = onConnect;
		return server;
	}

	public static void delete(CServer* server)
	{
		Marshal.FreeHGlobal((IntPtr) server);
	}

	public static void Initialize(CServer* server)
	{
		Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		server->listener = GCHandle.ToIntPtr(GCHandle.Alloc(listener));
	}

	public static void Start(CServer* server, int port)
	{
		Listener(server).Bind(new IPEndPoint(IPAddress.Any, port));
	}

	public static void Listen(CServer* server)
	{
		Socket listener = Listener(server);
		listener.Listen(server->backlog);
		IntPtr onConnect = server->onConnect;
		AsyncCallback accepted = null;
		accepted = delegate(IAsyncResult result)
		{
			Socket socket;
			try
			{
				socket = listener.EndAccept(result);
			}
			catch (Exception)
			{
				return;	// StopListen closed the listener
			}
			try
			{
				listener.BeginAccept(accepted, null);
			}
			catch (Exception)
			{
			}
			CConnection* connection = (CConnection*) Marshal.AllocHGlobal(sizeof(CConnection));
			*connection = new CConnection();
			connection->link = GCHandle.ToIntPtr(GCHandle.Alloc(new Link { socket = socket }));
			Marshal.GetDelegateForFunctionPointer<ConnectCallback>(onConnect)(connection);
		};
		listener.BeginAccept(accepted, null);
	}

	public static void StopListen(CServer* server)
	{
		if (server->listener == IntPtr.Zero)
			return;
		GCHandle handle = GCHandle.FromIntPtr(server->listener);
		((Socket) handle.Target).Close();
		handle.Free();
		server->listener = IntPtr.Zero;
	}

	private static Socket Listener(CServer* server)
	{
		return (Socket) GCHandle.FromIntPtr(server->listener).Target;
	}

	/// <summary>
	/// Reads up to bytes into buffer; complete gets the count read, 0 when the peer closed or the
	/// read failed. Returns -1 when the read cannot be issued.
	/// </summary>
	public static int ApplyRead(CConnection* connection, sbyte* buffer, int bytes, IntPtr complete)
	{
		Link link = (Link) GCHandle.FromIntPtr(connection->link).Target;
		byte[] data = new byte[bytes];
		IntPtr target = (IntPtr) buffer;
		try
		{
			link.socket.BeginReceive(data, 0, bytes, SocketFlags.None, delegate(IAsyncResult result)
			{
				int count;
				try
				{
					count = link.socket.EndReceive(result);
				}
				catch (Exception)
				{
					count = 0;
				}
				Marshal.Copy(data, 0, target, count);
				Complete(link, complete, count);
			}, null);
		}
		catch (Exception)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Sends bytes from buffer; complete gets the count sent, 0 when the send failed. Returns -1
	/// when the send cannot be issued.
	/// </summary>
	public static int ApplyWrite(CConnection* connection, sbyte* buffer, int bytes, IntPtr complete)
	{
		Link link = (Link) GCHandle.FromIntPtr(connection->link).Target;
		byte[] data = new byte[bytes];
		Marshal.Copy((IntPtr) buffer, data, 0, bytes);
		try
		{
			link.socket.BeginSend(data, 0, bytes, SocketFlags.None, delegate(IAsyncResult result)
			{
				int count;
				try
				{
					count = link.socket.EndSend(result);
				}
				catch (Exception)
				{
					count = 0;
				}
				Complete(link, complete, count);
			}, null);
		}
		catch (Exception)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Closes the socket, reports it through complete and frees the connection; operations still
	/// pending on it complete without calling back.
	/// </summary>
	public static int ApplyClose(CConnection* connection, IntPtr complete)
	{
		GCHandle handle = GCHandle.FromIntPtr(connection->link);
		Link link = (Link) handle.Target;
		lock (link)
		{
			if (link.closed)
				return -1;
			link.closed = true;
			try
			{
				link.socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			link.socket.Close();
			Marshal.GetDelegateForFunctionPointer<InternalCallbackDelegate>(complete)(0);
			handle.Free();
			Marshal.FreeHGlobal((IntPtr) connection);
		}
		return 0;
	}

	private static void Complete(Link link, IntPtr complete, int bytes)
	{
		lock (link)
		{
			if (!link.closed)
				Marshal.GetDelegateForFunctionPointer<InternalCallbackDelegate>(complete)(bytes);
		}
	}
}

/// <summary>
/// Operations queued by priority, highest first, in order of arrival among equals.
/// </summary>
internal static unsafe class CppInterface
{
	public static CMockOperationQueueManager* OpQueueManagerCreate()
	{
		CMockOperationQueueManager* manager = (CMockOperationQueueManager*) Marshal.AllocHGlobal(sizeof(CMockOperationQueueManager));
		manager->first = null;
		return manager;
	}

	public static COperation* OperationCreate(int priority)
	{
		COperation* operation = (COperation*) Marshal.AllocHGlobal(sizeof(COperation));
		operation->priority = priority;
		operation->next = null;
		return operation;
	}

	public static void OperationDelete(COperation* operation)
	{
		Marshal.FreeHGlobal((IntPtr) operation);
	}

	public static void OpQueueManagerEnqueue(CMockOperationQueueManager* manager, COperation* operation)
	{
		COperation** place = &manager->first;
		while (*place != null && (*place)->priority >= operation->priority)
			place = &(*place)->next;
		operation->next = *place;
		*place = operation;
	}

	public static COperation* OpQueueManagerGetCurrentOperation(CMockOperationQueueManager* manager)
	{
		COperation* current = manager->first;
		if (current != null)
			manager->first = current->next;
		return current;
	}
}
