using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using PelvaLin.HMI;
using PelvaLin.HMI.Controls;
using PelvaLin.HMI.Script;
using Lorrerix.Libraries.Forms.Docking;

public sealed partial class EventsEditorWindow : DockableWindow
{
    private IContainer components;
    private MenuStrip mainMenu;
    private ToolStripMenuItem fileMenu;
    private ToolStripMenuItem saveMenuItem;
    private ToolStripMenuItem editMenu;
    private ToolStripMenuItem deleteMenuItem;
    private ToolStripMenuItem frontMenuItem;
    private ToolStripMenuItem backMenuItem;
    private ToolStripMenuItem propertiesMenu;
    private ToolStrip toolStrip;
    private ToolStripButton eventsToolButton;
    private ToolStripButton previewToolButton;
    private SplitContainer splitContainer;
    private TabControl editorTabs;
    private ToolboxList toolbox;

    /// <summary>
    /// The design surface's services: selection, designer host and the ones added below.
    /// </summary>
    private DesignSurface designServices;
    private ServiceContainer serviceContainer;
    private MenuCommandService commandRouter;
    /// <summary>
    /// The screen being designed (root of the surface); its FormCtr is controlList[0].
    /// </summary>
    private HMI hmiPanel;
    private List<CommonCtr> controlList = new List<CommonCtr>();
    private ScriptEng scriptEngine;
    private int toolboxMode;
    private string projectFile;
    private string screenKey;
    public bool HasUnsavedChanges;

    /// <summary>
    /// Opens screen screenKey of the project file (a new screen when the file or the key is not
    /// there) on the design surface; the property grid shows what is selected on it.
    /// </summary>
    public EventsEditorWindow(string projectFile, string screenKey, PropertyGrid grid)
    {
        InitializeComponent();
        this.projectFile = projectFile;

        serviceContainer = new ServiceContainer();
        serviceContainer.AddService(typeof(INameCreationService), new NameCreationService());
        serviceContainer.AddService(typeof(IToolboxService), toolbox);
        designServices = new DesignSurface(serviceContainer);
        commandRouter = new MenuCommandService(designServices);
        serviceContainer.AddService(typeof(IMenuCommandService), commandRouter);
        designServices.BeginLoad(typeof(HMI));
        IDesignerHost host = (IDesignerHost)designServices.GetService(typeof(IDesignerHost));
        hmiPanel = (HMI)host.RootComponent;
        this.screenKey = screenKey != null ? screenKey : hmiPanel.Name;
        Text = TabText = this.screenKey;

        FormCtr formCtr = new FormCtr();
        formCtr.SetName(hmiPanel.Name);
        formCtr.CreateProperties(hmiPanel);
        formCtr.ChangeEvent += new FormCtr.FormChangeHandler(OpenEditorForEvent);
        hmiPanel.Tag = formCtr;
        controlList.Add(formCtr);
        hmiPanel.LoadProp(grid);
        grid.PropertyValueChanged += delegate(object sender, PropertyValueChangedEventArgs e) { HasUnsavedChanges = true; };
        hmiPanel.AddControlEvent += new HMI.AddControlHandler(AddControl);
        hmiPanel.ChangeControlEvent += new HMI.ChangeControlHandler(OpenEditorForEvent);

        ISelectionService selectionService = (ISelectionService)designServices.GetService(typeof(ISelectionService));
        selectionService.SelectionChanged += new EventHandler(UpdateSelectionState);
        selectionService.SelectionChanged += delegate(object sender, EventArgs e)
        {
            object selected = selectionService.PrimarySelection;
            object tag = selected is Control ? ((Control)selected).Tag : selected is Timer ? ((Timer)selected).Tag : null;
            if (tag is CommonCtr)
            {
                grid.SelectedObject = tag is ExterCtr ? selected : tag;
                UpdatePropertyMenu((CommonCtr)tag);
            }
        };
        IComponentChangeService changes = (IComponentChangeService)designServices.GetService(typeof(IComponentChangeService));
        changes.ComponentAdded += new ComponentEventHandler(OnComponentAdded);
        changes.ComponentChanged += delegate(object sender, ComponentChangedEventArgs e) { HasUnsavedChanges = true; };

        Control view = (Control)designServices.View;
        view.Dock = DockStyle.Fill;
        splitContainer.Panel2.Controls.Add(view);
        ToolboxsvrcLoadToolboxItems(toolbox);
        LoadScreen();
        HasUnsavedChanges = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        if (disposing && designServices != null)
        {
            designServices.Dispose();
            hmiPanel.Dispose();
        }
        base.Dispose(disposing);
    }

