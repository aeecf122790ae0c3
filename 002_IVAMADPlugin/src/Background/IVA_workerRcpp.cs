/*
 * Declares an empty internal class with no members.
 */
using PointF = System.Drawing.PointF;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;

namespace IVA_MAD_Plugin.Background
{
    class IVA_workerRcpp
    {
    }
}
