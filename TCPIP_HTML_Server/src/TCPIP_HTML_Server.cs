using Lorrerix.ExternalDriver;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EVLALIO;

internal static partial class DriverState
{
    public static bool[] DigitalInputs;
    public static bool[] DigitalOutputs;
    private static string page;
    private static List<string> inputNames;
    private static List<string> outputNames;
    private static IServer server = null;
    private static int inputCount = 0;
    private static int outputCount = 0;
    public static string MessageStatus = string.Empty;

    /// <summary>
    /// Stops serving the page.
    /// </summary>
    public static void Stop()
    {
        if (server != null)
        {
            server.Stop();
            ((IDisposable) server).Dispose();
            server = null;
        }
    }

    /// <summary>
    /// Serves on port a page of buttons, one for each input, and lamps, one for each output.
    /// The page holds {i} where the colour of input i goes and {inputs + o} for output o.
    /// </summary>
    public static void Start(int port, int inputs, int outputs, Point buttonSize, List<string> inputNames, List<string> outputNames)
    {
        inputCount = inputs;
        outputCount = outputs;
        DriverState.inputNames = inputNames;
        DriverState.outputNames = outputNames;
        DigitalInputs = new bool[inputs];
        DigitalOutputs = new bool[outputs];
        string size = "width:" + buttonSize.X + "px;height:" + buttonSize.Y + "px;";
        StringBuilder text = new StringBuilder("<html><head><meta http-equiv=\"refresh\" content=\"1; url=/\"></head><body><form action=\"/\" method=\"get\">");
        for (int index = 0; index < inputs; index++)
        {
            text.Append("<button name=\"in\" value=\"" + index + "\" style=\"" + size + "background:{" + index + "}\">" + Escape(inputNames[index]) + "</button>");
        }
        text.Append("</form><p>");
        for (int index = 0; index < outputs; index++)
        {
            text.Append("<span style=\"display:inline-block;" + size + "background:{" + (inputs + index) + "}\">" + Escape(outputNames[index]) + "</span>");
        }
        page = text.Append("</p></body></html>").ToString();
        server = new Server();
        server.OnConnect += Connected;
        try
        {
            server.Start(port);
            MessageStatus = string.Empty;
        }
        catch (Exception ex)
        {
            MessageStatus = ex.Message;
        }
    }

    private static string Escape(string name)
    {
        return System.Net.WebUtility.HtmlEncode(name).Replace("{", "{{").Replace("}", "}}");
    }

    private static void Connected(IConnection connection)
    {
        connection.ReadAsync(new byte[4096], 4096, RequestRead, null);
    }

    /// <summary>
    /// Answers a request with the page; a pressed button (GET /?in=index) first toggles its input.
    /// </summary>
    private static void RequestRead(OperationArgs args)
    {
        args.Repeat = false;
        if (args.Bytes == 0)
            return;
        Match press = Regex.Match(Encoding.ASCII.GetString(args.Buffer, 0, args.Bytes), @"^GET /\?in=(\d{1,4}) ");
        int pressed;
        if (press.Success && (pressed = int.Parse(press.Groups[1].Value)) < inputCount)
        {
            DigitalInputs[pressed] = !DigitalInputs[pressed];
        }
        bool[] outputStates = DigitalOutputs;
        object[] colours = new object[inputCount + outputCount];
        for (int index = 0; index < inputCount; index++)
            colours[index] = DigitalInputs[index] ? "lime" : "silver";
        for (int index = 0; index < outputCount; index++)
            colours[inputCount + index] = outputStates[index] ? "lime" : "silver";
        byte[] body = Encoding.UTF8.GetBytes(string.Format(page, colours));
        byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        byte[] response = new byte[header.Length + body.Length];
        header.CopyTo(response, 0);
        body.CopyTo(response, header.Length);
        args.Connection.WriteAsync(response, response.Length, ResponseWritten, null);
    }

