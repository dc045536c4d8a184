/*
 * Hosts the HMI runtime as an MDI parent. It reads the project file at ProjectState.TempFilePath,
 * opens its screens as MainScreen children, and talks to the PLC through a remoting proxy.
 * ConnectToPlc should run before screens are opened, because OpenScreen passes whatever
 * eventProducer holds at that moment. Once connected, a timer polls the PLC work mode, which
 * updates the status label and the flag read by GetRunMode. A failed poll stops the timer until
 * ConnectToPlc is called again. Project data is loaded anew on each call that needs it, not
 * cached.
 */
using System;
using System.Windows.Forms;
using InterCode;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using Lorrerix.PLCEngine;

#region PLC HMI Runtime Application
public sealed partial class MainForm2 : System.Windows.Forms.Form
{
    #region 变量
    /// <summary>
    /// Key of the first screen that failed ValidateScreens. It is written only on failure, so after
    /// a passing run it keeps its earlier value.
    /// </summary>
    public string failedScreen = string.Empty;

    public List<string> openScreenNames = new List<string>();

    /// <summary>
    /// Client TCP channel. ConnectToPlc registers it once outside debug mode; otherwise it stays
    /// null.
    /// </summary>
    private System.Runtime.Remoting.Channels.Tcp.TcpChannel eventConsumer;

    /// <summary>
    /// Remoting proxy to the PLC monitor. It is null until ConnectToPlc assigns it, and it is
    /// handed to each screen built afterwards.
    /// </summary>
    private CommUtils eventProducer;

    /// <summary>
    /// Last polled run state: true only while the PLC last reported RUN.
    /// </summary>
    bool programRun = false;
    #endregion

    #region 公共方法
    /// <summary>
    /// 构造函数
    /// </summary>
    public MainForm2()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            // components owns timerCmd, so disposing it also releases the timer.
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// 打开相应名称的HMI界面
    /// </summary>
    /// <param name="name"></param>
    public void OpenScreen(string name)
    {
        // With no project path the call does nothing and shows no message.
        if (ProjectState.TempFilePath != null)
        {
            ProgramData progdata = new ProgramDataLoader().LoadProgramData(ProjectState.TempFilePath);
            if (progdata.HMIScreens.ContainsKey(name))
            {
                OpenScreen(progdata.HMIScreens[name]);
            }
            else
            {
                MessageBox.Show("此界面不存在，也许已被删除，也许是要添加新界面", "打开失败");
            }
        }
    }

    /// <summary>
    /// Opens the screen whose entry 0 is marked as the start-up page.
    /// </summary>
    public void OpenStartUpScreen()
    {
        ProgramData progdata = new ProgramDataLoader().LoadProgramData(ProjectState.TempFilePath);
        foreach (KeyValuePair<string, List<HMICtr>> kv in progdata.HMIScreens)
        {
            // The start-up flag is read from the first control of each screen. Screens are tried
            // in dictionary order and the first match wins, so if none is flagged no screen opens.
            if (kv.Value.Count > 0 && kv.Value[0].startUpPage)
            {
                OpenScreen(kv.Value);
                return;
            }
        }
    }

    private void OpenScreen(List<HMICtr> controls)
    {
        MainScreen screen = new MainScreen();
        // Lets the screen ask for another screen by name, which ShowScreen either focuses or
        // opens.
        screen.AddMessageHandler(new MainScreen.MessageHandler(ShowScreen));
        screen.MdiParent = this;
        // MdiParent is set before building, so the screen is already a child of this form.
        // eventProducer may still be null here if ConnectToPlc has not run.
        screen.BuildScreen(controls, this, eventProducer);
        screen.Show();
    }

    private void ShowScreen(string name)
    {
        // Open children are matched by their Text; for example, a child titled "Main" is focused
        // instead of opening a second copy. With no match, the screen is loaded from the project.
        for (int i = 0; i < MdiChildren.Length; i++)
        {
            if (MdiChildren[i].Text == name)
            {
                MdiChildren[i].Focus();
                return;
            }
        }
        OpenScreen(name);
    }

