/*
 * Provides a dockable panel, limited to the left edge, that is filled by a single PropertyGrid
 * exposed to callers through the PropertyGrid property. Closing hides the window rather than
 * destroying it. On load, the grid shows the window's own properties until a caller assigns
 * another SelectedObject.
 */
using System;
using System.ComponentModel;
using Lorrerix.Libraries.Forms.Docking;

public sealed class SelfShowingPropertyWindow : DockableWindow
{
    private IContainer components;
    private System.Windows.Forms.PropertyGrid splitter1;

    public SelfShowingPropertyWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The grid that shows what is selected on the design surface.
    /// </summary>
    public System.Windows.Forms.PropertyGrid PropertyGrid
    {
        get { return splitter1; }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.splitter1 = new System.Windows.Forms.PropertyGrid();
        this.SuspendLayout();
        // 
        // splitter1
        // 
        this.splitter1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitter1.Location = new System.Drawing.Point(0, 0);
        this.splitter1.Name = "splitter1";
        this.splitter1.Size = new System.Drawing.Size(338, 403);
        this.splitter1.TabIndex = 0;
        // 
        // frmDesignerMainForm
        // 
        this.AllowRedocking = false;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(338, 403);
        this.ControlBox = false;
        this.Controls.Add(this.splitter1);
        this.DockableAreas = Lorrerix.Libraries.Forms.Docking.DockAreas.DockLeft;
        this.DoubleBuffered = true;
        this.HideOnClose = true;
        this.Name = "frmDesignerMainForm";
        this.ShowInTaskbar = false;
        this.TabText = "Designer";
        this.Text = "Designer";
        this.Load += new System.EventHandler(this.SelfShowingPropertyWindow_Load);
        this.ResumeLayout(false);

    }

    #endregion

    private void SelfShowingPropertyWindow_Load(object sender, EventArgs e)
    {
        // Default selection only; callers replace it through the PropertyGrid property.
        splitter1.SelectedObject = this;
    }
}
