using System.Reflection;

namespace IxbeLix.Runtime
{
    [Obfuscation]
    internal static class ReflectedNames
    {
        /// <summary>
        /// These are names we need to verify because they could change.  A stress test can be devised to check them.
        /// </summary>
        public static readonly string AntlrRuntime = "Antlr.Runtime.";
        /// <summary>
        /// CLR names of indexer accessors, used when finding indexers by reflection.
        /// </summary>
        public static readonly string GetIndexer = "get_Item";
        public static readonly string SetIndexer = "set_Item";
        public static readonly string IxbeLixRepository = "IxbeLix.Repository.";
    }
}
