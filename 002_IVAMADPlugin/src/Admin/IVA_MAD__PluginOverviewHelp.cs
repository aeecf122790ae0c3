/*
 * A WinForms user control that polls a local named pipe for a status line from an analytics
 * service and shows the result. It shows a status label and icon, plus a tree of cameras grouped
 * under "Faulty" and "OK". All the work is done in the timer tick on the UI thread. Each tick
 * connects with a 500 ms timeout, reads one line with a 500 ms limit, and rebuilds the tree from
 * tab-separated fields. Two fields keep the expansion state of the two group nodes, so rebuilding
 * every poll does not collapse what the user opened.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IVA_MAD_Plugin.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;
using System.IO.Pipes;
using System.IO;
using IxdalinAnalyticsServiceCommunicationDefinitions;

namespace IVA_MAD_Plugin.Admin
{
    /// <summary>
    /// Example of an overview control.
    /// </summary>
    public class IVA_MAD__PluginOverviewHelp : UserControl
    {
        /// <summary>
        /// Raised once per tick and once more per line read. Its parity or remainder by 3 picks the
        /// label text, so a status that stays the same still visibly changes, e.g. 4 % 3 = 1 gives
        /// "Connected..  ".
        /// </summary>
        private int _counter = 0;
        private System.ComponentModel.IContainer components = null;
        private Label _statusLabel;
        private PictureBox _pictureBoxStatus;
        private TreeView _statusTreeView;
        private TextBox _debugBox;
        private Label label1;
        private GroupBox groupBox1;
        /// <summary>
        /// This Timer is the System.Windows.Forms one, so Tick runs on the UI thread and may touch
        /// the controls directly.
        /// </summary>
        private Timer _updateTimer = new Timer();
        /// <summary>
        /// Both start true, so the first tree built shows both groups expanded; later they hold
        /// whatever the user last chose.
        /// </summary>
        private bool _expandOk = true;
        private bool _expandFault = true;

        /// <summary>
        /// Constructs an instance of IVA_MAD__PluginOverviewHelp
        /// </summary>
        public IVA_MAD__PluginOverviewHelp()
        {
            InitializeComponent();
            // The first poll comes 500 ms after construction; the tick then raises the interval to
            // 2000 ms for every later poll.
            _updateTimer.Interval = 500;
            _updateTimer.Tick += _updateTimer_Tick;
            _updateTimer.Start();
        }

        ~IVA_MAD__PluginOverviewHelp()
        {
            _updateTimer.Tick -= _updateTimer_Tick;
            _updateTimer.Stop();
            _updateTimer = null;
        }

        private void _updateTimer_Tick(object sender, EventArgs e)
        {
            // Any exception in a poll is discarded, and the next tick simply tries again.
            try
            {
                _updateTimer.Interval = 2000;
                // Server "." means the local machine; the control only reads from the pipe.
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".",
                    CommonStrings.NamedPipeName, PipeDirection.In, PipeOptions.Asynchronous))
                {
                    _counter++;

                    try
                    {
                        // Wait for 500 milliseconds for the connect to occur
                        pipeClient.Connect(500);
                    }
                    catch (Exception)
                    {
                        // The text alternates between "." and "!" on successive failures, so the
                        // user can see polling is still going on.
                        if (_counter % 2 == 1)
                            _statusLabel.Text = "Service not running.";
                        else
                            _statusLabel.Text = "Service not running!";

                        _pictureBoxStatus.Image = Resources.icon_video_IVA_LowRes_11838_red16;
                        _statusTreeView.Nodes.Clear();

                    }
                    // Also reached after the catch above, so a failed connect returns here without
                    // reading.
                    if (!pipeClient.IsConnected)
                    {
                        // Update forces an immediate repaint of the changed label and icon.
                        this.Update();
                        return;
                    }
                    using (StreamReader sr = new StreamReader(pipeClient))
                    {
                        // Display the read text to the console
                        string line;
                        // The line is awaited for 500 milliseconds at most, so a service that
                        // sends nothing cannot block the user interface.
                        var read = sr.ReadLineAsync();
                        // A null Result means the pipe closed without a line, which is treated
                        // like a timeout.
                        if (read.Wait(500) && (line = read.Result) != null)
                        {
                            _counter++;
                            if (_counter % 3 == 0)
                                _statusLabel.Text = "Connected.   ";
                            else if (_counter % 3 == 1)
                                _statusLabel.Text = "Connected..  ";
                            else
                                _statusLabel.Text = "Connected... ";
                        }
                        else
                        {
                            // No status line is shown like a service that is not running.
                            _statusLabel.Text = "Service not running.";
                            _pictureBoxStatus.Image = Resources.icon_video_IVA_LowRes_11838_red16;
                            _statusTreeView.Nodes.Clear();
                            return;
                        }

                        _pictureBoxStatus.Image = Resources.icon_video_IVA_LowRes_11838_green16;

                        // Save expandation state of treeview nodes
                        if (_statusTreeView.Nodes.Count == 2)
                        {
                            if (_statusTreeView.Nodes[0].Nodes.Count > 0)
                                _expandFault = _statusTreeView.Nodes[0].IsExpanded;

                            if (_statusTreeView.Nodes[1].Nodes.Count > 0)
                                _expandOk = _statusTreeView.Nodes[1].IsExpanded;
                        }

                        string[] fields = Regex.Split(line, "\t");

                        // The debug box is hidden at design time, but it still holds the latest
                        // raw line.
                        _debugBox.Text = line;

                        // A line with no tab leaves the previous tree unchanged.
                        if (fields.Count() == 1)
                            return;

                        // A line like "X\t" splits into ["X", ""]; it is a keep-alive with no
                        // cameras, so the previous tree is kept.
                        if ((fields.Count() == 2) && (fields[1] == ""))
                            return;

                        // From here the tree is always rebuilt, even if the first field later
                        // turns out not to be the keep-alive marker.
                        _statusTreeView.Nodes.Clear();

                        TreeNode nodeOk = new TreeNode("OK");
                        TreeNode nodeFaulty = new TreeNode("Faulty");
                        {
                            TreeNode cameraNode;
                            for (int i = 0; i < fields.Count(); i++)
                            {
                                string field = fields[i];
                                // The first field must equal the keep-alive marker. Otherwise the
                                // loop stops and both groups stay empty.
                                if (i == 0)
                                {
                                    if (field == CommonStrings.KeepAliveMessages)
                                        continue;
                                    else
                                        break; // Nothing to do here
                                }

                                // A camera field has the form "name<>count<>flag", e.g.
                                // "Cam1<>12<>True" gives ["Cam1", "12", "True"]. Fields that do
                                // not split into exactly three parts are skipped.
                                string[] parts = Regex.Split(field, "<>");
                                if (parts.Count() == 3)
                                {
                                    int eventCount = 0;
                                    // When parsing fails, TryParse sets eventCount to 0, so a bad
                                    // count is shown as 0.
                                    int.TryParse(parts[1], out eventCount);
                                    cameraNode = new IVACameraTreeNode(parts[0], eventCount);

                                    // Only the exact text "True" counts as OK; any other value,
                                    // including "true", files the camera under Faulty.
                                    if (parts[2] == "True")
                                        nodeOk.Nodes.Add(cameraNode);
                                    else
                                        nodeFaulty.Nodes.Add(cameraNode);
                                }
                            }

                        }
                        // Faulty is added first so that indexes 0 and 1 match the ones read when
                        // saving the expansion state.
                        _statusTreeView.Nodes.Add(nodeFaulty);
                        _statusTreeView.Nodes.Add(nodeOk);

                        if (_expandFault)
                            _statusTreeView.Nodes[0].Expand();
                        if (_expandOk)
                            _statusTreeView.Nodes[1].Expand();
                    }
                }
                this.Update();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container; the update timer is not part of it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The poll timer is not in components, so it is stopped and released here.
            if (disposing)
                _updateTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the hidden debug box sits over the lower part of the tree view.
        /// </summary>
        private void InitializeComponent()
        {
            this._statusLabel = new System.Windows.Forms.Label();
            this._statusTreeView = new System.Windows.Forms.TreeView();
            this._debugBox = new System.Windows.Forms.TextBox();
            this._pictureBoxStatus = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxStatus)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _statusLabel
            // 
            this._statusLabel.AutoSize = true;
            this._statusLabel.Location = new System.Drawing.Point(28, 21);
            this._statusLabel.Name = "_statusLabel";
            this._statusLabel.Size = new System.Drawing.Size(16, 13);
            this._statusLabel.TabIndex = 1;
            this._statusLabel.Text = "...";
            // 
            // _statusTreeView
            // 
            this._statusTreeView.Location = new System.Drawing.Point(6, 72);
            this._statusTreeView.Name = "_statusTreeView";
            this._statusTreeView.Size = new System.Drawing.Size(371, 256);
            this._statusTreeView.TabIndex = 5;
            // 
            // _debugBox
            // 
            this._debugBox.Location = new System.Drawing.Point(6, 248);
            this._debugBox.Multiline = true;
            this._debugBox.Name = "_debugBox";
            this._debugBox.Size = new System.Drawing.Size(371, 63);
            this._debugBox.TabIndex = 6;
            this._debugBox.Visible = false;
            // 
            // _pictureBoxStatus
            // 
            this._pictureBoxStatus.Image = Resources.icon_video_IVA_LowRes_11838_red16;
            this._pictureBoxStatus.Location = new System.Drawing.Point(6, 18);
            this._pictureBoxStatus.Name = "_pictureBoxStatus";
            this._pictureBoxStatus.Size = new System.Drawing.Size(16, 16);
            this._pictureBoxStatus.TabIndex = 4;
            this._pictureBoxStatus.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Cameras";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._pictureBoxStatus);
            this.groupBox1.Controls.Add(this._statusLabel);
            this.groupBox1.Location = new System.Drawing.Point(0, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(377, 40);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Status";
            // 
            // IVA_MAD__PluginOverviewHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._debugBox);
            this.Controls.Add(this._statusTreeView);
            this.Name = "IVA_MAD__PluginOverviewHelp";
            this.Size = new System.Drawing.Size(380, 362);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxStatus)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Tree node for one camera, holding its name and event count from a status field.
        /// </summary>
        internal class IVACameraTreeNode : TreeNode
        {
            internal string CameraName { get; private set; }
            internal long EventCount { get; private set; }

            /// <summary>
            /// The int count is stored in a long property.
            /// </summary>
            internal IVACameraTreeNode(string cameraName, int nofEvents)
            {
                this.CameraName = cameraName;
                EventCount = nofEvents;
                this.Text = this.ToString();
            }

            public override string ToString()
            {
                // The count is right-aligned in six characters, e.g. 12 and "Cam1" give "    12:
                // Cam1".
                return string.Format("{0,6}: {1}", EventCount, this.CameraName);
            }

        }                           
    }

}
