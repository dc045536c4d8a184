/*
 * Docks a side window limited to the left area and a window hinted as a document into a container
 * on a shown form. It then checks the container's content list and the document's tab. Closing the
 * hide-on-close window keeps it in Contents but invisible, while closing the document removes it
 * from Contents and the tab pages and disposes it.
 */
using System.Windows.Forms;
using Lorrerix.Libraries.Forms.Docking;
using Xunit;

public class DockingTests
{
    [Fact]
    public void WindowsDockByHintAndLeaveTheContainerWhenClosed()
    {
        using (Form host = new Form())
        {
            DockContainer container = new DockContainer();
            container.Dock = DockStyle.Fill;
            host.Controls.Add(container);
            host.Show();
            DockableWindow side = new DockableWindow();
            side.DockableAreas = DockAreas.DockLeft;
            side.HideOnClose = true;
            side.Show(container);
            DockableWindow document = new DockableWindow();
            document.ShowHint = DockState.Document;
            document.Show(container);
            // TabText is set after Show, and the selected tab's text is expected to follow it.
            document.TabText = "Screen1";

            Assert.Equal(new IDockableWindow[] { side, document }, container.Contents);
            Assert.False(side.TopLevel);
            Assert.Equal("Screen1", container.Documents.SelectedTab.Text);
            Assert.NotSame(container.Documents.SelectedTab, side.Parent);

            side.DockHandler.Close();
            document.DockHandler.Close();
            Assert.False(side.Visible);
            Assert.Equal(new IDockableWindow[] { side }, container.Contents);
            Assert.Empty(container.Documents.TabPages);
            Assert.True(document.IsDisposed);
        }
    }
}
