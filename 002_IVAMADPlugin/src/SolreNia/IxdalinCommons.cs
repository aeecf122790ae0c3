using System;

namespace SolreNia
{
    /// <summary>
    /// Ids shared by all of the maker's plugins.
    /// </summary>
    public class IxdalinCommons
    {
        /// <summary>
        /// The node that the maker's plugins share in the management tree (SharedNodeId).
        /// </summary>
        public static Guid IxdalinTopNode = new Guid("3c0a0f52-7d4e-4f0b-9b2a-6d5e8c1f4a70");
    }
}
