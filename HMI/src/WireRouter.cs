/*
 * Draws a connector between two block controls on a PictureBox canvas, using five Label controls
 * as straight segments and a small PictureBox as an arrow. RedrawSegments rebuilds the geometry
 * from the blocks' current positions. With the source at or above the target, the wire runs down,
 * across and down. Otherwise it loops out to one side, enters the target from above and carries
 * the arrow on its side leg. Clicking any segment selects the whole wire through SetActive.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class WireRouter
{
	private ComponentHost host;

	private PictureBox canvas;

	private WireEndpoint source;

	private WireEndpoint target;

	/// <summary>
	/// Segments 0 to 2 appear in both layouts; 3 and 4 only when the source lies below the target,
	/// and their roles differ between layouts.
	/// </summary>
	private Label[] segments;

	private bool active;

	private bool faulted;

	private PictureBox arrow;

	public WireRouter(ComponentHost host, PictureBox canvas, WireEndpoint source, WireEndpoint target)
	{
		this.host = host;
		this.canvas = canvas;
		this.source = source;
		this.target = target;
		this.segments = new Label[5];
		for (int i = 0; i < 5; i++)
		{
			// AutoSize is off so the sizes set in RedrawSegments hold, and each label is a canvas
			// child, so its coordinates are canvas coordinates.
			this.segments[i] = new Label();
			this.segments[i].Click += this.Segment_Click;
			this.segments[i].AutoSize = false;
			this.segments[i].BackColor = Color.Blue;
			this.canvas.Controls.Add(this.segments[i]);
		}
		this.segments[0].Visible = true;
		this.segments[1].Visible = true;
		this.segments[2].Visible = true;
		this.segments[3].Visible = false;
		this.segments[4].Visible = false;
		this.arrow = new PictureBox();
		// A 1500 by 2000 canvas gives 1500 / 187.5 = 8 wide and 2000 / 666.7 ≈ 2.9998, truncated
		// to 2 high.
		this.arrow.Width = (int)(this.canvas.Width / 187.5f);
		this.arrow.Height = (int)(this.canvas.Height / 666.7f);
		this.arrow.SizeMode = PictureBoxSizeMode.StretchImage;
		this.arrow.Image = ImageResources.GetDLSicon();
		this.canvas.Controls.Add(this.arrow);
		this.RedrawSegments();
	}

	private void Segment_Click(object sender, EventArgs e)
	{
		// Clicks are ignored while ProjectState.IsBlockEditorBusy is set.
		if (ProjectState.IsBlockEditorBusy)
		{
			return;
		}
		this.SetActive(true);
	}

	public void RedrawSegments()
	{
		Point sourcePos = this.source.BlockControl.Location;
		Point targetPos = this.target.BlockControl.Location;
		// left and targetLeft are the blocks' horizontal centers, sourceBottom the source's lower
		// edge, top the target's upper edge.
		int left = sourcePos.X + this.source.BlockControl.Width / 2;
		int sourceBottom = sourcePos.Y + this.source.BlockControl.Height;
		int targetLeft = targetPos.X + this.target.BlockControl.Width / 2;
		int top = targetPos.Y;
		// A 2000 pixel tall canvas gives 0, raised to 1; 6000 gives 2.
		int thickness = this.canvas.Height / 3000;
		thickness = Math.Max(thickness, 1);
		// Traced: source at (100, 0) sized 40 by 20, target at (300, 160) 60 wide; left 120,
		// targetLeft 330, first drop 160 / 8 = 20, segment 1 spans 120 to 330 at y 40, segment 2
		// drops from 40 to 160.
		if (sourcePos.Y <= targetPos.Y)
		{
			int height = (targetPos.Y - sourcePos.Y) / 8;
			this.segments[0].Left = left;
			this.segments[0].Top = sourceBottom;
			this.segments[0].Height = height;
			this.segments[0].Width = thickness;
			this.segments[2].Left = targetLeft;
			this.segments[2].Top = this.segments[0].Top + this.segments[0].Height;
			this.segments[2].Height = top - this.segments[2].Top;
			this.segments[2].Width = thickness;
			// Segment 1 starts at the smaller center so its Width stays positive.
			if (left <= targetLeft)
			{
				this.segments[1].Left = left;
				this.segments[1].Top = this.segments[0].Top + this.segments[0].Height;
				this.segments[1].Height = thickness;
				this.segments[1].Width = this.segments[2].Left - this.segments[0].Left;
			}
			else
			{
				this.segments[1].Left = targetLeft;
				this.segments[1].Top = this.segments[0].Top + this.segments[0].Height;
				this.segments[1].Height = thickness;
				this.segments[1].Width = this.segments[0].Left - this.segments[2].Left + 1;
			}
			this.segments[3].Visible = false;
			this.segments[4].Visible = false;
			this.arrow.Visible = false;
		}
		else
		{
			// The detour sits 1.5 times the wider block's width from the source center.
			float num = (this.source.BlockControl.Width <= this.target.BlockControl.Width) ? this.target.BlockControl.Width : this.source.BlockControl.Width;
			num *= 1.5f;
			// Loops out on the left, with num2 kept at least 1. Traced: source at (200, 300) 40 by
			// 20, target at (250, 100) 60 by 40; num 90, num2 130, segment 2 runs from 220 to 130
			// at y 330, segment 4 rises at x 130 from 330 to 80, segment 3 runs to 280 at y 80,
			// segment 1 drops 20 into the target.
			if (left <= targetLeft)
			{
				int num2 = (int)(left - num);
				num2 = Math.Max(num2, 1);
				this.segments[0].Left = left;
				this.segments[0].Top = sourceBottom;
				this.segments[0].Height = this.source.BlockControl.Height / 2;
				this.segments[0].Width = thickness;
				this.segments[1].Left = targetLeft;
				this.segments[1].Top = top - this.target.BlockControl.Height / 2;
				this.segments[1].Height = top - this.segments[1].Top;
				this.segments[1].Width = thickness;
				this.segments[2].Left = num2;
				this.segments[2].Top = this.segments[0].Top + this.segments[0].Height;
				this.segments[2].Height = thickness;
				this.segments[2].Width = left - num2;
				this.segments[3].Left = num2;
				this.segments[3].Top = this.segments[1].Top;
				this.segments[3].Height = thickness;
				this.segments[3].Width = targetLeft - num2;
				this.segments[4].Left = num2;
				this.segments[4].Top = this.segments[3].Top;
				this.segments[4].Height = this.segments[2].Top - this.segments[3].Top;
				this.segments[4].Width = thickness;
			}
			else
			{
				// Loops out on the right; num3 is pulled back to canvas.Width - 1 past the right
				// edge.
				int num3 = (int)(left + num);
				if (num3 > this.canvas.Width)
				{
					num3 = this.canvas.Width - 1;
				}
				this.segments[0].Left = left;
				this.segments[0].Top = sourceBottom;
				this.segments[0].Height = this.source.BlockControl.Height / 2;
				this.segments[0].Width = thickness;
				this.segments[1].Left = targetLeft;
				this.segments[1].Top = top - this.target.BlockControl.Height / 2;
				this.segments[1].Height = top - this.segments[1].Top;
				this.segments[1].Width = thickness;
				this.segments[2].Left = left;
				this.segments[2].Top = this.segments[0].Top + this.segments[0].Height;
				this.segments[2].Height = thickness;
				this.segments[2].Width = num3 - left;
				this.segments[3].Left = targetLeft;
				this.segments[3].Top = this.segments[1].Top;
				this.segments[3].Height = thickness;
				this.segments[3].Width = num3 - targetLeft;
				this.segments[4].Left = num3;
				this.segments[4].Top = this.segments[3].Top;
				this.segments[4].Height = this.segments[2].Top - this.segments[3].Top;
				this.segments[4].Width = thickness;
			}
			// Resized on each redraw to follow the canvas, then centered on the side leg at its
			// midpoint; in the left trace, top is 80 + 250 / 2 = 205.
			this.arrow.Width = (int)(this.canvas.Width / 187.5f);
			this.arrow.Height = (int)(this.canvas.Height / 666.7f);
			this.arrow.Left = this.segments[4].Left - this.arrow.Width / 2 + 1;
			this.arrow.Top = this.segments[4].Top + this.segments[4].Height / 2;
			this.arrow.Visible = true;
			this.segments[3].Visible = true;
			this.segments[4].Visible = true;
		}
	}

	public bool IsActive()
	{
		return this.active;
	}

	/// <summary>
	/// Active wires turn gold after host.ClearSelection() is called. Inactive wires are red when faulted and
	/// blue otherwise.
	/// </summary>
	public void SetActive(bool value)
	{
		this.active = value;
		if (this.active)
		{
			// active is set again after ClearSelection so it is true on return, whatever that call
			// changed.
			this.host.ClearSelection();
			this.active = true;
			for (int i = 0; i < 5; i++)
			{
				this.segments[i].BackColor = Color.Gold;
			}
		}
		else if (this.faulted)
		{
			for (int i = 0; i < 5; i++)
			{
				this.segments[i].BackColor = Color.Red;
			}
		}
		else
		{
			for (int i = 0; i < 5; i++)
			{
				this.segments[i].BackColor = Color.Blue;
			}
		}
	}

	public void Detach()
	{
		// Unlinks both directions before removing the controls; ClearSegments removes the controls
		// but keeps these lists.
		this.source.Targets.Remove(this.target);
		this.target.Sources.Remove(this.source);
		this.active = false;
		this.canvas.Controls.Remove(this.arrow);
		this.arrow.Dispose();
		for (int i = 0; i < 5; i++)
		{
			this.canvas.Controls.Remove(this.segments[i]);
			this.segments[i].Dispose();
		}
		this.canvas.Controls.Remove(this.arrow);
		this.arrow.Dispose();
	}

	public void ClearSegments()
	{
		this.active = false;
		for (int i = 0; i < 5; i++)
		{
			this.canvas.Controls.Remove(this.segments[i]);
			this.segments[i].Dispose();
		}
		this.canvas.Controls.Remove(this.arrow);
		this.arrow.Dispose();
	}

	public WireEndpoint GetTargetComponent()
	{
		return this.target;
	}
}
