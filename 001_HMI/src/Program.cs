using System;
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
        if (args[0] == "--design")
        {
            ProjectState.Load(args[1]);
            Application.Run(new MainForm(args[1]));
            return;
        }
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
