using System.Windows.Forms;

/// <summary>
///  Popup form shown on a timer
/// </summary>
public sealed partial class TimedPopupForm : Form
{
    /// <summary>
    /// Container of the form components
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Display timer
    /// </summary>
    private Timer displayTimer;

    /// <summary>
    /// Constructor
    /// </summary>
    public TimedPopupForm()
    {
        InitializeComponent();

        // Start the display timer
        displayTimer.Interval = 3500;
        // The interval is set before the timer is enabled, so the first tick comes after 3500 ms
        // (3.5 s). The timer starts at construction, not when the form is shown.
        displayTimer.Enabled = true;
    }

    /// <summary>
    /// Shows the window without activating it.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
        get
        {
            // Returning true lets the popup appear without taking focus from the window the
            // operator is using.
            return true;
        }
    }

    /// <summary>
    /// Release unmanaged resources
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // The null check guards forms whose designer code created no component container.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }
}