    /// <summary>
    /// A failed write (0 bytes) is closed by the connection itself.
    /// </summary>
    private static void ResponseWritten(OperationArgs args)
    {
        if (args.Bytes != 0)
            args.Connection.Close();
    }
}
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed partial class ResourceStrings
{
    private static global::System.Resources.ResourceManager resourceManager;
    private static global::System.Globalization.CultureInfo resourceCulture;
    internal ResourceStrings()
    {
    }

    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (resourceManager == null)
            {
                resourceManager = new global::System.Resources.ResourceManager("ResourceStrings", typeof(ResourceStrings).Assembly);
            }
            return resourceManager;
        }
    }

    internal static System.Drawing.Icon CategoryIcon()
    {
        return (System.Drawing.Icon) ResourceManager.GetObject("s", resourceCulture);
    }

    internal static System.Drawing.Icon DriverIcon()
    {
        return (System.Drawing.Icon) ResourceManager.GetObject("bp", resourceCulture);
    }
}
internal static partial class StringTable
{
    private static System.IO.BinaryReader reader;
    private static byte[] buffer;
    private static short seed;
    private static bool initialized;
    private static byte[] data;
    private static bool loaded;
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(77);

    /// <summary>
    /// Decoder of the hidden strings: nothing is decoded.
    /// </summary>
    internal static string aa(int id)
    {
        return string.Empty;
    }
}
namespace Lorrerix.ExternalDriver
{
    /// <summary>
    /// Config window
    /// </summary>
    public class ConfigFrm : Form
    {
        private System.ComponentModel.IContainer components;
        private Label valueLabel;
        internal Button ConfirmButton;
        internal TextBox ValueTextBox;
        private Label outputCountLabel;
        private Label inputCountLabel;
        internal ComboBox OutputCountComboBox;
        internal ComboBox InputCountComboBox;
        private GroupBox sizeGroupBox;
        private Label widthLabel;
        private Label heightLabel;
        private GroupBox inputsGroupBox;
        private GroupBox outputsGroupBox;
        internal TextBox WidthTextBox;
        internal TextBox HeightTextBox;
        internal DataGridView InputsGrid;
        private DataGridViewTextBoxColumn inputIndexColumn;
        private DataGridViewTextBoxColumn inputNameColumn;
        internal DataGridView OutputsGrid;
        private DataGridViewTextBoxColumn outputIndexColumn;
        private DataGridViewTextBoxColumn outputNameColumn;
        internal Button SizeTestButton;

        public ConfigFrm()
        {
            InitializeComponent();
        }

        private void ConfigFrm_Load(object sender, EventArgs e)
        {
            InputCountComboBox.Items.Add(StringTable.aa(356530592));
            InputCountComboBox.Items.Add(StringTable.aa(356531185));
            InputCountComboBox.Items.Add(StringTable.aa(356531193));
            InputCountComboBox.Items.Add(StringTable.aa(356531074));
            InputCountComboBox.Items.Add(StringTable.aa(356531083));
            InputCountComboBox.Items.Add(StringTable.aa(356531100));
            InputCountComboBox.Items.Add(StringTable.aa(356531110));
            InputCountComboBox.Items.Add(StringTable.aa(356531112));
            InputCountComboBox.Items.Add(StringTable.aa(356531122));
            OutputCountComboBox.Items.Add(StringTable.aa(356530592));
            OutputCountComboBox.Items.Add(StringTable.aa(356531185));
            OutputCountComboBox.Items.Add(StringTable.aa(356531193));
            OutputCountComboBox.Items.Add(StringTable.aa(356531074));
            OutputCountComboBox.Items.Add(StringTable.aa(356531083));
            OutputCountComboBox.Items.Add(StringTable.aa(356531100));
            OutputCountComboBox.Items.Add(StringTable.aa(356531110));
            OutputCountComboBox.Items.Add(StringTable.aa(356531112));
            OutputCountComboBox.Items.Add(StringTable.aa(356531122));
        }

