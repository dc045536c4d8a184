/*
 * Carries one read or write through Connection: it pins the caller's byte array so native code can
 * use a fixed address, and holds the byte count, the caller's state and the Repeat flag that the
 * completion handlers read after the user callback returns.
 */
using System;
using System.Runtime.InteropServices;
namespace EVLALIO
{
	public  class OperationArgs : IDisposable
	{
		private System.Byte[] buffer;
		private System.Runtime.InteropServices.GCHandle bufferHandle;
		unsafe private sbyte * bufferAddr;
		unsafe public Byte[] Buffer
		{
			get
			{
				return this.buffer;
			}
			set
			{
				this.buffer = value;
				this.bufferHandle.Free();
				this.bufferHandle = System.Runtime.InteropServices.GCHandle.Alloc(value, System.Runtime.InteropServices.GCHandleType.Pinned);
				this.bufferAddr = (sbyte*) this.bufferHandle.AddrOfPinnedObject().ToPointer();
			}
		}
		unsafe internal sbyte * BufferAddr
		{
			get
			{
				return this.bufferAddr;
			}
		}
		private IConnection connection;
		public IConnection Connection
		{
			get
			{
				return this.connection;
			}
		}
		public int Bytes;
		public Object State;
		public Boolean Repeat;
		unsafe public OperationArgs(IConnection connection, Byte[] buffer, int bytes, 
			Object state, Boolean repeat)
		{
			this.connection = connection;
			this.buffer = buffer;
			// The pin lasts until Dispose, so BufferAddr stays valid while a native operation is
			// pending.
			this.bufferHandle = System.Runtime.InteropServices.GCHandle.Alloc(this.buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			this.bufferAddr = (sbyte*) this.bufferHandle.AddrOfPinnedObject().ToPointer();
			this.Bytes = bytes;
			this.State = state;
			this.Repeat = repeat;
		}
		protected virtual void  Dispose(Boolean disposing)
		{
			if (disposing)
			{
				unsafe
				{
					// The address is zeroed after unpinning, since the array may move once the
					// handle is freed.
					this.bufferHandle.Free();
					this.bufferAddr = (sbyte *) 0;
				}
			}
			else
			{
				unsafe
				{
					this.bufferHandle.Free();
					this.bufferAddr = (sbyte *) 0;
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
