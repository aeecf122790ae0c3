namespace IVA_MAD_Plugin
{
    partial class ServiceMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceMain));
            this._buttonInjectEvent = new System.Windows.Forms.Button();
            this.treeViewSelected = new System.Windows.Forms.TreeView();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._updateTimer = new System.Windows.Forms.Timer(this.components);
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _buttonInjectEvent
            // 
            this._buttonInjectEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonInjectEvent.Location = new System.Drawing.Point(40, 413);
            this._buttonInjectEvent.Name = "_buttonInjectEvent";
            this._buttonInjectEvent.Size = new System.Drawing.Size(457, 24);
            this._buttonInjectEvent.TabIndex = 1;
            this._buttonInjectEvent.Text = "inject Event";
            this._buttonInjectEvent.UseVisualStyleBackColor = true;
            this._buttonInjectEvent.Click += new System.EventHandler(this._buttonInjectEvent_Click);
            // 
            // treeViewSelected
            // 
            this.treeViewSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewSelected.Location = new System.Drawing.Point(40, 73);
            this.treeViewSelected.Name = "treeViewSelected";
            this.treeViewSelected.Size = new System.Drawing.Size(457, 323);
            this.treeViewSelected.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::IVA_MAD_Plugin.Properties.Resources.icon_video_IVA_LowRes_11838;
            this.pictureBox1.Location = new System.Drawing.Point(442, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(55, 55);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // _updateTimer
            // 
            this._updateTimer.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(369, 452);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(127, 22);
            this.button1.TabIndex = 4;
            this.button1.Text = "Open Source Licenses";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ServiceMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 483);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.treeViewSelected);
            this.Controls.Add(this._buttonInjectEvent);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ServiceMain";
            this.Text = "Ixdalin Analytics Service";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button _buttonInjectEvent;
        private System.Windows.Forms.TreeView treeViewSelected;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer _updateTimer;
        private System.Windows.Forms.Button button1;
    }
}