        private void SizeTestButton_Click(object sender, EventArgs e)
        {
            int height = 25;
            int width = 100;
            if (!int.TryParse(HeightTextBox.Text, out height))
            {
                height = 25;
            }
            if (!int.TryParse(WidthTextBox.Text, out width))
            {
                width = 100;
            }
            SizeTestButton.Height = height;
            SizeTestButton.Width = width;
        }

        private void InputCountComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            InputsGrid.Rows.Clear();
            InputsGrid.Rows.Add(int.Parse(InputCountComboBox.Text));
            for (int index = 0; index < int.Parse(InputCountComboBox.Text); index++)
            {
                InputsGrid.Rows[index].Cells[0].Value = index.ToString();
                InputsGrid.Rows[index].Cells[1].Value = (StringTable.aa(356531013) + index.ToString());
            }
        }

        private void OutputCountComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OutputsGrid.Rows.Clear();
            OutputsGrid.Rows.Add(int.Parse(OutputCountComboBox.Text));
            for (int index = 0; index < int.Parse(OutputCountComboBox.Text); index++)
            {
                OutputsGrid.Rows[index].Cells[0].Value = index.ToString();
                OutputsGrid.Rows[index].Cells[1].Value = (StringTable.aa(356531018) + index.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ConfirmButton = new Button();
            ValueTextBox = new TextBox();
            valueLabel = new Label();
            OutputCountComboBox = new ComboBox();
            InputCountComboBox = new ComboBox();
            outputCountLabel = new Label();
            inputCountLabel = new Label();
            sizeGroupBox = new GroupBox();
            SizeTestButton = new Button();
            WidthTextBox = new TextBox();
            HeightTextBox = new TextBox();
            widthLabel = new Label();
            heightLabel = new Label();
            inputsGroupBox = new GroupBox();
            InputsGrid = new DataGridView();
            inputIndexColumn = new DataGridViewTextBoxColumn();
            inputNameColumn = new DataGridViewTextBoxColumn();
            outputsGroupBox = new GroupBox();
            OutputsGrid = new DataGridView();
            outputIndexColumn = new DataGridViewTextBoxColumn();
            outputNameColumn = new DataGridViewTextBoxColumn();
            sizeGroupBox.SuspendLayout();
            inputsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) InputsGrid).BeginInit();
            outputsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) OutputsGrid).BeginInit();
            SuspendLayout();
            ConfirmButton.Anchor = ((AnchorStyles) (((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            ConfirmButton.Location = new System.Drawing.Point(12, 344);
            ConfirmButton.Name = StringTable.aa(356531032);
            ConfirmButton.Size = new System.Drawing.Size(460, 38);
            ConfirmButton.TabIndex = 0;
            ConfirmButton.Text = StringTable.aa(356531054);
            ConfirmButton.UseVisualStyleBackColor = true;
            ValueTextBox.Location = new System.Drawing.Point(148, 15);
            ValueTextBox.Name = StringTable.aa(356531063);
            ValueTextBox.Size = new System.Drawing.Size(102, 20);
            ValueTextBox.TabIndex = 1;
            ValueTextBox.Text = StringTable.aa(356530950);
            ValueTextBox.TextAlign = HorizontalAlignment.Center;
            valueLabel.AutoSize = true;
            valueLabel.Location = new System.Drawing.Point(12, 18);
            valueLabel.Name = StringTable.aa(356530953);
            valueLabel.Size = new System.Drawing.Size(93, 13);
            valueLabel.TabIndex = 2;
            valueLabel.Text = StringTable.aa(356530974);
            OutputCountComboBox.FormattingEnabled = true;
            OutputCountComboBox.Location = new System.Drawing.Point(148, 68);
            OutputCountComboBox.Name = StringTable.aa(356530992);
            OutputCountComboBox.Size = new System.Drawing.Size(102, 21);
            OutputCountComboBox.TabIndex = 15;
            OutputCountComboBox.Text = StringTable.aa(356531185);
            OutputCountComboBox.SelectedIndexChanged += new EventHandler(OutputCountComboBox_SelectedIndexChanged);
            InputCountComboBox.FormattingEnabled = true;
            InputCountComboBox.Location = new System.Drawing.Point(148, 41);
            InputCountComboBox.Name = StringTable.aa(356530880);
            InputCountComboBox.Size = new System.Drawing.Size(102, 21);
            InputCountComboBox.TabIndex = 14;
            InputCountComboBox.Text = StringTable.aa(356531185);
            InputCountComboBox.SelectedIndexChanged += new EventHandler(InputCountComboBox_SelectedIndexChanged);
            outputCountLabel.AutoSize = true;
            outputCountLabel.Location = new System.Drawing.Point(12, 71);
            outputCountLabel.Name = StringTable.aa(356530896);
            outputCountLabel.Size = new System.Drawing.Size(119, 13);
            outputCountLabel.TabIndex = 13;
            outputCountLabel.Text = StringTable.aa(356530917);
            inputCountLabel.AutoSize = true;
            inputCountLabel.Location = new System.Drawing.Point(12, 44);
            inputCountLabel.Name = StringTable.aa(356530939);
            inputCountLabel.Size = new System.Drawing.Size(111, 13);
            inputCountLabel.TabIndex = 12;
            inputCountLabel.Text = StringTable.aa(356530824);
            sizeGroupBox.Controls.Add(SizeTestButton);
            sizeGroupBox.Controls.Add(WidthTextBox);
            sizeGroupBox.Controls.Add(HeightTextBox);
            sizeGroupBox.Controls.Add(widthLabel);
            sizeGroupBox.Controls.Add(heightLabel);
            sizeGroupBox.Location = new System.Drawing.Point(12, 95);
            sizeGroupBox.Name = StringTable.aa(356530861);
            sizeGroupBox.Size = new System.Drawing.Size(238, 245);
            sizeGroupBox.TabIndex = 16;
            sizeGroupBox.TabStop = false;
            sizeGroupBox.Text = StringTable.aa(356530877);
            SizeTestButton.Location = new System.Drawing.Point(18, 77);
            SizeTestButton.Name = StringTable.aa(356530772);
            SizeTestButton.Size = new System.Drawing.Size(100, 25);
            SizeTestButton.TabIndex = 4;
            SizeTestButton.Text = StringTable.aa(356530778);
            SizeTestButton.UseVisualStyleBackColor = true;
            SizeTestButton.Click += new EventHandler(SizeTestButton_Click);
            WidthTextBox.Location = new System.Drawing.Point(74, 51);
            WidthTextBox.Name = StringTable.aa(356530797);
            WidthTextBox.Size = new System.Drawing.Size(86, 20);
            WidthTextBox.TabIndex = 3;
            WidthTextBox.Text = StringTable.aa(356530812);
            HeightTextBox.Location = new System.Drawing.Point(74, 24);
            HeightTextBox.Name = StringTable.aa(356530694);
            HeightTextBox.Size = new System.Drawing.Size(86, 20);
            HeightTextBox.TabIndex = 2;
            HeightTextBox.Text = StringTable.aa(356530709);
            widthLabel.AutoSize = true;
            widthLabel.Location = new System.Drawing.Point(15, 54);
            widthLabel.Name = StringTable.aa(356530718);
            widthLabel.Size = new System.Drawing.Size(38, 13);
            widthLabel.TabIndex = 1;
            widthLabel.Text = StringTable.aa(356530723);
            heightLabel.AutoSize = true;
            heightLabel.Location = new System.Drawing.Point(15, 27);
            heightLabel.Name = StringTable.aa(356530736);
            heightLabel.Size = new System.Drawing.Size(41, 13);
            heightLabel.TabIndex = 0;
            heightLabel.Text = StringTable.aa(356531653);
            inputsGroupBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            inputsGroupBox.Controls.Add(InputsGrid);
            inputsGroupBox.Location = new System.Drawing.Point(256, 10);
            inputsGroupBox.Name = StringTable.aa(356531659);
            inputsGroupBox.Size = new System.Drawing.Size(215, 162);
            inputsGroupBox.TabIndex = 17;
            inputsGroupBox.TabStop = false;
            inputsGroupBox.Text = StringTable.aa(356531675);
            InputsGrid.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            InputsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            InputsGrid.Columns.AddRange(inputIndexColumn, inputNameColumn);
            InputsGrid.Location = new System.Drawing.Point(10, 19);
            InputsGrid.Name = StringTable.aa(356531701);
            InputsGrid.RowHeadersVisible = false;
            InputsGrid.Size = new System.Drawing.Size(193, 136);
            InputsGrid.TabIndex = 0;
            inputIndexColumn.HeaderText = StringTable.aa(356531585);
            inputIndexColumn.Name = StringTable.aa(356531595);
            inputIndexColumn.ReadOnly = true;
            inputIndexColumn.Width = 30;
            inputNameColumn.HeaderText = StringTable.aa(356531609);
            inputNameColumn.Name = StringTable.aa(356531628);
            inputNameColumn.Width = 155;
            outputsGroupBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            outputsGroupBox.Controls.Add(OutputsGrid);
            outputsGroupBox.Location = new System.Drawing.Point(256, 165);
            outputsGroupBox.Name = StringTable.aa(356531634);
            outputsGroupBox.Size = new System.Drawing.Size(215, 162);
            outputsGroupBox.TabIndex = 18;
            outputsGroupBox.TabStop = false;
            outputsGroupBox.Text = StringTable.aa(356531522);
            OutputsGrid.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            OutputsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            OutputsGrid.Columns.AddRange(outputIndexColumn, outputNameColumn);
            OutputsGrid.Location = new System.Drawing.Point(11, 16);
            OutputsGrid.Name = StringTable.aa(356531549);
            OutputsGrid.RowHeadersVisible = false;
            OutputsGrid.Size = new System.Drawing.Size(193, 140);
            OutputsGrid.TabIndex = 1;
            outputIndexColumn.HeaderText = StringTable.aa(356531585);
            outputIndexColumn.Name = StringTable.aa(356531561);
            outputIndexColumn.ReadOnly = true;
            outputIndexColumn.Width = 30;
            outputNameColumn.HeaderText = StringTable.aa(356531609);
            outputNameColumn.Name = StringTable.aa(356531466);
            outputNameColumn.Width = 155;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(484, 390);
            Controls.Add(outputsGroupBox);
            Controls.Add(inputsGroupBox);
            Controls.Add(sizeGroupBox);
            Controls.Add(OutputCountComboBox);
            Controls.Add(InputCountComboBox);
            Controls.Add(outputCountLabel);
            Controls.Add(inputCountLabel);
            Controls.Add(valueLabel);
            Controls.Add(ValueTextBox);
            Controls.Add(ConfirmButton);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = StringTable.aa(356531499);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringTable.aa(356531515);
            TopMost = true;
            Load += new EventHandler(ConfigFrm_Load);
            sizeGroupBox.ResumeLayout(false);
            sizeGroupBox.PerformLayout();
            inputsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) InputsGrid).EndInit();
            outputsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) OutputsGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }

    public class TCPIP_HTML_Server : IExternalDriver
    {
        private bool ready;
        private int driverNumber;
        private ConfigFrm configForm;
        private Point buttonSize;
        private List<string> inputNames;
        private List<string> outputNames;
        private EventHandler configChanged;
        private int inputCount = 8;
        private int outputCount = 8;
        private int port = 80;

        public TCPIP_HTML_Server()
        {
        }

        public bool AnalogicDevice
        {
            get
            {
                return false;
            }
        }

        public float[] AnalogicInputs()
        {
            return null;
        }

        public float[] AnalogicOutputs()
        {
            return null;
        }

        public void AnalogicOutputs(float[] value)
        {
        }

        public string Category
        {
            get
            {
                return StringTable.aa(356531433);
            }
        }

        public event EventHandler ConfigChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                configChanged = (EventHandler) Delegate.Combine(configChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                configChanged = (EventHandler) Delegate.Remove(configChanged, value);
            }
        }

        public void Configure()
        {
            configForm = new ConfigFrm();
            configForm.Tag = driverNumber;
            configForm.ValueTextBox.Text = port.ToString();
            configForm.HeightTextBox.Text = buttonSize.Y.ToString();
            configForm.WidthTextBox.Text = buttonSize.X.ToString();
            configForm.SizeTestButton.Width = buttonSize.X;
            configForm.SizeTestButton.Height = buttonSize.Y;
            configForm.InputCountComboBox.Text = inputCount.ToString();
            configForm.OutputCountComboBox.Text = outputCount.ToString();
            configForm.ConfirmButton.Click += new EventHandler(ConfirmButton_Click);
            configForm.Show();
            int inputIndex;
            for (inputIndex = 0; inputIndex < inputCount; inputIndex++)
            {
                configForm.InputsGrid.Rows.Add();
                configForm.InputsGrid.Rows[inputIndex].Cells[0].Value = inputIndex.ToString();
                configForm.InputsGrid.Rows[inputIndex].Cells[1].Value = inputNames[inputIndex];
            }
            int outputIndex;
            for (outputIndex = 0; outputIndex < outputCount; outputIndex++)
            {
                configForm.OutputsGrid.Rows.Add();
                configForm.OutputsGrid.Rows[outputIndex].Cells[0].Value = outputIndex.ToString();
                configForm.OutputsGrid.Rows[outputIndex].Cells[1].Value = outputNames[outputIndex];
            }
        }

        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            if (IsNumeric(configForm.InputCountComboBox.Text))
            {
                inputCount = int.Parse(configForm.InputCountComboBox.Text);
            }
            if (IsNumeric(configForm.OutputCountComboBox.Text))
            {
                outputCount = int.Parse(configForm.OutputCountComboBox.Text);
            }
            if (IsNumeric(configForm.ValueTextBox.Text))
            {
                port = int.Parse(configForm.ValueTextBox.Text);
            }
            if (inputCount < 0 || inputCount > 1024)
            {
                inputCount = 8;
            }
            if (outputCount < 0 || outputCount > 1024)
            {
                outputCount = 8;
            }
            int height = 25;
            int width = 100;
            if (!int.TryParse(configForm.HeightTextBox.Text, out height))
            {
                height = 25;
            }
            if (!int.TryParse(configForm.WidthTextBox.Text, out width))
            {
                width = 100;
            }
            buttonSize.X = width;
            buttonSize.Y = height;
            inputNames.Clear();
            outputNames.Clear();
            int inputIndex;
            for (inputIndex = 0; inputIndex < inputCount; inputIndex++)
            {
                // A typed count larger than the rows shown names the rows past them as they are
                // named by default.
                if (inputIndex < configForm.InputsGrid.Rows.Count && !configForm.InputsGrid.Rows[inputIndex].IsNewRow)
                {
                    inputNames.Add(configForm.InputsGrid.Rows[inputIndex].Cells[1].Value.ToString());
                }
                else
                {
                    inputNames.Add(StringTable.aa(356531013) + inputIndex.ToString());
                }
            }
            int outputIndex;
            for (outputIndex = 0; outputIndex < outputCount; outputIndex++)
            {
                if (outputIndex < configForm.OutputsGrid.Rows.Count && !configForm.OutputsGrid.Rows[outputIndex].IsNewRow)
                {
                    outputNames.Add(configForm.OutputsGrid.Rows[outputIndex].Cells[1].Value.ToString());
                }
                else
                {
                    outputNames.Add(StringTable.aa(356531018) + outputIndex.ToString());
                }
            }
            configForm.Close();
            configForm.Dispose();
            ArrayList settings = new ArrayList();
            settings.Add(inputCount);
            settings.Add(outputCount);
            settings.Add(0);
            settings.Add(0);
            settings.Add(port);
            settings.Add(buttonSize);
            settings.Add(inputNames);
            settings.Add(outputNames);
            configChanged(settings, e);
        }

        private bool IsNumeric(string text)
        {
            int value;
            return int.TryParse(text, out value);
        }

        public string Description
        {
            get
            {
                return StringTable.aa(356531454);
            }
        }

        public bool DigitalDevice
        {
            get
            {
                return true;
            }
        }

        public bool[] DigitalInputs()
        {
            return DriverState.DigitalInputs;
        }

        public bool[] DigitalOutputs()
        {
            return DriverState.DigitalOutputs;
        }

        public void DigitalOutputs(bool[] value)
        {
            if (outputCount > 0)
            {
                DriverState.DigitalOutputs = value;
            }
        }

        public void Finish()
        {
            ready = false;
            DriverState.Stop();
        }

        public string IdValue
        {
            get
            {
                return String.Empty;
            }
        }

        public System.Drawing.Icon ImageCategory
        {
            get
            {
                return ResourceStrings.CategoryIcon();
            }
        }

        public System.Drawing.Icon ImageDriver
        {
            get
            {
                return ResourceStrings.DriverIcon();
            }
        }

        public void Init()
        {
            DriverState.Start(port, inputCount, outputCount, buttonSize, inputNames, outputNames);
            ready = true;
        }

        public string MessageStatus
        {
            get
            {
                return DriverState.MessageStatus;
            }
        }

        public string Name
        {
            get
            {
                return StringTable.aa(356531229);
            }
        }

        public void OpenDriver(int driverNumber, ArrayList args)
        {
            this.driverNumber = driverNumber;
            buttonSize = new Point(100, 25);
            inputNames = new List<string>();
            outputNames = new List<string>();
            if (args != null)
            {
                try
                {
                    inputCount = (int) args[0];
                    outputCount = (int) args[1];
                    port = (int) args[4];
                    buttonSize = (Point) args[5];
                    inputNames = (List<string>) args[6];
                    outputNames = (List<string>) args[7];
                }
                catch
                {
                    port = 80;
                    inputCount = 8;
                    outputCount = 8;
                }
            }
            for (int inputIndex = inputNames.Count; inputIndex < inputCount; inputIndex++)
            {
                inputNames.Add(StringTable.aa(356531013) + inputIndex.ToString());
            }
            for (int outputIndex = outputNames.Count; outputIndex < outputCount; outputIndex++)
            {
                outputNames.Add(StringTable.aa(356531018) + outputIndex.ToString());
            }
        }

        public void PLCStatus(bool status)
        {
        }

        public void ReadAllAnalogicInputs()
        {
        }

        public void ReadAllDigitalInputs()
        {
        }

        public bool Ready
        {
            get
            {
                return ready;
            }
        }

        public void ResetAnalogicOutputs()
        {
        }

        public void ResetDigitalOutputs()
        {
            if (outputCount > 0)
            {
                for (int index = 0; index < outputCount; index++)
                {
                    DriverState.DigitalOutputs[index] = false;
                }
            }
        }

        public int TotalAnalogicInputsNumber
        {
            get
            {
                return 0;
            }
        }

        public int TotalAnalogicsOutputNumber
        {
            get
            {
                return 0;
            }
        }

        public int TotalDigitalInputsNumber
        {
            get
            {
                return inputCount;
            }
        }

        public int TotalDigitalOutputsNumber
        {
            get
            {
                return outputCount;
            }
        }

        public void WriteAllAnalogicOutputs()
        {
        }

        public void WriteAllDigitalOutputs()
        {
        }
    }
}
