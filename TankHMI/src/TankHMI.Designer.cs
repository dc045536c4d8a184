namespace TankHMI
{
    partial class TankHMI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.ImageList imageList4;
        private System.Windows.Forms.ImageList imageList5;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TankHMI));
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.imageList3 = new System.Windows.Forms.ImageList(this.components);
            this.imageList4 = new System.Windows.Forms.ImageList(this.components);
            this.imageList5 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 88);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label1.UseCompatibleTextRendering = true;
            this.label1.UseMnemonic = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Tank1 Blue Front.png");
            this.imageList1.Images.SetKeyName(1, "Tank1 Gray Front.png");
            this.imageList1.Images.SetKeyName(2, "Tank1 Green Front.png");
            this.imageList1.Images.SetKeyName(3, "Tank1 Red Front.png");
            this.imageList1.Images.SetKeyName(4, "Tank1 Yellow Front.png");
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "Tank2 Blue Left.png");
            this.imageList2.Images.SetKeyName(1, "Tank2 Gray Left.png");
            this.imageList2.Images.SetKeyName(2, "Tank2 Green Left.png");
            this.imageList2.Images.SetKeyName(3, "Tank2 Red Left.png");
            this.imageList2.Images.SetKeyName(4, "Tank2 Yellow Left.png");
            // 
            // imageList3
            // 
            this.imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
            this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList3.Images.SetKeyName(0, "Tank3 Blue.png");
            this.imageList3.Images.SetKeyName(1, "Tank3 Gray.png");
            this.imageList3.Images.SetKeyName(2, "Tank3 Green.png");
            this.imageList3.Images.SetKeyName(3, "Tank3 Red.png");
            this.imageList3.Images.SetKeyName(4, "Tank3 Yellow.png");
            // 
            // imageList4
            // 
            this.imageList4.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList4.ImageStream")));
            this.imageList4.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList4.Images.SetKeyName(0, "Tank4 Blue.png");
            this.imageList4.Images.SetKeyName(1, "Tank4 Gray.png");
            this.imageList4.Images.SetKeyName(2, "Tank4 Green.png");
            this.imageList4.Images.SetKeyName(3, "Tank4 Red.png");
            this.imageList4.Images.SetKeyName(4, "Tank4 Yellow.png");
            // 
            // imageList5
            // 
            this.imageList5.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList5.ImageStream")));
            this.imageList5.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList5.Images.SetKeyName(0, "Tank5 Blue.png");
            this.imageList5.Images.SetKeyName(1, "Tank5 Gray.png");
            this.imageList5.Images.SetKeyName(2, "Tank5 Green.png");
            this.imageList5.Images.SetKeyName(3, "Tank5 Red.png");
            this.imageList5.Images.SetKeyName(4, "Tank5 Yellow.png");
            // 
            // TankHMI
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.Name = "TankHMI";
            this.Size = new System.Drawing.Size(131, 88);
            this.Load += new System.EventHandler(this.TankHMI_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
