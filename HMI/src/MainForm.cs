using System;
using System.Drawing;
using System.Windows.Forms;
using InterCode;
using Lorrerix.Libraries.Forms.Docking;

/// <summary>
/// The designer's shell: the property window docked on the left and the screen's designer as the
/// document. Closing it closes the designer first, which asks to save unsaved changes.
/// </summary>
public sealed class MainForm : Form
{
    private DockContainer dockContainer;
    private SelfShowingPropertyWindow propertyWindow;
    private EventsEditorWindow designer;

    /// <summary>
    /// Designs the start-up screen of the project file, else its first screen, else a new one.
    /// </summary>
    public MainForm(string projectFile)
    {
        string screenKey = null;
        ProgramData data = new ProgramDataLoader().LoadProgramData(projectFile);
        foreach (string key in data.HMIScreens.Keys)
        {
            if (screenKey == null || data.HMIScreens[key].Count > 0 && data.HMIScreens[key][0].startUpPage)
                screenKey = key;
        }
        dockContainer = new DockContainer();
        dockContainer.Dock = DockStyle.Fill;
        Controls.Add(dockContainer);
        ClientSize = new Size(1024, 700);
        Text = projectFile;
        propertyWindow = new SelfShowingPropertyWindow();
        propertyWindow.Show(dockContainer);
        designer = new EventsEditorWindow(projectFile, screenKey, propertyWindow.PropertyGrid);
        designer.Show(dockContainer);
        FormClosing += new FormClosingEventHandler(CloseDesigner);
    }

    private void CloseDesigner(object sender, FormClosingEventArgs e)
    {
        if (!designer.IsDisposed)
            designer.DockHandler.Close();
    }
}
