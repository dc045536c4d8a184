/*
 * Builds wires between button blocks on a picture-box canvas and checks how they are routed and
 * managed. The first test checks segment count, position and arrow visibility as the target moves
 * above the source. The second test covers selection: activating one wire registered in a host
 * clears the other. It then checks that detaching a wire unlinks both endpoints and removes its
 * controls from the canvas.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// A wire between two blocks on the block editor's canvas.
/// </summary>
public class WireRouterTests
{
    /// <summary>
    /// Each block is a 40 by 30 button placed on the canvas; a block at (100,100) has its bottom
    /// centre at (120,130).
    /// </summary>
    private static WireEndpoint Block(PictureBox canvas, int x, int y)
    {
        WireEndpoint block = new WireEndpoint();
        block.BlockControl = new Button();
        block.BlockControl.SetBounds(x, y, 40, 30);
        canvas.Controls.Add(block.BlockControl);
        return block;
    }

    /// <summary>
    /// Only visible labels are counted as the drawn segments of a route.
    /// </summary>
    private static List<Label> Visible(PictureBox canvas)
    {
        List<Label> segments = new List<Label>();
        foreach (Control c in canvas.Controls)
            if (c is Label && c.Visible)
                segments.Add((Label)c);
        return segments;
    }

    [Fact]
    public void RoutesDownInThreeSegmentsAndUpInFiveWithTheArrow()
    {
        using (Form form = new Form())
        {
            PictureBox canvas = new PictureBox();
            canvas.Size = new Size(1500, 2000);
            form.Controls.Add(canvas);
            // Showing the form is needed for Visible to report true, since a control is not
            // visible while its parent form is hidden.
            form.Show();
            WireEndpoint a = Block(canvas, 100, 100);
            WireEndpoint b = Block(canvas, 300, 500);
            WireRouter wire = new WireRouter(new ComponentHost(), canvas, a, b);
            // The arrow is taken as the last control on the canvas, added by the WireRouter
            // constructor.
            PictureBox arrow = (PictureBox)canvas.Controls[canvas.Controls.Count - 1];

            List<Label> down = Visible(canvas);
            Assert.Equal(3, down.Count);
            Assert.False(arrow.Visible);
            // Down from the source's bottom centre, across, down to the target's top centre.
            Assert.Equal(new Point(120, 130), down[0].Location);
            // Target b at (300,500) has its top at 500, where the last segment ends.
            Assert.Equal(500, down[2].Bottom);

            // Moving the target above the source's bottom forces a five-segment route and shows
            // the arrow.
            b.BlockControl.Top = 20;
            wire.RedrawSegments();
            Assert.Equal(5, Visible(canvas).Count);
            Assert.True(arrow.Visible);
        }
    }

    [Fact]
    public void SelectingAWireClearsTheOtherAndDetachingUnlinksTheBlocks()
    {
        using (Form form = new Form())
        {
            PictureBox canvas = new PictureBox();
            canvas.Size = new Size(1500, 2000);
            form.Controls.Add(canvas);
            WireEndpoint a = Block(canvas, 100, 100);
            WireEndpoint b = Block(canvas, 300, 500);
            WireEndpoint c = Block(canvas, 500, 500);
            // Links are set by hand in both directions, because Detach is expected to undo both.
            a.Targets.Add(b); b.Sources.Add(a);
            a.Targets.Add(c); c.Sources.Add(a);
            ComponentHost host = new ComponentHost();
            WireRouter ab = new WireRouter(host, canvas, a, b);
            WireRouter ac = new WireRouter(host, canvas, a, c);
            host.Wires.Add(ab);
            host.Wires.Add(ac);

            ab.SetActive(true);
            ac.SetActive(true);
            // Activating ac deactivates ab, because both wires are registered in the same host.
            Assert.False(ab.IsActive());
            Assert.True(ac.IsActive());

            int before = canvas.Controls.Count;
            ac.Detach();
            Assert.Equal(new List<WireEndpoint> { b }, a.Targets);
            Assert.Empty(c.Sources);
            // Detaching removes six controls from the canvas.
            Assert.Equal(before - 6, canvas.Controls.Count);
        }
    }
}
