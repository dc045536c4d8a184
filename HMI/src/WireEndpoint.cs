using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// A block on the block editor's canvas, as the wires that join it see it.
/// </summary>
public sealed class WireEndpoint
{
	/// <summary>
	/// The block's control on the canvas.
	/// </summary>
	public Control BlockControl;

	/// <summary>
	/// The endpoints this block's wires lead to, and those whose wires lead here.
	/// </summary>
	public List<WireEndpoint> Targets = new List<WireEndpoint>();
	public List<WireEndpoint> Sources = new List<WireEndpoint>();
}
