/*
 * Wraps one native connection for asynchronous reads and writes, with at most one read and one
 * write pending at a time. ReadAsync and WriteAsync pin the caller's buffer in an OperationArgs,
 * keep it in readArgs or writeArgs, and pass its address to native code with a function pointer to
 * ReadComplete or WriteComplete. Each completion runs the user callback, then either reissues the
 * same operation if Repeat is still set, or disposes the args and clears the slot. A zero byte
 * count or a failed native call leads to ApplyClose, whose completion disposes the Connection.
 */
using System;
using System.Runtime.InteropServices;
namespace EVLALIO
{
	public partial class Connection : IConnection, IDisposable
	{
		private bool disposed = false;
		private Server server;
		unsafe private CConnection *connection;
		private OperationArgs readArgs;
		private OperationArgs writeArgs;
		/// <summary>
		/// Each GCHandle keeps one internal delegate reachable while native code may call it; a
		/// pointer from GetFunctionPointerForDelegate does not keep its delegate alive by itself.
		/// </summary>
		private System.Runtime.InteropServices.GCHandle writeCompleteHandle;
		private System.Runtime.InteropServices.GCHandle readCompleteHandle;
		private System.Runtime.InteropServices.GCHandle closeCompleteHandle;
		private OperationCallback readComplete;
		private OperationCallback writeComplete;
		private InternalCallbackDelegate internalWriteComplete;
		private InternalCallbackDelegate internalReadComplete;
		private InternalCallbackDelegate internalCloseComplete;
		private IntPtr readCompleteNative;
		private IntPtr writeCompleteNative;
		private IntPtr closeCompleteNative;
		unsafe internal Connection (Server server, CConnection *connection)
		{
			this.server = server;
			this.connection = connection;
			internalReadComplete = new InternalCallbackDelegate(ReadComplete);
			internalWriteComplete = new InternalCallbackDelegate(WriteComplete);
			internalCloseComplete = new InternalCallbackDelegate(CloseComplete);
			readCompleteHandle = GCHandle.Alloc(internalReadComplete);
			writeCompleteHandle = GCHandle.Alloc(internalWriteComplete);
			closeCompleteHandle = GCHandle.Alloc(internalCloseComplete);
			readCompleteNative = Marshal.GetFunctionPointerForDelegate(internalReadComplete);
			writeCompleteNative = Marshal.GetFunctionPointerForDelegate(internalWriteComplete);
			closeCompleteNative = Marshal.GetFunctionPointerForDelegate(internalCloseComplete);
		}
		/// <summary>
		/// The native connection is gone once closed, so the connection is disposed.
		/// </summary>
		private void CloseComplete (int bytes)
		{
			Dispose();
		}
		unsafe private void ReadComplete (int bytes)
		{
			// A count of zero is taken as the peer having closed, so no further read is issued and
			// the socket is closed.
			Boolean closeSocket = bytes == 0;
			readArgs.Bytes = bytes;
			readComplete(readArgs);
			// The callback may change Repeat, Bytes or the buffer, and the reissued read uses what
			// it left: a 4096-byte read that returns 100 reissues a 100-byte read unless the
			// callback restores Bytes.
			OperationArgs resultArgs = readArgs;
			// Clenup
			if (resultArgs.Repeat && !closeSocket)
			{ // Issue new ReadAsync operation using the args
				if (NativeMethods.ApplyRead(connection, resultArgs.BufferAddr, resultArgs.Bytes,
					this.readCompleteNative) < 0)
				{
					// On a failed reissue the callback sees Bytes of 0, the same signal as a
					// closed peer, before the args are released and the connection closed.
					readArgs.Bytes = 0;
					readComplete(readArgs);
					if (readArgs != null)
					readArgs.Dispose();
					readArgs = null;
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
			else
			{ // Just dispose OperationArgs and skip new ReadAsync operation
				if (resultArgs != null)
				resultArgs.Dispose();
				// Clearing the slot lets a later ReadAsync start instead of throwing
				// AsyncOperationException.
				readArgs = null;
				if (closeSocket)
				{ // Just close connetion
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
		}
		unsafe private void WriteComplete (int bytes)
		{
			Boolean closeSocket = bytes == 0;
			// Writes do not repeat by default: the callback must set Repeat to true to send again
			// with the same args.
			writeArgs.Repeat = false;
			writeArgs.Bytes = bytes;
			// Unlike reads, a write callback is optional.
			if (writeComplete != null)
				writeComplete(writeArgs);
			OperationArgs resultArgs = writeArgs;
			// Cleanup
			if (resultArgs.Repeat && !closeSocket)
			{ // Issue new WriteAsync operation using the same args
				if (NativeMethods.ApplyWrite(connection, resultArgs.BufferAddr, resultArgs.Bytes,
					this.writeCompleteNative) < 0)
				{
					writeArgs.Bytes = 0;
					if (writeComplete != null)
						writeComplete(writeArgs);
					if (writeArgs != null)
					writeArgs.Dispose();
					writeArgs = null;
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
			else
			{ // Just dispose OperationArgs and skip new WriteAsync operation
				if (resultArgs != null)
				resultArgs.Dispose();
				writeArgs = null;
				if (closeSocket)
				{ // Just close connetion
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
		}
		public virtual void  WriteAsync (Byte[] buffer, int bytes, OperationCallback
			writeComplete, Object state)
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("Connection");
			}
			if (buffer == null)
			{
				throw new System.ArgumentNullException("buffer");
			}
			// The check compares references: an array held by a pending read is refused for
			// writing.
			OperationArgs currentReadArgs = this.readArgs;
			if (currentReadArgs != null && buffer == currentReadArgs.Buffer)
			{
				throw new System.ArgumentException("Invalid buffer. This buffer is already used for ReadAsync operation.");
			}
			if (buffer.Length < bytes)
			{
				throw new System.ArgumentException("Buffer size is less than the requested data size");
			}
			// Only one write may be pending; WriteComplete or the failure path below clears
			// writeArgs.
			if (this.writeArgs != null)
			{
				throw new AsyncOperationException();
			}
			this.writeComplete = writeComplete;
			OperationArgs writeArgs = new OperationArgs(this, buffer, bytes, state, false);
			this.writeArgs = writeArgs;
			unsafe
			{
				// A negative result means the write never started; the callback runs at once with
				// Bytes of 0 and the connection is closed.
				if (NativeMethods.ApplyWrite(connection, writeArgs.BufferAddr, writeArgs.Bytes,
					this.writeCompleteNative) < 0)
				{
					this.writeArgs.Bytes = 0;
					if (writeComplete != null)
						writeComplete(this.writeArgs);
					if (this.writeArgs != null)
					this.writeArgs.Dispose();
					this.writeArgs = null;
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
		}
		public virtual void  ReadAsync (Byte[] buffer, int bytes, OperationCallback
			readComplete, Object state)
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("Connection");
			}
			if (buffer == null)
			{
				throw new System.ArgumentNullException("buffer");
			}
			if (readComplete == null)
			{
				throw new System.ArgumentNullException("readComplete");
			}
			if (buffer.Length < bytes)
			{
				throw new System.ArgumentException("Buffer size is less then the requested data size");
			}
			if (this.readArgs != null)
			{
				throw new AsyncOperationException();
			}
			// Reads start with Repeat true, so they are reissued after each completion until the
			// callback clears Repeat or zero bytes arrive.
			OperationArgs readArgs = new OperationArgs(this, buffer, bytes, state, true);
			this.readArgs     = readArgs;
			this.readComplete = readComplete;
			unsafe
			{
				if (NativeMethods.ApplyRead(connection, readArgs.BufferAddr, readArgs.Bytes,
					this.readCompleteNative) < 0)
				{
					this.readArgs.Bytes = 0;
					readComplete(this.readArgs);
					if (this.readArgs != null)
					this.readArgs.Dispose();
					this.readArgs = null;
					NativeMethods.ApplyClose(connection, closeCompleteNative);
				}
			}
		}
		public int Read (byte[] buffer, int bytes)
		{
			throw new NotImplementedException();
		}
		public int Write (byte[] buffer, int bytes)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Disposal happens later, when native code calls CloseComplete.
		/// </summary>
		public virtual void  Close ()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("Connection");
			}
			unsafe
			{
				NativeMethods.ApplyClose(connection, this.closeCompleteNative);
			}
		}
		unsafe public virtual int Priority
		{
			get
			{
				// Stored as a signed byte: setting -1 reads -1, setting 300 reads 44.
				return connection->priority;
			}
			set
			{
				connection->priority = (SByte) value;
			}
		}
		/// <summary>
		/// After a call with disposing true, later calls return early because disposed is set.
		/// </summary>
		protected virtual void  Dispose(Boolean disposing)
		{
			if (this.disposed)
				return;
			if (disposing)
			{
				this.disposed = true;
				writeCompleteHandle.Free();
				readCompleteHandle.Free();
				closeCompleteHandle.Free();
			}
			else
			{
				writeCompleteHandle.Free();
				readCompleteHandle.Free();
				closeCompleteHandle.Free();
			}
		}
		public  void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
