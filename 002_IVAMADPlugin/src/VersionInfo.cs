/*
 * Holds the version text that the plugin definition's VersionString property returns.
 */
using System.Windows.Forms;

namespace IVA_MAD_Plugin
{
    internal class VersionInfo
    {
        public const string VersionInfoString = "1.1.13.2141";
    }
}
