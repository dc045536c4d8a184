/*
 * Owns one native operation created with a priority and deletes it once, through Dispose or the
 * finalizer.
 */
using System;
public partial class MockOperation : IDisposable
{
	public int Priority;
	unsafe public COperation *Operation;
	unsafe public MockOperation(int priority)
	{
		Priority = priority;
		Operation = CppInterface.OperationCreate(priority);
	}
	~MockOperation()
	{
		Dispose(false);
	}
	unsafe protected virtual void Dispose(bool disposing)
	{
		if (Operation != null)
		{
			CppInterface.OperationDelete(Operation);
			// Nulling the pointer makes later Dispose calls and the finalizer do nothing.
			Operation = null;
		}
	}
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
