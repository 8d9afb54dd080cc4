/*
 * Gives each distinct constant a position in a list and returns that position, so equal constants
 * share one index: adding "a", "b", "a" yields 0, 1, 0. A dictionary keyed by the constant's own
 * equality maps values to positions. GetList returns the live list, not a copy.
 */
using System.Collections.Generic;

namespace IxbeLix.Runtime.Engine.Compiler
{
    internal sealed class CompileConstantsCache
    {
        private readonly List<object> _compileConstantsList;
        private readonly Dictionary<object, int> _compileConstantsTable;

        public CompileConstantsCache()
        {
            _compileConstantsList = new List<object>();
            _compileConstantsTable = new Dictionary<object, int>();
        }

        public List<object> GetList()
        {
            return _compileConstantsList;
        }

        public int GetConstantIndex(object constant)
        {
            int index;

            // The lookup and the append happen under one lock. Without it, two threads adding the
            // same new constant could each append it and get different indices.
            lock (_compileConstantsTable)
            {

                if (_compileConstantsTable.TryGetValue(constant, out index) == false)
                {
                    _compileConstantsList.Add(constant);
                    _compileConstantsTable[constant] =  index = _compileConstantsList.Count - 1;
                }
            }

            return index;
        }

        public void Clear()
        {
            _compileConstantsList.Clear();
            _compileConstantsTable.Clear();
        }
    }
}
