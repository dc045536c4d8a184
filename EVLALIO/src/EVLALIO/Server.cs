/*
 * Owns a native server and turns each connection it accepts into a Connection raised through the
 * OnConnect event. The constructor hands OnConnectInternal to native code as a function pointer,
 * kept callable by a GCHandle; Start sets up and listens on a port, and Dispose frees the handle,
 * stops listening and deletes the native server.
 */
using System;
using System.Runtime.InteropServices;
namespace EVLALIO
{
	public  class Server : IServer, IDisposable
	{
		private bool disposed = false;
		unsafe private CServer *server;
		unsafe private void OnConnectInternal (CConnection *native)
		{
			Connection connection = new Connection(this, native);
			// Copying the handler to a local stops an unsubscribe between the check and the call
			// from making it null; with no subscriber the new Connection reaches no one.
			ConnectDelegate handler = this.OnConnect;
			if (handler != null)
				handler(connection);
		}
		private System.Runtime.InteropServices.GCHandle connectNativeHandle;
		private ConnectCallback OnConnectNative;
		/// <summary>
		/// Raised for each accepted connection
		/// </summary>
		public virtual event ConnectDelegate OnConnect;
		public Server ()
		{
			unsafe
			{
				OnConnectNative = new ConnectCallback(OnConnectInternal);
				connectNativeHandle = GCHandle.Alloc(OnConnectNative);
				server = NativeMethods.New(Marshal.GetFunctionPointerForDelegate(OnConnectNative));
			}
		}
		public virtual void  Start (int port)
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("Server");
			}
			unsafe
			{
				// The timeout, backlog and file limits are written after Start and before Listen.
				NativeMethods.Initialize(server);
				NativeMethods.Start(server, port);
				server->timeout = 100;
				server->backlog = 10000;
				server->maxFiles = 0;
				NativeMethods.Listen(server);
			}
		}
		public virtual void  Stop ()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("Server");
			}
		}
		protected virtual void  Dispose(Boolean disposing)
		{
			if (this.disposed)
				return;
			if (disposing)
			{
				this.disposed = true;
				connectNativeHandle.Free();
				unsafe
				{
					if (server != null)
					{
						NativeMethods.StopListen(server);
						NativeMethods.delete(server);
					}
				}
			}
			else
			{
				unsafe
				{
					connectNativeHandle.Free();
					if (server != null)
					{
						NativeMethods.StopListen(server);
						NativeMethods.delete(server);
					}
				}
			}
		}
		public  void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
