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
            this._pictureBoxKeepAlive = new System.Windows.Forms.PictureBox();
            this._updateTimer = new System.Windows.Forms.Timer(this.components);
            this._buttonOpenSourceLicenses = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxKeepAlive)).BeginInit();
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
            // _pictureBoxKeepAlive
            // 
            this._pictureBoxKeepAlive.Image = global::IVA_MAD_Plugin.Properties.Resources.icon_video_IVA_LowRes_11838;
            this._pictureBoxKeepAlive.Location = new System.Drawing.Point(442, 12);
            this._pictureBoxKeepAlive.Name = "_pictureBoxKeepAlive";
            this._pictureBoxKeepAlive.Size = new System.Drawing.Size(55, 55);
            this._pictureBoxKeepAlive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this._pictureBoxKeepAlive.TabIndex = 3;
            this._pictureBoxKeepAlive.TabStop = false;
            // 
            // _updateTimer
            // 
            this._updateTimer.Tick += new System.EventHandler(this._updateTimer_Tick);
            // 
            // _buttonOpenSourceLicenses
            // 
            this._buttonOpenSourceLicenses.Location = new System.Drawing.Point(369, 452);
            this._buttonOpenSourceLicenses.Name = "_buttonOpenSourceLicenses";
            this._buttonOpenSourceLicenses.Size = new System.Drawing.Size(127, 22);
            this._buttonOpenSourceLicenses.TabIndex = 4;
            this._buttonOpenSourceLicenses.Text = "Open Source Licenses";
            this._buttonOpenSourceLicenses.UseVisualStyleBackColor = true;
            this._buttonOpenSourceLicenses.Click += new System.EventHandler(this._buttonOpenSourceLicenses_Click);
            // 
            // ServiceMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 483);
            this.Controls.Add(this._buttonOpenSourceLicenses);
            this.Controls.Add(this._pictureBoxKeepAlive);
            this.Controls.Add(this.treeViewSelected);
            this.Controls.Add(this._buttonInjectEvent);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ServiceMain";
            this.Text = "Ixdalin Analytics Service";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ServiceMain_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxKeepAlive)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button _buttonInjectEvent;
        private System.Windows.Forms.TreeView treeViewSelected;
        private System.Windows.Forms.PictureBox _pictureBoxKeepAlive;
        private System.Windows.Forms.Timer _updateTimer;
        private System.Windows.Forms.Button _buttonOpenSourceLicenses;
    }
}
