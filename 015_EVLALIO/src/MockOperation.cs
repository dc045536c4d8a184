using System;
public partial class MockOperation : IDisposable
{
	public int Priority;
	unsafe public COperation *Operation;
	/// <summary>
	/// Suppresses finalization once disposal has run.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
