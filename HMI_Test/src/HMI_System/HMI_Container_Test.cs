using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using InterCode;
using Lorrerix.PLCEngine;

namespace HMI_System
{
    /// <summary>
    /// The HMI_Test program: an MDI window on a project file. It connects to the project's PLC
    /// engine, opens the start-up screen as an HMI_Test child and opens each screen that a screen
    /// script asks for.
    /// </summary>
    public class HMI_Container_Test : Form
    {
        private ProgramData progData;
        private CommUtils commUtils;
        private TcpChannel channel;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HMI_Container_Test(args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// The project's IO address kinds and PLC types (ProgramData.VariablesInfo, "address,type")
        /// and the names HMI_Test reads them under; BOOL, INT and STRING are the same in both.
        /// </summary>
        private static readonly string[] projectNames = { "inp", "out", "ainp", "aout", "cnt", "file", "LINT", "REAL", "LREAL" };
        private static readonly string[] testNames = { "%IX", "%QX", "%IW", "%QW", "%SX", "%MW", "LONG", "FLOAT", "DOUBLE" };

        /// <summary>
        /// Sets EventCodes from the project: its path, and its variables as "address,TYPE" in the
        /// names HMI_Test reads.
        /// </summary>
        public HMI_Container_Test(string projectFile)
        {
            IsMdiContainer = true;
            Name = "HMI_Container_Test";
            Text = Intercode.HMI;
            ClientSize = new System.Drawing.Size(800, 600);
            EventCodes.ProjectFile = projectFile;
            progData = new ProgramDataLoader().LoadProgramData(projectFile);
            EventCodes.Variables = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> v in progData.VariablesInfo)
            {
                string[] fields = v.Value.Split(',');
                int t = Array.IndexOf(projectNames, fields[1]);
                EventCodes.Variables[v.Key] = TestAddress(fields[0]) + "," + (t < 0 ? fields[1] : testNames[t]);
            }
            Load += new EventHandler(HMI_Container_Test_Load);
            FormClosing += new FormClosingEventHandler(HMI_Container_Test_FormClosing);
        }

        /// <summary>
        /// A project address such as "cnt.2" in the name HMI_Test reads it under ("%SX.2").
        /// </summary>
        public static string TestAddress(string address)
        {
            string[] parts = address.Split('.');
            int a = Array.IndexOf(projectNames, parts[0]);
            if (a >= 0)
                parts[0] = testNames[a];
            return string.Join(".", parts);
        }

        private void HMI_Container_Test_Load(object sender, EventArgs e)
        {
            ConnectToPlc();
            foreach (KeyValuePair<string, List<HMICtr>> screen in progData.HMIScreens)
            {
                if (screen.Value.Count > 0 && screen.Value[0].startUpPage)
                    OpenScreen(screen.Key);
            }
        }

        /// <summary>
        /// Gets CommUtils from the PLC engine at the project's address and port. The proxy reaches
        /// the engine only on its first call, so a work mode is read to know that it answers.
        /// </summary>
        public void ConnectToPlc()
        {
            EventCodes.IsConnected = false;
            try
            {
                channel = new TcpChannel();
                ChannelServices.RegisterChannel(channel, false);
                commUtils = (CommUtils)Activator.GetObject(typeof(CommUtils),
                    "tcp://" + progData.projectProperties[5] + ":" + progData.projectProperties[6] + "/PLCSysMonitor");
                commUtils.ReadWorkMode();
                EventCodes.IsConnected = true;
            }
            catch
            {
                Text = Intercode.HMI + " - PLC engine not reached";
            }
        }

        /// <summary>
        /// Brings the screen to the front if it is open, else builds it from the project.
        /// </summary>
        public void OpenScreen(string name)
        {
            foreach (Form child in MdiChildren)
            {
                if (child.Name == name)
                {
                    child.Activate();
                    return;
                }
            }
            if (!progData.HMIScreens.ContainsKey(name))
                return;
            HMI_Test screen = new HMI_Test();
            screen.MdiParent = this;
            screen.ScreenCallEvent += new HMI_Test.ScreenCallDelegate(OpenScreen);
            screen.InitMHIPage(progData.HMIScreens[name], this, commUtils);
            screen.Show();
        }

        private void HMI_Container_Test_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (channel != null)
                ChannelServices.UnregisterChannel(channel);
        }
    }
}
