namespace HMI_System
{
    /// <summary>
    /// Names that HMI_Test shares with the project file and with its screen script: the control
    /// kinds as HMICtr.type stores them, the handler names that events are run under
    /// ("&lt;control name&gt;_&lt;event&gt;"), and the fragments that build the script source
    /// around the user's event code.
    /// </summary>
    internal static class Intercode
    {
        // Form name, caption and icon resource key
        public const string HMI = "HMI_Test";

        // Control kinds (HMICtr.type)
        public const string Screen = "HMIScrStruct";
        public const string Button = "Button";
        public const string CheckBox = "CheckBox";
        public const string ComboBox = "ComboBox";
        public const string DataGridView = "DataGridView";
        public const string HScrollBar = "HScrollBar";
        public const string Label = "Label";
        public const string ListBox = "ListBox";
        public const string PictureBox = "PictureBox";
        public const string ProgressBar = "ProgressBar";
        public const string RadioButton = "RadioButton";
        public const string RichTextBox = "RichTextBox";
        public const string TextBox = "TextBox";
        public const string TrackBar = "TrackBar";
        public const string VScrollBar = "VScrollBar";
        public const string Chart = "Chart";
        public const string Led = "GraphLed";
        public const string Togle = "ToggleButton";
        public const string BarGraph = "BarGraph";
        public const string LorrerixDigitalDisplay = "DigitalDisplay";
        public const string LorrerixAGauge = "AGauge";
        public const string LorrerixShape = "ShapeControl";
        public const string ExtControl = "ScriptVariable";
        public const string Timer = "Timer";
        public const string KeyBoard = "KeyBoard";

        // Event keys (HMICtr.eventsCode)
        public const string Load = "Load";
        public const string Tick = "Tick";

        // Handler suffixes: the event keys as they end a handler's name
        public const string Click = "_Click";
        public const string DoubleClick = "_DblClick";
        public const string KeyDown = "_KeyDown";
        public const string TextChanged = "_TextChanged";
        public const string CheckedChanged = "_CheckedChanged";
        public const string SelectedIndexChanged = "_SelectedIndexChanged";
        public const string Scroll = "_Scroll";
        public const string CellContentClick = "_CellContentClick";

        // Screen-level handlers
        public const string ScreenLoad = "ScreenLoad";
        public const string FormClick = "FormClick";
        public const string DoubleClic = "FormDblClick";
        public const string FormDoubleClic = "FormDblClick";
        public const string FormClosed = "FormClosed";

        // Script fragments. The source starts inside AllCtrl.Exec with the control declarations.
        public const string creatingForms = "\r\n";
        public const string timerCode = "\r\n";
        public const string timerCodeEnd = "\r\n";
        public const string invoke = "}\r\n";
        public const string invokeEnd = "\r\n";
        public const string events = "\r\n";
        public const string FormKeyDown = "private void FormKeyDown(object sender, EventArgs e)\r\n{\r\n";
        public const string FormKeyDownEnd = "}\r\n";
        public const string FormClosing = "private void FormClosing(object sender, EventArgs e)\r\n{\r\n";
        public const string eventsEnd = "}\r\n";
        public const string script = "public void ScreenLoad()\r\n{\r\n";
        public const string scriptEnd = "System.Reflection.MethodInfo load = GetType().GetMethod(form.Name + \"_Load\", "
            + "System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);\r\n"
            + "if (load != null && hmi != null)\r\n{\r\nload.Invoke(this, new object[] { form, EventArgs.Empty });";
    }
}
