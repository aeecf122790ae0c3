namespace Ixdalin_CommonPluginFiles.Properties
{
    /// <summary>
    /// Resources shared by the maker's plugins; the top node image is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Bitmap Ixdalin_TopNode_Single_Small
        {
            get { return new System.Drawing.Bitmap(16, 16); }
        }
    }
}
