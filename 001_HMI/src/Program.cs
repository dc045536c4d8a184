using System;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// HMI.exe &lt;project file&gt;: the runtime on the project's start-up screen.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        ProjectState.Load(args[0]);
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