    private ToolStripMenuItem EventMenuItem(int key, string text, EventHandler handler)
    {
        ToolStripMenuItem item = new ToolStripMenuItem(text, null, handler);
        item.Name = ResourceStrings.GetString(key);
        return item;
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.mainMenu = new MenuStrip();
        this.fileMenu = new ToolStripMenuItem("&File");
        this.saveMenuItem = new ToolStripMenuItem("&Save", null, new EventHandler(SaveClick), Keys.Control | Keys.S);
        this.editMenu = new ToolStripMenuItem("&Edit");
        this.deleteMenuItem = new ToolStripMenuItem("&Delete", null, new EventHandler(DeleteSelectedControl), Keys.Delete);
        this.frontMenuItem = new ToolStripMenuItem("Bring to &front", null, new EventHandler(SendControlToFront));
        this.backMenuItem = new ToolStripMenuItem("Send to &back", null, new EventHandler(SendControlToBack));
        this.propertiesMenu = new ToolStripMenuItem("E&vents");
        this.toolStrip = new ToolStrip();
        this.eventsToolButton = new ToolStripButton("Event editors", null, new EventHandler(OpenEventEditors));
        this.previewToolButton = new ToolStripButton("Preview", null, new EventHandler(ShowScreenPreview));
        this.splitContainer = new SplitContainer();
        this.editorTabs = new TabControl();
        this.toolbox = new ToolboxList();
        this.splitContainer.Panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // mainMenu
        // 
        this.fileMenu.DropDownItems.Add(this.saveMenuItem);
        this.editMenu.DropDownItems.AddRange(new ToolStripItem[] { this.deleteMenuItem, this.frontMenuItem, this.backMenuItem });
        this.propertiesMenu.Enabled = false;
        this.propertiesMenu.DropDownItems.AddRange(new ToolStripItem[] {
            EventMenuItem(-444293042, "Click", new EventHandler(ApplyClickEvent)),
            EventMenuItem(-444293016, "Double click", new EventHandler(ApplyDoubleClickEvent)),
            EventMenuItem(-444292980, "Checked changed", new EventHandler(ApplyCheckedChangedEvent)),
            EventMenuItem(-444292935, "Selected index changed", new EventHandler(ApplySelectedIndexChangedEvent)),
            EventMenuItem(-444292877, "Cell content click", new EventHandler(ApplyCellContentClickEvent)),
            EventMenuItem(-444292315, "Form closing", new EventHandler(ApplyFormClosingEvent)),
            EventMenuItem(-444292276, "Global", new EventHandler(ApplyGlobalEvent)),
            EventMenuItem(-444292248, "Key down", new EventHandler(ApplyKeyDownEvent)),
            EventMenuItem(-444292217, "Load", new EventHandler(ApplyLoadEvent)),
            EventMenuItem(-444292193, "Scroll", new EventHandler(ApplyScrollEvent)),
            EventMenuItem(-444292165, "Text key down", new EventHandler(ApplyTextKeyDownEvent)),
            EventMenuItem(-444292126, "Tick", new EventHandler(ApplyTimerTickEvent)) });
        this.mainMenu.Items.AddRange(new ToolStripItem[] { this.fileMenu, this.editMenu, this.propertiesMenu });
        // 
        // toolStrip
        // 
        this.eventsToolButton.Enabled = false;
        this.toolStrip.Items.AddRange(new ToolStripItem[] { this.eventsToolButton, this.previewToolButton });
        // 
        // editorTabs: the toolbox pages
        // 
        this.editorTabs.Dock = DockStyle.Top;
        this.editorTabs.Height = 24;
        this.editorTabs.TabPages.Add(ResourceStrings.GetString(-444289995));
        this.editorTabs.TabPages.Add(ResourceStrings.GetString(-444289957));
        this.editorTabs.TabPages.Add(ResourceStrings.GetString(-444289919));
        this.editorTabs.MouseDown += new MouseEventHandler(OnTabMouseDown);
        // 
        // toolbox
        // 
        this.toolbox.Dock = DockStyle.Fill;
        this.toolbox.IntegralHeight = false;
        // 
        // splitContainer
        // 
        this.splitContainer.Dock = DockStyle.Fill;
        this.splitContainer.FixedPanel = FixedPanel.Panel1;
        this.splitContainer.Panel1.Controls.Add(this.toolbox);
        this.splitContainer.Panel1.Controls.Add(this.editorTabs);
        this.splitContainer.SplitterDistance = 150;
        // 
        // EventsEditorWindow
        // 
        this.ClientSize = new Size(800, 600);
        this.Controls.Add(this.splitContainer);
        this.Controls.Add(this.toolStrip);
        this.Controls.Add(this.mainMenu);
        this.MainMenuStrip = this.mainMenu;
        this.Name = "EventsEditorWindow";
        this.ShowHint = DockState.Document;
        this.FormClosing += new FormClosingEventHandler(OnFormClosing);
        this.Load += new EventHandler(EnableToolbarButton);
        this.splitContainer.Panel1.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
