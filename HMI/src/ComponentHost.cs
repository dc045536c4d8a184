using System.Collections.Generic;

/// <summary>
/// The block editor's host of the wires drawn on its canvas.
/// </summary>
public sealed class ComponentHost
{
	public List<WireRouter> Wires = new List<WireRouter>();

	/// <summary>
	/// Clears the selection: every active wire turns inactive. WireRouter.SetActive calls it before
	/// it marks its own wire active.
	/// </summary>
	public void ClearSelection()
	{
		foreach (WireRouter wire in this.Wires)
		{
			if (wire.IsActive())
			{
				wire.SetActive(false);
			}
		}
	}
}
