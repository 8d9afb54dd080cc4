/*
 * Immutable pair of an old index and a new index, both set once in the constructor.
 */
namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class IndexMapItem
    {
        public int OldIndex { get; }
        public int NewIndex { get; }

        public IndexMapItem(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }
    }
}
