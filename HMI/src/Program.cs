using System;
using System.IO;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// HMI.exe &lt;project file&gt;: the runtime on the project's start-up screen.
    /// HMI.exe --design &lt;project file&gt;: the designer on that screen.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        bool design = args.Length > 0 && args[0] == "--design";
        string file = args.Length > (design ? 1 : 0) ? args[args.Length - 1] : null;
        if (design)
        {
            ProjectState.Load(file);
            Application.Run(new MainForm(file));
            return;
        }
        // With no project file MainForm2 reports that opening failed and shows no screen.
        if (File.Exists(file))
            ProjectState.Load(file);
        MainForm2 main = new MainForm2();
        if (!main.ValidateScreens())
        {
            MessageBox.Show("Screen with problems: " + main.failedScreen, "HMI");
        }
        main.ConnectToPlc();
        main.OpenStartUpScreen();
        Application.Run(main);
    }
}
