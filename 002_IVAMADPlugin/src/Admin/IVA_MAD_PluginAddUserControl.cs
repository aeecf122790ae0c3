/*
 * A WinForms control that lays out one label and one text box in code, with no designer file, and
 * exposes only the box's text as ItemName for the add dialog.
 */
using System.Windows.Forms;

namespace IVA_MAD_Plugin.Admin
{
    /// <summary>
    /// The add dialog's control: the name of the new configuration item.
    /// </summary>
    public class IVA_MAD_PluginAddUserControl : UserControl
    {
        private Label label1;
        private TextBox textBoxName;

        public IVA_MAD_PluginAddUserControl()
        {
            this.label1 = new Label();
            this.textBoxName = new TextBox();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Text = "Name:";
            this.textBoxName.Location = new System.Drawing.Point(55, 17);
            this.textBoxName.Size = new System.Drawing.Size(305, 20);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxName);
            this.Size = new System.Drawing.Size(380, 50);
        }

        /// <summary>
        /// The raw text as typed: it is not trimmed, and it is an empty string when nothing was
        /// entered.
        /// </summary>
        internal string ItemName
        {
            get { return textBoxName.Text; }
        }
    }
}
