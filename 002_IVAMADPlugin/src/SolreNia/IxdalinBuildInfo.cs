/*
 * Holds a build time stamp as a compile-time string constant.
 */
namespace SolreNia
{
    public class IxdalinBuildInfo
    {
        public const string BUILDDATEANDTIME = "Fri 04/27/2018 - 11:03:56.51";
    }
}
