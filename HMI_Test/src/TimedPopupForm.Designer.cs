public sealed partial class TimedPopupForm
{
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.displayTimer = new System.Windows.Forms.Timer(this.components);
        this.SuspendLayout();
        // 
        // displayTimer
        // 
        this.displayTimer.Tick += new System.EventHandler(this.displayTimer_Tick);
        // 
        // TimedPopupForm
        // 
        this.ClientSize = new System.Drawing.Size(240, 80);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "TimedPopupForm";
        this.ShowInTaskbar = false;
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Closes the popup when its display time is over.
    /// </summary>
    private void displayTimer_Tick(object sender, System.EventArgs e)
    {
        displayTimer.Enabled = false;
        Close();
    }
}
