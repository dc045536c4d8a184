partial class MainForm2
{
    /// <summary>
    /// 必需的设计器变量。
    /// </summary>
    private System.ComponentModel.IContainer components = null;


    private System.Windows.Forms.StatusStrip toolStripStatusLabelCTR;
    private System.Windows.Forms.ToolStripStatusLabel toolMsg;
    private System.Windows.Forms.Timer timerCmd;

    #region Windows 窗体设计器生成的代码

    /// <summary>
    /// 设计器支持所需的方法 - 不要修改
    /// 使用代码编辑器修改此方法的内容。
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm2));
        this.toolStripStatusLabelCTR = new System.Windows.Forms.StatusStrip();
        this.toolMsg = new System.Windows.Forms.ToolStripStatusLabel();
        this.timerCmd = new System.Windows.Forms.Timer(this.components);
        this.toolStripStatusLabelCTR.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStripStatusLabelCTR
        // 
        this.toolStripStatusLabelCTR.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolMsg});
        this.toolStripStatusLabelCTR.Location = new System.Drawing.Point(0, 246);
        this.toolStripStatusLabelCTR.Name = "toolStripStatusLabelCTR";
        this.toolStripStatusLabelCTR.Size = new System.Drawing.Size(419, 22);
        this.toolStripStatusLabelCTR.TabIndex = 1;
        this.toolStripStatusLabelCTR.Text = "toolStripStatusLabelCTR";
        // 
        // toolMsg
        // 
        this.toolMsg.Name = "toolMsg";
        this.toolMsg.Size = new System.Drawing.Size(59, 17);
        this.toolMsg.Text = "待机......";
        // 
        // timerCmd
        // 
        this.timerCmd.Interval = 1500;
        this.timerCmd.Tick += new System.EventHandler(this.WorkModeWatcher);
        // 
        // MainForm2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(419, 268);
        this.Controls.Add(this.toolStripStatusLabelCTR);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.IsMdiContainer = true;
        this.Name = "HMIApp";
        this.Text = "HMIApplication";
        this.Load += new System.EventHandler(this.MainForm2_Load);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm2_FormClosing);
        this.toolStripStatusLabelCTR.ResumeLayout(false);
        this.toolStripStatusLabelCTR.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

}