    /// <summary>
    /// 检查界面是否合法
    /// </summary>
    /// <returns></returns>
    public bool ValidateScreens()
    {
        bool check = true;
        if (ProjectState.TempFilePath != null)
        {
            ProgramData progdata = new ProgramDataLoader().LoadProgramData(ProjectState.TempFilePath);

            foreach (KeyValuePair<string, List<HMICtr>> kv in progdata.HMIScreens)
            {
                MainScreen frm = new MainScreen();
                // Each screen is built into a throwaway form with no proxy, only to see whether
                // BuildScreen accepts it, and the loop stops at the first failure. With no project
                // path or no screens the result stays true.
                check = frm.BuildScreen(progdata.HMIScreens[kv.Key], this, null);
                if (!check)
                {
                    failedScreen = kv.Key;
                    frm.Close();
                    frm.Dispose();
                    break;
                }
                else
                {
                    frm.Close();
                    frm.Dispose();
                }
            }
        }
        return check;
    }

    /// <summary>
    /// 建立数据连接
    /// </summary>
    public void ConnectToPlc()
    {
        #region 建立数据链接
        string addr = string.Empty;
        string port = string.Empty;
        string selAddr = string.Empty;
        if (ProjectState.TempFilePath != null)
        {
            ProgramData progdata = new ProgramDataLoader().LoadProgramData(ProjectState.TempFilePath);

            port = progdata.projectProperties[6];
            selAddr = progdata.projectProperties[4];

            if (selAddr == "本地74HC595")
            {
                addr = "Local";
            }
            else
            {
                addr = progdata.projectProperties[5];//节点IP
            }

        }
        else
        {
            MessageBox.Show("打开失败，请作生成PLC助记符的检查");
            return;
        }

        try
        {
            // The channel is registered only outside debug mode, and once: a later call (after a
            // lost connection) keeps it. FormClosing unregisters it under the same condition.
            if (!ProjectState.IsDebug && eventConsumer == null)
            {
                eventConsumer = new TcpChannel();
                ChannelServices.RegisterChannel(eventConsumer, false);
            }               

            // GetObject only builds a proxy and does not contact the server, so an unreachable PLC
            // usually shows up on the first timer tick rather than in this catch.
            this.eventProducer = (CommUtils)Activator.GetObject(
            typeof(Lorrerix.PLCEngine.CommUtils),
            "tcp://" + addr + ":" + port + "/PLCSysMonitor");

            // Starts polling WorkModeWatcher every 1500 ms.
            this.timerCmd.Enabled = true;
        }
        catch
        {
            this.toolMsg.Text = "初始化失败，总线连接出错";
            this.timerCmd.Enabled = false;
        }
        #endregion
    }
    #endregion

    #region 控件事件处理程序


    /// <summary>
    /// 初始化窗体属性
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm2_Load(object sender, EventArgs e)
    {
        if (ProjectState.TempFilePath != null)
        {
            ProgramData progdata = new ProgramDataLoader().LoadProgramData(ProjectState.TempFilePath);
            // Maximixed takes precedence over the saved geometry, which is applied only in normal
            // state.
            if (progdata.Maximixed)
            {
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
                this.Width = progdata.MainFrmWidth;
                this.Height = progdata.MainFrmHeight;
                this.Top = progdata.MainFrmTop;
                this.Left = progdata.MainFrmLeft;
            }
        }


    }

    /// <summary>
    /// 关闭窗口，关闭端口
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm2_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Any exception from unregistering is swallowed, so closing the form is never blocked.
        try
        {
            if (!ProjectState.IsDebug)
            {
                ChannelServices.UnregisterChannel(eventConsumer);
            }
        }
        catch
        {

        }
    }
    #endregion

    /// <summary>
    /// 定时器，轮询PLC的工作模式
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void WorkModeWatcher(object sender, EventArgs e)
    {
        WorkMode curMode = WorkMode.RUN;
        string msg = string.Empty;
        try
        {
            curMode = this.eventProducer.ReadWorkMode();

            // A mode outside these three leaves msg empty, which clears the label while programRun
            // keeps its previous value.
            if (curMode == WorkMode.IDLE)
            {
                msg = "总线已就绪，但用户梯形图没有运行";
                programRun = false;
            }
            else if (curMode == WorkMode.RUN)
            {
                msg = "LDRunning...... ......";
                programRun = true;
            }
            else if (curMode == WorkMode.STOP)
            {
                msg = "LDstop";
                programRun = false;
            }
            toolMsg.Text = msg;
        }
        catch
        {
            // Polling stops here and restarts only when ConnectToPlc is called again.
            toolMsg.Text = "总线连接已断开，无法运行！请检查网络是否正常";
            //关闭定时器
            timerCmd.Enabled = false;
            programRun = false;
        }
    }

    public bool GetRunMode()
    {
        // Reflects the last successful poll: false before the first RUN reading and after any lost
        // connection.
        return programRun;
    }
}
#endregion
