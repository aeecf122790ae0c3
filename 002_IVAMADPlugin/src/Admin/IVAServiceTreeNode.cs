/*
 * Tree node that holds a VideoOS Item and shows the item's Name as its text, set once in the
 * constructor.
 */
using System.Windows.Forms;
using VideoOS.Platform;

namespace IVA_MAD_Plugin.Admin
{
    internal class IVAServiceTreeNode : System.Windows.Forms.TreeNode
    {
        internal Item Item { get; private set; }

        internal IVAServiceTreeNode(Item item)
        {
            this.Item = item;
            this.Text = this.ToString();
        }

        public override string ToString()
        {
            return this.Item.Name;
        }

    }
}
