using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lorrerix.Libraries.Forms.Docking
{
	/// <summary>
	/// Where a window shown in a DockContainer goes.
	/// </summary>
	public enum DockState
	{
		Unknown,
		Document,
		DockLeft
	}

	/// <summary>
	/// The areas a window may be docked to.
	/// </summary>
	[Flags]
	public enum DockAreas
	{
		DockLeft = 1,
		Document = 2
	}

	/// <summary>
	/// A window held by a DockContainer.
	/// </summary>
	public interface IDockableWindow
	{
		DockHandler DockHandler { get; }
	}

	/// <summary>
	/// Closes a docked window: hides it when HideOnClose is set, otherwise closes the form, which
	/// takes it out of its container.
	/// </summary>
	public class DockHandler
	{
		private DockableWindow window;

		public DockHandler(DockableWindow window)
		{
			this.window = window;
		}

		public void Close()
		{
			if (window.HideOnClose)
				window.Hide();
			else
				window.Close();
		}
	}

	/// <summary>
	/// A form that docks into a DockContainer by its ShowHint: the left side holds a panel,
	/// documents go into tabs filling the rest.
	/// </summary>
	public class DockableWindow : Form, IDockableWindow
	{
		private DockHandler dockHandler;
		private DockContainer dockContainer;
		private DockState showHint = DockState.Unknown;
		private DockAreas dockableAreas = DockAreas.DockLeft | DockAreas.Document;
		private string tabText;
		private bool allowRedocking = true;
		private bool hideOnClose;

		public DockableWindow()
		{
			dockHandler = new DockHandler(this);
		}

		public DockHandler DockHandler
		{
			get { return dockHandler; }
		}

		public DockContainer DockContainer
		{
			get { return dockContainer; }
		}

		public DockState ShowHint
		{
			get { return showHint; }
			set { showHint = value; }
		}

		public DockAreas DockableAreas
		{
			get { return dockableAreas; }
			set { dockableAreas = value; }
		}

		public bool AllowRedocking
		{
			get { return allowRedocking; }
			set { allowRedocking = value; }
		}

		public bool HideOnClose
		{
			get { return hideOnClose; }
			set { hideOnClose = value; }
		}

		/// <summary>
		/// Text of the window's tab; the form's Text when not set.
		/// </summary>
		public string TabText
		{
			get { return tabText == null ? Text : tabText; }
			set
			{
				tabText = value;
				if (dockContainer != null)
					dockContainer.UpdateTab(this);
			}
		}

		/// <summary>
		/// Docks the window into the container, or brings it forward when it is there already.
		/// </summary>
		public void Show(DockContainer container)
		{
			if (dockContainer != container)
			{
				dockContainer = container;
				container.Add(this);
			}
			Show();
		}

		/// <summary>
		/// The area the window takes: its hint, else the left side when that is the only area
		/// allowed, else the documents.
		/// </summary>
		internal DockState Area
		{
			get
			{
				if (showHint != DockState.Unknown)
					return showHint;
				return dockableAreas == DockAreas.DockLeft ? DockState.DockLeft : DockState.Document;
			}
		}

		internal void Detach()
		{
			dockContainer = null;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && dockContainer != null)
				dockContainer.Activate(this);
		}
	}

	/// <summary>
	/// The container windows dock into. Contents lists every window it holds, in the order shown.
	/// </summary>
	public class DockContainer : Panel
	{
		private List<IDockableWindow> contents = new List<IDockableWindow>();
		private TabControl documents;
		private Panel left;
		private Splitter leftSplitter;

		public DockContainer()
		{
			documents = new TabControl();
			documents.Dock = DockStyle.Fill;
			Controls.Add(documents);
			left = new Panel();
			left.Dock = DockStyle.Left;
			left.Width = 250;
			left.Visible = false;
			leftSplitter = new Splitter();
			leftSplitter.Dock = DockStyle.Left;
			leftSplitter.Visible = false;
			Controls.Add(leftSplitter);
			Controls.Add(left);
		}

		public IList<IDockableWindow> Contents
		{
			get { return contents.AsReadOnly(); }
		}

		/// <summary>
		/// The documents' tabs.
		/// </summary>
		public TabControl Documents
		{
			get { return documents; }
		}

		internal void Add(DockableWindow window)
		{
			contents.Add(window);
			window.TopLevel = false;
			window.FormBorderStyle = FormBorderStyle.None;
			window.Dock = DockStyle.Fill;
			window.Disposed += new EventHandler(Window_Disposed);
			window.FormClosed += new FormClosedEventHandler(Window_FormClosed);
			if (window.Area == DockState.DockLeft)
			{
				left.Controls.Add(window);
				left.Visible = true;
				leftSplitter.Visible = true;
			}
			else
			{
				TabPage page = new TabPage(window.TabText);
				page.Controls.Add(window);
				documents.TabPages.Add(page);
				documents.SelectedTab = page;
			}
		}

		internal void UpdateTab(DockableWindow window)
		{
			TabPage page = window.Parent as TabPage;
			if (page != null)
				page.Text = window.TabText;
		}

		internal void Activate(DockableWindow window)
		{
			TabPage page = window.Parent as TabPage;
			if (page != null && documents.TabPages.Contains(page))
				documents.SelectedTab = page;
		}

		private void Window_FormClosed(object sender, FormClosedEventArgs e)
		{
			Remove((DockableWindow)sender);
		}

		private void Window_Disposed(object sender, EventArgs e)
		{
			Remove((DockableWindow)sender);
		}

		private void Remove(DockableWindow window)
		{
			if (!contents.Remove(window))
				return;
			window.Detach();
			Control parent = window.Parent;
			if (parent != null)
				parent.Controls.Remove(window);
			TabPage page = parent as TabPage;
			if (page != null)
			{
				documents.TabPages.Remove(page);
				page.Dispose();
			}
			else if (parent == left && left.Controls.Count == 0)
			{
				left.Visible = false;
				leftSplitter.Visible = false;
			}
			if (!window.IsDisposed)
				window.Dispose();
		}
	}
}
